using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.Core.Services;
using TalreLio.GhostDoc;
using VisualStudio.StandIn;
using VisualStudio.StandIn.Host;
using Xunit;

namespace TalreLio.Tests
{
    // The documentation package (054) in the Visual Studio stand-in: created, sited and loaded as the example host does,
    // its commands run by their IDs through its IOleCommandTarget. The free edition has no licence gate on these paths.
    [Collection("ServiceManager")]
    public partial class DocPackageTests : IDisposable
    {
        private static readonly Guid Group = new Guid("0c6a1f5e-3b8d-4f5a-9a2e-6d7c1b4e8f20");
        private readonly string dir = Path.Combine(Path.GetTempPath(), "docpkg" + Guid.NewGuid().ToString("N"));
        private VsPackage loaded;

        public DocPackageTests()
        {
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "Demo.csproj"), "<Project Sdk=\"Microsoft.NET.Sdk\"><PropertyGroup><TargetFramework>net48</TargetFramework></PropertyGroup></Project>");
            File.WriteAllText(Path.Combine(dir, "Demo.sln"), "Microsoft Visual Studio Solution File, Format Version 12.00\nProject(\"{9A19103F-16F7-4668-BE54-9A1E7A4F7556}\") = \"Demo\", \"Demo.csproj\", \"{11111111-2222-3333-4444-555555555555}\"\nEndProject\nGlobal\nEndGlobal\n");
            File.WriteAllText(Path.Combine(dir, "Calc.cs"), "namespace Demo\n{\n    public class Calc\n    {\n        public int Total { get; set; }\n\n        public int Add(int first, int second)\n        {\n            return first + second;\n        }\n    }\n}\n");
            Directory.CreateDirectory(Path.Combine(dir, "vb"));
            File.WriteAllText(Path.Combine(dir, "vb", "Demo.vbproj"), File.ReadAllText(Path.Combine(dir, "Demo.csproj")));
            File.WriteAllText(Path.Combine(dir, "vb", "Demo.sln"), File.ReadAllText(Path.Combine(dir, "Demo.sln")).Replace("9A19103F-16F7-4668-BE54-9A1E7A4F7556", "F184B08F-C81C-45F6-A57F-5ABD9991F28F").Replace("Demo.csproj", "Demo.vbproj"));
            File.WriteAllText(Path.Combine(dir, "vb", "Calc.vb"), "Public Class Calc\n    Public Function Add(first As Integer, second As Integer) As Integer\n        Return first + second\n    End Function\nEnd Class\n");
        }

        public void Dispose()
        {
            if (loaded != null) loaded.RuleConfigurationFile.AutomaticRefreshEnabled = false; // Load (8198) watches the user's file again
            ServiceManager.Services.UnloadAllServices();
            Directory.Delete(dir, true);
        }

        // Document This (8194) from the host's command line, as the README starts it: the comment generated for the
        // member or type under the caret is written above it in the file, at its indent, the rule's end marker removed.
        // Typing /// on the empty line above a method (the package's keystroke filter on the text view) runs it the same.
        [Theory]
        [InlineData("Calc.cs", 7, "public int Add", "        /// <param name=\"first\">The first.</param>", null)]
        [InlineData("Calc.cs", 5, "public int Total", "        /// Gets or sets the total.", null)]
        [InlineData("Calc.cs", 3, "public class Calc", "    /// </summary>", null)]
        [InlineData("Calc.cs", 6, "public int Add", "        /// <param name=\"first\">The first.</param>", null)]
        [InlineData("vb/Calc.vb", 2, "Public Function Add", "    ''' <param name=\"first\">The first.</param>", null)]
        [InlineData("Calc.cs", 6, "public int Add", "        /// <param name=\"second\">The second.</param>", "///")]
        public void DocumentThisWritesTheCommentAboveTheMember(string name, int line, string member, string expected, string typed)
        {
            string file = Path.Combine(dir, name);
            string arguments = string.Format("\"{0}\" \"{1}\" TalreLio.GhostDoc.VsPackage \"{2}\" --caret \"{3}:{4}:{6}\" --group {5} {7}",
                RemoteLoaderTests.Out("VisualStudioHost.exe"), RemoteLoaderTests.Out("DocComments.dll"), Path.Combine(Path.GetDirectoryName(file), "Demo.sln"), file, line, Group,
                typed == null ? 20 : 1, typed == null ? "8194" : "--type " + typed);
            var start = new ProcessStartInfo("mono", arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            start.EnvironmentVariables["HOME"] = dir; // the host's user folder and registry: the test's own
            using (Process host = Process.Start(start))
            {
                string output = host.StandardOutput.ReadToEnd();
                Assert.True(host.WaitForExit(120000));
                Assert.Contains(typed == null ? "command 8194: executed (0)" : "", output);
            }
            string[] lines = File.ReadAllLines(file);
            int at = Array.FindIndex(lines, l => l.Contains(member));
            string prefix = expected.Trim().Substring(0, 3);
            Assert.Contains(expected, lines.Take(at).SkipWhile(l => !l.Trim().StartsWith(prefix + " <summary>")));
            Assert.StartsWith(prefix, lines[at - 1].Trim());
            Assert.DoesNotContain(typed ?? "-", lines.Select(l => l.Trim()));
            Assert.DoesNotContain("{CC2D43FA", string.Join("\n", lines));
        }

        // Creates the package in this process as the host does and returns its configuration file: the configuration it loaded,
        // saved in the test's folder. The package watches its file; a reload that reads it half-written (other tests and runs
        // write the user's) shows a message box from the watcher's thread, whose X11 calls then block the test's.
        private IOleCommandTarget Load(out RuleConfigurationFile configuration, StandInDte dte = null)
        {
            var package = loaded = (VsPackage)VisualStudioHost.CreatePackage(typeof(VsPackage).Assembly.Location, typeof(VsPackage).FullName, dte ?? new StandInDte(), new StandInShell());
            package.RuleConfigurationFile.AutomaticRefreshEnabled = false;
            // The user's choice not to see the error report dialog: what the stand-in lacks is logged.
            ((TalreLio.Core.Services.PropertyService)ServiceManager.Services.GetService(typeof(TalreLio.Core.Services.PropertyService))).SetProperty("ShowExceptionToUI", "False");
            package.RuleConfigurationFile.Configuration.Save(Path.Combine(dir, "Configuration.gdc"));
            configuration = package.RuleConfigurationFile = new RuleConfigurationFile(Path.Combine(dir, "Configuration.gdc")) { Configuration = package.RuleConfigurationFile.Configuration };
            return package;
        }

        // Runs the command; once its modal form of the named type shows, the action runs on it (the form is closed if it throws).
        private static void RunWithDialog(IOleCommandTarget package, uint command, string formType, Action<Form> action)
        {
            RunWithDialog(() => Assert.Equal(0, VisualStudioHost.Invoke(package, Group, command)), formType, action);
        }

        private static void RunWithDialog(Action open, string formType, Action<Form> action)
        {
            Func<string> answered = Answer(formType, action);
            open();
            string error = answered();
            Assert.True(error == null, error);
        }

        // Waits for the next modal form of the named type and runs the action on it (the form is closed if it throws);
        // the result tells what went wrong (null: the form came and the action ran). Other modal forms still open after
        // a minute are named (title, a message box's text) and closed, so that the test fails instead of waiting for ever.
        private static Func<string> Answer(string formType, Action<Form> action)
        {
            string error = formType + " was not shown";
            DateTime limit = DateTime.Now.AddMinutes(1);
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form[] shown = Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.Modal).ToArray();
                Form form = shown.FirstOrDefault(f => f.GetType().Name == formType);
                if (form == null && shown.Length > 0 && DateTime.Now > limit)
                {
                    timer.Stop();
                    error += " within a minute; open: " + string.Join("; ", shown.Select(f => f.GetType().Name + " \"" + f.Text + "\" " + f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(f)));
                    foreach (Form open in Enumerable.Reverse(shown)) open.Close();
                }
                if (form == null) return;
                timer.Stop();
                error = null;
                try { action(form); } catch (Exception ex) { error = ex.ToString(); form.Close(); }
            };
            timer.Start();
            return () => error;
        }

        // Answers Mono's file dialog (its form's owner is the FileDialog) with the file.
        private static void ChooseFile(Form dialog, string file)
        {
            object owner = dialog.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
            ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner)).Text = file;
            ((Button)typeof(FileDialog).GetField("openSaveButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner)).PerformClick();
        }

        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        // The free edition's Document File (8201) and Document Type (8208) show the Pro teaser by the caret and leave the file as it is.
        [Theory]
        [InlineData(8201u)]
        [InlineData(8208u)]
        public void DocumentFileAndTypeShowTheProTeaser(uint command)
        {
            string file = Path.Combine(dir, "Calc.cs");
            string before = File.ReadAllText(file);
            var dte = new StandInDte();
            RuleConfigurationFile configuration;
            IOleCommandTarget package = Load(out configuration, dte);
            dte.Solution.Open(Path.Combine(dir, "Demo.sln"));
            VisualStudioHost.OpenAt(dte, file + ":7:20");
            Assert.Equal(0, VisualStudioHost.Invoke(package, Group, command));
            Form teaser = Application.OpenForms.Cast<Form>().Single(f => f.GetType().Name == "TeaserBalloon");
            Assert.True(teaser.Visible);
            teaser.Close();
            ((StandInDocuments)dte.Documents).SaveAll();
            Assert.Equal(before, File.ReadAllText(file));
        }

        // Unload (8197) hides the package's commands; Load (8198) brings them back.
        [Fact]
        public void UnloadHidesTheCommandsAndLoadBringsThemBack()
        {
            RuleConfigurationFile configuration;
            IOleCommandTarget package = Load(out configuration);
            Func<uint, OLECMDF> status = command =>
            {
                var query = new[] { new OLECMD { cmdID = command } };
                Guid group = Group;
                package.QueryStatus(ref group, 1, query, IntPtr.Zero);
                return (OLECMDF)query[0].cmdf;
            };
            Assert.Equal(0, VisualStudioHost.Invoke(package, Group, 8197));
            Assert.Equal(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_INVISIBLE, status(8194));
            Assert.Equal(0, VisualStudioHost.Invoke(package, Group, 8198));
            Assert.False(status(8194).HasFlag(OLECMDF.OLECMDF_INVISIBLE));
        }

        // Configure (8193) opens the options; a macro changed on its Macros page is in the configuration file after OK.
        [Fact]
        public void OptionsChangedAndConfirmedAreSavedToTheConfigurationFile()
        {
            RuleConfigurationFile configuration;
            IOleCommandTarget package = Load(out configuration);
            RunWithDialog(package, 8193, "OptionsForm", form =>
            {
                object macros = Field<ArrayList>(form, "optionPages").Cast<object>().Single(p => p.GetType().Name == "OptionsPage3");
                Field<TextBox>(macros, "trueTextBox").Text = "<c>yes</c>";
                Field<Button>(form, "okButton").PerformClick();
            });
            var saved = new RuleConfigurationFile(configuration.FilePath);
            saved.Load();
            Assert.Equal("<c>yes</c>", saved.Configuration.Options.TrueAsText);
        }

        // The configuration command (8200) offers to start again from the default configuration; choosing it rewrites the file.
        [Fact]
        public void ConfigurationDialogResetsTheFileToTheDefaultConfiguration()
        {
            RuleConfigurationFile configuration;
            IOleCommandTarget package = Load(out configuration);
            configuration.Configuration.Options.TrueAsText = "<c>yes</c>";
            configuration.Save();
            RunWithDialog(package, 8200, "ConfigurationDialog", form => form.Controls.Cast<Control>().OfType<Button>().Single(b => b.Name == "defaultButton").PerformClick());
            var saved = new RuleConfigurationFile(configuration.FilePath);
            saved.Load();
            Assert.Equal("<c>true</c>", saved.Configuration.Options.TrueAsText);
        }

        // View generated XML (8221) shows its wait dialog owned by the IDE's main window (a real window handle in the stand-in).
        [Fact]
        public void ViewGeneratedXmlShowsItsWaitDialogOverTheMainWindow()
        {
            var dte = new StandInDte();
            RuleConfigurationFile configuration;
            IOleCommandTarget package = Load(out configuration, dte);
            dte.Solution.Open(Path.Combine(dir, "Demo.sln"));
            VisualStudioHost.OpenAt(dte, Path.Combine(dir, "Calc.cs") + ":7:20");
            Assert.Equal(0, VisualStudioHost.Invoke(package, Group, 8221));
            Form wait = Application.OpenForms.Cast<Form>().Single(f => f.GetType().Name == "WaitDialogForm");
            Assert.Equal(dte.MainWindow.HWnd, wait.Owner.Handle);
            wait.Close();
        }

        // View generated XML from the host, on the solution the IDE has opened: it finds the file's project and unpacks the help
        // template into a new preview folder (the template's file names after that are hidden: the preview ends there).
        [Fact]
        public void ViewGeneratedXmlUnpacksTheHelpTemplate()
        {
            string arguments = string.Format("\"{0}\" \"{1}\" TalreLio.GhostDoc.VsPackage \"{2}\" --caret \"{3}:7:20\" --group {4} 8221",
                RemoteLoaderTests.Out("VisualStudioHost.exe"), RemoteLoaderTests.Out("DocComments.dll"), Path.Combine(dir, "Demo.sln"), Path.Combine(dir, "Calc.cs"), Group);
            var start = new ProcessStartInfo("mono", arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            start.EnvironmentVariables["TMPDIR"] = dir; // the host's temp folder: other runs on the machine make folders of that name too
            start.EnvironmentVariables["HOME"] = dir; // the host's user folder and registry: the test's own
            using (Process host = Process.Start(start))
            {
                Assert.Contains("command 8221: executed (0)", host.StandardOutput.ReadToEnd());
                Assert.True(host.WaitForExit(120000));
            }
            string preview = Directory.GetDirectories(dir, "TalreLio.GhostDoc`*").Single();
            Assert.True(File.Exists(Path.Combine(preview, "Theme", "FlatGray.theme")));
        }
    
        // Check for updates (8211) asks the update service's stand-in, serving this build: the version it offers (the shared
        // library's, 3.3) is not newer than the package's (5.9), and the update window says so.
        [Fact]
        public void CheckForUpdatesAsksTheUpdateServiceAndFindsNoNewerVersion()
        {
            int port = ProductUpdateTests.Port;
            RuleConfigurationFile configuration;
            IOleCommandTarget package = Load(out configuration);
            using (var server = new TalreLio.Update.StandIn.UpdateServicesServer(AppDomain.CurrentDomain.BaseDirectory, port))
            {
                System.Net.WebRequest.RegisterPrefix("https://ws.productupdates.example/", new TalreLio.Update.StandIn.LocalRequestCreator(server.Url));
                string offered = null;
                RunWithDialog(package, 8211, "ProductUpdateForm", form =>
                {
                    // The window asks the service once shown (on its timer) and shows the version offered.
                    Label label = Field<Label>(form, "newVersionInfoLabel");
                    PackageCommandTests.Until(() => label.Text.Length > 0, "the update window showed no answer");
                    offered = label.Text;
                    form.Close();
                });
                Assert.Equal("There are no updates available.", offered);
            }
        }

        // The options' Export writes the configuration to the file chosen.
        [Fact]
        public void ExportWritesTheConfigurationToAFile()
        {
            RuleConfigurationFile configuration;
            IOleCommandTarget package = Load(out configuration);
            string file = Path.Combine(dir, "Exported.gdc");
            RunWithDialog(package, 8193, "OptionsForm", options =>
            {
                RunWithDialog(() => Field<Button>(options, "exportButton").PerformClick(), "ExportConfigurationDialog2", export =>
                    RunWithDialog(() => Field<Button>(export, "c_btnExport").PerformClick(), "DialogForm", chooser => ChooseFile(chooser, file)));
                options.Close();
            });
            var exported = new RuleConfigurationFile(file);
            exported.Load();
            Assert.Equal(configuration.Configuration.Options.TrueAsText, exported.Configuration.Options.TrueAsText);
        }

        // The options' Import reads an exported file back: the import dialog lists its differences and Import takes them in
        // (an option and a word list, which the pages show again so that OK keeps them).
        [Fact]
        public void ImportReadsAnExportedConfigurationBack()
        {
            RuleConfigurationFile configuration;
            IOleCommandTarget package = Load(out configuration);
            string file = Path.Combine(dir, "Exported.gdc");
            configuration.Configuration.Options.TrueAsText = "<c>yes</c>";
            configuration.Configuration.Acronyms.Include("QUAX");
            configuration.Save();
            File.Copy(configuration.FilePath, file);
            configuration.Configuration.Options.TrueAsText = "<c>true</c>";
            configuration.Configuration.Acronyms.Remove("QUAX");
            configuration.Save();
            RunWithDialog(package, 8193, "OptionsForm", options =>
            {
                Func<string> imported = Answer("ConfigurationImportDialog", import => Field<Button>(import, "ImportButton").PerformClick());
                RunWithDialog(() => Field<Button>(options, "importButton").PerformClick(), "DialogForm", chooser => ChooseFile(chooser, file));
                Assert.Null(imported());
                Field<Button>(options, "okButton").PerformClick();
            });
            var saved = new RuleConfigurationFile(configuration.FilePath);
            saved.Load();
            Assert.Equal("<c>yes</c>", saved.Configuration.Options.TrueAsText);
            Assert.True(saved.Configuration.Acronyms.IsAcronym("QUAX"));
        }

        // Importing a file that lacks only what the user has added since: nothing is there to import, and the options'
        // Import says so instead of opening the import dialog with an empty list.
        [Fact]
        public void ImportOfAFileWithNothingNewSaysThereIsNothingToImport()
        {
            RuleConfigurationFile configuration;
            IOleCommandTarget package = Load(out configuration);
            string file = Path.Combine(dir, "Exported.gdc");
            File.Copy(configuration.FilePath, file);
            configuration.Configuration.Acronyms.Include("ZORB");
            configuration.Save();
            string said = null;
            RunWithDialog(package, 8193, "OptionsForm", options =>
            {
                Func<string> told = Answer("MessageBoxForm", message => { said = Field<string>(message, "msgbox_text"); message.Close(); });
                RunWithDialog(() => Field<Button>(options, "importButton").PerformClick(), "DialogForm", chooser => ChooseFile(chooser, file));
                Assert.Null(told());
                options.Close();
            });
            Assert.Equal("Nothing significant found to import.", said);
        }

        // Build help (8226) with HTML Help Workshop (its compiler's stand-in as HHC.EXE where the code looks for it) and the
        // .NET 4 policy key in a registry of its own: the dialog opens, and its OK asks for a code sample language, whose
        // boxes the free edition disables unchecked, so the build does not start.
        [Fact]
        public void BuildHelpAsksForACodeSampleLanguage()
        {
            Action restore = HelpWorkshop(dir);
            try
            {
                var dte = new StandInDte();
                RuleConfigurationFile configuration;
                IOleCommandTarget package = Load(out configuration, dte);
                dte.Solution.Open(Path.Combine(dir, "Demo.sln"));
                // As the package's solution sink does (one per process, advised by the first package created).
                ((TalreLio.CodeObjectModel.Reflection.IProjectService)ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService))).OpenSolutionFromDTE(dte);
                string said = null;
                RunWithDialog(package, 8226, "HelpConfigurationForm", form =>
                {
                    Func<string> box = Answer("MessageBoxForm", message => { said = Field<string>(message, "msgbox_text"); message.Close(); });
                    Field<Button>(form, "loadButton").PerformClick();
                    Assert.Null(box());
                    form.Close();
                });
                Assert.Equal("Must have at least one Code Sample Language selected.", said);
            }
            finally
            {
                restore();
            }
        }

        // HTML Help Workshop's compiler (its stand-in as HHC.EXE) where the code looks for it, and the .NET 4 policy key in a
        // registry of its own in the folder; what it returns puts both back.
        internal static Action HelpWorkshop(string dir)
        {
            string workshop = Path.Combine(dir, "pf", "\\HTML Help Workshop"), policy = Path.Combine(dir, "reg", "LocalMachine", "software", "microsoft", ".netframework", "policy", "v4.0");
            Directory.CreateDirectory(workshop);
            Directory.CreateDirectory(policy);
            File.Copy(RemoteLoaderTests.Out("Stubs.dll"), Path.Combine(workshop, "HHC.EXE"), true);
            File.WriteAllText(Path.Combine(policy, "values.xml"), "<values/>");
            string programFiles = Environment.GetEnvironmentVariable("ProgramFiles(x86)");
            Environment.SetEnvironmentVariable("ProgramFiles(x86)", Path.Combine(dir, "pf"));
            object store = MachineStore(Path.Combine(dir, "reg"));
            return () =>
            {
                MachineStore(store);
                Environment.SetEnvironmentVariable("ProgramFiles(x86)", programFiles);
                Directory.Delete(workshop, true); // Mono reads the leading backslash as a root: the folder is /HTML Help Workshop
            };
        }

        // Points Mono's registry at another machine store (as MONO_REGISTRY_PATH would at start) and returns the one it had.
        private static object MachineStore(object path)
        {
            Type handler = typeof(Microsoft.Win32.Registry).Assembly.GetType("Microsoft.Win32.KeyHandler");
            FieldInfo store = handler.GetField("machine_store", BindingFlags.Static | BindingFlags.NonPublic);
            object before = handler.GetProperty("MachineStore", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            store.SetValue(null, path);
            ((Hashtable)handler.GetField("key_to_handler", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Remove(Microsoft.Win32.Registry.LocalMachine);
            return before;
        }
}
}
