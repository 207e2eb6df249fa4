/*
 * Shows a pop-up alert balloon with the application's short name as a bold caption, an icon chosen
 * from the message kind, and the given text. The constructor builds the child controls and sets
 * auto-close and a bottom-to-top animation. It then swaps in the matching icon image and sizes the
 * label and window to fit the text. Links in the text open through the shell when clicked, and any
 * failure is only logged.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;
using DevComponents.DotNetBar;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core;

namespace Support
{
    /// <summary>
    /// Balloon that shows a message to the user.
    /// </summary>
    internal sealed class MessageBoxBalloon : Balloon
    {
        private System.ComponentModel.IContainer components = null;

        private PictureBox _balloonImage;
        private LabelX _captionLabelX;
        private LabelX _textLabelX;

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageBoxBalloon"/> class.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="icon">The icon.</param>
        public MessageBoxBalloon(string text, MessageBoxIcon icon)
        {
            // Must run first, because the icon switch and Recalculate below read the controls it
            // creates.
            InitializeComponent(text);

            AutoClose = true;
            AutoCloseTimeOut = 10;
            AlertAnimation = eAlertAnimation.BottomToTop;
            AlertAnimationDuration = 300;

            // Any other icon value keeps the system Information icon set in InitializeComponent.
            switch (icon)
            {
                case MessageBoxIcon.Error:
                    _balloonImage.Image = ImageResources.BalloonError;
                    break;
                case MessageBoxIcon.Warning:
                    _balloonImage.Image = ImageResources.BalloonWarning;
                    break;
                case MessageBoxIcon.Information:
                    _balloonImage.Image = ImageResources.BalloonInfo;
                    break;
            }

            CloseButtonNormal = CloseButtonHot = CloseButtonPressed = ImageResources.BalloonClose;

            // Runs last so the measurement uses the final text and font.
            Recalculate();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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

        private void InitializeComponent(string text)
        {
            this.components = new System.ComponentModel.Container();
            this._balloonImage = new PictureBox();
            this._captionLabelX = new LabelX();
            this._textLabelX = new LabelX();
            this.SuspendLayout();
            this._balloonImage.BackColor = Color.Transparent;
            this._balloonImage.Image = SystemIcons.Information.ToBitmap();
            this._balloonImage.Location = new Point(10, 10);
            this._balloonImage.Name = "_balloonImage";
            this._balloonImage.Size = new Size(32, 32);
            this._balloonImage.TabIndex = 0;

            this._captionLabelX.BackColor = Color.Transparent;
            this._captionLabelX.Location = new Point(60, 20);
            this._captionLabelX.Name = "_captionLabelX";
            this._captionLabelX.Size = new Size(184, 16);
            this._captionLabelX.TabIndex = 2;
            this._captionLabelX.Text = "<b>" + Constants.ApplicationShortName + "</b>";

            this._textLabelX.BackColor = Color.Transparent;
            this._textLabelX.Location = new Point(60, 40);
            this._textLabelX.Name = "_textLabelX";
            this._textLabelX.Size = new Size(260, 80);
            this._textLabelX.TabIndex = 3;
            this._textLabelX.Text = text;
            this._textLabelX.TextAlignment = StringAlignment.Near;
            this._textLabelX.WordWrap = true;

            _textLabelX.MarkupLinkClick += LabelX_MarkupLinkClick;

            this.CaptionFont = new Font("Tahoma", 8.25f, FontStyle.Bold);
            this.Font = new Font("Tahoma", 8.25f);

            this.ClientSize = new Size(330, 100);
            this.Controls.Add(this._textLabelX);
            this.Controls.Add(this._captionLabelX);
            this.Controls.Add(this._balloonImage);
            this.Name = "MessageBoxBalloon";
            this.Style = eBallonStyle.Office2007Alert;
            this.VisibleChanged += new EventHandler(this.MessageBoxBalloon_VisibleChanged);
            this.Resize += new EventHandler(this.MessageBoxBalloon_Resize);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Opens the clicked link's HRef through the shell. Exceptions are logged and swallowed so
        /// a bad link cannot break the balloon.
        /// </summary>
        void LabelX_MarkupLinkClick(object sender, MarkupLinkClickEventArgs e)
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    UseShellExecute = true,
                    FileName = e.HRef,
                    WindowStyle = ProcessWindowStyle.Normal
                };

                System.Diagnostics.Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("LabelX_MarkupLinkClick", ex);
            }
        }

        /// <summary>
        /// Reapplies the blue back, border and text colors, with a control-colored second back
        /// color, each time the balloon is shown or hidden.
        /// </summary>
        private void MessageBoxBalloon_VisibleChanged(object sender, EventArgs e)
        {
            this.BackColor2 = SystemColors.Control;
            Color borderColor;
            this.BackColor = borderColor = Color.FromArgb(63, 181, 233);
            this.BorderColor = borderColor;
            this.ForeColor = borderColor;
        }

        private void MessageBoxBalloon_Resize(object sender, EventArgs e)
        {
            Invalidate();
        }

        /// <summary>
        /// Wraps the text to the label's current width (260 from InitializeComponent) and sizes the
        /// label to the result plus 11 pixels of height. It then sizes the window to the label's
        /// far edge plus its offset plus 20. For example, a 200×30 measurement gives a 200×41 label
        /// at (60,40), so the client size is 260+60+20 = 340 by 81+40+20 = 141.
        /// </summary>
        private void Recalculate()
        {
            using (Graphics screen = CreateGraphics())
            {
                SizeF textSize = screen.MeasureString(_textLabelX.Text, _textLabelX.Font, Convert.ToInt32(_textLabelX.Width), StringFormat.GenericDefault);
                _textLabelX.Size = new Size((int)textSize.Width, (int)textSize.Height + 11);
            }

            ClientSize = new Size(_textLabelX.Right + _textLabelX.Left + 20, _textLabelX.Bottom + _textLabelX.Top + 20);
            AutoScaleMode = AutoScaleMode.Dpi;
        }
    }
}
