using System.Drawing;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Color.Transparent.
    /// </summary>
    internal static class InstanceHolder1052
    {
        public static Color GetValue()
        {
            return Color.Transparent;
        }
    }
}
