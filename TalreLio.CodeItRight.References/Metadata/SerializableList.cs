/*
 * Collects custom attributes as SerializableValue entries and writes them out as a count followed
 * by each entry. The array constructor keeps only CustomAttribute elements whose AttributeType is
 * non-null and silently drops nulls and other objects. WriteTo writes nothing when given a null
 * writer.
 */
using System.IO;

namespace Metadata
{
    internal sealed class SerializableList : IBinaryWritable
    {
        private AttributeList items;

        public SerializableList()
        {
            items = new AttributeList();
        }

        public SerializableList(object[] values) : this()
        {
            if (values != null)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    CustomAttribute attribute = values[i] as CustomAttribute;
                    if (attribute != null && attribute.AttributeType() != null)
                    {
                        items.Add(new SerializableValue(values[i]));
                    }
                }
            }
        }

        public AttributeList Items
        {
            get { return items; }
        }

        /// <summary>
        /// The count goes out as a 4-byte unsigned integer, then each item writes itself in list
        /// order.
        /// </summary>
        public void WriteTo(BinaryWriter writer)
        {
            if (writer != null)
            {
                int count = items.Count;
                writer.Write((uint)count);
                for (int i = 0; i < count; i++)
                {
                    IBinaryWritable item = items[i];
                    item.WriteTo(writer);
                }
            }
        }
    }
}
