/*
 * An options page that hosts a rule tree and lets the user add, edit, reorder and remove
 * documentation rules in a rule configuration. The tree raises an event for each action, and the
 * page's handlers ask the user through dialogs or a message box, pass the outcome back through the
 * event arguments, and call OnContentChanged when something was really changed. The configuration
 * set through Configuration reaches the tree only when the page is activated. Rule metadata is
 * loaded once, on first use, and shared by the add and edit dialogs.
 */
namespace DocumentationMaintenance
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using TalreLio.GhostDoc;
    using TalreLio.GhostDoc.Gui;
    using TalreLio.GhostDoc.MetaInfo;
    using TalreLio.GhostDoc.Rules;

    /// <summary>
    /// Represents a page in the options dialog that lets the user edit the 
    /// rule ordering, rule content, adding rules and removing rules.
    /// </summary>
    internal class RulesConfigurationPage : RtfHelpPage
    {
        private RuleConfiguration ruleConfiguration;
        private RuleMetaInfoManager metaInfoManager;
        private Label rulesLabel;
        private RuleTree ruleTree;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Initializes a new instance of the <see cref="RulesConfigurationPage"/> class.
        /// </summary>
        public RulesConfigurationPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the rule configuration.
        /// </summary>
        /// <value>The configuration.</value>
        public RuleConfiguration Configuration
        {
            get { return this.ruleConfiguration; }
            set { this.ruleConfiguration = value; }
        }

        /// <summary>
        /// Builds the manager on first use from the assembly that contains ConstructorDefaultRule,
        /// then returns the same instance on every later call.
        /// </summary>
        private RuleMetaInfoManager MetaInfo
        {
            get
            {
                if (this.metaInfoManager == null)
                {
                    this.metaInfoManager = new RuleMetaInfoManager();
                    this.metaInfoManager.Add(typeof(ConstructorDefaultRule).Assembly);
                }
                return this.metaInfoManager;
            }
        }

        private void InitializeComponent()
        {
            this.rulesLabel = new Label();
            this.ruleTree = new RuleTree();
            this.WorkspacePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // WorkspacePanel
            // 
            this.WorkspacePanel.Controls.Add(this.ruleTree);
            this.WorkspacePanel.Controls.Add(this.rulesLabel);
            this.WorkspacePanel.DockPadding.Left = 8;
            this.WorkspacePanel.DockPadding.Right = 6;
            this.WorkspacePanel.Name = "WorkspacePanel";
            this.WorkspacePanel.Size = new Size(380, 410);
            // 
            // rulesLabel
            // 
            this.rulesLabel.AutoSize = true;
            this.rulesLabel.Dock = DockStyle.Top;
            this.rulesLabel.Location = new Point(8, 0);
            this.rulesLabel.Name = "c_lblRules";
            this.rulesLabel.Size = new Size(158, 17);
            this.rulesLabel.TabIndex = 4;
            this.rulesLabel.Text = "Rule Templates:";
            // 
            // ruleTree
            // 
            this.ruleTree.BackColor = SystemColors.Window;
            this.ruleTree.Dock = DockStyle.Fill;
            this.ruleTree.Location = new Point(8, 17);
            this.ruleTree.Name = "c_ctlRuleTree";
            this.ruleTree.Size = new Size(366, 393);
            this.ruleTree.TabIndex = 5;
            this.ruleTree.RemovingRule += new RuleTreeCancelEventHandler(this.OnRemovingRule);
            this.ruleTree.AddingRule += new RuleTreeEventHandler(this.OnAddingRule);
            this.ruleTree.RuleMoved += new RuleTreeEventHandler(this.OnRuleMoved);
            this.ruleTree.EditingRule += new RuleTreeEventHandler(this.OnEditingRule);
            // 
            // RulesConfigurationPage
            // 
            this.DockPadding.Bottom = 8;
            this.DockPadding.Left = 2;
            this.DockPadding.Right = 2;
            this.DockPadding.Top = 6;
            this.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Name = "RulesConfigurationPage";
            this.RtfFileName = UiResources.RulesHelpPro;
            this.Size = new Size(656, 424);
            this.WorkspacePanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="T:System.Windows.Forms.UserControl"/> and its child controls and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        /// <filterpriority>1</filterpriority>
        protected
 override void Dispose(bool disposing)		
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Called when the page is activated.
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();

            // With no configuration assigned, the tree keeps what it already shows; a
            // configuration assigned after activation reaches the tree only on the next
            // activation.
            if (this.ruleConfiguration != null)
            {
                this.ruleTree.Configuration = this.ruleConfiguration;
            }
        }

        private void OnAddingRule(object sender, RuleTreeEventArgs e)
        {
            AddRuleDialog addRuleDlg = new AddRuleDialog();
            addRuleDlg.MetaInfo = this.MetaInfo;
            addRuleDlg.Category = e.Category;
            // Each rule already in the target category is reported to the add dialog before it is
            // shown.
            foreach (Rule rule in this.ruleTree.Configuration.GetRules(e.Category))
            {
                addRuleDlg.ReportExistingRule(rule);
            }

            DialogResult addResult = addRuleDlg.ShowDialog();
            // The dialog's Rule, not its result, decides what happens next: a null rule means
            // nothing is added and no change is signalled.
            e.Rule = addRuleDlg.Rule;
            if (e.Rule != null)
            {
                DialogResult editResult = new EditRuleDialog { Rule = e.Rule, MetaInfo = this.MetaInfo.GetMetaInfo(e.Rule), SelectDisplayNameOnStartup = true }.ShowDialog();
                if (editResult == DialogResult.OK)
                {
                    this.OnContentChanged(EventArgs.Empty);
                }
                else
                {
                    // Cancelling the edit dialog clears e.Rule, so the tree gets no rule even
                    // though one was picked in the add dialog.
                    e.Rule = null;
                }
            }
        }

        private void OnEditingRule(object sender, RuleTreeEventArgs e)
        {
            // The editor receives both the rule's current template and its default template, and
            // is disposed when editing ends.
            using (TemplateEditorForm dlg = new TemplateEditorForm(e.Rule.T4Template, e.Rule.DefaultT4Template))
            {
                dlg.EditedRule = e.Rule;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    // The template is replaced and a change signalled only when the dialog returns
                    // OK and IsAccepted also holds.
                    if (dlg.IsAccepted())
                    {
                        string newTemplate = dlg.GetTemplateText();
                        e.Rule.T4Template = newTemplate;
                        this.OnContentChanged(EventArgs.Empty);
                    }
                }
            }
        }

        private void OnRemovingRule(object sender, RuleTreeCancelEventArgs e)
        {
            // Any answer other than Yes sets Cancel, so the tree keeps the rule and no change is
            // signalled.
            if (MessageBox.Show(String.Format("Are you sure you want to remove the rule{0}\"{1}\"?", Environment.NewLine, e.Rule.RuleDisplayText), "GhostDoc", MessageBoxButtons.YesNo) != DialogResult.Yes)
            {
                e.Cancel = true;
                return;
            }

            this.OnContentChanged(EventArgs.Empty);
        }

        /// <summary>
        /// A move changes only the order of rules, but that order is part of the configuration, so
        /// it still counts as a change.
        /// </summary>
        private void OnRuleMoved(object sender, RuleTreeEventArgs e)
        {
            this.OnContentChanged(EventArgs.Empty);
        }
    }
}
