using System.Collections;
using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for list.AddRange(controls).
    /// </summary>
    internal static class ControlContainer
    {
        public static void Invoke(ArrayList list, Control[] controls)
        {
            list.AddRange(controls);
        }
    }
}
