using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for control.Visible = visible.
    /// </summary>
    internal static class SelfHolder001
    {
        public static void SetVisible(Control control, bool visible)
        {
            control.Visible = visible;
        }

        public static void Apply(Control control, bool visible)
        {
            control.Visible = visible;
        }

        public static void Invoke(Control control, bool visible)
        {
            control.Visible = visible;
        }
    }
}
