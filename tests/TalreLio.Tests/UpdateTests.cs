using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using RuleUpdates;
using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.CodeItRight.Sdk.Core.UpdateCheck;
using TalreLio.Core.Services;
using Xunit;

namespace TalreLio.Tests
{
    // The update programs under Mono with a registry of their own (MONO_REGISTRY_PATH): the product folder, the
    // IDE folder of version 9.0 and the shared folder an administrator publishes rule updates to are temp folders.
    // Constants.Property.IsAdmin reads its value through the core's string decoder, which decodes nothing, so
    // this build is never the administrator's install: UpdateCheck.exe (008) takes its updates from the shared
    // folder, never from the update service, and UpdateInstall.exe (003) writes no UpdateConfig.xml.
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
            Value(@"software\talrelio\codeit.right", App, "<value name=\"SharedFolder\" type=\"string\">" + Path.Combine(root, "shared") + "</value>");
            Value(@"software\microsoft\visualstudio\9.0", Ide + "/", string.Empty);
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

        // UpdateCheck's /ur path as its Main takes it, in a domain of its own (which reads the registry of this
        // test): its services, the wizard, its Download & Install button, then Main's start of UpdateInstall.exe
        // for the downloaded assemblies. Mono raises Move when it creates a form, before Shown gives the wizard
        // its first page, which WizardWindow's Move handler (it keeps nothing it reads) takes for granted: the
        // test takes that handler off.
        private static void UpdateCheckDomain()
        {
            AppDomain domain = AppDomain.CurrentDomain;
            ServiceManager.Services.AddService(new PropertyService());
            ServiceManager.Services.AddService(new HandledExceptionService());
            ServiceManager.Services.AddService(new RuleService());
            ServiceManager.Services.InitializeServices();
            TalreLio.Core.Constants.Version = "9.0";
            const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Static;
            typeof(UpdateCheckProgram).GetField("vsVersion", Private).SetValue(null, "9.0");
            string update = "1.0.0.0|1.0.0.0|location|serial|signature";
            using (var wizard = new UpdateWizardWindow(update, false, 'r'))
            {
                wizard.Move -= (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), wizard, "NewWizard_Move");
                wizard.Show();
                for (int i = 0; i < 600 && wizard.PendingRules == null; i++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(50);
                }
                domain.SetData("listed", string.Join(",", wizard.PendingRules.Cast<RuleAssemblyInformation>().Select(rule => Path.GetFileName(rule.File))));
                Button download = Controls(wizard).OfType<Button>().Single(button => button.Text == "&Download && Install Now");
                download.PerformClick();
                domain.SetData("downloaded", wizard.PendingRules.Cast<RuleAssemblyInformation>().All(rule => File.Exists(rule.DownloadedTempFile)));
                domain.SetData("installed", typeof(UpdateCheckProgram).GetMethod("CheckForAssemblies", Private).Invoke(null, new object[] { wizard.Text, wizard.PendingRules, false, update, wizard.NewRuleUpdate }));
            }
        }

        private static System.Collections.Generic.IEnumerable<Control> Controls(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(Controls(child)));
        }

        [Fact]
        public void UpdateCheckListsTheSharedFoldersRuleUpdateAndUpdateInstallPutsItInTheIdeFolders()
        {
            string published = Directory.CreateDirectory(Path.Combine(root, "shared", "Updates", "1.0.0.0")).FullName;
            File.Copy(Out(RuleDll), Path.Combine(published, RuleDll));
            // UpdateInstall.exe is started by its name in the product folder (its copy there finds the rest of the
            // build through MONO_PATH), with the registry and home of this test.
            foreach (string file in new[] { "TalreLio.CodeItRight.UpdateInstall.exe", "TalreLio.CodeItRight.UpdateInstall.exe.config" })
            {
                File.Copy(Out(file), Path.Combine(App, file));
            }
            string directory = Environment.CurrentDirectory;
            string[] names = { "MONO_PATH", "MONO_REGISTRY_PATH", "HOME" }, values = { Path.GetDirectoryName(Out(RuleDll)), Path.Combine(root, "reg"), root };
            string[] saved = names.Select(Environment.GetEnvironmentVariable).ToArray();
            Environment.CurrentDirectory = App;
            for (int i = 0; i < names.Length; i++)
            {
                Environment.SetEnvironmentVariable(names[i], values[i]);
            }
            AppDomain domain = AppDomain.CreateDomain("UpdateCheck", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(UpdateCheckDomain);
                Assert.Equal(RuleDll, domain.GetData("listed"));
                Assert.Equal(true, domain.GetData("downloaded"));
                Assert.Equal(true, domain.GetData("installed"));
            }
            finally
            {
                AppDomain.Unload(domain);
                for (int i = 0; i < names.Length; i++)
                {
                    Environment.SetEnvironmentVariable(names[i], saved[i]);
                }
                Environment.CurrentDirectory = directory;
            }
            // UpdateInstall /u read the data file (through the CreateFile stand-in) and installed the assembly.
            Assert.True(File.Exists(Path.Combine(Ide, RuleDll)));
            Assert.True(File.Exists(Path.Combine(Updates, RuleDll)));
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
