using System;

namespace TalreLio.Core.Utils
{
    /// <summary>
    /// Which cache fusion.dll enumerates.
    /// </summary>
    [Flags]
    public enum AssemblyCacheType
    {
        ASM_CACHE_ZAP = 0x1,
        ASM_CACHE_GAC = 0x2,
        ASM_CACHE_DOWNLOAD = 0x4
    }
}
