/*
 * Wizard page that shows the update wizard's profile updates in a grid and preselects the first
 * row. The constructor builds a label and the grid inside the inherited CenterPanel and sets the
 * caption. When the page's Window is an UpdateWizardWindow, PrepareData logs the number of
 * updates, binds the grid to GetProfileUpdates() and then calls DefaultRowSelection. ValidateData
 * accepts any selection.
 */
namespace RuleUpdates
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using Infragistics.Win.UltraWinGrid;

    using TalreLio.CodeItRight.Gui.Wizards;

    /// <summary>
    /// Wizard page on which the user selects the profiles to be updated.
    /// </summary>
    internal sealed class ProfileUpdatePage : CommonPage
    {
        private Label ProfileUpdateLabel;

        private RuleGrid ProfilesUltraGrid;

        /// <summary>
        /// Initializes a new instance of the ProfileUpdatePage class.
        /// </summary>
        public ProfileUpdatePage()
        {
            InitializeComponent();
            this.PageCaption = "Select Profiles";
        }

        /// <summary>
        /// Initializes the GUI components on the wizard page.
        /// </summary>
        private void InitializeComponent()
        {
            this.ProfileUpdateLabel = new Label();
            this.ProfilesUltraGrid = new RuleGrid();

            ((ISupportInitialize)(this.ProfilesUltraGrid)).BeginInit();

            this.CenterPanel.SuspendLayout();

            #region ProfilesUltraGrig

            this.ProfilesUltraGrid.Font = new Font("Tahoma", 8.25F);
            this.ProfilesUltraGrid.Location = new Point(13, 38);
            this.ProfilesUltraGrid.Name = "parametersUltraGrid";
            this.ProfilesUltraGrid.Size = new Size(410, 310);
            this.ProfilesUltraGrid.TabIndex = 2;

            #endregion

            #region ProfileUpdateLabel

            this.ProfileUpdateLabel.AutoSize = true;
            this.ProfileUpdateLabel.Font = new Font("Tahoma", 8.25F);
            this.ProfileUpdateLabel.Location = new Point(13, 12);
            this.ProfileUpdateLabel.Name = "ProfileUpdateLabel";
            this.ProfileUpdateLabel.Size = new Size(225, 17);
            this.ProfileUpdateLabel.TabIndex = 1;
            this.ProfileUpdateLabel.Text = "Select profiles to be updated:";

            #endregion

            this.CenterPanel.Controls.Add(this.ProfilesUltraGrid);
            this.CenterPanel.Controls.Add(this.ProfileUpdateLabel);
            this.CenterPanel.Location = new Point(175, 0);
            this.CenterPanel.Name = "CenterPanel";
            this.CenterPanel.Size = new Size(445, 394);
            
            this.Name = "ProfileUpdatePage";
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoScaleDimensions = new SizeF(6F, 13F);

            ((ISupportInitialize)(this.ProfilesUltraGrid)).EndInit();

            this.CenterPanel.ResumeLayout(false);
        }

        /// <summary>
        /// Prepares the data downloaded from the update server to be 
        /// presented on the page.
        /// </summary>
        public override void PrepareData()
        {
            UpdateCheckProgram.LogMessage("ProfileUpdatePage -> PrepareData");

            // With any other window type, the grid is left unbound and nothing is selected.
            if (this.Window is UpdateWizardWindow)
            {
                var wizard = (this.Window as UpdateWizardWindow);

                // Init data
                if (wizard.GetProfileUpdates() == null)
                {
                    UpdateCheckProgram.LogMessage("ProfileUpdatePage -> wizard.ProfileUpdates == null");
                }
                else
                {
                    UpdateCheckProgram.LogMessage("ProfileUpdatePage -> wizard.ProfileUpdates == " + wizard.GetProfileUpdates().Count.ToString());
                }

                // The list is bound even when it is null; the null case is only logged above.
                this.ProfilesUltraGrid.DataSource = wizard.GetProfileUpdates();
                
                UpdateCheckProgram.LogMessage("ProfileUpdatePage -> Set ProfilesUltraGrid.DataSource");

                // Selection behavior
                this.DefaultRowSelection();
            }
        }

        /// <summary>
        /// Validates the slected data.
        /// </summary>
        /// <returns>Always true.</returns>
        public override bool ValidateData()
        {
            var wizard = (this.Window as UpdateWizardWindow);

            return true;
        }

        /// <summary>
        /// Makes the first row active and selected after binding; an empty or null row collection
        /// leaves no active row.
        /// </summary>
        private void DefaultRowSelection()
        {
            // Clearing the active row first means assigning the first row later counts as an
            // activation change.
            this.ProfilesUltraGrid.ActiveRow = null;

            //	Select first row
            if (this.ProfilesUltraGrid.Rows != null && this.ProfilesUltraGrid.Rows.Count > 0)
            {
                UltraGridRow row_first = this.ProfilesUltraGrid.Rows[0];

                // Clears any earlier row, column or cell selection so only the first row ends up
                // selected.
                this.ProfilesUltraGrid.Selected.Rows.Clear();
                this.ProfilesUltraGrid.Selected.Columns.Clear();
                this.ProfilesUltraGrid.Selected.Cells.Clear();

                row_first.Selected = false;

                UltraGridRow row_selected = row_first;

                if (row_selected != null)
                {
                    // To have "OnActiveRowChanged" event as first event
                    if (this.ProfilesUltraGrid.ActiveRow != row_selected)
                    {
                        // Activation is set before selection so the active-row change fires ahead
                        // of the selection change.
                        this.ProfilesUltraGrid.ActiveRow = row_selected;
                        this.ProfilesUltraGrid.ActiveRow.Selected = true;
                    }
                    else
                    {
                        row_selected.Selected = true;
                    }
                }
            }
        }
    }
}
