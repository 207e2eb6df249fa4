using System;
using System.Reflection;

namespace App.Analysis
{
    /// <summary>
    /// A framework call the registration tool makes through this holder.
    /// </summary>
    internal static class VersionHolder
    {
        internal static Version Invoke(AssemblyName name)
        {
            return name.Version;
        }
    }
}
