// Stand-in for DevComponents.DotNetBar.SuperTooltip (DotNetBar, not served by any registry), continued: whether the
// tooltips show, and the font of their bodies (the documentation package's option pages set both).
namespace DevComponents.DotNetBar
{
    using System.Drawing;

    public partial class SuperTooltip
    {
        public bool Enabled
        {
            get { return toolTip.Active; }
            set { toolTip.Active = value; }
        }

        public Font BodyFont { get; set; }
    }
}
