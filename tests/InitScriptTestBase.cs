using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

// Config, Console and Environment.ExitCode are process-wide, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VALRELIO.InitScript.Common.Tests
{
    /// <summary>
    /// Gives each test its own folder, captured console output and App.config settings, and puts
    /// the console and the exit code back afterwards.
    /// </summary>
    public abstract class InitScriptTestBase : IDisposable
    {
        private readonly TextWriter _console = Console.Out;
        private readonly StringWriter _output = new StringWriter();

        protected readonly string Folder = Directory.CreateTempSubdirectory("initscript").FullName;

        protected InitScriptTestBase()
        {
            Console.SetOut(_output);
        }

        protected string Output { get { return _output.ToString(); } }

        private string _sampleFolder;

        /// <summary>
        /// A folder holding a copy of the sample metadata assembly, made on first use.
        /// </summary>
        protected string SampleFolder
        {
            get
            {
                if (_sampleFolder == null)
                {
                    _sampleFolder = Directory.CreateDirectory(Path.Combine(Folder, "metadata")).FullName;
                    File.Copy(Path.Combine(AppContext.BaseDirectory, "Sample.Metadata.dll"), Path.Combine(_sampleFolder, "Sample.Metadata.dll"));
                }
                return _sampleFolder;
            }
        }

        /// <summary>
        /// Writes the settings as the test host's App.config; a valid run on the sample unless
        /// overridden.
        /// </summary>
        protected void Configure(params (string Key, string Value)[] overrides)
        {
            var settings = new Dictionary<string, string>
            {
                ["MinID"] = "1",
                ["MaxID"] = "100",
                ["MetadataAssemblyPath"] = SampleFolder,
                ["ScriptFileOutputPath"] = Path.Combine(Folder, "out"),
            };
            foreach (var (key, value) in overrides)
                settings[key] = value;

            var appSettings = new XElement("appSettings", settings.Select(s => new XElement("add", new XAttribute("key", s.Key), new XAttribute("value", s.Value))));
            new XElement("configuration", appSettings).Save(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).FilePath);
            ConfigurationManager.RefreshSection("appSettings");
        }

        public void Dispose()
        {
            Console.SetOut(_console);
            Environment.ExitCode = 0;
            Directory.Delete(Folder, true);
        }
    }
}
