using System.Reflection;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Assembly.GetExecutingAssembly().Location.
    /// </summary>
    internal static class KestrelFerry
    {
        public static string GetLocation()
        {
            return Assembly.GetExecutingAssembly().Location;
        }
    }
}
