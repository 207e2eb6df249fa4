using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for listBox.FormattingEnabled = value.
    /// </summary>
    internal static class Holder016
    {
        public static void c0012a3cfd6f80130a0508007ae497b4b(ListBox listBox, bool value)
        {
            listBox.FormattingEnabled = value;
        }
    }
}
