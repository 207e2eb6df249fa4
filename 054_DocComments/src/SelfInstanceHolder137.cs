using System;
using System.Reflection;

namespace DocComments
{
    /// <summary>
    /// Stands for name.Version.
    /// </summary>
    internal static class SelfInstanceHolder137
    {
        public static Version CallVirtual(AssemblyName name)
        {
            return name.Version;
        }
    }
}
