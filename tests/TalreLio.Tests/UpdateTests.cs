using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using TalreLio.Update.StandIn;
using Xunit;

namespace TalreLio.Tests
{
    // The update programs under Mono with a registry of their own (MONO_REGISTRY_PATH): the product folder
    // (an administrator's install: EAdmin) and the IDE folder of version 9.0 are temp folders. UpdateCheck.exe
    // (008) asks the stand-in of the update service, serving a newer rule assembly and its archive;
    // UpdateInstall.exe (003) runs as the update check starts it.
    public class UpdateTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private const string RuleDll = "TalreLio.CodeItRight.Rules.General.dll";

        private string App { get { return Path.Combine(root, "app"); } }
        private string Ide { get { return Path.Combine(root, "ide"); } }
        private string Updates { get { return Path.Combine(Ide, "CodeIt.Right Updates"); } }

        public UpdateTests()
        {
            Directory.CreateDirectory(Path.Combine(App, "Rules"));
            Directory.CreateDirectory(Path.Combine(Ide, "PrivateAssemblies"));
            Directory.CreateDirectory(Updates);
            File.WriteAllText(Path.Combine(Ide, "devenv.exe"), string.Empty);
            Value(@"software\talrelio\codeit.right", App, "<value name=\"EAdmin\" type=\"string\">PLACEHOLDER</value>");
            Value(@"software\microsoft\visualstudio\9.0", Ide + "/", "");
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        private void Value(string key, string installDir, string more)
        {
            string dir = Path.Combine(root, "reg", "LocalMachine", key.Replace('\\', '/'));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "values.xml"), "<values><value name=\"InstallDir\" type=\"string\">" + installDir + "</value>" + more + "</values>");
        }

        // The stand-in serves the rule assembly of this build and an archive holding it.
        private UpdateServicesServer Serve()
        {
            string served = Directory.CreateDirectory(Path.Combine(root, "served")).FullName;
            File.Copy(Out(RuleDll), Path.Combine(served, RuleDll));
            using (ZipArchive zip = ZipFile.Open(Path.Combine(served, "rules.zip"), ZipArchiveMode.Create))
            {
                zip.CreateEntryFromFile(Out(RuleDll), RuleDll);
            }
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            return new UpdateServicesServer(served, port);
        }

        private string Log()
        {
            string log = Directory.GetFiles(root, "CodeIt.Right.RuleUpdate.log", SearchOption.AllDirectories).FirstOrDefault();
            return log == null ? string.Empty : File.ReadAllText(log);
        }

        private static string Out(string file)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "out", file)))
            {
                dir = Path.GetDirectoryName(dir);
            }
            return Path.Combine(dir, "out", file);
        }

        private int Run(string arguments)
        {
            var psi = new ProcessStartInfo("mono", "\"" + Out("TalreLio.CodeItRight.UpdateInstall.exe") + "\" " + arguments) { UseShellExecute = false, RedirectStandardError = true };
            psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(root, "reg");
            psi.EnvironmentVariables["HOME"] = root;
            psi.EnvironmentVariables.Remove("DISPLAY");
            using (Process install = Process.Start(psi))
            {
                install.StandardError.ReadToEnd();
                install.WaitForExit();
                return install.ExitCode;
            }
        }

        [Fact]
        public void CopyFilesMovesThePendingRuleAssembliesIntoTheIdeAndRulesFolders()
        {
            File.Copy(Out(RuleDll), Path.Combine(Updates, RuleDll));
            Assert.Equal(255, Run("/copyfiles /9.0")); // Main's -1: no result for /c (Unix exit codes are 8 bits)
            Assert.True(File.Exists(Path.Combine(Ide, "PrivateAssemblies", RuleDll)));
            Assert.True(File.Exists(Path.Combine(App, "Rules", RuleDll)));
            Assert.False(File.Exists(Path.Combine(Updates, RuleDll)));
        }

        [Fact]
        public void TooFewArgumentsGiveTheProgramsOwnExitCode()
        {
            Assert.Equal(255, Run("/copyfiles"));
        }
    }
}
