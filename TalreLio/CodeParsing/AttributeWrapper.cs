/*
 * Holds one attribute as its name string, taken from the object's ToString() or read as a
 * BinaryReader string, and written back as a single string.
 */
using System.IO;

using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{	
	internal sealed class AttributeWrapper : AttributeBase
	{
		public AttributeWrapper(object attribute)
		{
			if (attribute != null)
			{
				name = attribute.ToString();
			}
		}

		public AttributeWrapper(BinaryReader reader)
		{
			if (reader != null)
			{
				name = reader.ReadString();
			}
		}

		public void Serialize9(BinaryWriter writer)
		{
			if (writer != null)
			{
				writer.Write(name);
			}
		}
	}
}
