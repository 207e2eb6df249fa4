/*
 * Runs a modeless find dialog over a template editor. Attach stores the editor and a shared
 * SearchOptions object, fills in the search box and shows the form, while Load builds the
 * direction list. Find Next copies the text, direction, whole-word and case choices into that
 * options object, records the text in a short history, then calls the editor's OnLoad. Cancel,
 * Escape and the close box all pass through Closing, which hides the form instead of destroying
 * it.
 */
namespace DocumentationMaintenance
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using TalreLio.GhostDoc.T4;
    using TalreLio.CodeItRight;

    /// <summary>
    /// Find dialog reused for the editor's lifetime: closing only hides it, so one instance keeps
    /// its history list and selected options between uses.
    /// </summary>
    class SearchForm : Form
    {
        /// <summary>
        /// Set only by Attach; Find Next calls back into this editor.
        /// </summary>
        private TemplateEditorForm _templateEditorForm;

        /// <summary>
        /// Shared with the caller: Find Next writes the user's choices into this object rather than
        /// returning them.
        /// </summary>
        private SearchOptions _findInfo;

        private CheckBox MatchCaseCheckBox;

        private ComboBox SearchDirectionComboBox;

        private Label SearchDirectionLabel;

        private Infragistics.Win.Misc.UltraButton CancelBtn;

        private Infragistics.Win.Misc.UltraButton FindNextButton;

        private ComboBox FindWhatComboBox;

        private Label FindWhatLabel;

        private CheckBox MatchWholeWorkVheckBox;

        private Container components;

        public SearchForm()
        {
            this.InitializeComponent();
        }

        protected override void Dispose(Boolean disposing)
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

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(SearchForm));

            MatchCaseCheckBox = new CheckBox();
            SearchDirectionComboBox = new ComboBox();
            SearchDirectionLabel = new Label();
            CancelBtn = new Infragistics.Win.Misc.UltraButton();
            FindNextButton = new Infragistics.Win.Misc.UltraButton();
            FindWhatComboBox = new ComboBox();
            FindWhatLabel = new Label();
            MatchWholeWorkVheckBox = new CheckBox();
            SuspendLayout();
            // 
            // MatchCaseCheckBox
            // 
            MatchCaseCheckBox.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
            MatchCaseCheckBox.AutoSize = true;
            MatchCaseCheckBox.Location = new Point(11, 72);
            MatchCaseCheckBox.Name = "MatchCaseCheckBox";
            MatchCaseCheckBox.Size = new Size(83, 17);
            MatchCaseCheckBox.TabIndex = 9;
            MatchCaseCheckBox.Text = "Match &Case";
            // 
            // SearchDirectionComboBox
            // 
            SearchDirectionComboBox.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
            SearchDirectionComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            SearchDirectionComboBox.Location = new Point(89, 37);
            SearchDirectionComboBox.Name = "SearchDirectionComboBox";
            SearchDirectionComboBox.Size = new Size(168, 21);
            SearchDirectionComboBox.TabIndex = 8;
            // 
            // SearchDirectionLabel
            // 
            SearchDirectionLabel.AutoSize = true;
            SearchDirectionLabel.Location = new Point(8, 43);
            SearchDirectionLabel.Name = "SearchDirectionLabel";
            SearchDirectionLabel.Size = new Size(52, 13);
            SearchDirectionLabel.TabIndex = 7;
            SearchDirectionLabel.Text = "&Direction:";
            // 
            // CancelBtn
            // 
            CancelBtn.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
            CancelBtn.DialogResult = DialogResult.Cancel;
            CancelBtn.Location = new Point(374, 36);
            CancelBtn.Name = "CancelBtn";
            CancelBtn.Size = new Size(74, 25);
            CancelBtn.TabIndex = 14;
            CancelBtn.Text = "Cancel";
            CancelBtn.Click += CancelBtn_Click;
            // 
            // FindNextButton
            // 
            FindNextButton.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
            FindNextButton.Location = new Point(374, 7);
            FindNextButton.Name = "FindNextButton";
            FindNextButton.Size = new Size(74, 25);
            FindNextButton.TabIndex = 13;
            FindNextButton.Text = "&Find Next";
            FindNextButton.Click += FindNextButton_Click;
            // 
            // FindWhatComboBox
            // 
            FindWhatComboBox.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
            FindWhatComboBox.Location = new Point(89, 8);
            FindWhatComboBox.Name = "FindWhatComboBox";
            FindWhatComboBox.Size = new Size(272, 21);
            FindWhatComboBox.TabIndex = 2;
            // 
            // FindWhatLabel
            // 
            FindWhatLabel.AutoSize = true;
            FindWhatLabel.Location = new Point(8, 14);
            FindWhatLabel.Name = "FindWhatLabel";
            FindWhatLabel.Size = new Size(59, 13);
            FindWhatLabel.TabIndex = 1;
            FindWhatLabel.Text = "Fi&nd What:";
            // 
            // MatchWholeWorkVheckBox
            // 
            MatchWholeWorkVheckBox.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
            MatchWholeWorkVheckBox.AutoSize = true;
            MatchWholeWorkVheckBox.Location = new Point(124, 72);
            MatchWholeWorkVheckBox.Name = "MatchWholeWorkVheckBox";
            MatchWholeWorkVheckBox.Size = new Size(119, 17);
            MatchWholeWorkVheckBox.TabIndex = 10;
            MatchWholeWorkVheckBox.Text = "Match &Whole Word";
            // 
            // SearchForm
            // 
            AcceptButton = FindNextButton;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = CancelBtn;
            ClientSize = new Size(457, 98);
            Controls.Add(MatchWholeWorkVheckBox);
            Controls.Add(MatchCaseCheckBox);
            Controls.Add(SearchDirectionComboBox);
            Controls.Add(SearchDirectionLabel);
            Controls.Add(FindWhatLabel);
            Controls.Add(CancelBtn);
            Controls.Add(FindNextButton);
            Controls.Add(FindWhatComboBox);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Icon = ((Icon)(resources.GetObject("$this.Icon")));
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SearchForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Search";
            Closing += SearchForm_Closing;
            Load += SearchForm_Load;
            AutoScroll = false;
            ResumeLayout();
        }

        /// <summary>
        /// Load fires only on the first Show, and the form is only ever hidden, so the direction
        /// list is built once per instance rather than on each Attach.
        /// </summary>
        private void SearchForm_Load(Object sender, EventArgs e)
        {
            LoadSearchDirectionState();
        }

        private void SearchForm_Closing(Object sender, CancelEventArgs e)
        {
            // Cancelling the close keeps the form and its handle alive so Attach can show it
            // again; Cancel and Escape end up here too.
            e.Cancel = true;
            Hide();
        }

        /// <summary>
        /// Close goes through SearchForm_Closing, so this button hides the form without disposing
        /// it.
        /// </summary>
        private void CancelBtn_Click(Object sender, EventArgs e)
        {
            Close();
        }

        public void Attach(TemplateEditorForm templateEditorForm, SearchOptions findInfo)
        {
            _templateEditorForm = templateEditorForm;
            _findInfo = findInfo;
            // Keeps the dialog above the editor while searches run.
            TopMost = true;
            // Empty saved text leaves whatever the box already shows.
            if (!String.IsNullOrEmpty(findInfo.GetSearchText()))
            {
                FindWhatComboBox.Text = findInfo.GetSearchText();
            }

            // Reading Handle creates the editor's window handle if needed, so the native call
            // below always gets a real window.
            var ownerHandle = templateEditorForm.Handle;
            // Passes this form's handle and the editor's handle to a native window call before the
            // form is first shown.
            var x = WindowHelper2.SetWindowLongPtr(Handle, -8, ownerHandle);
            Show();
            Focus();
        }

        private void LoadSearchDirectionState()
        {
            // Clearing first stops a repeated call from doubling the list.
            SearchDirectionComboBox.Items.Clear();
            var directions = Enum.GetNames(typeof(SearchDirectionEnum));
            foreach (var direction in directions)
            {
                var index = SearchDirectionComboBox.Items.Add(direction);
            }

            var directionValues = Enum.GetValues(typeof(SearchDirectionEnum));
            // Binding the value array makes the list show the enum members in numeric order, and
            // FindNextButton_Click indexes this same array.
            SearchDirectionComboBox.DataSource = directionValues;
            // Requires at least three enum values; GetValues orders them by numeric value, so this
            // selects the third.
            SearchDirectionComboBox.SelectedIndex = 2;
        }

        private void FindNextButton_Click(Object sender, EventArgs e)
        {
            _findInfo.SetSearchText(FindWhatComboBox.Text);
            // Reads back through the same array bound as DataSource, so index and enum value
            // always line up.
            var xv = (Array)SearchDirectionComboBox.DataSource;
            _findInfo.SetDirection((SearchDirectionEnum)xv.GetValue(SearchDirectionComboBox.SelectedIndex));
            // A checked Match Whole Word box maps to WholeField; an unchecked box maps to
            // AnyPartOfField.
            _findInfo.SetContent(MatchWholeWorkVheckBox.Checked
                                        ? SearchContentEnum.WholeField
                                        : SearchContentEnum.AnyPartOfField);

            _findInfo.SetMatchCase(MatchCaseCheckBox.Checked);
            // Newest first, at most 10 entries: an eleventh insert drops the entry at index 10.
            // Repeats are not moved up, and matching is case-sensitive.
            if (!FindWhatComboBox.Items.Contains(_findInfo.GetSearchText()))
            {
                FindWhatComboBox.Items.Insert(0, _findInfo.GetSearchText());
                if (FindWhatComboBox.Items.Count > 10)
                {
                    FindWhatComboBox.Items.RemoveAt(10);
                }
            }

            // Attach must run before this, or _findInfo is null here.
            _templateEditorForm.OnLoad();
        }
    }
}
