/*
 * Shows a modal dialog that collects a help output path and format choices, and reads the open
 * solution's project names into an array when it is built. InitializeComponent wires the path text
 * box and the four format check boxes to Options_Changed, which recomputes whether OK is enabled.
 * Browse fills the text box from a save dialog, and that change fires the same check. OK asks the
 * builder service, if one is registered, to clear intermediate files, then closes with an OK
 * result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.GhostDoc;
using TalreLio.GhostDoc.Gui;
using TalreLio.CodeItRight.Gui;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Modal dialog collecting the help output path, formats and visibilities; SelectedProjects is
    /// filled once at construction.
    /// </summary>
    internal class BuildHelpForm : Form
    {
        private Label HelpFileOutputFolderLabel;
        private FlatTextBox HelpFileTextBox;
        private UltraButton BrowseButton;
        private GroupBox HelpFileFormatGroupBox;
        private CheckBox HtmlHelpCheckBox;
        private CheckBox MSHelp2CheckBox;
        private CheckBox HViewerCheckBox;
        private CheckBox WebsiteCheckBox;
        private UltraButton OkButton;
        private UltraButton CancelBtn;
        private ImageList ImageList;
        private GroupBox VisibilityGroupBox;
        private CheckBox DocumentPublicsCheckBox;
        private CheckBox DocumentInternalsCheckBox;
        private CheckBox DocumentPrivatesCheckBox;
        private CheckBox DocumentProtectedCheckBox;
        private DevComponents.DotNetBar.SuperTooltip SuperTooltip;
        private ToolTip ToolTip;
        private IContainer components;
        /// <summary>
        /// Set only by LoadProjectList; SelectedProjects returns this same array, not a copy.
        /// </summary>
        private string[] _projectList;

        /// <summary>
        /// InitializeComponent must run first, because the rest of the constructor reads and writes
        /// controls it creates.
        /// </summary>
        public BuildHelpForm()
        {
            InitializeComponent();
            Icon = VsPackage.IconResource400;
            var solution = ((IProjectService)ServiceManager.Services.GetService(typeof(IProjectService))).CurrentOpenSolution;
            LoadProjectList();

            // The CHM box starts checked but disabled, so clearing it here means the user cannot
            // turn it back on without HTML Help Workshop.
            if (!XmlDocumentationFileHelper.IsHtmlHelpWorkshopInstalled())
            {
                HtmlHelpCheckBox.Checked = false;
            }

            // Sets the starting OK state even if no wired event fired while the constructor ran.
            UpdateOkButton();
        }

        /// <summary>
        /// OutputPath and OutputFolder both return the full text typed or browsed, including the
        /// file name.
        /// </summary>
        public string OutputPath => HelpFileTextBox.TextBox.Text;

        public string OutputFolder => HelpFileTextBox.TextBox.Text;

        public string[] SelectedProjects => _projectList;

        /// <summary>
        /// components owns the image list and the tool tip; the base class disposes the controls
        /// added to Controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Handlers are attached inside this method, so any later change to the text or a format
        /// box's Checked value runs Options_Changed.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ImageList = new ImageList(components);
            HelpFileOutputFolderLabel = new Label();
            HelpFileTextBox = new FlatTextBox();
            HelpFileFormatGroupBox = new GroupBox();
            HtmlHelpCheckBox = new CheckBox();
            MSHelp2CheckBox = new CheckBox();
            HViewerCheckBox = new CheckBox();
            WebsiteCheckBox = new CheckBox();
            BrowseButton = new UltraButton();
            OkButton = new UltraButton();
            CancelBtn = new UltraButton();
            VisibilityGroupBox = new GroupBox();
            DocumentPublicsCheckBox = new CheckBox();
            DocumentInternalsCheckBox = new CheckBox();
            DocumentPrivatesCheckBox = new CheckBox();
            DocumentProtectedCheckBox = new CheckBox();
            SuperTooltip = new DevComponents.DotNetBar.SuperTooltip();
            ToolTip = new ToolTip(components);
            HelpFileFormatGroupBox.SuspendLayout();
            VisibilityGroupBox.SuspendLayout();
            SuspendLayout();

            ImageList.ColorDepth = ColorDepth.Depth8Bit;
            ImageList.ImageSize = new Size(16, 16);
            ImageList.TransparentColor = Color.Transparent;

            HelpFileOutputFolderLabel.Location = new Point(10, 10);
            HelpFileOutputFolderLabel.Name = "HelpFileOutputFolderLabel";
            HelpFileOutputFolderLabel.Size = new Size(318, 22);
            HelpFileOutputFolderLabel.TabIndex = 1;
            HelpFileOutputFolderLabel.Text = "&Output path:";

            HelpFileTextBox.BackColor = SystemColors.Window;
            HelpFileTextBox.Location = new Point(10, 34);
            HelpFileTextBox.Name = "HelpFileTextBox";
            HelpFileTextBox.Size = new Size(324, 22);
            HelpFileTextBox.TabIndex = 2;

            HelpFileFormatGroupBox.Controls.Add(HtmlHelpCheckBox);
            HelpFileFormatGroupBox.Controls.Add(MSHelp2CheckBox);
            HelpFileFormatGroupBox.Controls.Add(HViewerCheckBox);
            HelpFileFormatGroupBox.Controls.Add(WebsiteCheckBox);
            HelpFileFormatGroupBox.Location = new Point(10, 70);
            HelpFileFormatGroupBox.Name = "HelpFileFormatGroupBox";
            HelpFileFormatGroupBox.Size = new Size(404, 80);
            HelpFileFormatGroupBox.TabIndex = 4;
            HelpFileFormatGroupBox.TabStop = false;
            HelpFileFormatGroupBox.Text = "&Help format:";

            HtmlHelpCheckBox.Checked = true;
            HtmlHelpCheckBox.CheckState = CheckState.Checked;
            HtmlHelpCheckBox.Enabled = false;
            HtmlHelpCheckBox.Location = new Point(10, 20);
            HtmlHelpCheckBox.Name = "HelpFileFormatHtmlHelpCheckBox";
            HtmlHelpCheckBox.Size = new Size(170, 22);
            HtmlHelpCheckBox.TabIndex = 5;
            HtmlHelpCheckBox.Text = "HTML Help &1 (*.CHM file)";

            MSHelp2CheckBox.Enabled = false;
            MSHelp2CheckBox.Location = new Point(200, 20);
            MSHelp2CheckBox.Name = "HelpFileFormatMSHelp2CheckBox";
            MSHelp2CheckBox.Size = new Size(170, 22);
            MSHelp2CheckBox.TabIndex = 7;
            MSHelp2CheckBox.Text = "MS Help &2";

            HViewerCheckBox.Enabled = false;
            HViewerCheckBox.Location = new Point(10, 46);
            HViewerCheckBox.Name = "HelpFileFormatMSHelpViewerCheckBox";
            HViewerCheckBox.Size = new Size(170, 22);
            HViewerCheckBox.TabIndex = 6;
            HViewerCheckBox.Text = "MS Help &Viewer";

            WebsiteCheckBox.Enabled = false;
            WebsiteCheckBox.Location = new Point(200, 46);
            WebsiteCheckBox.Name = "HelpFileFormatWebsiteCheckBox";
            WebsiteCheckBox.Size = new Size(170, 22);
            WebsiteCheckBox.TabIndex = 8;
            WebsiteCheckBox.Text = "&Website";

            BrowseButton.Anchor = AnchorStyles.None;
            BrowseButton.Location = new Point(340, 32);
            BrowseButton.Name = "BrowseButton";
            BrowseButton.Size = new Size(74, 25);
            BrowseButton.TabIndex = 3;
            BrowseButton.Text = "&Browse...";
            BrowseButton.Click += new EventHandler(BrowseButton_Click);
            HelpFileTextBox.TextBox.TextChanged += new EventHandler(Options_Changed);
            HtmlHelpCheckBox.CheckedChanged += new EventHandler(Options_Changed);
            MSHelp2CheckBox.CheckedChanged += new EventHandler(Options_Changed);
            HViewerCheckBox.CheckedChanged += new EventHandler(Options_Changed);
            WebsiteCheckBox.CheckedChanged += new EventHandler(Options_Changed);

            OkButton.Anchor = AnchorStyles.None;
            OkButton.Location = new Point(260, 242);
            OkButton.Name = "OKButton";
            OkButton.Size = new Size(74, 25);
            OkButton.TabIndex = 14;
            OkButton.Text = "OK";
            OkButton.Click += new EventHandler(OkButton_Click);

            CancelBtn.Anchor = AnchorStyles.None;
            CancelBtn.DialogResult = DialogResult.Cancel;
            CancelBtn.Location = new Point(340, 242);
            CancelBtn.Name = "CancelBtn";
            CancelBtn.Size = new Size(74, 25);
            CancelBtn.TabIndex = 15;
            CancelBtn.Text = "Cancel";
            CancelBtn.Click += new EventHandler(CancelBtn_Click);

            VisibilityGroupBox.Controls.Add(DocumentPublicsCheckBox);
            VisibilityGroupBox.Controls.Add(DocumentInternalsCheckBox);
            VisibilityGroupBox.Controls.Add(DocumentPrivatesCheckBox);
            VisibilityGroupBox.Controls.Add(DocumentProtectedCheckBox);
            VisibilityGroupBox.Location = new Point(10, 158);
            VisibilityGroupBox.Name = "VisibilityGroupBox";
            VisibilityGroupBox.Size = new Size(404, 66);
            VisibilityGroupBox.TabIndex = 9;
            VisibilityGroupBox.TabStop = false;
            VisibilityGroupBox.Text = "&Scope to include:";

            DocumentPublicsCheckBox.Checked = true;
            DocumentPublicsCheckBox.CheckState = CheckState.Checked;
            DocumentPublicsCheckBox.Enabled = false;
            DocumentPublicsCheckBox.Location = new Point(8, 24);
            DocumentPublicsCheckBox.Name = "DocumentPublicsCheckBox";
            DocumentPublicsCheckBox.Size = new Size(82, 22);
            DocumentPublicsCheckBox.TabIndex = 10;
            DocumentPublicsCheckBox.Text = "&Public";

            DocumentInternalsCheckBox.Enabled = false;
            DocumentInternalsCheckBox.Location = new Point(111, 24);
            DocumentInternalsCheckBox.Name = "DocumentInternalsCheckBox";
            DocumentInternalsCheckBox.Size = new Size(82, 22);
            DocumentInternalsCheckBox.TabIndex = 11;
            DocumentInternalsCheckBox.Text = "&Internal";

            DocumentPrivatesCheckBox.Enabled = false;
            DocumentPrivatesCheckBox.Location = new Point(317, 24);
            DocumentPrivatesCheckBox.Name = "DocumentPrivatesCheckBox";
            DocumentPrivatesCheckBox.Size = new Size(82, 22);
            DocumentPrivatesCheckBox.TabIndex = 13;
            DocumentPrivatesCheckBox.Text = "P&rivate";

            DocumentProtectedCheckBox.Enabled = false;
            DocumentProtectedCheckBox.Location = new Point(214, 24);
            DocumentProtectedCheckBox.Name = "DocumentProtectedCheckBox";
            DocumentProtectedCheckBox.Size = new Size(82, 22);
            DocumentProtectedCheckBox.TabIndex = 12;
            DocumentProtectedCheckBox.Text = "Pro&tected";

            SuperTooltip.Enabled = false;
            SuperTooltip.DefaultFont = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            SuperTooltip.LicenseKey = "YOUR-DOTNETBAR-LICENSE-KEY";

            AcceptButton = OkButton;
            CancelButton = CancelBtn;
            ClientSize = new Size(423, 281);
            Controls.Add(HelpFileFormatGroupBox);
            Controls.Add(VisibilityGroupBox);
            Controls.Add(OkButton);
            Controls.Add(CancelBtn);
            Controls.Add(HelpFileOutputFolderLabel);
            Controls.Add(HelpFileTextBox);
            Controls.Add(BrowseButton);
            Font = new Font("Tahoma", 8.25f);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "BuildHelpForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "GhostDoc - Build Help Documentation";
            HelpFileFormatGroupBox.ResumeLayout(false);
            VisibilityGroupBox.ResumeLayout(false);
            ResumeLayout(false);
        }

        #region System Events

        /// <summary>
        /// Shared by the path text box and the four format boxes; the scope boxes are not wired
        /// here, since they do not affect whether OK is enabled.
        /// </summary>
        private void Options_Changed(object sender, EventArgs e)
        {
            UpdateOkButton();
        }

        /// <summary>
        /// CancelBtn.DialogResult is Cancel, so closing this way makes ShowDialog return Cancel.
        /// </summary>
        private void CancelBtn_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Reads the solution again on each click, so the suggested name follows the solution open
        /// at that moment.
        /// </summary>
        private void BrowseButton_Click(object sender, EventArgs e)
        {
            var projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            var solution = projectService.CurrentOpenSolution;

            var sfd = new SaveFileDialog();
            try
            {
                // For a solution named "Lib", the suggested file is "Lib.chm".
                var defaultFileName = solution != null ? solution.Name + ".chm" : string.Empty;

                sfd.AddExtension = true;
                sfd.Filter = "Help file(*.chm) | *.chm";
                // Choosing an existing .chm raises no overwrite prompt.
                sfd.OverwritePrompt = false;
                sfd.FileName = defaultFileName;

                // A typed path seeds the start folder, so "C:\Docs\Lib.chm" opens the dialog in
                // "C:\Docs"; only an empty box falls back to the solution folder.
                if (HelpFileTextBox.TextBox.Text.Length > 0)
                {
                    sfd.InitialDirectory = Path.GetDirectoryName(HelpFileTextBox.TextBox.Text);
                }
                else
                {
                    if (projectService.CurrentOpenSolution != null)
                    {
                        if (projectService.CurrentOpenSolution.Location != null)
                        {
                            // The solution folder is used as the start folder only if it still
                            // exists on disk.
                            if (Directory.Exists(Path.GetDirectoryName(projectService.CurrentOpenSolution.Location)))
                            {
                                sfd.InitialDirectory = Path.GetDirectoryName(projectService.CurrentOpenSolution.Location);
                            }
                        }
                    }
                }

                // Restores the process working directory after the dialog closes.
                sfd.RestoreDirectory = true;
                // Assigning Text fires TextChanged, which re-runs UpdateOkButton for the chosen
                // path.
                if (sfd.ShowDialog(this) == DialogResult.OK)
                {
                    HelpFileTextBox.TextBox.Text = sfd.FileName;
                }
            }
            finally
            {
                // Disposes the dialog even if ShowDialog throws.
                sfd?.Dispose();
            }
        }

        /// <summary>
        /// Does not check the path again; it relies on UpdateOkButton having disabled OK for a bad
        /// path.
        /// </summary>
        private void OkButton_Click(object sender, EventArgs e)
        {
            var messageService =
                (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));

            var helpBuilder =
                (HelpDocumentationBuilder)ServiceManager.Services.GetService(typeof(HelpDocumentationBuilder));

            if (helpBuilder != null)
            {
                // Intermediate files are cleared before the dialog closes with OK; this step is
                // skipped if no builder service is registered.
                helpBuilder.CleanIntermediates();
            }

            // DialogResult is set before Close, so ShowDialog returns OK rather than Cancel.
            DialogResult = DialogResult.OK;
            Close();
        }
        #endregion

        /// <summary>
        /// Example: "C:\Docs\Lib.chm" with C:\Docs on disk and CHM checked enables OK, but a bare
        /// "Lib.chm" has an empty directory part, so Directory.Exists fails and OK stays disabled.
        /// </summary>
        private void UpdateOkButton()
        {
            // OK is enabled only when the path is non-empty, its parent folder already exists, and
            // at least one help format is checked.
            OkButton.Enabled = HelpFileTextBox.TextBox.Text.Length > 0 &&
                               Directory.Exists(Path.GetDirectoryName(HelpFileTextBox.TextBox.Text)) &&
                      (HtmlHelpCheckBox.Checked || MSHelp2CheckBox.Checked ||
                       HViewerCheckBox.Checked || WebsiteCheckBox.Checked);
        }

        /// <summary>
        /// Keeps the projects in the same order as the solution's project list, one entry per
        /// project.
        /// </summary>
        private void LoadProjectList()
        {
            var results = new List<string>();
            var solution = ((IProjectService)ServiceManager.Services.GetService(typeof(IProjectService))).CurrentOpenSolution;
            if (solution != null)
            {
                var projects = solution.Projects;

                if (projects != null)
                {
                    var numProjects = projects.Count;

                    // HasProjectNameDuplicates is called once per project, each time on the whole
                    // solution.
                    for (var i = 0; i < numProjects; i++)
                    {
                        var project = projects[i];

                        var projectName = project.Name;

                        // If any two projects share a name, every entry switches to its unique
                        // name, not just the clashing ones, so the list never holds two identical
                        // strings.
                        if (solution.HasProjectNameDuplicates())
                        {
                            projectName = project.UniqueName;
                        }

                        results.Add(projectName);
                    }
                }
            }

            // Never null: with no open solution or no projects this is an empty array.
            _projectList = results.ToArray();
        }
    }
}
