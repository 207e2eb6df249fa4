using System.Threading;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Thread.Sleep(milliseconds).
    /// </summary>
    internal static class ThreadSleeper
    {
        public static void Sleep(int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }
    }
}
