using System.Diagnostics;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new ProcessStartInfo().
    /// </summary>
    internal static class Marker021
    {
        public static ProcessStartInfo CreateStartInfo()
        {
            return new ProcessStartInfo();
        }

        public static ProcessStartInfo Create()
        {
            return new ProcessStartInfo();
        }
    }
}
