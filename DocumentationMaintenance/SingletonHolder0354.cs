using System.Drawing;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for font.Size.
    /// </summary>
    internal static class SingletonHolder0354
    {
        public static float GetSize(Font font)
        {
            return font.Size;
        }
    }
}
