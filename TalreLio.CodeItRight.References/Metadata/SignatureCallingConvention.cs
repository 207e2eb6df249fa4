using System;

namespace Metadata
{
    /// <summary>
    /// The calling convention byte of a signature a generic parameter type was read from.
    /// </summary>
    internal enum SignatureCallingConvention : uint
    {
    }
}
