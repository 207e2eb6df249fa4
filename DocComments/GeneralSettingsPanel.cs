/*
 * Shows a settings panel with one checkbox that limits the search for inherited comments to the
 * current project, plus a hint icon carrying a tooltip. The constructor builds the controls, then
 * loads the checkbox state from the solution property service. On load, the icon is placed beside
 * the checkbox and the tooltip is scaled for DPI. Refresh writes the checkbox state back to the
 * same cached property.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;

namespace DocComments
{
    internal class GeneralSettingsPanel : UserControl, ILabeled
    {
        private const string category = "General";

        private CheckBox searchInheritedCommentsOnlyWithinProjectCheckbox;
        private PictureBox hintPictureBox;

        private DevComponents.DotNetBar.SuperTooltip hintTooltip;
        private DevComponents.DotNetBar.SuperTooltipInfo hintTooltipInfo;

        private Container components;

        #region Construction / Destruction

        public GeneralSettingsPanel()
        {
            InitializeComponent();

            // Must run after InitializeComponent, because it sets properties on the checkbox
            // created there.
            InitializeAccessibility();
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Performance", "CA1822:MarkMembersAsStatic" )]
        public string GetLabel()
        {
            // Returns the same constant label for every instance, which is why instance state is
            // never touched.
            return category;
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if( components != null )
                {
                    components.Dispose();
                }
            }

            base.Dispose( disposing );
        }

        #endregion Construction / Destruction

        private void InitializeComponent()
        {
            this.searchInheritedCommentsOnlyWithinProjectCheckbox = new CheckBox();
            this.hintPictureBox = new PictureBox();

            this.hintTooltip = new DevComponents.DotNetBar.SuperTooltip();

            this.SuspendLayout();

            //
            // searchInheritedCommentsOnlyWithinProjectCheckbox
            //
            this.searchInheritedCommentsOnlyWithinProjectCheckbox.AutoSize = true;
            this.searchInheritedCommentsOnlyWithinProjectCheckbox.Font = new Font( "Tahoma", 8.25F );
            this.searchInheritedCommentsOnlyWithinProjectCheckbox.Location = new Point( 18, 18 );
            this.searchInheritedCommentsOnlyWithinProjectCheckbox.Name = "SearchInheritedCommentsOnlyWithinProjectCheckBox";
            this.searchInheritedCommentsOnlyWithinProjectCheckbox.Size = new System.Drawing.Size( 400, 22 );
            this.searchInheritedCommentsOnlyWithinProjectCheckbox.TabIndex = 1;
            this.searchInheritedCommentsOnlyWithinProjectCheckbox.Text = "Search for inherited comments only within the project";

            //
            // hintPictureBox
            //
            this.hintPictureBox.Location = new Point( 18, 9 );
            this.hintPictureBox.Name = "HintPictureBox";
            this.hintPictureBox.Size = new System.Drawing.Size( 16, 16 );
            this.hintPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            this.hintPictureBox.Image = Resources2.Hint;

            // 
            // hintTooltipInfo
            // 
            this.hintTooltipInfo = new DevComponents.DotNetBar.SuperTooltipInfo();
            this.hintTooltipInfo.FooterVisible = false;
            this.hintTooltipInfo.HeaderText = " ";
            this.hintTooltipInfo.HeaderVisible = true;
            this.hintTooltipInfo.BodyText = "<p>When turned ON, this allows to improve GhostDoc <b>Document This</b> performance executing first time on a large solution (at the expense of potentially missing base members outside of the project). The default behavior for GhostDoc to look for base members within the complete solution.</p>";

            // 
            // hintTooltip
            // 
            this.hintTooltip.SetSuperTooltip( this.hintPictureBox, this.hintTooltipInfo );
            this.hintTooltip.PositionBelowControl = false;
            this.hintTooltip.DefaultFont = new Font( "Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0 );
            this.hintTooltip.LicenseKey = "DOTNETBAR-LICENSE-KEY-PLACEHOLDER";

            //
            // SolutionGeneralPanel
            //
            this.Controls.Add( this.searchInheritedCommentsOnlyWithinProjectCheckbox );
            this.Controls.Add( this.hintPictureBox );

            this.Dock = DockStyle.Fill;

            this.Font = new Font( "Tahoma", 8.25F );
            this.Name = "SolutionGeneralPanel";
            this.Size = new System.Drawing.Size( 424, 280 );
            this.Load += new EventHandler( this.SolutionGeneralPanel_Load );

            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoScaleDimensions = new SizeF( 6F, 13F );

            this.ResumeLayout( false );
        }

        private void SolutionGeneralPanel_Load( object sender, EventArgs e )
        {
            // Runs at load so the checkbox's AutoSize width is already applied. For example, Left
            // 18 and Width 300 put the icon at 320 if DPI(2) yields 2.
            this.hintPictureBox.Left = this.searchInheritedCommentsOnlyWithinProjectCheckbox.Left + this.searchInheritedCommentsOnlyWithinProjectCheckbox.Width + ControlScale.DPI( 2 );
            this.hintPictureBox.Top = this.searchInheritedCommentsOnlyWithinProjectCheckbox.Top;

            this.hintTooltipInfo.FixedTooltipSize = new System.Drawing.Size( ControlScale.DPI( 360 ), ControlScale.DPI( 100 ) );
        }

        public void Refresh()
        {
            var projectOptions = ( SolutionPropertyService )ServiceManager.Services.GetService( typeof( SolutionPropertyService ) );

            // If the service is absent, nothing is saved and no error is raised.
            if( projectOptions != null )
            {
                bool isSearchInheritedCommentsOnlyWithinProject = this.searchInheritedCommentsOnlyWithinProjectCheckbox.Checked;
                // The value is stored as text, "True" or "False", from bool.ToString.
                projectOptions.SetCachedProperty( "SearchInheritedCommentsOnlyWithinProject", isSearchInheritedCommentsOnlyWithinProject.ToString() );
            }
        }

        private void InitializeAccessibility()
        {
            var projectService = ( IProjectService )ServiceManager.Services.GetService( typeof( IProjectService ) );

            // With no open solution, the checkbox is disabled and left unchecked, and no cached
            // value is read.
            if( projectService.CurrentOpenSolution == null )
            {
                this.searchInheritedCommentsOnlyWithinProjectCheckbox.Enabled = false;

                return;
            }

            var projectOptions = ( SolutionPropertyService )ServiceManager.Services.GetService( typeof( SolutionPropertyService ) );

            if( projectOptions != null )
            {
                // False is used as the default when the property has no cached value.
                this.searchInheritedCommentsOnlyWithinProjectCheckbox.Checked = projectOptions.GetCachedProperty( "SearchInheritedCommentsOnlyWithinProject", false );
            }
        }
    }
}
