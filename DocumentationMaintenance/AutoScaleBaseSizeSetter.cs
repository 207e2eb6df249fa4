using System.Drawing;
using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for form.AutoScaleBaseSize = size.
    /// </summary>
    internal static class AutoScaleBaseSizeSetter
    {
        public static void SetAutoScaleBaseSize(Form form, Size size)
        {
        #pragma warning disable 618
            form.AutoScaleBaseSize = size;
        #pragma warning restore 618
        }
    }
}
