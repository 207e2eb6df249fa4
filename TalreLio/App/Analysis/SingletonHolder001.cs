using System;

namespace App.Analysis
{
    /// <summary>
    /// A framework call the registration tool makes through this holder.
    /// </summary>
    internal static class SingletonHolder001
    {
        internal static IntPtr Invoke(int value)
        {
            return new IntPtr(value);
        }
    }
}
