using System;
using System.Runtime.InteropServices;

namespace TalreLio.Core.Utils
{
    /// <summary>
    /// Finds the file of an assembly in the global assembly cache by its display name.
    /// </summary>
    internal static class AssemblyCacheLookup
    {
        /// <summary>
        /// Returns the cached file of the assembly, or null when the cache does not hold it.
        /// With throwOnError a failed query throws instead of returning null.
        /// </summary>
        public static string GetAssemblyPath(string assemblyName, bool throwOnError)
        {
            try
            {
                IAssemblyCache assemblyCache;
                Marshal.ThrowExceptionForHR(Fusion.CreateAssemblyCache(out assemblyCache, 0));
                AssemblyInfoStruct info = new AssemblyInfoStruct();
                info.cchBuf = 1024;
                info.currentAssemblyPath = new string('\0', info.cchBuf);
                Marshal.ThrowExceptionForHR(assemblyCache.QueryAssemblyInfo(0, assemblyName, ref info));
                string path = info.currentAssemblyPath.TrimEnd('\0');
                return path.Length > 0 ? path : null;
            }
            catch (Exception)
            {
                if (throwOnError)
                {
                    throw;
                }
                return null;
            }
        }
    }
}
