using System.Drawing;
using DevComponents.DotNetBar;

namespace DocComments
{
    /// <summary>
    /// Stands for tooltipInfo.CustomSize = size.
    /// </summary>
    internal static class SharedHolder048
    {
        public static void Invoke(SuperTooltipInfo tooltipInfo, Size size)
        {
            tooltipInfo.CustomSize = size;
        }
    }
}
