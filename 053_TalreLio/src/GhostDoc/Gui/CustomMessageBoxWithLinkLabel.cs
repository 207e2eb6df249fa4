/*
 * Shows a fixed-size modal dialog with an icon, a plain text label, a clickable link label and one
 * OK button. The constructor builds the controls, fills in the texts and keeps the URL in the link
 * label's Tag. It then sizes the window around the text. Clicking the link hands the stored URL to
 * the shell, and any failure is logged.
 */
using System.Resources;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Utils;
using Sentinels;

namespace TalreLio.GhostDoc.Gui
{
    /// <summary>
    /// Custom message box main form
    /// </summary>
    public sealed class CustomMessageBoxWithLinkLabel : Form
    {
        private const string ButtonText_OK = "OK";

        #region variables

        private Button OkButton;
        private PictureBox InfoPictureBox;
        private Label WarningLabel;

        private LinkLabel WarningLabel2;

        private ImageList InfoImageList;

        private IContainer components;

        #endregion

        /// <summary>
        /// Custom message box constructor
        /// </summary>
        /// <param name="label1Text">first label text</param>
        /// <param name="linklabelText">second label text</param>
        /// <param name="url">url</param>
        public CustomMessageBoxWithLinkLabel(string label1Text, string linklabelText, string url)
        {
            InitializeComponent();

            // Index 3 must exist in the image strip loaded into InfoImageList, or the indexer
            // throws.
            InfoPictureBox.Image = InfoImageList.Images[3];
            WarningLabel.Text = label1Text;
            WarningLabel2.Text = linklabelText;
            // The link click handler reads the URL back from Tag, so this is the only place the
            // target is kept.
            WarningLabel2.Tag = url;
            Text = Platform.GhostDoc.VersionIndependentName;
            Icon = AppIconResource.App;
            // Must run after both texts are set, because it measures the link text and the first
            // label's auto-sized height.
            LayoutDialog();
        }

        /// <summary>
        /// releases ressource after designer has been used
        /// </summary>
        /// <param name="disposing">true if performed by dispose or finalized method, otherwise false</param>
        protected override void Dispose(bool disposing)
        {
            // The components container owns InfoImageList, so disposing it also frees the images.
            if (disposing)
                if (components != null)
                    components.Dispose();

            base.Dispose(disposing);
        }

        #region designer stuff

        /// <summary>
        /// initialize designer components
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();

            ResourceManager resources = new ResourceManager(typeof (CustomMessageBox));

            OkButton = new Button();
            InfoPictureBox = new PictureBox();
            WarningLabel = new Label();
            WarningLabel2 = new LinkLabel();
            InfoImageList = new ImageList(components);

            SuspendLayout();

            OkButton.DialogResult = DialogResult.OK;
            OkButton.Location = new System.Drawing.Point(138, 88);
            OkButton.Name = "OkButton";
            OkButton.Size = new System.Drawing.Size(74, 25);
            OkButton.TabIndex = 12;
            OkButton.Text = ButtonText_OK;
            InfoPictureBox.Location = new System.Drawing.Point(10, 12);
            InfoPictureBox.Name = "InfoPictureBox";
            InfoPictureBox.Size = new System.Drawing.Size(36, 30);
            InfoPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            InfoPictureBox.TabIndex = 1;
            InfoPictureBox.TabStop = false;
            WarningLabel.AutoSize = true;
            WarningLabel.Location = new System.Drawing.Point(68, 14);
            WarningLabel.Name = "WarningLabel";
            WarningLabel.Size = new System.Drawing.Size(288, 68);
            WarningLabel.TabIndex = 2;
            WarningLabel2.Location = new System.Drawing.Point(68, 94);
            WarningLabel2.Name = "WarningLabel2";
            WarningLabel2.Font = new System.Drawing.Font(Font, FontStyle.Regular);
            WarningLabel2.LinkColor = SystemColors.HotTrack;
            WarningLabel2.Size = new System.Drawing.Size(288, 68);
            WarningLabel2.TabIndex = 3;
            WarningLabel2.LinkClicked += WarningLabel2_LinkClicked;

            InfoImageList.ImageSize = new System.Drawing.Size(32, 32);
            InfoImageList.ImageStream = ((ImageListStreamer) resources.GetObject("InfoImageList.ImageStream"));
            InfoImageList.TransparentColor = System.Drawing.Color.Transparent;
            AutoSize = true;
            AcceptButton = OkButton;
            ClientSize = new System.Drawing.Size(490, 124);

            Controls.Add(WarningLabel);
            Controls.Add(WarningLabel2);
            Controls.Add(InfoPictureBox);
            Controls.Add(OkButton);

            Font = new System.Drawing.Font("Tahoma", 8.25f);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "CustomMessageBox2";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Text";
            AutoScaleMode = AutoScaleMode.Font;
            AutoScaleDimensions = new SizeF(6, 13);
            HelpButton = false;

            ResumeLayout();
        }

        /// <summary>
        /// opens the url of the link label
        /// </summary>
        private void WarningLabel2_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.UseShellExecute = true;
                // Throws if no URL was stored in Tag; the catch below handles that case too.
                startInfo.FileName = WarningLabel2.Tag.ToString();
                startInfo.WindowStyle = ProcessWindowStyle.Normal;
                Process process = Process.Start(startInfo);
            }
            catch (System.Exception ex)
            {
                // Launch errors are logged instead of rethrown, so a bad URL or a missing handler
                // leaves the dialog open.
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        #endregion

        /// <summary>
        /// dynamically resize the form, the font and the location of the "OKButton"
        /// </summary>
        private void LayoutDialog()
        {
            // WarningLabel is AutoSize, so its Height already fits its text and the link sits just
            // below it.
            WarningLabel2.Top = WarningLabel.Top + WarningLabel.Height + ControlScale.DPI(12);

            using (Graphics graphics = CreateGraphics())
            {
                // Measuring against the current width of 288 makes long link text wrap and grow
                // taller, not wider.
                SizeF size2 = graphics.MeasureString(WarningLabel2.Text, WarningLabel2.Font,
                    WarningLabel2.Width);
                WarningLabel2.Size = new System.Drawing.Size(
                    (int) size2.Width + ControlScale.DPI(20),
                    (int) size2.Height + ControlScale.DPI(11));
            }

            int dialog_width = WarningLabel2.Location.X + WarningLabel2.Width + ControlScale.DPI(20);
            // The dialog width follows the wider of the two labels, plus 20 scaled units of right
            // margin.
            if (WarningLabel.Width > WarningLabel2.Width) // easier solution using DockStyle.Fill doesn't work, because vertical centering doesn't work then :(
                dialog_width = WarningLabel.Location.X + WarningLabel.Width + ControlScale.DPI(20);
            // Centers the button; for a dialog width of 388 and a button width of 74 that gives
            // 194 - 37 = 157.
            OkButton.Location =
                new System.Drawing.Point(dialog_width/2 - OkButton.Width/2,
                    WarningLabel2.Location.Y + WarningLabel2.Height + ControlScale.DPI(20));
            ClientSize = new System.Drawing.Size(dialog_width,
                OkButton.Location.Y + OkButton.Height + ControlScale.DPI(10));
        }
    }
}
