using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
namespace TalreLio.GhostDoc.Gui
{
	/// <summary>
	/// Description:
	///		A blank secondary dialog with embedded, context-sensitive help.  Typically used as a template for
	///		creating several parallel dialogs that are essentially blank.
	/// </summary>
	public class EmptySecondaryDialogTemplate : Form
	{
		// Template Layout
		protected Panel              ButtonPanel,
									 WorkspacePanel;
		private Button               c_btnHelp;
		private HelpProvider         c_helpProvider;
		private Label                c_lblHelpDivider;

		// Embedded help
		private string				 m_strPersistentTopic;
		private string				 m_strHelpFile;

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Unlike the primary template, the Help button stays in the panel whether or not help has
		/// been connected.
		/// </summary>
		public EmptySecondaryDialogTemplate()
		{
			InitializeComponent();

			// Blend the help divider into the form background
			c_lblHelpDivider.BackColor = BackColor;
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

		private void c_btnHelp_Click(object sender, EventArgs e)
		{
			Help.ShowHelp(this, c_helpProvider.HelpNamespace, HelpNavigator.Topic, c_helpProvider.GetHelpKeyword(this));
		}

		#endregion

		#region - Protected Methods -

		/// <summary>
		/// Sets the tab index of the Help button.
		/// </summary>
		/// <param name="tabIndex">Index of the tab.</param>
		protected void SetHelpButtonTabIndex(int tabIndex)
		{
			c_btnHelp.TabIndex = tabIndex;
		}

		#endregion

		#region - Public Methods -

		/// <summary>
		/// Sets up context-based help, connecting it to a CHM file.
		/// </summary>
		/// <param name="chmFile">The full or relative path to the CHM file</param>
		/// <param name="keywordTopicPath">The default keyword/topic HTML file path such as "Color Keyword System\Abstract.html"</param>
		public void ConnectToHelp(string chmFile, string keywordTopicPath)
		{
			// Resolve path
			string path = Path.GetDirectoryName(chmFile);
			// A bare file name, or one under ".", resolves beside the executing assembly rather
			// than the working directory.
			if (path.Length == 0 || path == ".")
			{
				Uri uri = new Uri(Assembly.GetExecutingAssembly().CodeBase);
				m_strHelpFile = Path.Combine(Path.GetDirectoryName(uri.LocalPath), Path.GetFileName(chmFile));
			}
			else
				m_strHelpFile = Path.GetFullPath(chmFile);

			// Connect to help
			c_helpProvider.HelpNamespace = m_strHelpFile;
			// Topic replaces the designer's KeywordIndex navigator, so F1 and the Help button open
			// the keyword as a topic path.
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
			// Starts a separate hh.exe process per call, opening "file.chm::dir/page.html".
			// ConnectToHelp must have run first.
			Process.Start(new ProcessStartInfo("hh.exe", m_strHelpFile + "::" + keywordTopicPath.Replace('\\', '/')));
		}

		#endregion

		#region Windows Form Designer Generated Code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EmptySecondaryDialogTemplate));
			this.ButtonPanel = new System.Windows.Forms.Panel();
			this.c_lblHelpDivider = new System.Windows.Forms.Label();
			this.c_btnHelp = new System.Windows.Forms.Button();
			this.c_helpProvider = new System.Windows.Forms.HelpProvider();
			this.WorkspacePanel = new System.Windows.Forms.Panel();
			this.ButtonPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// ButtonPanel
			// 
			this.ButtonPanel.Controls.Add(this.c_lblHelpDivider);
			this.ButtonPanel.Controls.Add(this.c_btnHelp);
			this.ButtonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.ButtonPanel.Location = new System.Drawing.Point(6, 233);
			this.ButtonPanel.Name = "ButtonPanel";
			this.ButtonPanel.Padding = new System.Windows.Forms.Padding(0, 6, 0, 0);
			this.ButtonPanel.Size = new System.Drawing.Size(280, 29);
			this.ButtonPanel.TabIndex = 0;
			// 
			// c_lblHelpDivider
			// 
			this.c_lblHelpDivider.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(224)))), ((int)(((byte)(192)))));
			this.c_lblHelpDivider.Dock = System.Windows.Forms.DockStyle.Right;
			this.c_lblHelpDivider.Location = new System.Drawing.Point(199, 6);
			this.c_lblHelpDivider.Name = "c_lblHelpDivider";
			this.c_lblHelpDivider.Size = new System.Drawing.Size(6, 23);
			this.c_lblHelpDivider.TabIndex = 2;
			// 
			// c_btnHelp
			// 
			this.c_btnHelp.Dock = System.Windows.Forms.DockStyle.Right;
			this.c_btnHelp.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.c_btnHelp.Location = new System.Drawing.Point(205, 6);
			this.c_btnHelp.Name = "c_btnHelp";
			this.c_btnHelp.Size = new System.Drawing.Size(75, 23);
			this.c_btnHelp.TabIndex = 0;
			this.c_btnHelp.Text = "Help";
			this.c_btnHelp.Click += new System.EventHandler(this.c_btnHelp_Click);
			// 
			// WorkspacePanel
			// 
			this.WorkspacePanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.WorkspacePanel.Location = new System.Drawing.Point(6, 6);
			this.WorkspacePanel.Name = "WorkspacePanel";
			this.WorkspacePanel.Size = new System.Drawing.Size(280, 227);
			this.WorkspacePanel.TabIndex = 1;
			// 
			// EmptySecondaryDialogTemplate
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 268);
			this.Controls.Add(this.WorkspacePanel);
			this.Controls.Add(this.ButtonPanel);
			this.c_helpProvider.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EmptySecondaryDialogTemplate";
			this.Padding = new System.Windows.Forms.Padding(6);
			this.c_helpProvider.SetShowHelp(this, true);
			this.Text = "Secondary Dialog";
			this.ButtonPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
