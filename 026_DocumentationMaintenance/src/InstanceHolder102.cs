using System.Drawing;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for SystemColors.Control.
    /// </summary>
    internal static class InstanceHolder102
    {
        public static Color GetValue()
        {
            return SystemColors.Control;
        }
    }
}
