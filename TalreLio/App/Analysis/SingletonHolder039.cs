using System.Diagnostics;

namespace App.Analysis
{
    /// <summary>
    /// A framework call the registration tool makes through this holder.
    /// </summary>
    internal static class SingletonHolder039
    {
        internal static void Invoke(string message)
        {
            Trace.WriteLine(message);
        }
    }
}
