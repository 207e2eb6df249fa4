/*
 * Asks UsingHelper whether a namespace is already present in a project file, starting from its
 * root namespace declaration. The region and import are passed by reference so the helper can hand
 * them back.
 */
namespace TalreLio.CodeItRight.Sdk.Core.Utils
{
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Refactoring.Utils;

    public sealed class UsingHelperProxy
	{
		private UsingHelperProxy()
		{
        }

        public static bool IsNamespaceExistInProjectFile(INamespaceDeclaration rootNamespaceDeclaration,
            string searchedNamespaceName, ITypeDeclaration typeDeclaration, IProjectFile projectFile, 
            ref IRegion region, ref IUsing import)
        {
            return UsingHelper.IsNamespaceExistInProjectFile(rootNamespaceDeclaration, searchedNamespaceName,
                typeDeclaration, projectFile, ref region, ref import);
        }
	}
}
