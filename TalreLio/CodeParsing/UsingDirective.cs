/*
 * Models one using directive: its region, compilation unit and enclosing namespace go into fields
 * it inherits, and each imported name becomes a UsingMember with the given parent.
 */
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
	sealed class UsingDirective:UsingScopeBase
	{
		public UsingDirective(IRegion region, ICompilationUnit parentCompilationUnit, INamespaceDeclaration parentNamespaceDeclaration)
		{
			this.namespaceDeclaration = parentNamespaceDeclaration;
			this.region = region;
			this.compilationUnit = parentCompilationUnit;
		}
		
		public override IUsing EmptyClone()
		{
			// The clone has no region, compilation unit or namespace; all three are null.
			return new UsingDirective(null,null,null);
		}
		
		public override IUsingMember GetUsingMember(IUsing parent, string fullQualifiedName)
		{
			return new UsingMember(parent,fullQualifiedName);
		}
	}
}
