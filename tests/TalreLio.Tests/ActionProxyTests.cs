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
        private static string Run(string arguments, string registry = null)
        {
            var psi = new ProcessStartInfo("mono", RemoteLoaderTests.Out("TalreLio.GhostDoc.ActionProxy.exe") + " " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardError = true,
            };
            psi.EnvironmentVariables["MONO_TRACE_LISTENER"] = "Console.Error";
            psi.EnvironmentVariables.Remove("DISPLAY"); // an error's message box then ends the run
            if (registry != null)
            {
                psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = registry; // a machine registry of its own
            }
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
            string registry = Path.Combine(Path.GetTempPath(), "proxy-registry");
            string values = Path.Combine(registry, "LocalMachine", "software", "talrelio", "codeit.right", "values.xml");
            Assert.Contains("run install action", Run("path=" + package + " action=install VS2015=1 EnableSpellChecking=1", registry));
            Assert.Contains("<VS2015 integration=\"yes\"", File.ReadAllText(setup));
            Assert.Contains("name=\"EnableSpellChecking\"", File.ReadAllText(values));
            Run("path=" + package + " action=Uninstall", registry);
            Assert.False(File.Exists(setup));
            Assert.DoesNotContain("EnableSpellChecking", File.ReadAllText(values));
            Directory.Delete(registry, true);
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
