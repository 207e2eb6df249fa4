using System.Text;

namespace App.Analysis
{
    /// <summary>
    /// A framework call the registration tool makes through this holder.
    /// </summary>
    internal static class SingletonHolder044
    {
        internal static Encoding Invoke()
        {
            return Encoding.UTF8;
        }
    }
}
