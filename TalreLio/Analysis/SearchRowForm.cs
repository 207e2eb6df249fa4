/*
 * Implements a modeless find dialog for a rule grid's violation list. Bind stores the grid and a
 * preselected column, fills the Look In list, makes the dialog owned by an ancestor window and
 * shows it. Load fills the remaining lists from SearchContentEnum and SearchDirectionEnum, using
 * the enum value arrays as data sources so that selected indexes map back to enum values. Find
 * Next copies the chosen settings onto the grid's row layout, records the search text in a short
 * history and asks the grid to find the next violation. Closing only hides the form, so one
 * instance can be rebound and shown again.
 */
namespace Analysis
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Infragistics.Win.Misc;
    using Infragistics.Win.UltraWinGrid;
    using TalreLio.CodeItRight;
    using TalreLio.Core.Utils;

    internal sealed class SearchRowForm : Form
    {
        private CheckBox MatchCaseCheckBox;
        private ComboBox SearchDirectionComboBox;
        private Label SearchDirectionLabel;
        private ComboBox MatchComboBox;
        private Label MatchLabel;
        private ComboBox LookInComboBox;
        private Label LookInLabel;
        private UltraButton CancelBtn;
        private UltraButton FindNextButton;
        private ComboBox FindWhatComboBox;
        private Label FindWhatLabel;
        private System.ComponentModel.Container components;

        /// <summary>
        /// Set only by Bind, and Load and FindNext both dereference these fields, so Bind must run
        /// before the form is first shown.
        /// </summary>
        private RuleGridBase _ownerGrid;
        private UltraGridColumn _column;

        public SearchRowForm()
        {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new
			                                     	ComponentResourceManager(typeof(SearchRowForm));
            this.MatchCaseCheckBox = new CheckBox();
            this.SearchDirectionComboBox = new ComboBox();
            this.SearchDirectionLabel = new Label();
            this.MatchComboBox = new ComboBox();
            this.MatchLabel = new Label();
            this.LookInComboBox = new ComboBox();
            this.LookInLabel = new Label();
            this.CancelBtn = new UltraButton();
            this.FindNextButton = new UltraButton();
            this.FindWhatComboBox = new ComboBox();
            this.FindWhatLabel = new Label();
            base.SuspendLayout();

            //
            //MatchCaseCheckBox
            //
            this.MatchCaseCheckBox.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            this.MatchCaseCheckBox.Location = new Point(273, 99);
            this.MatchCaseCheckBox.Name = "MatchCaseCheckBox";
            this.MatchCaseCheckBox.Size = new Size(96, 24);
            this.MatchCaseCheckBox.TabIndex = 9;
            this.MatchCaseCheckBox.Text = "Match Case";
            this.MatchCaseCheckBox.Visible = false;

            //
            //SearchDirectionComboBox
            //
            this.SearchDirectionComboBox.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            this.SearchDirectionComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.SearchDirectionComboBox.Location = new Point(89, 95);
            this.SearchDirectionComboBox.Name = "SearchDirectionComboBox";
            this.SearchDirectionComboBox.Size = new Size(168, 24);
            this.SearchDirectionComboBox.TabIndex = 8;

            //
            //SearchDirectionLabel
            //
            this.SearchDirectionLabel.AutoSize = true;
            this.SearchDirectionLabel.Location = new Point(8, 101);
            this.SearchDirectionLabel.Name = "SearchDirectionLabel";
            this.SearchDirectionLabel.Size = new Size(68, 17);
            this.SearchDirectionLabel.TabIndex = 7;
            this.SearchDirectionLabel.Text = "&Direction:";

            //
            //MatchComboBox
            //
            this.MatchComboBox.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            this.MatchComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.MatchComboBox.Location = new Point(89, 66);
            this.MatchComboBox.Name = "MatchComboBox";
            this.MatchComboBox.Size = new Size(168, 24);
            this.MatchComboBox.TabIndex = 6;

            //
            //MatchLabel
            //
            this.MatchLabel.AutoSize = true;
            this.MatchLabel.Location = new Point(8, 72);
            this.MatchLabel.Name = "MatchLabel";
            this.MatchLabel.Size = new Size(50, 17);
            this.MatchLabel.TabIndex = 5;
            this.MatchLabel.Text = "&Match:";

            //
            //LookInComboBox
            //
            this.LookInComboBox.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            this.LookInComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.LookInComboBox.Location = new Point(89, 37);
            this.LookInComboBox.Name = "LookInComboBox";
            this.LookInComboBox.Size = new Size(168, 24);
            this.LookInComboBox.TabIndex = 4;

            //
            //LookInLabel
            //
            this.LookInLabel.AutoSize = true;
            this.LookInLabel.Location = new Point(8, 43);
            this.LookInLabel.Name = "LookInLabel";
            this.LookInLabel.Size = new Size(58, 17);
            this.LookInLabel.TabIndex = 3;
            this.LookInLabel.Text = "&Look In:";

            //
            //CancelBtn
            //
            this.CancelBtn.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            this.CancelBtn.DialogResult = DialogResult.Cancel;
            this.CancelBtn.Location = new Point(374, 36);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.Size = new Size(74, 25);
            this.CancelBtn.TabIndex = 14;
            this.CancelBtn.Text = "Cancel";
            this.CancelBtn.Click += new EventHandler(this.CancelButton_OnClick);

            //
            //FindNextButton
            //
            this.FindNextButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            this.FindNextButton.Location = new Point(374, 7);
            this.FindNextButton.Name = "FindNextButton";
            this.FindNextButton.Size = new Size(74, 25);
            this.FindNextButton.TabIndex = 13;
            this.FindNextButton.Text = "&Find Next";
            this.FindNextButton.Click += new EventHandler(this.FindNextButton_OnClick);

            //
            //FindWhatComboBox
            //
            this.FindWhatComboBox.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            this.FindWhatComboBox.Location = new Point(89, 8);
            this.FindWhatComboBox.Name = "FindWhatComboBox";
            this.FindWhatComboBox.Size = new Size(272, 24);
            this.FindWhatComboBox.TabIndex = 2;

            //
            //FindWhatLabel
            //
            this.FindWhatLabel.AutoSize = true;
            this.FindWhatLabel.Location = new Point(8, 14);
            this.FindWhatLabel.Name = "FindWhatLabel";
            this.FindWhatLabel.Size = new Size(76, 17);
            this.FindWhatLabel.TabIndex = 1;
            this.FindWhatLabel.Text = "Fi&nd What:";

            this.AcceptButton = this.FindNextButton;
            this.CancelButton = this.CancelBtn;
            this.ClientSize = new Size(457, 132);
            this.Controls.Add(this.MatchCaseCheckBox);
            this.Controls.Add(this.SearchDirectionComboBox);
            this.Controls.Add(this.SearchDirectionLabel);
            this.Controls.Add(this.MatchLabel);
            this.Controls.Add(this.LookInLabel);
            this.Controls.Add(this.FindWhatLabel);
            this.Controls.Add(this.MatchComboBox);
            this.Controls.Add(this.LookInComboBox);
            this.Controls.Add(this.CancelBtn);
            this.Controls.Add(this.FindNextButton);
            this.Controls.Add(this.FindWhatComboBox);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SearchRowForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Violation Search";
            this.Load += new EventHandler(this.SearchRowForm_Load);
            this.Closing += new CancelEventHandler(this.SearchRowForm_Closing);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void SearchRowForm_Load( object sender, EventArgs e )
        {
            this.PopulateSearchColumnComboBox();
            this.PopulateMatchComboBox();
            this.PopulateSearchDirectionComboBox();
        }

        private void SearchRowForm_Closing( object sender, CancelEventArgs e )
        {
            // Cancelling the close and hiding instead keeps this instance and its search history
            // alive for the next Bind.
            e.Cancel = true;
            this.Visible = false;
        }

        private void FindNextButton_OnClick( object sender, EventArgs e )
        {
            this.FindNext();
        }

        private void CancelButton_OnClick( object sender, EventArgs e )
        {
            this.Hide();
        }

        /// <summary>
        /// Shows search row form for specified grid.
        /// </summary>
        /// <param name="grid">Grid whose violations are searched.</param>
        /// <param name="column">Colummn which should be preselected.</param>
        public void Bind( RuleGridBase grid, UltraGridColumn column )
        {
            this._ownerGrid = grid;
            this._column = column;
            this.TopMost = true;
            // Filled here before Show; on the first Show the Load handler fills it again from the
            // same column, so the result is the same.
            this.PopulateSearchColumnComboBox();

            // Walks exactly four parents up from the grid, and each of them must exist or this
            // throws. Index -8 is the Win32 owner-window slot, so the dialog stays above that
            // window.
            IntPtr ownerHandle = grid.Parent.Parent.Parent.Parent.Handle;
            NativeMethods.SetWindowLong( this.Handle, -8, ownerHandle );

            this.Show();
            this.Focus();
        }

        /// <summary>
        /// Fills LookInComboBox with values.
        /// </summary>
        private void PopulateSearchColumnComboBox()
        {
            this.LookInComboBox.Items.Clear();
            // Index 0 is the bound column's caption and index 1 stands for every column; index 0
            // is preselected.
            String text = this._column.Header.Caption;
            this.LookInComboBox.Items.Add( text );
            this.LookInComboBox.Items.Add( "All columns" );
            this.LookInComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// populates SearchDirectionComboBox
        /// </summary>
        private void PopulateSearchDirectionComboBox()
        {
            this.SearchDirectionComboBox.Items.Clear();
            string[] names = Enum.GetNames( typeof(SearchDirectionEnum) );
            for ( int i = 0 ; i < names.Length ; i++ )
            {
                string name = names[ i ];
                this.SearchDirectionComboBox.Items.Add( name );
            }
            // Binding the value array makes list positions equal enum positions, which FindNext
            // relies on when it indexes back into DataSource.
            Array directions = Enum.GetValues( typeof(SearchDirectionEnum) );
            this.SearchDirectionComboBox.DataSource = directions;
            // Preselects the third enum value, so the enum needs at least three members.
            this.SearchDirectionComboBox.SelectedIndex = 2;
        }

        /// <summary>
        /// Populates MatchComboBox
        /// </summary>
        private void PopulateMatchComboBox()
        {
            this.MatchComboBox.Items.Clear();

            Array searchContentValues = Enum.GetValues( typeof(SearchContentEnum) );
            int count = searchContentValues.Length;
            for ( int i = 0 ; i < count ; i++ )
            {
                this.MatchComboBox.Items.Add( EnumHelper.GetAttributeNameByEnumMemberName( typeof(SearchContentEnum),
				                                                                           searchContentValues
				                                                                           	.GetValue( i ).ToString() ) );
            }

            this.MatchComboBox.DataSource = searchContentValues;
            this.MatchComboBox.SelectedIndex = 0;
        }

        private void FindNext()
        {
            this._ownerGrid.GetRowLayout().FindText = this.FindWhatComboBox.Text;
            // The selected index is looked up in the bound enum array rather than parsed from the
            // displayed text.
            object direction = ( (Array)
			                   this.SearchDirectionComboBox.DataSource ).GetValue( this.SearchDirectionComboBox.SelectedIndex );
            this._ownerGrid.GetRowLayout().SearchDirection = (SearchDirectionEnum)direction;
            var contentValues = (Array)this.MatchComboBox.DataSource;
            this._ownerGrid.GetRowLayout().SearchContent =
		    (SearchContentEnum)contentValues.GetValue( this.MatchComboBox.SelectedIndex );
            this._ownerGrid.GetRowLayout().WrapAround = this.MatchCaseCheckBox.Checked;

            this._ownerGrid.GetRowLayout().ReplaceText = this.LookInComboBox.Text;

            // New search text goes to the top of the history, and text already present is neither
            // duplicated nor moved. With ten entries, a new one makes eleven and the oldest, now
            // at index 10, is dropped, keeping ten.
            if ( !this.FindWhatComboBox.Items.Contains( this.FindWhatComboBox.Text ) )
            {
                this.FindWhatComboBox.Items.Insert( 0, this.FindWhatComboBox.Text );
                if ( this.FindWhatComboBox.Items.Count > 10 )
                {
                    this.FindWhatComboBox.Items.RemoveAt( 10 );
                }
            }

            // Runs only after every layout setting above has been written, so the grid searches
            // with the current dialog values.
            this._ownerGrid.FindViolation();
        }
    }
}
