using System.Drawing;
using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for control.AutoScaleDimensions = dimensions.
    /// </summary>
    internal static class OptionGroup29
    {
        public static void SetAutoScaleDimensions(ContainerControl control, SizeF dimensions)
        {
            control.AutoScaleDimensions = dimensions;
        }
    }
}
