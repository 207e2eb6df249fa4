// Stand-in for DevComponents.DotNetBar.SuperTooltipInfo (DotNetBar, not served by any registry), continued: the size a
// tooltip starts at and the largest it grows to (the documentation package's option pages set them).
namespace DevComponents.DotNetBar
{
    using System.Drawing;

    public partial class SuperTooltipInfo
    {
        public Size DefaultTooltipSize { get; set; }

        public Size MaxSize { get; set; }
    }
}
