// Stand-in for Infragistics.Win.Misc.UltraButton (Infragistics NetAdvantage, not served by any registry): a Button that shows its Appearance.
namespace Infragistics.Win.Misc
{
    using System.Drawing;
    using System.Windows.Forms;
    using Infragistics.Win;
    using Appearance = Infragistics.Win.Appearance;

    public class UltraButton : Button
    {
        private Appearance appearance = new Appearance();

        public Appearance Appearance
        {
            get { return this.appearance; }
            set { this.appearance = value ?? new Appearance(); this.Invalidate(); }
        }

        public Appearance HotTrackAppearance { get; set; } = new Appearance();

        public UIElementButtonStyle ButtonStyle { get; set; }

        public bool UseAppStyling { get; set; } = true;

        public string StyleSetName { get; set; }

        public bool ShowFocusRect { get; set; } = true;

        public bool ShowOutline { get; set; } = true;

        public bool AcceptsFocus { get; set; } = true;

        public bool Selectable
        {
            get { return this.GetStyle(ControlStyles.Selectable); }
            set { this.SetStyle(ControlStyles.Selectable, value); }
        }

        public DefaultableBoolean UseOsThemes { get; set; }

        public string StyleLibraryName { get; set; }

        public IUIElementDrawFilter DrawFilter { get; set; }

        public Size ImageSize { get; set; } = new Size(16, 16);

        public Color BackColorInternal
        {
            get { return this.BackColor; }
            set { this.BackColor = value; }
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            this.appearance.ApplyTo(this);
            base.OnPaint(pevent);
        }
    }
}
