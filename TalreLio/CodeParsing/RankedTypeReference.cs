/*
 * Describes a return type by name, array dimensions and pointer level, stored exactly as passed.
 */
namespace CodeParsing
{
	internal sealed class RankedTypeReference : ReturnTypeBase
	{
		public RankedTypeReference(string name, int[] arrayDimensions, int pointerLevel)
		{
			FullNameText = name;
			ArrayDimensions = arrayDimensions;
			PointerLevel = pointerLevel;
		}
	}
}
