/*
 * Models a namespace as a tree through its settable ParentNamespace and its InnerNamespaces,
 * together with its inner types and a ProjectDictionary. The search methods take a name and a
 * case-sensitivity flag, and WriteReflectionInfo emits XML.
 */
using System.Xml;

namespace TalreLio.CodeObjectModel.Reflection
{
  public interface INamespace
  {
    string FullyQualifiedName { get; set; }
    string Name { get; }
    INamespace ParentNamespace { get; set; }
    NamespaceCollection InnerNamespaces { get; }
    ClassBaseListDictionary InnerTypes { get; }
    ProjectDictionary Projects { get; }
    string ReflectionName { get; }
    bool HasExtensionMethods { get; set; }

    MethodCollection SearchExtensionMethod(string methodName, bool isCaseSensitive);
    IMember SearchModuleMember(string memberName, bool isCaseSensitive);
    IType SearchModuleType(string memberName, bool isCaseSensitive);

    void WriteReflectionInfo(HelpFileNamingMethod method, XmlWriter writer);
  }
}
