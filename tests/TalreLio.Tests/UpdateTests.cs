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

        private int Run(string arguments)
        {
            var psi = new ProcessStartInfo("mono", "\"" + RemoteLoaderTests.Out("TalreLio.CodeItRight.UpdateInstall.exe") + "\" " + arguments) { UseShellExecute = false, RedirectStandardError = true };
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

        // UpdateCheck.exe's Main in a domain of its own (which reads the registry of this test), with the argument
        // string the update command passes (/s: the command line's /ruleupdate; /ur: the menu command). A timer in
        // its modal loop clicks as a user would: Download & Install once the wizard lists the rule update, then
        // Finish; Main then starts UpdateInstall.exe for the downloaded assemblies.
        private static void UpdateCheckDomain()
        {
            AppDomain domain = AppDomain.CurrentDomain;
            var clicks = new System.Collections.Generic.List<string>();
            var timer = new Timer { Interval = 100 };
            timer.Tick += delegate
            {
                UpdateWizardWindow wizard = Application.OpenForms.OfType<UpdateWizardWindow>().FirstOrDefault();
                if (wizard != null && wizard.PendingRules != null)
                {
                    domain.SetData("listed", domain.GetData("listed") ?? string.Join(",", wizard.PendingRules.Cast<RuleAssemblyInformation>().Select(rule => Path.GetFileName(rule.File))));
                    Button button = Controls(wizard).OfType<Button>().FirstOrDefault(b => b.Visible && b.Enabled && (b.Text == "&Download && Install Now" || b.Text == "&Finish") && !clicks.Contains(b.Text));
                    if (button != null)
                    {
                        clicks.Add(button.Text);
                        button.PerformClick();
                    }
                }
            };
            timer.Start();
            typeof(UpdateCheckProgram).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new[] { (string)domain.GetData("switch"), "1.0.0.0|1.0.0.0|location|serial|signature", "/9.0" } });
            timer.Dispose();
            domain.SetData("clicked", string.Join(",", clicks));
        }

        private static System.Collections.Generic.IEnumerable<Control> Controls(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(Controls(child)));
        }

        [Theory]
        [InlineData("/s")]
        [InlineData("/ur")]
        public void UpdateCheckListsTheSharedFoldersRuleUpdateAndUpdateInstallPutsItInTheIdeFolders(string flag)
        {
            string published = Directory.CreateDirectory(Path.Combine(root, "shared", "Updates", "1.0.0.0")).FullName;
            File.Copy(RemoteLoaderTests.Out(RuleDll), Path.Combine(published, RuleDll));
            // UpdateInstall.exe is started by its name in the product folder (its copy there finds the rest of the
            // build through MONO_PATH), with the registry and home of this test.
            foreach (string file in new[] { "TalreLio.CodeItRight.UpdateInstall.exe", "TalreLio.CodeItRight.UpdateInstall.exe.config" })
            {
                File.Copy(RemoteLoaderTests.Out(file), Path.Combine(App, file));
            }
            string directory = Environment.CurrentDirectory;
            string[] names = { "MONO_PATH", "MONO_REGISTRY_PATH", "HOME" }, values = { Path.GetDirectoryName(RemoteLoaderTests.Out(RuleDll)), Path.Combine(root, "reg"), root };
            string[] saved = names.Select(Environment.GetEnvironmentVariable).ToArray();
            Environment.CurrentDirectory = App;
            for (int i = 0; i < names.Length; i++)
            {
                Environment.SetEnvironmentVariable(names[i], values[i]);
            }
            AppDomain domain = AppDomain.CreateDomain("UpdateCheck", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.SetData("switch", flag);
                domain.DoCallBack(UpdateCheckDomain);
                Assert.Equal(RuleDll, domain.GetData("listed"));
                Assert.Equal("&Download && Install Now,&Finish", domain.GetData("clicked"));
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
            File.Copy(RemoteLoaderTests.Out(RuleDll), Path.Combine(Updates, RuleDll));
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

        [Fact]
        public void AnEmptyProfileUpdateListFindsNoProfile()
        {
            var profiles = new TalreLio.CodeItRight.UpdateCheck.ProfileUpdateCollection();
            Assert.Equal(-1, profiles.IndexOf(new TalreLio.CodeItRight.UpdateCheck.ProfileUpdate("Profile.xml", "Profile")));
        }
    }
}
