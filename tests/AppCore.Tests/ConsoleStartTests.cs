using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace AppCore.Tests
{
    public class ConsoleStartTests
    {
        private static string RunProgram()
        {
            // CodeBase, not Location: the runner may shadow-copy the test assembly away from its references.
            string exe = new Uri(typeof(ConsoleStartProgram).Assembly.CodeBase).LocalPath;
            bool windows = Environment.OSVersion.Platform == PlatformID.Win32NT;
            var start = new ProcessStartInfo(windows ? exe : "mono", windows ? string.Empty : "\"" + exe + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = Path.GetDirectoryName(exe),
            };

            string output;
            using (var process = Process.Start(start))
            {
                output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(60000));
            }

            return output;
        }

        [Fact]
        public void ForgedLicenceFileNeverGivesFullMode()
        {
            string path = null;
            foreach (string line in RunProgram().Split('\n'))
                if (line.StartsWith("LicencePath="))
                    path = line.Substring("LicencePath=".Length).Trim();
            Assert.False(string.IsNullOrEmpty(path));
            Directory.CreateDirectory(path);
            string forged = Path.Combine(path, "DATA-CLNR.license");
            string garbage = Path.Combine(path, "garbage.license");
            File.WriteAllText(forged, "<License><ProductCode>DATA-CLNR</ProductCode><Role>PRO_FULL</Role><Signature>AAAA</Signature></License>");
            File.WriteAllText(garbage, "not a licence");
            try
            {
                string output = RunProgram();
                Assert.DoesNotContain("Mode=Full", output);
                Assert.Contains("FullLicence=False", output);
                Assert.Contains("AnyLicence=False", output);
            }
            finally
            {
                File.Delete(forged);
                File.Delete(garbage);
            }
        }

        [Fact]
        public void ConsoleStartRegistersServicesAndRunsWithoutFullLicence()
        {
            string output = RunProgram();

            Assert.Contains("ExeName=AppCore.Tests", output);
            Assert.Contains("Cleaners=True", output);
            Assert.Contains("Temp=True", output);
            Assert.Contains("ContextPath=True", output);
            Assert.Contains("Mode=", output);
            Assert.DoesNotContain("Mode=Full", output);
            Assert.Contains("FullLicence=False", output);
        }
    }
}
