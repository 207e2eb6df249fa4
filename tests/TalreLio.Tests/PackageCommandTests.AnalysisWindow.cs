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
            // Options (8757) accepted, as OptionsOpenTheOptionsDialog does, then the about box (8728). Under Mono the General
            // page's Max violations box comes up empty: its InitializePanel sets SelectedItem to a number, which is not among
            // its items, and Mono's ComboBox then clears the selection where .NET's keeps the first item it selected on binding;
            // OK would then throw in GeneralOptionsPanel.Refresh (SelectedItem.ToString()). The user picks that first item.
            File.Copy(RemoteLoaderTests.Out("TalreLio.CodeItRight.Sdk.Core.dll"), Path.Combine(FileUtilityService.InstalledAppPath, "TalreLio.CodeItRight.Sdk.Core.dll"), true);
            Assert.Equal(new[] { "OptionsDialog" }, Answered(() => Assert.Equal(0, VisualStudioHost.Invoke(package, VersionInfo.ComponentIds.ComGuidPackage, 8757)), options => Field<ComboBox>(Field<System.Collections.IList>(options, "controls")[0], "MaxViolationsToReportComboBox").SelectedIndex = 0));
            string productName = null;
            Assert.Equal(new[] { "AboutForm2" }, Answered(() => Assert.Equal(0, VisualStudioHost.Invoke(package, VersionInfo.ComponentIds.ComGuidPackage, 8728)), about => productName = Field<Label>(about, "lbl_product_name").Text));
            Assert.Equal("Shared Code It Right Package (Analysis Module)", productName);
        }
    }
}
