using System.Drawing;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for SystemColors.Window.
    /// </summary>
    internal static class ValueHolder17
    {
        public static Color Get()
        {
            return SystemColors.Window;
        }
    }
}
