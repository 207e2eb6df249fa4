/*
 * Hosts a panel for viewing and editing a shared folder path. The constructor builds the controls
 * and then fills the text box from Folder.SharedFolder. The Browse button opens a folder dialog
 * that starts at the typed path when it exists and copies the chosen folder back into the box.
 * Refresh writes the box's text to the registry value "SharedFolder", and each visibility change
 * realigns the button beside the box.
 */
using System.Windows.Forms;
using TalreLio;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;

using TalreLio.Core;
using TalreLio.Core.Services;
using static TalreLio.Core.Constants;
using TalreLio.Core.Utils;

using TalreLio.CodeObjectModel.Reflection;

using TalreLio.CodeItRight.Gui;
using Infragistics.Win.Misc;

namespace Support
{
    /// <summary>
    /// Represents the "Team Features" options panel.
    /// </summary> 
    sealed class SharedFolderPanel : UserControl, ITitled
    {
        #region Constants

        const string OptionPanelTeamFeatures = "Team Features";

        #endregion

        #region Fields
        private FolderBrowserDialog folderBrowserDialog;

        private IPropertyService propertyService =
			(IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

        private GroupBox publishGroupBox;
        private FlatTextBox directoryTextBox;
        private UltraButton browseButton;
        private Container components = null;
        #endregion

        #region Constructors

        public SharedFolderPanel()
		{
			// This must run before LoadSettings, because LoadSettings writes into
			// directoryTextBox, which is created here; in the reverse order that access throws a
			// NullReferenceException.
			this.InitializeComponent();

			this.LoadSettings();
		}

		#endregion

		#region Properties

		public string Title
        {
			get { return OptionPanelTeamFeatures; }
		}

		#endregion

		#region Methods

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			folderBrowserDialog = new FolderBrowserDialog();
			this.publishGroupBox = new GroupBox();
			this.directoryTextBox = new FlatTextBox();
			this.browseButton = new UltraButton();

			this.SuspendLayout();
			// 
			// PublishGroupBox
			// 
			this.publishGroupBox.Location = new System.Drawing.Point(18, 16);
			this.publishGroupBox.Name = "PublishGroupBox";
			this.publishGroupBox.Size = new System.Drawing.Size(360, 55);
			this.publishGroupBox.TabIndex = 5;
			this.publishGroupBox.Text = " &Shared Folder:";

			// 
			// DirectoryTextBox
			// 
			this.directoryTextBox.Enabled = true;
			this.directoryTextBox.Location = new System.Drawing.Point(14, 23);
			this.directoryTextBox.Name = "DirectoryTextBox";
			this.directoryTextBox.Size = new System.Drawing.Size(260, 22);
			this.directoryTextBox.TabIndex = 1;
			this.directoryTextBox.TextBox.Text = "";
			// 
			// BrowseButton
			// 
			this.browseButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsVista;
			this.browseButton.Location = new System.Drawing.Point(18, 22);
			this.browseButton.Name = "BrowseButton";
			this.browseButton.Size = new System.Drawing.Size(74, 23);
			this.browseButton.TabIndex = 2;
			this.browseButton.Text = "&Browse...";
			this.browseButton.Click += new System.EventHandler(this.BrowseButton_Click);
			// 
			// PublishPanel
			// 
			this.Controls.Add(this.publishGroupBox);
			this.publishGroupBox.Controls.Add(this.directoryTextBox);
			this.publishGroupBox.Controls.Add(this.browseButton);
			this.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.Name = "PublishPanel";
			this.Size = new System.Drawing.Size(424, 280);
			this.VisibleChanged += new System.EventHandler(this.PublishPanel_VisibleChanged);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ResumeLayout(false);
		}

        private void PublishPanel_VisibleChanged(object sender, EventArgs e)
        {
            Graphics graphics = CreateGraphics();
            if (graphics != null)
            {
                try
                {
                    // This places the button 5 pixels right of the text box. With the designer
                    // values it is 14 + 260 + 5 = 279, overriding the designer's Left of 18, which
                    // would otherwise overlap the box.
                    browseButton.Left =
                        directoryTextBox.Location.X + directoryTextBox.Size.Width + 5;
                }
                finally
                {
                    graphics.Dispose();
                }
            }
        }

		/// <summary>
		/// Handles the browseButton's Click event.
		/// </summary>
		private void BrowseButton_Click(object sender, System.EventArgs e)
		{
			// An empty box skips the existence check. An empty or missing path falls back to My
			// Documents as the dialog's starting folder.
			if (directoryTextBox.TextBox.Text.Length > 0)
            {
				if (Directory.Exists(directoryTextBox.TextBox.Text))
                {
					this.folderBrowserDialog.SelectedPath = directoryTextBox.TextBox.Text;
				}
				else
                {
					this.folderBrowserDialog.SelectedPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
				}
			}
			else
            {
				this.folderBrowserDialog.SelectedPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
			}

			if (this.folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
				// The dialog's path is copied into the box only if that directory exists when the
				// dialog closes.
				if (Directory.Exists(this.folderBrowserDialog.SelectedPath))
                {
					directoryTextBox.TextBox.Text = this.folderBrowserDialog.SelectedPath;
				}
			}
		}

		#endregion

		/// <summary>
		/// Saves the changes made in the panel.
		/// </summary>
		public new void Refresh()
		{
			// The text is stored as typed, even when empty or nonexistent. Because of `new`,
			// callers holding a Control reference reach the base Refresh and do not save.
			RegistryAccess.SetStringRegistryValue("SharedFolder", directoryTextBox.TextBox.Text);
		}

		/// <summary>
		/// Gets the current shared folder setting and uses
		/// it to set the value of the directory text box.
		/// </summary>
		private void LoadSettings()
		{
			directoryTextBox.TextBox.Text = Folder.SharedFolder;
		}

		#endregion
	}
}
