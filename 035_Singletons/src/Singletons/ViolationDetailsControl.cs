/*
 * A WinForms user control that shows one rule violation in a single panel: item name, project,
 * item full name and rule name, plus a More button and two links. DisplayViolation fills these
 * labels and enables More, or clears them and disables More when given null, moving to the UI
 * thread first when called from another thread. Clicking More or the rule-name link raises
 * MoreClicked, and the rule-support link opens a modal dialog for the rule that DisplayViolation
 * stored in that link's Tag. A theme service, when one is registered, is subscribed at
 * construction and unsubscribed on dispose, so each theme change reapplies styles and link colors.
 * Each panel resize places the labels and the button again.
 */
namespace Singletons {
    using TalreLio.CodeItRight.Gui;
    using TalreLio.CodeItRight.RuleDesigner;
    using TalreLio.CodeItRight.Sdk.Core.Rules;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core;
    using TalreLio.Core.Services;
    using TalreLio.Core.Utils;
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using Infragistics.Win.Misc;

    internal sealed class ViolationDetailsControl : UserControl {
        private UltraPanel topPanel;
        private UltraLabel itemNameLabel;
        private UltraLabel projectLabel;
        private UltraLabel ruleNameLabel;
        private UltraLabel itemFullNameLabel;
        private UltraLabel itemNameInfoLabel;
        private UltraLabel projectInfoLabel;
        private UltraLabel itemFullNameInfoLabel;
        private LinkLabel ruleNameLinkLabel;
        private UltraButton moreButton;
        private LinkLabel ruleSupportLinkLabel;

        /// <summary>
        /// Raised with this control as sender and EventArgs.Empty, from MoreButton_Click only.
        /// </summary>
        public event EventHandler MoreClicked;

        public ViolationDetailsControl() {
            // Must run before ApplyTheme, which sets properties on the child controls this call
            // creates.
            this.InitializeComponent();
            IThemeService2 themeService = (IThemeService2)ServiceManager.Services.GetService(typeof(IThemeService2));
            if (themeService != null) {
                themeService.ThemeChanged += new System.EventHandler(this.ThemeService_ThemeChanged);
            }
            this.ApplyTheme();
        }
        protected override void Dispose(bool disposing) {
            if (disposing) {
                IThemeService2 themeService = (IThemeService2)ServiceManager.Services.GetService(typeof(IThemeService2));
                if (themeService != null) {
                    // A new delegate for the same method on the same instance compares equal, so
                    // this removes the handler the constructor added.
                    themeService.ThemeChanged -= new System.EventHandler(this.ThemeService_ThemeChanged);
                }
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// The locations and sizes below are only starting values; TopPanel_Resize recomputes them
        /// once the docked panel is resized. The panel fills the control, so resizing the control
        /// resizes the panel and runs that handler.
        /// </summary>
        private void InitializeComponent() {
            this.topPanel = new Infragistics.Win.Misc.UltraPanel();
            this.ruleNameLinkLabel = new System.Windows.Forms.LinkLabel();
            this.ruleSupportLinkLabel = new System.Windows.Forms.LinkLabel();
            this.itemFullNameInfoLabel = new Infragistics.Win.Misc.UltraLabel();
            this.projectInfoLabel = new Infragistics.Win.Misc.UltraLabel();
            this.itemNameInfoLabel = new Infragistics.Win.Misc.UltraLabel();
            this.ruleNameLabel = new Infragistics.Win.Misc.UltraLabel();
            this.itemFullNameLabel = new Infragistics.Win.Misc.UltraLabel();
            this.projectLabel = new Infragistics.Win.Misc.UltraLabel();
            this.itemNameLabel = new Infragistics.Win.Misc.UltraLabel();
            this.moreButton = new Infragistics.Win.Misc.UltraButton();
            this.topPanel.SuspendLayout();
            this.SuspendLayout();
            this.topPanel.ClientArea.Controls.Add(this.ruleSupportLinkLabel);
            this.topPanel.ClientArea.Controls.Add(this.ruleNameLinkLabel);
            this.topPanel.ClientArea.Controls.Add(this.itemFullNameInfoLabel);
            this.topPanel.ClientArea.Controls.Add(this.projectInfoLabel);
            this.topPanel.ClientArea.Controls.Add(this.itemNameInfoLabel);
            this.topPanel.ClientArea.Controls.Add(this.ruleNameLabel);
            this.topPanel.ClientArea.Controls.Add(this.itemFullNameLabel);
            this.topPanel.ClientArea.Controls.Add(this.projectLabel);
            this.topPanel.ClientArea.Controls.Add(this.itemNameLabel);
            this.topPanel.ClientArea.Controls.Add(this.moreButton);
            this.topPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.topPanel.Location = new System.Drawing.Point(0, 0);
            this.topPanel.Name = "_topPanel";
            this.topPanel.Size = new System.Drawing.Size(640, 45);
            this.topPanel.TabIndex = 0;
            this.topPanel.Resize += new System.EventHandler(this.TopPanel_Resize);
            this.ruleNameLinkLabel.Location = new System.Drawing.Point(360, 25);
            this.ruleNameLinkLabel.Name = "RuleNameLinkLabel";
            this.ruleNameLinkLabel.Size = new System.Drawing.Size(55, 21);
            this.ruleNameLinkLabel.TabIndex = 9;
            this.ruleNameLinkLabel.TabStop = true;
            this.ruleNameLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.RuleNameLinkLabel_LinkClicked);
            this.ruleNameLinkLabel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.itemFullNameInfoLabel.Location = new System.Drawing.Point(360, 5);
            this.itemFullNameInfoLabel.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.itemFullNameInfoLabel.WrapText = false;
            this.itemFullNameInfoLabel.Name = "ItemFullyQualifiedNameInfoLabel";
            this.itemFullNameInfoLabel.Size = new System.Drawing.Size(103, 21);
            this.itemFullNameInfoLabel.TabIndex = 8;
            this.projectInfoLabel.Location = new System.Drawing.Point(55, 25);
            this.projectInfoLabel.Name = "ProjectInfoLabel";
            this.projectInfoLabel.Size = new System.Drawing.Size(58, 21);
            this.projectInfoLabel.TabIndex = 7;
            this.itemNameInfoLabel.Location = new System.Drawing.Point(55, 5);
            this.itemNameInfoLabel.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.itemNameInfoLabel.WrapText = false;
            this.itemNameInfoLabel.Name = "ItemNameInfoLabel";
            this.itemNameInfoLabel.Size = new System.Drawing.Size(45, 21);
            this.itemNameInfoLabel.TabIndex = 6;
            this.ruleNameLabel.AutoSize = true;
            this.ruleNameLabel.Location = new System.Drawing.Point(256, 25);
            this.ruleNameLabel.Name = "RuleNameLabel";
            this.ruleNameLabel.Size = new System.Drawing.Size(64, 21);
            this.ruleNameLabel.TabIndex = 5;
            this.ruleNameLabel.Text = "Rule Name:";
            this.itemFullNameLabel.AutoSize = true;
            this.itemFullNameLabel.Location = new System.Drawing.Point(256, 5);
            this.itemFullNameLabel.Name = "ItemFullyQualifiedNameLabel";
            this.itemFullNameLabel.Size = new System.Drawing.Size(84, 21);
            this.itemFullNameLabel.TabIndex = 4;
            this.itemFullNameLabel.Text = "Item Full Name:";
            this.projectLabel.AutoSize = true;
            this.projectLabel.Location = new System.Drawing.Point(5, 25);
            this.projectLabel.Name = "ProjectLabel";
            this.projectLabel.Size = new System.Drawing.Size(43, 21);
            this.projectLabel.TabIndex = 3;
            this.projectLabel.Text = "Project:";
            this.itemNameLabel.AutoSize = true;
            this.itemNameLabel.Location = new System.Drawing.Point(5, 5);
            this.itemNameLabel.Name = "ItemNameLabel";
            this.itemNameLabel.Size = new System.Drawing.Size(29, 21);
            this.itemNameLabel.TabIndex = 2;
            this.itemNameLabel.Text = "Item:";
            this.moreButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.moreButton.Location = new System.Drawing.Point(552, 6);
            this.moreButton.Name = "MoreButton";
            this.moreButton.Font = this.Font;
            this.moreButton.Size = new System.Drawing.Size(75, 22);
            this.moreButton.TabIndex = 1;
            this.moreButton.Text = "&More...";
            this.moreButton.Enabled = false;
            this.moreButton.Click += new System.EventHandler(this.MoreButton_Click);
            this.ruleSupportLinkLabel.AutoSize = true;
            this.ruleSupportLinkLabel.Location = new System.Drawing.Point(552, 32);
            this.ruleSupportLinkLabel.Name = "RuleSupportLinkLabel";
            this.ruleSupportLinkLabel.Size = new System.Drawing.Size(85, 21);
            this.ruleSupportLinkLabel.TabIndex = 9;
            this.ruleSupportLinkLabel.TabStop = true;
            this.ruleSupportLinkLabel.Text = "Rule Support";
            this.ruleSupportLinkLabel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.ruleSupportLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.RuleSupportLinkLabel_LinkClicked);
            this.Controls.Add(this.topPanel);
            this.Name = "ViolationDescriptionInfo";
            this.Size = new System.Drawing.Size(640, 49);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.topPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        private void RuleNameLinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e) {
            // Routes the rule-name link through the More button, so both paths end in
            // MoreButton_Click and raise MoreClicked the same way.
            this.moreButton.PerformClick();
        }
        private void RuleSupportLinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e) {
            // The Tag is set by DisplayViolation; if it holds no IRule, the click does nothing.
            IRule rule = this.ruleSupportLinkLabel.Tag as IRule;
            if (rule != null) {
                Icon appIcon = MarkerImages.App;
                RuleSupportForm ruleSupportForm = new RuleSupportForm(rule, appIcon);
                try {
                    WinWrapper winWrapper = new WinWrapper();
                    IAmbienceAddInService ambienceService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                    winWrapper.applicationObject = ambienceService.ApplicationObject;
                    // Shows the dialog modally with the window wrapper as owner; the finally block
                    // disposes the form even if ShowDialog throws.
                    ruleSupportForm.ShowDialog(winWrapper);
                } finally {
                    if (ruleSupportForm != null) {
                        ruleSupportForm.Dispose();
                    }
                }
            }
        }
        private void TopPanel_Resize(object sender, System.EventArgs e) {
            // The button is shown only while the control is wider than the button.
            if (this.Width > this.moreButton.Width) {
                if (!this.moreButton.Visible) {
                    this.moreButton.Visible = true;
                }
            } else if (this.moreButton.Visible) {
                this.moreButton.Visible = false;
            }
            // For a width of 640 and a button width of 75, the button and the support link both
            // start at 640 - 75 - 5 = 560.
            this.moreButton.Left = this.Width - this.moreButton.Width - 5;
            this.ruleSupportLinkLabel.Left = this.Width - this.moreButton.Width - 5;
            // The caption labels are AutoSize, so their widths follow their text; the info labels
            // start 5 pixels after the wider caption in each column.
            int leftLabelWidth = System.Math.Max(this.itemNameLabel.Width, this.projectLabel.Width);
            int rightLabelWidth = System.Math.Max(this.itemFullNameLabel.Width, this.ruleNameLabel.Width);
            this.itemNameInfoLabel.Left = leftLabelWidth + 5;
            // With captions 29 and 43 wide, info labels start at 48, and this width becomes 256 -
            // 48 - 5 = 203, stopping before the right-hand caption column.
            this.itemNameInfoLabel.Width = this.itemFullNameLabel.Left - this.itemNameInfoLabel.Left - 5;
            this.projectInfoLabel.Left = leftLabelWidth + 5;
            this.projectInfoLabel.Width = this.ruleNameLabel.Left - this.projectInfoLabel.Left - 5;
            this.itemFullNameInfoLabel.Left = this.ruleNameLabel.Left + rightLabelWidth + 5;
            // With a right caption width of 84, this label starts at 256 + 84 + 5 = 345 and is 640
            // - 75 - 345 - 5 = 215 wide, ending before the button column.
            this.itemFullNameInfoLabel.Width = this.Width - this.moreButton.Width - this.itemFullNameInfoLabel.Left - 5;
            this.ruleNameLinkLabel.Left = this.ruleNameLabel.Left + rightLabelWidth + 5;
            this.ruleNameLinkLabel.Width = this.Width - this.moreButton.Width - this.ruleNameLinkLabel.Left - 5;
            this.moreButton.PerformLayout();
        }
        private void MoreButton_Click(object sender, System.EventArgs e) {
            // The null check skips raising the event when nothing is subscribed.
            if (this.MoreClicked != null) {
                this.MoreClicked(this, System.EventArgs.Empty);
            }
        }
        public void DisplayViolation(IRule rule) {
            IParserService parserService;
            string globalNamespace;
            // Off the UI thread, this re-enters itself through Invoke, which waits for the UI
            // thread; the return stops the body from also running on the calling thread.
            if (this.InvokeRequired) {
                DisplayViolationDelegate displayViolation = new DisplayViolationDelegate(this.DisplayViolation);
                object[] args = new object[1];
                args[0] = rule;
                this.Invoke(displayViolation, args);
                return;
            }
            if (rule != null) {
                this.itemNameInfoLabel.Text = rule.ItemName;
                this.projectInfoLabel.Text = rule.Project;
                this.ruleSupportLinkLabel.Tag = rule;
                // The parser service is looked up on each call; its global namespace is used for
                // the full-name step below.
                parserService = (IParserService)ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IParserService));
                globalNamespace = parserService.GlobalNamespace;
                if (rule.ItemFullyQualifiedName != null) {
                    // Strips the global namespace and its dot only when the name is strictly
                    // longer and starts with that namespace followed by a dot. For a global
                    // namespace of length 6, a name of 6 characters or one without the dot is
                    // shown whole. When the name is null, the label is cleared.
                    if (rule.ItemFullyQualifiedName.Length > globalNamespace.Length && rule.ItemFullyQualifiedName.StartsWith(globalNamespace + ".")) {
                        this.itemFullNameInfoLabel.Text = rule.ItemFullyQualifiedName.Substring((globalNamespace + ".").Length);
                    } else {
                        this.itemFullNameInfoLabel.Text = rule.ItemFullyQualifiedName;
                    }
                } else {
                    this.itemFullNameInfoLabel.Text = string.Empty;
                }
                this.ruleNameLinkLabel.Text = rule.Name;
                // More starts disabled in InitializeComponent and is enabled once a rule is shown.
                if (!this.moreButton.Enabled) {
                    this.moreButton.Enabled = true;
                }
                return;
            } else {
                // With a null rule, all four text labels are emptied and More is disabled again.
                this.itemNameInfoLabel.Text = string.Empty;
                this.projectInfoLabel.Text = string.Empty;
                this.itemFullNameInfoLabel.Text = string.Empty;
                this.ruleNameLinkLabel.Text = string.Empty;
                if (this.moreButton.Enabled) {
                    this.moreButton.Enabled = false;
                }
            }
        }
        private void ThemeService_ThemeChanged(object sender, System.EventArgs e) {
            this.ApplyTheme();
        }
        private void ApplyTheme() {
            // Style set names are reassigned on every theme change, not only once at construction.
            this.topPanel.StyleSetName = "TalreLio";
            this.itemNameLabel.StyleSetName = "TalreLio";
            this.projectLabel.StyleSetName = "TalreLio";
            this.ruleNameLabel.StyleSetName = "TalreLio";
            this.itemFullNameLabel.StyleSetName = "TalreLio";
            this.itemNameInfoLabel.StyleSetName = "TalreLio";
            this.projectInfoLabel.StyleSetName = "TalreLio";
            this.itemFullNameInfoLabel.StyleSetName = "TalreLio";
            this.moreButton.StyleSetName = "TalreLio";
            // Transparent back colors are set again after the style sets, matching
            // InitializeComponent.
            this.itemNameInfoLabel.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.itemFullNameInfoLabel.Appearance.BackColor = System.Drawing.Color.Transparent;
            IThemeService2 themeService = (IThemeService2)ServiceManager.Services.GetService(typeof(IThemeService2));
            // Without a theme service, both links keep their current colors. With one, all four
            // link states get the same hyperlink color, so the links do not change color when
            // active, visited or disabled.
            if (themeService != null) {
                System.Drawing.Color hyperlinkColor = themeService.GetHyperlinkColor();
                this.ruleSupportLinkLabel.LinkColor = hyperlinkColor;
                this.ruleSupportLinkLabel.ActiveLinkColor = hyperlinkColor;
                this.ruleSupportLinkLabel.VisitedLinkColor = hyperlinkColor;
                this.ruleSupportLinkLabel.DisabledLinkColor = hyperlinkColor;
                this.ruleNameLinkLabel.LinkColor = hyperlinkColor;
                this.ruleNameLinkLabel.ActiveLinkColor = hyperlinkColor;
                this.ruleNameLinkLabel.VisitedLinkColor = hyperlinkColor;
                this.ruleNameLinkLabel.DisabledLinkColor = hyperlinkColor;
            }
        }
        /// <summary>
        /// Matches DisplayViolation's signature so that method can be passed to Invoke.
        /// </summary>
        private delegate void DisplayViolationDelegate(IRule violation);
    }
}
