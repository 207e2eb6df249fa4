/*
 * Collects the custom attributes with non-null values from an object array as value entries. It
 * writes them to a binary writer as an unsigned count followed by each entry in list order.
 */
using Catalog;
using System.IO;

namespace Catalog
{
	internal sealed class EntryCollection : IBinaryWritable
	{
		#region Constructors (2)

		public EntryCollection()
		{
			entries = new AttributeList();
		}
		public EntryCollection(object[] values)
			: this()
		{
			if (values != null)
			{
				int length = values.Length;
				for (int index = 0; index < length; index++)
				{
					CustomAttribute attribute = values[index] as CustomAttribute;
					if (attribute != null)
					{
						// Attributes whose GetValue is null are skipped. For example, three
						// attributes with one null value yield two entries, and anything that is
						// not an attribute is ignored.
						if (attribute.GetValue() != null)
						{
							entries.Add(new ValueEntry(values[index]));
						}
					}
				}
			}
		}

		#endregion Constructors

		#region Public Methods (2)

		public void WriteTo(BinaryWriter writer)
		{
			// A null writer makes this a no-op, so nothing is written at all.
			if (writer != null)
			{
				int count = entries.GetCount();
				ValueHolder42.Write(writer, (uint) count);
				for (int index = 0; index < count; index++)
				{
					entries.GetAt(index).WriteTo(writer);
				}
			}
		}
		[System.Runtime.CompilerServices.SpecialName]
		public AttributeList GetEntries()
		{
			return entries;
		}

		#endregion Public Methods

		#region Fields (1)

		private AttributeList entries;

		#endregion Fields

	}
}
