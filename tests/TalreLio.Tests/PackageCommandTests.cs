using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Analysis;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.Win32;
using TalreLio.CodeItRight;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using VisualStudio.StandIn;
using VisualStudio.StandIn.Host;
using Xunit;

namespace TalreLio.Tests
{
    // The analysis package (052) on the Visual Studio stand-in, sited as the example host sites it; its commands run by
    // their ids through its IOleCommandTarget. Its Initialize stops at the licence check (ConfigurationCache), its load at
    // RegistryAccess.CheckForFooValue and StartPackage at the licence check again: all stay in force, and the run goes on
    // right behind each.
    [Collection("ServiceManager")]
    public partial class PackageCommandTests : IDisposable
    {
        private readonly string directory = Environment.CurrentDirectory;
        internal readonly string folder = Path.Combine(Path.GetTempPath(), "package-" + Guid.NewGuid().ToString("N"));
        internal readonly StandInDte dte = new StandInDte();
        private readonly VsPackage package = new VsPackage();

        public PackageCommandTests()
        {
            Registry.CurrentUser.CreateSubKey("SOFTWARE").Close();
            Directory.CreateDirectory(Path.Combine(folder, "A"));
            File.WriteAllText(Path.Combine(folder, "A", "Bad.cs"), "namespace A\n{\n    public class Reader\n    {\n        public int Read(int value)\n        {\n            return value + 1;\n        }\n    }\n}\n");
            File.WriteAllText(Path.Combine(folder, "A", "A.csproj"), "<Project ToolsVersion=\"15.0\" xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\"><PropertyGroup><OutputType>Library</OutputType><RootNamespace>A</RootNamespace><AssemblyName>A</AssemblyName></PropertyGroup><ItemGroup><Compile Include=\"Bad.cs\" /></ItemGroup></Project>");
            File.WriteAllText(Path.Combine(folder, "S.sln"), "Microsoft Visual Studio Solution File, Format Version 12.00\nProject(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"A\", \"A/A.csproj\", \"{6D1F1E51-0B8A-4C47-9B51-2E1D7A0B0A01}\"\nEndProject\n");

            EngineTests.InstallRules();
            var shell = new StandInShell();
            VisualStudioHost.OfferServices(package, dte, shell);
            Gate(() => Call(package, "Initialize"));
            // The user's choices not to see the error report dialog (saved, as the services reload the file): what the
            // stand-in lacks is logged.
            var properties = (PropertyService)ServiceManager.Services.GetService(typeof(PropertyService));
            properties.SetProperty("ShowExceptionToUI", "False");
            properties.SetProperty("ShowStyleCopPluginWarning", "False"); // and not to be asked about StyleCop
            properties.UnloadService();
            // The end of the shell's load loads the package, up to RegistryAccess.CheckForFooValue; behind it StartPackage.
            shell.EndZombieState();
            Assert.True(package.Loaded);
            Gate(() => Call(package, "StartPackage", true));
            // The IDE opens the solution; the package's background-load handler reads it from the DTE.
            dte.Solution.Open(Path.Combine(folder, "S.sln"));
            Environment.CurrentDirectory = folder; // the IDE works in the folder of the open solution
            SolutionEventsListener.GetInstance().OpenSolutionInternal();
        }

        public void Dispose()
        {
            ServiceManager.Services.UnloadAllServices();
            Environment.CurrentDirectory = directory;
        }

        private static void Gate(Action run)
        {
            var refused = Assert.Throws<TargetInvocationException>(run);
            Assert.Equal("Analysis.ConfigurationCache", ((TypeInitializationException)refused.InnerException).TypeName);
        }

        private static object Call(object target, string method, params object[] arguments)
        {
            return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, Array.ConvertAll(arguments, a => a.GetType()), null).Invoke(target, arguments);
        }

        private OLECMDF Status(uint id)
        {
            int hr;
            return VisualStudioHost.QueryStatus(package, VersionInfo.ComponentIds.ComGuidPackage, id, out hr);
        }

        [Fact]
        public void UnloadHidesTheCommandsAndLoadShowsThemAgain()
        {
            // Unload (8785) unloads the services and the package: only Load (8784) stays enabled.
            Assert.Equal(0, VisualStudioHost.Invoke(package, VersionInfo.ComponentIds.ComGuidPackage, 8785));
            Assert.False(package.Loaded);
            Assert.Equal(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_INVISIBLE, Status(8707));
            Assert.Equal(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED, Status(8784));
            // Load (8784) loads it again, up to RegistryAccess.CheckForFooValue; Load is then hidden.
            Assert.Equal(0, VisualStudioHost.Invoke(package, VersionInfo.ComponentIds.ComGuidPackage, 8784));
            Assert.True(package.Loaded);
            Assert.Equal(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_INVISIBLE, Status(8784));
        }

        [Fact]
        public void AnalyseSolutionReportsTheViolationsOfTheOpenSolution()
        {
            Assert.Equal(1, ((IProjectService)ServiceManager.Services.GetService(typeof(IProjectService))).CurrentOpenSolution.Projects.Count);
            Assert.Equal(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED, Status(8707));
            // Behind its licence check (HostBridge.HasAccess), the command's run.
            var command = ((CommandRegistryService)ServiceManager.Services.GetService(typeof(CommandRegistryService))).FindCommand(8707u);
            ((TalreLio.CodeItRight.RulesEngine.Services.IProfileService)ServiceManager.Services.GetService(typeof(TalreLio.CodeItRight.RulesEngine.Services.IProfileService))).SetCurrentProfile(0);
            Call(command, "ProcessSolution");
            Assert.Contains(Violations(), r => r.GetType().Name == "SourceFileNameShouldMatchPublicTypeName");
        }

        [Fact]
        public void AnalyseProjectReportsTheViolationsOfTheProject()
        {
            // The project menu runs 8708 through RunProjectAnalysis(index); behind its licence check, the project's run.
            var command = ((CommandRegistryService)ServiceManager.Services.GetService(typeof(CommandRegistryService))).FindCommand(8708u);
            Assert.Equal("AnalyzeProjectCommand", command.GetType().Name);
            Call(command, "AnalyzeProjectAtIndex", 0);
            Assert.Contains(Violations(), r => r.GetType().Name == "SourceFileNameShouldMatchPublicTypeName");
        }

        [Fact]
        public void RenamingAFolderRenamesEachOfItsFiles()
        {
            // The project's folder Util with two files, renamed to Lib in the IDE (the document tracker hands the
            // project's file and the folder's old and new paths to the project service): both files get their new path.
            var projects = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            IProject project = projects.CurrentOpenSolution.Projects[0];
            string a = Path.Combine(folder, "A") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(a + "Lib");
            foreach (string name in new[] { "Helper.cs", "Other.cs" })
            {
                File.WriteAllText(a + "Lib/" + name, "namespace A\n{\n}\n");
                project.ProjectFiles.Add(a + "Util/" + name, projects.CreateProjectFile(project, name, a + "Util/" + name), false);
            }

            projects.RenameDirectoryInProject(project.FileName, a + "Util/", a + "Lib");
            Assert.Equal(new[] { "Bad.cs", "Lib/Helper.cs", "Lib/Other.cs" }, project.ProjectFiles.GetArray().Select(f => f.FullName.Substring(a.Length)).OrderBy(n => n, StringComparer.Ordinal));
        }

        [Fact]
        public void AnalyseFileReportsTheViolationsOfTheActiveFile()
        {
            string file = Path.Combine(folder, "A", "Bad.cs");
            VisualStudioHost.OpenAt(dte, file + ":3:5");
            Assert.Equal(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED, Status(8802));
            // Behind its licence check (CheckRequiredComponents), the run over the active file's project files.
            var command = ((CommandRegistryService)ServiceManager.Services.GetService(typeof(CommandRegistryService))).FindCommand(8802u);
            var files = ((IProjectService)ServiceManager.Services.GetService(typeof(IProjectService))).GetProjectFilesByFileName(dte.ActiveDocument.FullName).ToArray();
            command.GetType().BaseType.GetMethod("AsyncRun", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(command, new object[] { files, false });
            Assert.Contains(Violations(), r => r.GetType().Name == "SourceFileNameShouldMatchPublicTypeName");
        }

        [Fact]
        public void AnalyseOpenedFilesReportsTheViolationsOfTheOpenedFile()
        {
            VisualStudioHost.OpenAt(dte, Path.Combine(folder, "A", "Bad.cs") + ":3:5");
            Assert.Equal(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED, Status(8801));
            // 8801 sets the opened-files filter, then stops at the solution run's licence check (its dialog shows).
            var command = ((CommandRegistryService)ServiceManager.Services.GetService(typeof(CommandRegistryService))).FindCommand(8801u);
            Assert.Equal(new[] { "LicenseDialog" }, Answered(() => VisualStudioHost.Invoke(package, VersionInfo.ComponentIds.ComGuidPackage, 8801)));
            Assert.True(((PageCacheLoader)ServiceManager.Services.GetService(typeof(PageCacheLoader))).GetProperty("OpenedFiles", false));
            ((TalreLio.CodeItRight.RulesEngine.Services.IProfileService)ServiceManager.Services.GetService(typeof(TalreLio.CodeItRight.RulesEngine.Services.IProfileService))).SetCurrentProfile(0);
            typeof(AnalyzeSolutionCommand).GetMethod("ProcessSolution", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(command, null);
            Assert.Contains(Violations(), r => r.GetType().Name == "SourceFileNameShouldMatchPublicTypeName");
        }

        [Fact]
        public void InstantReviewOfTheActiveFileIsOffWhileInstantReviewIsOff()
        {
            var properties = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            VisualStudioHost.OpenAt(dte, Path.Combine(folder, "A", "Bad.cs") + ":3:5");
            properties.SetProperty("InstantReview", "True");
            Assert.Equal(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED, Status(8792));
            properties.SetProperty("InstantReview", "False");
            OLECMDF off = Status(8792);
            properties.SetProperty("InstantReview", "True");
            Assert.Equal(OLECMDF.OLECMDF_SUPPORTED, off);
        }

        [Fact]
        public void InstantReviewOnTurnsInstantReviewOn()
        {
            // Enable Instant Review (8791) while it is off: the setting turns on and the command shows as latched.
            var properties = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            VisualStudioHost.OpenAt(dte, Path.Combine(folder, "A", "Bad.cs") + ":3:5");
            properties.SetProperty("InstantReview", "False");
            Assert.Equal(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED, Status(8791));
            Assert.Equal(0, VisualStudioHost.Invoke(package, VersionInfo.ComponentIds.ComGuidPackage, 8791));
            Assert.True(properties.GetProperty("InstantReview", false));
            Assert.Equal(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_LATCHED, Status(8791));
        }

        [Fact]
        public void AnalysisWindowListsTheViolationsOfTheRun()
        {
            Assert.Contains(AnalyseInTheWindow().Rows.GetAllNonGroupByRows(), row => row.ListObject.GetType().Name == "SourceFileNameShouldMatchPublicTypeName");
        }

        [Fact]
        public void ExportWritesTheWindowsViolationsToAnXmlReport()
        {
            // Export (8760) is offered with one violation selected and writes the rows the grid shows.
            var grid = AnalyseInTheWindow();
            grid.Rows.GetAllNonGroupByRows().First(row => row.ListObject.GetType().Name == "SourceFileNameShouldMatchPublicTypeName").Selected = true;
            // The save dialog (Mono's DialogForm) offers S_ViolationsReport.xml in the solution's folder: accepted; the
            // question whether to open it: no.
            Assert.Equal(new[] { "DialogForm", "MessageBoxForm" }, Answered(() => Assert.Equal(0, VisualStudioHost.Invoke(package, VersionInfo.ComponentIds.ComGuidPackage, 8760))));
            Assert.Contains("SourceFileNameShouldMatchPublicTypeName", File.ReadAllText(Path.Combine(folder, "S_ViolationsReport.xml")));
        }

        [Fact]
        public void ExcludingAViolationAndAFileMovesThemToTheExcludedTabs()
        {
            // Exclude Violation (8745) and Exclude File (8753) on the selected row, without their confirmations.
            var grid = AnalyseInTheWindow();
            var properties = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            properties.SetProperty("ShowExcludeViolationWarning", "False");
            properties.SetProperty("ShowExcludeModuleWarning", "False");
            var service = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
            var row = grid.Rows.GetAllNonGroupByRows().First(r => r.ListObject.GetType().Name == "SourceFileNameShouldMatchPublicTypeName");
            var violation = (IRule)row.ListObject;
            row.Selected = true;
            Assert.Equal(0, VisualStudioHost.Invoke(package, VersionInfo.ComponentIds.ComGuidPackage, 8745));
            Assert.Contains(violation, service.RulesList.Cast<IRule>());
            Assert.DoesNotContain(grid.Rows.GetAllNonGroupByRows(), r => r.ListObject == violation);
            string file = Path.Combine(folder, "A", "Bad.cs");
            grid.ActiveRow = grid.Rows.GetAllNonGroupByRows().First(r => ((IRule)r.ListObject).GetFullFileName() == file);
            Assert.Equal(0, VisualStudioHost.Invoke(package, VersionInfo.ComponentIds.ComGuidPackage, 8753));
            Assert.True(((TalreLio.CodeItRight.Sdk.Core.Collections.FileCollection)service.Files).ContainsKey(file));
            Assert.DoesNotContain(grid.Rows.GetAllNonGroupByRows(), r => ((IRule)r.ListObject).GetFullFileName() == file);
        }

        [Fact]
        public void CorrectingAViolationInTheWindowEditsTheDocumentAndSavingWritesTheFile()
        {
            // Picking IN00005's first correction in the row's correction cell makes the method protected through the
            // open document's edit points; the row is then locked and the IDE's Save All writes the file. The file's method is
            // a visible P/Invoke method (IN00005 checks the extern methods).
            string file = Path.Combine(folder, "A", "Bad.cs");
            File.WriteAllText(file, "namespace A\n{\n    public class Reader\n    {\n        [System.Runtime.InteropServices.DllImport(\"reader.dll\")]\n        public static extern int Read(int value);\n    }\n}\n");
            var grid = AnalyseInTheWindow();
            var row = grid.Rows.GetAllNonGroupByRows().First(r => ((IRule)r.ListObject).ID == "IN00005");
            row.Cells["SelectedCorrectionIndex"].Value = 0;
            Assert.Equal(Infragistics.Win.UltraWinGrid.Activation.NoEdit, row.Activation);
            Assert.False(dte.Documents.Cast<EnvDTE.Document>().Single(d => d.FullName == file).Saved);
            ((StandInDocuments)dte.Documents).SaveAll();
            Assert.Contains("        protected static extern int Read(int value);\n", File.ReadAllText(file));
        }

        [Fact]
        public void ChangingTheAccessOfASealedTypesProtectedMembersKeepsTheTypeSealed()
        {
            // DE00002's second correction makes the protected members private; the type stays sealed.
            string file = Path.Combine(folder, "A", "Bad.cs");
            File.WriteAllText(file, "namespace A\n{\n    public sealed class Reader\n    {\n        protected void Reset()\n        {\n        }\n    }\n}\n");
            var grid = AnalyseInTheWindow();
            grid.Rows.GetAllNonGroupByRows().First(r => ((IRule)r.ListObject).ID == "DE00002").Cells["SelectedCorrectionIndex"].Value = 1;
            ((StandInDocuments)dte.Documents).SaveAll();
            Assert.Contains("    public sealed class Reader\n", File.ReadAllText(file));
            Assert.Contains("        private void Reset()\n", File.ReadAllText(file));
        }

        [Fact]
        public void OptionsOpenTheOptionsDialog()
        {
            // Options (8757) opens the options dialog (accepted here); the profiles editor (8706) is listed only in the
            // administrator mode, which this build never is. Its StyleCop page opens the SDK core in the program's folder.
            File.Copy(RemoteLoaderTests.Out("TalreLio.CodeItRight.Sdk.Core.dll"), Path.Combine(TalreLio.Core.Services.FileUtilityService.InstalledAppPath, "TalreLio.CodeItRight.Sdk.Core.dll"), true);
            Assert.Equal(new[] { "OptionsDialog" }, Answered(() => Assert.Equal(0, VisualStudioHost.Invoke(package, VersionInfo.ComponentIds.ComGuidPackage, 8757))));
            Assert.Equal(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_INVISIBLE, Status(8706));
        }

        // The window (8758) opens S.crdata in the package's editor (the IDE's running document table offered as the
        // example host offers it), whose pane holds the violations grid; then the solution's run, as 8707 goes on
        // behind its licence check.
        private Infragistics.Win.UltraWinGrid.UltraGrid AnalyseInTheWindow()
        {
            ((System.ComponentModel.Design.IServiceContainer)package).AddService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsRunningDocumentTable), new StandInRunningDocumentTable());
            Assert.Equal(0, VisualStudioHost.Invoke(package, VersionInfo.ComponentIds.ComGuidPackage, 8758));
            var editors = (StandInUIShellOpenDocument)((System.IServiceProvider)package).GetService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsUIShellOpenDocument));
            Assert.Equal(Path.Combine(folder, "S.crdata"), editors.Frames.Single().Document);
            var grid = ((ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService))).SolutionView();
            Assert.Same(editors.Frames[0].Pane, grid.Parent.Parent.Parent.Parent);
            // Its HyperLabels draw through gdi32, which Mono lacks: they draw with GDI+ here (as in AnalysisGridTests). The run's
            // first layout of the grid sets their text wherever the user's properties hold no saved grid layout (a new user):
            // through gdi32 that failed and ended the run before its parse.
            foreach (FieldInfo field in grid.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(TalreLio.WinForms.Controls.HyperLabel)))
            {
                ((TalreLio.WinForms.Controls.HyperLabel)field.GetValue(grid)).UseGdiPlus = true;
            }
            // The pane's loader reads the (absent) data file on a timer, off the UI thread, handing its view updates to it:
            // the run starts once the loader has returned, which a handler added after the pane's tells. The timer is
            // armed again once that handler is in (as the pane's reload arms it), so the pass it sees is still to come.
            var loader = (System.Timers.Timer)editors.Frames[0].Pane.GetType().GetField("m_objCrdataLoaderTimer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(editors.Frames[0].Pane);
            var loaded = new System.Threading.ManualResetEvent(false);
            loader.Elapsed += (o, e) => loaded.Set();
            loader.Stop();
            loader.Start();
            Until(() => loaded.WaitOne(0), "the analysis window's loader did not finish");
            ((TalreLio.CodeItRight.RulesEngine.Services.IProfileService)ServiceManager.Services.GetService(typeof(TalreLio.CodeItRight.RulesEngine.Services.IProfileService))).SetCurrentProfile(0);
            Call(((CommandRegistryService)ServiceManager.Services.GetService(typeof(CommandRegistryService))).FindCommand(8707u), "ProcessSolution");
            return grid;
        }

        // Runs a command, accepting each modal dialog it opens and closing each message box (after handing it to seen, where
        // given); gives their type names.
        internal static string[] Answered(Action run, Action<System.Windows.Forms.Form> seen = null)
        {
            var shown = new System.Collections.Generic.List<string>();
            using (var timer = new System.Windows.Forms.Timer { Interval = 200 })
            {
                timer.Tick += (o, e) =>
                {
                    foreach (var form in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().Where(f => f.Modal).ToList())
                    {
                        shown.Add(form.GetType().Name);
                        seen?.Invoke(form);
                        if (form.AcceptButton != null && form.GetType().Name != "MessageBoxForm")
                        {
                            form.AcceptButton.PerformClick();
                        }
                        else
                        {
                            form.Close();
                        }
                    }
                };
                timer.Start();
                run();
            }
            return shown.ToArray();
        }

        // Lets the window's messages and calls from other threads run until the state is reached; fails after a minute.
        internal static void Until(Func<bool> reached, string failure)
        {
            for (DateTime limit = DateTime.Now.AddMinutes(1); !reached(); System.Threading.Thread.Sleep(20))
            {
                Assert.True(DateTime.Now < limit, failure);
                System.Windows.Forms.Application.DoEvents();
            }
        }

        // The last run's violations (the analysis window, 8758, which would list them, does not open here).
        private static IRule[] Violations()
        {
            var analysis = ServiceManager.Services.GetService(typeof(AnalyzeService));
            return ((System.Collections.IEnumerable)typeof(AnalyzeService).GetField("violations", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(analysis)).Cast<IRule>().ToArray();
        }
    }
}
