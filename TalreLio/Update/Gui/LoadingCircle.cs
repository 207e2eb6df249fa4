using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TalreLio.Update.Gui
{
    /// <summary>
    /// A busy indicator: a circle of spokes, one of them highlighted, turning while Active.
    /// </summary>
    public class LoadingCircle : Control
    {
        public enum StylePresets
        {
            MacOSX,
        }

        private readonly Timer timer = new Timer();
        private int position;

        public LoadingCircle()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
            Color = Color.DarkGray;
            NumberSpoke = 12;
            InnerCircleRadius = 5;
            OuterCircleRadius = 11;
            SpokeThickness = 2;
            timer.Tick += delegate
            {
                position = (position + 1) % NumberSpoke;
                Invalidate();
            };
        }

        public bool Active
        {
            get { return timer.Enabled; }
            set { timer.Enabled = value; Invalidate(); }
        }

        public Color Color { get; set; }

        public int InnerCircleRadius { get; set; }

        public int OuterCircleRadius { get; set; }

        public int NumberSpoke { get; set; }

        public int SpokeThickness { get; set; }

        public int RotationSpeed
        {
            get { return timer.Interval; }
            set { timer.Interval = value; }
        }

        /// <summary>
        /// Sets the spoke count, radii and thickness of the preset.
        /// </summary>
        public StylePresets StylePreset
        {
            get { return StylePresets.MacOSX; }
            set
            {
                NumberSpoke = 12;
                SpokeThickness = 2;
                InnerCircleRadius = 5;
                OuterCircleRadius = 11;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (NumberSpoke <= 0)
            {
                return;
            }

            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            PointF center = new PointF(Width / 2f, Height / 2f);
            for (int i = 0; i < NumberSpoke; i++)
            {
                double angle = 2 * Math.PI * i / NumberSpoke;
                int age = (position - i + NumberSpoke) % NumberSpoke;
                int alpha = Active ? 255 - age * 200 / NumberSpoke : 60;
                using (Pen pen = new Pen(Color.FromArgb(alpha, Color), SpokeThickness))
                {
                    pen.StartCap = pen.EndCap = LineCap.Round;
                    e.Graphics.DrawLine(pen,
                        center.X + (float)(InnerCircleRadius * Math.Cos(angle)), center.Y + (float)(InnerCircleRadius * Math.Sin(angle)),
                        center.X + (float)(OuterCircleRadius * Math.Cos(angle)), center.Y + (float)(OuterCircleRadius * Math.Sin(angle)));
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                timer.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
