using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.GhostDoc;
using TalreLio.GhostDoc.MetaInfo;
using TalreLio.Core.Services;
using TalreLio.GhostDoc.Gui;
using TalreLio.GhostDoc.Gui.Editors;
using TalreLio.GhostDoc.Gui.Growls;
using Xunit;

namespace TalreLio.Tests
{
    // The documentation side's dialogs, opened as their openers open them and driven under Xvfb.
    [Collection("ServiceManager")]
    public class DocGuiTests : IDisposable
    {
        public void Dispose()
        {
            ServiceManager.Services.UnloadAllServices();
        }

        private static T Get<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        // Runs the action on the first open form of type T once the modal loop shows it; the form is closed even if the action throws.
        private static Func<Exception> WhenShown<T>(Action<T> action) where T : Form
        {
            Exception failure = null;
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && f.Modal);
                if (form == null) return;
                timer.Stop();
                try { action(form); } catch (Exception ex) { failure = ex; }
                if (failure != null) form.Close();
            };
            timer.Start();
            return () => failure;
        }

        private static RuleConfiguration Load()
        {
            var file = new RuleConfigurationFile(RuleConfigurationFile.RuleConfigurationFileName);
            file.Load();
            return file.Configuration;
        }

        // As the rules page does on Edit: the dialog edits the rule's name on a copy and commits it on OK.
        private static DialogResult Edit(Rule rule, RuleMetaInfoManager meta, string name)
        {
            var done = WhenShown<EditRuleDialog>(d =>
            {
                Get<TextBox>(d, "_txtDisplayText").Text = name;
                d.DialogResult = DialogResult.OK;
            });
            var dialog = new EditRuleDialog { Rule = rule, MetaInfo = meta.GetMetaInfo(rule), SelectDisplayNameOnStartup = true };
            DialogResult result = dialog.ShowDialog();
            Assert.Null(done());
            return result;
        }

        private static RuleMetaInfoManager Meta()
        {
            var meta = new RuleMetaInfoManager();
            meta.Add(typeof(Rule).Assembly);
            return meta;
        }

        [Fact]
        public void AddRuleDialogCreatesTheChosenRuleAndEditRuleDialogNamesIt()
        {
            RuleConfiguration configuration = Load();
            RuleMetaInfoManager meta = Meta();
            RuleCollection rules = configuration.GetRules(RuleCategory.Method);
            var add = new AddRuleDialog { MetaInfo = meta, Category = RuleCategory.Method };
            foreach (Rule existing in rules) add.ReportExistingRule(existing);
            RuleMetaInfo chosen = null;
            var done = WhenShown<AddRuleDialog>(d =>
            {
                var tree = Get<TreeView>(d, "_tvwRules");
                tree.SelectedNode = tree.Nodes.Cast<TreeNode>().Last(n => n.Tag != null);
                chosen = (RuleMetaInfo)tree.SelectedNode.Tag;
                d.DialogResult = DialogResult.OK;
            });
            Assert.Equal(DialogResult.OK, add.ShowDialog());
            Assert.Null(done());
            Assert.IsType(chosen.Type, add.Rule);

            Assert.Equal(DialogResult.OK, Edit(add.Rule, meta, "My method rule"));
            rules.Add(add.Rule);
            Assert.Equal("My method rule", configuration.GetRules(RuleCategory.Method).Cast<Rule>().Last().RuleDisplayText);
        }

        [Fact]
        public void EditRuleDialogRenamesAnExistingRule()
        {
            Rule rule = Load().GetRules(RuleCategory.Property).Cast<Rule>().First();
            Assert.Equal(DialogResult.OK, Edit(rule, Meta(), "Renamed"));
            Assert.Equal("Renamed", rule.RuleDisplayText);
        }

        [Fact]
        public void TypeConditionEditorSetsKindAndTextOnOk()
        {
            var condition = new MatchCondition();
            var done = WhenShown<TypeConditionEditorDialog>(d =>
            {
                Get<ComboBox>(d, "c_lstConditionKind").SelectedIndex = (int)MatchConditionKind.StartsWith;
                Get<ComboBox>(d, "c_cmbTypeMatchText").Text = "System.";
                d.DialogResult = DialogResult.OK;
            });
            Assert.Same(condition, new TypeConditionEditor().EditValue(null, null, condition));
            Assert.Null(done());
            Assert.Equal(MatchConditionKind.StartsWith, condition.Kind);
            Assert.Equal("System.", condition.MatchText);
        }

        [Fact]
        public void MessageBoxBalloonShowsTheNoticeAndClosesItself()
        {
            // As the notification service shows a notice: built with its text and icon, placed, shown.
            using (var balloon = new MessageBoxBalloon("Comments were added.", MessageBoxIcon.Information))
            {
                balloon.Location = new Point(100, 100);
                balloon.Show();
                Assert.True(balloon.Visible);
                Assert.Equal("Comments were added.", Get<Control>(balloon, "_textLabelX").Text);
                Assert.True(balloon.AutoClose && balloon.AutoCloseTimeOut > 0);
            }
        }

        [Fact]
        public void StringListEditorAddsAWordToTheList()
        {
            IList words = new ArrayList { "beta" };
            var done = WhenShown<StringListEditorDialog>(dialog =>
            {
                var box = Get<StringListEditBox>(dialog, "stringListEditBox");
                Get<TextBox>(box, "c_edtNewItem").Text = "alpha";
                Get<Button>(box, "c_btnAddItem").PerformClick();
                dialog.DialogResult = DialogResult.OK;
            });
            new StringListEditor().EditValue(null, null, words);
            Assert.Null(done());
            Assert.Equal(new[] { "alpha", "beta" }, words.Cast<string>());
        }

        [Fact]
        public void AnalysisProgressCancelRaisesCancelPressed()
        {
            // A host before the themed ones (VS2010): the form keeps system colours.
            TalreLio.Core.Constants.Version = "10.0";
            ServiceManager.Services.AddService(new StatusBarService());
            ServiceManager.Services.InitializeServices();
            using (var form = new AnalysisProgressForm(SystemIcons.Application))
            {
                bool? cancelled = null;
                form.CancelPressed += (s, e) => cancelled = e.Cancel;
                form.EnableCancel = true;
                form.Show();
                Get<Button>(form, "CancelBtn").PerformClick();
                Assert.True(cancelled);
            }
        }

        [Fact]
        public void RuleTreeListsTheRulesAndMovesOneUp()
        {
            RuleConfiguration configuration = Load();
            RuleCollection methods = configuration.GetRules(RuleCategory.Method);
            Rule second = methods[1], first = methods[0];
            using (var form = new Form())
            {
                var tree = new RuleTree { Configuration = configuration };
                form.Controls.Add(tree);
                form.Show();
                TreeView view = Get<TreeView>(tree, "c_tvwRules");
                TreeNode node = view.Nodes.Cast<TreeNode>().SelectMany(c => c.Nodes.Cast<TreeNode>()).First(n => n.Tag == second);
                view.SelectedNode = node;
                // The button's Click handler, as a click runs it (the button sits outside the small form's view).
                tree.GetType().GetMethod("OnMoveUpClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tree, new object[] { null, EventArgs.Empty });
                Assert.Same(second, methods[0]);
                Assert.Same(first, methods[1]);
                Assert.Equal(0, node.Index);
            }
        }

        [Fact]
        public void RuleTreeExportWritesTheCheckedTemplatesToTheLibrary()
        {
            RuleConfiguration configuration = Load();
            string output = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "export", "{LibraryName}.templates.gdp.xml");
            ServiceManager.Services.AddService(new PropertyService(System.IO.Path.GetTempFileName()));
            ServiceManager.Services.InitializeServices();
            using (var form = new Form())
            {
                var tree = new RuleTree { Configuration = configuration };
                form.Controls.Add(tree);
                form.Show();
                var done = WhenShown<SelectRuleForm>(d =>
                {
                    Get<TalreLio.CodeItRight.Gui.FlatTextBox>(d, "OutputFileTextBox").TextBox.Text = output;
                    Get<TalreLio.CodeItRight.Gui.FlatTextBox>(d, "LibraryNameTextBox").TextBox.Text = "Core";
                    ListView rules = Get<TalreLio.CodeItRight.Gui.FlatListView>(d, "RuleListView").ListView;
                    foreach (ListViewItem item in rules.Items) item.Checked = item.Index == 1;
                    d.GetType().GetMethod("OKButton_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(d, new object[] { null, EventArgs.Empty });
                });
                // The Export button's Click handler, as a click runs it.
                tree.GetType().GetMethod("OnExportClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tree, new object[] { null, EventArgs.Empty });
                Assert.Null(done());
            }
            string library = System.IO.File.ReadAllText(output.Replace("{LibraryName}", "Core"));
            Assert.Contains("<Name>Core</Name>", library);
            Assert.Equal("NamespaceDefaultRule", System.Xml.Linq.XDocument.Parse(library).Descendants("Rule").Single().Attribute("Name").Value);
        }

        private static string Library(string ruleName)
        {
            string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".templates.gdp.xml");
            System.IO.File.WriteAllText(path, "<TemplateLibrary product=\"p\" format=\"1.0\"><Name>Lib</Name><Company>C</Company><Author>A</Author>"
                + "<ModificationDate>1/1/2020</ModificationDate><Email>e@x</Email><Version>1</Version>"
                + "<Rules><Rule Name=\"" + ruleName + "\" Enabled=\"True\">imported</Rule></Rules></TemplateLibrary>");
            return path;
        }

        [Fact]
        public void TemplateImportTakesTypeScriptTemplatesAndListsNothingFromAnUnreadableLibrary()
        {
            RuleConfiguration configuration = Load();
            ServiceManager.Services.AddService(new PropertyService(System.IO.Path.GetTempFileName()));
            ServiceManager.Services.InitializeServices();
            Rule rule = configuration.TypeScriptMethodRules[0];
            using (var form = new SelectRuleForm(configuration, Library(rule.Name)))
            {
                Assert.Equal(new[] { rule.Name }, Get<TalreLio.CodeItRight.Gui.FlatListView>(form, "RuleListView").ListView.Items.Cast<ListViewItem>().Select(i => i.Text));
                form.GetType().GetMethod("OKButton_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { null, EventArgs.Empty });
            }
            Assert.Equal("imported", rule.T4Template);

            using (var form = new SelectRuleForm(configuration, System.IO.Path.Combine(System.IO.Path.GetTempPath(), "missing.templates.gdp.xml")))
            {
                Assert.Empty(Get<TalreLio.CodeItRight.Gui.FlatListView>(form, "RuleListView").ListView.Items);
                form.GetType().GetMethod("OKButton_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { null, EventArgs.Empty });
            }
        }

        [Fact]
        public void TemplateSelectionAcceptsTheLibraryItOpensWith()
        {
            string path = Library("NamespaceDefaultRule");
            using (var form = new SelectTemplateForm(Load(), path))
            {
                Assert.True(Get<Control>(form, "okButton").Enabled);
                Assert.Equal(path, form.FileName);
            }
        }

        [Fact]
        public void TabStripReportsTheClickedTabAsSelected()
        {
            using (var form = new Form())
            {
                var strip = new TabStrip { Dock = DockStyle.Top };
                form.Controls.Add(strip);
                strip.AddTab("General", new Panel());
                strip.AddTab("Rules", new Panel());
                form.Show();
                strip.Controls.OfType<TabStripTab>().Single(t => t.Index == 1).PerformClick();
                Assert.Equal(1, strip.SelectedIndex);
            }
        }

        [Fact]
        public void StringListItemsAddedAsAListReportTheChange()
        {
            var items = new StringListEditBoxItems();
            int changes = 0;
            items.Changed += (s, e) => changes++;
            ((IList)items).Add("alpha");
            Assert.Equal(1, changes);
        }

        [Fact]
        public void CustomMessageBoxWithCheckBoxReturnsTheAnswerAndTheBoxState()
        {
            // As the package asks before moving the user folder (its image list did not ship: no icon under Mono).
            using (var box = new CustomMessageBoxWithCheckBox("Change it now?", "Docs", MessageBoxIcon.None, SystemIcons.Application, 92, MessageBoxButtons.YesNo))
            {
                var done = WhenShown<CustomMessageBoxWithCheckBox>(d =>
                {
                    Get<CheckBox>(d, "DoNotShowCheckBox").Checked = true;
                    Get<Button>(d, "YesButton").PerformClick();
                });
                Assert.Equal(DialogResult.Yes, box.ShowDialog());
                Assert.Null(done());
                Assert.False(box.ShowDialogAgain);
            }
        }
    }
}
