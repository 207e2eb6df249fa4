using System.Text;

namespace App.Analysis
{
    /// <summary>
    /// A framework call the registration tool makes through this holder.
    /// </summary>
    internal static class SingletonHolder133
    {
        internal static StringBuilder Invoke(int capacity)
        {
            return new StringBuilder(capacity);
        }
    }
}
