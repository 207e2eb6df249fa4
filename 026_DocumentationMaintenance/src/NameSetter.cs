using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for control.Name = name.
    /// </summary>
    internal static class NameSetter
    {
        public static void SetName(Control control, string name)
        {
            control.Name = name;
        }

        public static void SetFormName(Control control, string name)
        {
            control.Name = name;
        }
    }
}
