using System.Text;

namespace App.Analysis
{
    /// <summary>
    /// A framework call the registration tool makes through this holder.
    /// </summary>
    internal static class BuilderHolder
    {
        internal static StringBuilder Invoke(string value)
        {
            return new StringBuilder(value);
        }
    }
}
