using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for control.Text = text.
    /// </summary>
    internal static class SingletonHolder1453
    {
        public static void SetText(Control control, string text)
        {
            control.Text = text;
        }

        public static void Invoke(Control control, string text)
        {
            control.Text = text;
        }
    }
}
