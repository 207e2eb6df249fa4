/*
 * Shows a fixed-size modal notice saying some tasks need administrator rights, with an OK button
 * and a link that opens a help page in the default browser. The constructor lets
 * InitializeComponent build and lay out the controls, then sets the icon, caption and picture.
 * Clicking the link starts the address held in the link's Tag, and any error is passed to the
 * handled-exception service.
 */
using System;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.Services;

namespace Analysis
{
    internal sealed class VistaCompatibilityDialog : Form
    {
        private UltraButton OKButton;
        /// <summary>
        /// InitializeComponent places this button far off-screen at x 5000 but makes it the form's
        /// CancelButton, so Escape still closes the dialog with Cancel.
        /// </summary>
        private UltraButton CancelBtn;
        private PictureBox InfoPictureBox;
        private Label WarningLabel;
        private ImageList InfoImageList;
        /// <summary>
        /// Owns InfoImageList, which is created with this container, so disposing it also frees the
        /// image list.
        /// </summary>
        private global::System.ComponentModel.IContainer components;
        private Label HeaderLabel;
        private LinkLabel MoreLinkLabel;
        private Label LatestVersionLabel;

        public VistaCompatibilityDialog()
        {
            this.InitializeComponent();

            Icon = IconResources.App;
            // Runs after InitializeComponent, so it replaces the placeholder caption "Text" set
            // there.
            Text = Constants.ApplicationShortName;
            // Index 1 must exist in the designer's image stream, or this throws during
            // construction.
            InfoPictureBox.Image = this.InfoImageList.Images[1];
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = (new System.ComponentModel.ComponentResourceManager(typeof(VistaCompatibilityDialog)));
            this.OKButton = new Infragistics.Win.Misc.UltraButton();
            this.CancelBtn = new Infragistics.Win.Misc.UltraButton();
            this.InfoPictureBox = new System.Windows.Forms.PictureBox();
            this.WarningLabel = new System.Windows.Forms.Label();
            this.InfoImageList = new System.Windows.Forms.ImageList(this.components);
            this.HeaderLabel = new System.Windows.Forms.Label();
            this.MoreLinkLabel = new System.Windows.Forms.LinkLabel();
            this.LatestVersionLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.InfoPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // OKButton
            // 
            this.OKButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OKButton.Location = new System.Drawing.Point(211, 167);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(74, 25);
            this.OKButton.TabIndex = 12;
            this.OKButton.Text = "OK";
            // 
            // CancelBtn
            // 
            this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelBtn.Location = new System.Drawing.Point(5000, 107);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.Size = new System.Drawing.Size(74, 25);
            this.CancelBtn.TabIndex = 12;
            this.CancelBtn.Text = "Cancel";
            // 
            // InfoPictureBox
            // 
            this.InfoPictureBox.Location = new System.Drawing.Point(10, 12);
            this.InfoPictureBox.Name = "InfoPictureBox";
            this.InfoPictureBox.Size = new System.Drawing.Size(36, 30);
            this.InfoPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.InfoPictureBox.TabIndex = 14;
            this.InfoPictureBox.TabStop = false;
            // 
            // WarningLabel
            // 
            this.WarningLabel.Location = new System.Drawing.Point(58, 42);
            this.WarningLabel.Name = "WarningLabel";
            this.WarningLabel.Size = new System.Drawing.Size(466, 51);
            this.WarningLabel.TabIndex = 15;
            this.WarningLabel.Text = "Some CodeIt.Right tasks and scenarios will not work without Administrator permiss" +
                "ions. We recommend that you use \'Run as administrator\' to launch Visual Studio.";
            // 
            // InfoImageList
            // 
            this.InfoImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("InfoImageList.ImageStream")));
            this.InfoImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // HeaderLabel
            // 
            this.HeaderLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.HeaderLabel.Location = new System.Drawing.Point(58, 17);
            this.HeaderLabel.Name = "HeaderLabel";
            this.HeaderLabel.Size = new System.Drawing.Size(466, 27);
            this.HeaderLabel.TabIndex = 17;
            this.HeaderLabel.Text = "Administrator permissions are required for running CodeIt.Right";
            // 
            // MoreLinkLabel
            // 
            this.MoreLinkLabel.AutoSize = true;
            this.MoreLinkLabel.Location = new System.Drawing.Point(58, 133);
            this.MoreLinkLabel.Name = "MoreLinkLabel";
            this.MoreLinkLabel.Size = new System.Drawing.Size(421, 17);
            this.MoreLinkLabel.TabIndex = 18;
            this.MoreLinkLabel.TabStop = true;
            this.MoreLinkLabel.Tag = "http://www.product-help.example/CodeIt.Right/VistaCompatNote.aspx";
            this.MoreLinkLabel.Text = "Click here to learn more about using CodeIt.Right on Windows Vista";
            this.MoreLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.MoreLinkLabelLinkClicked);
            // 
            // LatestVersionLabel
            // 
            this.LatestVersionLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.LatestVersionLabel.Location = new System.Drawing.Point(58, 93);
            this.LatestVersionLabel.Name = "LatestVersionLabel";
            this.LatestVersionLabel.Size = new System.Drawing.Size(426, 40);
            this.LatestVersionLabel.TabIndex = 19;
            this.LatestVersionLabel.Text = "Choose Check Latest Version from the Help && Support menu to ensure you have the l" +
                "atest updates.";
            // 
            // VistaCompatibilityDialog
            // 
            this.AcceptButton = this.OKButton;
            this.CancelButton = this.CancelBtn;
            this.ClientSize = new System.Drawing.Size(525, 201);
            this.Controls.Add(this.LatestVersionLabel);
            this.Controls.Add(this.MoreLinkLabel);
            this.Controls.Add(this.HeaderLabel);
            this.Controls.Add(this.WarningLabel);
            this.Controls.Add(this.InfoPictureBox);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.CancelBtn);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "VistaCompatibilityDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Text";
            ((System.ComponentModel.ISupportInitialize)(this.InfoPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void MoreLinkLabelLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo();
                // Shell execute hands the address to the default browser; without it the address
                // would be started as an executable and fail.
                psi.UseShellExecute = true;
                // The help page address is taken from the clicked control's Tag, so changing the
                // link means editing the Tag in InitializeComponent. A null Tag throws here and is
                // logged below.
                psi.FileName = ((Control)sender).Tag.ToString();
                psi.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;

                System.Diagnostics.Process proc = System.Diagnostics.Process.Start(psi);
            }
            catch (Exception ex)
            {
                // Any failure to open the page is only logged, so the dialog stays open.
                IHandledExceptionService ihs = (IHandledExceptionService)ServiceManager.Services.GetService(
                    typeof(IHandledExceptionService));
                ihs.LogExceptionHandler(ex);
            }
        }
    }
}
