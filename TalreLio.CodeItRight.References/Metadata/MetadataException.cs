using System;

namespace Metadata
{
    /// <summary>
    /// The reader's own error: the file is not an assembly it can read, or asks for what it cannot
    /// do (the message is an ERROR code, with the name concerned where there is one).
    /// </summary>
    [Serializable]
    internal sealed class MetadataException : Exception
    {
        public MetadataException(string message)
            : base(message)
        {
        }
    }
}
