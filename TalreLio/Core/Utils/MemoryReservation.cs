using System;
using System.Runtime;

namespace TalreLio.Core.Utils
{
    /// <summary>
    /// Creates the MemoryFailPoint a large read checks its memory with. Mono's runtime does not
    /// implement MemoryFailPoint; there no check is made and null is returned.
    /// </summary>
    public static class MemoryReservation
    {
        public static MemoryFailPoint Reserve(int sizeInMegabytes)
        {
            try
            {
                return new MemoryFailPoint(sizeInMegabytes);
            }
            catch (NotImplementedException)
            {
                return null;
            }
        }
    }
}
