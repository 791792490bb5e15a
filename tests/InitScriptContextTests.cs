/*
 * Checks InitScriptContext: LoadAssemblies gathering metadata files by file name from the given
 * folders and their subfolders, and Validate running the sample assembly's checks and printing one
 * line per error and a summary.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace VALRELIO.InitScript.Common.Tests
{
    public class InitScriptContextTests : InitScriptTestBase
    {
        [Fact]
        public void LoadAssembliesKeepsTheFirstMetadataFileOfEachName()
        {
            Configure(("MetadataAssemblyPath", Directory.CreateDirectory(Path.Combine(Folder, "empty")).FullName));
            var context = new InitScriptContext(new InitScriptConfig());
            var first = Path.Combine(Folder, "first");
            var second = Path.Combine(Folder, "second");
            // Empty files suffice since only names and paths are checked: B.dll lacks the
            // .Metadata.dll ending, and second/A.Metadata.dll repeats a name already found in
            // first, which is passed first.
            foreach (var file in new[] { "first/A.Metadata.dll", "first/B.dll", "first/sub/C.Metadata.dll", "second/A.Metadata.dll" })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Folder, file)));
                File.WriteAllText(Path.Combine(Folder, file), "");
            }

            context.LoadAssemblies(new[] { first, second });

            // Keys are file names; values are full paths, including the one found in the
            // subfolder.
            Assert.Equal(new[] { "A.Metadata.dll", "C.Metadata.dll" }, context.MetadataAssemblyFiles.Keys.OrderBy(k => k));
            Assert.Equal(Path.Combine(first, "A.Metadata.dll"), context.MetadataAssemblyFiles["A.Metadata.dll"]);
            Assert.Equal(Path.Combine(first, "sub", "C.Metadata.dll"), context.MetadataAssemblyFiles["C.Metadata.dll"]);
        }

        [Fact]
        public void ValidateReportsTheSampleErrors()
        {
            Configure();
            var context = new InitScriptContext(new InitScriptConfig());

            Assert.False(context.Validate());

            var lines = Output.Split(System.Environment.NewLine);
            // An error line names the class's type name, then the key: FullName plus the failing
            // member, Sample.Order.TableName; Report's throwing Validate gives FullName alone and
            // a failure message.
            Assert.Contains(lines, l => l.StartsWith("错误") && l.Contains("[Sample.Metadata.Order] [Sample.Order.TableName]"));
            Assert.Contains(lines, l => l.StartsWith("错误") && l.Contains("[Sample.Metadata.Report] [Sample.Report]") && l.Contains("元数据 [Sample.Report] 校验失败"));
            // Customer passes every rule, so no line names it.
            Assert.DoesNotContain(lines, l => l.Contains("Sample.Customer"));
            Assert.Contains("元数据校验完成，其中错误：2个 警告：0个 消息：0个", lines);
        }
    }
}
