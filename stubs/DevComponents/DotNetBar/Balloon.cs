// Stand-in for DevComponents.DotNetBar.Balloon (DotNetBar, not served by any registry): a borderless, topmost alert form
// that closes itself after AutoCloseTimeOut seconds when AutoClose is set.
namespace DevComponents.DotNetBar
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    public class Balloon : Form
    {
        private Timer closeTimer;

        private bool withoutActivation;

        public Balloon()
        {
            this.FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.StartPosition = FormStartPosition.Manual;
        }

        public bool AutoClose { get; set; }

        /// <summary>Seconds the balloon stays before it closes itself.</summary>
        public int AutoCloseTimeOut { get; set; }

        public eAlertAnimation AlertAnimation { get; set; }

        public int AlertAnimationDuration { get; set; }

        public Image CloseButtonNormal { get; set; }

        public Image CloseButtonHot { get; set; }

        public Image CloseButtonPressed { get; set; }

        public Font CaptionFont { get; set; }

        public eBallonStyle Style { get; set; }

        public Color BorderColor { get; set; }

        public Color BackColor2 { get; set; }

        protected override bool ShowWithoutActivation
        {
            get { return this.withoutActivation; }
        }

        /// <summary>Shows the balloon; without <paramref name="balloonFocus"/> it does not take the focus.</summary>
        public void Show(bool balloonFocus)
        {
            this.withoutActivation = !balloonFocus;
            this.Show();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (this.AutoClose && this.AutoCloseTimeOut > 0)
            {
                this.closeTimer = new Timer { Interval = this.AutoCloseTimeOut * 1000 };
                this.closeTimer.Tick += (sender, args) => { this.closeTimer.Stop(); this.Close(); };
                this.closeTimer.Start();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!this.BorderColor.IsEmpty)
            {
                using (Pen pen = new Pen(this.BorderColor))
                {
                    e.Graphics.DrawRectangle(pen, 0, 0, this.ClientSize.Width - 1, this.ClientSize.Height - 1);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.closeTimer != null)
            {
                this.closeTimer.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
