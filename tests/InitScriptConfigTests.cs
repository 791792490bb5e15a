/*
 * Checks how InitScriptConfig reads the appSettings that Configure writes, how constructor
 * arguments replace the two configured paths, and how CheckConfig judges each setting, printing
 * exactly one message for a bad one.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace VALRELIO.InitScript.Common.Tests
{
    public class InitScriptConfigTests : InitScriptTestBase
    {
        [Fact]
        public void ReadsSettingsFromTheConfigFile()
        {
            // Lists mix the ASCII ';' and the full-width '；' as separators; both split, and the
            // empty entry in "m;;n" is dropped.
            Configure(("MinID", "10"), ("MaxID", "20"), ("MetadataAssemblyPath", "a;b；c"), ("ScriptFileOutputPath", "out"),
                ("DllFilterCondition", "x；y"), ("DllMatchCondition", "m;;n"), ("IsPublishPortalMenu", "true"),
                ("IgnoreValidateFailed", "yes"), ("SupportCulture", "en-US；zh-CN"), ("CurrentCulture", "zh-CN"));

            var config = new InitScriptConfig();

            Assert.Equal(10u, config.MinID);
            Assert.Equal(20u, config.MaxID);
            Assert.Equal("a;b；c", config.MeatadataAssemblyPathString);
            Assert.Equal(new[] { "a", "b", "c" }, config.MetadataAssemblyPaths);
            Assert.Equal("out", config.ScriptFileOutputPath);
            Assert.Equal(new[] { "x", "y" }, config.DllFilterConditions);
            Assert.Equal(new[] { "m", "n" }, config.DllMatchConditions);
            Assert.True(config.IsPublishPortalMenu);
            // Not configured, so the default false is expected.
            Assert.False(config.IsInitCreateTableScript);
            // "yes" is not read as true, unlike the "true" given for IsPublishPortalMenu.
            Assert.False(config.IgnoreValidateFailed);
            Assert.Equal("zh-CN", config.CurrentCulture.Name);
            // The current culture comes first and is not listed twice: zh-CN, then en-US.
            Assert.Equal(new[] { "zh-CN", "en-US" }, config.SupportCultures.Select(c => c.Name));

            Configure(("SupportCulture", "en-US;zh-CN"), ("CurrentCulture", "fr-FR"));
            // A current culture outside the list is put ahead of it: fr-FR, en-US, zh-CN.
            Assert.Equal(new[] { "fr-FR", "en-US", "zh-CN" }, new InitScriptConfig().SupportCultures.Select(c => c.Name));
        }

        [Fact]
        public void ArgumentsOverrideTheConfiguredPaths()
        {
            Configure();

            // The full-width separator splits an argument just as it splits the configured value.
            var config = new InitScriptConfig("p1；p2", "given");

            Assert.Equal(new[] { "p1", "p2" }, config.MetadataAssemblyPaths);
            Assert.Equal("given", config.ScriptFileOutputPath);
        }

        /// <summary>
        /// Each row breaks one rule, except the last; MinID equal to MaxID is refused, a blank
        /// value counts as empty, and a list with one missing folder names that folder.
        /// </summary>
        [Theory]
        [InlineData("5", "5", "{sample}", "out", "生成脚本序列ID最大范围值不能小于等于最小范围值")]
        [InlineData("1", "9", " ", "out", "元数据程序集目录不能为空")]
        [InlineData("1", "9", "{sample};{missing}", "out", "元数据程序集目录 [{missing}] 不存在")]
        [InlineData("1", "9", "{sample}", " ", "脚本文件输出目录不能为空")]
        [InlineData("1", "9", "{sample}", "out", null)]
        public void CheckConfigRefusesEachBadSetting(string minId, string maxId, string assemblyPath, string outputPath, string message)
        {
            var missing = Path.Combine(Folder, "missing");
            string Fill(string text) => text.Replace("{sample}", SampleFolder).Replace("{missing}", missing);
            Configure(("MinID", minId), ("MaxID", maxId), ("MetadataAssemblyPath", Fill(assemblyPath)), ("ScriptFileOutputPath", outputPath));

            var valid = new InitScriptConfig().CheckConfig();

            Assert.Equal(message == null, valid);
            // The output must be the message alone, so nothing else is printed.
            Assert.Equal(message == null ? "" : Fill(message) + System.Environment.NewLine, Output);
        }
    }
}
