using System.Collections;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for list.Clear().
    /// </summary>
    internal static class Marker084
    {
        public static void Invoke(IList list)
        {
            list.Clear();
        }
    }
}
