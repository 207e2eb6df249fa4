using TalreLio.Core.Utils;
using Sentinels;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

namespace TalreLio.GhostDoc.Gui
{
    public sealed partial class CustomMessageBox : Form
    {
        const string
            okButtonText = "OK";

        private Button okButton;
        private PictureBox infoPictureBox;
        private Label warningLabel;
        private Label warningLabel2;
        private ImageList infoImageList;
        private IContainer components;

        public CustomMessageBox(string label1Text, string label2Text)
        {
            InitializeComponent();

            infoPictureBox.Image = infoImageList.Images[3];

            warningLabel.Text = label1Text;
            warningLabel2.Text = label2Text;

            Text = Platform.GhostDoc.VersionIndependentName;

            Icon = AppIconResource.App;

            UpdateLayout();
        }

        protected override void Dispose(Boolean disposing)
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
            components = new Container();
            var resources = new ResourceManager(typeof(CustomMessageBox));

            okButton = new Button();
            infoPictureBox = new PictureBox();
            warningLabel = new Label();
            warningLabel2 = new Label();
            infoImageList = new ImageList(components);

            SuspendLayout();

            // 
            // okButton
            // 
            okButton.DialogResult = DialogResult.OK;
            okButton.Location = new Point(138, 88);
            okButton.Name = "OkButton";
            okButton.Size = new Size(74, 25);
            okButton.TabIndex = 12;
            okButton.Text = okButtonText;
            // 
            // infoPictureBox
            // 
            infoPictureBox.Location = new Point(10, 12);
            infoPictureBox.Name = "InfoPictureBox";
            infoPictureBox.Size = new Size(36, 30);
            infoPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            infoPictureBox.TabIndex = 1;
            infoPictureBox.TabStop = false;
            // 
            // warningLabel
            // 
            warningLabel.AutoEllipsis = true;
            warningLabel.Location = new Point(68, 14);
            warningLabel.Name = "WarningLabel";
            warningLabel.Size = new Size(288, 68);
            warningLabel.TabIndex = 2;
            // 
            // warningLabel2
            // 
            warningLabel2.Location = new Point(68, 94);
            warningLabel2.Name = "WarningLabel2";
            warningLabel2.Font = new Font(Font, FontStyle.Regular);
            warningLabel2.ForeColor = Color.Red;
            warningLabel2.Size = new Size(288, 68);
            warningLabel2.TabIndex = 3;
            // 
            // infoImageList
            // 
            infoImageList.ImageSize = new Size(32, 32);
            infoImageList.ImageStream = (ImageListStreamer)resources.GetObject("InfoImageList.ImageStream");
            infoImageList.TransparentColor = Color.Transparent;
            // 
            // CustomMessageBox
            // 
            AutoSize = true;
            AcceptButton = okButton;
            ClientSize = new Size(490, 124);
            Controls.Add(warningLabel);
            Controls.Add(warningLabel2);
            Controls.Add(infoPictureBox);
            Controls.Add(okButton);
            Font = new Font("Tahoma", (8.25F));
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "CustomMessageBox2";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Text";
            AutoScaleMode = AutoScaleMode.Font;
            AutoScaleDimensions = new SizeF(6F, 13F);

            ResumeLayout(false);
        }

        private void UpdateLayout()
        {
            warningLabel2.Location = new Point(ControlScale.DPI(68), warningLabel.Location.Y + warningLabel.Size.Height + ControlScale.DPI(12));

            using (Graphics graphics = CreateGraphics())
            {
                SizeF textSize = graphics.MeasureString(warningLabel2.Text, warningLabel2.Font, warningLabel2.Width);

                warningLabel2.Size = new Size((int)textSize.Width + ControlScale.DPI(20), (int)textSize.Height + ControlScale.DPI(11));
            }

            int fWidth = warningLabel2.Location.X + warningLabel2.Size.Width + ControlScale.DPI(20);

            if (warningLabel.Size.Width > warningLabel2.Size.Width)
                fWidth = warningLabel.Location.X + warningLabel.Size.Width + ControlScale.DPI(20);

            okButton.Location = new Point(fWidth / 2 - okButton.Size.Width / 2, warningLabel2.Location.Y + warningLabel2.Size.Height + ControlScale.DPI(20));

            ClientSize = new Size(fWidth, okButton.Location.Y + okButton.Size.Height + ControlScale.DPI(10));
        }
    }
}
