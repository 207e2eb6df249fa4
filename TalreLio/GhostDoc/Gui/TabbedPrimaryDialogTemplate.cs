/*
 * Extends the primary dialog template by filling its workspace with a tab strip docked at the top
 * and a window-colored page area filling the rest. Both are protected, so subclasses add tabs and
 * page content themselves.
 */
using System.Windows.Forms;
using System.Resources;
using System.Drawing;
namespace TalreLio.GhostDoc.Gui
{
	/// <summary>
	/// Description:
	///		A blank application dialog with embedded context-sensitive tab browser.
	/// </summary>
	public class TabbedPrimaryDialogTemplate : EmptyPrimaryDialogTemplate
	{
		// Template Layout
		protected TabStrip TabStrip;
		protected Panel TabPageArea;

		private System.ComponentModel.IContainer components;

		public TabbedPrimaryDialogTemplate()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region - Windows Form Designer Generated Code -

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TabbedPrimaryDialogTemplate));
			this.TabStrip = new TabStrip();
			this.TabPageArea = new Panel();
			this.WorkspacePanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// ButtonPanel
			// 
			this.ButtonPanel.DockPadding.Bottom = 6;
			this.ButtonPanel.DockPadding.Left = 6;
			this.ButtonPanel.DockPadding.Right = 6;
			this.ButtonPanel.DockPadding.Top = 6;
			this.ButtonPanel.Name = "ButtonPanel";
			// 
			// WorkspacePanel
			// 
			this.WorkspacePanel.Controls.Add(this.TabPageArea);
			this.WorkspacePanel.Controls.Add(this.TabStrip);
			this.WorkspacePanel.Name = "WorkspacePanel";
			// 
			// TabStrip
			// 
			this.TabStrip.BackColor = System.Drawing.SystemColors.Control;
			this.TabStrip.Dock = System.Windows.Forms.DockStyle.Top;
			this.TabStrip.DockPadding.Left = 6;
			this.TabStrip.DockPadding.Right = 6;
			this.TabStrip.DockPadding.Top = 8;
			this.TabStrip.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
			this.TabStrip.Location = new System.Drawing.Point(0, 0);
			this.TabStrip.Name = "TabStrip";
			this.TabStrip.Size = new System.Drawing.Size(464, 32);
			this.TabStrip.TabIndex = 0;
			// 
			// TabPageArea
			// 
			this.TabPageArea.BackColor = System.Drawing.SystemColors.Window;
			this.TabPageArea.Dock = System.Windows.Forms.DockStyle.Fill;
			this.TabPageArea.Location = new System.Drawing.Point(0, 32);
			this.TabPageArea.Name = "TabPageArea";
			this.TabPageArea.Size = new System.Drawing.Size(464, 167);
			this.TabPageArea.TabIndex = 1;
			// 
			// TabbedPrimaryDialogTemplate
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(464, 273);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "TabbedPrimaryDialogTemplate";
			this.WorkspacePanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
