// Stand-in for Infragistics.Win.Appearance (Infragistics NetAdvantage, not served by any registry): colours, image, alignment and font of an element.
namespace Infragistics.Win
{
    using System.Drawing;
    using System.Windows.Forms;

    public partial class Appearance : AppearanceBase
    {
        public Appearance()
        {
            this.BackColor = Color.Empty;
            this.ForeColor = Color.Empty;
            this.BorderColor = Color.Empty;
            this.FontData = new FontData();
        }

        public Color ForeColorDisabled { get; set; }

        /// <summary>Base colour of a 3-D border.</summary>
        public Color BorderColor3DBase { get; set; }

        public object Image { get; set; }

        public HAlign TextHAlign { get; set; }

        /// <summary>The text alignment under its name (as the designer writes it).</summary>
        public string TextHAlignAsString
        {
            get { return this.TextHAlign.ToString(); }
            set { this.TextHAlign = (HAlign)System.Enum.Parse(typeof(HAlign), value); }
        }

        public VAlign TextVAlign { get; set; }

        /// <summary>The vertical text alignment under its name (as the designer writes it).</summary>
        public string TextVAlignAsString
        {
            get { return this.TextVAlign.ToString(); }
            set { this.TextVAlign = (VAlign)System.Enum.Parse(typeof(VAlign), value); }
        }

        public HAlign ImageHAlign { get; set; }

        public VAlign ImageVAlign { get; set; }

        public Alpha ThemedElementAlpha { get; set; }

        public Alpha ImageBackgroundAlpha { get; set; }

        public Alpha ImageAlpha { get; set; }

        public TextTrimming TextTrimming { get; set; }

        public GradientAlignment BackGradientAlignment { get; set; }

        /// <summary>Whether these settings win over the application's style resources.</summary>
        public bool ForceApplyResources { get; set; }

        /// <summary>The mouse pointer over the element, or null for the control's own.</summary>
        public Cursor Cursor { get; set; }

        public GradientStyle BackGradientStyle { get; set; }

        public FontData FontData { get; private set; }

        public void ResetBackColor()
        {
            this.BackColor = Color.Empty;
        }

        /// <summary>Shows these settings on <paramref name="control"/> (called before it paints); settings left empty keep the control's own.</summary>
        public void ApplyTo(Control control)
        {
            if (!this.BackColor.IsEmpty && !(control is TextBoxBase && (this.BackColorAlpha == Alpha.Transparent || this.BackColor.A < 255)))
            {
                control.BackColor = this.BackColorAlpha == Alpha.Transparent ? Color.Transparent : this.BackColor;
            }

            if (!this.ForeColor.IsEmpty)
            {
                control.ForeColor = this.ForeColor;
            }

            if (this.FontData.Bold != DefaultableBoolean.Default || this.FontData.Underline != DefaultableBoolean.Default || this.FontData.Strikeout != DefaultableBoolean.Default || this.FontData.Name != null || this.FontData.SizeInPoints > 0)
            {
                control.Font = this.FontData.ApplyTo(control.Font);
            }

            ButtonBase button = control as ButtonBase;
            if (button != null && this.Image is Image)
            {
                button.Image = (Image)this.Image;
            }

            Label label = control as Label;
            if (label != null && this.Image is Image)
            {
                label.Image = (Image)this.Image;
            }
        }
    }
}
