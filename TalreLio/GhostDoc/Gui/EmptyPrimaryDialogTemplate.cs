/*
 * A fixed-size dialog base form with a gradient header, a white workspace panel for subclasses and
 * a bottom button panel, with optional help from a CHM file. The constructor takes the Help button
 * and its divider out of the button panel, and OnLoad puts them back only if ConnectToHelp has
 * already set the help provider's namespace. ConnectToHelp must therefore run before the form
 * loads. In persistent mode, both the Help button and F1 launch hh.exe with a "file::topic"
 * argument. Otherwise both go through the HelpProvider and the standard help viewer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using TalreLio.GhostDoc.Platform;
namespace TalreLio.GhostDoc.Gui
{
	/// <summary>
	/// Description:
	///		A blank keywords-based application dialog with embedded context-sensitive help.  Typically used as a
	///		template for creating several parallel dialogs that are essentially blank.
	/// </summary>

	public class EmptyPrimaryDialogTemplate : Form
	{
		// Template Elements
		private GradientLabel        c_lblHeader;

		// Template Layout
		protected Panel              WorkspacePanel,
									 ButtonPanel;
		private Label                c_lblDivider;
		private HelpProvider         c_helpProvider;
		private Button               c_btnHelp;

		private Label                c_lblHelpDivider,
									 c_lblButtonPanelDivider;

		// Embedded Help
		private bool                 m_blnHelpPersistent;		// Persistent or secondary help window?
		/// <summary>
		/// Absolute CHM path resolved by ConnectToHelp, and null until it runs; ShowSecondaryHelp
		/// also uses it as its hh.exe prefix.
		/// </summary>
		private string               m_strHelpFile;				// Full path to CHM file
		/// <summary>
		/// hh.exe argument such as "C:\App\Help.chm::Color Keyword System/Abstract.html", with
		/// backslashes in the topic turned into slashes.
		/// </summary>
		private string               m_strPersistentTopic;		// Persistent topic

		private System.ComponentModel.Container components = null;

		public EmptyPrimaryDialogTemplate()
		{
			InitializeComponent();

			// Remove help divider from the button panel
			c_lblHelpDivider.BackColor = ButtonPanel.BackColor;
			// Suspended so the docked controls reflow once after both removals.
			ButtonPanel.SuspendLayout();
			ButtonPanel.Controls.Remove(c_lblHelpDivider);
			ButtonPanel.Controls.Remove(c_btnHelp);
			ButtonPanel.ResumeLayout();

            // Replaces the designer's placeholder title with the product name.
            Text = Platform.GhostDoc.VersionIndependentName;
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

		#region - Control Events -

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Help counts as configured only once ConnectToHelp has assigned HelpNamespace.
			bool blnHaveHelp = c_helpProvider.HelpNamespace != null;
			c_btnHelp.Visible = blnHaveHelp;
			c_lblHelpDivider.Visible = blnHaveHelp;
			if (blnHaveHelp)
			{
				ButtonPanel.SuspendLayout();
				// Same order as in InitializeComponent, so the docked layout matches the designer:
				// the button sits at the far right with the divider just left of it.
				ButtonPanel.Controls.Add(c_lblHelpDivider);
				ButtonPanel.Controls.Add(c_btnHelp);
				ButtonPanel.ResumeLayout();

				// In persistent mode the HelpProvider stops handling F1 for the form, so the
				// HelpRequested handler launches hh.exe instead.
				c_helpProvider.SetShowHelp(this, !m_blnHelpPersistent);
			}
		}

		public virtual void c_btnHelp_Click(object sender, EventArgs e)
		{
			if (m_blnHelpPersistent)
				ShowPersistentHelp();
			else
				Help.ShowHelp(this, c_helpProvider.HelpNamespace, HelpNavigator.Topic, c_helpProvider.GetHelpKeyword(this));
		}

		private void EmptyPrimaryDialogTemplate_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			// Acts only in persistent mode and marks the event handled so no second help window
			// opens.
			if (m_blnHelpPersistent)
			{
				// Supress multiple help windows from opening
				hlpevent.Handled = true;

				// Bring forward the help window
				ShowPersistentHelp();
			}
		}

		#endregion

		#region - Protected Methods -

		/// <summary>
		/// Shows the persistent help.
		/// </summary>
		private void ShowPersistentHelp()
		{
			if (!m_blnHelpPersistent)
				throw new ApplicationException("Internal error: ShowPersistentHelp() called even though HelpPersistent = false");

			// Each call starts a new hh.exe process, which lives on independently of this dialog.
			Process.Start(new ProcessStartInfo("hh.exe", m_strPersistentTopic));
		}

		/// <summary>
		/// Sets the tab index of the Help button.
		/// </summary>
		/// <param name="tabIndex">Index of the tab.</param>
		protected void SetHelpButtonTabIndex(int tabIndex)
		{
			c_btnHelp.TabIndex = tabIndex;
		}

		#endregion

		#region - Public Properties -

		/// <summary>
		/// Gets or sets the header text.
		/// </summary>
		/// <value>The header text.</value>
		[DefaultValue("<title>")]
        public string HeaderText
		{
			// Strips the two leading spaces the setter adds, so "  Options" reads back as
			// "Options".
			get { return c_lblHeader.Text.Substring(2); }
			set { c_lblHeader.Text = "  " + value; }
		}

		#endregion

		#region - Public Methods -

		/// <summary>
		/// Sets up context-based help, connecting it to a CHM file.
		/// </summary>
		/// <param name="chmFile">The full or relative path to the CHM file</param>
		/// <param name="keywordTopicPath">The default keyword/topic HTML file path such as "Color Keyword System\Abstract.html"</param>
		/// <param name="helpPersistent">if set to <c>true</c> instructs the user to use multiple help windows and F1 support must be overridden.</param>
		public void ConnectToHelp(string chmFile, string keywordTopicPath, bool helpPersistent)
		{
			// Retain persistency flag
			m_blnHelpPersistent = helpPersistent;

			// Resolve path
			string path = Path.GetDirectoryName(chmFile);
			// A bare name such as "Help.chm" gives "", and "./Help.chm" gives "."; both resolve
			// against the executing assembly's folder rather than the current directory.
			if (path.Length == 0 || path == ".")
			{
				// CodeBase is a file URI, and LocalPath turns it into a file-system path.
				Uri uri = new Uri(Assembly.GetExecutingAssembly().CodeBase);
				m_strHelpFile = Path.Combine(Path.GetDirectoryName(uri.LocalPath), Path.GetFileName(chmFile));
			}
			else
				m_strHelpFile = Path.GetFullPath(chmFile);

			// Connect to help
			c_helpProvider.HelpNamespace = m_strHelpFile;
			// This keyword and the Topic navigator replace the designer's KeywordIndex setting and
			// are what the Help button shows in non-persistent mode.
			c_helpProvider.SetHelpKeyword(this, keywordTopicPath);
			c_helpProvider.SetHelpNavigator(this, HelpNavigator.Topic);

			// Save the persistent topic
			m_strPersistentTopic = m_strHelpFile + "::" + keywordTopicPath.Replace('\\', '/');
		}

		/// <summary>
		/// Shows the secondary help.
		/// </summary>
		/// <param name="keywordTopicPath">The keyword topic path.</param>
		public void ShowSecondaryHelp(string keywordTopicPath)
		{
			// Unlike ShowPersistentHelp, this ignores the persistent flag, but it still needs
			// ConnectToHelp to have set m_strHelpFile.
			Process.Start(new ProcessStartInfo("hh.exe", m_strHelpFile + "::" + keywordTopicPath.Replace('\\', '/')));
		}

		#endregion

		#region Windows Form Designer Generated Code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EmptyPrimaryDialogTemplate));
			this.c_lblHeader = new GradientLabel();
			this.WorkspacePanel = new System.Windows.Forms.Panel();
			this.ButtonPanel = new System.Windows.Forms.Panel();
			this.c_lblHelpDivider = new System.Windows.Forms.Label();
			this.c_btnHelp = new System.Windows.Forms.Button();
			this.c_lblDivider = new System.Windows.Forms.Label();
			this.c_helpProvider = new System.Windows.Forms.HelpProvider();
			this.c_lblButtonPanelDivider = new System.Windows.Forms.Label();
			this.ButtonPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// c_lblHeader
			// 
			this.c_lblHeader.Dock = System.Windows.Forms.DockStyle.Top;
			this.c_lblHeader.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(246)))), ((int)(((byte)(247)))));
			this.c_lblHeader.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.c_lblHeader.ForeColor = System.Drawing.Color.White;
			this.c_lblHeader.Location = new System.Drawing.Point(0, 0);
			this.c_lblHeader.Name = "c_lblHeader";
			this.c_lblHeader.Size = new System.Drawing.Size(464, 35);
			this.c_lblHeader.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(70)))), ((int)(((byte)(81)))));
			this.c_lblHeader.TabIndex = 0;
			this.c_lblHeader.Text = "  <title>";
			this.c_lblHeader.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// WorkspacePanel
			// 
			this.WorkspacePanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.WorkspacePanel.Location = new System.Drawing.Point(0, 37);
			this.WorkspacePanel.Name = "WorkspacePanel";
			this.WorkspacePanel.Size = new System.Drawing.Size(464, 199);
			this.WorkspacePanel.TabIndex = 0;
			// 
			// ButtonPanel
			// 
			this.ButtonPanel.BackColor = System.Drawing.SystemColors.Control;
			this.ButtonPanel.Controls.Add(this.c_lblHelpDivider);
			this.ButtonPanel.Controls.Add(this.c_btnHelp);
			this.ButtonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.ButtonPanel.Location = new System.Drawing.Point(0, 238);
			this.ButtonPanel.Name = "ButtonPanel";
			this.ButtonPanel.Padding = new System.Windows.Forms.Padding(6);
			this.ButtonPanel.Size = new System.Drawing.Size(464, 35);
			this.ButtonPanel.TabIndex = 1;
			// 
			// c_lblHelpDivider
			// 
			this.c_lblHelpDivider.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(224)))), ((int)(((byte)(192)))));
			this.c_lblHelpDivider.Dock = System.Windows.Forms.DockStyle.Right;
			this.c_lblHelpDivider.Location = new System.Drawing.Point(377, 6);
			this.c_lblHelpDivider.Name = "c_lblHelpDivider";
			this.c_lblHelpDivider.Size = new System.Drawing.Size(6, 23);
			this.c_lblHelpDivider.TabIndex = 1;
			// 
			// c_btnHelp
			// 
			this.c_btnHelp.BackColor = System.Drawing.SystemColors.Control;
			this.c_btnHelp.Dock = System.Windows.Forms.DockStyle.Right;
			this.c_btnHelp.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.c_btnHelp.Location = new System.Drawing.Point(383, 6);
			this.c_btnHelp.Name = "c_btnHelp";
			this.c_btnHelp.Size = new System.Drawing.Size(75, 23);
			this.c_btnHelp.TabIndex = 0;
			this.c_btnHelp.Text = "Help";
			this.c_btnHelp.UseVisualStyleBackColor = true;
			this.c_btnHelp.Click += new System.EventHandler(this.c_btnHelp_Click);
			// 
			// c_lblDivider
			// 
			this.c_lblDivider.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(176)))), ((int)(((byte)(0)))));
			this.c_lblDivider.Dock = System.Windows.Forms.DockStyle.Top;
			this.c_lblDivider.Location = new System.Drawing.Point(0, 35);
			this.c_lblDivider.Name = "c_lblDivider";
			this.c_lblDivider.Size = new System.Drawing.Size(464, 2);
			this.c_lblDivider.TabIndex = 2;
			// 
			// c_lblButtonPanelDivider
			// 
			this.c_lblButtonPanelDivider.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.c_lblButtonPanelDivider.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.c_lblButtonPanelDivider.Location = new System.Drawing.Point(0, 236);
			this.c_lblButtonPanelDivider.Name = "c_lblButtonPanelDivider";
			this.c_lblButtonPanelDivider.Size = new System.Drawing.Size(464, 2);
			this.c_lblButtonPanelDivider.TabIndex = 3;
			// 
			// EmptyPrimaryDialogTemplate
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(464, 273);
			this.Controls.Add(this.WorkspacePanel);
			this.Controls.Add(this.c_lblButtonPanelDivider);
			this.Controls.Add(this.c_lblDivider);
			this.Controls.Add(this.c_lblHeader);
			this.Controls.Add(this.ButtonPanel);
			this.Font = new System.Drawing.Font("Tahoma", 8F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.c_helpProvider.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EmptyPrimaryDialogTemplate";
			this.c_helpProvider.SetShowHelp(this, true);
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "GhostDoc <version>";
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.EmptyPrimaryDialogTemplate_HelpRequested);
			this.ButtonPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
