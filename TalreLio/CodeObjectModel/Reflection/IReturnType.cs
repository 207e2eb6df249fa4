/*
 * Describes a type reference nested through ParentReturnType, with pointer level, array
 * dimensions, nullability, a by-ref flag and generic arguments from IGenericArguments. FindType
 * overloads resolve it to an IClassBase from different contexts, and UpdateWithGenericArguments
 * returns an IReturnType built from type and method argument collections. It can also clone,
 * serialize and emit reflection XML.
 */
using System;
using System.IO;
using System.Xml;

namespace TalreLio.CodeObjectModel.Reflection
{
  public interface IReturnType: IClassContent, IDeclarationIdentifiers, IGenericArguments, ICloneable
  {
    IReturnType ParentReturnType { get; }

    int PointerNestingLevel { get; set; }
    int ArrayCount { get; }
    IExpression ArgumentListExpression { get; set; }
    bool IsNullable { get; set; }
    bool IsRef { get; set; }
    int GenericParameterPosition { get; }

    IdentifierCollection GetAllIdentifiers();

    /// <summary>
    /// Array shape is read and written as an int array, while ArrayCount has no setter.
    /// </summary>
    int[] GetArrayDimensions();
    void SetArrayDimensions(int[] dimensions);

    IClassBase FindType(IReturnTypeContent returnTypeOwner, ITypeParameters parentTypeParameters);

    IClassBase FindType(ITypeDeclaration typeDeclaration, IMember member, bool isCaseSensitive, bool throwException);
    IClassBase FindType(ITypeDeclaration typeDeclaration, IMember member, bool isCaseSensitive, bool throwException, bool isArray);

    IReturnType UpdateWithGenericArguments(IClassInterface currentType, IMethod parentMethod, ITypeDeclaration currentTypeDeclaration, 
      ReturnTypeCollection typeGenericArguments, ReturnTypeCollection methodGenericArguments, bool isCaseSensitive);

    /// <summary>
    /// This CompareTo needs the owning IReturnTypeContent and a case flag, so a comparison depends
    /// on that context and not only on the two types.
    /// </summary>
    int CompareTo(IReturnTypeContent parent, IReturnType returnType, bool isCaseSensitive);
    void PartialCleanup();
    void Cleanup();
    void Serialize(BinaryWriter writer);
    string ReflectionName { get; }
    void WriteReflectionInfo(XmlWriter writer, IReturnTypeContent returnTypeOwner, ITypeParameters parentTypeParameters, bool includeTypeParameters);
    string GetFullReflectionName(IMember parentMember);
  }
}
