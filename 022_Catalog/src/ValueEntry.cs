/*
 * Holds the text form of one value, which is empty unless a non-null value is supplied, and writes
 * that text to a binary writer.
 */
using Catalog;
using System.IO;

namespace Catalog
{
	internal sealed class ValueEntry : IBinaryWritable
	{
		#region Constructors (2)

		public ValueEntry()
		{
			text = string.Empty;
		}
		public ValueEntry(object value)
			: this()
		{
			if (value != null)
			{
				// An attribute is passed to GetText typed as CustomAttribute, and any other value
				// is passed as object.
				CustomAttribute attribute = value as CustomAttribute;
				if (attribute != null)
				{
					text = InstanceHolder13.GetText(attribute);
				}
				else
				{
					text = InstanceHolder13.GetText(value);
				}
			}
		}

		#endregion Constructors

		#region Public Methods (1)

		public void WriteTo(BinaryWriter writer)
		{
			// A null writer writes nothing.
			if (writer != null)
			{
				WillowHolder.Write(writer, text);
			}
		}

		#endregion Public Methods

		#region Fields (1)

		private string text;

		#endregion Fields

	}
}
