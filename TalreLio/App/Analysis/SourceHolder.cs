using System;
using System.Reflection;

namespace App.Analysis
{
    /// <summary>
    /// A framework call the registration tool makes through this holder.
    /// </summary>
    internal static class SourceHolder
    {
        internal static Version Call(AssemblyName name)
        {
            return name.Version;
        }
    }
}
