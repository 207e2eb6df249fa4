/*
 * Stores the given qualified name as the full name of a ReflectionNamespace entry.
 */
namespace CodeParsing
{
	internal sealed class NamedTypeReference : ReflectionNamespace
	{
		public NamedTypeReference(string qualifiedName)
		{
			FullyQualifiedName = qualifiedName;
		}
	}
}
