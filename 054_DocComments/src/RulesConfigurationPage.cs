/*
 * An options page that shows a rule tree and answers its add, edit, remove and move events with
 * dialogs, calling NotifyValuesChanged whenever the user commits a change. A configuration set
 * through the Configuration property reaches the tree only when LoadConfiguration runs, so the
 * setter alone leaves the tree as it was. Rule metadata is built lazily on first use and shared by
 * the add and edit dialogs.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TalreLio.GhostDoc;
using TalreLio.GhostDoc.Gui;
using TalreLio.GhostDoc.MetaInfo;
using TalreLio.GhostDoc.Rules;

namespace DocComments
{
    internal class RulesConfigurationPage : OptionsPageBase
    {
        #region Fields

        private RuleConfiguration m_Configuration;
        private RuleMetaInfoManager m_MetaInfoManager;

        private Label m_lblRules;
        private RuleTree m_ctlRuleTree;

        private IContainer m_Components = null;

        #endregion

        #region Ctor

        public RulesConfigurationPage()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Builds the manager on first access from the assembly that holds ConstructorDefaultRule,
        /// then returns the cached instance on later calls.
        /// </summary>
        private RuleMetaInfoManager RuleMetaInfoManager
        {
            get
            {
                if (m_MetaInfoManager == null)
                {
                    m_MetaInfoManager = new RuleMetaInfoManager();
                    m_MetaInfoManager.UpdateFrom(typeof(ConstructorDefaultRule).Assembly);
                }
                return m_MetaInfoManager;
            }
        }

        #endregion

        #region Methods

        #region InitializeComponent

        /// <summary>
        /// The tree is given a fresh RuleConfiguration here; LoadConfiguration replaces it only
        /// once m_Configuration has been set.
        /// </summary>
        private void InitializeComponent()
        {
            m_lblRules = new Label();
            m_ctlRuleTree = new RuleTree();
            WorkspacePanel.SuspendLayout();
            SuspendLayout();

            WorkspacePanel.Controls.Add(m_ctlRuleTree);
            WorkspacePanel.Controls.Add(m_lblRules);
            WorkspacePanel.DockPadding.Left = 8;
            WorkspacePanel.DockPadding.Right = 6;
            WorkspacePanel.Name = "WorkspacePanel";
            WorkspacePanel.Size = new Size(380, 410);

            m_lblRules.AutoSize = true;
            m_lblRules.Dock = DockStyle.Top;
            m_lblRules.Location = new Point(8, 0);
            m_lblRules.Name = "c_lblRules";
            m_lblRules.Size = new Size(158, 17);
            m_lblRules.TabIndex = 4;
            m_lblRules.Text = "Rules (highest priority on top):";

            m_ctlRuleTree.Configuration = new RuleConfiguration();
            m_ctlRuleTree.Dock = DockStyle.Fill;
            m_ctlRuleTree.Location = new Point(8, 17);
            m_ctlRuleTree.Name = "c_ctlRuleTree";
            m_ctlRuleTree.Size = new Size(366, 393);
            m_ctlRuleTree.TabIndex = 5;
            m_ctlRuleTree.RemovingRule += m_ctlRuleTree_RemovingRule;
            m_ctlRuleTree.AddingRule += m_ctlRuleTree_AddingRule;
            m_ctlRuleTree.RuleMoved += m_ctlRuleTree_RuleMoved;
            m_ctlRuleTree.EditingRule += m_ctlRuleTree_EditingRule;

            DockPadding.Bottom = 8;
            DockPadding.Left = 2;
            DockPadding.Right = 2;
            DockPadding.Top = 6;
            Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            Name = "RulesConfigurationPage";
            HelpDisplay = Resources2.RulesHelp;
            Size = new Size(656, 424);

            WorkspacePanel.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            // m_Components is disposed only on an explicit dispose, not when called with disposing
            // false.
            if (disposing)
            {
                if (m_Components != null)
                    m_Components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        protected override void LoadConfiguration()
        {
            base.LoadConfiguration();

            // If Configuration was never set, the tree keeps the configuration created in
            // InitializeComponent.
            if (m_Configuration != null)
                m_ctlRuleTree.Configuration = m_Configuration;
        }

        #region Event Handling

        private void m_ctlRuleTree_AddingRule(object sender, RuleTreeEventArgs e)
        {
            AddRuleDialog addRuleDlg = new AddRuleDialog();
            addRuleDlg.MetaInfo = RuleMetaInfoManager;
            addRuleDlg.Category = e.Category;
            // Each rule already in the chosen category is reported to the add dialog before it
            // opens.
            foreach (Rule r in m_ctlRuleTree.Configuration[e.Category])
                addRuleDlg.ReportExistingRule(r);

            DialogResult result = addRuleDlg.ShowDialog();
            e.Rule = addRuleDlg.Rule;
            // A rule picked in the add dialog is opened straight in the edit dialog; cancelling
            // that edit sets e.Rule back to null, so the event hands back no rule.
            if (e.Rule != null)
            {
                EditRuleDialog editRuleDlg = new EditRuleDialog();
                editRuleDlg.Rule = e.Rule;
                editRuleDlg.MetaInfo = RuleMetaInfoManager.GetExistingMetaInfo(e.Rule);
                editRuleDlg.SelectDisplayNameOnStartup = true;
                if (editRuleDlg.ShowDialog() == DialogResult.OK)
                    NotifyValuesChanged(new EventArgs());
                else
                    e.Rule = null;
            }
        }

        private void m_ctlRuleTree_EditingRule(object sender, RuleTreeEventArgs e)
        {
            EditRuleDialog dlg = new EditRuleDialog();
            dlg.Rule = e.Rule;
            dlg.MetaInfo = RuleMetaInfoManager.GetExistingMetaInfo(e.Rule);

            if (dlg.ShowDialog() == DialogResult.OK)
                NotifyValuesChanged(new EventArgs());
        }

        private void m_ctlRuleTree_RemovingRule(object sender, RuleTreeCancelEventArgs e)
        {
            DialogResult result = GuiHelper.ShowDialog(String.Format(
                "Are you sure you want to remove the rule{0}\"{1}\"?", Environment.NewLine,
                GuiHelper.GetRuleRepresentation(e.Rule)), "GhostDoc", MessageBoxButtons.YesNo);

            // Any answer other than Yes sets Cancel and returns before NotifyValuesChanged, so a
            // declined removal reports no change.
            if (result != DialogResult.Yes)
            {
                e.Cancel = true;
                return;
            }

            NotifyValuesChanged(new EventArgs());
        }

        /// <summary>
        /// Moving a rule needs no confirmation and always reports a change.
        /// </summary>
        private void m_ctlRuleTree_RuleMoved(object sender, RuleTreeEventArgs e)
        {
            NotifyValuesChanged(new EventArgs());
        }

        #endregion

        #region Configuration

        ///<inheritdoc/>
        public RuleConfiguration Configuration
        {
            get { return m_Configuration; }
            // Only stores the value; the tree picks it up in LoadConfiguration.
            set { m_Configuration = value; }
        }

        #endregion

        #endregion
    }
}
