using System.Drawing;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for SystemColors.Window.
    /// </summary>
    internal static class SingletonHolder132
    {
        public static Color c9495450a44f85fef6ae7cb241984a67a()
        {
            return SystemColors.Window;
        }
    }
}
