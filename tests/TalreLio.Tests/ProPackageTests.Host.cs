using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace TalreLio.Tests
{
    public partial class ProPackageTests
    {
        // Document File (8201) of the Pro package from the host's command line (its user folder, log and configuration in the
        // test's folder through HOME): the host pumps until the package's background load of the solution is done, so the
        // command gets past "the solution is still loading" and its other checks (each of which logs and returns) to its
        // licence gate (LookupTables.IsReady), whose about dialog then waits for the user; the host is ended there.
        [Fact]
        public void HostRunsDocumentFileUpToItsLicenceGate()
        {
            string arguments = string.Format("\"{0}\" \"{1}\" TalreLio.GhostDoc.VsPackage \"{2}\" --caret \"{3}:7:20\" --group {4} 8201",
                RemoteLoaderTests.Out("VisualStudioHost.exe"), RemoteLoaderTests.Out("DocumentationMaintenance.dll"), Path.Combine(dir, "Demo.sln"), Path.Combine(dir, "Calc.cs"), Group);
            var start = new ProcessStartInfo("mono", arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            start.EnvironmentVariables["HOME"] = dir;
            string logged = "";
            using (Process host = Process.Start(start))
            {
                try
                {
                    for (DateTime limit = DateTime.Now.AddMinutes(2); !logged.Contains("DocumentFileCommandImplementation->Run...") && !host.HasExited && DateTime.Now < limit; System.Threading.Thread.Sleep(50))
                    {
                        string log = Directory.GetFiles(dir, "*.log", SearchOption.AllDirectories).FirstOrDefault();
                        if (log != null) using (var reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))) logged = reader.ReadToEnd();
                    }
                    Assert.False(host.HasExited, "the host ended: " + logged);
                }
                finally
                {
                    if (!host.HasExited) host.Kill();
                }
            }
            Assert.Contains("DocumentFileCommandImplementation->Run...", logged);
            string run = logged.Substring(logged.IndexOf("DocumentFileCommandImplementation->Run..."));
            Assert.DoesNotContain("DocumentThisCommandImplementation->Run", run);
            Assert.DoesNotContain("only works with source code files", run);
        }
    }
}
