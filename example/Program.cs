using System.Linq;
using System.Text;
using VALRELIO.InitScript.Common;
using VALRELIO.Runtime.Metadata.Model;

namespace Example
{
    /// <summary>
    /// Writes one SQL comment line per root metadata object: its ID, counting up from MinID, and
    /// its full name. Arguments: [metadata folder] [output folder]; App.config holds the rest.
    /// </summary>
    internal class Program
    {
        private static void Main(string[] args)
        {
            ScriptUtils.DoInitScriptAction(args.ElementAtOrDefault(0), args.ElementAtOrDefault(1), (config, context) =>
            {
                var script = new StringBuilder();
                var id = config.MinID;
                context.Engine.VisitObjects((IRootMetadataObject obj, ref bool cancel) =>
                {
                    script.AppendLine(string.Format("-- {0} {1}", id++, obj.FullName));
                });
                ScriptUtils.CreateScriptFile("示例", config.ScriptFileOutputPath, "InitScript.sql", script.ToString());
            });
        }
    }
}
