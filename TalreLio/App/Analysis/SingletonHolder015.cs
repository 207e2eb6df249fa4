using System.Text;

namespace App.Analysis
{
    /// <summary>
    /// A framework call the registration tool makes through this holder.
    /// </summary>
    internal static class SingletonHolder015
    {
        internal static StringBuilder Call(StringBuilder builder, string value)
        {
            return builder.Append(value);
        }
    }
}
