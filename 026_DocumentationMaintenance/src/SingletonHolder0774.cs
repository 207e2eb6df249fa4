using System.Diagnostics;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for process.Start().
    /// </summary>
    internal static class SingletonHolder0774
    {
        public static bool Start(Process process)
        {
            return process.Start();
        }
    }
}
