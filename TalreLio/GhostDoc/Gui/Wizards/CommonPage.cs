/*
 * Builds a wizard page with a left image pane holding the step navigation and a fill-docked center
 * panel, exposed through CenterPanel for page content.
 */
namespace TalreLio.GhostDoc.Gui.Wizards
{
	using System.Windows.Forms;
	using System.Drawing;
	using System.ComponentModel;
	using System.Resources;

	public sealed class CommonPage : WizardPage
	{
		private StepNavigationControl StepNavigation;
		private PictureBox picLeftPane;
		private Panel _centerPanel;
		private IContainer components;

		public CommonPage()
		{
			this.InitializeComponent();
		}

		protected internal Panel CenterPanel
		{
			get { return this._centerPanel; }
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

		/// <summary>
		/// The center panel is added before picLeftPane so the left pane docks first and the fill
		/// panel takes the remaining width.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new ResourceManager(typeof(CommonPage));
			this.picLeftPane = new PictureBox();
			this.StepNavigation = new StepNavigationControl();
			this._centerPanel = new Panel();
			this._centerPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// StepNavigation
			// 
			this.StepNavigation.Font = new System.Drawing.Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			this.StepNavigation.Location = new System.Drawing.Point(17, 124);
			this.StepNavigation.Name = "StepNavigation";
			this.StepNavigation.Size = new System.Drawing.Size(150, 240);
			this.StepNavigation.TabStop = false;
			// 
			// picLeftPane
			// 
			this.picLeftPane.Dock = DockStyle.Left;
			this.picLeftPane.BackgroundImage = (Image)resources.GetObject("picLeftPane.BackgroundImage");
			this.picLeftPane.SizeMode = PictureBoxSizeMode.Normal;
			this.picLeftPane.Name = "picLeftPane";
			this.picLeftPane.Size = new System.Drawing.Size(175, 400);
			this.picLeftPane.TabStop = false;
			this.picLeftPane.Controls.AddRange(new Control[] { this.StepNavigation });
			// 
			// _centerPanel
			// 
			this._centerPanel.Dock = DockStyle.Fill;
			this._centerPanel.BackColor = Color.FromArgb(243, 242, 238);
			this._centerPanel.Name = "_centerPanel";
			this._centerPanel.TabStop = false;
			// 
			// CommonPage
			// 
            this.Controls.AddRange(new Control[] { this._centerPanel, this.picLeftPane });
			this.Name = "CommonPage";
			this.Size = new System.Drawing.Size(620, 394);
			this._centerPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
