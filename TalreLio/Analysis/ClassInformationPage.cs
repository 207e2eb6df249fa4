/*
 * A wizard page that loads a new rule's general details from the hosting NewRuleWizard into text
 * boxes and combo boxes, checks the required ones and writes them back. PrepareData fills every
 * field and builds both combo box lists with a placeholder at index 0. The Validating handlers
 * store an error text per field in the shared ErrorProvider, and ValidateData reads those texts
 * back in a fixed order. SaveData then copies the values to the wizard and depends on ValidateData
 * having passed, since it parses the selected severity name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TalreLio.CodeItRight.Gui;
using TalreLio.CodeItRight.Gui.Wizards;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using System.Text.RegularExpressions;

namespace Analysis
{
    /// <summary>
    /// Every control is hosted in CenterPanel, which comes from CommonPage, and the page overrides
    /// PrepareData, SaveData and ValidateData from that base.
    /// </summary>
    internal sealed class ClassInformationPage : CommonPage
    {
        #region Private Constants

        /// <summary>
        /// Requires an identifier-like string: a letter, underscore or @ first, then only letters,
        /// digits or underscores. For example "Naming" matches, while "2Rules" fails on its leading
        /// digit and "My Rules" fails on its space.
        /// </summary>
        private const string NameRegexPattern = @"^(@|_|[a-zA-Z_]){1}([a-zA-Z_0-9])*$";
        /// <summary>
        /// Allows only letters, digits, underscores and whitespace, and also matches the empty
        /// string. Emptiness is checked separately.
        /// </summary>
        private const string TitleRegexPattern = @"^([a-zA-Z_0-9\s])*$";

        #endregion

        #region Controls

        private Label ClassNameLabel;
        private FlatTextBox ClassNameTextBox;
        private Label TitleLabel;
        private FlatTextBox TitleTextBox;
        private Label AuthorLabel;
        private FlatTextBox AuthorTextBox;
        private Label EmailLabel;
        private FlatTextBox EmailTextBox;
        private Label UrlLabel;
        private FlatTextBox UrlTextBox;
        private Label RuleNameLabel;
        private FlatTextBox RuleNameTextBox;
        private Label CategoryLabel;
        private ComboBox CategoryComboBox;
        private Label SeverityLabel;
        private ComboBox SeverityComboBox;
        private Label RuleNameAsteriskLabel;
        private Label TitleAsteriskLabel;
        private Label CategoryAsteriskLabel;
        private Label SeverityAsteriskLabel;
        /// <summary>
        /// Holds the current error text for each validated control; ValidateData reads these texts
        /// back to decide whether the page passes.
        /// </summary>
        private ErrorProvider errorProvider;

        #endregion

        public ClassInformationPage()
		{
			InitializeComponent();

            // The wizard shows this caption for the page.
            this.PageCaption = "General Information";
		}

        /// <summary>
        /// Lays out the labels and inputs inside CenterPanel, wires the four Validating handlers
        /// and sets the side each error icon appears on; the class name box is read-only and
        /// skipped by Tab.
        /// </summary>
        private void InitializeComponent()
        {
            this.ClassNameLabel = new Label();
            this.ClassNameTextBox = new FlatTextBox();
            this.TitleLabel = new Label();
            this.TitleTextBox = new FlatTextBox();
            this.AuthorLabel = new Label();
            this.AuthorTextBox = new FlatTextBox();
            this.EmailLabel = new Label();
            this.EmailTextBox = new FlatTextBox();
            this.UrlLabel = new Label();
            this.UrlTextBox = new FlatTextBox();
            this.errorProvider = new ErrorProvider();
            this.CategoryComboBox = new ComboBox();
            this.RuleNameTextBox = new FlatTextBox();
            this.SeverityComboBox = new ComboBox();
            this.CategoryLabel = new Label();
            this.RuleNameLabel = new Label();
            this.SeverityLabel = new Label();
            this.RuleNameAsteriskLabel = new Label();
            this.TitleAsteriskLabel = new Label();
            this.CategoryAsteriskLabel = new Label();
            this.SeverityAsteriskLabel = new Label();
            this.CenterPanel.SuspendLayout();
            // 
            // ClassNameLabel
            // 
            this.ClassNameLabel.Location = new Point(13, 16);
            this.ClassNameLabel.Name = "ClassNameLabel";
            this.ClassNameLabel.Size = new Size(120, 21);
            this.ClassNameLabel.TabIndex = 1;
            this.ClassNameLabel.Text = "&Class Name:";
            this.ClassNameLabel.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // ClassNameTextBox
            // 
            this.ClassNameTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.ClassNameTextBox.TextBox.ReadOnly = true;
            this.ClassNameTextBox.TextBox.BackColor = this.CenterPanel.BackColor;
            this.errorProvider.SetIconAlignment(this.ClassNameTextBox, ErrorIconAlignment.MiddleLeft);
            this.ClassNameTextBox.Location = new Point(150, 16);
            this.ClassNameTextBox.Name = "ClassNameTextBox";
            this.ClassNameTextBox.Size = new Size(264, 22);
            this.ClassNameTextBox.TabIndex = 1;
            this.ClassNameTextBox.TabStop = false;
            // 
            // RuleNameLabel
            // 
            this.RuleNameLabel.Location = new Point(13, 48);
            this.RuleNameLabel.Name = "RuleNameLabel";
            this.RuleNameLabel.Size = new Size(120, 21);
            this.RuleNameLabel.TabIndex = 3;
            this.RuleNameLabel.Text = "&Rule Name:";
            this.RuleNameLabel.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // RuleNameTextBox
            // 
            this.RuleNameTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.RuleNameTextBox.BackColor = SystemColors.Window;
            this.errorProvider.SetIconAlignment(this.RuleNameTextBox, ErrorIconAlignment.MiddleLeft);
            this.RuleNameTextBox.Location = new Point(150, 48);
            this.RuleNameTextBox.Name = "RuleNameTextBox";
            this.RuleNameTextBox.Size = new Size(264, 22);
            this.RuleNameTextBox.TabIndex = 3;
            this.RuleNameTextBox.Validating += new CancelEventHandler(this.RuleNameTextBox_Validating);
            // 
            // TitleLabel
            // 
            this.TitleLabel.Location = new Point(13, 80);
            this.TitleLabel.Name = "DescriptionLabel";
            this.TitleLabel.Size = new Size(120, 21);
            this.TitleLabel.TabIndex = 5;
            this.TitleLabel.Text = "&Title:";
            this.TitleLabel.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // TitleTextBox
            // 
            this.TitleTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.TitleTextBox.TextBox.Multiline = false;
            this.TitleTextBox.BackColor = SystemColors.Window;
            this.errorProvider.SetIconAlignment(this.TitleTextBox, ErrorIconAlignment.TopLeft);
            this.TitleTextBox.Location = new Point(150, 80);
            this.TitleTextBox.Name = "DescriptionTextBox";
            this.TitleTextBox.Size = new Size(264, 22);
            this.TitleTextBox.TabIndex = 6;
            this.TitleTextBox.Validating += new CancelEventHandler(this.TitleTextBox_Validating);
            // 
            // CategoryLabel
            // 
            this.CategoryLabel.Location = new Point(13, 112);
            this.CategoryLabel.Name = "CategoryLabel";
            this.CategoryLabel.Size = new Size(120, 21);
            this.CategoryLabel.TabIndex = 7;
            this.CategoryLabel.Text = "Cate&gory:";
            this.CategoryLabel.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // CategoryComboBox
            // 
            this.CategoryComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.CategoryComboBox.DropDownStyle = ComboBoxStyle.DropDown;
            this.errorProvider.SetIconAlignment(this.CategoryComboBox, ErrorIconAlignment.MiddleLeft);
            this.CategoryComboBox.Location = new Point(150, 112);
            this.CategoryComboBox.Name = "CategoryComboBox";
            this.CategoryComboBox.Size = new Size(264, 21);
            this.CategoryComboBox.TabIndex = 8;
            this.CategoryComboBox.Validating += new CancelEventHandler(this.CategoryComboBox_Validating);
            // 
            // SeverityLabel
            // 
            this.SeverityLabel.Location = new Point(13, 145);
            this.SeverityLabel.Name = "SeverityLabel";
            this.SeverityLabel.Size = new Size(120, 21);
            this.SeverityLabel.TabIndex = 9;
            this.SeverityLabel.Text = "&Severity:";
            this.SeverityLabel.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // SeverityComboBox
            // 
            this.SeverityComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.SeverityComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.errorProvider.SetIconAlignment(this.SeverityComboBox, ErrorIconAlignment.MiddleLeft);
            this.SeverityComboBox.Location = new Point(150, 145);
            this.SeverityComboBox.Name = "SeverityComboBox";
            this.SeverityComboBox.Size = new Size(264, 21);
            this.SeverityComboBox.TabIndex = 10;
            this.SeverityComboBox.Validating += new CancelEventHandler(this.SeverityComboBox_Validating);
            // 
            // AuthorLabel
            // 
            this.AuthorLabel.Location = new Point(13, 178);
            this.AuthorLabel.Name = "AuthorLabel";
            this.AuthorLabel.Size = new Size(120, 21);
            this.AuthorLabel.TabIndex = 11;
            this.AuthorLabel.Text = "&Author:";
            this.AuthorLabel.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // AuthorTextBox
            // 
            this.AuthorTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.AuthorTextBox.Location = new Point(150, 178);
            this.AuthorTextBox.Name = "AuthorTextBox";
            this.AuthorTextBox.Size = new Size(266, 22);
            this.AuthorTextBox.TabIndex = 12;
            // 
            // EmailLabel
            // 
            this.EmailLabel.Location = new Point(13, 210);
            this.EmailLabel.Name = "EmailLabel";
            this.EmailLabel.Size = new Size(120, 21);
            this.EmailLabel.TabIndex = 13;
            this.EmailLabel.Text = "&Email:";
            this.EmailLabel.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // EmailTextBox
            // 
            this.EmailTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.EmailTextBox.BackColor = SystemColors.Window;
            this.EmailTextBox.Location = new Point(150, 210);
            this.EmailTextBox.Name = "EmailTextBox";
            this.EmailTextBox.Size = new Size(266, 22);
            this.EmailTextBox.TabIndex = 14;
            // 
            // UrlLabel
            // 
            this.UrlLabel.Location = new Point(13, 242);
            this.UrlLabel.Name = "UrlLabel";
            this.UrlLabel.Size = new Size(120, 21);
            this.UrlLabel.TabIndex = 15;
            this.UrlLabel.Text = "Description &Url:";
            this.UrlLabel.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // UrlTextBox
            // 
            this.UrlTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.UrlTextBox.BackColor = SystemColors.Window;
            this.UrlTextBox.Location = new Point(150, 242);
            this.UrlTextBox.Name = "UrlTextBox";
            this.UrlTextBox.Size = new Size(266, 22);
            this.UrlTextBox.TabIndex = 16;
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            this.errorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            // 
            // RuleNameAsteriskLabel
            // 
            this.RuleNameAsteriskLabel.BackColor = Color.Transparent;
            this.RuleNameAsteriskLabel.ForeColor = Color.Red;
            this.RuleNameAsteriskLabel.Location = new Point(416, 48);
            this.RuleNameAsteriskLabel.Name = "RuleNameAsteriskLabel";
            this.RuleNameAsteriskLabel.Size = new Size(10, 21);
            this.RuleNameAsteriskLabel.TabIndex = 18;
            this.RuleNameAsteriskLabel.Text = "*";
            this.RuleNameAsteriskLabel.TextAlign = ContentAlignment.TopCenter;
            // 
            // TitleAsteriskLabel
            // 
            this.TitleAsteriskLabel.BackColor = Color.Transparent;
            this.TitleAsteriskLabel.ForeColor = Color.Red;
            this.TitleAsteriskLabel.Location = new Point(416, 80);
            this.TitleAsteriskLabel.Name = "DescriptionAsteriskLabel";
            this.TitleAsteriskLabel.Size = new Size(10, 21);
            this.TitleAsteriskLabel.TabIndex = 19;
            this.TitleAsteriskLabel.Text = "*";
            this.TitleAsteriskLabel.TextAlign = ContentAlignment.TopCenter;
            // 
            // CategoryAsteriskLabel
            // 
            this.CategoryAsteriskLabel.BackColor = Color.Transparent;
            this.CategoryAsteriskLabel.ForeColor = Color.Red;
            this.CategoryAsteriskLabel.Location = new Point(416, 112);
            this.CategoryAsteriskLabel.Name = "CategoryAsteriskLabel";
            this.CategoryAsteriskLabel.Size = new Size(10, 72);
            this.CategoryAsteriskLabel.TabIndex = 20;
            this.CategoryAsteriskLabel.Text = "*";
            this.CategoryAsteriskLabel.TextAlign = ContentAlignment.TopCenter;
            // 
            // SeverityAsteriskLabel
            // 
            this.SeverityAsteriskLabel.BackColor = Color.Transparent;
            this.SeverityAsteriskLabel.ForeColor = Color.Red;
            this.SeverityAsteriskLabel.Location = new Point(416, 145);
            this.SeverityAsteriskLabel.Name = "SeverityAsteriskLabel";
            this.SeverityAsteriskLabel.Size = new Size(10, 21);
            this.SeverityAsteriskLabel.TabIndex = 21;
            this.SeverityAsteriskLabel.Text = "*";
            this.SeverityAsteriskLabel.TextAlign = ContentAlignment.TopCenter;
            // 
            // CenterPanel
            // 
            this.CenterPanel.Controls.Add(this.SeverityAsteriskLabel);
            this.CenterPanel.Controls.Add(this.CategoryAsteriskLabel);
            this.CenterPanel.Controls.Add(this.TitleAsteriskLabel);
            this.CenterPanel.Controls.Add(this.RuleNameAsteriskLabel);
            this.CenterPanel.Controls.Add(this.SeverityLabel);
            this.CenterPanel.Controls.Add(this.SeverityComboBox);
            this.CenterPanel.Controls.Add(this.RuleNameLabel);
            this.CenterPanel.Controls.Add(this.RuleNameTextBox);
            this.CenterPanel.Controls.Add(this.CategoryLabel);
            this.CenterPanel.Controls.Add(this.CategoryComboBox);
            this.CenterPanel.Controls.Add(this.ClassNameLabel);
            this.CenterPanel.Controls.Add(this.ClassNameTextBox);
            this.CenterPanel.Controls.Add(this.TitleLabel);
            this.CenterPanel.Controls.Add(this.TitleTextBox);
            this.CenterPanel.Controls.Add(this.AuthorLabel);
            this.CenterPanel.Controls.Add(this.AuthorTextBox);
            this.CenterPanel.Controls.Add(this.EmailLabel);
            this.CenterPanel.Controls.Add(this.EmailTextBox);
            this.CenterPanel.Controls.Add(this.UrlLabel);
            this.CenterPanel.Controls.Add(this.UrlTextBox);
            this.CenterPanel.Location = new Point(175, 0);
            this.CenterPanel.Name = "CenterPanel";
            this.CenterPanel.Size = new Size(445, 394);
            // 
            // ClassInformationPage
            // 
            this.Name = "ClassInformationPage";
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.CenterPanel.ResumeLayout(false);
        }

		#region Event Handlers

		/// <summary>
		/// Only records or clears the error text; e.Cancel is never set, so focus is still free to
		/// leave the field.
		/// </summary>
		private void RuleNameTextBox_Validating(object sender, CancelEventArgs e)
		{
			// Text made only of whitespace counts as empty.
			if (this.RuleNameTextBox.TextBox.Text.Trim().Length <= 0)
			{
                this.errorProvider.SetError(this.RuleNameTextBox, "Rule Name is required.");
			}
			else
			{
                this.errorProvider.SetError(this.RuleNameTextBox, null);
			}
		}

		private void CategoryComboBox_Validating(object sender, CancelEventArgs e)
		{
			// Items[0] is the placeholder added in PrepareData, so choosing it counts as no
			// category.
			if (this.CategoryComboBox.Text == this.CategoryComboBox.Items[0].ToString() || this.CategoryComboBox.Text == string.Empty)
			{
                this.errorProvider.SetError(this.CategoryComboBox, "Category is required.");
			}
			else
			{
				Regex r = null;

				// A category must follow the same identifier pattern as a name, not the looser
				// title pattern.
				r = new Regex(NameRegexPattern);
				if (!r.IsMatch(this.CategoryComboBox.Text))
				{
                    this.errorProvider.SetError(this.CategoryComboBox, "Category is invalid.");
				}
				else
				{
                    errorProvider.SetError(this.CategoryComboBox, null);
				}
			}
		}

		/// <summary>
		/// Whitespace is checked before the pattern because TitleRegexPattern also accepts an
		/// all-blank title.
		/// </summary>
		private void TitleTextBox_Validating(object sender, CancelEventArgs e)
		{
			// Text made only of whitespace counts as empty; the pattern check applies only after
			// that.
			if (this.TitleTextBox.TextBox.Text.Trim().Length <= 0)
			{
                this.errorProvider.SetError(this.TitleTextBox, "Title is required.");
			}
			else
			{
				Regex r = null;

				r = new Regex(TitleRegexPattern);
				// Whitespace inside the title is allowed, so "Check null args" passes, but "Don't"
				// fails on its apostrophe.
				if (!r.IsMatch(this.TitleTextBox.TextBox.Text))
				{
                    this.errorProvider.SetError(this.TitleTextBox, "Title is invalid.");
				}
				else
				{
                    errorProvider.SetError(this.TitleTextBox, null);
				}
			}
		}

		private void SeverityComboBox_Validating(object sender, CancelEventArgs e)
		{
			// Index 0 is the placeholder and index 1 is the enum's first name, which is the
			// default severity. Both are rejected, matching PrepareData, which shows the default
			// as the placeholder.
			if (this.SeverityComboBox.SelectedIndex < 0 || this.SeverityComboBox.SelectedIndex == 0 || this.SeverityComboBox.SelectedIndex == 1)
			{
                // SelectedIndex is -1 when nothing is selected, which the first test also rejects.
                errorProvider.SetError(this.SeverityComboBox, "Severity is required.");
			}
			else
			{
                errorProvider.SetError(this.SeverityComboBox, null);
			}
		}

		#endregion

        /// <summary>
        /// Fills the fields from the hosting wizard form; when the page is not inside a
        /// NewRuleWizard, the cast yields null and nothing is filled.
        /// </summary>
        public override void PrepareData()
        {
            NewRuleWizard data = FindForm() as NewRuleWizard;

            if (data != null)
            {
                //Class Description
                this.ClassNameTextBox.TextBox.Text = data.RuleName();
                //Rule Description
                this.RuleNameTextBox.TextBox.Text = data.DisplayName();
                string[] rulecategories = RuleCategory.GetCategories(null);
                // One extra slot is reserved so the placeholder sits at index 0, ahead of the
                // copied categories.
                string[] categories = new string[rulecategories.Length + 1];
                categories[0] = "[Select Category]";
                Array.Copy(rulecategories, 0, categories, 1, rulecategories.Length);
                // AddRange appends, so the placeholder lands at index 0 only while the list starts
                // empty.
                this.CategoryComboBox.Items.AddRange(categories);
                // An empty category selects the placeholder. A known category selects its own
                // entry. Any other value is kept as typed text, which DropDown style allows.
                if (data.Category() != null && data.Category().Length == 0)
                {
                    this.CategoryComboBox.SelectedIndex = 0;
                }
                else
                {
                    // Searching from 0 but accepting only indexes above 0 keeps a category named
                    // like the placeholder from selecting it.
                    int selIndex = Array.IndexOf(categories, data.Category(), 0);
                    // Array.IndexOf returns -1 for a category missing from the list, which falls
                    // through to keeping it as typed text.
                    if (selIndex > 0)
                    {
                        this.CategoryComboBox.SelectedIndex = selIndex;
                    }
                    else
                    {
                        this.CategoryComboBox.Text = data.Category();
                    }
                }
                //Title
                this.TitleTextBox.TextBox.Text = data.Description();
                // Uses the same placeholder layout as categories: the names go to index 1 onward
                // in the order Enum.GetNames returns them, which is sorted by underlying value.
                string[] sevelcategories = Enum.GetNames(typeof(SeverityLevel));
                string[] severities = new string[sevelcategories.Length + 1];
                severities[0] = "[Select Severity]";
                Array.Copy(sevelcategories, 0, severities, 1, sevelcategories.Length);
                this.SeverityComboBox.Items.AddRange(severities);
                if (data.Severity() != default(SeverityLevel))
                {
                    // Items hold the placeholder at index 0, so each SeverityLevel name sits one
                    // slot later. For example, a severity whose value is 2 selects index 3. This
                    // assumes the enum's values run from zero in declaration order.
                    this.SeverityComboBox.SelectedIndex = (int)data.Severity() + 1;
                }
                else
                {
                    // The default severity shows the placeholder rather than its own entry at
                    // index 1, which the Validating handler would reject anyway.
                    this.SeverityComboBox.SelectedIndex = 0;
                }
                //Author
                this.AuthorTextBox.TextBox.Text = data.AuthorName();
                //Email
                this.EmailTextBox.TextBox.Text = data.SupportEmail();
                //URL
                this.UrlTextBox.TextBox.Text = data.HelpLink();
            }
        }

		/// <summary>
		/// Copies every field back into the wizard; the read-only class name is written back as
		/// PrepareData loaded it.
		/// </summary>
		public override void SaveData()
		{
			NewRuleWizard data = FindForm() as NewRuleWizard;

			if (data != null)
			{
				data.SetRuleName(this.ClassNameTextBox.TextBox.Text);
				data.SetDisplayName(this.RuleNameTextBox.TextBox.Text);
				// Uses Text rather than SelectedItem, so a typed category that is not in the list
				// is saved as well.
				data.SetCategory(this.CategoryComboBox.Text);
				data.SetDescription(this.TitleTextBox.TextBox.Text);
				// Parses the selected name case-insensitively. This relies on ValidateData having
				// rejected both placeholder entries first.
				data.SetSeverity((SeverityLevel)Enum.Parse(typeof(SeverityLevel), this.SeverityComboBox.SelectedItem.ToString(), true));
				data.SetAuthorName(this.AuthorTextBox.TextBox.Text);
				data.SetSupportEmail(this.EmailTextBox.TextBox.Text);
				data.SetHelpLink(this.UrlTextBox.TextBox.Text);
			}
		}

        public override bool ValidateData()
		{
			#region Rule Name

			// Focusing each field and then calling Validate makes that field's Validating handler
			// run, which refreshes its error mark. Fields are checked in the order rule name,
			// title, category, severity. The first one with an error stops the check and keeps the
			// focus.
			bool r1 = this.RuleNameTextBox.Focus();
			bool v1 = this.Validate();
			string errMsg1 = errorProvider.GetError(this.RuleNameTextBox);
			// GetError returns an empty string when no error is set, so an error exists only when
			// the text is neither null nor empty.
			if (errMsg1 != null)
			{
				if (errMsg1.Length > 0)
				{
					return false;
				}
			}

            #endregion

            #region Title

			bool r2 = this.TitleTextBox.Focus();
			bool v2 = this.Validate();
			// Reached only when the rule name passed; a title error returns here and leaves focus
			// on the title box.
			string errMsg2 = errorProvider.GetError(this.TitleTextBox);
			if (errMsg2 != null)
			{
				if (errMsg2.Length > 0)
				{
					return false;
				}
			}

            #endregion

            #region Category

			bool r3 = this.CategoryComboBox.Focus();
			bool v3 = this.Validate();
			// A category typed with a space or a leading digit is rejected here by
			// NameRegexPattern.
			string errMsg3 = errorProvider.GetError(CategoryComboBox);
			if (errMsg3 != null)
			{
				if (errMsg3.Length > 0)
				{
					return false;
				}
			}

            #endregion

            #region Severity

			bool r4 = this.SeverityComboBox.Focus();
			bool v4 = this.Validate();
			// A severity still on either the placeholder or the default entry stops the page here.
			string errMsg4 = errorProvider.GetError(SeverityComboBox);
			if (errMsg4 != null)
			{
				if (errMsg4.Length > 0)
				{
					return false;
				}
			}

            #endregion

            // Reached only when none of the four fields holds an error text; Author, Email and Url
            // are never checked.
            return true;
		}
	}
}
