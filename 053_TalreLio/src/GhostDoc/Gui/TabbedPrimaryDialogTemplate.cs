/*
 * Builds a tabbed dialog on top of the base dialog's workspace. The workspace holds a tab strip, a
 * page area, and a coloured banner with two HTML link labels and a clickable picture. The
 * constructor builds the controls and then sets the banner image. When the dialog is shown, the
 * labels are sized and placed from the panel's height and the picture's position. Clicking the
 * picture opens the URL in the first label's Tag through the shell, and a failed launch is logged
 * instead of thrown.
 */
using System;
using TalreLio.GhostDoc.Platform.CodeObjectModel;
using TalreLio.GhostDoc.Resources.NET;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using Sentinels;

namespace TalreLio.GhostDoc.Gui
{
    public class TabbedPrimaryDialogTemplate : EmptyPrimaryDialogTemplate
    {
        /// <summary>
        /// Protected, along with TabPageArea, so derived dialogs can reach the tab strip and the
        /// page area.
        /// </summary>
        protected TabStrip TabStrip;
        private Panel teaserPanel;
        private Label teaserDivider;

        private WinForms.Controls.HyperLabel learnMoreLabel;
        private WinForms.Controls.HyperLabel learnMoreLabel2;
        private ToolTip toolTip;
        private PictureBox teaserPictureBox;
        protected Panel TabPageArea;
        private System.ComponentModel.IContainer components;

        public TabbedPrimaryDialogTemplate()
        {
            InitializeComponent();

            teaserPictureBox.Image = AppIconResource.TeaserBanner;
        }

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

        private void InitializeComponent()
        {
            var resources = new System.Resources.ResourceManager(typeof(TabbedPrimaryDialogTemplate));

            TabStrip = new TabStrip();
            TabPageArea = new Panel();
            teaserPanel = new Panel();
            teaserDivider = new Label();
            learnMoreLabel = new WinForms.Controls.HyperLabel();
            learnMoreLabel2 = new WinForms.Controls.HyperLabel();
            components = new System.ComponentModel.Container();
            toolTip = new ToolTip(components);
            teaserPictureBox = new PictureBox();

            WorkspacePanel.SuspendLayout();
            SuspendLayout();

            // teaserPanel
            teaserPanel.BackColor = Color.FromArgb(240, 230, 140);
            teaserPanel.Location = new Point(0, 20);
            teaserPanel.Size = new Size(732, 35);
            teaserPanel.Dock = DockStyle.Top;

            // teaserDivider
            teaserDivider.BackColor = Color.FromArgb(255, 176, 0);
            teaserDivider.Dock = DockStyle.Top;
            teaserDivider.Location = new Point(0, 35);
            teaserDivider.Name = "TeaserDivider";
            teaserDivider.Size = new Size(464, 4);
            teaserDivider.TabIndex = 2;

            // learnMoreLabel
            learnMoreLabel.Location = new Point(15, -1);
            learnMoreLabel.Name = "LearnMoreLabel";
            learnMoreLabel.TabIndex = 1;
            learnMoreLabel.Html = "<html><body bgcolor=\"#F0E68C\"><font face=\"Tahoma\" size=\"3\">Try" +
                "<b><a href=\"http://vendor.example/GhostDoc/Pro/\" target=\"_blank\">GhostDoc Pro</a></b> for u" +
                "ltimate documentation configuration flexibility and automation of routine</font></body></html>";
            learnMoreLabel.Size = new Size(588, 18);
            learnMoreLabel.Tag = "http://vendor.example/GhostDoc/Pro/";

            // learnMoreLabel2
            learnMoreLabel2.Location = new Point(15, 17);
            learnMoreLabel2.Name = "LearnMoreLabel2";
            learnMoreLabel2.TabIndex = 2;
            learnMoreLabel2.Html = "<html><body bgcolor=\"#F0E68C\"><font face=\"Tahoma\" size=\"3\">documentation operat" +
                "ions. <a href=\"http://vendor.example/GhostDoc/Pro/\" target=\"_blank\">Learn about GhostDoc Pro " +
                "»</a></font></body></html>";
            learnMoreLabel2.Size = new Size(588, 18);

            // teaserPictureBox
            teaserPictureBox.Location = new Point(0, 0);
            teaserPictureBox.Size = new Size(139, 35);
            teaserPictureBox.Dock = DockStyle.Right;
            teaserPictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
            teaserPictureBox.Cursor = Cursors.Hand;
            teaserPictureBox.Click += TeaserPictureBox_Click;

            // toolTip
            toolTip.SetToolTip(teaserPictureBox, "http://vendor.example/GhostDoc/Pro/");

            // ButtonPanel
            ButtonPanel.DockPadding.Bottom = 6;
            ButtonPanel.DockPadding.Left = 6;
            ButtonPanel.DockPadding.Right = 6;
            ButtonPanel.DockPadding.Top = 6;
            ButtonPanel.Name = "ButtonPanel";

            //
            // WorkspacePanel
            //
            WorkspacePanel.Controls.Add(TabPageArea);
            WorkspacePanel.Controls.Add(TabStrip);
            WorkspacePanel.Controls.Add(teaserDivider);
            WorkspacePanel.Controls.Add(teaserPanel);
            teaserPanel.Controls.Add(learnMoreLabel);
            teaserPanel.Controls.Add(learnMoreLabel2);
            teaserPanel.Controls.Add(teaserPictureBox);
            WorkspacePanel.Name = "WorkspacePanel";

            //
            // TabStrip
            //
            TabStrip.BackColor = SystemColors.Control;
            TabStrip.Dock = DockStyle.Top;
            TabStrip.DockPadding.Left = 6;
            TabStrip.DockPadding.Right = 6;
            TabStrip.DockPadding.Top = 8;
            TabStrip.Font = new Font("Tahoma", 8f, FontStyle.Bold);
            TabStrip.Location = new Point(0, 0);
            TabStrip.Name = "TabStrip";
            TabStrip.Size = new Size(464, 32);
            TabStrip.TabIndex = 0;

            // TabPageArea
            TabPageArea.BackColor = SystemColors.Window;
            TabPageArea.Dock = DockStyle.Fill;
            TabPageArea.Location = new Point(0, 32);
            TabPageArea.Name = "TabPageArea";
            TabPageArea.Size = new Size(464, 167);
            TabPageArea.TabIndex = 1;

            // dialog
            AutoScaleBaseSize = new Size(5, 13);
            ClientSize = new Size(464, 273);
            Icon = resources.GetObject("$this.Icon") as Icon;
            Name = "TabbedPrimaryDialogTemplate";
            WorkspacePanel.ResumeLayout(false);
            Shown += TabbedPrimaryDialogTemplate_Shown;
            ResumeLayout(false);
        }

        private void TabbedPrimaryDialogTemplate_Shown(object sender, EventArgs e)
        {
            teaserPictureBox.Size = new Size(139, teaserPanel.Height);
            // Widths follow the right-docked picture: a 732-wide panel puts the 139-wide picture
            // at X 593, so each label is 513 wide.
            learnMoreLabel.Size =
                new Size(teaserPictureBox.Location.X - 80, 18);
            learnMoreLabel2.Size = new Size(
                teaserPictureBox.Location.X - 80, 18);

            // This stacks the labels from the bottom. With a 35-high panel and 18-high labels, the
            // first sits at Y -1 and the second at Y 16.
            learnMoreLabel.Location = new Point(15, teaserPanel.Height - learnMoreLabel.Height * 2);
            learnMoreLabel2.Location = new Point(15, teaserPanel.Height - learnMoreLabel.Height - 1);
        }

        private void TeaserPictureBox_Click(object sender, EventArgs e)
        {
            // Tag holds the banner URL, which InitializeComponent sets.
            OpenUrl((string)learnMoreLabel.Tag);
        }

        private void LinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            OpenUrl((string)((LinkLabel)sender).Tag);
        }

        private void OpenUrl(string url)
        {
            try
            {
                var psi = new ProcessStartInfo();
                // Shell execution lets the system open the URL with its default handler.
                psi.UseShellExecute = true;
                psi.FileName = url;
                psi.WindowStyle = ProcessWindowStyle.Normal;

                var p = Process.Start(psi);
            }
            catch (Exception ex)
            {
                // Logging here keeps a launch failure from escaping the click handler.
                LogService.LogException("LinkClick", ex);
            }
        }
    }
}
