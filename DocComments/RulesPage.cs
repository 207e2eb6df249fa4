/*
 * A user control that shows a rule configuration in a tree and wires the tree's add, edit and
 * remove events to dialogs and a confirmation box. The constructor builds the controls, loads the
 * given configuration, then subscribes to the options form so later configurations reload the
 * tree. Adding a rule takes two dialogs: a picker that is told about the category's existing
 * rules, then an editor. Cancelling the editor discards the new rule.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using TalreLio.LorvoLor;
using TalreLio.GhostDoc.Gui;
using TalreLio.GhostDoc.MetaInfo;
using TalreLio.LorvoLor.Rules;
using TalreLio.GhostDoc.Platform;
using TalreLio.GhostDoc;
using TalreLio.Core.Utils;

namespace DocComments
{
    internal class RulesPage : UserControl, ILabeled
    {
        public string GetLabel()
        {
            return DISPLAY_NAME;
        }

        /// <summary>
        /// Built on first use by the add and edit dialogs, so opening the page loads no rule
        /// categories.
        /// </summary>
        RuleMetaInfoManager MetaInfoManager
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

        private void OnUpdateConfiguration(RuleConfiguration configuration)
        {
            SetConfiguration(configuration);
        }

        public RulesPage(OptionsForm notifier, RuleConfiguration ruleConfiguration)
        {
            this.ruleConfiguration = ruleConfiguration;
            // The tree view is created here, so this must run before SetConfiguration, which
            // writes to it.
            InitializeComponent();
            SetConfiguration(ruleConfiguration);
            // Later changes reload the tree through OnUpdateConfiguration, with the same null
            // rule.
            notifier.AddConfigurationChanged(new RuleConfigurationHandler(OnUpdateConfiguration));
        }

        protected override void Dispose(bool disposing)
        {
            if ((disposing) && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Declining the removal prompt cancels the removal. The Resize handler stretches the tree
        /// to the control's right and bottom edges, less a scaled 10-pixel margin. It places the
        /// hint icon on the label's row so that its right edge sits 3 scaled pixels past the tree
        /// view's width.
        /// </summary>
        private void InitializeComponent()
        {
            this.rulesLabel = new Label();
            this.ruleTreeView = new RuleTree();
            this.hintPictureBox = new PictureBox();
            this.superTooltip = new SuperTooltip();
            this.superTooltipInfo1 = new SuperTooltipInfo();
            this.SuspendLayout();
            //
            // rulesLabel
            //
            this.rulesLabel.AutoSize = true;
            this.rulesLabel.Location = new Point(18, 10);
            this.rulesLabel.Name = "RulesLabel";
            this.rulesLabel.Size = new Size(158, 17);
            this.rulesLabel.TabIndex = 4;
            this.rulesLabel.Text = "Rules (highest priority on top):";
            // 
            // hintPictureBox
            // 
            this.hintPictureBox.Location = new Point(18, 9);
            this.hintPictureBox.Name = "HintPictureBox";
            this.hintPictureBox.Size = new Size(16, 16);
            this.hintPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            this.hintPictureBox.Image = Resources2.Hint;
            // 
            // superTooltipInfo
            // 
            this.superTooltipInfo1.HeaderVisible = false;
            this.superTooltipInfo1.FooterText = " ";
            this.superTooltipInfo1.HasFooterSeparator = true;
            this.superTooltipInfo1.BodyText = Resources2.HtmlRulesHelp;
            this.superTooltip.SetSuperTooltip(this.hintPictureBox, this.superTooltipInfo1);
            this.superTooltip.AntiAlias = false;
            this.superTooltip.DefaultFont = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.superTooltip.LicenseKey = "YOUR-DOTNETBAR-LICENSE-KEY";
            // 
            // ruleTreeView
            // 
            this.ruleTreeView.Location = new Point(18, 28);
            this.ruleTreeView.Name = "RuleTreeView";
            this.ruleTreeView.Size = new Size(248, 208);
            this.ruleTreeView.TabIndex = 5;
            this.ruleTreeView.RemovingRule += delegate(object sender, RuleTreeCancelEventArgs e)
            {
                DialogResult result = MessageBox.Show(this, string.Format("Are you sure you want to remove the rule{0}\"{1}\"?",
                    Environment.NewLine, e.Rule.Name), TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName, MessageBoxButtons.YesNo);
                if (result != DialogResult.Yes)
                    e.Cancel = true;
            };
            this.ruleTreeView.AddingRule += delegate(object sender, RuleTreeEventArgs e)
            {
                AddRuleDialog form = new AddRuleDialog();
                form.MetaInfo = MetaInfoManager;
                form.Category = e.Category;
                RuleCollection category = ruleTreeView.Configuration.GetRules(e.Category);

                foreach (TalreLio.GhostDoc.Rule rule in category)
                    form.ReportExistingRule(rule);

                DialogResult result = form.ShowDialog();
                e.Rule = form.Rule;
                if (e.Rule != null)
                {
                    EditRuleDialog dialog = new EditRuleDialog();
                    dialog.Rule = e.Rule;
                    dialog.MetaInfo = MetaInfoManager.GetMetaInfo(e.Rule);
                    dialog.SelectDisplayNameOnStartup = true;
                    if (dialog.ShowDialog() != DialogResult.OK)
                        e.Rule = null;
                }
            };
            this.ruleTreeView.RuleMoved += delegate(object sender, RuleTreeEventArgs e)
            {
            };
            this.ruleTreeView.EditingRule += delegate(object sender, RuleTreeEventArgs e)
            {
                EditRuleDialog dialog = new EditRuleDialog();
                dialog.Rule = e.Rule;
                dialog.MetaInfo = MetaInfoManager.GetMetaInfo(e.Rule);
                dialog.ShowDialog();
            };
            this.Controls.Add(this.ruleTreeView);
            this.Controls.Add(this.rulesLabel);
            this.Controls.Add(this.hintPictureBox);
            this.Dock = DockStyle.Fill;
            this.Font = new Font("Tahoma", 8.25f);
            this.Name = "RulesPanel";
            this.Resize += delegate
            {
                this.ruleTreeView.Size = new Size(
                    this.Width - this.ruleTreeView.Location.X,
                    this.Height - this.ruleTreeView.Location.Y - ControlScale.DPI(10));
                this.hintPictureBox.Location = new Point(this.ruleTreeView.Location.X + this.ruleTreeView.TreeViewWidth -
                    this.hintPictureBox.Width + ControlScale.DPI(3), this.rulesLabel.Location.Y);
                this.superTooltipInfo1.CustomSize = new Size(ControlScale.DPI(280), ControlScale.DPI(400));
            };
            this.Size = new Size(424, 280);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Hides Control.Refresh with an empty body, so a call through a RulesPage reference
        /// repaints nothing.
        /// </summary>
        public new void Refresh()
        {
        }

        void SetConfiguration(RuleConfiguration configuration)
        {
            // A null configuration leaves the tree showing what it already holds rather than
            // clearing it.
            if (configuration != null)
                ruleTreeView.Configuration = configuration;
        }

        /// <summary>
        /// Returned by GetLabel as the page's label.
        /// </summary>
        private const string DISPLAY_NAME = "Rules";
        private Label rulesLabel;
        private RuleTree ruleTreeView;
        private PictureBox hintPictureBox;
        private SuperTooltip superTooltip;
        private SuperTooltipInfo superTooltipInfo1;
        private System.ComponentModel.IContainer components;
        private RuleMetaInfoManager metaInfoManager;
        private RuleConfiguration ruleConfiguration;
    }
}
