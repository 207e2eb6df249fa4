using System.Text;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new StringBuilder().
    /// </summary>
    internal static class HealthCheckEndpoint
    {
        public static StringBuilder Create2()
        {
            return new StringBuilder();
        }
    }
}
