using System;
using System.Drawing;
using System.Windows.Forms;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.GhostDoc.Gui
{
    /// <summary>
    /// User interface class for a progress bar.
    /// The class uses a green progress bar.
    /// </summary>
    public sealed class CustomProgressBar : UserControl, IProgressMonitor
    {
        /// <summary>
        /// Progress bars ID to differ thoso from other progress bars.
        /// Only activities started in this progress bar are shown.
        /// </summary>
        int progressId;
        /// <summary>
        /// Current value of the progress bar.
        /// Used by to determine current position.
        /// </summary>
        int currentValue;
        /// <summary>
        /// min value of the progress bar.
        /// Used by to determine current position.
        /// </summary>
        int minimum;
        /// <summary>
        /// max value of the progress bar.
        /// Used by to determine current position.
        /// </summary>
        int maximum = 100;

        /// <summary>
        /// Creates a new instance of the <see cref="CustomProgressBar"/> class.
        /// </summary>
        public CustomProgressBar()
        {
        }

        /// <summary>
        /// Instance for a random generator.
        /// Used to generate Ids for progress bar.
        /// </summary>
        private static readonly Random random = new Random();

        /// <summary>
        /// Background color of progress bar.
        /// </summary>
        private static readonly Color backgroundColor =
            Color.FromArgb(230, 230, 230);
        /// <summary>
        /// Progress color of progress bar.
        /// </summary>
        private static readonly Color progressColor =
            Color.FromArgb(28, 183, 56);
        /// <summary>
        /// For the progress bar according to ui defines general border color.
        /// </summary>
        private static readonly Color borderColor = SystemColors.ControlDark;

        #region IPropertyHandling-Interface
        /// <summary>
        /// Property getter and setter for min value of progress bar.
        /// </summary>
        public int Minimum
        {
            get
            {
                return minimum;
            }
            set
            {
                // A negative minimum is clamped to 0.
                if (value < 0)
                {
                    minimum = 0;
                }
                else
                {
                    minimum = value;
                }
                // Raising maximum keeps minimum no greater than maximum. The comparison uses the
                // raw value, not the clamped minimum.
                if (value > maximum)
                {
                    maximum = value;
                }
                // Value is pulled up so it never sits below the new minimum.
                if (currentValue < minimum)
                {
                    currentValue = minimum;
                }
                this.Invalidate();
            }

        }
        /// <summary>
        /// Gets or sets the maximum value to use for the progress bar.
        /// By setting value into the boundaries the <see cref="Value"/>will eventually be adjusted
        /// and the progress bar repainted.
        /// </summary>
        public int Maximum
        {
            set
            {
                // Lowering maximum below minimum drags minimum down with it.
                if (value < minimum)
                {
                    minimum = value;
                }
                maximum = value;

                // Value is capped at the new maximum. It is not rechecked against minimum.
                if (currentValue > maximum)
                {
                    currentValue = maximum;
                }
                this.Invalidate();
            }
            get
            {
                return maximum;
            }
        }
        /// <summary>
        /// Gets or sets the current value of progress bar.
        /// By setting value into the boundaries the value will eventually be adjusted
        /// and the progress bar repainted.
        /// </summary>
        public int Value
        {
            get
            {
                return currentValue;
            }
            set
            {
                int oldValue = currentValue;

                // Out-of-range values are clamped, not rejected.
                if (value < minimum)
                {
                    currentValue = minimum;
                }
                else if (value > maximum)
                {
                    currentValue = maximum;
                }
                else
                {
                    currentValue = value;
                }

                float percentage;

                Rectangle rect1 = this.ClientRectangle;
                Rectangle rect2 = this.ClientRectangle;
                // Fill widths for the old and new value are computed so that only the strip
                // between them is repainted. For example, client width 200, range 0 to 100, old 30
                // and new 50 give widths 60 and 100, so x 60 to 100 is invalidated.
                percentage = (float)(currentValue - minimum) / (float)(maximum - minimum);
                rect1.Width = (int)((rect1.Width) * percentage); ;

                // Calculate area for drawing the current progress.
                percentage = (float)(oldValue - minimum) / (float)(maximum - minimum);
                rect2.Width = (int)((rect2.Width) * percentage);
                Rectangle updateRect = new Rectangle();
                // That's only a small different between the current and a previous rectangle ?
                if (rect1.Width > rect2.Width)
                {
                    // The strip starts at the narrower width, whether progress moved forward or
                    // back.
                    updateRect.X = rect2.Size.Width;
                    updateRect.Width = rect1.Width - rect2.Width;
                }
                else
                {
                    updateRect.X = rect1.Size.Width;
                    updateRect.Width = rect2.Width - rect1.Width;
                }
                // The strip covers the full control height from y 0.
                updateRect.Height = this.Height;
                this.Invalidate(updateRect);
            }
        }

        protected override void OnResize(EventArgs e)
        {
            // The whole control is repainted because the fill width scales with the client width.
            this.Invalidate();
        }
        protected override void OnPaint(PaintEventArgs e)
        {

            Graphics g = e.Graphics;
            SolidBrush greyBrush = new SolidBrush(backgroundColor);
            SolidBrush greenBrush = new SolidBrush(progressColor);
            // Same scaling as in Value: fill width = client width * (value - minimum) / (maximum -
            // minimum).
            float percentage = (float)(currentValue - minimum) / (float)(maximum - minimum);
            Rectangle rect = this.ClientRectangle;

            // Fill our complete client area with grey.
            g.FillRectangle(greyBrush, rect);

            // Draw our green progress.
            rect.Width = (int)(rect.Width * percentage);
            g.FillRectangle(greenBrush, rect);

            // The border is drawn last so the fill never covers it.
            this.DrawBorder(g);

            greenBrush.Dispose();
        }

        #endregion
        #region IProgressMonitor Members

        /// <summary>
        /// Initialization of the progress bar.
        /// Max and Min values are set.
        /// <seealso cref="Minimum"/>
        /// <seealso cref="Maximum"/>
        /// </summary>
        /// <param name="label">not used</param>
        /// <param name="totalProgress">max value of the progress bar</param>
        /// <seealso cref="Minimum"/>
        /// <seealso cref="Maximum"/>
        public void BeginProgress(string label, int totalProgress)
        {
            // Set min and max values for the progress bar
            this.Minimum = 0;
            // This overload leaves progressId unchanged, so id-based calls keep matching the
            // previous id.
            this.Maximum = totalProgress;
        }

        /// <summary>
        /// Same as <see cref="BeginProgress"/> but the interface requires a return value.
        /// </summary>
        /// <param name="totalProgress">total progress.</param>
        /// <returns>progress id as return</returns>
        public int BeginProgress(int totalProgress)
        {
            // Set min and max values for the progress bar
            this.Minimum = 0;
            this.Maximum = totalProgress;

            // Generate an ID and save the progress id.
            this.progressId = random.Next(1, 100);

            // The id is random in 1 to 99, so two bars can draw the same id. Until this overload
            // is called, progressId is 0.
            return this.progressId;
        }

        /// <summary>
        /// Not implemented - use <see cref="Worked(int)"/>
        /// </summary>
        /// <param name="text">not used</param>
        /// <param name="progress">not used</param>
        public void Worked(string text, int progress)
        {
        }

        /// <summary>
        /// Sets the current position/value of the progress bar.
        /// <seealso cref="Value"/>
        /// </summary>
        /// <param name="progress">current progress</param>
        public void Worked(int progress)
        {
            // Call corresponding progress bar property
            this.Value = progress;

            // Update progress bar (Refresh ; cause is no information about class notify impl.
            Application.DoEvents();
        }

        /// <summary>
        /// Works the specified callerId.
        /// </summary>
        /// <param name="callerId">The caller id.</param>
        /// <param name="progress">The progress.</param>
        public void Worked(int callerId, int progress)
        {
            // Only update if id's are equal
            if (progressId != callerId)
            {
                // Calls carrying another bar's id are ignored. Application.DoEvents below lets the
                // invalidated strip paint during work on the UI thread, and it processes other
                // queued messages, including input, as well.
                return;
            }

            // Call corresponding progress bar property
            this.Value = progress;

            // Update progress bar
            Application.DoEvents();
        }

        /// <summary>
        /// Ends the progressbar ; Must be called when progress ends.
        /// </summary>
        public void Done()
        {
            // Close progress by resetting progressbar value
            this.Value = 0;
        }

        /// <summary>
        /// Ends the progressbar by using its <paramref name="callerId">Caller ID.</paramref>
        /// </summary>
        /// <param name="callerId">The caller id.</param>
        public void Done(int callerId)
        {
            // Only update if id's are equal
            if (progressId != callerId)
            {
                // Setting Value to 0 is clamped to minimum. After BeginProgress, minimum is 0, so
                // this empties the bar.
                return;
            }

            // Close progress by resetting progressbar value
            this.Value = 0;
        }

        /// <summary>
        /// Not implemented.
        /// </summary>
        /// <param name="label">The label.</param>
        public void BeginExponentProgress(string label)
        {
        }
        #endregion
        /// <summary>
        /// Draws the border of the progress bar.
        /// </summary>
        /// <param name="g">The g.</param>
        private void DrawBorder(Graphics g)
        {
            Pen borderPen = new Pen(borderColor);
            // The pen is 1 pixel wide here, so the right and bottom edges land on Width - 1 and
            // Height - 1, the last visible pixels.
            int borderWidth = (int)borderPen.Width;

            g.DrawLine(borderPen, new Point(this.ClientRectangle.Left, this.ClientRectangle.Top),
                new Point(this.ClientRectangle.Width - borderWidth, this.ClientRectangle.Top));
            g.DrawLine(borderPen, new Point(this.ClientRectangle.Left, this.ClientRectangle.Top),
                new Point(this.ClientRectangle.Left, this.ClientRectangle.Height - borderWidth));
            g.DrawLine(borderPen, new Point(this.ClientRectangle.Left, this.ClientRectangle.Height - borderWidth),
                new Point(this.ClientRectangle.Width - borderWidth, this.ClientRectangle.Height - borderWidth));
            g.DrawLine(borderPen, new Point(this.ClientRectangle.Width - borderWidth, this.ClientRectangle.Top),
                new Point(this.ClientRectangle.Width - borderWidth, this.ClientRectangle.Height - borderWidth));
        }
    }
}
