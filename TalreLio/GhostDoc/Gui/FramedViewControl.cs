using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TalreLio.Core.Win32;

namespace TalreLio.GhostDoc.Gui
{
    /// <summary>
    /// This control is a container for another control. Its main function is to keep the size and
    /// position of the child control in line with the frame. Only a single control can be added as child control.
    /// </summary>
    public class FramedViewControl : FramedUserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FramedViewControl"/> class.
        /// </summary>
        public FramedViewControl()
        {
            this.FontChanged += new EventHandler(FramedViewControl_FontChanged);
        }

        #region fields

        private Control control;
        private Container components;

        #endregion

        /// <summary>
        /// Gets or sets a control from a third instance which is shown inside this control.
        /// </summary>
        public Control Control
        {
            get { return control; }
            set
            {
                control = value;
                AttachControl();
            }
        }

        /// <summary>
        /// Cleans up all resources that are being used, including any other resources that are being used.
        /// </summary>
        /// <param name="disposing">Set to true if resources should be released, false otherwise.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void AttachControl()
        {
            this.SuspendLayout();
            // Sizes the control before it is added, so it first appears at its framed size.
            this.OnResize(null);
            if (control != null)
                this.Controls.AddRange(new Control[] { control });

            this.ResumeLayout(false);
        }

        /// <summary>
        /// Raises the <see cref="Control.Resize"/> event.
        /// </summary>
        /// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
        protected override void OnResize(EventArgs e)
        {
            if (control != null)
            {
                // Layout is suspended while several size and location properties change.
                control.SuspendLayout();
                bool isMultiline = false;

                var textBox = control as TextBox;
                if (textBox != null)
                {
                    if (textBox.Multiline)
                        isMultiline = true;
                }

                // The control fills the inside of the frame; with Width 200 and BorderWidth 1 it
                // gets 198.
                if (control.Width != this.Width - BorderWidth * 2)
                    control.Width = this.Width - BorderWidth * 2;

                if (control.Height != this.Height - BorderWidth * 2)
                    control.Height = this.Height - BorderWidth * 2;

                // If the control stays shorter than the inner height, for example a single-line
                // TextBox that fixes its own height, it is narrowed by 2 more pixels.
                if (control.Height < this.Height - BorderWidth * 2)
                    control.Width = control.Width - 2;

                if (isMultiline)
                {
                    // Multiline text boxes sit at the top-left inside the frame, 2 pixels smaller
                    // each way.
                    control.Location = new Point(BorderWidth, BorderWidth);
                    control.Width = control.Width - 2;
                    control.Height = control.Height - 2;
                }
                else
                {
                    // Other controls are centred vertically; with height 30, border 1 and control
                    // height 20, top is 14 - 10 = 4. A result of 0 becomes 1 so the control stays
                    // off the top border.
                    int top = (int)Math.Round((this.Height - BorderWidth * 2) / 2F - control.Height / 2f);
                    control.Location = new Point(BorderWidth, top == 0 ? 1 : top);
                }

                control.ResumeLayout(false);
            }

            // The base call comes last so Resize handlers see the child already placed.
            base.OnResize(e);
        }

        private void FramedViewControl_FontChanged(object sender, System.EventArgs e)
        {
            if (control != null)
            {
                control.SuspendLayout();
                control.Left = BorderWidth;
                control.Top = BorderWidth;
                // On a font change the control is first stretched over the full inner area; a
                // TextBox is then recentred and shifted 2 pixels right.
                control.Width = this.Width - BorderWidth * 2;
                control.Height = this.Height - BorderWidth * 2;

                if (control.Height <= this.Height - BorderWidth * 2
                        && control is TextBox)
                {
                    control.Top = (this.Height - control.Height) / 2;
                    control.Left = control.Left + 2;
                    control.Width = control.Width - 2;
                }

                control.ResumeLayout(false);
            }
        }
    }
}
