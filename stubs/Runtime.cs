// Stand-in for the platform's runtime services: only the members that VALRELIO.InitScript.Common
// calls, doing the plainest work that lets its code run.
using System.Globalization;

namespace VALRELIO.Runtime.Common
{
    public class SystemInfo
    {
        public static SystemInfo Instance { get; } = new SystemInfo();

        public CultureInfo[] Cultures { get; private set; }

        public void InitCultures(CultureInfo[] cultures)
        {
            Cultures = cultures;
        }
    }
}

namespace VALRELIO.Runtime.Common.Logging
{
    public static class VALRELIOLogManager
    {
        public static void Initialize()
        {
        }
    }
}

namespace VALRELIO.Runtime.Core
{
    public static class VALRELIOApplicationManager
    {
        public static bool IgnoreBizConfigNotExistError { get; set; }
    }
}
