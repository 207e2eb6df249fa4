using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for control.Padding = padding.
    /// </summary>
    internal static class SingletonHolder1375
    {
        public static void SetPadding(Control control, Padding padding)
        {
            control.Padding = padding;
        }
    }
}
