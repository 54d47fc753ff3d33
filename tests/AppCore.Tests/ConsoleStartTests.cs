using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace AppCore.Tests
{
    public class ConsoleStartTests
    {
        [Fact]
        public void ConsoleStartRegistersServicesAndRunsWithoutFullLicence()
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
