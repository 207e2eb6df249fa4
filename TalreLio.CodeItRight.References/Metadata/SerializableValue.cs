/*
 * Wraps an object's ToString text and writes it as one length-prefixed string through
 * BinaryWriter.
 */
using System.IO;

namespace Metadata
{
    internal sealed class SerializableValue : IBinaryWritable
    {
        private string value;

        public SerializableValue()
        {
            value = string.Empty;
        }

        /// <summary>
        /// A null source keeps the empty string from the default constructor, so WriteTo still
        /// emits an empty string.
        /// </summary>
        public SerializableValue(object source) : this()
        {
            if (source != null)
            {
                CustomAttribute attribute = source as CustomAttribute;
                if (attribute != null)
                {
                    value = attribute.ToString();
                    return;
                }
                value = source.ToString();
            }
        }

        public void WriteTo(BinaryWriter writer)
        {
            if (writer != null)
            {
                writer.Write(value);
            }
        }
    }
}
