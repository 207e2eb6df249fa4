using System.Threading;

namespace DocComments
{
    /// <summary>
    /// Stands for mutex.ReleaseMutex().
    /// </summary>
    internal static class Holder087
    {
        public static void CallVirtual(Mutex mutex)
        {
            mutex.ReleaseMutex();
        }
    }
}
