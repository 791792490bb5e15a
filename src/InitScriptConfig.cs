/*
 * Builds the script generator's settings from appSettings, and lets non-blank constructor
 * arguments override the assembly and output paths. Initialize reads each key once. List values
 * are split on either an ASCII or a full-width semicolon, and the configured current culture is
 * then moved to the front of the supported cultures. CheckConfig is called afterwards to reject an
 * unusable setup before any work starts.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;

namespace VALRELIO.InitScript.Common
{
    public class InitScriptConfig
    {
        private UInt32 _minID;
        private UInt32 _maxID;
        private string _metadataAssemblyPathString;
        private string[] _metadataAssemblyPaths;
        private string _scriptFileOutputPath;
        private string[] _dllFilterConditions;
        private string[] _dllMatchConditions;
        private Boolean _isPublishPortalMenu;
        private Boolean _isInitCreateTableScript;
        private Boolean _ignoreValidateFailed;

        private CultureInfo[] _supportCultures;
        private CultureInfo _currentCulture;

        public UInt32 MinID { get { return _minID; } }

        public UInt32 MaxID { get { return _maxID; } }

        public String MeatadataAssemblyPathString { get { return _metadataAssemblyPathString; } }

        /// <summary>
        /// 元数据程序集路径
        /// </summary>
        public string[] MetadataAssemblyPaths { get { return _metadataAssemblyPaths; } }

        /// <summary>
        /// 脚本文件输出路径
        /// </summary>
        public string ScriptFileOutputPath { get { return _scriptFileOutputPath; } }

        public string[] DllFilterConditions { get { return _dllFilterConditions; } }

        public string[] DllMatchConditions { get { return _dllMatchConditions; } }

        /// <summary>
        /// 是否生成菜单脚本
        /// </summary>
        public Boolean IsPublishPortalMenu { get { return _isPublishPortalMenu; } }

        public Boolean IsInitCreateTableScript { get { return _isInitCreateTableScript; } }

        public Boolean IgnoreValidateFailed { get { return _ignoreValidateFailed; } }

        public CultureInfo[] SupportCultures { get { return _supportCultures; } }

        public CultureInfo CurrentCulture { get { return _currentCulture; } }


        public InitScriptConfig()
        {
            Initialize(null, null);
        }

        public InitScriptConfig(string assemblyPath, string outputPath)
        {
            Initialize(assemblyPath, outputPath);
        }

        private void Initialize(string assemblyPath, string outputPath)
        {
            // A missing key converts to 0, while a non-numeric or negative value throws; if both
            // keys are missing, CheckConfig later fails because 0 >= 0.
            _minID = Convert.ToUInt32(ConfigurationManager.AppSettings["MinID"]);
            _maxID = Convert.ToUInt32(ConfigurationManager.AppSettings["MaxID"]);

            _metadataAssemblyPathString = !string.IsNullOrWhiteSpace(assemblyPath) ? assemblyPath : ConfigurationManager.AppSettings["MetadataAssemblyPath"];

            // When neither the argument nor the setting supplies a path, _metadataAssemblyPaths
            // stays null; CheckConfig tests the string before it enumerates the array, so it
            // rejects that case first.
            if (!String.IsNullOrWhiteSpace(_metadataAssemblyPathString))
            {
                // Empty pieces are dropped, so "C:\\a;；C:\\b" gives two paths.
                _metadataAssemblyPaths = _metadataAssemblyPathString.Split(new char[] { ';', '；' }, StringSplitOptions.RemoveEmptyEntries);
            }

            _scriptFileOutputPath = !string.IsNullOrWhiteSpace(outputPath) ? outputPath : ConfigurationManager.AppSettings["ScriptFileOutputPath"];
            var dllFilterConditionString = ConfigurationManager.AppSettings["DllFilterCondition"];
            if (!String.IsNullOrWhiteSpace(dllFilterConditionString))
            {
                _dllFilterConditions = dllFilterConditionString.Split(new char[] { ';', '；' }, StringSplitOptions.RemoveEmptyEntries);
            }

            var dllMatchConditionString = ConfigurationManager.AppSettings["DllMatchCondition"];
            if (!String.IsNullOrWhiteSpace(dllMatchConditionString))
            {
                _dllMatchConditions = dllMatchConditionString.Split(new char[] { ';', '；' }, StringSplitOptions.RemoveEmptyEntries);
            }

            // TryParse leaves the flag false for a missing or unparsable value, so each of these
            // options is off unless it is set to "true" in any letter case.
            bool.TryParse(ConfigurationManager.AppSettings["IsPublishPortalMenu"], out _isPublishPortalMenu);
            bool.TryParse(ConfigurationManager.AppSettings["IsInitCreateTableScript"], out _isInitCreateTableScript);
            bool.TryParse(ConfigurationManager.AppSettings["IgnoreValidateFailed"], out _ignoreValidateFailed);

            var supportCultureString = ConfigurationManager.AppSettings["SupportCulture"];
            if (!String.IsNullOrWhiteSpace(supportCultureString))
            {
                var supportCultureStringArray = supportCultureString.Split(new char[] { ';', '；' }, StringSplitOptions.RemoveEmptyEntries);
                _supportCultures = new CultureInfo[supportCultureStringArray.Length];
                for (var i = 0; i < supportCultureStringArray.Length; i++)
                {
                    _supportCultures[i] = new CultureInfo(supportCultureStringArray[i]);
                }
            }

            var currentCultureString = ConfigurationManager.AppSettings["CurrentCulture"];
            if (!String.IsNullOrWhiteSpace(currentCultureString))
            {
                _currentCulture = new CultureInfo(currentCultureString);
            }

            // Runs after both culture settings have been read, because it needs both of them.
            SortSupportCulture();
        }

        /// <summary>
        /// Puts the current culture first: with SupportCulture "zh-CN;en-US" and CurrentCulture
        /// "en-US" the result is en-US, zh-CN. If the current culture is not in the list, Remove
        /// does nothing and it is still inserted, so the array grows by one. If either setting is
        /// absent, the array is left as read.
        /// </summary>
        private void SortSupportCulture()
        {
            if (_supportCultures == null || _supportCultures.Length == 0)
                return;

            if (_currentCulture == null)
                return;

            var list = new List<CultureInfo>(_supportCultures);
            list.Remove(_currentCulture);
            list.Insert(0, _currentCulture);

            _supportCultures = list.ToArray();
        }

        /// <summary>
        /// The checks run in order, and the first failure prints its message and returns false; for
        /// the output path only its presence is checked, not whether it exists.
        /// </summary>
        public Boolean CheckConfig()
        {
            // Equal bounds are rejected too, so MaxID must be strictly greater than MinID.
            if (_minID >= _maxID)
            {
                Console.WriteLine("生成脚本序列ID最大范围值不能小于等于最小范围值");
                return false;
            }

            if (String.IsNullOrWhiteSpace(_metadataAssemblyPathString))
            {
                Console.WriteLine("元数据程序集目录不能为空");
                return false;
            }
            // Each listed assembly directory must already exist, and the first missing one ends
            // the check.
            foreach (var path in _metadataAssemblyPaths)
            {
                if (!Directory.Exists(path))
                {
                    Console.WriteLine(String.Format("元数据程序集目录 [{0}] 不存在", path));
                    return false;
                }
            }
            if (String.IsNullOrWhiteSpace(_scriptFileOutputPath))
            {
                Console.WriteLine("脚本文件输出目录不能为空");
                return false;
            }
            return true;
        }
    }
}
