/*
 * Checks the order of steps in ScriptUtils.DoInitScriptAction and the file that CreateScriptFile
 * writes. A missing action is refused before anything is printed, a bad configuration sets the
 * exit code to 1 and skips the action, and the sample's validation errors do the same unless
 * IgnoreValidateFailed is set.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

namespace VALRELIO.InitScript.Common.Tests
{
    public class ScriptUtilsTests : InitScriptTestBase
    {
        [Fact]
        public void NullActionThrowsBeforeAnythingLoads()
        {
            Configure();

            Assert.Throws<InvalidOperationException>(() => ScriptUtils.DoInitScriptAction(null));
            Assert.Equal("", Output);
        }

        [Fact]
        public void BadConfigSetsExitCodeAndRunsNoAction()
        {
            // Below the default MinID of 1, so the configuration check fails.
            Configure(("MaxID", "0"));
            var ran = false;

            ScriptUtils.DoInitScriptAction((config, context) => ran = true);

            Assert.False(ran);
            Assert.Equal(1, Environment.ExitCode);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ValidationErrorsStopTheRunUnlessIgnored(bool ignoreValidateFailed)
        {
            // bool.ToString gives "True" or "False"; the sample always yields two errors, so only
            // the setting decides whether the action runs.
            Configure(("IgnoreValidateFailed", ignoreValidateFailed.ToString()));
            InitScriptConfig givenConfig = null;
            InitScriptContext givenContext = null;

            // The first argument replaces the configured metadata path; the null output path keeps
            // the configured one, as the check below shows.
            ScriptUtils.DoInitScriptAction(SampleFolder, null, (config, context) => { givenConfig = config; givenContext = context; });

            Assert.Equal(ignoreValidateFailed ? 0 : 1, Environment.ExitCode);
            Assert.Equal(ignoreValidateFailed, givenContext != null);
            Assert.Contains("其中错误：2个", Output);
            if (ignoreValidateFailed)
            {
                Assert.Equal(Path.Combine(Folder, "out"), givenConfig.ScriptFileOutputPath);
                Assert.Contains("Sample.Metadata.dll", givenContext.MetadataAssemblyFiles.Keys);
                Assert.NotNull(givenContext.Engine);
            }
        }

        [Fact]
        public void CreateScriptFileWritesUtf8WithBomAndReplacesTheOldFile()
        {
            var folder = Path.Combine(Folder, "new", "scripts");
            var path = Path.Combine(folder, "init.sql");

            // The folders do not exist yet, and the second, shorter text must leave no trace of
            // the first, so the old file is replaced, not written over in place.
            ScriptUtils.CreateScriptFile("菜单", folder, "init.sql", "-- a longer first script");
            ScriptUtils.CreateScriptFile("菜单", folder, "init.sql", "-- 第二");

            // EF BB BF heads the file; ReadAllText drops it again.
            Assert.Equal(Encoding.UTF8.GetPreamble(), File.ReadAllBytes(path)[..3]);
            Assert.Equal("-- 第二", File.ReadAllText(path));
            Assert.Contains("菜单初始化脚本生成成功，输出文件路径为：" + path, Output);
        }

        [Fact]
        public void CreateScriptFileWritesNothingForAnEmptyScript()
        {
            ScriptUtils.CreateScriptFile("菜单", Folder, "init.sql", "");

            Assert.False(File.Exists(Path.Combine(Folder, "init.sql")));
            Assert.Equal("菜单初始化脚本为空" + Environment.NewLine, Output);
        }
    }
}
