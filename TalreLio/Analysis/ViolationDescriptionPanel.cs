/*
 * A Windows Forms user control that shows one rule violation in two rows of caption and value
 * labels: item name and project on the left, the full item name and the rule name on the right,
 * with a More button and a Rule Support link at the right edge. Callers pass a violation to
 * DisplayViolation, which moves the call onto the UI thread, fills the value labels, stores the
 * violation in the support link's Tag and enables More. Passing null clears the values and
 * disables More. Clicking More or the rule-name link raises MoreClicked, while the support link
 * opens a modal dialog for the violation held in the Tag. Resizing recomputes the column
 * positions, and the colors are reapplied whenever the theme service reports a change.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using TalreLio.CodeItRight.RuleDesigner;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.Core;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.CodeObjectModel.Reflection;

namespace Analysis
{
	internal sealed class ViolationDescriptionPanel : System.Windows.Forms.UserControl
	{
	    /// <summary>
	    /// Matches DisplayViolation's signature so that method can re-invoke itself on the UI
	    /// thread.
	    /// </summary>
	    private delegate void ViolationDisplayDelegate(IRule violation);
        /// <summary>
        /// Backing field for MoreClicked; it is null while nobody is subscribed, which
        /// OnMoreButton_Click checks before raising.
        /// </summary>
        private EventHandler EvMoreLinkClicked;

        private System.Windows.Forms.Panel _topPanel;
        private System.Windows.Forms.Label ItemNameLabel;
        private System.Windows.Forms.Label ProjectLabel;
        private System.Windows.Forms.Label RuleNameLabel;
        private System.Windows.Forms.Label ItemFullyQualifiedNameLabel;
        private System.Windows.Forms.Label ItemNameInfoLabel;
        private System.Windows.Forms.Label ProjectInfoLabel;
        private System.Windows.Forms.Label ItemFullyQualifiedNameInfoLabel;
        private System.Windows.Forms.LinkLabel RuleNameLinkLabel;
        private Infragistics.Win.Misc.UltraButton MoreButton;
        private System.Windows.Forms.LinkLabel RuleSupportLinkLabel;

#region Event Declarations

        public event EventHandler MoreClicked {
            add {EvMoreLinkClicked = (EventHandler)Delegate.Combine(EvMoreLinkClicked, value);}
            remove {EvMoreLinkClicked = (EventHandler)Delegate.Remove(EvMoreLinkClicked, value);}
        }

#endregion


		/// <summary>
		/// Subscribes to ThemeChanged only when the service is registered, then applies the theme
		/// once so the first paint already uses the current colors.
		/// </summary>
		public ViolationDescriptionPanel()
		{
			InitializeComponent();

            ThemeService x = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));

            if (x != null) {
                x.ThemeChanged += OnThemeChanged;
            }

            ApplyTheme();
		}

		protected override void Dispose(bool disposing)
		{
            if (disposing) {
                // Looks the service up again and detaches the same handler, so the service does
                // not keep calling ApplyTheme on a disposed control.
                ThemeService x = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));

                if (x != null) {
                    x.ThemeChanged -= OnThemeChanged;
                }
            }

			base.Dispose(disposing);
		}

        #region System Component Designer generated code

        /// <summary>
        /// Positions set here are only the starting layout; the Resize handler overwrites the value
        /// columns and the right-edge controls. MoreButton starts disabled until a violation is
        /// displayed.
        /// </summary>
        private void InitializeComponent()
        {
            this._topPanel = new System.Windows.Forms.Panel();
            this.RuleNameLinkLabel = new System.Windows.Forms.LinkLabel();
            this.RuleSupportLinkLabel = new System.Windows.Forms.LinkLabel();
            this.ItemFullyQualifiedNameInfoLabel = new System.Windows.Forms.Label();
            this.ProjectInfoLabel = new System.Windows.Forms.Label();
            this.ItemNameInfoLabel = new System.Windows.Forms.Label();
            this.RuleNameLabel = new System.Windows.Forms.Label();
            this.ItemFullyQualifiedNameLabel = new System.Windows.Forms.Label();
            this.ProjectLabel = new System.Windows.Forms.Label();
            this.ItemNameLabel = new System.Windows.Forms.Label();
            this.MoreButton = new Infragistics.Win.Misc.UltraButton();
            this._topPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _topPanel
            // 
            this._topPanel.Controls.Add(this.RuleSupportLinkLabel);
            this._topPanel.Controls.Add(this.RuleNameLinkLabel);
            this._topPanel.Controls.Add(this.ItemFullyQualifiedNameInfoLabel);
            this._topPanel.Controls.Add(this.ProjectInfoLabel);
            this._topPanel.Controls.Add(this.ItemNameInfoLabel);
            this._topPanel.Controls.Add(this.RuleNameLabel);
            this._topPanel.Controls.Add(this.ItemFullyQualifiedNameLabel);
            this._topPanel.Controls.Add(this.ProjectLabel);
            this._topPanel.Controls.Add(this.ItemNameLabel);
            this._topPanel.Controls.Add(this.MoreButton);
            this._topPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._topPanel.Location = new System.Drawing.Point(0, 0);
            this._topPanel.Name = "_topPanel";
            this._topPanel.Size = new System.Drawing.Size(640, 45);
            this._topPanel.TabIndex = 0;
            this._topPanel.Resize += new System.EventHandler(this.RuleViolationDescriptionInfo_Resize);
            // 
            // RuleNameLinkLabel
            // 
            this.RuleNameLinkLabel.Location = new System.Drawing.Point(360, 25);
            this.RuleNameLinkLabel.Name = "RuleNameLinkLabel";
            this.RuleNameLinkLabel.Size = new System.Drawing.Size(55, 21);
            this.RuleNameLinkLabel.TabIndex = 9;
            this.RuleNameLinkLabel.TabStop = true;
            this.RuleNameLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.RuleNameLinkLabel_LinkClicked);
            // 
            // ItemFullyQualifiedNameInfoLabel
            // 
            this.ItemFullyQualifiedNameInfoLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.ItemFullyQualifiedNameInfoLabel.Location = new System.Drawing.Point(360, 5);
            this.ItemFullyQualifiedNameInfoLabel.Name = "ItemFullyQualifiedNameInfoLabel";
            this.ItemFullyQualifiedNameInfoLabel.Size = new System.Drawing.Size(103, 21);
            this.ItemFullyQualifiedNameInfoLabel.TabIndex = 8;
            // 
            // ProjectInfoLabel
            // 
            this.ProjectInfoLabel.Location = new System.Drawing.Point(55, 25);
            this.ProjectInfoLabel.Name = "ProjectInfoLabel";
            this.ProjectInfoLabel.Size = new System.Drawing.Size(58, 21);
            this.ProjectInfoLabel.TabIndex = 7;
            // 
            // ItemNameInfoLabel
            // 
            this.ItemNameInfoLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.ItemNameInfoLabel.Location = new System.Drawing.Point(55, 5);
            this.ItemNameInfoLabel.Name = "ItemNameInfoLabel";
            this.ItemNameInfoLabel.Size = new System.Drawing.Size(45, 21);
            this.ItemNameInfoLabel.TabIndex = 6;
            // 
            // RuleNameLabel
            // 
            this.RuleNameLabel.AutoSize = true;
            this.RuleNameLabel.Location = new System.Drawing.Point(256, 25);
            this.RuleNameLabel.Name = "RuleNameLabel";
            this.RuleNameLabel.Size = new System.Drawing.Size(64, 21);
            this.RuleNameLabel.TabIndex = 5;
            this.RuleNameLabel.Text = "Rule Name:";
            // 
            // ItemFullyQualifiedNameLabel
            // 
            this.ItemFullyQualifiedNameLabel.AutoSize = true;
            this.ItemFullyQualifiedNameLabel.Location = new System.Drawing.Point(256, 5);
            this.ItemFullyQualifiedNameLabel.Name = "ItemFullyQualifiedNameLabel";
            this.ItemFullyQualifiedNameLabel.Size = new System.Drawing.Size(84, 21);
            this.ItemFullyQualifiedNameLabel.TabIndex = 4;
            this.ItemFullyQualifiedNameLabel.Text = "Item Full Name:";
            // 
            // ProjectLabel
            // 
            this.ProjectLabel.AutoSize = true;
            this.ProjectLabel.Location = new System.Drawing.Point(5, 25);
            this.ProjectLabel.Name = "ProjectLabel";
            this.ProjectLabel.Size = new System.Drawing.Size(43, 21);
            this.ProjectLabel.TabIndex = 3;
            this.ProjectLabel.Text = "Project:";
            // 
            // ItemNameLabel
            // 
            this.ItemNameLabel.AutoSize = true;
            this.ItemNameLabel.Location = new System.Drawing.Point(5, 5);
            this.ItemNameLabel.Name = "ItemNameLabel";
            this.ItemNameLabel.Size = new System.Drawing.Size(29, 21);
            this.ItemNameLabel.TabIndex = 2;
            this.ItemNameLabel.Text = "Item:";
            // 
            // MoreButton
            // 
            this.MoreButton.BackColor = System.Drawing.Color.Transparent;
            this.MoreButton.Location = new System.Drawing.Point(552, 6);
            this.MoreButton.Name = "MoreButton";
            this.MoreButton.RightToLeft = this.RightToLeft;
            this.MoreButton.Size = new System.Drawing.Size(75, 22);
            this.MoreButton.TabIndex = 1;
            this.MoreButton.Text = "&More...";
            this.MoreButton.Enabled = false;
            this.MoreButton.Click += new System.EventHandler(this.OnMoreButton_Click);
            // 
            // RuleSupportLinkLabel
            // 
            this.RuleSupportLinkLabel.AutoSize = true;
            this.RuleSupportLinkLabel.Location = new System.Drawing.Point(552, 32);
            this.RuleSupportLinkLabel.Name = "RuleSupportLinkLabel";
            this.RuleSupportLinkLabel.Size = new System.Drawing.Size(85, 21);
            this.RuleSupportLinkLabel.TabIndex = 9;
            this.RuleSupportLinkLabel.TabStop = true;
            this.RuleSupportLinkLabel.Text = "Rule Support";
            this.RuleSupportLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.RuleSupportLinkLabel_LinkClicked);
            // 
            // ViolationDescriptionPanel
            // 
            this.Controls.Add(this._topPanel);
            this.Name = "ViolationDescriptionInfo";
            this.Size = new System.Drawing.Size(640, 49);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this._topPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private void RuleNameLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Goes through OnMoreButton_Click, so the rule-name link and the button raise the same
            // MoreClicked event.
            MoreButton.PerformClick();
        }

        private void RuleSupportLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The Tag is set by DisplayViolation; if it does not hold an IRule, the click does
            // nothing.
            IRule virtualRule = RuleSupportLinkLabel.Tag as IRule;
            if (virtualRule != null)
            {
                System.Drawing.Icon appIcon = IconResources.App;
                // The using block disposes the form once the modal dialog returns.
                using (RuleSupportForm aboutRule = new RuleSupportForm(virtualRule, appIcon))
                {
                    // The wrapper takes the application object from the add-in service and is
                    // passed as the dialog's owner window.
                    WinWrapper wrap = new WinWrapper();
                    IAmbienceAddInService service = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                    wrap.applicationObject = service.ApplicationObject;

                    aboutRule.ShowDialog(wrap);
                }
            }
        }


        #endregion

		private void OnMoreButton_Click(object sender, System.EventArgs e)
		{
			if (EvMoreLinkClicked != null) {
				EvMoreLinkClicked(this, EventArgs.Empty);
			}
		}

        private void RuleViolationDescriptionInfo_Resize(object sender, EventArgs e)
        {
            // The button is shown only while the control is wider than the button itself.
            if (Width > MoreButton.Width) {
                if (!MoreButton.Visible)
                    MoreButton.Visible = true;
            }
            else {
                if (MoreButton.Visible)
                    MoreButton.Visible = false;
            }

            // Right-aligns the button with a 5 px margin, and the support link shares its left
            // edge below it; for example, a width of 640 and a button width of 75 give a Left of
            // 560.
            MoreButton.Left = Width - MoreButton.Width - 5;
            RuleSupportLinkLabel.Left = Width - MoreButton.Width - 5;

            // Each value column starts 5 px past the wider caption in its column; captions 29 and
            // 43 wide put the first values at 48.
            int firstColumnLabelMaxWidth = Math.Max(ItemNameLabel.Width, ProjectLabel.Width);

            int secondColumnLabelMaxWidth = Math.Max(ItemFullyQualifiedNameLabel.Width, RuleNameLabel.Width);

            ItemNameInfoLabel.Left = firstColumnLabelMaxWidth + 5;
            // The value fills the space up to 5 px before the second caption column, e.g. 256 - 48
            // - 5 = 203.
            ItemNameInfoLabel.Width = ItemFullyQualifiedNameLabel.Left - ItemNameInfoLabel.Left - 5;

            ProjectInfoLabel.Left = firstColumnLabelMaxWidth + 5;
            ProjectInfoLabel.Width = RuleNameLabel.Left - ProjectInfoLabel.Left - 5;

            // Both right-hand values are placed from RuleNameLabel.Left, because both captions
            // share one left edge; for example, 256 + 84 + 5 = 345.
            ItemFullyQualifiedNameInfoLabel.Left = RuleNameLabel.Left + secondColumnLabelMaxWidth + 5;
            // The width stops 5 px short of the More button's column: 640 - 75 - 345 - 5 = 215.
            ItemFullyQualifiedNameInfoLabel.Width = Width - MoreButton.Width - ItemFullyQualifiedNameInfoLabel.Left - 5;

            RuleNameLinkLabel.Left = RuleNameLabel.Left + secondColumnLabelMaxWidth + 5;
            RuleNameLinkLabel.Width = Width - MoreButton.Width - RuleNameLinkLabel.Left - 5;

            // Keeps the button drawn above the value labels when they overlap at narrow widths.
            MoreButton.BringToFront();
        }

        public void DisplayViolation(IRule violation)
        {
            // Label updates must run on the thread that owns the control; other threads go through
            // the Invoke branch below.
            if (!InvokeRequired)
            {
                if (violation != null) {
                    ItemNameInfoLabel.Text = violation.ItemName;
                    ProjectInfoLabel.Text = violation.Project;
                    RuleSupportLinkLabel.Tag = violation;

                    IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

                    // Removes the global namespace plus its dot from the front of the name, so
                    // with "Root" as the global namespace, "Root.A.B" is shown as "A.B"; names
                    // without that prefix are shown unchanged.
                    string globalNamespace = parserService.GlobalNamespace;
                    if (violation.ItemFullyQualifiedName != null) {
                        if (violation.ItemFullyQualifiedName.Length > globalNamespace.Length
                            && violation.ItemFullyQualifiedName.StartsWith(globalNamespace + ".")) {
                            ItemFullyQualifiedNameInfoLabel.Text = violation.ItemFullyQualifiedName.Substring(globalNamespace.Length + ".".Length);
                        }
                        else {
                            ItemFullyQualifiedNameInfoLabel.Text = violation.ItemFullyQualifiedName;
                        }
                    }
                    else {
                        ItemFullyQualifiedNameInfoLabel.Text = string.Empty;
                    }
                    RuleNameLinkLabel.Text = violation.Name;

                    if (!MoreButton.Enabled) {
                        MoreButton.Enabled = true;
                    }
                }
                else {
                    ItemNameInfoLabel.Text = string.Empty;
                    ProjectInfoLabel.Text = string.Empty;
                    ItemFullyQualifiedNameInfoLabel.Text = string.Empty;
                    RuleNameLinkLabel.Text = string.Empty;

                    if (MoreButton.Enabled) {
                        MoreButton.Enabled = false;
                    }
                }
            }
            else
            {
                // Invoke blocks the calling thread until the UI thread has run DisplayViolation
                // with the same argument.
                Invoke(new ViolationDisplayDelegate(DisplayViolation), violation);
            }
        }

        private void OnThemeChanged(object sender, EventArgs e)
        {
            ApplyTheme();
        }

        #region GUI Themes

        private void ApplyTheme()
        {
            ThemeService themeService = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));

            // Constants.Version selects one of two color schemes; any other value leaves the
            // colors as set by the designer.
            if (Constants.Version == "11.0"
                || Constants.Version == "12.0"
                || Constants.Version == "14.0"
                || Constants.Version == "15.0")
            {
                MoreButton.UseAppStyling = false;
                MoreButton.Appearance.ForeColor = themeService.GetPlainTextForeColor();
                MoreButton.Appearance.ForeColorDisabled = themeService.GetButtonFaceColor();
                MoreButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Button;

                // All four color properties of both links get the same hyperlink color, so normal,
                // active and visited links look alike.
                RuleNameLinkLabel.ForeColor
                    = RuleNameLinkLabel.VisitedLinkColor
                    = RuleNameLinkLabel.ActiveLinkColor
                    = RuleNameLinkLabel.LinkColor
                    = RuleSupportLinkLabel.ForeColor
                    = RuleSupportLinkLabel.VisitedLinkColor
                    = RuleSupportLinkLabel.ActiveLinkColor
                    = RuleSupportLinkLabel.LinkColor
                    = themeService.GetHyperlinkColor();

                // Looks up a named themed color and falls back to the group box background color.
                BackColor = themeService.GetThemedColor("ViolationDescriptionPanelBackColor", themeService.GetGroupBoxBackColor());
            }
            else if (Constants.Version == "10.0")
            {
                ItemNameLabel.ForeColor = ProjectLabel.ForeColor = RuleNameLabel.ForeColor = ItemFullyQualifiedNameLabel.ForeColor = ProjectInfoLabel.ForeColor = themeService.GetPlainTextBackColor();
                // In this scheme the links use the system hot-track color instead of a theme
                // service color.
                RuleNameLinkLabel.ForeColor = RuleNameLinkLabel.VisitedLinkColor = RuleNameLinkLabel.ActiveLinkColor = RuleNameLinkLabel.LinkColor
                    = RuleSupportLinkLabel.ForeColor = RuleSupportLinkLabel.VisitedLinkColor = RuleSupportLinkLabel.ActiveLinkColor = RuleSupportLinkLabel.LinkColor = SystemColors.HotTrack;
                ItemNameInfoLabel.ForeColor = ItemFullyQualifiedNameInfoLabel.ForeColor = ThemeHelper.GuiTextColor;
                BackColor = themeService.GetGroupBoxBackColor();
            }
        }
        #endregion


    }
}
