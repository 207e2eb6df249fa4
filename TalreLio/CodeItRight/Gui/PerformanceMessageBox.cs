/*
 * Shows a Yes/No dialog with an optional standard icon and a message label that the caller can
 * make taller. The constructor builds the controls and fills in the icon, message and caption. It
 * then resizes the label and places the buttons just under it. Load runs the same placement again,
 * using the form's width at that time. AutoSize lets the form grow to hold buttons pushed lower by
 * a taller label.
 */
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using System;

namespace TalreLio.CodeItRight.Gui
{
    /// <summary>
    /// Yes/No dialog whose height follows the message.
    /// </summary>
    public sealed class PerformanceMessageBox : Form
    {
        #region Fields

        private const string NO_BUTTON_TEXT = "&No";
        private const string YES_BUTTON_TEXT = "&Yes";
        private Infragistics.Win.Misc.UltraButton _noButton;
        private Infragistics.Win.Misc.UltraButton _yesButton;
        private PictureBox _infoPictureBox;
        private Label _warningLabel;
        private ImageList _infoImageList;
        private IContainer _components;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// The caller reads the answer from DialogResult, which is Yes or No depending on the
        /// button pressed.
        /// </summary>
        public PerformanceMessageBox(string message, string caption,
            MessageBoxIcon icon, Icon appIcon, int warningHeight)
        {
            // This must run first, because every control field used below is created there.
            InitializeComponent();

            // Image list order is exclamation 0, asterisk 1, question 2, stop 3. Any other icon,
            // such as None, leaves the picture empty.
            switch (icon)
            {
                case MessageBoxIcon.Question:
                    _infoPictureBox.Image = _infoImageList.Images[2];
                    break;
                case MessageBoxIcon.Exclamation:
                    _infoPictureBox.Image = _infoImageList.Images[0];
                    break;
                case MessageBoxIcon.Asterisk:
                    _infoPictureBox.Image = _infoImageList.Images[1];
                    break;
                case MessageBoxIcon.Stop:
                    _infoPictureBox.Image = _infoImageList.Images[3];
                    break;
            }
            _warningLabel.Text = message;
            Text = caption;
            Icon = appIcon;
            // The label grows only when its bottom would fall below the picture. A smaller
            // warningHeight never shrinks it below the designer's 68.
            if (_warningLabel.Top + warningHeight > _infoPictureBox.Top +
                _infoPictureBox.Height)
            {
                _warningLabel.Height = warningHeight;
            }

            //align buttons horizontaly.
            _form_load(this, EventArgs.Empty);
        }



        #endregion Constructors

        #region Destructor

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_components != null)
                {
                    // The image list was created with _components as its container, so this
                    // disposes the images as well.
                    _components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #endregion Destructor

        #region InitializeComponent

        /// <summary>
        /// Sizes are pixels for a 6 by 13 font scale, and AutoScaleMode.Font rescales them under a
        /// different system font. Escape gives No through CancelButton, and the images load from
        /// CustomMessageBox's resource stream.
        /// </summary>
        private void InitializeComponent()
        {
            _components = new Container();
            ResourceManager resources =
                new ResourceManager(typeof(CustomMessageBox));
            _noButton = new Infragistics.Win.Misc.UltraButton();
            _yesButton = new Infragistics.Win.Misc.UltraButton();
            _infoPictureBox = new PictureBox();
            _warningLabel = new Label();
            _infoImageList = new ImageList(_components);
            SuspendLayout();
            //.
            //_noButton
            //.
            _noButton.DialogResult = DialogResult.No;
            _noButton.Location = new Point(186, 88);
            _noButton.Name = "NoBtn";
            _noButton.Size = new Size(74, 25);
            _noButton.TabIndex = 13;
            _noButton.Text = NO_BUTTON_TEXT;
            //.
            //_yesButton
            //.
            _yesButton.DialogResult = DialogResult.Yes;
            _yesButton.Location = new Point(106, 88);
            _yesButton.Name = "YesButton";
            _yesButton.Size = new Size(74, 25);
            _yesButton.TabIndex = 12;
            _yesButton.Text = YES_BUTTON_TEXT;
            //.
            //_infoPictureBox
            //.
            _infoPictureBox.Location = new Point(10, 12);
            _infoPictureBox.Name = "InfoPictureBox";
            _infoPictureBox.Size = new Size(36, 30);
            _infoPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            _infoPictureBox.TabIndex = 14;
            _infoPictureBox.TabStop = false;
            //.
            //_warningLabel
            //.
            _warningLabel.Location = new Point(58, 14);
            _warningLabel.Name = "WarningLabel";
            _warningLabel.Size = new Size(350, 68);
            _warningLabel.TabIndex = 15;
            //.
            //_infoImageList
            //.
            _infoImageList.ImageSize = new Size(32, 32);
            _infoImageList.ImageStream =
                ((ImageListStreamer)(resources.GetObject("InfoImageList.ImageStream")));
            _infoImageList.TransparentColor = Color.Transparent;
            AutoSize = true;
            CancelButton = _noButton;
            ClientSize = new Size(410, 154);
            //.
            //Controls
            //.
            Controls.Add(_warningLabel);
            Controls.Add(_infoPictureBox);
            Controls.Add(_noButton);
            Controls.Add(_yesButton);
            Font = new Font("Tahoma", 8.25f);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "PerformanceMessageBox";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            Load += _form_load;
            //.
            //Metadata.
            //.
            Text = "Text";
            AutoScaleMode = AutoScaleMode.Font;
            AutoScaleDimensions = new SizeF(6f, 13f);
            ResumeLayout(false);
        }

        #endregion InitializeComponent

        #region _form_load

        private void _form_load(object sender, EventArgs e)
        {
            // Each button sits 3 pixels from the form's centre line, so they are 6 pixels apart.
            // For example, a width of 410 puts Yes at x 128 and No at x 208, at y 86 below a label
            // 68 high.
            _yesButton.Location = new Point(Width / 2 - 3 - _yesButton.Width,
                _warningLabel.Top + _warningLabel.Height + 4);
            // Width is the outer form width including borders, so the centre line is the window's
            // rather than the client area's.
            _noButton.Location = new Point(Width / 2 + 3, _warningLabel.Top + _warningLabel.Height + 4);
        }

        #endregion _form_load
    }
}
