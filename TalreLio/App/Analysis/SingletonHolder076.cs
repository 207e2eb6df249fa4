using System.Text;

namespace App.Analysis
{
    /// <summary>
    /// A framework call the registration tool makes through this holder.
    /// </summary>
    internal static class SingletonHolder076
    {
        internal static int Call(StringBuilder builder)
        {
            return builder.Capacity;
        }
    }
}
