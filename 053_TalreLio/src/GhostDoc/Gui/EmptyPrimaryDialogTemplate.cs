/*
 * A base dialog that lays out a gradient header, a thin divider, a fill-docked workspace panel and
 * a bottom button panel, for derived dialogs to fill in. The constructor detaches the help button
 * and its spacer, and OnLoad puts them back only if ConnectToHelp has set a help file by then, so
 * ConnectToHelp must be called before the form loads. Help then opens either through the
 * HelpProvider or, in persistent mode, by starting a separate hh.exe process with a "file::topic"
 * argument built by ConnectToHelp.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using TalreLio.Util;
using TalreLio.WinForms.Controls;

using Platform = TalreLio.Util.Platform;

namespace TalreLio.GhostDoc.Gui
{
    /// <summary>
    ///   Provides a template base class for dialogs which should conform to the standard dialog style.
    /// </summary>
    public class EmptyPrimaryDialogTemplate : Form
    {
        /// <summary>
        ///   Default constructor.
        /// </summary>
        public EmptyPrimaryDialogTemplate()
        {
            this.InitializeComponent();

            // Giving the spacer the panel's color makes it an invisible gap between the help
            // button and the buttons docked to its left.
            this.c_lblHelpDivider.BackColor = this.ButtonPanel.BackColor;
            this.ButtonPanel.SuspendLayout();
            // Both controls stay out of the panel until OnLoad decides help is available, so a
            // dialog without help shows no empty slot.
            this.ButtonPanel.Controls.Remove(this.c_lblHelpDivider);
            this.ButtonPanel.Controls.Remove(this.c_btnHelp);
            this.ButtonPanel.ResumeLayout();

            // Replaces the designer's placeholder title with the product name.
            this.Text = Platform.GhostDoc.VersionIndependentName;
        }

        #region Designer generated code

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(EmptyPrimaryDialogTemplate));
            this.c_lblHeader = new GradientLabel();
            this.WorkspacePanel = new Panel();
            this.ButtonPanel = new Panel();
            this.c_lblHelpDivider = new Label();
            this.c_btnHelp = new Button();
            this.c_lblDivider = new Label();
            this.c_helpProvider = new HelpProvider();
            this.c_lblButtonPanelDivider = new Label();
            this.ButtonPanel.SuspendLayout();
            this.SuspendLayout();

            // c_lblHeader
            this.c_lblHeader.Dock = DockStyle.Top;
            this.c_lblHeader.EndColor = Color.FromArgb(244, 246, 247);
            this.c_lblHeader.Font = new Font("Verdana", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.c_lblHeader.ForeColor = SystemColors.Window;
            this.c_lblHeader.Location = new Point(0, 0);
            this.c_lblHeader.Name = "c_lblHeader";
            this.c_lblHeader.Size = new Size(464, 35);
            this.c_lblHeader.StartColor = Color.FromArgb(55, 70, 81);
            this.c_lblHeader.TabIndex = 0;
            this.c_lblHeader.Text = "  <title>";
            this.c_lblHeader.TextAlign = ContentAlignment.MiddleLeft;

            // WorkspacePanel
            this.WorkspacePanel.Dock = DockStyle.Fill;
            this.WorkspacePanel.Location = new Point(0, 37);
            this.WorkspacePanel.Name = "WorkspacePanel";
            this.WorkspacePanel.Size = new Size(464, 199);
            this.WorkspacePanel.TabIndex = 0;

            // ButtonPanel
            this.ButtonPanel.BackColor = SystemColors.Control;
            this.ButtonPanel.Controls.Add(this.c_lblHelpDivider);
            this.ButtonPanel.Controls.Add(this.c_btnHelp);
            this.ButtonPanel.Dock = DockStyle.Bottom;
            this.ButtonPanel.Location = new Point(0, 238);
            this.ButtonPanel.Name = "ButtonPanel";
            this.ButtonPanel.Padding = new Padding(6);
            this.ButtonPanel.Size = new Size(464, 35);
            this.ButtonPanel.TabIndex = 1;

            // c_lblHelpDivider
            this.c_lblHelpDivider.BackColor = Color.FromArgb(255, 224, 192);
            this.c_lblHelpDivider.Dock = DockStyle.Right;
            this.c_lblHelpDivider.Location = new Point(377, 6);
            this.c_lblHelpDivider.Name = "c_lblHelpDivider";
            this.c_lblHelpDivider.Size = new Size(6, 23);
            this.c_lblHelpDivider.TabIndex = 1;

            // c_btnHelp
            this.c_btnHelp.BackColor = SystemColors.Control;
            this.c_btnHelp.Dock = DockStyle.Right;
            this.c_btnHelp.FlatStyle = FlatStyle.System;
            this.c_btnHelp.Location = new Point(383, 6);
            this.c_btnHelp.Name = "c_btnHelp";
            this.c_btnHelp.Size = new Size(75, 23);
            this.c_btnHelp.TabIndex = 0;
            this.c_btnHelp.Text = "Help";
            this.c_btnHelp.UseVisualStyleBackColor = true;
            this.c_btnHelp.Click += this.c_btnHelp_Click;

            // c_lblDivider
            this.c_lblDivider.BackColor = Color.FromArgb(255, 176, 0);
            this.c_lblDivider.Dock = DockStyle.Top;
            this.c_lblDivider.Location = new Point(0, 35);
            this.c_lblDivider.Name = "c_lblDivider";
            this.c_lblDivider.Size = new Size(464, 2);
            this.c_lblDivider.TabIndex = 2;

            // c_lblButtonPanelDivider
            this.c_lblButtonPanelDivider.BorderStyle = BorderStyle.Fixed3D;
            this.c_lblButtonPanelDivider.Dock = DockStyle.Bottom;
            this.c_lblButtonPanelDivider.Location = new Point(0, 236);
            this.c_lblButtonPanelDivider.Name = "c_lblButtonPanelDivider";
            this.c_lblButtonPanelDivider.Size = new Size(464, 2);
            this.c_lblButtonPanelDivider.TabIndex = 3;

            // EmptyPrimaryDialogTemplate
            this.AutoScaleBaseSize = new Size(5, 13);
            this.BackColor = SystemColors.Window;
            this.ClientSize = new Size(464, 273);
            this.Controls.Add(this.WorkspacePanel);
            this.Controls.Add(this.c_lblButtonPanelDivider);
            this.Controls.Add(this.c_lblDivider);
            this.Controls.Add(this.c_lblHeader);
            this.Controls.Add(this.ButtonPanel);
            this.Font = new Font("Tahoma", 8F);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.c_helpProvider.SetHelpNavigator(this, HelpNavigator.KeywordIndex);
            this.Icon = (Icon) resources.GetObject("$this.Icon");
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EmptyPrimaryDialogTemplate";
            this.c_helpProvider.SetShowHelp(this, true);
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "GhostDoc <version>";
            this.HelpRequested += this.EmptyPrimaryDialogTemplate_HelpRequested;
            this.ButtonPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        ///   Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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

        #region Event Handlers

        /// <summary>
        ///   Handles the click event for the help button.
        /// </summary>
        public virtual void c_btnHelp_Click(object sender, EventArgs e)
        {
            // Persistent mode bypasses the HelpProvider entirely and opens the topic in its own
            // hh.exe process.
            if (this.m_helpPersistent)
            {
                this.ShowPersistentHelp();
                return;
            }

            // Uses the namespace and keyword stored by ConnectToHelp, so before that call there is
            // no help file to open.
            Help.ShowHelp(this, this.c_helpProvider.HelpNamespace, HelpNavigator.Topic, this.c_helpProvider.GetHelpKeyword(this));
        }

        /// <summary>
        ///   Handles the <see cref="Control.HelpRequested" /> event from this dialog, showing persistent help
        ///   if persistent help is active.
        /// </summary>
        private void EmptyPrimaryDialogTemplate_HelpRequested(object sender, HelpEventArgs e)
        {
            // Leaving e.Handled false lets other help handling, such as the HelpProvider's,
            // proceed as usual.
            if (!this.m_helpPersistent)
            {
                return;
            }

            // Marking the event handled keeps the default help from opening as well.
            e.Handled = true;
            this.ShowPersistentHelp();
        }

        #endregion

        #region Private methods

        /// <summary>
        ///   Displays persistent context sensitive help.
        /// </summary>
        private void ShowPersistentHelp()
        {
            // m_helpPersistent is only set by ConnectToHelp, which also builds
            // m_htmlHelpIndexName, so passing this guard means the argument below exists.
            if (!this.m_helpPersistent)
            {
                throw new InvalidOperationException(
                    "Internal error: ShowPersistentHelp() called even though HelpPersistent = false");
            }

            var helpProcessInfo = new ProcessStartInfo("hh.exe", this.m_htmlHelpIndexName);
            helpProcessInfo.UseShellExecute = true;

            // The started process is neither awaited nor kept, so the dialog does not block on the
            // help window.
            var helpProcess = Process.Start(helpProcessInfo);
        }

        /// <summary>
        ///   Sets the help button's tab index.
        /// </summary>
        /// <param name="tabIndex">The new tab index.</param>
        protected void SetHelpButtonTabIndex(int tabIndex)
        {
            // Lets derived dialogs fit the help button into the tab order of buttons they add to
            // ButtonPanel.
            this.c_btnHelp.TabIndex = tabIndex;
        }

        #endregion

        #region Properties

        /// <summary>
        ///   Gets or sets the text in the header label.
        /// </summary>
        [DefaultValue("<title>")]
        public string HeaderText
        {
            get
            {
                // Strips the two spaces the setter prepends, so "  Options" reads back as
                // "Options"; label text shorter than two characters would throw here.
                return this.c_lblHeader.Text.Substring(2);
                    // Skip the initial padding
            }
            set { this.c_lblHeader.Text = "  " + value; }
        }

        #endregion

        #region Help

        /// <summary>
        ///   Connects the dialog with a html help file.
        /// </summary>
        public void ConnectToHelp(string chmFile, string keywordTopicPath, bool helpPersistent)
        {
            this.m_helpPersistent = helpPersistent;

            var directory = Path.GetDirectoryName(chmFile);
            // A bare file name ("Guide.chm" gives "") or a path whose directory ends in a dot
            // (".\Guide.chm" gives ".", "..\Guide.chm" gives "..") is resolved next to the
            // executing assembly, keeping only the file name.
            if (directory.Length == 0 || directory.EndsWith("."))
            {
                // CodeBase is a file URI, and LocalPath turns it back into a file system path.
                var assemblyUri = new Uri(Assembly.GetExecutingAssembly().CodeBase);

                this.m_helpFile = Path.Combine(Path.GetDirectoryName(assemblyUri.LocalPath), Path.GetFileName(chmFile));
            }
            else
            {
                // Any other path is made absolute against the current working directory.
                this.m_helpFile = Path.GetFullPath(chmFile);
            }

            this.c_helpProvider.HelpNamespace = this.m_helpFile;
            this.c_helpProvider.SetHelpKeyword(this, keywordTopicPath);
            this.c_helpProvider.SetHelpNavigator(this, HelpNavigator.Topic);

            // Backslashes become forward slashes for hh.exe, so "html\intro.htm" yields
            // "C:\App\Guide.chm::html/intro.htm"; the HelpProvider keyword keeps the original
            // form.
            this.m_htmlHelpIndexName = this.m_helpFile + "::" + keywordTopicPath.Replace('\\', '/');
        }

        /// <summary>
        ///   Shows a secondary help window.
        /// </summary>
        /// <param name="keywordTopicPath">The topic to show.</param>
        public void ShowSecondaryHelp(string keywordTopicPath)
        {
            // Works whatever the persistent flag is, but relies on ConnectToHelp having set
            // m_helpFile first.
            var helpProcessInfo = new ProcessStartInfo("hh.exe", this.m_helpFile + "::" + keywordTopicPath.Replace('\\', '/'));
            helpProcessInfo.UseShellExecute = true;

            var helpProcess = Process.Start(helpProcessInfo);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // HelpNamespace is non-null once ConnectToHelp has run, so its presence decides
            // whether the help controls appear.
            var haveHelp = this.c_helpProvider.HelpNamespace != null;
            this.c_btnHelp.Visible = haveHelp;
            this.c_lblHelpDivider.Visible = haveHelp;

            if (haveHelp)
            {
                this.ButtonPanel.SuspendLayout();
                this.ButtonPanel.Controls.Add(this.c_lblHelpDivider);
                this.ButtonPanel.Controls.Add(this.c_btnHelp);
                this.ButtonPanel.ResumeLayout();
                // In persistent mode the provider is switched off so F1 reaches only the
                // HelpRequested handler, which starts hh.exe.
                this.c_helpProvider.SetShowHelp(this, !this.m_helpPersistent);
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Chooses between hh.exe and the HelpProvider for every help request.
        /// </summary>
        private bool m_helpPersistent;
        private string m_htmlHelpIndexName;
        private string m_helpFile;
        private GradientLabel c_lblHeader;
        private System.Windows.Forms.Button c_btnHelp;
        private Label c_lblHelpDivider;

        /// <summary>
        ///   Panel that contains the dialog's buttons.
        /// </summary>
        protected Panel ButtonPanel;

        /// <summary>
        ///   Panel where clients can add controls to make up the dialog's workspace.
        /// </summary>
        protected Panel WorkspacePanel;

        private Label c_lblDivider;
        private HelpProvider c_helpProvider;
        private Label c_lblButtonPanelDivider;

        /// <summary>
        ///   Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;

        #endregion
    }
}
