using System;
using System.Globalization;
using System.IO;
using System.Text;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.Core.Utils
{
    /// <summary>
    /// Helper class that generates unique names for code elements.
    /// </summary>
    public sealed class SuggestCorrectedSnippetHelper
    {
        #region Private Declarations

        const string CodeElementNotFound = "Code Element not found.";
        const string ATTRIBUTE_CLASS_NAME_SUFFIX = "Attribute";
        const string BACKTICK = "`";

        /// <summary>
        /// The constructor is private because all members are static and the class is never
        /// created.
        /// </summary>
        private SuggestCorrectedSnippetHelper()
        {
        }

        #endregion

        #region Get Unique Type Name

        /// <summary>
        /// Generates a unique name for the type with a high probability of success.
        /// </summary>
        /// <param name="projectFilePath">path of a file in the project</param>
        /// <param name="baseName">base file name</param>
        /// <param name="classObject">type to get a name for</param>
        /// <returns>unique file name</returns>
        public static string GetUniqueFileTypeName(
            string projectFilePath,
            string baseName,
            IClassBase classObject)
        {
            // The file extension is taken from the given project file, so candidate file names use
            // that file's extension.
            string fileExtension = Path.GetExtension(projectFilePath);
            string projectDirectory = Path.GetDirectoryName(projectFilePath);
            string newFileName = GetTypeUniqueName(
                baseName,
                classObject);
            // The type-level check alone does not cover files already on disk. This loop also
            // rejects names whose file already exists in the project directory, and each new
            // candidate is checked for type uniqueness again.
            while (File.Exists(Path.Combine(projectDirectory, newFileName + fileExtension)))
            {
                newFileName = GetTypeUniqueName(
                    GenerateUniqueName(newFileName),
                    classObject);
            }
            return newFileName;
        }

        #endregion

        #region Get Unique Name

        /// <summary>
        /// Gets a unique name for the given base name.
        /// </summary>
        /// <param name="baseName">Name to start with (typically the prefered name)</param>		
        /// <param name="codeElement">Code element to get a name for.</param>
        /// <returns>A unique name for the baseName</returns>
        public static string GetUniqueName(string baseName, object codeElement)
        {
            return GetUniqueName(baseName, codeElement, false);
        }

        /// <summary>
        /// Gets a unique name for the given base name.
        /// </summary>
        /// <param name="baseName">Name to start with (typically the prefered name)</param>		
        /// <param name="codeElement">Code element to get a name for.</param>
        /// <param name="isAttributeType">
        ///   true if the code element is type used as a custom attribute, false otherwise.
        /// </param>
        /// <returns>A unique name for the baseName</returns>
        public static string GetUniqueName(
            string                                baseName,
            object                               codeElement,
            bool                        isAttributeType)
        {
            string                             newName = string.Empty;
            INamespace            codeElementAsNamespace = null;
            INamespaceDeclaration codeElementAsNamespaceDeclaration = null;
            IClassBase                  codeElementAsType = null;
            IMember                       codeElementAsMember = null;
            IParameter                 codeElementAsParameter = null;
            ITypeParameter         codeElementAsTypeParameter = null;
            IMemberChild                codeElementAsMemberChild = null;

            // Each cast is tried in turn and the first interface that matches wins. An object
            // implementing several of these interfaces is handled as the earliest one: namespace,
            // then namespace declaration, type, member, parameter, type parameter, member child.
            if (codeElement != null)
            {
                codeElementAsNamespace = codeElement as INamespace;

                if (codeElementAsNamespace != null)
                {
                    newName = GetNamespaceUniqueName(
                        baseName,
                        codeElementAsNamespace);
                }
                else
                {
                    codeElementAsNamespaceDeclaration =
                        codeElement as INamespaceDeclaration;

                    if (codeElementAsNamespaceDeclaration != null)
                    {
                        newName = GetNamespaceUniqueName(
                            baseName,
                            codeElementAsNamespaceDeclaration);
                    }
                    else
                    {
                        codeElementAsType = codeElement as IClassBase;

                        if (codeElementAsType != null)
                        {
                            newName = GetTypeUniqueName(
                                baseName,
                                codeElementAsType,
                                isAttributeType);
                        }
                        else
                        {
                            codeElementAsMember = codeElement as IMember;

                            if (codeElementAsMember != null)
                            {
                                newName = GetMemberUniqueName(
                                    baseName,
                                    codeElementAsMember);
                            }
                            else
                            {
                                codeElementAsParameter =
                                    codeElement as IParameter;

                                if (codeElementAsParameter != null)
                                {
                                    // Parameter names are made unique within the owning member,
                                    // not within the parameter itself.
                                    newName = GetMemberParameterUniqueName(
                                        baseName,
                                        codeElementAsParameter.Parent);
                                }
                                else
                                {
                                    codeElementAsTypeParameter =
                                        codeElement as ITypeParameter;

                                    if (codeElementAsTypeParameter != null)
                                    {
                                        // Type parameter names are made unique within the owner's
                                        // type parameter list.
                                        newName = GetTypeParameterUniqueName(
                                            baseName,
                                            codeElementAsTypeParameter.Owner);
                                    }
                                    else
                                    {
                                        codeElementAsMemberChild =
                                            codeElement as IMemberChild;

                                        if (codeElementAsMemberChild != null)
                                        {
                                            newName =
                                                GetMemberChildUniqueName(
                                                    baseName,
                                                    codeElementAsMemberChild);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // An empty result means no supported element type matched the given object. That
                // case, or an empty name coming back from a resolver, throws.
                if (newName.Length > 0)
                {
                    ICompilationUnit unit = null;
                    
                    // The order of these checks matters. It mirrors the casts above, and only the
                    // variable set by the cast that matched is non-null.
                    if (codeElementAsMember != null)
                    {
                        unit = codeElementAsMember.Unit;
                    }
                    else if (codeElementAsParameter != null)
                    {
                        unit = codeElementAsParameter.Parent.Unit;
                    }
                    else if (codeElementAsMemberChild != null)
                    {
                        unit = codeElementAsMemberChild.Parent.Unit;
                    }
                    else if (codeElementAsType != null)
                    {
                        unit = codeElementAsType.TypeDeclarations.FirstDeclaration.Unit;
                    }
                    else if (codeElementAsNamespaceDeclaration != null)
                    {
                        unit = codeElementAsNamespaceDeclaration.Unit;
                    }
                    
                    // Namespaces skip the keyword check, and so do type parameters, which leave
                    // unit null here.
                    if (unit != null
                        && codeElementAsNamespace == null)
                    {
                        // A name that is a language keyword of the element's compilation unit is
                        // numbered and then checked again in full. Example: "class" becomes
                        // "class1", which is then re-tested for clashes.
                        if (unit.IsKeyword(newName))
                        {
                            // try to append a number to the name
                            newName = GenerateUniqueName(newName);
                            // recurse to search for unique name
                            newName = GetUniqueName(newName, codeElement);
                        }
                    }
                    return newName;
                }
                
                throw new ArgumentException(
                    CodeElementNotFound,
                    "codeElement");
            }
            // A null code element gives an empty string and no exception.
            return string.Empty;
        }

        /// <summary>
        /// Gets fully qualified namespace declaration name unique name.
        /// </summary>
        /// <param name="baseName">
        ///   The name that should serve as a starting point for the name to be generated.
        /// </param>
        /// <param name="namespaceDeclaration">
        ///   The namespace declaration for which the fully qualified name should be generated.
        /// </param>
        /// <returns>
        ///   Unique name for the fully qualified name of <paramref name="namespaceDeclaration"/>.
        /// </returns>
        private static string GetNamespaceUniqueName(
            string                                  baseName,
            INamespaceDeclaration     namespaceDeclaration)
        {
            string newName = baseName;
            bool isCaseSensitive =
                namespaceDeclaration.ProjectFile.Project.CaseSensitive;
            
            while (!IsUniqueFQNamespaceName(
                newName,
                namespaceDeclaration.FullyQualifiedName,
                isCaseSensitive))
            {
                newName = GenerateUniqueName(newName);
            }

            return newName;
        }

        /// <summary>
        /// Gets fully qualified namespace unique name.
        /// </summary>
        /// <param name="baseName">
        ///   The name that should serve as a starting point for the name to be generated.
        /// </param>
        /// <param name="nameSpace">
        ///   The namespace for which the fully qualified name should be generated.
        /// </param>
        /// <returns>
        ///   Unique name for the fully qualified name of <paramref name="nameSpace"/>.
        /// </returns>
        private static string GetNamespaceUniqueName(
            string                                  baseName,
            INamespace                                nameSpace)
        {
            string newName = baseName;
            // Only the first project's case sensitivity is used when the namespace spans several
            // projects. It defaults to case-insensitive when there are no projects.
            bool isCaseSensitive = nameSpace.Projects != null ?
                nameSpace.Projects[0].CaseSensitive : false; // default

            while (!IsUniqueFQNamespaceName(
                newName,
                nameSpace.FullyQualifiedName,
                isCaseSensitive))
            {
                newName = GenerateUniqueName(newName);
            }

            return newName;
        }

        /// <summary>
        /// Gets fully qualified type name unique name.
        /// </summary>
        /// <param name="baseName">
        ///   The name that should serve as a starting point for the name to be generated.
        /// </param>
        /// <param name="classBase"></param>
        /// <returns>
        ///   Unique name for the fully qualified name of <paramref name="classBase"/>.
        /// </returns>
        private static string GetTypeUniqueName(
            string                                      baseName,
            IClassBase                                 classBase)
        {
            return GetTypeUniqueName(baseName, classBase, false);
        }

        /// <summary>
        /// Gets fully qualified type name unique name.
        /// </summary>
        /// <param name="baseName">
        ///   The name that should serve as a starting point for the name to be generated.
        /// </param>
        /// <param name="classBase"></param>
        /// <param name="isAttributeType">
        ///   true if the code element is type used as a custom attribute, false otherwise.
        /// </param>
        /// <returns>
        ///   Unique name for the fully qualified name of <paramref name="classBase"/>.
        /// </returns>
        private static string GetTypeUniqueName(
            string                                      baseName,
            IClassBase                                 classBase,
            bool                            isAttributeType)
        {
            string   newName = baseName;
            ITypeDeclaration typeDeclaration = classBase.TypeDeclarations.FirstDeclaration;
            // Without a project file the comparison defaults to case-sensitive, which differs from
            // the namespace default above.
            bool               isCaseSensitive = typeDeclaration.ProjectFile != null
                                                 ? typeDeclaration.ProjectFile.Project.CaseSensitive
                                                 : true; // default

            IClassInterface        classInterface = classBase as IClassInterface;
            bool              hasGenericTypeParameter =
                                                 classInterface != null
                                                 && classInterface.TypeParameters != null
                                                 && classInterface.TypeParameters.Count > 0;

            bool              hasGenericDelegate = false;
            if(classBase is IDelegate)
            {
                IMethod invokeMethod = ((IDelegate) classBase).InvokeMethod;

                if(invokeMethod != null)
                {
                    hasGenericDelegate = invokeMethod.TypeParameters != null
                      && invokeMethod.TypeParameters.Count > 0;
                }
            }

            string attributeSuffix = string.Empty;

            if (isAttributeType)
            {
                // The length must be strictly greater, so a name that is exactly "Attribute" keeps
                // the suffix. This prevents it from being cut down to an empty stem.
                if (newName.Length > ATTRIBUTE_CLASS_NAME_SUFFIX.Length)
                {
                    // split 'Attribute' off the attribute type name if present
                    if ((isCaseSensitive &&
                        newName.EndsWith(ATTRIBUTE_CLASS_NAME_SUFFIX))
                        || (!isCaseSensitive
                        && newName.ToLowerInvariant().EndsWith(
                        ATTRIBUTE_CLASS_NAME_SUFFIX.ToLowerInvariant())))
                    {
                        // The suffix is taken from the name itself and not from the constant, so
                        // its original casing is kept when the comparison is case-insensitive.
                        attributeSuffix = newName.Substring(
                            newName.Length - ATTRIBUTE_CLASS_NAME_SUFFIX.Length);
                        newName = newName.Substring(0, newName.Length -
                            ATTRIBUTE_CLASS_NAME_SUFFIX.Length);
                    }
                }
            }

            // When an Attribute suffix was split off, no backtick arity is added, even for a
            // generic type.
            if (attributeSuffix.Length > 0)
            {
                // check the name together with its 'Attribute' suffix
                string nameWithSuffix = newName + attributeSuffix;
                // Uniqueness is tested on the full suffixed name, but numbers go onto the stem.
                // "FooAttribute" becomes "Foo1Attribute", not "FooAttribute1".
                while (!IsUniqueName(
                    nameWithSuffix,
                    typeDeclaration,
                    classBase,
                    isCaseSensitive))
                {
                    newName = GenerateUniqueName(newName);
                    nameWithSuffix = newName + attributeSuffix;
                }
            }
            else
            {
                if (hasGenericTypeParameter
                    && classInterface.TypeParameters.Count > 0)
                {
                    // Generic types are looked up under their arity-qualified name, so the
                    // candidate is checked as "Name`N". Example: a class with two type parameters
                    // is checked as "Map`2".
                    newName += BACKTICK + classInterface.TypeParameters.Count;
                }
                else if (hasGenericDelegate)
                {
                    // A generic delegate takes its arity from the type parameters of its Invoke
                    // method, not from the delegate type.
                    newName += BACKTICK + ((IDelegate)classBase).InvokeMethod.TypeParameters.Count;
                }

                while (!IsUniqueName(
                    newName,
                    typeDeclaration,
                    classBase,
                    isCaseSensitive))
                {
                    // Strip off back-tick specifier for generic types
                    // since it is not a valid character for file and
                    // project file names.
                    if (hasGenericTypeParameter || hasGenericDelegate)
                    {
                        // The arity suffix has to come off before GenerateUniqueName runs.
                        // Otherwise the digits after the backtick would be incremented instead of
                        // the name, so "List`1" would turn into "List`2" rather than "List1`1".
                        newName = newName.Substring(0, newName.IndexOf(BACKTICK, StringComparison.Ordinal));
                    }
                    newName = GenerateUniqueName(newName);

                    if (hasGenericTypeParameter
                        && classInterface.TypeParameters.Count > 0)
                    {
                        newName += BACKTICK + classInterface.TypeParameters.Count;
                    }
                    else if (hasGenericDelegate)
                    {
                        newName += BACKTICK + ((IDelegate)classBase).InvokeMethod.TypeParameters.Count;
                    }
                }

                // Strip off back-tick specifier for generic types now that
                // the unique name has been found.
                if (hasGenericTypeParameter || hasGenericDelegate)
                {
                    // The backtick suffix is used only during lookup and never appears in the
                    // returned name.
                    newName = newName.Substring(0, newName.IndexOf(BACKTICK, StringComparison.Ordinal));
                }
            }

            if (attributeSuffix.Length > 0)
            {
                return newName + attributeSuffix;
            }

            return newName;
        }

        /// <summary>
        /// Gets member unique name.
        /// </summary>
        /// <param name="baseName">
        ///   The name that should serve as a starting point for the name to be generated.
        /// </param>
        /// <param name="member">
        ///   The member for which the unique name should be generated.
        /// </param>
        /// <returns>
        ///   Unique name for <paramref name="member"/>.
        /// </returns>
        private static string GetMemberUniqueName(
            string                                       baseName,
            IMember                                       member)
        {
            string newName = baseName;
            bool isCaseSensitive = member.ProjectFile.Project.CaseSensitive;

            while (!IsUniqueName(newName,
                member,
                isCaseSensitive))
            {
                newName = GenerateUniqueName(newName);
            }

            return newName;
        }

        /// <summary>
        /// Gets member child unique name.
        /// </summary>
        /// <param name="baseName">
        ///   The name that should serve as a starting point for the name to be generated.
        /// </param>
        /// <param name="member">
        ///   The member child for which the unique name should be generated.
        /// </param>
        /// <returns>
        ///   Unique name for <paramref name="member"/>.
        /// </returns>
        private static string GetMemberChildUniqueName(
            string                                       baseName,
            IMemberChild                                 member)
        {
            string newName = baseName;
            bool isCaseSensitive = member.Parent.ProjectFile.Project.CaseSensitive;

            while (!IsMemberChildUniqueName(newName,
                member,
                isCaseSensitive))
            {
                newName = GenerateUniqueName(newName);
            }

            return newName;
        }

        #endregion

        #region Is Unique Name

        /// <summary>
        /// Check whether <paramref name="baseName"/> will generate a unique
        /// unit identifier.
        /// </summary>
        /// <param name="baseName">
        ///   String that is to be tested for uniqueness.
        /// </param>
        /// <param name="codeElement">
        ///   The code element against which the uniqueness test should be
        ///   performed.
        /// </param>
        /// <returns>
        ///   true if <paramref name="baseName"/> will generate a unique name,
        ///   false otherwise.
        /// </returns>
        public static bool IsUniqueName(
            string                                     baseName,
            object                                    codeElement)
        {
            bool result = false;

            INamespace codeElementAsNamespace = codeElement as INamespace;

            if (codeElementAsNamespace != null)
            {
                result = codeElementAsNamespace.Projects != null ?
                                   codeElementAsNamespace.Projects[0].CaseSensitive : false; // default

                return IsUniqueFQNamespaceName(baseName,
                                               codeElementAsNamespace.FullyQualifiedName,
                                               result);
            }
                        
            INamespaceDeclaration ns = codeElement as INamespaceDeclaration;
            
            if(ns != null)
            {
                result = ns.ProjectFile.Project.CaseSensitive;

                return IsUniqueFQNamespaceName(baseName,
                                               ns.FullyQualifiedName,
                                               result);
            }

            IClassBase classBase = codeElement as IClassBase;
            ITypeDeclaration typeDeclaration;

            if (classBase != null)
            {
                typeDeclaration = classBase.TypeDeclarations.FirstDeclaration;
                result = typeDeclaration.ProjectFile.Project.CaseSensitive;

                return IsUniqueName(baseName,
                                    typeDeclaration,
                                    classBase,
                                    result);
            }

            IMember member = codeElement as IMember;

            if (member != null)
            {
                result = member.ProjectFile.Project.CaseSensitive;

                return IsUniqueName(baseName,
                                    member,
                                    result);
            }

            IParameter parameter = codeElement as IParameter;

            if (parameter != null)
            {
                result = parameter.Parent.ProjectFile.Project.CaseSensitive;
                return IsUniqueParameterName(baseName,
                                             parameter.Parent,
                                             result);
            }

            if (codeElement != null)
            {
                ITypeParameter typeParameter = codeElement as ITypeParameter;

                if (typeParameter != null)
                {
                    ITypeParameters typeParameters = typeParameter.Owner;
                    // If the owner is neither a method nor a type declaration, result stays false
                    // and the comparison is case-insensitive.
                    if (typeParameters is IMethod)
                    {
                        result =
                          ((IMethod)typeParameters).ProjectFile.Project.CaseSensitive;
                    }
                    else if (typeParameters is ITypeDeclaration)
                    {
                        result =
                          ((ITypeDeclaration)typeParameters).ProjectFile.Project.CaseSensitive;
                    }
                    return IsUniqueTypeParameterName(baseName,
                                                     typeParameters,
                                                     result);
                }
            }

            IMemberChild memberChild = codeElement as IMemberChild;
            if (memberChild != null)
            {
                result = memberChild.Parent.ProjectFile.Project.CaseSensitive;
                return IsMemberChildUniqueName(baseName,
                    memberChild,
                    result);
            }

            // Reached only when the element matches none of the supported kinds, including when it
            // is null.
            throw new ArgumentException(CodeElementNotFound);
        }

        /// <summary>
        /// Determines whether fully qualified namespace name is unique.
        /// That means that if <paramref name="baseName"/> and
        /// <paramref name="fullyQualifiedName"/> are merged to obtain
        /// a candidate for the fully qualified name then the candidate
        /// is not an already existing fully qualified namespace name.
        /// </summary>
        /// <param name="baseName">
        ///   Initial name of the fully qualified namespace name.
        /// </param>
        /// <param name="fullyQualifiedName">
        ///   Existing fully qualified namespace name to match against
        ///   the candidate.
        /// </param>
        /// <param name="isCaseSensitive">
        ///   true to compare case-sensitively, false otherwise.
        /// </param>
        /// <returns>
        ///   true if no namespace with the candidate name exists,
        ///   false otherwise.
        /// </returns>
        private static bool IsUniqueFQNamespaceName(
            string                                           baseName,
            string                                   fullyQualifiedName,
            bool                                      isCaseSensitive)
        {
            IParserService ps = (IParserService) ServiceManager.Services.GetService(
                typeof (IParserService));
            
            // The candidate is a sibling of the existing namespace: the last segment is replaced
            // by baseName. Example: "A.B.C" with "D" is checked as "A.B.D", and a name without
            // dots is checked as "D" alone.
            int baseDelimiterPosition = fullyQualifiedName.LastIndexOf('.');
            string fqn;
            
            if(baseDelimiterPosition < 0) {
                fqn = baseName;
            } else {
                fqn = fullyQualifiedName.Substring(0, baseDelimiterPosition) +
                                  '.' + baseName;
            }
            
            // The namespace counts as unique only when the parser service finds no namespace under
            // the candidate name.
            return ps.GetNamespace(fqn, null, isCaseSensitive) == null;
        }

        /// <summary>
        /// Determines whether fully qualified class name is unique.
        /// That means that if <paramref name="baseName"/> and
        /// <paramref name="typeDeclaration"/> are merged to obtain
        /// a candidate for the fully qualified name then the candidate
        /// is not an already existing fully qualified class name.
        /// </summary>
        /// <param name="baseName">
        ///   Initial name of the fully qualified class name.
        /// </param>
        /// <param name="typeDeclaration">
        ///   Existing fully qualified class name to match against
        ///   the candidate.
        /// </param>
        /// <param name="classBase">
        ///   The class for which the name match is to be conducted.
        /// </param>
        /// <param name="isCaseSensitive">
        ///   true to compare case-sensitively, false otherwise.
        /// </param>
        /// <returns>
        ///   true if the candidate name is not used yet, false otherwise.
        /// </returns>
        private static bool IsUniqueName(
            string                                          baseName,
            ITypeDeclaration                      typeDeclaration,
            IClassBase                                 classBase,
            bool                                      isCaseSensitive)
        {
            string nameSpaceFqName = typeDeclaration.NamespaceDeclaration.FullyQualifiedName;

            string superName = string.Empty;
            IType superType = classBase.Parent;

            // Builds the dotted chain of enclosing type names, outermost first, each followed by a
            // dot. Example: nested in Outer.Inner this gives "Outer.Inner.", so lookups use
            // "Ns.Outer.Inner.Name".
            while (superType != null)
            {
                superName = superType.Name + "." + superName;
                superType = superType.Parent;
            }

            if (classBase.InnerTypeMembers != null)
            {
                if (classBase.InnerTypeMembers.Count > 0)
                {
                    IClassInterface innerClass = classBase as IClassInterface;
                    if (innerClass != null)
                    {
                        // A name that matches one of this type's own nested types is rejected.
                        if (innerClass.SearchInnerType(baseName,
                                                       isCaseSensitive) != null)
                        {
                            return false;
                        }
                    }
                }
            }

            // Search the name among the members of the enclosing namespace
            if (typeDeclaration.NamespaceDeclaration.SearchNamespaceMember(
                baseName,
                isCaseSensitive,
                false) != null)
            {
                return false;
            }

            IParserService parserService = ServiceManager.Services.GetService(
                typeof(IParserService)) as IParserService;

            if(typeDeclaration.ProjectFile != null) {
                // A type name that matches an existing namespace in the project is rejected too,
                // so the type and the namespace do not clash.
                if(parserService.NamespaceExists(
                    baseName,
                    typeDeclaration.ProjectFile.Project,
                    isCaseSensitive))
                {
                    return false;
                }
            }

            // Each kind of type lives in its own parser index: classes, enums, type parameters,
            // delegates and system classes. A free name must be absent from all of them.
            if (parserService.GetClass(
                classBase.Project != null ? classBase.Project.Name : null,
                nameSpaceFqName + "." + superName + baseName,
                isCaseSensitive) != null)
            {
                return false;
            }

            if (parserService.GetEnum(
                classBase.Project != null ? classBase.Project.Name : null,
                nameSpaceFqName + "." + superName + baseName,
                isCaseSensitive) != null)
            {
                return false;
            }

            if (parserService.GetTypeParameter(
                classBase.Project != null ? classBase.Project.Name : null,
                nameSpaceFqName + "." + superName + baseName,
                isCaseSensitive) != null)
            {
                return false;
            }

            if (parserService.GetDelegate(
                classBase.Project != null ? classBase.Project.Name : null,
                nameSpaceFqName + "." + superName + baseName,
                isCaseSensitive) != null)
            {
                return false;
            }

            if (parserService.GetSystemClass(nameSpaceFqName + "." + superName + baseName, isCaseSensitive) != null)
            {
                return false;
            }

            superType = classBase.Parent;
            if (superType != null)
            {
                // Check for inner classes
                IClassInterface superClass = superType as IClassInterface;
                if (superClass != null)
                {
                    // For a nested type, any member of the enclosing class with the same name is
                    // also a clash.
                    if (superClass.SearchMember(baseName) != null)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Determines whether the candidate name is unique.
        /// That means that if <paramref name="baseName"/> and
        /// <paramref name="member"/> are merged to obtain
        /// a candidate from the <paramref name="member"/> and the
        /// candidate is is checked for unique class name.
        /// </summary>
        /// <param name="baseName">
        ///   Initial name of the class name.
        /// </param>
        /// <param name="member">
        ///   The member for which the check is to be performed.
        /// </param>
        /// <param name="isCaseSensitive">
        ///   true to compare case-sensitively, false otherwise.
        /// </param>
        /// <returns>
        ///   true if the candidate name is not used yet, false otherwise.
        /// </returns>
        private static bool IsUniqueName(string    baseName,
                                         IMember  member,
                                         bool     isCaseSensitive)
        {
            if (member.Parent is IClassInterface)
            {
                IClassInterface parentClass = (IClassInterface)member.Parent;
                IParserService parserService = ServiceManager.Services.GetService(
                    typeof(IParserService)) as IParserService;
                // The base class list is brought up to date first, because SearchMemberNameInClass
                // walks BaseClasses to reject names that inherited members already use.
                parserService.UpdateBaseClasses(parentClass, isCaseSensitive);

                // The declaration is chosen by the member's own file name, which matters for types
                // that are split across several files.
                ITypeDeclaration nameDeclaration = parentClass.TypeDeclarations[member.ProjectFile.FullName];
                return SearchMemberNameInClass(baseName, nameDeclaration, parentClass, isCaseSensitive);
            }
            // Enum members only need to differ from the other members of the same enum. Any other
            // parent accepts the name.
            if (member.Parent is IEnum)
            {
                IEnum parentEnum = (IEnum)member.Parent;
                EnumMemberCollection members = parentEnum.Members;

                for (int i = 0, count = members.Count; i < count; i++)
                {
                    IEnumMember enumMember = members[i];
                    if (String.Compare(enumMember.Name,
                        baseName, isCaseSensitive ?
                        StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return false;
                    }
                }
            }
            else if (member.Parent is IDelegate)
            {
                return true;
            }

            return true;
        }

        /// <summary>
        /// Determines whether the member name is unique.
        /// That means that if <paramref name="baseName"/> and
        /// <paramref name="td"/> and <paramref name="ci"/> are
        /// checked for unique member name.
        /// </summary>
        /// <param name="baseName">
        ///   Initial name of the member name.
        /// </param>
        /// <param name="td"></param>
        /// <param name="ci">
        ///   The class for which the check is to be performed.
        /// </param>
        /// <param name="isCaseSensitive">
        ///   true to compare case-sensitively, false otherwise.
        /// </param>
        /// <returns>
        ///   true if the member name is not used yet, false otherwise.
        /// </returns>
        private static bool SearchMemberNameInClass(
            string                                         baseName,
            ITypeDeclaration                                     td,
            IClassInterface                                      ci,
            bool                                       isCaseSensitive)
        {
            // A member name must also be free as a type name in the class's scope, so it does not
            // clash with nested or sibling types.
            if (!IsUniqueName(baseName, td, ci, isCaseSensitive))
            {
                return false;
            }

            ConstantCollection constants = ci.Constants;
            for (int i = 0, count = constants.Count; i < count; i++)
            {
                IConstant constant = constants[i];
                if (String.Compare(constant.Name,
                    baseName, isCaseSensitive ?
                    StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return false;
                }
            }

            FieldCollection fields = ci.Fields;
            for (int i = 0, count = fields.Count; i < count; i++)
            {
                IField field = fields[i];
                if (String.Compare(field.Name,
                    baseName, isCaseSensitive ?
                    StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return false;
                }
            }

            MethodCollection methods = ci.Methods;
            for (int i = 0, count = methods.Count; i < count; i++)
            {
                IMethod method = methods[i];
                // Methods are compared by DisplayName, while every other member kind is compared
                // by Name.
                if (String.Compare(method.DisplayName,
                    baseName, isCaseSensitive ?
                    StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return false;
                }
            }

            IndexerCollection indexers = ci.Indexers;
            for (int i = 0, count = indexers.Count; i < count; i++)
            {
                IIndexer indexer = indexers[i];
                if (String.Compare(indexer.Name,
                    baseName, isCaseSensitive ?
                    StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return false;
                }
            }

            PropertyCollection properties = ci.Properties;
            for (int i = 0, count = properties.Count; i < count; i++)
            {
                IProperty property = properties[i];
                if (String.Compare(property.Name,
                    baseName, isCaseSensitive ?
                    StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return false;
                }
            }

            OperatorCollection operators = ci.Operators;
            for (int i = 0, count = operators.Count; i < count; i++)
            {
                IOperator oper = operators[i];
                if (String.Compare(oper.Name,
                    baseName, isCaseSensitive ?
                    StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return false;
                }
            }

            EventCollection events = ci.Events;
            for (int i = 0, count = events.Count; i < count; i++)
            {
                IEvent classEvent = events[i];
                if (String.Compare(classEvent.Name,
                    baseName, isCaseSensitive ?
                    StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return false;
                }
            }

            if (ci.BaseClasses.Count > 0)
            {
                ClassCollection baseClasses = ci.BaseClasses;
                for (int i = 0, count = baseClasses.Count; i < count; i++)
                {
                    // Recurses through the whole base class chain with the same declaration, so
                    // inherited member names count as taken. Each base is cast to IClassInterface.
                    if (!SearchMemberNameInClass(baseName,
                        td, baseClasses[i], isCaseSensitive))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Determines whether the member child name is unique.
        /// That means that if <paramref name="baseName"/> and
        /// <paramref name="member"/> are
        /// checked for unique member child name.
        /// </summary>
        /// <param name="baseName">
        ///   Initial name of the member name.
        /// </param>
        /// <param name="member">
        ///   The member for which the check is to be performed.
        /// </param>
        /// <param name="isCaseSensitive">
        ///   true to compare case-sensitively, false otherwise.
        /// </param>
        /// <returns>
        ///   true if the member child name is not used yet, false otherwise.
        /// </returns>
        private static bool IsMemberChildUniqueName(
            string                                          baseName,
            IMemberChild                                      member,
            bool                                       isCaseSensitive)
        {
            ILocalVariable localParameter = member as ILocalVariable;

            if (localParameter != null)
            {
                IMethod parentMethod =
                    localParameter.Parent as IMethod;

                // A local must not shadow a parameter of its method.
                if (parentMethod != null)
                {
                    ParameterCollection methodParameters = parentMethod.Parameters;
                    for (int i = 0, count = parentMethod.Parameters.Count; i < count; ++i)
                    {
                        IParameter methodParameter = methodParameters[i];
                        if (String.Compare(methodParameter.Name,
                            baseName, isCaseSensitive ?
                            StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            return false;
                        }
                    }
                }

                // The parent is tested for IRoutine on its own, so a parent that is both a method
                // and a routine gets both checks.
                IRoutine parentRoutine = localParameter.Parent as IRoutine;

                if (parentRoutine != null)
                {
                    LocalConstantCollection routineConstants = parentRoutine.Constants;
                    for (int i = 0, count = routineConstants.Count; i < count; ++i)
                    {
                        ILocalVariable item = routineConstants[i];
                        if (String.Compare(item.Name,
                            baseName, isCaseSensitive ?
                            StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            return false;
                        }
                    }

                    VariableCollection routineVariables = parentRoutine.Variables;
                    for (int i = 0, count = routineVariables.Count; i < count; ++i)
                    {
                        ILocalVariable item = routineVariables[i];
                        if (String.Compare(item.Name,
                            baseName, isCaseSensitive ?
                            StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            return false;
                        }
                    }
                }

                if (parentMethod != null)
                {
                    // Parameter names of anonymous methods declared in the parent method also
                    // block a local name.
                    if (!IsMethodRoutineUniqueName(baseName,
                        parentMethod.AnonymousMethods,
                        isCaseSensitive))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Determines whether the method routine name is unique.
        /// That means that if <paramref name="baseName"/> and
        /// <paramref name="routines"/> are checked for unique member routine name.
        /// </summary>
        /// <param name="baseName">
        ///   Initial name of the routine name.
        /// </param>
        /// <param name="routines">
        ///   The routine for which the check is to be performed.
        /// </param>
        /// <param name="isCaseSensitive">
        ///   true to compare case-sensitively, false otherwise.
        /// </param>
        /// <returns>
        ///   true if the name is not used by any of the routines, false otherwise.
        /// </returns>
        private static bool IsMethodRoutineUniqueName(
            string                                         baseName,
            MethodCollection                               routines,
            bool                                       isCaseSensitive)
        {
            if (routines != null)
            {
                for (int i = 0, count = routines.Count; i < count; i++)
                {
                    IMethod routine = routines[i];
                    if (!IsUniqueParameterName(baseName,
                        routine,
                        isCaseSensitive))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        #endregion

        #region Get Unique Name

        /// <summary>
        /// Generates a new name based on the supplied baseName by appending
        /// or incrementing a trailing number.
        /// </summary>
        /// <param name="baseName">base name</param>
        /// <returns>new name</returns>
        public static string GenerateUniqueName(string baseName)
        {
            // A null base name returns null. Callers that loop until a name is unique would then
            // pass null into the uniqueness checks.
            if (baseName != null)
            {
                // Walks back over the trailing run of digits, so index ends on the last non-digit
                // character, or -1 when the whole name is digits. Example: "Foo12" leaves index at
                // 2, and the digit run is "12".
                StringBuilder sbBaseName = new StringBuilder(baseName, baseName.Length);
                int index = sbBaseName.Length - 1;

                // Find the index of the last digit.
                while ((index >= 0) && Char.IsDigit(sbBaseName[index]))
                {
                    index--;
                }

                int startNumber = 1; // Default to 1.

                // A trailing number exists only when index stopped before the last character. With
                // no digits the name gets "1" appended, so "Foo" becomes "Foo1" and "Foo12"
                // becomes "Foo13".
                if (index < (sbBaseName.Length - 1))
                {
                    string numberString = baseName.Substring(index + 1);
                    try
                    {
                        // A digit run too long for int makes Parse throw. The exception is
                        // reported to the handled-exception service and startNumber stays 1, so
                        // the whole digit run is replaced by "1" rather than the call failing.
                        startNumber = int.Parse(numberString,
                            CultureInfo.CurrentCulture);

                        // Increment number
                        startNumber++;
                    }
                    catch (Exception ex)
                    {
                        IHandledExceptionService handler = (IHandledExceptionService)ServiceManager.Services.
                            GetService(typeof(IHandledExceptionService));
                        handler.HandledExceptionHandler(ex);
                    }
                }

                // The non-digit prefix is kept as is and only the numeric tail changes. A name
                // made only of digits, such as "7", becomes "8".
                return String.Format(CultureInfo.CurrentCulture, "{0}{1}",
                                    baseName.Substring(0, index + 1),
                                    startNumber.ToString(CultureInfo.CurrentCulture));
            }
            // Unable to generate unique name.
            return null;
        }

        /// <summary>
        /// Gets the member paramater unique name.
        /// </summary>
        /// <param name="baseName">
        ///   The name that should serve as a starting point for the name to be generated.
        /// </param>
        /// <param name="member">
        ///   The member for which the parameter's unique name should be generated.
        /// </param>
        /// <returns>
        ///   Unique name for <paramref name="member"/> parameter.
        /// </returns>
        public static string GetMemberParameterUniqueName(
            string                                          baseName,
            IMember                                            member)
        {
            string newName = baseName;

            // With a null member the name comes back unchanged and is not checked.
            bool isCaseSensitive = member != null ?
                                member.ProjectFile.Project.CaseSensitive : true;

            if (member != null)
            {
                while (!IsUniqueParameterName(newName,
                    member,
                    isCaseSensitive))
                {
                    newName = GenerateUniqueName(newName);
                }
            }

            return newName;
        }

        /// <summary>
        /// Determines whether the member parameter name is unique.
        /// That means that if <paramref name="baseName"/> and
        /// <paramref name="member"/> are checked for unique member parameter name.
        /// </summary>
        /// <param name="baseName">
        ///   Initial name of the member parameter name.
        /// </param>
        /// <param name="member">
        ///   The member for which the check is to be performed.
        /// </param>
        /// <param name="isCaseSensitive">
        ///   true to compare case-sensitively, false otherwise.
        /// </param>
        /// <returns>
        ///   true if the parameter name is not used yet, false otherwise.
        /// </returns>
        public static bool IsUniqueParameterName(string                                         baseName,
                                                    IMember                                       member,
                                                    bool                                      isCaseSensitive)
        {
            #region Method Parameters

            IMethod method = member as IMethod;
            if (method != null)
            {
                ParameterCollection methodParameters = method.Parameters;
                for (int i = 0, count = methodParameters.Count; i < count; i++)
                {
                    IParameter parameter;
                    parameter = methodParameters[i];

                    if (String.Compare(parameter.Name,
                        baseName, isCaseSensitive ?
                        StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return false;
                    }
                }
            }

            #endregion

            #region Indexer Parameters

            IIndexer property = member as IIndexer;
            if (property != null)
            {
                ParameterCollection parameters = property.Parameters;
                for (int i = 0, count = parameters.Count; i < count; i++)
                {
                    IParameter parameter;
                    parameter = parameters[i];

                    if (String.Compare(parameter.Name,
                        baseName, isCaseSensitive ?
                        StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return false;
                    }
                }
            }

            #endregion

            #region Routine Constants and Variables
            IRoutine routine = member as IRoutine;
            if (routine != null)
            {
                VariableCollection routineVariables = routine.Variables;
                for (int i = 0, count = routineVariables.Count; i < count; i++)
                {
                    IVariable item = routineVariables[i];
                    if (String.Compare(item.Name,
                        baseName, isCaseSensitive ?
                        StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return false;
                    }
                }

                LocalConstantCollection routineConstants = routine.Constants;
                for (int i = 0, count = routineConstants.Count; i < count; i++)
                {
                    ILocalConstant item = routineConstants[i];
                    if (String.Compare(item.Name,
                        baseName, isCaseSensitive ?
                        StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return false;
                    }
                }
            }
            #endregion

            #region  Anonymous Method
            IAnonymousMethod anonymousMethod = member as IAnonymousMethod;
            if (anonymousMethod != null)
            {
                if (anonymousMethod.ParentMember != null)
                {
                    // An anonymous method's parameter also has to be unique against its enclosing
                    // member's parameters and locals. This recursion walks outward through nested
                    // anonymous methods.
                    if (!IsUniqueParameterName(baseName,
                        anonymousMethod.ParentMember,
                        isCaseSensitive))
                    {
                        return false;
                    }
                }
            }
            #endregion
            return true;
        }

        /// <summary>
        /// Gets the method unique name for the get accessor.
        /// </summary>
        /// <param name="property">
        ///   The property for which the get accessor name should be generated.
        /// </param>
        /// <returns>
        ///   Unique name for <paramref name="property"/> get accessor name.
        /// </returns>
        public static string GetMethodUniqueNameForGetAccessor(
            IClassContent                                 property)
        {
            string newName = string.Empty;

            if (property != null)
            {
                // A "Get" prefix is added only when the name doesn't already start with "get" in
                // any case. "Count" becomes "GetCount", while "getter" is kept as it is.
                if (!property.Name.ToLower(
                    CultureInfo.CurrentCulture).StartsWith("get"))
                {
                    newName = "Get" + property.Name;
                }
                else
                {
                    newName = property.Name;
                }

                // Uniqueness is judged against the property itself, through the general
                // dispatcher.
                while (!IsUniqueName(newName, property))
                {
                    newName = GenerateUniqueName(newName);
                }
            }

            return newName;
        }

        /// <summary>
        /// Gets the method unique name for the set accessor.
        /// </summary>
        /// <param name="property">
        ///   The property for which the set accessor name should be generated.
        /// </param>
        /// <returns>
        ///   Unique name for <paramref name="property"/> set accessor name.
        /// </returns>
        public static string GetMethodUniqueNameForSetAccessor(
            IClassContent                                 property)
        {
            string newName = string.Empty;

            if (property != null)
            {
                // A "Set" prefix is added only when the name doesn't already start with "set" in
                // any case. "Value" becomes "SetValue".
                if (!property.Name.ToLower(
                    CultureInfo.CurrentCulture).StartsWith("set"))
                {
                    newName = "Set" + property.Name;
                }
                else
                {
                    newName = property.Name;
                }

                while (!IsUniqueName(newName, property))
                {
                    newName = GenerateUniqueName(newName);
                }
            }

            return newName;
        }

        /// <summary>
        /// Gets the type parameter unique name.
        /// </summary>
        /// <param name="baseName">
        ///   Initial name of the type parameter name.
        /// </param>
        /// <param name="member">
        ///   The member for which the check is to be performed.
        /// </param>
        /// <returns>
        ///   Unique name for <paramref name="member"/> type parameter if type
        ///   parameter name is not unique else <paramref name="baseName"/> otherwise.
        /// </returns>
        public static string GetTypeParameterUniqueName(string baseName,
                                                        ITypeParameters member)
        {
            string newName = baseName;
            bool isCaseSensitive = true;

            if (member is IMethod)
            {
                isCaseSensitive = ((IMethod)member).ProjectFile.Project.CaseSensitive;
            }
            else if (member is ITypeDeclaration)
            {
                isCaseSensitive = ((ITypeDeclaration)member).ProjectFile.Project.CaseSensitive;
            }
            else
            {
                // Owners that are neither a method nor a type declaration get the base name back
                // without any check.
                return baseName;
            }

            while (!IsUniqueTypeParameterName(newName,
                member,
                isCaseSensitive))
            {
                newName = GenerateUniqueName(newName);
            }

            return newName;
        }

        /// <summary>
        /// Determines whether the type parameter name is unique.
        /// That means that if <paramref name="baseName"/> and
        /// <paramref name="member"/> are checked for unique member type parameter name.
        /// </summary>
        /// <param name="baseName">
        ///   Initial name of the member type parameter name.
        /// </param>
        /// <param name="member">
        ///   The member for which the check is to be performed.
        /// </param>
        /// <param name="isCaseSensitive">
        ///   true to compare case-sensitively, false otherwise.
        /// </param>
        /// <returns>
        ///   true if the type parameter name is not used yet, false otherwise.
        /// </returns>
        public static bool IsUniqueTypeParameterName(
            string                                          baseName,
            ITypeParameters                                   member,
            bool                                       isCaseSensitive)
        {
            #region Type Parameters

            if (member != null)
            {
                ClassBaseCollection typeParameters = member.TypeParameters;
                for (int i = 0, count = typeParameters.Count; i < count; i++)
                {
                    // Each type parameter entry is cast to IClassBase so that its Name can be
                    // compared.
                    IClassBase parameter = typeParameters[i];
                    if (String.Compare(parameter.Name, baseName, isCaseSensitive ?
                        StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return false;
                    }
                }
            }

            #endregion

            return true;
        }

        #endregion
    }
}
