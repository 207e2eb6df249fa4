/*
 * Collects a shared folder path in a fixed dialog, typed into the box or picked with a folder
 * browser, and exposes it trimmed through SharedFolder. The "never check for updates" box writes
 * its state to the property service on each toggle, apart from how the dialog closes.
 */
#region Using Directives

using System;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.WinForms;
using Support;

#endregion

namespace TalreLio.CodeItRight.Gui
{

	/// <summary>
	/// OK and Cancel close the dialog through their DialogResult; Enter and Escape map to them.
	/// </summary>
	public sealed class SharedFolderScheduledTaskForm : Form
	{
		#region Private Members

		/// <summary>
		/// Container for designer components; InitializeComponent never assigns it, so it may stay
		/// null, which is why Dispose checks before disposing.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private Label InfoLabel;
		private FlatTextBox SharedFolderTextBox;
		private UltraButton BrowseButton;
		private Label ExampleLabel;
		private UltraButton OKButton;
		private UltraButton CancelButtn;
		private CheckBox NeverCheckForUpdatesCheckBox;
		private Label NeverCheckForUpdatesLabel;

		#endregion

		#region Construction

		public SharedFolderScheduledTaskForm()
		{
			InitializeComponent();
			
			// Runs after InitializeComponent so the resource text from the designer is loaded;
			// that text is a format string whose {0} takes the application short name.
			this.InfoLabel.Text = String.Format(this.InfoLabel.Text, TalreLio.Core.Constants.ApplicationShortName);
			this.Icon = ImageResources.App;
		}

		#endregion

		#region Properties

		public string SharedFolder
		{
			get
			{
				// Trimmed on every read; an empty or blank box gives an empty string, never null.
				return SharedFolderTextBox.TextBox.Text.Trim();
			}
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Fires on each toggle in both directions, so the property is written at once; choosing
		/// Cancel afterwards does not undo the saved value.
		/// </summary>
		private void NeverCheckForUpdatesCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			var propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

			if (propertyService != null)
			{
				// Saved as the bool's string form, "True" or "False". Nothing is written when no
				// property service is registered.
				propertyService.SetProperty("NeverCheckForUpdatesSharedFolderScheduledTask", this.NeverCheckForUpdatesCheckBox.Checked.ToString());
			}
		}

		private void BrowseButton_Click(object sender, EventArgs e)
		{
			try
			{
				FolderBrowserDialog browserDialog = new FolderBrowserDialog();

				browserDialog.Description = "Please select a folder.";

				if (browserDialog.ShowDialog() == DialogResult.OK)
				{
					// An empty selection leaves the typed text untouched.
					if (!String.IsNullOrEmpty(browserDialog.SelectedPath))
					{
						// Writes the same inner TextBox that SharedFolder reads, so a browsed path
						// comes back trimmed like typed text.
						SharedFolderTextBox.TextBox.Text = browserDialog.SelectedPath;
					}
				}
			}
			catch (Exception ex)
			{
				// Errors are only logged, so the dialog stays open.
				UnhandledExceptionManager.LogExceptionHandler ("SharedFolderScheduledTaskForm.BrowseButton_Click: ", ex);
			}
		}

		#endregion

		#region Methods

		protected override void Dispose( bool disposing )
		{
			// On finalizer-driven calls (disposing false) only the base cleanup runs.
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Designer Code

		/// <summary>
		/// Checked is never set here, so the box starts unchecked and CheckedChanged does not fire
		/// during construction; no property is written until the user toggles it.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SharedFolderScheduledTaskForm));
			this.InfoLabel = new System.Windows.Forms.Label();
			this.SharedFolderTextBox = new FlatTextBox();
			this.BrowseButton = new Infragistics.Win.Misc.UltraButton();
			this.ExampleLabel = new System.Windows.Forms.Label();
			this.OKButton = new Infragistics.Win.Misc.UltraButton();
			this.CancelButtn = new Infragistics.Win.Misc.UltraButton();
			this.NeverCheckForUpdatesCheckBox = new System.Windows.Forms.CheckBox();
			this.NeverCheckForUpdatesLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// InfoLabel
			// 
			this.InfoLabel.Location = new System.Drawing.Point(12, 9);
			this.InfoLabel.Name = "InfoLabel";
			this.InfoLabel.Size = new System.Drawing.Size(449, 105);
			this.InfoLabel.TabIndex = 0;
			this.InfoLabel.Text = resources.GetString("InfoLabel.Text");
			// 
			// SharedFolderTextBox
			// 
			this.SharedFolderTextBox.Location = new System.Drawing.Point(13, 110);
			this.SharedFolderTextBox.Font = System.Drawing.SystemFonts.DefaultFont;
			this.SharedFolderTextBox.Name = "SharedFolderTextBox";
			this.SharedFolderTextBox.Size = new System.Drawing.Size(362, 20);
			this.SharedFolderTextBox.TabIndex = 1;
			// 
			// BrowseButton
			// 
			this.BrowseButton.Location = new System.Drawing.Point(381, 107);
			this.BrowseButton.Name = "BrowseButton";
			this.BrowseButton.Size = new System.Drawing.Size(74, 25);
			this.BrowseButton.TabIndex = 2;
			this.BrowseButton.Text = "&Browse...";
			this.BrowseButton.Click += new System.EventHandler(this.BrowseButton_Click);
			// 
			// ExampleLabel
			// 
			this.ExampleLabel.AutoSize = true;
			this.ExampleLabel.Location = new System.Drawing.Point(11, 133);
			this.ExampleLabel.Name = "ExampleLabel";
			this.ExampleLabel.Size = new System.Drawing.Size(123, 13);
			this.ExampleLabel.TabIndex = 3;
			this.ExampleLabel.Text = "Example: \\\\server\\share";
			// 
			// OKButton
			// 
			this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OKButton.Location = new System.Drawing.Point(301, 155);
			this.OKButton.Name = "OKButton";
			this.OKButton.Size = new System.Drawing.Size(74, 25);
			this.OKButton.TabIndex = 4;
			this.OKButton.Text = "OK";
			// 
			// CancelButtn
			// 
			this.CancelButtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelButtn.Location = new System.Drawing.Point(381, 155);
			this.CancelButtn.Name = "CancelButtn";
			this.CancelButtn.Size = new System.Drawing.Size(74, 25);
			this.CancelButtn.TabIndex = 5;
			this.CancelButtn.Text = "Cancel";
			// 
			// NeverCheckForUpdatesCheckBox
			// 
			this.NeverCheckForUpdatesCheckBox.Location = new System.Drawing.Point(13, 155);
			this.NeverCheckForUpdatesCheckBox.Name = "NeverCheckForUpdatesCheckBox";
			this.NeverCheckForUpdatesCheckBox.Size = new System.Drawing.Size(300, 25);
			this.NeverCheckForUpdatesCheckBox.TabIndex = 6;
			this.NeverCheckForUpdatesCheckBox.Text = "Never check for updates";
			this.NeverCheckForUpdatesCheckBox.CheckedChanged += new System.EventHandler(this.NeverCheckForUpdatesCheckBox_CheckedChanged);
			// 
			// NeverCheckForUpdatesLabel
			// 
			this.NeverCheckForUpdatesLabel.Location = new System.Drawing.Point(13, 180);
			this.NeverCheckForUpdatesLabel.Name = "NeverCheckForUpdatesLabel";
			this.NeverCheckForUpdatesLabel.Size = new System.Drawing.Size(300, 25);
			this.NeverCheckForUpdatesLabel.TabIndex = 7;
			this.NeverCheckForUpdatesLabel.Text = "(you can change this back in CodeIt.Right Options)";
			// 
			// SharedFolderScheduledTaskForm
			// 
			this.AcceptButton = this.OKButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.CancelButtn;
			this.ClientSize = new System.Drawing.Size(465, 200);
			this.Controls.Add(this.CancelButtn);
			this.Controls.Add(this.OKButton);
			this.Controls.Add(this.ExampleLabel);
			this.Controls.Add(this.BrowseButton);
			this.Controls.Add(this.SharedFolderTextBox);
			this.Controls.Add(this.InfoLabel);
			this.Controls.Add(this.NeverCheckForUpdatesCheckBox);
			this.Controls.Add(this.NeverCheckForUpdatesLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SharedFolderScheduledTaskForm";
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "CodeIt.Right Enterprise Edition Shared Folder";
			this.TopMost = false;
			this.ResumeLayout();

		}

		#endregion

		#endregion
	}
}
