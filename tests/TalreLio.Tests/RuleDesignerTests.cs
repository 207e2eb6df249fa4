using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TalreLio.CodeItRight.RuleDesigner;
using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.Core.Services;
using Xunit;

namespace TalreLio.Tests
{
    // The rule designer's screens, opened as the program opens them and driven under Xvfb.
    [Collection("ServiceManager")]
    public class RuleDesignerTests : IDisposable
    {
        private readonly string propertyFile = Path.GetTempFileName();

        // Profile files the tests write (the profiles folder is the user's, and a user profile there hides the built-in default profile).
        private readonly List<string> profileFiles = new List<string>();

        public void Dispose()
        {
            ServiceManager.Services.UnloadAllServices();
            File.Delete(propertyFile);
            profileFiles.ForEach(File.Delete);
        }

        private static T Get<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        // The package's services with the rule assemblies in the program's Rules folder and the default profile current.
        private IProfileService Start()
        {
            string rules = Path.Combine(FileUtilityService.InstalledAppPath, "Rules");
            Directory.CreateDirectory(rules);
            foreach (string dll in Directory.GetFiles(RemoteLoaderTests.Out(string.Empty), "TalreLio.CodeItRight.Rules.*.dll"))
                File.Copy(dll, Path.Combine(rules, Path.GetFileName(dll)), true);
            new Analysis.ServiceRegistrar(true).Initialize(propertyFile);
            var profiles = (IProfileService)ServiceManager.Services.GetService(typeof(IProfileService));
            profiles.SetCurrentProfile(0);
            return profiles;
        }

        // Runs the action on the first shown modal form of type T; the form is closed after it.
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
                form.Close();
            };
            timer.Start();
            return () => failure;
        }

        // The editor as its command (ProfilesEditorCommand) opens it.
        private static void OpenEditor(Action<ProfilesEditorForm> action)
        {
            var done = WhenShown(action);
            new Analysis.ProfilesEditorCommand().ProcessMessage(IntPtr.Zero, IntPtr.Zero);
            Assert.Null(done());
        }

        // The add-rule grid's list while new or cleared: a column sort, a search and an insert at its head.
        [Fact]
        public void AnEmptyAddRuleListSortsSearchesAndTakesAnInsert()
        {
            var rules = new AddRuleDataSourceCollection();
            ((System.ComponentModel.IBindingList)rules).ApplySort(System.ComponentModel.TypeDescriptor.GetProperties(typeof(AddRuleDataSource))[0], System.ComponentModel.ListSortDirection.Ascending);
            var rule = new AddRuleDataSource();
            Assert.False(((System.Collections.IList)rules).Contains(rule));
            rules.Insert(0, rule);
            Assert.Same(rule, rules[0]);
        }

        [Fact]
        public void EditorShowsTheRulesOfTheCurrentProfile()
        {
            IProfileService profiles = Start();
            List<string> shown = null;
            OpenEditor(form =>
            {
                // Rule nodes under their category nodes (a rule of several categories stands under each).
                TreeView tree = Get<TalreLio.CodeItRight.Gui.FlatTreeView>(form, "profileTree").TreeView;
                shown = tree.Nodes.Cast<TreeNode>().SelectMany(c => c.Nodes.Cast<TreeNode>()).Select(n => n.Text).Distinct().OrderBy(n => n).ToList();
            });
            var expected = profiles.GetProfileRuleInstances(profiles.CurrentProfile.DisplayName).Cast<IRule>().Select(r => r.Name).Distinct().OrderBy(n => n).ToList();
            Assert.NotEmpty(expected);
            Assert.Equal(expected, shown);
        }

        [Fact]
        public void RefreshingTheTreeWithNoNodeSelectedDoesNotThrow()
        {
            Start();
            OpenEditor(form =>
            {
                // The tree button that refreshes the selected node, with nothing selected.
                Get<TalreLio.CodeItRight.Gui.FlatTreeView>(form, "profileTree").TreeView.SelectedNode = null;
                Get<Infragistics.Win.Misc.UltraButton>(form, "cancelButton2").PerformClick();
            });
        }

        // As a toolbar button runs the editor's command of that key.
        private static void Tool(ProfilesEditorForm form, string key)
        {
            form.GetType().GetMethod("OnToolClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(form, new object[] { null, new Infragistics.Win.UltraWinToolbars.ToolClickEventArgs(new Infragistics.Win.UltraWinToolbars.ButtonTool(key)) });
        }

        [Fact]
        public void UncheckingARuleAndSavingWritesItDisabledToTheProfileFile()
        {
            IProfileService profiles = Start();
            // A user profile (the built-in one asks for a copy first), made from the default one and current.
            var profile = profiles.CreateNewOrUpdateProfile("Team" + Guid.NewGuid().ToString("N"), "mine", "me", 0);
            profileFiles.Add(profile.FileName);
            string name = null;
            OpenEditor(form =>
            {
                TreeView tree = Get<TalreLio.CodeItRight.Gui.FlatTreeView>(form, "profileTree").TreeView;
                TreeNode node = tree.Nodes.Cast<TreeNode>().SelectMany(c => c.Nodes.Cast<TreeNode>()).First(n => n.Checked);
                name = node.Text;
                node.Checked = false;
                Tool(form, "mi_Profile_Save");
            });
            IRule saved = profiles.GetProfileRuleInstancesFromFile(profile.FileName).Cast<IRule>().Single(r => r.Name == name);
            Assert.Equal(ActiveStatus.Disabled, saved.Status);
            Assert.Contains(profiles.GetProfileRuleInstancesFromFile(profile.FileName).Cast<IRule>(), r => r.Name != name && r.Status == ActiveStatus.Enabled);
        }

        [Fact]
        public void AnsweringNoToSavingTheEditsOfASavedRuleKeepsTheRule()
        {
            IProfileService profiles = Start();
            var profile = profiles.CreateNewOrUpdateProfile("Team" + Guid.NewGuid().ToString("N"), "mine", "me", 0);
            profileFiles.Add(profile.FileName);
            // Each question is answered No.
            int asked = 0;
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.GetType().Name == "MessageBoxForm");
                    if (box == null) return;
                    asked++;
                    box.DialogResult = DialogResult.No;
                };
                timer.Start();
                OpenEditor(form =>
                {
                    TreeView tree = Get<TalreLio.CodeItRight.Gui.FlatTreeView>(form, "profileTree").TreeView;
                    List<TreeNode> nodes = tree.Nodes.Cast<TreeNode>().SelectMany(c => c.Nodes.Cast<TreeNode>()).ToList();
                    string edited = nodes[0].Text;
                    // The user edits the rule's title, selects another rule and answers No to saving the edits.
                    tree.SelectedNode = nodes[0];
                    Get<Infragistics.Win.Misc.UltraButton>(form, "addRuleButton").PerformClick();
                    Get<TalreLio.CodeItRight.Gui.FlatTextBox>(form, "profileDescriptionTextBox").TextBox.Text += " changed";
                    tree.SelectedNode = nodes.First(n => n.Text != edited);
                    Assert.Equal(1, asked);
                    Assert.Contains(tree.Nodes.Cast<TreeNode>().SelectMany(c => c.Nodes.Cast<TreeNode>()), n => n.Text == edited);
                });
            }
        }

        [Fact]
        public void MergeCopiesEveryRuleOfTheOtherProfileIntoTheSavedOne()
        {
            IProfileService profiles = Start();
            var source = profiles.CreateNewOrUpdateProfile("Src" + Guid.NewGuid().ToString("N"), "", "", 0);
            var target = profiles.CreateNewOrUpdateProfile("Dst" + Guid.NewGuid().ToString("N"), "", "", new RulesCollection());
            profileFiles.Add(source.FileName);
            profileFiles.Add(target.FileName);
            var names = profiles.GetProfileRuleInstancesFromFile(source.FileName).Cast<IRule>().Select(r => r.Name).Distinct().OrderBy(n => n).ToList();
            var done = WhenShown<MergeProfilesForm>(form =>
            {
                // The current (empty) profile on the left; the user picks the other on the right, whose grid lists its rules with their properties.
                var right = Get<ComboBox>(form, "_ComboBoxRight");
                right.SelectedIndex = right.Items.IndexOf(source.DisplayName);
                var grid = Get<Infragistics.Win.UltraWinGrid.UltraGrid>(form, "_UltraGridRight");
                // Grouped by category: the rule rows under the category rows.
                var rows = grid.Rows.Cast<Infragistics.Win.UltraWinGrid.UltraGridGroupByRow>().SelectMany(g => g.Rows.Cast<Infragistics.Win.UltraWinGrid.UltraGridRow>()).ToList();
                Assert.Equal(names.Count, rows.Count);
                var row = rows.First();
                Assert.Contains((string)row.Cells["Name"].Value, names);
                Assert.NotNull(row.Cells["Severity"].Value);
                Get<Infragistics.Win.Misc.UltraButton>(form, "_CopyAllToLeft").PerformClick();
                Get<Infragistics.Win.Misc.UltraButton>(form, "_SaveLeft").PerformClick();
            });
            // Closing asks again for the merged rows still marked (the save leaves their marks); the user answers No.
            var asked = WhenShown<SaveModifiedProfiles>(d => d.DialogResult = DialogResult.No);
            new Analysis.MergeProfilesCommand().ProcessMessage(IntPtr.Zero, IntPtr.Zero);
            Assert.Null(done());
            Assert.Null(asked());
            Assert.Equal(names, profiles.GetProfileRuleInstancesFromFile(target.FileName).Cast<IRule>().Select(r => r.Name).Distinct().OrderBy(n => n).ToList());
        }

        [Fact]
        public void RuleGridFindsAndExpandsARuleRowUnderItsCategory()
        {
            IProfileService profiles = Start();
            RulesCollection rules = profiles.GetProfileRuleInstances(profiles.CurrentProfile.DisplayName);
            string name = rules.Cast<IRule>().First().Name;
            using (var grid = new Holders.RuleGrid())
            {
                // Loading groups the rules by category, as the merge screen shows them.
                grid.LoadRules(Holders.RuleGrid.BuildFromRules(rules));
                Infragistics.Win.UltraWinGrid.UltraGridRow row = grid.FindRow(name);
                Assert.NotNull(row);
                grid.SetRowsExpanded(name, true, false);
                Assert.True(row.Expanded);
            }
        }

        [Fact]
        public void ScopesAllBoxStaysClearWhenOnlyAbstractIsAssigned()
        {
            using (var list = new RuleScopesCheckList())
            {
                list.Value = RuleScopes.Abstract;
                Assert.True(Get<CheckBox>(list, "m_abstractCheckBox").Checked);
                Assert.False(Get<CheckBox>(list, "m_allCheckBox").Checked);
            }
        }

        [Fact]
        public void ScopesPopupShowsItsOkAndCancelButtons()
        {
            using (var form = new Form())
            {
                var list = new RuleScopesCheckListEx();
                form.Controls.Add(list);
                form.Show();
                foreach (string name in new[] { "OkButton", "CncelButton" })
                {
                    var button = Get<Infragistics.Win.Misc.UltraButton>(list, name);
                    Assert.True(list.Contains(button), name);
                    Assert.True(list.ClientRectangle.Contains(list.RectangleToClient(button.RectangleToScreen(button.ClientRectangle))), name);
                }
            }
        }

        [Fact]
        public void ScopesPopupOkAfterUntickingConstUnderAnyLeavesConstAndStaticOut()
        {
            using (var form = new Form())
            {
                var list = new RuleScopesCheckListEx { ParentContainer = new Infragistics.Win.Misc.UltraPopupControlContainer() };
                form.Controls.Add(list);
                form.Show();
                Get<CheckBox>(list, "AllCheckBox").Checked = true;
                Get<CheckBox>(list, "ConstCheckBox").Checked = false;
                Get<Infragistics.Win.Misc.UltraButton>(list, "OkButton").PerformClick();
                Assert.Equal(RuleScopes.None, list.Value & (RuleScopes.Const | RuleScopes.Static));
            }
        }

        // A rule's scopes with Const, shown in the popup and taken back with OK unchanged.
        [Fact]
        public void ScopesPopupOkKeepsTheScopesItWasOpenedWith()
        {
            using (var form = new Form())
            {
                var list = new RuleScopesCheckListEx { ParentContainer = new Infragistics.Win.Misc.UltraPopupControlContainer() };
                form.Controls.Add(list);
                form.Show();
                list.Value = RuleScopes.Public | RuleScopes.Const;
                Get<Infragistics.Win.Misc.UltraButton>(list, "OkButton").PerformClick();
                Assert.Equal(RuleScopes.Public | RuleScopes.Const, list.Value);
            }
        }

        [Fact]
        public void TargetsAssignedBeforeTheTreeIsShownAreCheckedAndReadBack()
        {
            // As the new rule wizard's target page does: Value is set before the tree is loaded.
            var targets = new RuleTargetsCheckTree();
            targets.Value = RuleTargets.Class | RuleTargets.Method;
            Assert.Equal(RuleTargets.Class | RuleTargets.Method, targets.Value);
            using (var form = new Form())
            {
                form.Controls.Add(targets);
                form.Show();
                TreeNode type = Get<TreeView>(targets, "tree").Nodes[0];
                Assert.True(type.Nodes[0].Checked);
                Assert.Equal(RuleTargets.Class | RuleTargets.Method, targets.Value);
            }
        }

        [Fact]
        public void TargetsNotAvailableAfterAnAvailableSiblingAreGreyed()
        {
            var targets = new RuleTargetsCheckTree();
            using (var form = new Form())
            {
                form.Controls.Add(targets);
                form.Show();
                targets.AvailableValues = RuleTargets.Class;
                TreeNode type = Get<TreeView>(targets, "tree").Nodes[0];
                // Class is the group's first child; Interface follows it.
                Assert.Equal(Get<System.Drawing.Color>(targets, "disabledColor"), type.Nodes[1].ForeColor);
                Assert.NotEqual(Get<System.Drawing.Color>(targets, "disabledColor"), type.Nodes[0].ForeColor);
            }
        }
    }
}
