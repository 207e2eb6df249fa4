using System;
using System.Runtime;

namespace CodeParsing
{
    /// <summary>
    /// Reserves memory before a parse, as MemoryFailPoint does. Mono has no memory gate (its
    /// MemoryFailPoint throws NotImplementedException); there nothing is reserved and null is
    /// returned, which a using block accepts.
    /// </summary>
    internal static class MemoryGate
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
