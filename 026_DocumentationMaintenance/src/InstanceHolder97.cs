using System.Threading;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for mutex.Close().
    /// </summary>
    internal static class InstanceHolder97
    {
        public static void CloseMutex(Mutex mutex)
        {
            mutex.Close();
        }
    }
}
