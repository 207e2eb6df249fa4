using System;
using System.Runtime.InteropServices;

namespace TalreLio.Core.Utils
{
    /// <summary>
    /// FUSION_INSTALL_REFERENCE of fusion.dll: who holds an assembly in the cache.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct InstallReferenceStruct
    {
        public uint cbSize;
        public uint dwFlags;
        public Guid guidScheme;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string szIdentifier;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string szNonCannonicalData;
    }
}
