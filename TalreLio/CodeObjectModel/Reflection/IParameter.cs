/*
 * Describes a declared parameter: its settable Modifier with read-only IsOut, IsRef, IsParams and
 * IsOptional flags, its attributes, and the IVariable it was GeneratedFrom. CompareParam compares
 * it with another parameter, and it also clones, cleans up partly and writes reflection XML.
 */
using System;
using System.Xml;

namespace TalreLio.CodeObjectModel.Reflection
{
  public interface IParameter: IMemberChild, IComparable, IInitExpression, IDeclarationIdentifier, ICloneable
  {
    IVariable GeneratedFrom { get; set; }
    AttributeSectionCollection Attributes { get; }
    ParameterModifier Modifier { get; set; }
    bool IsOut { get; }
    bool IsRef { get; }
    bool IsParams { get; }
    bool IsOptional { get; }
    int CompareParam(IParameter param);
    void PartialCleanup();
    string ReflectionName { get; }
    void WriteReflectionInfo(XmlWriter writer, bool includeTypeParameters);
  }
}
