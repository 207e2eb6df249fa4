using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace TalreLio.Tests
{
    // The action proxy (002) started as its own process under Mono, as a setup would start it: its
    // command-line split runs on the stand-in of stubs/Shell32, its log (trace) goes to stderr.
    public class ActionProxyTests
    {
        private static string Run(string arguments)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "out", "TalreLio.GhostDoc.ActionProxy.exe")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            var psi = new ProcessStartInfo("mono", Path.Combine(dir, "out", "TalreLio.GhostDoc.ActionProxy.exe") + " " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardError = true,
            };
            psi.EnvironmentVariables["MONO_TRACE_LISTENER"] = "Console.Error";
            psi.EnvironmentVariables.Remove("DISPLAY"); // an error's message box then ends the run
            using (Process proxy = Process.Start(psi))
            {
                string log = proxy.StandardError.ReadToEnd();
                proxy.WaitForExit();
                return log;
            }
        }

        [Fact]
        public void KeepsABackslashBeforeAClosingQuoteAndNeedsAPath()
        {
            string log = Run("'dir=\"C:\\Dir\\\"' x=1 y=2");
            Assert.Contains("ActionProxy.exe dir=C:\\Dir\\ x=1 y=2", log);
            Assert.Contains("parameters don't contain 'path' parameter", log);
        }

        [Fact]
        public void DoesNothingWithFewerThanThreeEntries()
        {
            Assert.Equal(string.Empty, Run("path=x"));
        }

        [Fact]
        public void LogsAPathThatNamesNoFile()
        {
            string log = Run("path=/nonexistent/Package.dll action=install");
            Assert.Contains("Error: TalreLio.GhostDoc.ActionProxy:  System.IO.FileNotFoundException", log);
            Assert.DoesNotContain("run install action", log);
        }
    }
}
