/*
 * Two wizard pages built on CommonPage, each laid out by InitializeComponent inside CenterPanel
 * and given a caption. The wizard calls PrepareData, ValidateData and SaveData on each page. The
 * correction options page loads the hosting NewRuleWizard's pattern strings into a list box, lets
 * the user add, delete and reorder them, and then replaces the wizard's patterns with the list
 * contents. The additional information page has no controls of its own, and its data methods
 * change nothing.
 */
namespace Analysis
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

    using TalreLio.CodeItRight.Gui;
    using TalreLio.CodeItRight.Gui.Wizards;

    #region CorrectionOptionsPage

    /// <summary>
    /// The list box is the page's only working copy of the patterns, so edits reach the wizard only
    /// when SaveData runs.
    /// </summary>
    internal sealed class CorrectionOptionsPage : CommonPage
    {
        private FlatListBox listboxCorrectionOptions;
        private FlatTextBox textNewAutoCorrectionOption;
        private Button UpButton;
        private Button DownButton;
        private Button AddButton;
        private Button EditButton;
        private Button DeleteButton;

        public CorrectionOptionsPage()
        {
            InitializeComponent();

            // Edit stays disabled because its click handler does nothing.
            EditButton.Enabled = false;
            PageCaption = "Correction Options";
        }

        private void InitializeComponent()
        {
            this.listboxCorrectionOptions = new FlatListBox();
            this.textNewAutoCorrectionOption = new FlatTextBox();
            this.AddButton = new System.Windows.Forms.Button();
            this.DeleteButton = new System.Windows.Forms.Button();
            this.EditButton = new System.Windows.Forms.Button();
            this.UpButton = new System.Windows.Forms.Button();
            this.DownButton = new System.Windows.Forms.Button();
            this.CenterPanel.SuspendLayout();
            // 
            // listboxCorrectionOptions
            // 
            this.listboxCorrectionOptions.Location = new System.Drawing.Point(8, 8);
            this.listboxCorrectionOptions.Name = "listboxCorrectionOptions";
            this.listboxCorrectionOptions.Size = new System.Drawing.Size(345, 158);
            this.listboxCorrectionOptions.TabIndex = 3;
            this.listboxCorrectionOptions.ListBox.SelectedIndexChanged += new System.EventHandler(this.listboxCorrectionOptions_SelectedIndexChanged);
            // 
            // textNewAutoCorrectionOption
            // 
            this.textNewAutoCorrectionOption.Location = new System.Drawing.Point(8, 174);
            this.textNewAutoCorrectionOption.Name = "textNewAutoCorrectionOption";
            this.textNewAutoCorrectionOption.Size = new System.Drawing.Size(345, 21);
            this.textNewAutoCorrectionOption.BackColor = System.Drawing.SystemColors.Window;
            this.textNewAutoCorrectionOption.TabIndex = 1;
            this.textNewAutoCorrectionOption.TextBox.Text = "";
            // 
            // UpButton
            // 
            this.UpButton.CausesValidation = false;
            this.UpButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.UpButton.Location = new System.Drawing.Point(358, 8);
            this.UpButton.Name = "UpButton";
            this.UpButton.Size = new System.Drawing.Size(75, 24);
            this.UpButton.TabIndex = 3;
            this.UpButton.Text = "&Up";
            this.UpButton.Click += new System.EventHandler(this.UpButton_Click);
            // 
            // DownButton
            // 
            this.DownButton.CausesValidation = false;
            this.DownButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.DownButton.Location = new System.Drawing.Point(358, 36);
            this.DownButton.Name = "DownButton";
            this.DownButton.Size = new System.Drawing.Size(75, 24);
            this.DownButton.TabIndex = 4;
            this.DownButton.Text = "Do&wn";
            this.DownButton.Click += new System.EventHandler(this.DownButton_Click);
            // 
            // AddButton
            // 
            this.AddButton.CausesValidation = false;
            this.AddButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.AddButton.Location = new System.Drawing.Point(358, 171);
            this.AddButton.Name = "AddButton";
            this.AddButton.Size = new System.Drawing.Size(75, 24);
            this.AddButton.TabIndex = 2;
            this.AddButton.Text = "&Add";
            this.AddButton.Click += new System.EventHandler(this.AddButton_Click);
            // 
            // EditButton
            // 
            this.EditButton.CausesValidation = false;
            this.EditButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.EditButton.Location = new System.Drawing.Point(358, 76);
            this.EditButton.Name = "EditButton";
            this.EditButton.Size = new System.Drawing.Size(75, 24);
            this.EditButton.TabIndex = 5;
            this.EditButton.Text = "&Edit";
            this.EditButton.Click += new System.EventHandler(this.EditButton_Click);
            // 
            // DeleteButton
            // 
            this.DeleteButton.CausesValidation = false;
            this.DeleteButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.DeleteButton.Location = new System.Drawing.Point(358, 104);
            this.DeleteButton.Name = "DeleteButton";
            this.DeleteButton.Size = new System.Drawing.Size(75, 24);
            this.DeleteButton.TabIndex = 6;
            this.DeleteButton.Text = "&Delete";
            this.DeleteButton.Click += new System.EventHandler(this.DeleteButton_Click);
            // 
            // CorrectionOptionsPage
            // 
            this.CenterPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.UpButton,
            this.DownButton,
            this.DeleteButton,
            this.EditButton,
            this.AddButton,
            this.textNewAutoCorrectionOption,
            this.listboxCorrectionOptions});
            this.CenterPanel.Location = new System.Drawing.Point(175, 0);
            this.CenterPanel.Name = "CenterPanel";
            this.CenterPanel.Size = new System.Drawing.Size(445, 394);
            this.Name = "CorrectionOptionsPage";
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.CenterPanel.ResumeLayout(false);

        }

        private void listboxCorrectionOptions_SelectedIndexChanged(object sender, System.EventArgs e)
        {
        }

        private void AddButton_Click(object sender, System.EventArgs e)
        {
            // Blank or whitespace-only input is ignored, but accepted text is stored untrimmed,
            // and duplicates are not checked.
            if (textNewAutoCorrectionOption.TextBox.Text.Trim().Length > 0)
            {
                // New entries always go to the end of the list. The text box is cleared only after
                // a successful add, so whitespace that was rejected stays in the box.
                listboxCorrectionOptions.ListBox.Items.Add(textNewAutoCorrectionOption.TextBox.Text);
                textNewAutoCorrectionOption.TextBox.Clear();
            }
        }

        private void DeleteButton_Click(object sender, System.EventArgs e)
        {
            // With no selection, SelectedIndex is -1 and Delete does nothing.
            if (listboxCorrectionOptions.ListBox.SelectedIndex >= 0)
            {
                listboxCorrectionOptions.ListBox.Items.RemoveAt(listboxCorrectionOptions.ListBox.SelectedIndex);
            }
        }

        private void UpButton_Click(object sender, System.EventArgs e)
        {
            // Index 0 is already first and -1 means no selection; neither can move up.
            if (listboxCorrectionOptions.ListBox.SelectedIndex > 0)
            {
                int itemIndex = listboxCorrectionOptions.ListBox.SelectedIndex;
                // The moved item is reinserted as its string form, so the list holds only strings
                // after a move, matching what SaveData writes back.
                object tmp = listboxCorrectionOptions.ListBox.Items[itemIndex].ToString();
                // Removing first shifts later items down by one, so itemIndex - 1 is still the
                // slot just above the item's old position.
                listboxCorrectionOptions.ListBox.Items.RemoveAt(listboxCorrectionOptions.ListBox.SelectedIndex);
                // Example with A, B, C and C selected at index 2: removing gives A, B, and
                // inserting at 1 gives A, C, B with index 1 selected.
                listboxCorrectionOptions.ListBox.Items.Insert(itemIndex - 1, tmp);
                // Reselecting keeps the moved item highlighted, so repeated presses keep moving
                // the same item.
                listboxCorrectionOptions.ListBox.SelectedIndex = itemIndex - 1;
            }
        }

        private void DownButton_Click(object sender, System.EventArgs e)
        {
            // Indices run from -1 (no selection) to Count - 1; the item at Count - 1 is already
            // last and has nowhere to move down.
            if (listboxCorrectionOptions.ListBox.SelectedIndex >= 0)
            {
                if (listboxCorrectionOptions.ListBox.SelectedIndex < listboxCorrectionOptions.ListBox.Items.Count - 1)
                {
                    int itemIndex = listboxCorrectionOptions.ListBox.SelectedIndex;
                    // The item is stored as its string form for the same reason as in Up.
                    object tmp = listboxCorrectionOptions.ListBox.Items[itemIndex].ToString();
                    listboxCorrectionOptions.ListBox.Items.RemoveAt(listboxCorrectionOptions.ListBox.SelectedIndex);
                    // Example with A, B, C and A selected at index 0: removing gives B, C, and
                    // inserting at 1 gives B, A, C. The item moves one slot down because the later
                    // items shifted up when it was removed.
                    listboxCorrectionOptions.ListBox.Items.Insert(itemIndex + 1, tmp);
                    listboxCorrectionOptions.ListBox.SelectedIndex = itemIndex + 1;
                }
            }
        }

        private void EditButton_Click(object sender, System.EventArgs e)
        {
        }

        public override void PrepareData()
        {
            // A page hosted by any other wizard type neither loads nor saves.
            NewRuleWizard wizard = FindForm() as NewRuleWizard;
            if (wizard == null)
            {
                return;
            }

            // Clearing first keeps repeated visits to this page from appending the patterns twice.
            listboxCorrectionOptions.ListBox.Items.Clear();
            // The foreach casts each pattern to string and adds it in the wizard's own order, so
            // that order is what the user first sees.
            foreach (string str in wizard.Patterns())
            {
                listboxCorrectionOptions.ListBox.Items.Add(str);
            }
        }

        public override void SaveData()
        {
            NewRuleWizard wizard = FindForm() as NewRuleWizard;
            if (wizard == null)
            {
                return;
            }

            // The wizard's list is replaced as a whole, so list order becomes pattern order and
            // deletions here carry over.
            wizard.Patterns().Clear();
            for (int i = 0; i < listboxCorrectionOptions.ListBox.Items.Count; i++)
            {
                // ToString is applied to each item, so the wizard receives plain strings whether
                // an item was loaded, added or moved.
                wizard.Patterns().Add(listboxCorrectionOptions.ListBox.Items[i].ToString());
            }
        }

        /// <summary>
        /// The page always reports itself valid, so an empty pattern list is accepted.
        /// </summary>
        public override bool ValidateData()
        {
            return true;
        }
    }

    #endregion

    #region RuleInformationPage

    /// <summary>
    /// The page has only the base layout, with CenterPanel sized to match the correction options
    /// page. Both data methods look up the hosting NewRuleWizard but neither reads nor writes
    /// anything through it.
    /// </summary>
    internal sealed class RuleInformationPage : CommonPage
    {
        public RuleInformationPage()
            : base()
        {
            InitializeComponent();
            PageCaption = "Additional Information";
        }

        private void InitializeComponent()
        {
            this.CenterPanel.SuspendLayout();
            // 
            // RuleInformationPage
            // 
            this.CenterPanel.Location = new System.Drawing.Point(175, 0);
            this.CenterPanel.Name = "CenterPanel";
            this.CenterPanel.Size = new System.Drawing.Size(445, 394);
            this.Name = "RuleInformationPage";
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.CenterPanel.ResumeLayout(false);
        }

        public override void PrepareData()
        {
            NewRuleWizard wizard = FindForm() as NewRuleWizard;
        }

        public override void SaveData()
        {
            NewRuleWizard wizard = FindForm() as NewRuleWizard;
        }

        public override bool ValidateData()
        {
            // The page always reports itself valid, so it never holds the wizard back.
            return true;
        }
    }

    #endregion
}
