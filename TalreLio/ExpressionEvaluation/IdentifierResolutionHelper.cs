using System;
using System.Collections;

using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Refactoring.Resolvers;

namespace ExpressionEvaluation {

  /// <summary>
  /// Contains common methods for expression and local variable type detection.
  /// </summary>
  internal sealed class IdentifierResolutionHelper {

    /// <summary>
    /// The message format used when an identifier could not be resolved.
    /// </summary>
    public const string ResolveErrorFormat = "{0}, evaluating identifier '{1}' at {2}, {3}";

    public IdentifierResolutionHelper() {
    }

    #region Public Static Methods

    /// <summary>
    /// Resolves all identifier definitions in the specified identifiers collection.
    /// </summary>
    /// <param name="projectFile">The project file containing the identifiers.</param>
    /// <param name="type">The parent type of the identifiers.</param>
    /// <param name="identifiers">The collection holding the identifiers to be resolved.</param>
    /// <param name="findInCodeOnly">true to find source code elements only.</param>
    internal static void ResolveIdentifiers(IProjectFile projectFile, IClassBase type, IdentifierCollection identifiers, bool findInCodeOnly) {
      int count = identifiers.Count;

      // find type declaration corresponding to current file
      ITypeDeclaration typeDeclaration = type.TypeDeclarations[projectFile.FullName];
        // Without a declaration of the type in this file there is no namespace context to search,
        // so nothing in the collection is resolved.
        if (typeDeclaration == null)
            return;

      ArrayList list;
      INamespaceDeclaration nsDeclaration;
      IIdentifier previousIdent;
      object separator;
      // loop over each identifier
      for (int i = 0; i < count; i++) {
        // Identifiers are handled left to right, because each one may be qualified by the
        // definitions already set on the identifiers before it.
        IIdentifier ident = identifiers[i];
        // resolve each identifier
        try {
          if (ident is ITypeIdentifier) {
            // A type identifier may name a type and a namespace at once. Both resolvers run and
            // their hits are gathered in list so that the ambiguity can be kept.
            list = new ArrayList();
              if (typeDeclaration != null && typeDeclaration.Unit != null && typeDeclaration.Unit.NamespaceDeclarations != null && typeDeclaration.Unit.NamespaceDeclarations.Count > 0) {
              // The first namespace declaration of the unit is tried for using aliases before the
              // type's own namespace declaration.
              nsDeclaration = typeDeclaration.Unit.NamespaceDeclarations[0];
              // resolve identifier to a namespace declaration (import)
              if (IdentifierResolver.TryResolveUsingAlias(nsDeclaration, ident, findInCodeOnly)) {
                continue;
              }
              else {
                if (typeDeclaration.NamespaceDeclaration != null) {
                  // The type's own namespace declaration is searched only when it differs from the
                  // first one, so the same declaration is not searched twice.
                  if (nsDeclaration != typeDeclaration.NamespaceDeclaration) {
                    if (IdentifierResolver.TryResolveUsingAlias(typeDeclaration.NamespaceDeclaration, ident, findInCodeOnly)) {
                      continue;
                    }
                  }
                }
              }
            }

            TypeIdentifierResolver typeResolver = new TypeIdentifierResolver(typeDeclaration.NamespaceDeclaration, type, type);
            bool typeResult = (typeResolver.ResolveIdentifier(ident));
            if (ident.Definition != null) {
              list.Add(ident.Definition);
              // Definition is cleared after each resolver so the namespace resolver starts clean
              // and each hit is added to list once.
              ident.Definition = null;
            }

            NamespaceIdentifierResolver nsResolver = new NamespaceIdentifierResolver(typeDeclaration.NamespaceDeclaration, type, type.Namespace, findInCodeOnly);
            bool nsResult = (nsResolver.ResolveIdentifier(ident));
            if (ident.Definition != null) {
              list.Add(ident.Definition);
              ident.Definition = null;
            }

            if (list != null) {
              // One hit becomes the definition. Several hits stay as an ArrayList, which
              // ResolveWithSeparator treats as a set of possible qualifiers for the next
              // identifier.
              if (list.Count == 1) {
                ident.Definition = list[0];
                continue;
              }
              else if (list.Count > 1) {
                ident.Definition = list;
                if (i > 0) {
                  previousIdent = identifiers[i - 1];
                  // After a "global" qualifier the namespace reading wins. For global::System, a
                  // namespace System is chosen over a type System.
                  if (previousIdent.Name == "global") {
                    int lcount = list.Count;
                    for (int j = 0; j < lcount; j++) {
                      if (list[j] is INamespace) {
                        ident.Definition = list[j];
                        break;
                      }
                    }
                  }
                }
                continue;
              }
            }
          }

          separator = null;
          // Walk back over earlier identifiers to find the qualifier, skipping type parameters. A
          // ClassBaseCollection holding a type parameter is skipped; otherwise its last entry
          // becomes the separator. With i == 0 the separator stays null and the name is resolved
          // unqualified.
          for (int j = (i - 1); j >= 0; j--) {
            separator = identifiers[j].Definition;
            ClassBaseCollection classBaseCollection = separator as ClassBaseCollection;
            if (classBaseCollection != null) {
              int cbc = classBaseCollection.Count;
              for (int c = 0; c < cbc; c++) {
                separator = classBaseCollection[c];
                if (separator is ITypeParameter) {
                  break;
                }
              }
            }
            if (!(separator is ITypeParameter)) {
              break;
            }
          }

          ResolveCandidates(typeDeclaration, type, separator, ident, findInCodeOnly);
        }
        catch (ParserException pexc) {
          // A parser error is logged with the identifier's name and start position, and the loop
          // goes on, so one bad identifier does not stop the rest.
          IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));

          ParserException codeEx = new ParserException(string.Format(System.Globalization.CultureInfo.CurrentCulture, ResolveErrorFormat, new object[] { pexc.Message, ident.Name, ((IScope)ident).Region.StartLine, ((IScope)ident).Region.StartColumn, }));
          // The inner exception's stack trace is used when there is one, as it is the deeper of
          // the two.
          codeEx.InnerCallStack = pexc.InnerException != null ? pexc.InnerException.StackTrace : pexc.StackTrace;
          exceptionService.LogExceptionHandler(codeEx);
        }
        catch (Exception exc) {
          IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));

          exceptionService.LogExceptionHandler(exc);
        }
      }
    }

    /// <summary>
    /// Resolves all identifier definitions in the specified identifiers collection
    /// with an optional separator.
    /// </summary>
    /// <param name="typeDeclaration">The type declaration the identifiers are declared in.</param>
    /// <param name="type">The parent type of the identifiers.</param>
    /// <param name="separator">An optional object separator.</param>
    /// <param name="ident">The identifier to be resolved.</param>
    /// <param name="findInCodeOnly">true to find source code elements only.</param>
    internal static void ResolveCandidates(ITypeDeclaration typeDeclaration, IClassBase type, object separator, IIdentifier ident, bool findInCodeOnly) {
      // check for ClassBaseCollection
      if (separator is ClassBaseCollection) {
        // loop over each ClassBase
        ClassBaseCollection classBaseCol = (ClassBaseCollection)separator;
        int count = classBaseCol.Count;
        for (int i = 0; i < count; i++) {
          // Classes are tried in order and the first that resolves the identifier wins; the rest
          // are not searched.
          if (ResolveWithSeparator(typeDeclaration, type, classBaseCol[i], ident, findInCodeOnly)) {
            return;
          }
        }
        return;
      }

      ResolveWithSeparator(typeDeclaration, type, separator, ident, findInCodeOnly);
    }

    /// <summary>
    /// Gets the parent IType of an IIdentifier.
    /// </summary>
    /// <param name="ident">The identifier from which to get its parent type.</param>
    /// <returns>The specified identifier's parent type.</returns>
    internal static IType GetIdentifierOwnerType(IIdentifier ident) {
      // Only an identifier whose parent is a member has an owner type. Any other non-null parent
      // is logged and null is returned.
      if (ident.Parent == null) {
        return null;
      }

      if (ident.Parent is IMember) {
        IMember member = ident.Parent as IMember;
        return member.Parent;
      }

      IHandledExceptionService unhandledExceptions = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));

      unhandledExceptions.LogExceptionHandler(new IdentifierErrorException(ident, "error: identifier type not found"));
      return null;
    }
    #endregion

    #region Private Static Methods

    /// <summary>
    /// Resolves identifier definitions inside the specified member
    /// on the specified separator.
    /// </summary>
    /// <param name="typeDeclaration">The type declaration the identifier is being resolved in.</param>
    /// <param name="type">The type currently being parsed.</param>
    /// <param name="separator">The identifier's separator which may be a namespace, struct or class.</param>
    /// <param name="ident">The identifier being resolved.</param>
    /// <param name="findInCodeOnly">true to find source code elements only.</param>
    private static bool ResolveWithSeparator(ITypeDeclaration typeDeclaration, IClassBase type, object separator, IIdentifier ident, bool findInCodeOnly) {
      // without a separator the identifier is resolved as a member
      if (separator == null) {
        // The unqualified lookup always reports true, even with no definition found. That stops
        // ResolveCandidates from trying further classes.
        ResolveUnqualifiedName(typeDeclaration, type, ident, findInCodeOnly);
        return true;
      }

      string identName = ident.Name;
      // handle ArrayList
      if (separator is ArrayList) {
        // Each possible qualifier is tried on its own, with Definition cleared between tries. One
        // hit gives a single definition, several keep the ambiguity as an ArrayList, and none
        // returns false.
        ArrayList result = new ArrayList();

        // loop over each separator
        ArrayList sepCol = (ArrayList)separator;
        int sepCount = sepCol.Count;
        for (int i = 0; i < sepCount; i++) {
          // ident with current separator
          ResolveCandidates(typeDeclaration, type, sepCol[i], ident, findInCodeOnly);

          // add all resolved ident to reuslt
          if (ident.Definition != null) {
            result.Add(ident.Definition);
            ident.Definition = null;
          }
        }

        // the current ident must be an member of all separators
        if (result != null) {
          int rcount = result.Count;
          if (rcount == 1) {
            ident.Definition = result[0];
            return true;
          }
          else if (rcount > 1) {
            ident.Definition = result;
            return true;
          }
        }
        return false;
      }

      // the separator is a namespace, so the current identifier
      // must be a type or subnamespace...
      INamespace ns = separator as INamespace;
      if (ns != null) {
        // For namespace System and identifier Text this gives System.Text. It is searched first as
        // a type, then as a namespace.
        string fullTypeName = ns.FullyQualifiedName + "." + identName;
        // seach for type or namespace
        object result;
        result = typeDeclaration.NamespaceDeclaration.SearchType(fullTypeName, false, findInCodeOnly, false);
        if (result != null) {
          ident.Definition = result;
          return true;
        }
        result = typeDeclaration.NamespaceDeclaration.SearchNamespace(fullTypeName, findInCodeOnly);
        if (result != null) {
          ident.Definition = result;
          return true;

        }

      }

      // check for IType
      IType iType = separator as IType;
      if (iType != null) {
        object result = MemberResolver.FindMember(iType, identName, findInCodeOnly);
        if (result != null) {
          ident.Definition = result;
          return true;
        }
      }

      // check for member types
      if ((separator is IPropertyBase) || (separator is ILocalVariable) || (separator is IField)) {
        // resolve the type of the property, variable or field and override the original separator
        IProjectFile member_owner_projectFile = null;
        if (separator is IPropertyBase) {
          member_owner_projectFile = ((IPropertyBase)separator).ProjectFile;
        }
        else if (separator is ILocalVariable) {
          member_owner_projectFile = ((ILocalVariable)separator).Parent.ProjectFile;
        }
        else if (separator is IField) {
          member_owner_projectFile = ((IField)separator).ProjectFile;
        }
        // A property, local variable or field qualifier is replaced by its declared type, and the
        // identifier is then looked up as a member of that type.
        IReturnType returnType = ((IReturnTypeContent)separator).ReturnType;
        string typeName = returnType.FullyQualifiedName;
        // The current type's declaration in the member's file is tried first. If that file holds
        // no part of the current type, the declaration of the member's owner is used instead.
        ITypeDeclaration ownerTypeDeclaration = type.TypeDeclarations[member_owner_projectFile.FullName];
        if (ownerTypeDeclaration == null) {
          if (separator is IPropertyBase) {
            ownerTypeDeclaration = ((IPropertyBase)separator).Parent.TypeDeclarations[member_owner_projectFile.FullName];
          }
          else if (separator is IField) {
            ownerTypeDeclaration = ((IField)separator).Parent.TypeDeclarations[member_owner_projectFile.FullName];
          }
          else {
            ownerTypeDeclaration = ((ILocalVariable)separator).Parent.Parent.TypeDeclarations[member_owner_projectFile.FullName];
          }
        }
        
        IType resolvedType = returnType.FindType(ownerTypeDeclaration, (separator as IMember), findInCodeOnly, true);
        if (resolvedType != null) {
          object result = MemberResolver.FindMember(resolvedType, identName, findInCodeOnly);
          if (result != null) {
            ident.Definition = result;
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Resolves an member in a type, checking inner types and
    /// namespaces if the member could not be found.
    /// </summary>
    /// <param name="typeDeclaration">The type declaration the identifier is contained in.</param>
    /// <param name="type">The type the identifier is being resolved in.</param>
    /// <param name="ident">The identifer to be resolved.</param>
    /// <param name="findInCodeOnly">true to find source code elements only.</param>
    internal static void ResolveUnqualifiedName(ITypeDeclaration typeDeclaration, IType type, IIdentifier ident, bool findInCodeOnly) {
      // A null type cannot be searched, so it is logged and the identifier is left unresolved.
      if (type == null) {
        IHandledExceptionService unhandledExceptions = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));

        unhandledExceptions.LogExceptionHandler(new IdentifierErrorException(ident, "error: identifier type absent"));
        return;
      }

      string identName = ident.Name;
      object result = MemberResolver.FindMember(type, identName, findInCodeOnly);

      if (result == null) {
        // the current identifier could be a type member, check outer types 
        IClassBase outer_class = type as IClassBase;
        // Members of enclosing types are visible from nested types, so parents are searched
        // outward until one has the member.
        while (outer_class != null && outer_class.Parent != null) {
          IType outer_type = outer_class.Parent;

          if (outer_type != null) {
            result = MemberResolver.FindMember(outer_type, identName, findInCodeOnly);
            if (result != null) {
              break;
            }
            outer_class = outer_type as IClassBase;
          }
        }
      }

      if (result != null) {
        ident.Definition = result;
        return;
      }

      // check inner inherited types
      IClassInterface classInterface = type as IClassInterface;
      IClassBase clazz;
      if (classInterface != null) {
        clazz = classInterface.SearchInnerType(identName, findInCodeOnly);
        if (clazz != null) {
          ident.Definition = clazz;
        }
      }

      // After members and inner types come module members, then namespaces, then namespace
      // members. The first hit wins and ends the search.
      result = typeDeclaration.NamespaceDeclaration.SearchModuleMember(identName, findInCodeOnly, false);
      IMember member = result as IMember;

      // namespace module global
      if (result != null && member != null) {
        ident.Definition = member;
        return;
      }

      // check namespaces
      result = typeDeclaration.NamespaceDeclaration.SearchNamespace(identName, findInCodeOnly);

      if (result != null) {
        ident.Definition = result;
        return;
      }

      result = typeDeclaration.NamespaceDeclaration.SearchNamespaceMember(identName, findInCodeOnly, false);
      if (result != null) {
        ident.Definition = result;
      }
    }
    #endregion
  }
}
