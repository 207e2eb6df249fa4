/*
 * Shows a page of rule templates as a tree bound to a rule configuration, with a caption label and
 * a help icon that shows a tooltip on hover. The constructor builds the controls, shows the given
 * configuration and subscribes to the owning dialog's configuration-changed event, so later
 * configurations replace the tree's. The tree raises events for adding, editing and removing
 * rules. The panel answers each with a modal dialog and writes the outcome back through the event
 * arguments or onto the rule itself. A rule meta-info manager, built on first use, feeds the add
 * and edit dialogs.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using TalreLio.Core.Utils;

using TalreLio.LorvoLor;

using TalreLio.GhostDoc;
using TalreLio.GhostDoc.MetaInfo;
using TalreLio.GhostDoc.Gui;

namespace DocumentationMaintenance
{
    /// <summary>
    /// User control that represents the rules page of the configuration dialog.
    /// </summary>
    internal class RuleTemplatesPanel : UserControl, IDescribable
    {
        /// <summary>
        /// Returned by Description2 as the page caption.
        /// </summary>
        private const string pageName = "Rules";

        private Label labelRules;

        private RuleTree ruleTree;

        private PictureBox pictureBoxHelp;
        private DevComponents.DotNetBar.SuperTooltip superTooltipHint;
        private DevComponents.DotNetBar.SuperTooltipInfo supertooltipInfoHint;

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Created on first read of InternalMetaInfo, so it is read through that property, never
        /// directly.
        /// </summary>
        private RuleMetaInfoManager metaInfoManager;

        private RuleConfiguration tmpConfig;

        /// <summary>
        /// Initializes an instance of the <see cref="RuleTemplatesPanel"/> class.
        /// </summary>
        public RuleTemplatesPanel(OptionsDialog manager, RuleConfiguration baseConfig)
        {
            tmpConfig = baseConfig;

            // Controls must exist before ApplyConfiguration, because it assigns to ruleTree;
            // swapping these two steps would dereference a null tree.
            InitializeComponents();

            // A null configuration leaves the tree without one, since ApplyConfiguration ignores
            // null.
            ApplyConfiguration(baseConfig);

            // Configurations sent later by the dialog go through the same ApplyConfiguration path
            // as the initial one.
            manager.ConfigurationChanged += new RuleConfigurationAction(
                OnConfigurationChanged);
        }

        /// <summary>
        /// <see cref="IDescribable.Description2"/>
        /// </summary>
        public string Description2()
        {
            { return pageName; }
        }

        /// <summary>
        /// Builds the manager once and registers the assembly holding the constructor default rule
        /// type with it. Later reads return that same instance, so the registration happens only
        /// once.
        /// </summary>
        private RuleMetaInfoManager InternalMetaInfo
        {
            get
            {
                if (metaInfoManager == null)
                {
                    metaInfoManager = new RuleMetaInfoManager();
                    metaInfoManager.Add(typeof(TalreLio.GhostDoc.Rules.ConstructorDefaultRule).Assembly);
                }
                return metaInfoManager;
            }
        }

        /// <summary>
        /// <see cref="UserControl.Dispose"/>
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Owned components are released only on an explicit Dispose, not on the finalizer
            // path, where other managed objects may already be gone.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponents()
        {
            labelRules = new Label();
            ruleTree = new RuleTree();
            pictureBoxHelp = new PictureBox();
            superTooltipHint = new DevComponents.DotNetBar.SuperTooltip();
            // Layout is held off while the child controls are configured, and ResumeLayout(false)
            // resumes it without forcing an immediate pass.
            this.SuspendLayout();
            // 
            // labelRules
            // 
            labelRules.AutoSize = true;
            labelRules.Location = new Point(18, 10);
            labelRules.Name = "RulesLabel";
            labelRules.Size = new System.Drawing.Size(158, 17);
            labelRules.TabIndex = 4;
            labelRules.Text = "Rule Templates:";
            // 
            // pictureBoxHelp
            // 
            pictureBoxHelp.Location = new Point(18, 9);
            pictureBoxHelp.Name = "HintPictureBox";
            pictureBoxHelp.Size = new System.Drawing.Size(16, 16);
            pictureBoxHelp.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBoxHelp.Image = UiResources.Hint;
            // 
            // supertooltipInfoHint
            // 
            supertooltipInfoHint = new DevComponents.DotNetBar.SuperTooltipInfo();
            supertooltipInfoHint.FooterVisible = false;
            supertooltipInfoHint.HeaderText = " ";
            supertooltipInfoHint.HeaderVisible = true;
            supertooltipInfoHint.BodyText = UiResources.HtmlRulesHelpPro;
            // 
            // superTooltipHint
            // 
            superTooltipHint.SetSuperTooltip(pictureBoxHelp, supertooltipInfoHint);
            superTooltipHint.PositionBelowMouse = false;
            superTooltipHint.DefaultFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            superTooltipHint.LicenseKey = "F962CEC7-CD8F-4911-A9E9-CAB39962FC1F";
            // 
            // ruleTree
            // 
            ruleTree.Location = new Point(18, 28);
            ruleTree.Name = "RuleTreeView";
            ruleTree.Size = new System.Drawing.Size(248, 208);
            ruleTree.TabIndex = 5;
            // The tree reports user actions only through these events, and the panel supplies all
            // dialog handling.
            ruleTree.RemovingRule += new RuleTreeCancelEventHandler(OnRemovingRule);
            ruleTree.AddingRule += new RuleTreeEventHandler(OnAddingRule);
            ruleTree.RuleMoved += new RuleTreeEventHandler(OnRuleMoved);
            ruleTree.EditingRule += new RuleTreeEventHandler(OnEditingRule);
            // 
            // RuleTemplatesPanel
            // 
            this.Controls.Add(ruleTree);
            this.Controls.Add(labelRules);
            this.Controls.Add(pictureBoxHelp);
            // Fill docking makes the panel follow its host's size, so RulesPage_Resize runs
            // whenever the page is resized.
            this.Dock = DockStyle.Fill;
            this.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.Name = "RulesPanel";
            // The handler is attached before Size is set, so that size change already runs the
            // layout once.
            this.Resize += new EventHandler(RulesPage_Resize);
            this.Size = new System.Drawing.Size(424, 280);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ResumeLayout(false);
        }

        private void OnConfigurationChanged(RuleConfiguration configuration)
        {
            ApplyConfiguration(configuration);
        }

        private void RulesPage_Resize(object sender, EventArgs e)
        {
            // Stretches the tree to the panel's right and bottom edges, leaving a scaled margin
            // below it. For example, at 424x280 with the tree at (18,28) and DPI(10) giving 10,
            // the tree becomes 406 wide and 242 high.
            ruleTree.Size = new Size(Width - ruleTree.Left, Height - ruleTree.Top - TalreLio.Core.Utils.ControlScale.DPI(10));
            // Right-aligns the icon with the inner tree view rather than the whole control, then
            // shifts it by a scaled 3 pixels.
            pictureBoxHelp.Left = ruleTree.Left + ruleTree.TreeViewWidth - pictureBoxHelp.Width + TalreLio.Core.Utils.ControlScale.DPI(3);
            pictureBoxHelp.Top = labelRules.Top;

            supertooltipInfoHint.CustomSize = new System.Drawing.Size(TalreLio.Core.Utils.ControlScale.DPI(280), TalreLio.Core.Utils.ControlScale.DPI(140));
        }

        private void OnAddingRule(object sender, RuleTreeEventArgs e)
        {
            AddRuleDialog dlg = new AddRuleDialog();
            dlg.MetaInfo = InternalMetaInfo;
            dlg.Category = e.Category;
            // Before the dialog opens, it is told about every rule already in the chosen category.
            foreach (Rule r in ruleTree.Configuration.GetRules(e.Category))
            {
                dlg.ReportExistingRule(r);
            }

            // Whether a rule was chosen is read from dlg.Rule, not from the dialog result.
            DialogResult result = dlg.ShowDialog();
            e.Rule = dlg.Rule;

            // A newly chosen rule goes straight into the edit dialog with its display name
            // selected. Any result other than OK clears e.Rule, so the tree receives null.
            if (e.Rule != null)
            {
                // Now edit the rule
                EditRuleDialog editDlg = new EditRuleDialog();
                editDlg.Rule = e.Rule;
                editDlg.MetaInfo = InternalMetaInfo.GetMetaInfo(e.Rule);
                editDlg.SelectDisplayNameOnStartup = true;
                DialogResult result2 = editDlg.ShowDialog();
                if (result2 != DialogResult.OK)
                {
                    e.Rule = null;
                }
            }
        }

        private void OnEditingRule(object sender, RuleTreeEventArgs e)
        {
            // Template text supplied by the event takes precedence over the rule's stored
            // template. The editor also gets the rule's default template.
            TemplateEditorForm dlg = new TemplateEditorForm(e.TemplateText != null ? e.TemplateText : e.Rule.T4Template,
                e.Rule.DefaultT4Template);
            // The try/finally disposes the form even if showing it or reading the template throws.
            try
            {
                dlg.EditedRule = e.Rule;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    // The rule's template changes only when the form returns OK and also reports
                    // acceptance; otherwise the rule keeps its previous text.
                    if (dlg.IsAccepted())
                    {
                        string s = dlg.GetTemplateText();
                        e.Rule.T4Template = s;
                    }
                }
            }
            finally
            {
                if (dlg != null) dlg.Dispose();
            }
        }

        private void OnRemovingRule(object sender, RuleTreeCancelEventArgs e)
        {
            // Any answer other than Yes sets Cancel, which tells the tree to keep the rule.
            if (MessageBox.Show(this, String.Format(
                "Are you sure you want to remove the rule{0}\"{1}\"?", Environment.NewLine, e.Rule.RuleDisplayText),
                TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName, MessageBoxButtons.YesNo) != DialogResult.Yes)
            {
                e.Cancel = true;
            }
        }

        private void OnRuleMoved(object sender, RuleTreeEventArgs e)
        {
        }

        public new void Refresh()
        {
        }

        private void ApplyConfiguration(RuleConfiguration configuration)
        {
            // A null configuration is ignored, so the tree keeps whatever configuration it showed
            // before.
            if (configuration != null)
            {
                ruleTree.Configuration = configuration;
            }
        }
    }
}
