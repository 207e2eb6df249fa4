namespace DocumentationMaintenance
{
  using EnvDTE;
  using EnvDTE80;
  using TalreLio.CodeObjectModel.Reflection;
  using TalreLio.Core.Services;
  using TalreLio.GhostDoc;
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Text;

  internal static partial class HelpTopicWriter
  {
    private static readonly string ArraySuffix;
    private static readonly string ArrayCloseBracket;
    private static readonly string ArrayRankMarker;
    private static readonly string[] ConversionOperatorNames;
    /// <summary>
    /// Lookups index by the typeof of an interface, not by an element's runtime type, so every
    /// typeof used with this dictionary below needs its own entry.
    /// </summary>
    private static readonly IDictionary<Type, string> PrefixByType;

    static HelpTopicWriter()
    {
      HelpTopicWriter.ArraySuffix = "[]";
      HelpTopicWriter.ArrayCloseBracket = "0:";
      HelpTopicWriter.ArrayRankMarker = string.Concat(HelpTopicWriter.ArrayCloseBracket, ",");
      HelpTopicWriter.ConversionOperatorNames = new string[] { "op_Explicit", "op_Implicit" };
      HelpTopicWriter.PrefixByType = new Dictionary<Type, string>();
      HelpTopicWriter.PrefixByType.Add(typeof(TalreLio.CodeObjectModel.Reflection.IEvent), "E:");
      HelpTopicWriter.PrefixByType.Add(typeof(TalreLio.CodeObjectModel.Reflection.IPropertyBase), "P:");
      HelpTopicWriter.PrefixByType.Add(typeof(TalreLio.CodeObjectModel.Reflection.IMethod), "M:");
      HelpTopicWriter.PrefixByType.Add(typeof(TalreLio.CodeObjectModel.Reflection.IField), "F:");
      HelpTopicWriter.PrefixByType.Add(typeof(TalreLio.CodeObjectModel.Reflection.IType), "T:");
      HelpTopicWriter.PrefixByType.Add(typeof(EnvDTE80.CodeEvent), "E:");
      HelpTopicWriter.PrefixByType.Add(typeof(EnvDTE.CodeProperty), "P:");
      HelpTopicWriter.PrefixByType.Add(typeof(EnvDTE.CodeFunction), "M:");
      HelpTopicWriter.PrefixByType.Add(typeof(TalreLio.CodeObjectModel.Reflection.INamespaceDeclaration), "N:");
      HelpTopicWriter.PrefixByType.Add(typeof(TalreLio.CodeObjectModel.Reflection.INamespace), "N:");
    }

    /// <summary>
    /// Gets the full name of an element, typically as a fully qualified name.
    /// </summary>
    /// <param name="element">
    /// The element to retrieve the fully qualified name of.  Can be an
    /// EnvDTE element, or an ObjectModel element.
    /// </param>
    /// <param name="codeLanguage">The language of the code.</param>
    /// <param name="memberSource">The source the member is taken from.</param>
    /// <returns>
    /// If the element does not have a name available, <see
    /// cref="String.Empty" /> is returned.  Otherwise, the element's
    /// reflection name is returned.
    /// </returns>
    internal static string GetReflectionName(object element, TalreLio.GhostDoc.CodeLanguage codeLanguage, ApiTopicWriter.MemberSource memberSource)
    {
      // The first matching branch wins, so an element that implements several of these interfaces
      // is named by the earliest one. Keep the more specific checks ahead of the broader ones.
      if (element is TalreLio.CodeObjectModel.Reflection.ITypeDeclaration)
      {
        // A type declaration is named by its parent class. If that parent is not an IClassBase,
        // control falls through to the empty result.
        TalreLio.CodeObjectModel.Reflection.IClassBase classParent = ((TalreLio.CodeObjectModel.Reflection.ITypeDeclaration) element).Parent as TalreLio.CodeObjectModel.Reflection.IClassBase;
        if (classParent != null)
        {
          return classParent.ReflectionName;
        }
      }
      else if (element is TalreLio.CodeObjectModel.Reflection.INamespaceDeclaration)
      {
        // The flag is true for every language except Visual Basic.
        TalreLio.CodeObjectModel.Reflection.INamespace namespaceParent =
          ((TalreLio.CodeObjectModel.Reflection.INamespaceDeclaration) element).GetNamespace(codeLanguage != CodeLanguage.Basic);
        if (namespaceParent != null)
        {
          return namespaceParent.ReflectionName;
        }
      }
      else if (element is TalreLio.CodeObjectModel.Reflection.INamespace)
      {
        return ((INamespace)element).ReflectionName;
      }
      else if (element is TalreLio.CodeObjectModel.Reflection.IMember)
      {
        return ((TalreLio.CodeObjectModel.Reflection.IMember)element).ReflectionName;
      }
      else if (element is EnvDTE.CodeNamespace)
      {
        return BuildNamespaceName((EnvDTE.CodeNamespace)element, CodeLanguage.CPlusPlus);
      }
      else if (element is EnvDTE.CodeProperty)
      {
        return BuildPropertyName((EnvDTE.CodeProperty)element, CodeLanguage.CPlusPlus);
      }
      else if (element is EnvDTE80.CodeFunction2)
      {
        return BuildMethodName((EnvDTE80.CodeFunction2)element, CodeLanguage.CPlusPlus);
      }
      else if (element is EnvDTE80.CodeVariable2)
      {
        return GetReflectionName((EnvDTE80.CodeVariable2)element, CodeLanguage.CPlusPlus);
      }
      else if (element is EnvDTE80.CodeEvent)
      {
        return BuildEventName((EnvDTE80.CodeEvent)element, CodeLanguage.CPlusPlus);
      }
      else if (element is EnvDTE80.CodeInterface2)
      {
        return GetReflectionName((EnvDTE80.CodeInterface2)element, CodeLanguage.CPlusPlus);
      }
      else if (element is EnvDTE.CodeDelegate)
      {
        return GetReflectionName((EnvDTE.CodeDelegate)element, CodeLanguage.CPlusPlus);
      }
      else if (element is EnvDTE.CodeEnum)
      {
        return GetReflectionName((EnvDTE.CodeEnum)element, CodeLanguage.CPlusPlus);
      }
      else if (element is EnvDTE80.CodeClass2)
      {
        return GetReflectionName((EnvDTE80.CodeClass2)element, CodeLanguage.CPlusPlus);
      }
      else if (element is EnvDTE80.CodeStruct2)
      {
        return GetReflectionName((EnvDTE80.CodeStruct2)element, CodeLanguage.CPlusPlus);
      }

      // Unrecognised elements, and declarations whose parent cannot be resolved, produce an empty
      // string rather than a bare prefix.
      return String.Empty;
    }

    /// <summary>
    /// Gets the Reflection name for an <see cref="EnvDTE80.CodeEvent" />.
    /// </summary>
    /// <param name="codeEvent">The <see cref="EnvDTE80.CodeEvent" />
    /// to get the name of.</param>
    /// <param name="codeLanguage">The <see cref="CodeLanguage" />
    /// indicates the language of the code.  This is used to adjust the
    /// naming of constructs that do not match conventions for the language
    /// of the code.</param>
    /// <returns>
    /// A <see cref="String" /> indicating the reflection name for the
    /// <paramref name="codeEvent" />.
    /// </returns>
    public static string BuildEventName(EnvDTE80.CodeEvent codeEvent, CodeLanguage codeLanguage)
    {
      StringBuilder fullName = new StringBuilder();
      // Produces "E:" + parent + "." + name, e.g. "E:N.C.Changed".
      AppendCrefTarget(
        fullName,
        codeEvent.Parent,
        codeLanguage).Insert(0, HelpTopicWriter.PrefixByType[typeof(EnvDTE80.CodeEvent)]).Append('.').Append(codeEvent.Name);
      return fullName.ToString();
    }

    /// <summary>
    /// Gets the Reflection name for an <see cref="EnvDTE.CodeProperty" />.
    /// </summary>
    /// <param name="property">The <see cref="EnvDTE.CodeProperty" />
    /// to get the name of.</param>
    /// <param name="codeLanguage">The <see cref="CodeLanguage" />
    /// indicates the language of the code.  This is used to adjust the
    /// naming of constructs that do not match conventions for the language
    /// of the code.</param>
    /// <returns>
    /// A <see cref="String" /> indicating the reflection name for the
    /// <paramref name="property" />.
    /// </returns>
    public static string BuildPropertyName(EnvDTE.CodeProperty property, CodeLanguage codeLanguage)
    {
      StringBuilder fullName = new StringBuilder();
      string parentName = property.FullName;
      if (parentName != null)
      {
        if (parentName.Length > 0)
        {
          // Turns a C++ scope such as "N::C::P" into "N.C.P", so the last-dot cut below gives the
          // declaring type "N.C".
          if (parentName.IndexOf("::") >= 0)
          {
            parentName = parentName.Replace("::", ".");
          }

          int lastDotIndex = parentName.LastIndexOf('.');
          if (lastDotIndex >= 0)
          {
            parentName = parentName.Substring(0, lastDotIndex);
          }
        }
      }

      string propertyName = property.Name;
      // C# indexers appear in the code model as "this", "@this" or with an explicit-interface
      // prefix ending in ".this". Documentation identifiers always call them "Item".
      if (codeLanguage == CodeLanguage.CSharp && (
        String.Equals(property.Name, "this") ||
        String.Equals(property.Name, "@this") ||
        property.Name.EndsWith(".this")))
      {
        propertyName = "Item";
      }
      else if (codeLanguage == CodeLanguage.Basic && (
        String.Equals(property.Name, "Item") ||
        property.Name.EndsWith(".Item")))
      {
        propertyName = "Item";
      }

      // The prefix is inserted after the parent has been appended, giving e.g. "P:N.C.Item".
      AppendCrefTarget(fullName, parentName, codeLanguage).Insert(0, HelpTopicWriter.PrefixByType[typeof(EnvDTE.CodeProperty)]).Append('.').Append(propertyName);
      // The parameter list is added only for an "Item" property whose getter has parameters. A
      // plain property keeps the bare name, e.g. "P:N.C.Count".
      if (String.Equals(propertyName, "Item"))
      {
        CodeElements parameters = (property.Getter != null) ? property.Getter.Parameters : null;
        if (parameters != null)
        {
          if (parameters.Count > 0)
          {
            fullName.Append('(');
            string[] typeParameterNames = ParseTypeArguments(parentName, codeLanguage);
            AppendElementParameters(fullName, parameters, typeParameterNames, null, codeLanguage).Append(')');
          }
        }
      }

      return fullName.ToString();
    }

    /// <summary>
    /// Gets the Reflection name for an <see cref="EnvDTE.CodeFunction" />.
    /// </summary>
    /// <param name="function">The <see cref="EnvDTE.CodeFunction" />
    /// to get the name of.</param>
    /// <param name="codeLanguage">The <see cref="CodeLanguage" />
    /// indicates the language of the code.  This is used to adjust the
    /// naming of constructs that do not match conventions for the language
    /// of the code.</param>
    /// <returns>
    /// A <see cref="String" /> indicating the reflection name for the
    /// <paramref name="function" />.
    /// </returns>
    public static string BuildMethodName(EnvDTE.CodeFunction function, CodeLanguage codeLanguage)
    {
      StringBuilder fullName = new StringBuilder();

      // Any failure is traced, and whatever has been built so far is returned instead of throwing
      // to the caller.
      try
      {
        StringBuilder parentName = new StringBuilder();
        parentName = AppendCrefTarget(parentName, function.Parent, codeLanguage);

        // With no parent name the result is "M:" followed directly by the member name, with no
        // dot.
        if (parentName.Length > 0)
        {
          fullName = parentName;
          fullName.Insert(0, HelpTopicWriter.PrefixByType[typeof(EnvDTE.CodeFunction)]).Append('.');
        }
        else
        {
          fullName.Append(HelpTopicWriter.PrefixByType[typeof(EnvDTE.CodeFunction)]);
        }

        // If reading the kind or the name throws, the raw name is used so the identifier still
        // gets a member part.
        try
        {
          // FunctionKind is a flag set, so constructors are found by masking the bit. They are
          // written as "#ctor" whatever their source name is.
          if ((function.FunctionKind & vsCMFunction.vsCMFunctionConstructor) == vsCMFunction.vsCMFunctionConstructor)
          {
            fullName.Append("#ctor");
          }
          else if (codeLanguage == CodeLanguage.Basic)
          {
            // Visual Basic generic names carry "(Of T)". It is cut only when it follows at least
            // one character.
            fullName.Append(function.Name.IndexOf("(Of ") > 0 ?
              function.Name.Substring(0, function.Name.IndexOf("(Of ")) :
              function.Name);
          }
          else
          {
            // Cuts "<T>" from names such as "Map<T>". A name starting with '<' is kept whole.
            fullName.Append(function.Name.IndexOf('<') > 0 ?
              function.Name.Substring(0, function.Name.IndexOf('<')) :
              function.Name);
          }
        }
        catch (Exception)
        {
          fullName.Append(function.Name);
        }

        EnvDTE.CodeElements parameters = function.Parameters;
        // The arity, e.g. "``2", is added for any generic method, and the parentheses only when
        // the method has parameters. A parameterless method ends at its name or arity.
        string[] typeParameterNames = GetFunctionTypeArguments((function as EnvDTE80.CodeFunction2), codeLanguage);
        if (typeParameterNames != null && typeParameterNames.Length > 0)
        {
          fullName.Append("``" + typeParameterNames.Length.ToString());
        }
        if (parameters != null)
        {
          if (parameters.Count > 0)
          {
            // Type arguments of the declaring type and of the method are passed separately, so
            // parameters can refer to either.
            string[] parameterNames = GetTypeArguments(function.Parent, codeLanguage);
            fullName.Append('(');
            AppendElementParameters(fullName, parameters, parameterNames, typeParameterNames, codeLanguage).Append(')');
          }
        }
      }
      catch (Exception exception)
      {
        Trace.TraceError("GetReflectionName error: {0}", exception);
      }

      return fullName.ToString();
    }

    /// <summary>
    /// Gets the Reflection name for an <see cref="TalreLio.CodeObjectModel.Reflection.IPropertyBase" />.
    /// </summary>
    /// <param name="property">The <see cref="TalreLio.CodeObjectModel.Reflection.IPropertyBase" />
    /// to get the name of.</param>
    /// <param name="codeLanguage">The <see cref="CodeLanguage" />
    /// indicates the language of the code.  This is used to adjust the
    /// naming of constructs that do not match conventions for the language
    /// of the code.</param>
    /// <returns>
    /// A <see cref="String" /> indicating the reflection name for the
    /// <paramref name="property" />.
    /// </returns>
    public static string BuildPropertyBaseName(TalreLio.CodeObjectModel.Reflection.IPropertyBase property, CodeLanguage codeLanguage)
    {
      StringBuilder fullName = new StringBuilder();

      string parentName = property.FullyQualifiedName;
      if (parentName != null && parentName.LastIndexOf('.') >= 0)
      {
        parentName = parentName.Substring(0, parentName.LastIndexOf('.'));
      }
      string propertyName = property.Name;

      // Every indexer is named "Item", whatever name the model reports.
      if (property is TalreLio.CodeObjectModel.Reflection.IIndexer)
      {
        propertyName = "Item";
      }

      AppendCrefTarget(fullName, parentName, codeLanguage).Insert(0, HelpTopicWriter.PrefixByType[typeof(TalreLio.CodeObjectModel.Reflection.IPropertyBase)]).Append('.').Append(propertyName);
      if (String.Equals(propertyName, "Item"))
      {
        TalreLio.CodeObjectModel.Reflection.ParameterCollection parameters = property.Parameters;
        if (parameters != null)
        {
          if (parameters.Count > 0)
          {
            fullName.Append('(');
            string[] typeParameterNames = ParseTypeArguments(parentName, codeLanguage);
            AppendParameterCollection(fullName, parameters, typeParameterNames, null, codeLanguage).Append(')');
          }
        }
      }

      return fullName.ToString();
    }

    /// <summary>
    /// Gets the Reflection name for an <see cref="EnvDTE.CodeNamespace" />.
    /// </summary>
    /// <param name="namespace">The <see cref="EnvDTE.CodeNamespace" />
    /// to get the name of.</param>
    /// <param name="codeLanguage">The <see cref="CodeLanguage" />
    /// indicates the language of the code.  This is used to adjust the
    /// naming of constructs that do not match conventions for the language
    /// of the code.</param>
    /// <returns>
    /// A <see cref="String" /> indicating the reflection name for the
    /// <paramref name="namespace" />.
    /// </returns>
    public static string BuildNamespaceName(EnvDTE.CodeNamespace @namespace, CodeLanguage codeLanguage)
    {
      StringBuilder fullName = new StringBuilder();

      // A null namespace yields an empty string, not a bare "N:".
      if(@namespace != null) 
      {
        string namespaceName = @namespace.FullName;

        if (namespaceName != null)
        {
          if (namespaceName.Length > 0)
          {
            // Backquotes and apostrophes are removed from the namespace name.
            namespaceName = namespaceName.Replace("`", string.Empty);
            namespaceName = namespaceName.Replace("'", string.Empty);

            // Unnamed C++ namespaces are given the configured global alias, which defaults to
            // "global". The service is queried only for non-empty names.
            IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            namespaceName = namespaceName.Replace(
              "anonymous-namespace",
              propertyService.GetProperty("GlobalNamespaceAlias", "global"));
          }
        }

        fullName.Append(namespaceName);
        fullName.Insert(0, HelpTopicWriter.PrefixByType[typeof(TalreLio.CodeObjectModel.Reflection.INamespace)]);
      }
        
      return fullName.ToString();
    }

    /// <summary>
    /// Raises a trailing numeric suffix after the last underscore, or adds "_1" when there is none.
    /// For example, "Name_3" becomes "Name_4", "Name" becomes "Name_1" and "Name_x" becomes
    /// "Name_x_1". A tag whose only underscore leads ("_3") or whose last one trails ("Name_")
    /// gets "_1" too.
    /// </summary>
    public static string NormalizeTypeSuffix(string tag)
    {
      int lastIndex = tag.LastIndexOf('_');
      int lastCharInt;
      if (lastIndex > 0 && lastIndex < tag.Length - 1 && Int32.TryParse(tag.Substring(lastIndex + 1), out lastCharInt))
      {
        string prefix = tag.Substring(0, lastIndex + 1);
        int suffixNumber = ++lastCharInt;
        tag = prefix + suffixNumber;
      }
      // Any other tag (no underscore, a last one that leads or trails, or no number after it)
      // gets "_1".
      else
      {
        tag += "_1";
      }

      return tag;
    }
  }
}
