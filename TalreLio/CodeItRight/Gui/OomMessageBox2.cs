/*
 * Shows a fixed-size Yes/No dialog about insufficient memory, whose body text is painted by hand
 * on a label in bold-prefixed blocks. The constructor builds the controls, then measures the same
 * strings the paint handler draws to grow the label and to centre the buttons beneath it, so
 * InitializeComponent must run before SetDrawableText. Clicking Yes switches the shared parser
 * service from speed to memory optimization before the dialog closes with DialogResult.Yes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TalreLio.CodeItRight.Gui
{
    /// <summary>
    /// Provides methods to create a UI for the out of memory message.
    /// </summary>
    public sealed class OomMessageBox2 : Form
    {
        public OomMessageBox2()
        {
            InitializeComponent();

            // Index 3 needs at least four images in the resource image stream; the caption and
            // icon set next replace the designer's placeholder values.
            InfoPictureBox.Image = InfoImageList.Images[3];
            Text                 = TalreLio.Core.Constants.ApplicationShortName;
            Icon                 = Support.ImageResources.App;

            SetDrawableText();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The container owns InfoImageList, because the list was created with it, so
                // disposing it also releases the images.
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components        = new Container();
            var resources     = new System.Resources.ResourceManager(typeof(CustomMessageBox));
            YesButton         = new Infragistics.Win.Misc.UltraButton();
            NoButton          = new Infragistics.Win.Misc.UltraButton();
            InfoPictureBox    = new PictureBox();
            WarningLabel      = new Label();
            InfoImageList     = new ImageList(components);
            SuspendLayout();
            // 
            // YesButton
            // 
            YesButton.DialogResult = DialogResult.Yes;
            YesButton.Location     = new Point(108, 88);
            YesButton.Name         = "YesButton";
            YesButton.Size         = new Size(74, 25);
            YesButton.TabIndex     = 12;
            YesButton.Text         = "Yes";
            YesButton.Click        += new EventHandler(OnYesButtonClick);
            // 
            // NoButton
            // 
            NoButton.DialogResult = DialogResult.No;
            NoButton.Location     = new Point(188, 88);
            NoButton.Name         = "NoButton";
            NoButton.Size         = new Size(74, 25);
            NoButton.TabIndex     = 13;
            NoButton.Text         = "No";
            // 
            // InfoPictureBox
            // 
            InfoPictureBox.Location = new Point(10, 12);
            InfoPictureBox.Name = "InfoPictureBox";
            InfoPictureBox.Size     = new Size(36, 30);
            InfoPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            InfoPictureBox.TabIndex = 1;
            InfoPictureBox.TabStop  = false;
            // 
            // WarningLabel
            // 
            WarningLabel.Location = new Point(68, 14);
            WarningLabel.Name = "WarningLabel";
            WarningLabel.Size       = new Size(350, 168);
            WarningLabel.TabIndex   = 2;
            WarningLabel.Paint      += WarningLabel_Paint;
            // 
            // InfoImageList
            // 
            InfoImageList.ImageSize = new Size(32, 32);
            InfoImageList.ImageStream = ((ImageListStreamer) (resources.GetObject("InfoImageList.ImageStream")));
            InfoImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // OomMessageBox2
            // 
            AcceptButton        = YesButton;
            CancelButton        = NoButton;
            ClientSize          = new Size(490, 144);
            Controls.Add(WarningLabel);
            Controls.Add(InfoPictureBox);
            Controls.Add(YesButton);
            Controls.Add(NoButton);
            Font            = new Font("Tahoma", 8.25F);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox     = false;
            MinimizeBox     = false;
            Name            = "OomMessageBox2";
            ShowInTaskbar   = false;
            StartPosition   = FormStartPosition.CenterParent;
            Text            = "Text";
            AutoScaleMode   = AutoScaleMode.Font;
            AutoScaleDimensions = new SizeF(6F, 13F);
            ResumeLayout(false);
        }

        /// <summary>
        /// Obtains the message that should be displayed.
        /// </summary>
        /// <returns>A string containing the message.</returns>
        public string GetMessage()
        {
            // Only the problem text is returned, without the bold prefix or any of the solution
            // lines.
            return OOMMessage;
        }

        private void OnYesButtonClick(object sender, EventArgs e)
        {
            // The service is fetched from the global service manager on each click, so the change
            // applies to the shared parser instance.
            TalreLio.CodeObjectModel.Reflection.IParserService parserService =
                (TalreLio.CodeObjectModel.Reflection.IParserService)
                TalreLio.Core.Services.ServiceManager.Services.GetService(typeof (TalreLio.CodeObjectModel.Reflection.IParserService));

            // Only Speed is switched; any other setting is left as it is.
            if (parserService.Optimization == TalreLio.CodeObjectModel.Reflection.OptimizeFor.Speed)
            {
                // Change optimization to lower memory use.
                parserService.Optimization = TalreLio.CodeObjectModel.Reflection.OptimizeFor.Memory;
            }
        }

        /// <summary>
        /// Each block's position comes from measuring the blocks before it, and SetDrawableText
        /// repeats these measurements to size the label, so a change to spacing here must be
        /// matched there.
        /// </summary>
        private void WarningLabel_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Font boldFont = new Font(Font, FontStyle.Bold);

            g.DrawString(Problem, boldFont, new SolidBrush(Color.Black), 0, 0);
            SizeF problemSize = g.MeasureString(Problem, boldFont);

            // The message starts 5 pixels to the right of the bold prefix on the same baseline.
            g.DrawString(OOMMessage, Font, new SolidBrush(Color.Black), problemSize.Width + 5, 0);
            SizeF messageSize = g.MeasureString(OOMMessage, Font);

            // The solution block begins 22 pixels below the full multi-line message height.
            g.DrawString(Solution, boldFont, new SolidBrush(Color.Black), 0, messageSize.Height + 22);
            SizeF solutionSize = g.MeasureString(Solution, boldFont);

            g.DrawString(Solution3, Font, new SolidBrush(Color.Black), solutionSize.Width + 5, messageSize.Height + 22);
            SizeF solution3Size = g.MeasureString(Solution3, Font);

            // Solution4 and Solution5 start at the left edge and stack below Solution3, whose
            // height includes its trailing blank lines.
            g.DrawString(Solution4, Font, new SolidBrush(Color.Black), 0, messageSize.Height + solution3Size.Height + 22);
            SizeF solution4Size = g.MeasureString(Solution4, Font);

            g.DrawString(Solution5, Font, new SolidBrush(Color.Black), 0, messageSize.Height + solution3Size.Height + 22 + solution4Size.Height);
        }

        private void SetDrawableText()
        {
            // These start from the designer size; the width is then replaced by the wider of the
            // two prefixed lines, while the height is only ever raised.
            int width                  = WarningLabel.Width;
            int height                 = WarningLabel.Height;
            using (Graphics g          = CreateGraphics())
            {
                Font boldFont              = new Font(Font, FontStyle.Bold);
                SizeF problemSize          = g.MeasureString(Problem, boldFont);
                SizeF messageSize          = g.MeasureString(OOMMessage, Font);
                SizeF solutionSize         = g.MeasureString(Solution, boldFont);
                SizeF solution3Size        = g.MeasureString(Solution3, Font);
                SizeF solution4Size        = g.MeasureString(Solution4, Font);
                SizeF solution5Size        = g.MeasureString(Solution5, Font);

                width  = (int) Math.Max(problemSize.Width + messageSize.Width, solutionSize.Width + solution3Size.Width);
                // Taking the maximum keeps the label at least 168 pixels high even when the text
                // measures shorter.
                height = (int) Math.Max(height, messageSize.Height + 22 + solution3Size.Height + solution4Size.Height + solution5Size.Height);
            }

            // Set warning label.
            WarningLabel.Size = new Size(width + 5, height);

            // Both buttons sit directly under the label, centred on the point halfway across its
            // right edge plus 20, with a 6 pixel gap. For a label 355 wide at x 68, that point is
            // (68+355+20)/2 = 221, so Yes lands at 221-3-74 = 144 and No at 224.
            int buttonVerticalOffset = 0;

            // Set Yes button.
            YesButton.Location       = new Point((WarningLabel.Location.X + WarningLabel.Width + 20) / 2 - 3 - YesButton.Width,
                                                                  WarningLabel.Location.Y + WarningLabel.Height + buttonVerticalOffset);

            // Set No button.
            NoButton.Location        = new Point((WarningLabel.Location.X + WarningLabel.Width + 20) / 2 + 3,
                                                                  WarningLabel.Location.Y + WarningLabel.Height + buttonVerticalOffset);

            // Set client width.
            ClientSize = new Size(WarningLabel.Location.X + WarningLabel.Width + 10,
                                                        YesButton.Location.Y + YesButton.Height + 10);
        }

        private PictureBox InfoPictureBox;
        private Label WarningLabel;

        private const string Problem             = "Problem: ";
        private const string Solution            = "Solution: ";
        private const string OOMMessage          = "Memory available to the process is insufficient at this time,\npossibly due to virtual address space fragmentation. \nCodeIt.Right cannot continue.";
        private const string Solution3           = "Configuring CodeIt.Right for low memory consumption will\nslightly decrease performance but will address the memory issue.\n\n";
        private const string Solution4           = "Do you want to configure CodeIt.Right for lower memory use?\n\n";
        private const string Solution5           = "(You can always change this back later in Options -> Performance).";
        private const string YesMessage          = "Yes";
        private const string NoMessage           = "No";
        private ImageList InfoImageList;
        private IContainer components;
        private Infragistics.Win.Misc.UltraButton YesButton;
        private Infragistics.Win.Misc.UltraButton NoButton;
    }
}
