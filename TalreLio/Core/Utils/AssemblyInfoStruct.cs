using System.Runtime.InteropServices;

namespace TalreLio.Core.Utils
{
    /// <summary>
    /// ASSEMBLY_INFO of fusion.dll: the path of a cached assembly, in a buffer of cchBuf
    /// characters.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct AssemblyInfoStruct
    {
        public int cbAssemblyInfo;
        public int assemblyFlags;
        public long assemblySizeInKB;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string currentAssemblyPath;
        public int cchBuf;
    }
}
