using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Array.Copy(source, destination, length).
    /// </summary>
    internal static class Holder0912
    {
        public static void CopyArray(Array source, Array destination, int length)
        {
            Array.Copy(source, destination, length);
        }
    }
}
