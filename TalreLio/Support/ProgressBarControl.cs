/*
 * Draws a flat progress bar and reports work through IProgressMonitor. Minimum, Maximum and Value
 * push one another so the stored value stays between the two bounds. Changing Value invalidates
 * only the strip between the old and new bar ends, while OnPaint redraws the background, the bar
 * scaled by (value - minimum) / (maximum - minimum), and a border. BeginProgress sets the range,
 * Worked(int) moves the bar and pumps pending messages so it repaints during long work, and Done
 * resets the value.
 */
namespace Support {
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using TalreLio.CodeObjectModel.Reflection;
    
    
    internal sealed class ProgressBarControl : UserControl, IProgressMonitor {
        private static readonly Color backgroundColor = Color.FromArgb(230, 230, 230);
        
        private static readonly Color barColor = Color.FromArgb(28, 183, 56);
        
        private static readonly Color borderColor = SystemColors.ControlDark;
        
        private int minimum;
        
        private int currentValue;
        
        private int maximum = 100;
        
        public ProgressBarControl() {
        }
        
        public int Minimum {
            get {
                return this.minimum;
            }
            // Negative values become 0; a minimum above maximum drags maximum up to it, and the
            // current value is raised to the new minimum, so min 0, max 100, value 5 with Minimum
            // = 150 leaves all three at 150.
            set {
                if ((value < 0)) {
                    value = 0;
                }
                if ((value > this.maximum)) {
                    this.maximum = value;
                }
                this.minimum = value;
                if ((this.currentValue < this.minimum)) {
                    this.currentValue = this.minimum;
                }
                this.Invalidate();
            }
        }
        
        public int Maximum {
            get {
                return this.maximum;
            }
            // A maximum below minimum drags minimum down to it, with no clamp at 0 here, so
            // Maximum = -5 leaves minimum at -5; the current value is lowered if it now exceeds
            // the maximum.
            set {
                if ((value < this.minimum)) {
                    this.minimum = value;
                }
                this.maximum = value;
                if ((this.currentValue > this.maximum)) {
                    this.currentValue = this.maximum;
                }
                this.Invalidate();
            }
        }
        
        public int Value {
            get {
                return this.currentValue;
            }
            set {
                // Kept so the old bar end can be computed after clamping the new value.
                int oldValue = this.currentValue;
                if ((value < this.minimum)) {
                    this.currentValue = this.minimum;
                }
                else {
                    if ((value > this.maximum)) {
                        this.currentValue = this.maximum;
                    }
                    else {
                        this.currentValue = value;
                    }
                }
                // Bar ends scale with ClientRectangle.Right, equal to the client width since its X
                // is 0: width 200, range 0..100, old 25 and new 40 give ends 50 and 80, so only
                // the strip X 50, width 30 is invalidated.
                float percent;
                Rectangle newValueRect = this.ClientRectangle;
                Rectangle oldValueRect = this.ClientRectangle;
                percent = ((float)((this.currentValue - this.minimum)) / ((float)((this.maximum - this.minimum))));
                newValueRect.Width = ((int)((newValueRect.Right * percent)));
                percent = ((float)((oldValue - this.minimum)) / ((float)((this.maximum - this.minimum))));
                oldValueRect.Width = ((int)((oldValueRect.Right * percent)));
                // Y stays 0 and the height is the whole control, so only the horizontal span
                // changes.
                Rectangle updateRect = default(Rectangle);
                if ((newValueRect.Right > oldValueRect.Right)) {
                    updateRect.X = oldValueRect.Width;
                    updateRect.Width = (newValueRect.Right - oldValueRect.Right);
                }
                else {
                    updateRect.X = newValueRect.Width;
                    updateRect.Width = (oldValueRect.Right - newValueRect.Right);
                }
                updateRect.Height = this.Height;
                this.Invalidate(updateRect);
            }
        }
        
        protected override void OnResize(System.EventArgs e) {
            // Bar width depends on the client width, so any resize needs a full repaint.
            this.Invalidate();
        }
        
        protected override void OnPaint(PaintEventArgs e) {
            Graphics graphics = e.Graphics;
            SolidBrush backgroundBrush = new SolidBrush(backgroundColor);
            SolidBrush barBrush = new SolidBrush(barColor);
            float percent = ((float)((this.currentValue - this.minimum)) / ((float)((this.maximum - this.minimum))));
            Rectangle rect = this.ClientRectangle;
            // Background is filled first, the bar is painted over it, and the border is drawn last
            // on top of both.
            graphics.FillRectangle(backgroundBrush, rect);
            rect.Width = ((int)((rect.Right * percent)));
            graphics.FillRectangle(barBrush, rect);
            this.DrawBorder(graphics);
            barBrush.Dispose();
            backgroundBrush.Dispose();
            graphics.Dispose();
        }
        
        public void BeginProgress(string label, int totalProgress) {
            // Minimum is set before Maximum, so a total below the previous minimum is not clamped
            // against an old range.
            this.Minimum = 0;
            this.Maximum = totalProgress;
        }
        
        public void Worked(string text, int progress) {
        }
        
        public void Worked(int progress) {
            this.Value = progress;
            // Lets the window handle the paint queued by the Value setter while the caller keeps
            // the UI thread busy.
            Application.DoEvents();
        }
        
        public void Done() {
            // Value clamps, so with a minimum above 0 the bar returns to the minimum, not to 0.
            this.Value = 0;
        }
        
        public void BeginExponentProgress(string label) {
        }
        
        private void DrawBorder(Graphics graphics) {
            Pen borderPen = new Pen(borderColor);
            // A Pen built from a colour alone has width 1, so the right and bottom lines are
            // pulled in by one pixel to stay inside the client area.
            int penWidth = ((int)(borderPen.Width));
            Rectangle bounds = this.ClientRectangle;
            graphics.DrawLine(borderPen, new Point(bounds.Left, bounds.Top), new Point((bounds.Right - penWidth), bounds.Top));
            graphics.DrawLine(borderPen, new Point(bounds.Left, bounds.Top), new Point(bounds.Left, (bounds.Bottom - penWidth)));
            graphics.DrawLine(borderPen, new Point(bounds.Left, (bounds.Bottom - penWidth)), new Point((bounds.Right - penWidth), (bounds.Bottom - penWidth)));
            graphics.DrawLine(borderPen, new Point((bounds.Right - penWidth), bounds.Top), new Point((bounds.Right - penWidth), (bounds.Bottom - penWidth)));
            borderPen.Dispose();
        }
    }
}
