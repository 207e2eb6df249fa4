/*
 * Describes one namespace declaration in a compilation unit, nested through
 * ParentNamespaceDeclaration and NamespaceDeclarations, with its IUsing and a Hashtable of
 * resolved types. From this declaration it looks up namespaces, namespace members, types,
 * delegates, enums, module members and extension methods. Each lookup takes a case-sensitivity
 * flag, and most also take throwException. GetTypesFromImports returns the types brought in by
 * imports, and WriteReflectionInfo emits XML.
 */
using System.Xml;
using System.Collections;

namespace TalreLio.CodeObjectModel.Reflection
{
  public interface INamespaceDeclaration: IClassContent, IDeclarationIdentifiers, IScope
  {
    IProjectFile ProjectFile { get; }
    IUsing Using { get; set; }
    INamespaceDeclaration ParentNamespaceDeclaration { get; }
    NamespaceDeclarationCollection NamespaceDeclarations { get; }
    ICompilationUnit Unit { get; }
    Hashtable ResolvedTypesCache { get; }

    INamespace GetNamespace(bool isCaseSensitive);

    MethodCollection SearchExtensionMethod(string methodName, bool isCaseSensitive);

    IMember SearchModuleMember(string memberName, bool isCaseSensitive, bool throwException);
    IType SearchModuleType(string memberName, bool isCaseSensitive, bool throwException);

    IClassBase SearchNamespaceMember(string identifierName, bool isCaseSensitive, bool throwException);
    INamespace SearchNamespace(string identifierName, bool isCaseSensitive);

    IClassBase SearchType(string baseTypeName, bool classInterfaceOnly, bool isCaseSensitive, bool throwException);

    IClassBase SearchDelegate(string baseTypeName, bool isCaseSensitive, bool throwException);

    IClassBase SearchEnum(string baseTypeName, bool isCaseSensitive, bool throwException);

    ClassBaseCollection GetTypesFromImports();

    void WriteReflectionInfo(HelpFileNamingMethod method, XmlWriter writer);
  }
}
