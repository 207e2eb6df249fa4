using System;

namespace App.Analysis
{
    /// <summary>
    /// A framework call the registration tool makes through this holder.
    /// </summary>
    internal static class VersionPartHolder
    {
        internal static int Invoke(Version version)
        {
            return version.Minor;
        }
    }
}
