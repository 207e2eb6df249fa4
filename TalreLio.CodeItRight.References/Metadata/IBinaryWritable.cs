using System.IO;

namespace Metadata
{
    /// <summary>
    /// A node of the data file: writes itself with the binary writer.
    /// </summary>
    internal interface IBinaryWritable
    {
        void WriteTo(BinaryWriter writer);
    }
}
