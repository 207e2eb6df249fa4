/*
 * Models a generic type parameter tied to its owning parameter list. Serialize writes only the
 * name string, which the reader constructor reads back into the same field.
 */
namespace CodeParsing
{
	using System.IO;
	using TalreLio.CodeObjectModel.Reflection;
	internal sealed class TypeParameter : TypeBase, ITypeParameter, IClassBase, IDecoration, System.IComparable, IType, IClassContent
	{
		public TypeParameter()
		{
		}

		public TypeParameter(ITypeParameters owner, BinaryReader reader)
		{
			typeParameters = owner;
			if (reader != null)
			{
				qualifiedName = reader.ReadString();
			}
		}

		public void Serialize(BinaryWriter writer)
		{
			if (writer != null)
			{
				writer.Write(qualifiedName);
			}
		}
	}
}
