/*
 * A ClassModel known only by its fully qualified name. The second constructor also ties it to a
 * parsed unit with one declaration spanning bodyRegion, and takes its parent type from
 * parent.Parent, so parent must be non-null.
 */
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
	internal sealed class ReferencedClass : ClassModel
	{
		public ReferencedClass(string name) : base ()
		{
			FullyQualifiedName = name;
		}

		public ReferencedClass(string name, ITypeDeclaration parent, ICompilationUnit parsedFile, IRegion bodyRegion) : base()
		{
			TypeDeclarationModel cls = new TypeDeclarationModel(parsedFile, this);
			cls.Region = bodyRegion;
			Declarations.Add(cls);
			ParentType = parent.Parent;
			Unit  = parsedFile;
			FullyQualifiedName = name;
		}
	}
}
