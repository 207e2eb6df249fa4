using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for control.SuspendLayout().
    /// </summary>
    internal static class SingletonHolder1145
    {
        public static void SuspendControlLayout(Control control)
        {
            control.SuspendLayout();
        }

        public static void SuspendFormLayout(Control control)
        {
            control.SuspendLayout();
        }

        public static void Suspend(Control control)
        {
            control.SuspendLayout();
        }
    }
}
