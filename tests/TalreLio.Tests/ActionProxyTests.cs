using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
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

        [Fact]
        public void InstallsThePackageAndUninstallsIt()
        {
            string package = RemoteLoaderTests.Out("DocumentationMaintenance.dll");
            string setup = RemoteLoaderTests.Out("GhostDocSetup.xml");
            const string Key = @"SOFTWARE\TalreLio\CodeIt.Right";
            Assert.Contains("run install action", Run("path=" + package + " action=install VS2015=1 EnableSpellChecking=1"));
            Assert.Contains("<VS2015 integration=\"yes\"", File.ReadAllText(setup));
            Assert.Equal("1", Registry.LocalMachine.OpenSubKey(Key).GetValue("EnableSpellChecking"));
            Run("path=" + package + " action=Uninstall");
            Assert.False(File.Exists(setup)); // (Mono's registry keeps what this process read, so the removed value is not read back)
        }

        [Fact]
        public void DoesNothingForAnUnknownActionAndFailsWithoutOne()
        {
            string package = RemoteLoaderTests.Out("DocumentationMaintenance.dll");
            string log = Run("path=" + package + " action=repair x=1");
            Assert.Contains("action=repair x=1", log);
            Assert.DoesNotContain("Error", log);
            Assert.Contains("Error: TalreLio.GhostDoc.ActionProxy:  System.NullReferenceException", Run("path=" + package + " x=1 y=2"));
        }
    }
}
