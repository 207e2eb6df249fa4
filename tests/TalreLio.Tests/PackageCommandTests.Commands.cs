using System;
using System.Linq;
using System.Reflection;
using Analysis;
using Microsoft.Win32;
using TalreLio.CodeItRight.Controls;
using TalreLio.Core.Services;
using VisualStudio.StandIn.Host;
using Xunit;

namespace TalreLio.Tests
{
    // The analysis window's Summary tab and the commands the package registers by the ids its own constants declare.
    public partial class PackageCommandTests
    {
        [Fact]
        public void SummaryTabHoldsTheSummaryOfTheRun()
        {
            // The window (8758) opens on the Summary tab, whose control copies its template into the user folder (here
            // the test's); after the run (8707's) the tab holds it, and its Refresh shows the run's summary.
            InUserFolder(() =>
            {
                var grid = AnalyseInTheWindow();
                var panel = (AnalyzeFilesPanel)grid.Parent.Parent.Parent;
                var tabs = (Infragistics.Win.UltraWinTabControl.UltraTabControl)Field(panel, "mainTabs");
                tabs.Tabs.Cast<Infragistics.Win.UltraWinTabControl.UltraTab>().Single(t => t.Key == "DashboardUltraTab").Selected = true;
                var summary = ((System.Windows.Forms.Control)Field(panel, "summaryTabPage")).Controls.OfType<DashboardTabUserControl>().Single();
                Assert.True(System.IO.File.Exists(System.IO.Path.Combine(folder, "Summary", "Summary.cshtml")));
                // Its Refresh button, clicked (the window is never on screen, where PerformClick would click it).
                typeof(System.Windows.Forms.Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Field(summary, "refreshButton"), new object[] { EventArgs.Empty });
                string page = Field(summary, "webBrowser").GetType().GetProperty("Document").GetValue(Field(summary, "webBrowser")).ToString();
                Assert.Contains("<h2>S</h2>", page);
                Assert.Contains("<h3>Violations: " + grid.Rows.GetAllNonGroupByRows().Length + "</h3>", page);
            });
        }

        // The summary template's values (a solution name, a rule title) come out HTML encoded; its literal markup does not.
        [Fact]
        public void TheSummaryTemplateEncodesTheValuesItWrites()
        {
            var page = new SummaryPage();
            page.WriteLiteral("<h2>");
            page.Write("A<b>&C");
            Assert.Equal("<h2>A&lt;b&gt;&amp;C", page.Buffer.ToString());
        }

        private sealed class SummaryPage : DashboardTabUserControl.TemplateBase
        {
            public override void Execute() { }
        }

        [Fact]
        public void ReportBugSuggestEditAndProjectAnalysisAreRegisteredAndRun()
        {
            var commands = (CommandRegistryService)ServiceManager.Services.GetService(typeof(CommandRegistryService));
            Assert.IsType<ReportBugCommand>(commands.FindCommand(VersionInfo.CommandIds.Command8743));
            Assert.IsType<SuggestEditCommand>(commands.FindCommand(VersionInfo.CommandIds.Command8744));
            Assert.IsType<ProjectAnalysisCommand>(commands.FindCommand(VersionInfo.CommandIds.Command8727));
            // Report a bug (8743) hands a mailto link to the mail program, Suggest an edit (8744) a page to the browser:
            // this machine has neither, and each start's failure goes to the log (here in the test's folder); the user
            // is told of the mail program's (the message is closed).
            InUserFolder(() =>
            {
                Func<int> failedStarts = () => System.Text.RegularExpressions.Regex.Matches(System.IO.File.ReadAllText(TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogFileName), "Exception Type: System.ComponentModel.Win32Exception").Count;
                Answered(() => Assert.Equal(0, VisualStudioHost.Invoke(package, VersionInfo.ComponentIds.ComGuidPackage, 8743)));
                Assert.Equal(1, failedStarts());
                Assert.Equal(0, VisualStudioHost.Invoke(package, VersionInfo.ComponentIds.ComGuidPackage, 8744));
                Assert.Equal(2, failedStarts());
            });
            // 8727 is offered while an analysis runs and marks the run's report loaded.
            Assert.Equal(Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED, Status(8727));
            Call(commands.FindCommand(8727u), "ProcessMessage", IntPtr.Zero, IntPtr.Zero);
            Assert.True(((AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService))).ReportLoaded);
        }

        [Fact]
        public void AnalyseSelectedFilesReportsTheViolationsOfTheFileSelectedInSolutionExplorer()
        {
            // Bad.cs selected in Solution Explorer: 8768 is offered for it, and behind its licence check
            // (CheckRequiredComponents) the run over the selection's project files.
            string file = System.IO.Path.Combine(folder, "A", "Bad.cs");
            ((VisualStudio.StandIn.StandInUIHierarchy)dte.Windows.Item(EnvDTE.Constants.vsWindowKindSolutionExplorer).Object).Select(dte.Solution.FindProjectItem(file));
            Assert.Equal(Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED | Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_ENABLED, Status(8768));
            var command = ((CommandRegistryService)ServiceManager.Services.GetService(typeof(CommandRegistryService))).FindCommand(8768u);
            var selection = new object[] { dte, false };
            var files = (TalreLio.CodeObjectModel.Reflection.IProjectFile[])command.GetType().GetMethod("GetSelectedProjectFiles", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(command, selection);
            ((TalreLio.CodeItRight.RulesEngine.Services.IProfileService)ServiceManager.Services.GetService(typeof(TalreLio.CodeItRight.RulesEngine.Services.IProfileService))).SetCurrentProfile(0);
            Assert.Equal(file, files.Single().FullName);
            command.GetType().GetMethod("AsyncRun", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(command, new object[] { files, selection[1] });
            Assert.Contains(Violations(), r => r.GetType().Name == "SourceFileNameShouldMatchPublicTypeName" && r.GetFullFileName() == file);
        }

        // Runs with the user folder in the test's folder (the code's own UserFolderPath setting).
        private void InUserFolder(Action run)
        {
            using (var product = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\TalreLio\CodeIt.Right"))
            {
                string name = TalreLio.Core.Constants.UserFolderPath;
                object userFolder = product.GetValue(name);
                product.SetValue(name, folder);
                try
                {
                    run();
                }
                finally
                {
                    if (userFolder == null) product.DeleteValue(name);
                    else product.SetValue(name, userFolder);
                }
            }
        }

        private static object Field(object target, string name)
        {
            return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }
    }
}
