// Stand-in for Infragistics.Win.Misc.UltraPanel (Infragistics NetAdvantage, not served by any registry): a Panel whose children sit in its ClientArea.
namespace Infragistics.Win.Misc
{
    using System.Windows.Forms;
    using Infragistics.Win;

    public partial class UltraPanel : Panel
    {
        public UltraPanel()
        {
            this.ClientArea = new Panel { Dock = DockStyle.Fill };
            this.Controls.Add(this.ClientArea);
        }

        public Panel ClientArea { get; private set; }

        public string StyleSetName { get; set; }

        public new UIElementBorderStyle BorderStyle
        {
            get { return base.BorderStyle == System.Windows.Forms.BorderStyle.None ? UIElementBorderStyle.None : UIElementBorderStyle.Solid; }
            set { base.BorderStyle = value == UIElementBorderStyle.None || value == UIElementBorderStyle.Default ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle; }
        }
    }
}
