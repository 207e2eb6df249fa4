/*
 * Writes the body of a reflection-style XML topic for a method, property or field taken from the
 * Visual Studio code model. Each writer puts an "id" attribute on an element the caller has
 * already opened, then adds topicdata, apidata, memberdata, a kind-specific data element and an
 * optional returns element. It then passes the containing namespace and parent to
 * WriteMemberContainers. Reads of FunctionKind and Parent that may throw are wrapped in try/catch,
 * so an unreadable member still gets a topic with default values. The two helpers at the end turn
 * type parameter and argument collections into name arrays, returning an empty array instead of
 * null.
 */
namespace DocumentationMaintenance
{
  using System;
  using System.Collections;
  using System.Xml;
  using EnvDTE;
  using EnvDTE80;
  using TalreLio.CodeObjectModel.Reflection;
  using TalreLio.Core.Utils;
  using TalreLio.GhostDoc;

  internal static partial class HelpTopicWriter
  {
    #region methods

    /// <summary>
    /// The caller must leave the topic element open and empty, because XmlWriter attaches
    /// WriteAttributeString to the most recently opened start element.
    /// </summary>
    internal static void WriteMethodTopic(Hashtable xmlMemberLeaders, HelpFileNamingMethod method, CodeFunction function, XmlWriter xmlWriter, IProject project, CodeLanguage language)
    {
      var result = BuildMethodName(function, language);

      // This attribute has to come before the first WriteStartElement. Written later, it would
      // land on a child element instead of the topic element.
      xmlWriter.WriteAttributeString("id", result);
      xmlWriter.WriteStartElement("topicdata");
      xmlWriter.WriteAttributeString("group", "api");
      xmlWriter.WriteEndElement();

      xmlWriter.WriteStartElement("apidata");
      try
      {
        // FunctionKind is a flags value, so the constructor bit is tested by mask. If reading it
        // throws, the catch below writes the plain name.
        if ((function.FunctionKind & vsCMFunction.vsCMFunctionConstructor) == vsCMFunction.vsCMFunctionConstructor)
        {
          xmlWriter.WriteAttributeString("name", ".ctor");
        }
        else
        {
          // This strips the generic arity suffix, so "Map`2" becomes "Map". The test is IndexOf >
          // 0, so a name without a backtick (-1) or one starting with a backtick keeps its full
          // text.
          xmlWriter.WriteAttributeString("name", (function.Name != null && function.Name.IndexOf('`') > 0) ? function.Name.Substring(0, function.Name.IndexOf('`')) : function.Name);
        }
      }
      catch (Exception)
      {
        xmlWriter.WriteAttributeString("name", (function.Name != null && function.Name.IndexOf('`') > 0) ? function.Name.Substring(0, function.Name.IndexOf('`')) : function.Name);
      }
      xmlWriter.WriteAttributeString("group", "member");
      try
      {
        xmlWriter.WriteAttributeString("subgroup", ((function.FunctionKind & vsCMFunction.vsCMFunctionConstructor) != vsCMFunction.vsCMFunctionConstructor) ? "method" : "constructor");
      }
      catch (Exception)
      {
        // If FunctionKind cannot be read, the member is reported as an ordinary method.
        xmlWriter.WriteAttributeString("subgroup", "method");
      }
      xmlWriter.WriteEndElement();

      xmlWriter.WriteStartElement("memberdata");
      xmlWriter.WriteAttributeString("visibility", GetVisibilityName(CodeDomHelper.ToMemberModifiers(function.Access)));
      if (function.IsShared)
      {
        xmlWriter.WriteAttributeString("static", "true");
      }

      try
      {
        // This uses exact equality rather than the mask test above. A kind that combines the
        // constructor flag with other flags is therefore not marked special.
        if (function.FunctionKind == vsCMFunction.vsCMFunctionConstructor)
        {
          xmlWriter.WriteAttributeString("special", "true");
        }
      }
      catch (Exception)
      {
      }

      // The overload key is written only when the parent has another member of the same name. For
      // example, constructors of class N.C give "Overload:N.C.#ctor".
      if (HasSameNamedMember(function.Parent, function))
      {
        string implOverloadPrefix = function.Name;
        try
        {
          if (function.FunctionKind == vsCMFunction.vsCMFunctionConstructor)
          {
            implOverloadPrefix = "#ctor";
          }
        }
        catch (Exception)
        {
        }
        // Parent is typed as object, so FullName is read through reflection rather than through a
        // typed property.
        xmlWriter.WriteAttributeString("overload", "Overload:" + (string)ReflectionUtility.GetProperty("FullName", function.Parent) + "." + implOverloadPrefix);
      }
      xmlWriter.WriteEndElement();

      xmlWriter.WriteStartElement("proceduredata");
      // Interface members are always reported as abstract and virtual, whatever MustImplement and
      // CanOverride say.
      if (function.MustImplement || function.Parent is CodeInterface2)
      {
        xmlWriter.WriteAttributeString("abstract", "true");
      }
      xmlWriter.WriteAttributeString(
        "virtual",
        (function.CanOverride || function.Parent is CodeInterface2) ? "true" : "false");
      xmlWriter.WriteEndElement();

      // Parameters go between proceduredata and returns, which fixes the order of the child
      // elements.
      WriteParameters(function.Parameters, xmlWriter, project);

      // A null Type, "System.Void" or "void" all mean no returns element is written.
      if (function.Type != null)
      {
        if (function.Type.AsString != "System.Void")
        {
          if (function.Type.AsString != "void")
          {
            xmlWriter.WriteStartElement("returns");
            WriteTypeReference(xmlWriter, function.Type);
            xmlWriter.WriteEndElement();
          }
        }
      }

      // Only methods pass the member leaders table and the function itself; the property and field
      // writers pass null for both.
      WriteMemberContainers(xmlMemberLeaders, method, CodeDomHelper.GetContainingNamespace(function.Parent), function, result, function.Parent, xmlWriter, ResolveProject(function, project));
    }

    internal static void WritePropertyTopic(HelpFileNamingMethod method, CodeProperty2 property, XmlWriter xmlWriter, IProject project, CodeLanguage language)
    {
      var result = BuildPropertyName(property, language);

      xmlWriter.WriteAttributeString("id", result);
      xmlWriter.WriteStartElement("topicdata");
      xmlWriter.WriteAttributeString("group", "api");
      xmlWriter.WriteEndElement();

      xmlWriter.WriteStartElement("apidata");
      xmlWriter.WriteAttributeString("name", property.Name);
      xmlWriter.WriteAttributeString("group", "member");
      xmlWriter.WriteAttributeString("subgroup", "property");
      xmlWriter.WriteEndElement();

      xmlWriter.WriteStartElement("memberdata");
      xmlWriter.WriteAttributeString("visibility", GetVisibilityName(CodeDomHelper.ToMemberModifiers(property.Access)));
      if (property.IsShared)
      {
        xmlWriter.WriteAttributeString("static", "true");
      }
      xmlWriter.WriteEndElement();

      xmlWriter.WriteStartElement("proceduredata");
      // Abstract needs OverrideKind to equal Abstract exactly, while virtual masks Virtual |
      // Override. An overriding property therefore gets virtual="true" and no abstract attribute.
      if (property.OverrideKind == vsCMOverrideKind.vsCMOverrideKindAbstract || property.Parent is CodeInterface2)
      {
        xmlWriter.WriteAttributeString("abstract", "true");
      }
      xmlWriter.WriteAttributeString(
        "virtual",
        ((property.OverrideKind & (vsCMOverrideKind.vsCMOverrideKindVirtual | vsCMOverrideKind.vsCMOverrideKindOverride)) != 0 || property.Parent is CodeInterface2) ? "true" : "false");
      xmlWriter.WriteEndElement();

      xmlWriter.WriteStartElement("propertydata");
      // The get and set flags go on propertydata, and the same checks below then emit accessor
      // elements named like "get_Count" and "set_Count".
      if (property.Getter != null)
      {
        xmlWriter.WriteAttributeString("get", "true");
      }
      if (property.Setter != null)
      {
        xmlWriter.WriteAttributeString("set", "true");
      }
      xmlWriter.WriteEndElement();

      if (property.Getter != null)
      {
        xmlWriter.WriteStartElement("getter");
        xmlWriter.WriteAttributeString("name", "get_" + property.Name);
        xmlWriter.WriteEndElement();
      }
      if (property.Setter != null)
      {
        xmlWriter.WriteStartElement("setter");
        xmlWriter.WriteAttributeString("name", "set_" + property.Name);
        xmlWriter.WriteEndElement();
      }

      if (property.Type != null)
      {
        if (property.Type.AsString != "System.Void")
        {
          if (property.Type.AsString != "void")
          {
            xmlWriter.WriteStartElement("returns");
            WriteTypeReference(xmlWriter, property.Type);
            xmlWriter.WriteEndElement();
          }
        }
      }

      // If reading Parent throws, parent stays null, and that null is what GetContainingNamespace
      // receives.
      var parent = default(object);

      try
      {
        parent = property.Parent;
      }
      catch (Exception)
      {
      }

      WriteMemberContainers(null, method, CodeDomHelper.GetContainingNamespace(parent), null, result, property.Parent, xmlWriter, ResolveProject(property, project));
    }

    internal static void WriteFieldTopic(HelpFileNamingMethod method, CodeVariable variable, XmlWriter xmlWriter, IProject project, CodeLanguage language)
    {
      // Fields take their id from GetReflectionName rather than from a Build*Name helper.
      var result = GetReflectionName(variable, language);

      xmlWriter.WriteAttributeString("id", result);
      xmlWriter.WriteStartElement("topicdata");
      xmlWriter.WriteAttributeString("group", "api");
      xmlWriter.WriteEndElement();

      xmlWriter.WriteStartElement("apidata");
      xmlWriter.WriteAttributeString("name", variable.Name);
      xmlWriter.WriteAttributeString("group", "member");
      xmlWriter.WriteAttributeString("subgroup", "field");
      xmlWriter.WriteEndElement();

      xmlWriter.WriteStartElement("memberdata");
      xmlWriter.WriteAttributeString("visibility", GetVisibilityName(CodeDomHelper.ToMemberModifiers(variable.Access)));
      if (variable.IsShared)
      {
        xmlWriter.WriteAttributeString("static", "true");
      }
      xmlWriter.WriteEndElement();

      xmlWriter.WriteStartElement("fielddata");
      // Unlike static, the literal attribute is always written, as "true" or "false".
      if (variable.IsConstant)
      {
        xmlWriter.WriteAttributeString("literal", "true");
      }
      else
      {
        xmlWriter.WriteAttributeString("literal", "false");
      }

      // Read-only status is only available through CodeVariable2.ConstKind, so a plain
      // CodeVariable is reported with initonly="false". The serialized attribute is fixed at
      // "true".
      xmlWriter.WriteAttributeString("initonly", (variable is CodeVariable2 && (((CodeVariable2)variable).ConstKind & vsCMConstKind.vsCMConstKindReadOnly) != 0) ? "true" : "false");
      xmlWriter.WriteAttributeString("serialized", "true");
      xmlWriter.WriteEndElement();

      // Unlike methods and properties, fields skip the void check, so any non-null Type produces a
      // returns element.
      if (variable.Type != null)
      {
        xmlWriter.WriteStartElement("returns");
        WriteTypeReference(xmlWriter, variable.Type);
        xmlWriter.WriteEndElement();
      }

      var parent = default(object);
      try
      {
        parent = variable.Parent;
      }
      catch (Exception)
      {
      }

      WriteMemberContainers(null, method, CodeDomHelper.GetContainingNamespace(parent), null, result, variable.Parent, xmlWriter, ResolveProject(variable, project));
    }

    /// <summary>
    /// Returns the type parameter names in collection order. A null owner or a null TypeParameters
    /// collection gives an empty array, never null.
    /// </summary>
    internal static string[] GetTypeParameterNames(ITypeParameters owner)
    {
      if (owner != null)
      {
        ClassBaseCollection typeParams = owner.TypeParameters;
        if (typeParams != null)
        {
          int count = typeParams.Count;
          string[] result = new string[count];
          for (int i = 0; i < count; i++)
          {
            result[i] = typeParams[i].Name;
          }
          return result;
        }
      }
      return new string[0];
    }

    /// <summary>
    /// Copies each type argument's Name in order. A null collection gives an empty array, so
    /// callers can loop without a null check.
    /// </summary>
    internal static string[] GetTypeArgumentNames(TypeScriptTypeCollection types)
    {
      if (types != null)
      {
        int count = types.Count;
        string[] result = new string[count];
        for (int i = 0; i < count; i++)
        {
          result[i] = types[i].Name;
        }
        return result;
      }
      return new string[0];
    }
    #endregion methods
  }
}
