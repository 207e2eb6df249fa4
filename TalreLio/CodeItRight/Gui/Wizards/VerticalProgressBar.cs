/*
 * Draws a vertical wizard progress indicator: a dashed gradient bar from the top down to the
 * current step's position, ending in a triangular pointer. Minimum and Maximum setters keep
 * Minimum no greater than Maximum, and Value is clamped into that range when set. SetValueOffsets
 * supplies the pixel Y of each step, indexed by Value, and painting draws nothing until a
 * non-empty offset array has been given.
 */
namespace TalreLio.CodeItRight.Gui.Wizards
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    public sealed class VerticalProgressBar : UserControl
    {
        private int _minimum;
        private int _value;
        private int[] _valueOffsets;
        private int _maximum = 100;
        private Color _progressBarColor = Color.Empty;

        public VerticalProgressBar()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            // Alpha 0 makes the background fully transparent; this value is accepted only because
            // SupportsTransparentBackColor is enabled before it.
            BackColor = Color.FromArgb(0, SystemColors.MenuHighlight);
            AutoScaleMode = AutoScaleMode.Font;
            AutoScaleDimensions = new SizeF(6F, 13F);
        }

        public int Minimum
        {
            get { return _minimum; }
            set
            {
                // Raising Minimum past Maximum pulls Maximum up with it; e.g. Minimum 150 with
                // Maximum 100 leaves both at 150.
                if (value > _maximum)
                {
                    _maximum = value;
                }
                _minimum = value;
                Invalidate();
            }
        }

        public int Maximum
        {
            get { return _maximum; }
            set
            {
                // Lowering Maximum below Minimum pulls Minimum down with it, so the range never
                // inverts.
                if (value < _minimum)
                {
                    _minimum = value;
                }
                _maximum = value;
                Invalidate();
            }
        }

        public int Value
        {
            get { return _value; }
            set
            {
                // Clamps into the current range; e.g. setting 7 with Maximum 5 stores 5. Refresh
                // repaints immediately instead of only queueing a repaint.
                if (value < _minimum)
                {
                    _value = _minimum;
                }
                else if (value > _maximum)
                {
                    _value = _maximum;
                }
                else
                {
                    _value = value;
                }
                Refresh();
            }
        }

        public Color ProgressBarColor
        {
            get { return _progressBarColor; }
            set
            {
                _progressBarColor = value;
                Invalidate();
            }
        }

        public Rectangle ProgressRectangle
        {
            get
            {
                return new Rectangle(ClientRectangle.X, ClientRectangle.Y, ClientRectangle.Width,
                                     ClientRectangle.Height);
            }
        }

        /// <summary>
        /// Each entry is the Y pixel of a step's center; the array itself is stored, not copied.
        /// </summary>
        public void SetValueOffsets(int[] valueOffsets)
        {
            _valueOffsets = valueOffsets;
        }

        protected override void OnResize(EventArgs e)
        {
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Color firstColor = Color.FromArgb(52, 99, 152);
            Color secondColor = Color.FromArgb(218, 238, 238);
            int offset = 6;
            Rectangle progressRect = ProgressRectangle;
            if (_valueOffsets != null && _valueOffsets.Length > 0)
            {
                // Value is clamped to the array bounds, so a Value equal to the step count still
                // uses the last entry; e.g. offsets {16, 64, 112} with Value 3 picks 112.
                int verticalOffset = _valueOffsets[Math.Max(0, Math.Min(_value, _valueOffsets.Length - 1))];
                // The bar stops half the pointer height above the step position; e.g. 112 - 3 =
                // 109.
                progressRect.Height = (verticalOffset - (offset/2));
                if (_value >= 0)
                {
                    using (
                        LinearGradientBrush brush = new LinearGradientBrush(progressRect, firstColor, secondColor,
                                                                            LinearGradientMode.Vertical))
                    {
                        e.Graphics.PageUnit = GraphicsUnit.Pixel;
                        using (Pen p = new Pen(brush))
                        {
                            // A pen twice the bar width with a fine custom dash pattern, whose
                            // dash lengths are fractions of the pen width, paints a striped
                            // gradient fill rather than a thin outline.
                            p.Width = (progressRect.Width*2);
                            float[] dashValues = new float[] {0.15F, 0.1f};
                            p.DashPattern = dashValues;
                            p.DashStyle = DashStyle.Custom;
                            p.DashCap = DashCap.Flat;
                            e.Graphics.DrawRectangle(p, progressRect.X, progressRect.Y, progressRect.X,
                                                     progressRect.Height);
                        }
                    }
                }
                // Triangle pointer: its base spans the bar width at the bar's bottom and its tip
                // sits offset pixels lower; e.g. height 109 puts the base at Y 109 and the tip at
                // 115.
                using (SolidBrush brush = new SolidBrush(firstColor))
                {
                    Point p1 = new Point();
                    Point p2 = new Point();
                    Point p3 = new Point();
                    p1.X = progressRect.X;
                    p1.Y = progressRect.Height;
                    p2.X = (progressRect.X + progressRect.Width);
                    p2.Y = (progressRect.Height);
                    p3.X = (progressRect.X + progressRect.Width)/2;
                    p3.Y = (progressRect.Height + offset);
                    Point[] points = new Point[] {p1, p2, p3};
                    e.Graphics.FillPolygon(brush, points);
                }
            }
        }
    }
}
