using System.Text;

namespace App.Analysis
{
    /// <summary>
    /// A framework call the registration tool makes through this holder.
    /// </summary>
    internal static class SingletonHolder081
    {
        internal static StringBuilder Invoke()
        {
            return new StringBuilder();
        }
    }
}
