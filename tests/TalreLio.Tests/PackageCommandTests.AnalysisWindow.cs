using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Analysis;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using VisualStudio.StandIn.Host;
using Xunit;

namespace TalreLio.Tests
{
    // The analysis window's Excluded Rules tab and the commands on its rows, after the solution's run.
    public partial class PackageCommandTests
    {
        [Fact]
        public void AddNewOnTheExcludedRulesTabListsTheRuleExcluded()
        {
            // The Excluded Rules tab builds its button panel when selected; Add New opens the rule list with its first rule
            // selected, and accepting it lists that rule on the tab (its grid bound to the excluded rules).
            var grid = AnalyseInTheWindow();
            Control window = grid;
            while (!(window is AnalyzeFilesPanel)) window = window.Parent;
            var tabs = Field<Infragistics.Win.UltraWinTabControl.UltraTabControl>(window, "mainTabs");
            tabs.SelectedTab = tabs.Tabs["ExcludedUltraTab"];
            tabs = Field<Infragistics.Win.UltraWinTabControl.UltraTabControl>(window, "secondaryTabs");
            tabs.SelectedTab = tabs.Tabs["ExcludedRulesUltraTab"];
            var panel = Field<RulesButtonPanel>(window, "pivotPresenter");
            IRule chosen = null;
            // Its click (the window is never on screen, where PerformClick would click it).
            Assert.Equal(new[] { "AddNewExcludedRulesForm" }, Answered(() => typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Field<Button>(panel, "addNewButton"), new object[] { EventArgs.Empty }), form => chosen = ((AddNewExcludedRulesForm)form).GetSelectedRules()[0]));
            var view = ((ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService))).CurrentView();
            Assert.IsType<ExcludedRulesGrid>(view);
            Assert.Same(chosen, view.Rows.GetAllNonGroupByRows().Single().ListObject);
        }

        [Fact]
        public void Command8728OpensTheAboutBoxAfterTheOptionsWereAccepted()
        {
            // Options (8757) accepted, then the about box (8728). OK saves every page's settings and reloads the properties
            // from the user folder: here the test's, with the user's choice not to see the error report dialog; the run's
            // come back after.
            File.Copy(RemoteLoaderTests.Out("TalreLio.CodeItRight.Sdk.Core.dll"), Path.Combine(FileUtilityService.InstalledAppPath, "TalreLio.CodeItRight.Sdk.Core.dll"), true);
            var properties = (PropertyService)ServiceManager.Services.GetService(typeof(PropertyService));
            string productName = null;
            InUserFolder(() =>
            {
                properties.UnloadService();
                properties.ReloadService();
                properties.SetProperty("ShowExceptionToUI", "False");
                Assert.Equal(new[] { "OptionsDialog" }, Answered(() => Assert.Equal(0, VisualStudioHost.Invoke(package, VersionInfo.ComponentIds.ComGuidPackage, 8757))));
                Assert.Equal(new[] { "AboutForm2" }, Answered(() => Assert.Equal(0, VisualStudioHost.Invoke(package, VersionInfo.ComponentIds.ComGuidPackage, 8728)), about => productName = Field<Label>(about, "lbl_product_name").Text));
                properties.UnloadService();
            });
            properties.ReloadService();
            Assert.Equal("Shared Code It Right Package (Analysis Module)", productName);
        }

        [Fact]
        public void ExportViolationReportAndCopyWriteTheViolationsOfRulesOfEveryKind()
        {
            // The grid's columns are those of the list's item type (IRule), so every row's cells are read whatever its rule's
            // class. Export (8719, offered with one violation selected) writes the grid's rows to the Excel report the save
            // dialog offers, S_ViolationsReport.xls (accepted; the question whether to open it: no); 8769 copies the selected
            // rows' text.
            var grid = AnalyseInTheWindow();
            var rows = grid.Rows.GetAllNonGroupByRows();
            Assert.True(rows.Select(r => r.ListObject.GetType()).Distinct().Count() > 1);
            rows.Last().Selected = true;
            Assert.Equal(new[] { "DialogForm", "MessageBoxForm" }, Answered(() => Assert.Equal(0, VisualStudioHost.Invoke(package, VersionInfo.ComponentIds.ComGuidPackage, 8719))));
            string report = File.ReadAllText(Path.Combine(folder, "S_ViolationsReport.xls"));
            Assert.All(rows, r => Assert.Contains(">" + ((IRule)r.ListObject).ID + "<", report));
            Assert.Equal(0, VisualStudioHost.Invoke(package, VersionInfo.ComponentIds.ComGuidPackage, 8769));
            Assert.StartsWith(((IRule)rows.Last().ListObject).ID + "\t", Clipboard.GetText());
        }

        [Fact]
        public void ExcludeViolationMovesAProjectsViolationToTheExcludedTab()
        {
            // Exclude Violation (8745), without its confirmation, on a violation of the project (no file of its own): it moves to
            // the Excluded Violations tab, and the review of its file that follows finds no open document by an empty name.
            var grid = AnalyseInTheWindow();
            ((IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService))).SetProperty("ShowExcludeViolationWarning", "False");
            var row = grid.Rows.GetAllNonGroupByRows().First(r => ((IRule)r.ListObject).GetFullFileName() == string.Empty);
            var violation = (IRule)row.ListObject;
            row.Selected = true;
            InUserFolder(() =>
            {
                long before = ProPackageTests.LogLength();
                Assert.Equal(0, VisualStudioHost.Invoke(package, VersionInfo.ComponentIds.ComGuidPackage, 8745));
                Assert.DoesNotContain("The specified path is not of a legal form", ProPackageTests.LoggedAfter(before));
            });
            Assert.Contains(violation, ((ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService))).RulesList.Cast<IRule>());
            Assert.DoesNotContain(grid.Rows.GetAllNonGroupByRows(), r => r.ListObject == violation);
        }

        [Fact]
        public void SavingTheWindowsDataFileWhereItCannotBeWrittenKeepsTheChanges()
        {
            // The window's changes saved while S.crdata cannot be written (a folder stands in its place): Save reports the
            // failure and the document stays unsaved, so the IDE keeps asking to save it.
            var grid = AnalyseInTheWindow();
            var pane = (CrdataEditorPane)grid.Parent.Parent.Parent.Parent;
            typeof(CrdataEditorPane).GetField("m_fDirty", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(pane, true);
            Directory.CreateDirectory(Path.Combine(folder, "S.crdata"));
            var file = (Microsoft.VisualStudio.Shell.Interop.IPersistFileFormat)pane;
            Assert.NotEqual(0, file.Save(null, 1, 0));
            Assert.Equal(0, file.IsDirty(out int dirty));
            Assert.Equal(1, dirty);
        }
    }
}
