/*
 * Collects what an implementing member exposes: where it sits (modifier and declaration regions,
 * project file, compilation unit, parent type), what it contains (identifiers, literals, anonymous
 * methods, local functions), and how it maps onto interfaces through ImplementInterfaceMembers and
 * ExplicitDeclarationInterfaceType. Its base interfaces add a return type, a region and
 * comparison. It also declares cleanup, serialization, a line-of-code count and XML output of
 * reflection info.
 */
using System;
using System.Xml;
using System.Collections;

namespace TalreLio.CodeObjectModel.Reflection
{
  public interface IMember: IDecoration, IComparable, IClassContent, IReturnTypeContent, IDeclarationIdentifier, IScope
  {
    IRegion ModifiersRegion { get; }
    IProjectFile ProjectFile { get; }
    IRegion DeclarationRegion { get; }
    ICompilationUnit Unit { get; }
    IdentifierCollection Identifiers { get; }
    LiteralCollection Literals { get; }
    bool InterfaceContent { get; }
    IType Parent { get; set; }
    MemberCollection ImplementInterfaceMembers { get; }
    IReturnType ExplicitDeclarationInterfaceType { get; set; }
    MethodCollection AnonymousMethods { get; }
    MethodCollection LocalFunctions { get; }

    void ProcessImplementsIdentifiers(IdentifierCollection identifiers);

    ExpressionCollection GetExpressions(ExpressionType expressionType);

    int CalculateLinesOfCode();
    void Cleanup();
    void Serialize();
    void Deserialize();
    string ReflectionName { get; }
    void WriteReflectionInfo(Hashtable fileNameHashtable, HelpFileNamingMethod method, XmlWriter writer);
    void WriteInheritedReflectionInfo(HelpFileNamingMethod method, XmlWriter writer);
  }
}
