using System.Diagnostics;

namespace App.Analysis
{
    /// <summary>
    /// A framework call the registration tool makes through this holder.
    /// </summary>
    internal static class DispatcherHolder
    {
        internal static void Invoke(int hr)
        {
            Trace.WriteLine(hr);
        }
    }
}
