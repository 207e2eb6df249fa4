using System.Threading;

namespace DocComments
{
    /// <summary>
    /// Stands for new Mutex(initiallyOwned, name, out createdNew).
    /// </summary>
    internal static class SelfHolder26
    {
        public static Mutex Call(bool initiallyOwned, string name, ref bool createdNew)
        {
            return new Mutex(initiallyOwned, name, out createdNew);
        }
    }
}
