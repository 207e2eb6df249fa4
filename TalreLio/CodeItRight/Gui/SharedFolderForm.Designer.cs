using System;
using System.Windows.Forms;

namespace TalreLio.CodeItRight.Gui
{
	public sealed class SharedFolderForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		
		private System.Windows.Forms.Label InfoLabel;
		private FlatTextBox SharedFolderTextBox;
		private Infragistics.Win.Misc.UltraButton BrowseButton;
		private System.Windows.Forms.Label ExampleLabel;
		private Infragistics.Win.Misc.UltraButton OKButton;
		private Infragistics.Win.Misc.UltraButton CancelButtn;
		
		#region Windows Form Designer generated code
		
		/// <summary>
		/// Constructs the form.
		/// </summary>
		public SharedFolderForm()
		{
			InitializeComponent();
			
			InfoLabel.Text = string.Format(InfoLabel.Text, TalreLio.Core.Constants.ApplicationShortName);
			this.Icon = Support.ImageResources.App;
		}
		
		/// <summary>
		/// Gets the shared folder.
		/// </summary>
		public string SharedFolder {
			get {
				return SharedFolderTextBox.TextBox.Text.Trim();
			}
		}
		
		/// <summary>
		/// Handles clicks on the browse button.
		/// </summary>
		void BrowseButtonClick(object sender, EventArgs e)
		{
			FolderBrowserDialog fbd = new FolderBrowserDialog();
			fbd.Description = "Please select a folder.";
			if (fbd.ShowDialog() == DialogResult.OK) {
				if (FileUtility.IsValidUNCPath(fbd.SelectedPath)) {
					SharedFolderTextBox.TextBox.Text = fbd.SelectedPath;
				}
			}
		}
		
		/// <summary>
		/// Disposes resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Initializes the form.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SharedFolderForm));
			this.InfoLabel = new System.Windows.Forms.Label();
			this.SharedFolderTextBox = new FlatTextBox();
			this.BrowseButton = new Infragistics.Win.Misc.UltraButton();
			this.ExampleLabel = new System.Windows.Forms.Label();
			this.OKButton = new Infragistics.Win.Misc.UltraButton();
			this.CancelButtn = new Infragistics.Win.Misc.UltraButton();
			this.SuspendLayout();
			// 
			// InfoLabel
			// 
			this.InfoLabel.Location = new System.Drawing.Point(12, 9);
			this.InfoLabel.Name = "InfoLabel";
			this.InfoLabel.Size = new System.Drawing.Size(449, 63);
			this.InfoLabel.TabIndex = 0;
			this.InfoLabel.Text = resources.GetString("InfoLabel.Text");
			// 
			// SharedFolderTextBox
			// 
			this.SharedFolderTextBox.ContextMenu = new System.Windows.Forms.ContextMenu();
			this.SharedFolderTextBox.Location = new System.Drawing.Point(13, 70);
			this.SharedFolderTextBox.Name = "SharedFolderTextBox";
			this.SharedFolderTextBox.Size = new System.Drawing.Size(362, 20);
			this.SharedFolderTextBox.TabIndex = 1;
			// 
			// BrowseButton
			// 
			this.BrowseButton.Location = new System.Drawing.Point(381, 67);
			this.BrowseButton.Name = "BrowseButton";
			this.BrowseButton.Size = new System.Drawing.Size(74, 25);
			this.BrowseButton.TabIndex = 2;
			this.BrowseButton.Text = "&Browse...";
			this.BrowseButton.Click += new System.EventHandler(this.BrowseButtonClick);
			// 
			// ExampleLabel
			// 
			this.ExampleLabel.AutoSize = true;
			this.ExampleLabel.Location = new System.Drawing.Point(11, 93);
			this.ExampleLabel.Name = "ExampleLabel";
			this.ExampleLabel.Size = new System.Drawing.Size(123, 13);
			this.ExampleLabel.TabIndex = 3;
			this.ExampleLabel.Text = "Example: \\\\server\\share";
			// 
			// OKButton
			// 
			this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OKButton.Location = new System.Drawing.Point(301, 115);
			this.OKButton.Name = "OKButton";
			this.OKButton.Size = new System.Drawing.Size(74, 25);
			this.OKButton.TabIndex = 4;
			this.OKButton.Text = "OK";
			// 
			// CancelButtn
			// 
			this.CancelButtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelButtn.Location = new System.Drawing.Point(381, 115);
			this.CancelButtn.Name = "CancelButtn";
			this.CancelButtn.Size = new System.Drawing.Size(74, 25);
			this.CancelButtn.TabIndex = 5;
			this.CancelButtn.Text = "Cancel";
			// 
			// SharedFolderForm
			// 
			this.AcceptButton = this.OKButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.CancelButtn;
			this.ClientSize = new System.Drawing.Size(465, 149);
			this.Controls.Add(this.CancelButtn);
			this.Controls.Add(this.OKButton);
			this.Controls.Add(this.ExampleLabel);
			this.Controls.Add(this.BrowseButton);
			this.Controls.Add(this.SharedFolderTextBox);
			this.Controls.Add(this.InfoLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SharedFolderForm";
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "CodeIt.Right Enterprise Edition Shared Folder";
			this.TopMost = false;
			this.ResumeLayout();
		}
		#endregion
	}
}
