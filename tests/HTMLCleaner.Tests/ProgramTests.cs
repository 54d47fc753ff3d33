using System;
using System.IO;
using System.Reflection;
using HTMLCleaner.Command.Services;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.Boot.Services;
using WelmeLio.Core.Architecture.ZoneManager;
using Xunit;

namespace HTMLCleaner.Tests
{
    public class ProgramTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "htmlcleaner-" + Guid.NewGuid().ToString("N"));
        private readonly string _source;
        private readonly string _dest;

        public ProgramTests()
        {
            _source = Path.Combine(_root, "source");
            _dest = Path.Combine(_root, "dest");
            Directory.CreateDirectory(Path.Combine(_source, "sub"));
            File.WriteAllText(Path.Combine(_source, "index.htm"), "<html><body><p style=\"x\">Top page</p><script>bad()</script></body></html>");
            File.WriteAllText(Path.Combine(_source, "sub", "page.html"), "<html><body><p>Sub page</p></body></html>");
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }

        private static void RunMain(params string[] args)
        {
            var program = typeof(AppProductDataCleanerService).Assembly.GetType("HTMLCleaner.Command.Program");
            program.GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
        }

        /// <summary>
        /// The Cleaners folder that the program's environment service gives.
        /// </summary>
        private static string CleanersFolder()
        {
            var services = ZoneApplication.Current.Services;
            services.RegisterService<IAppProductService, AppProductDataCleanerService>(false);
            services.RegisterService<IAppEnvironmentService, AppEnvironmentLocalService>(false);
            try
            {
                return services.Locate<IAppEnvironmentService>().MakeUserSubDirectory("Cleaners");
            }
            finally
            {
                services.Remove<IAppProductService>();
                services.Remove<IAppEnvironmentService>();
            }
        }

        [Fact]
        public void MainWritesTheThreeOutputsOfEveryPage()
        {
            var cleanerName = "test-" + Guid.NewGuid().ToString("N");
            var cleanerFile = Path.Combine(CleanersFolder(), cleanerName + ".cleaner");
            File.WriteAllText(cleanerFile, "{ \"ElementRules\": [ { \"Tags\": \"script\", \"Action\": \"RemoveElement\" }, { \"Tags\": \"*\", \"RemoveAttributes\": \"style\" } ] }");
            try
            {
                RunMain(_source, _dest, "/S:Yes", "/O:PCT", "/C:" + cleanerName, "/F:Suffix", "/N:_x");
            }
            finally
            {
                File.Delete(cleanerFile);
            }

            var cleaned = File.ReadAllText(Path.Combine(_dest, "index_x.htm"));
            Assert.Contains("Top page", cleaned);
            Assert.DoesNotContain("bad()", cleaned);
            Assert.DoesNotContain("style=", cleaned);
            Assert.Contains("Top page", File.ReadAllText(Path.Combine(_dest, "index_x-content.htm")));
            Assert.Contains("Top page", File.ReadAllText(Path.Combine(_dest, "index_x-text.txt")));
            Assert.True(File.Exists(Path.Combine(_dest, "sub", "page_x.htm")));
            Assert.True(File.Exists(Path.Combine(_dest, "sub", "page_x-content.htm")));
            Assert.Contains("Sub page", File.ReadAllText(Path.Combine(_dest, "sub", "page_x-text.txt")));
        }

        [Fact]
        public void PrefixNamingAndNoSubFolders()
        {
            RunMain(_source, _dest, "/S:No", "/O:T", "/F:Prefix", "/N:clean_");

            Assert.True(File.Exists(Path.Combine(_dest, "clean_index-text.txt")));
            Assert.False(Directory.Exists(Path.Combine(_dest, "sub")));
        }

        [Fact]
        public void SourceNamingKeepsTheName()
        {
            RunMain(_source, _dest, "/S:Yes", "/O:T", "/F:Source", "/N:ignored");

            Assert.True(File.Exists(Path.Combine(_dest, "index-text.txt")));
            Assert.True(File.Exists(Path.Combine(_dest, "sub", "page-text.txt")));
        }
    }
}
