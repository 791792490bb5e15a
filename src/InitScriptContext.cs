/*
 * Prepares and validates metadata for script generation. The constructor registers the supported
 * cultures and collects *.Metadata.dll files from the configured directories into a map keyed by
 * file name. It then hands those files to a design-time metadata engine, so the order matters: the
 * engine only sees files that were already collected. Validate walks each root metadata object
 * through the engine and sorts the findings into errors, warnings and other messages. It prints
 * them and reports success only when there are no errors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VALRELIO.Runtime.Common;
using VALRELIO.Runtime.Common.Logging;
using VALRELIO.Runtime.Core;
using VALRELIO.Studio.Metadata.Engine;
using VALRELIO.Runtime.Validation;
using VALRELIO.Runtime.Metadata.Validation;
using VALRELIO.Runtime.Metadata.Validation.ValidatorUtils;
using VALRELIO.Runtime.Metadata.Model;
using VALRELIO.Runtime.Metadata.Engine;
using VALRELIO.Runtime.Metadata;

namespace VALRELIO.InitScript.Common
{
    public class InitScriptContext
    {
        /// <summary>
        /// Maps a file name without its directory to the file's full path; because the name is the
        /// key, only one file per name is kept.
        /// </summary>
        private Dictionary<string, string> _metadataAssemblyFiles;
        private IMetadataDesigntimeEngine _engine;
        private List<ValidationResult> _errorResults;
        private List<ValidationResult> _warningResults;
        private List<ValidationResult> _infoResults;

        public Dictionary<string, string> MetadataAssemblyFiles { get { return _metadataAssemblyFiles; } }

        public IMetadataDesigntimeEngine Engine { get { return _engine; } }

        public InitScriptContext(InitScriptConfig initScriptConfig)
        {
            // Cultures are registered only when the config lists at least one.
            if (initScriptConfig.SupportCultures != null && initScriptConfig.SupportCultures.Length > 0)
            {
                SystemInfo.Instance.InitCultures(initScriptConfig.SupportCultures);
            }

            _metadataAssemblyFiles = new Dictionary<string, string>();

            Console.WriteLine("开始加载程序集...");
            LoadAssemblies(initScriptConfig.MetadataAssemblyPaths);

            Console.WriteLine("开始初始化元数据引擎...");
            InitMetadataEngine();
        }

        public void LoadAssemblies(string[] paths)
        {
            for (var i = 0; i < paths.Length; i++)
            {
                LoadAssemblies(paths[i]);
            }
        }

        public void LoadAssemblies(string path)
        {
            if (Directory.Exists(path))
            {
                // Subdirectories are searched too, and a directory that does not exist is skipped
                // without any message.
                var metadataFiles = Directory.GetFiles(path, "*.Metadata.dll", SearchOption.AllDirectories);
                foreach (var fileName in metadataFiles)
                {
                    string key = FileUtils.GetFileName(fileName);
                    // When the same file name appears in several places, across all configured
                    // directories, the first one added wins and later copies are ignored.
                    if (!_metadataAssemblyFiles.ContainsKey(key))
                    {
                        _metadataAssemblyFiles.Add(key, fileName);
                    }
                }
            }
        }

        public void InitMetadataEngine()
        {
            VALRELIOApplicationManager.IgnoreBizConfigNotExistError = true;
            VALRELIOLogManager.Initialize();
            _engine = MetadataDesigntimeEngineFactory.GetEngine();
            foreach (var assembly in _metadataAssemblyFiles)
            {
                // These two names are excluded by an exact, case-sensitive match on the file name;
                // every other collected file is added as a reference assembly.
                if (!assembly.Key.Equals("VALRELIO.Runtime.Metadata.dll") && !assembly.Key.Equals("VALRELIO.Studio.Metadata.dll"))
                {
                    _engine.AddRefAssembly(assembly.Value);
                }
            }
        }

        public Boolean Validate()
        {
            // New lists are created on each call, so a second validation run does not repeat
            // earlier findings.
            _errorResults = new List<ValidationResult>();
            _warningResults = new List<ValidationResult>();
            _infoResults = new List<ValidationResult>();
            // An existing key creator is kept; one is installed only when none has been set.
            SetValidationFactoryKeyCreator();
            // The callback never sets cancel, so every object the engine visits is validated.
            _engine.VisitObjects((IRootMetadataObject obj, ref bool cancel) =>
            {
                var metadataValidationResults = Validate(obj);
                foreach (ValidationResult result in metadataValidationResults)
                {
                    if (result.Type == ResultType.Error)
                    {
                        _errorResults.Add(result);
                    }
                    else if (result.Type == ResultType.Warning)
                    {
                        _warningResults.Add(result);
                    }
                    else
                    {
                        // Any result type other than Error or Warning is counted as a message.
                        _infoResults.Add(result);
                    }
                }
            });

            OutputValidationResult();

            // Warnings and messages do not affect the result; a single error makes it false.
            return _errorResults.Count == 0;
        }

        private static void SetValidationFactoryKeyCreator()
        {
            if (ValidationFactory.KeyCreator == null)
            {
                ValidationFactory.KeyCreator = new MetadataValidationResultKeyCreator();
            }
        }

        /// <summary>
        /// An exception from attribute validation becomes one result that names the object and the
        /// exception message, so a single faulty object does not stop the walk over the rest.
        /// </summary>
        private ValidationResults Validate(IRootMetadataObject metadata)
        {
            try
            {
                return metadata.ValidateFromAttributes(_engine);
            }
            catch (Exception exception)
            {
                var message = String.Format("元数据 [{0}] 校验失败，详细信息：{1}", metadata.FullName, exception.Message);
                var results = new ValidationResults();
                results.AddResult(new ValidationResult(message, metadata, null, null, null));
                return results;
            }
        }

        private void OutputValidationResult()
        {
            // One counter runs across all three groups, so two errors and one warning print as
            // error 1, error 2, warning 3.
            int count = 1;
            foreach (var result in _errorResults)
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("错误{0}：元数据 [{1}] [{2}] 校验失败，详细信息：{3}", count, result.Target, result.ValidationUri.Key, result.Message);
                count++;
            }
            foreach (var result in _warningResults)
            {
                Console.ForegroundColor = ConsoleColor.Yellow;
                Console.WriteLine("警告{0}：元数据 [{1}] [{2}] 校验失败，详细信息：{3}", count, result.Target, result.ValidationUri.Key, result.Message);
                count++;
            }
            foreach (var result in _infoResults)
            {
                Console.ForegroundColor = ConsoleColor.Green;
                Console.WriteLine("消息{0}：元数据 [{1}] [{2}] 校验失败，详细信息：{3}", count, result.Target, result.ValidationUri.Key, result.Message);
                count++;
            }
            Console.ResetColor();
            // count is still 1 only when nothing was printed, so the summary appears only if there
            // was at least one result.
            if (count > 1)
            {
                Console.WriteLine(string.Format("元数据校验完成，其中错误：{0}个 警告：{1}个 消息：{2}个{3}", _errorResults.Count, _warningResults.Count, _infoResults.Count, System.Environment.NewLine));
            }
        }
    }
}
