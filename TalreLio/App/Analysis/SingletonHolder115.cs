using System.Text;

namespace App.Analysis
{
    /// <summary>
    /// A framework call the registration tool makes through this holder.
    /// </summary>
    internal static class SingletonHolder115
    {
        internal static Encoding Invoke(string name)
        {
            return Encoding.GetEncoding(name);
        }
    }
}
