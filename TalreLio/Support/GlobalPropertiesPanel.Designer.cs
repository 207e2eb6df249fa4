#region Using directives

using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

#endregion

namespace Support
{
	/// <summary>
	/// GlobalPropertiesPanel class, user control class representing the panel for reading/writing global properties
	/// </summary>
	internal sealed partial class GlobalPropertiesPanel
	{
		#region Fields

		private Infragistics.Win.UltraWinGrid.UltraGrid propertiesGrid;

		/// <summary>
		/// Container for the components used in the panel
		/// </summary>
		private System.ComponentModel.Container components = null;

		#endregion

		#region Construction and Finalization
		
		/// <summary>
		/// Releases the unmanaged resources used by the <see cref="GlobalPropertiesPanel"></see> and optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
                if (this.components != null)
                {
					this.components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.propertiesGrid = new Infragistics.Win.UltraWinGrid.UltraGrid();
            ((System.ComponentModel.ISupportInitialize)(this.propertiesGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // propertiesGrid
            // 
            this.propertiesGrid.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.propertiesGrid.Cursor = System.Windows.Forms.Cursors.Default;
            this.propertiesGrid.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.propertiesGrid.Location = new System.Drawing.Point(18, 0);
            this.propertiesGrid.Name = "PropertyUlrtaGrid";
            this.propertiesGrid.Size = new System.Drawing.Size(402, 295);
            this.propertiesGrid.TabIndex = 1;
            this.propertiesGrid.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.OnPropertiesGridInitializeLayout);
            this.propertiesGrid.KeyUp += new System.Windows.Forms.KeyEventHandler(this.OnPropertyGridKeyUp);
            this.Controls.Add(this.propertiesGrid);
            // 
            // GlobalPropertiesPanel
            // 
            this.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.Name = "GeneralPanel";
            this.Size = new System.Drawing.Size(424, 280);
            this.Resize += new System.EventHandler(this.OnPanelResize);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            ((System.ComponentModel.ISupportInitialize)(this.propertiesGrid)).EndInit();
            this.ResumeLayout(false);

		}
        #endregion
    }
}
