// Stand-in for DevComponents.DotNetBar.SuperTooltip (DotNetBar, not served by any registry): a component showing a
// control's SuperTooltipInfo as its tooltip (on the Windows Forms ToolTip, the info's texts a line each).
namespace DevComponents.DotNetBar
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public partial class SuperTooltip : Component
    {
        private readonly ToolTip toolTip = new ToolTip();

        public SuperTooltip()
        {
        }

        public SuperTooltip(IContainer container)
        {
            container.Add(this);
        }

        public bool AntiAlias { get; set; }

        public Font DefaultFont { get; set; }

        public string LicenseKey { get; set; }

        public bool PositionBelowControl { get; set; }

        public bool PositionBelowMouse { get; set; }

        public void SetSuperTooltip(Control control, SuperTooltipInfo info)
        {
            toolTip.SetToolTip(control, info == null ? null : info.ToString());
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                toolTip.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
