using System;

namespace App.Analysis
{
    /// <summary>
    /// A framework call the registration tool makes through this holder.
    /// </summary>
    internal static class SingletonHolder013
    {
        internal static int Invoke(Version version)
        {
            return version.Major;
        }
    }
}
