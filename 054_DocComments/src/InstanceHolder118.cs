using System.Threading;

namespace DocComments
{
    /// <summary>
    /// Stands for mutex.Close().
    /// </summary>
    internal static class InstanceHolder118
    {
        public static void CallVirtual(Mutex mutex)
        {
            mutex.Close();
        }
    }
}
