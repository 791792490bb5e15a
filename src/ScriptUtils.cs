/*
 * Runs the script-generation pipeline and writes its output. Configuration is read and checked,
 * then the context loads and validates the metadata, and only after that is the caller's generator
 * invoked. A failed check sets the process exit code to 1 and returns instead of throwing.
 */
using System;
using System.IO;

namespace VALRELIO.InitScript.Common
{
    public class ScriptUtils
    {
        public static void DoInitScriptAction(Action<InitScriptConfig, InitScriptContext> generateScriptAction)
        {
            DoInitScriptAction(null, null, generateScriptAction);
        }

        public static void DoInitScriptAction(string assemblyPath, string outputPath, Action<InitScriptConfig, InitScriptContext> generateScriptAction)
        {
            // This check comes first, so a null action fails before any configuration is read.
            if (generateScriptAction == null)
            {
                throw new InvalidOperationException("生成初始化脚本操作不能为空");
            }

            var initScriptConfig = new InitScriptConfig(assemblyPath, outputPath);
            if (!initScriptConfig.CheckConfig())
            {
                Environment.ExitCode = 1;
                return;
            }

            var initScriptContext = new InitScriptContext(initScriptConfig);

            Console.WriteLine("开始校验元数据...");
            // With IgnoreValidateFailed set, errors are still printed, but generation goes ahead.
            if (!initScriptContext.Validate() && !initScriptConfig.IgnoreValidateFailed)
            {
                Environment.ExitCode = 1;
                return;
            }

            Console.WriteLine("开始生成脚本...");
            Console.WriteLine(String.Format("元数据程序集目录为：[{0}]，脚本文件输出目录为：[{1}]", initScriptConfig.MeatadataAssemblyPathString, initScriptConfig.ScriptFileOutputPath));
            generateScriptAction(initScriptConfig, initScriptContext);
        }

        /// <summary>
        /// The directory is created even when the script turns out to be empty.
        /// </summary>
        public static void CreateScriptFile(String title, string fileDirectory, string fileName, string script)
        {
            if (!Directory.Exists(fileDirectory))
            {
                Directory.CreateDirectory(fileDirectory);
            }
            var path = Path.Combine(fileDirectory, fileName);
            CreateScriptFile(title, path, script);
        }

        private static void CreateScriptFile(String title, string path, string script)
        {
            // An empty or null script writes nothing and leaves any existing file at that path as
            // it was.
            if (!String.IsNullOrEmpty(script))
            {
                FileUtils.CreateFile(path, script);
                Console.WriteLine(String.Format("{0}初始化脚本生成成功，输出文件路径为：{1}", title, path));
            }
            else
            {
                Console.WriteLine(String.Format("{0}初始化脚本为空", title));
            }
        }
    }
}
