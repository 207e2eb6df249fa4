using System.Threading;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new Mutex(initiallyOwned, name, out createdNew).
    /// </summary>
    internal static class SingletonHolder1094
    {
        public static Mutex CreateMutex(bool initiallyOwned, string name, ref bool createdNew)
        {
            return new Mutex(initiallyOwned, name, out createdNew);
        }
    }
}
