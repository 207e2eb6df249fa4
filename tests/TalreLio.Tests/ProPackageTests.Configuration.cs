using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.GhostDoc;
using VisualStudio.StandIn.Host;
using Xunit;

namespace TalreLio.Tests
{
    public partial class ProPackageTests
    {
        // Configuration (8200), which has no licence gate: the package's configuration file (here in the test's folder) is
        // offered for upgrade in the configuration dialog, which shows the package's icon (resource 400, a blank placeholder)
        // and its text; Cancel leaves the file as it is.
        [Fact]
        public void ConfigurationDialogOpensWithThePackagesIcon()
        {
            var target = (IOleCommandTarget)Load(7);
            var current = (RuleConfigurationFile)package.GetType().GetProperty("RuleConfigurationFile").GetValue(package);
            current.Configuration.Save(Path.Combine(dir, "Configuration.gdc"));
            var file = new RuleConfigurationFile(Path.Combine(dir, "Configuration.gdc")) { AutomaticRefreshEnabled = false };
            package.GetType().GetProperty("RuleConfigurationFile").SetValue(package, file);
            string written = File.ReadAllText(file.FilePath), shown = null;
            int icon = 0;
            var timer = AnswerModal(form =>
            {
                shown = form?.GetType().Name;
                icon = form?.Icon.Width ?? 0;
                if (form != null) ((Button)form.CancelButton).PerformClick();
            });
            Assert.Equal(0, VisualStudioHost.Invoke(target, Group, 8200));
            timer.Stop();
            Assert.Equal("UpgradeConfigurationDialog", shown);
            Assert.Equal(16, icon);
            Assert.Equal(written, File.ReadAllText(file.FilePath));
        }

        // The options' Acronyms page after an import replaced the dialog's configuration (its ConfigurationChanged): the
        // acronyms edited on the page are stored into the imported configuration, not into the one the page opened with.
        [Fact]
        public void AcronymsPageStoresItsEditsIntoTheImportedConfiguration()
        {
            pro = Assembly.LoadFrom(RemoteLoaderTests.Out("DocumentationMaintenance.dll"));
            object dialog = FormatterServices.GetUninitializedObject(pro.GetType("DocumentationMaintenance.OptionsDialog", true));
            RuleConfiguration opened = new RuleConfiguration(), imported = new RuleConfiguration();
            imported.Acronyms.Include("XML");
            using (var page = (Control)Activator.CreateInstance(pro.GetType("DocumentationMaintenance.AcronymsPanel", true), All, null, new[] { dialog, opened }, null))
            {
                ((Delegate)Field(dialog, "ConfigurationChanged")).DynamicInvoke(imported);
                ((TalreLio.GhostDoc.Gui.StringListEditBox)Field(page, "acronymsEditor")).Items.Add("HTML");
                Call(page, null, "Refresh");
            }
            Assert.Equal(new[] { "HTML", "XML" }, imported.Acronyms.GetIncluded().OrderBy(a => a, StringComparer.Ordinal));
            Assert.Empty(opened.Acronyms.GetIncluded());
        }

        // The word-list pages after an import replaced the dialog's configuration (its ConfigurationChanged): each shows the
        // imported words, and the words edited on it are stored into the imported configuration, not into the opened one.
        [Theory]
        [InlineData("NoTheWordsControl", "edtNoTheWords", "NoTheWords")]
        [InlineData("OfTheReorderingPanel", "OfTheWordsEditor", "OfTheWords")]
        [InlineData("NonBreakingWordsPanel", "NonBreakingWordsListBox", "NonBreakingWords")]
        public void WordListPageStoresItsEditsIntoTheImportedConfiguration(string pageType, string editor, string words)
        {
            pro = Assembly.LoadFrom(RemoteLoaderTests.Out("DocumentationMaintenance.dll"));
            object dialog = FormatterServices.GetUninitializedObject(pro.GetType("DocumentationMaintenance.OptionsDialog", true));
            RuleConfiguration opened = new RuleConfiguration(), imported = new RuleConfiguration();
            var openedWords = (StorableStringCollection)typeof(RuleConfiguration).GetProperty(words).GetValue(opened);
            var importedWords = (StorableStringCollection)typeof(RuleConfiguration).GetProperty(words).GetValue(imported);
            openedWords.Clear();
            importedWords.Clear();
            importedWords.Add("value");
            using (var page = (Control)Activator.CreateInstance(pro.GetType("DocumentationMaintenance." + pageType, true), All, null, new[] { dialog, opened }, null))
            {
                ((Delegate)Field(dialog, "ConfigurationChanged")).DynamicInvoke(imported);
                ((TalreLio.GhostDoc.Gui.StringListEditBox)Field(page, editor)).Items.Add("key");
                Call(page, null, "Refresh");
            }
            Assert.Equal(new[] { "key", "value" }, importedWords.Cast<string>().OrderBy(w => w, StringComparer.Ordinal));
            Assert.Empty(openedWords);
        }

        // The proxy options page: switched from automatic detection to manual settings, the proxy's fields can be edited.
        [Fact]
        public void ProxyPageLetsTheManualSettingsBeEditedAfterAutomaticDetection()
        {
            Load(7);
            using (var page = (Control)Activator.CreateInstance(pro.GetType("DocumentationMaintenance.ProxySettingsPanel", true), true))
            {
                ((RadioButton)Field(page, "DetectProxyAutomaticallyRadioButton")).Checked = true;
                ((RadioButton)Field(page, "DetectProxyAutomaticallyRadioButton")).Checked = false;
                Assert.True(((Control)Field(page, "ProxyGroupBox")).Enabled);
                Assert.True(((Control)Field(page, "HostTextBox")).Enabled);
            }
        }

        // The options' Summary Override page after an import replaced the dialog's configuration: the overrides edited on the
        // page are stored into the imported configuration, not into the one the page opened with.
        [Fact]
        public void SummaryOverridePageStoresItsEditsIntoTheImportedConfiguration()
        {
            pro = Assembly.LoadFrom(RemoteLoaderTests.Out("DocumentationMaintenance.dll"));
            object dialog = FormatterServices.GetUninitializedObject(pro.GetType("DocumentationMaintenance.OptionsDialog", true));
            RuleConfiguration opened = new RuleConfiguration(), imported = new RuleConfiguration();
            imported.SummaryOverrides.Include("MyLogger", "The logger.");
            using (var page = (Control)Activator.CreateInstance(pro.GetType("DocumentationMaintenance.SummaryOverridePanel", true), All, null, new[] { dialog, opened }, null))
            {
                ((Delegate)Field(dialog, "ConfigurationChanged")).DynamicInvoke(imported);
                ((System.Data.DataTable)((Infragistics.Win.UltraWinGrid.UltraGrid)Field(page, "overridesGrid")).DataSource).Rows.Add("Total", "The total.");
                Call(page, null, "Refresh");
            }
            Assert.Equal("MyLogger=The logger.|Total=The total.", string.Join("|", imported.SummaryOverrides.GetIncluded().AllKeys.OrderBy(k => k, StringComparer.Ordinal).Select(k => k + "=" + imported.SummaryOverrides.GetIncluded()[k])));
            Assert.Empty(opened.SummaryOverrides.GetIncluded());
        }

        // The options' Export with an acronym unchecked: the exported file leaves it out, and the configuration the dialog
        // exported from keeps it.
        [Fact]
        public void ExportLeavesUncheckedEntriesInTheActiveConfiguration()
        {
            pro = Assembly.LoadFrom(RemoteLoaderTests.Out("DocumentationMaintenance.dll"));
            RuleConfiguration active = new RuleConfiguration();
            active.Acronyms.Include("XML");
            string file = Path.Combine(dir, "Exported.gdc");
            using (var export = (Form)Activator.CreateInstance(pro.GetType("DocumentationMaintenance.ExportConfigurationDialog", true)))
            {
                export.GetType().GetProperty("ConfigurationFile").SetValue(export, new RuleConfigurationFile(Path.Combine(dir, "Configuration.gdc")));
                export.GetType().GetProperty("Configuration").SetValue(export, active);
                Call(export, null, "updateConfiguration");
                ((TreeNode)Field(export, "acronymsNode")).Nodes[0].Checked = false;
                // Mono's save dialog (its form's owner is the FileDialog) is answered with the file.
                var timer = AnswerModal(chooser =>
                {
                    object owner = Field(chooser, "owner");
                    ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", All).GetValue(owner)).Text = file;
                    ((Button)typeof(FileDialog).GetField("openSaveButton", All).GetValue(owner)).PerformClick();
                });
                Call(export, null, "saveConfiguration");
                timer.Stop();
            }
            var exported = new RuleConfigurationFile(file);
            exported.Load();
            Assert.Empty(exported.Configuration.Acronyms.GetIncluded());
            Assert.Equal(new[] { "XML" }, active.Acronyms.GetIncluded());
        }
    }
}
