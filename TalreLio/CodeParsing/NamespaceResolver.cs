/*
 * Resolves names written inside one namespace declaration of a parsed file (types, enums,
 * delegates, module members, namespaces and extension methods) by searching a fixed chain of
 * scopes. A lookup generally tries the parser service's project-wide index, then the declaration's
 * own using list (UsingRef), then the using lists of enclosing namespace declarations found by
 * GetEnclosingNamespaceDeclaration, then the project's imported namespaces, and for C# projects
 * finally the inner types of modules in this namespace. Type hits are recorded in
 * ResolvedTypesTable through RegisterTypeGlobally, mapping the written name to a fully qualified
 * name so a later lookup can go straight to ResolveTypeByName. Extension-method search gathers
 * from every scope instead of stopping at the first hit.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using TalreLio.Core;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
    /// <summary>
    /// Acts as the namespace declaration for a parsed region and answers the base class's lookup
    /// overrides; ParentDeclarationRef links it to an outer declaration, which
    /// GetEnclosingNamespaceDeclaration falls back to when no enclosing declaration is found by
    /// name.
    /// </summary>
    internal sealed class NamespaceResolver : NamespaceDeclarationBase
    {
        /// <summary>
        /// The parser service is fetched from the global service registry once per instance, when
        /// this field initializer runs, so the service must be registered before any resolver is
        /// created.
        /// </summary>
        IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
        /// <summary>
        /// Stores the file, region, parent declaration and compilation unit that the searches read;
        /// currentNamespaceName becomes FullyQualifiedNameValue, which
        /// GetEnclosingNamespaceDeclaration splits on dots and the C# module fallback uses to fetch
        /// this namespace from the parser service.
        /// </summary>
        public NamespaceResolver(IProjectFile file, IRegion region, INamespaceDeclaration namespaceDeclaration,
                           string currentNamespaceName, ICompilationUnit cu, IdentifierCollection parameters)
        {
            ProjectFileRef      = file;
            RegionRef = region;
            ParentDeclarationRef     = namespaceDeclaration;
            CompilationUnitRef = cu;
            FullyQualifiedNameValue = currentNamespaceName;

            // A null parameter list simply leaves the declaration's identifier list as it is.
            if (parameters != null)
            {
                DeclarationIdentifierList.AddRange(parameters);
            }
        }
        /// <summary>
        /// Same as the main constructor but with RegionRef left null.
        /// </summary>
        public NamespaceResolver(IProjectFile file, INamespaceDeclaration namespaceDeclaration,
                           string currentNamespaceName, ICompilationUnit cu, IdentifierCollection parameters) :
                                    this(file, null, namespaceDeclaration, currentNamespaceName, cu, parameters)
        {
        }

        /// <summary>
        /// Does not stop at the first hit: it appends extension methods named methodName from the
        /// own using list, from every enclosing namespace declaration up the parent chain, and from
        /// each project import the parser service can find, in that order, and returns them all; an
        /// empty collection means nothing matched.
        /// </summary>
        public override MethodCollection SearchExtensionMethod(string methodName, bool isCaseSensitive)
        {
            MethodCollection methods = new MethodCollection();
            // project is dereferenced for Imports below, so the compilation unit must belong to a
            // project.
            IProject project = CompilationUnitRef.Project;

            if (UsingRef != null)
            {
                methods.AddRange(UsingRef.SearchExtensionMethod(methodName, isCaseSensitive));
            }

            // Walks outward: each enclosing declaration searches its own scope, then
            // ParentNamespaceDeclaration moves to the next one out until it is null.
            INamespaceDeclaration namespaceDec = this.GetEnclosingNamespaceDeclaration(isCaseSensitive);
            while (namespaceDec != null)
            {
                methods.AddRange(namespaceDec.SearchExtensionMethod(methodName, isCaseSensitive));
                namespaceDec = namespaceDec.ParentNamespaceDeclaration;
            }

            CustomStringCollection importedNamespaces = project.Imports;
            if (importedNamespaces != null)
            {
                for (int i = 0, count = importedNamespaces.Count; i < count; ++i)
                {
                    string sname  = importedNamespaces[i];
                    // Imports that the parser service cannot resolve for this project yield null
                    // and are skipped.
                    INamespace ns = parserService.GetNamespace(sname, project, isCaseSensitive);
                    if (ns != null)
                    {
                        methods.AddRange(ns.SearchExtensionMethod(methodName, isCaseSensitive));
                    }
                }
            }

            return methods;
        }
        /// <summary>
        /// Returns the first member found, searching the own using list, then the using list of
        /// each enclosing declaration from innermost outward, then each project import; when
        /// nothing matches it returns null, or throws a ParserException naming the identifier if
        /// throwException is set.
        /// </summary>
        public override IMember SearchModuleMember(string memberName, bool isCaseSensitive, bool throwException)
        {
            IMember member = null;
            IProject p = CompilationUnitRef.Project;
            if (UsingRef != null)
            {
                member = UsingRef.SearchModuleMember(memberName, isCaseSensitive);
                if (member != null)
                {
                    return member;
                }
            }

            INamespaceDeclaration namespaceDec = this.GetEnclosingNamespaceDeclaration(isCaseSensitive);
            while (namespaceDec != null)
            {
                // Only the enclosing declaration's Using list is consulted here, whereas the
                // extension-method search asks namespaceDec itself.
                member = namespaceDec.Using.SearchModuleMember(memberName, isCaseSensitive);
                if (member != null)
                {
                    return member;
                }

                namespaceDec = namespaceDec.ParentNamespaceDeclaration;
            }

            // Imports are tried in list order, so an earlier import shadows a later one that has a
            // member of the same name.
            CustomStringCollection importedNamespaces = p.Imports;
            if (importedNamespaces != null)
            {
                for (int i = 0, count = importedNamespaces.Count; i < count; ++i)
                {
                    string sname = importedNamespaces[i];
                    INamespace ns = parserService.GetNamespace(sname, p, isCaseSensitive);
                    if (ns != null)
                    {
                        member = ns.SearchModuleMember(memberName, isCaseSensitive);
                        if (member != null)
                        {
                            return member;
                        }
                    }
                }
            }

            // Reaching this point means every scope missed.
            if (member == null)
            {
                if (throwException)
                {
                    throw new ParserException(String.Format(CultureInfo.InvariantCulture,
                                                            "error: unknown identifier '{0}'",
                                                            memberName));
                }
            }

            return member;
        }

        /// <summary>
        /// Looks up a module-level type in the own using list and then in each project import;
        /// enclosing namespace declarations are not walked here, unlike SearchModuleMember. A total
        /// miss returns null, or throws a ParserException when throwException is set.
        /// </summary>
        public override IType SearchModuleType(string memberName, bool isCaseSensitive, bool throwException)
        {
            IType type = null;
            if (UsingRef != null)
            {

                type = UsingRef.SearchModuleType(memberName, isCaseSensitive);
                if (type != null)
                {
                    return type;
                }
            }
            // Both the compilation unit and its project are optional here; without them the import
            // step is skipped and only the own using list has been searched.
            if (CompilationUnitRef != null)
            {
				if (CompilationUnitRef.Project != null)
            	{
                	CustomStringCollection importedNamespaces = CompilationUnitRef.Project.Imports;
                	if (importedNamespaces != null)
                	{
                    	for (int i = 0, count = importedNamespaces.Count; i < count; ++i)
                    	{
                        	string sname = importedNamespaces[i];
                        	INamespace ns = parserService.GetNamespace(sname, CompilationUnitRef.Project, isCaseSensitive);
                        	if (ns != null)
                        	{
                            	type = ns.SearchModuleType(memberName, isCaseSensitive);
                            	if (type != null)
                            	{
                                	return type;
                            	}
                        	}
                    	}
                	}
				}
            }

            if (type == null)
            {
                if (throwException)
                {
                    throw new ParserException(String.Format(CultureInfo.InvariantCulture,
                                                            "error: unknown identifier '{0}'",
                                                             memberName));
                }
            }

            return type;
        }
        
        /// <summary>
        /// Resolves a name that may be a class, enum or delegate, preferring a type declared in
        /// source over one that is an ISystemClass. A cached fully qualified name is tried first.
        /// Otherwise the three searches run without reading the cache and without throwing; for
        /// example, if the class search finds only a system class but the enum search finds a
        /// project enum, the enum is returned. Null input, or no match at all, returns null rather
        /// than throwing.
        /// </summary>
        public override IClassBase SearchNamespaceMember(string baseTypeName, bool isCaseSensitive, bool throwException)
        {
            if (baseTypeName == null)
            {
                return null;
            }

            // ResolvedTypesTable maps a name as written to the fully qualified name recorded by
            // RegisterTypeGlobally; a missing or empty entry, or one the parser service cannot
            // resolve, means the full search runs. The project name passed is null when there is
            // no compilation unit or project.
            string fullyQualifiedName = (string)ResolvedTypesTable[baseTypeName];
            if (fullyQualifiedName != null)
            {
                if (fullyQualifiedName.Length > 0)
                {
                    IClassBase typeReference = parserService.ResolveTypeByName(CompilationUnitRef != null && CompilationUnitRef.Project != null ? CompilationUnitRef.Project.Name : null, fullyQualifiedName);
                    if (typeReference != null)
                    {
                        return typeReference;
                    }
                }
            }

            IClassBase sysClass = null;
            // addTypeToCache is false because the cache was consulted just above; matches found
            // inside the search are still recorded.
            sysClass = SearchType(baseTypeName, false, isCaseSensitive, false, false);
            if ((sysClass != null) && !(sysClass is ISystemClass))
            {
                return sysClass;
            }
            IClassBase sysEnum  = SearchEnum(baseTypeName, isCaseSensitive, false, false);
            if ((sysEnum != null) && !(sysEnum is ISystemClass))
            {
                return sysEnum;
            }
            IClassBase sysDele  = SearchDelegate(baseTypeName, isCaseSensitive, false, false);
            if ((sysDele != null) && !(sysDele is ISystemClass))
            {
                return sysDele;
            }

            // No non-system type was found, so the first system match wins in the fixed order
            // class, enum, delegate.
            if (sysClass != null)
            {
                return sysClass;
            }
            if (sysEnum != null)
            {
                return sysEnum;
            }
            if (sysDele != null)
            {
                return sysDele;
            }

            return null;
        }

        /// <summary>
        /// Returns the namespace named namespaceName as seen from here: the own using list first,
        /// then each enclosing declaration's using list from innermost outward, and last the name
        /// prefixed with each project import; null input returns null.
        /// </summary>
        public override INamespace SearchNamespace(string namespaceName, bool isCaseSensitive)
        {
            if (namespaceName == null)
            {
                return null;
            }

            INamespace nameSpace = null;
            nameSpace = UsingRef.SearchNamespace(namespaceName, isCaseSensitive);
            if (nameSpace != null)
            {
                return nameSpace;
            }
            {
                INamespaceDeclaration namespaceDec = this.GetEnclosingNamespaceDeclaration(isCaseSensitive);
                while (namespaceDec != null)
                {
                    nameSpace = namespaceDec.Using.SearchNamespace(namespaceName, isCaseSensitive);
                    if (nameSpace != null)
                    {
                        return nameSpace;
                    }
                    namespaceDec = namespaceDec.ParentNamespaceDeclaration;
                }
            }
            // Last resort treats namespaceName as relative to an import, for example import
            // "System" and name "IO" give "System.IO".
            nameSpace = SearchCacheImportedNamespace(namespaceName, isCaseSensitive);
            return nameSpace;
        }

        /// <summary>
        /// Treats typeName as relative to each project import in turn and asks the own using list
        /// for a system type of the combined name, for example import "System.Text" plus "Encoding"
        /// looks up "System.Text.Encoding"; the first import that produces a hit wins and null
        /// means none did. The project is reached through ProjectFileRef here, not the compilation
        /// unit.
        /// </summary>
        private IClassBase SearchCacheImportedType(string typeName, bool isCaseSensitive)
        {
            CustomStringCollection importedNamespaces = ProjectFileRef.Project.Imports;
            if (importedNamespaces == null)
            {
                return null;
            }
            int count = importedNamespaces.Count;
            IClassBase pClass = null;
            for (int i = 0; i < count; ++i)
            {
                string sname = importedNamespaces[i];
                pClass = UsingRef.SearchSystemType(sname + "." + typeName, isCaseSensitive);
                if (pClass != null)
                {
                    return pClass;
                }
            }
            return null;
        }
        /// <summary>
        /// Same prefixing scheme as SearchCacheImportedType but for namespaces through
        /// UsingRef.SearchNamespace; returns the first hit, or null when the project has no imports
        /// or no combination names a known namespace.
        /// </summary>
        private INamespace SearchCacheImportedNamespace(string ns1, bool isCaseSensitive)
        {
            CustomStringCollection importedNamespaces = ProjectFileRef.Project.Imports;
            if (importedNamespaces == null)
            {
                return null;
            }
            int     count = importedNamespaces.Count;
            INamespace nameSpace = null;
            for (int i = 0; i < count; ++i)
            {
                string sname = importedNamespaces[i];
                nameSpace = UsingRef.SearchNamespace(sname + "." + ns1, isCaseSensitive);
                if (nameSpace != null)
                {
                    return nameSpace;
                }
            }
            return nameSpace;
        }
        /// <summary>
        /// Search used when only classes or interfaces are acceptable: the parser service's project
        /// index, the own using list (declared types, then system types), each enclosing
        /// declaration's using list with the same two steps per level, and finally the imports.
        /// Every result is cast with as IClassInterface, so a hit of another kind counts as a miss
        /// and the search moves on. Any hit, even one from the parser service, is recorded in the
        /// cache.
        /// </summary>
        private IClassBase SearchCacheParserNamespaceProjectType(string ns1, bool isCaseSensitive)
        {
            IClassInterface pClass = parserService.GetClass(CompilationUnitRef != null && CompilationUnitRef.Project != null ? CompilationUnitRef.Project.Name : null, ns1, isCaseSensitive);
            if (pClass == null)
            {
                pClass = UsingRef.SearchType(ns1, isCaseSensitive) as IClassInterface;
                if (pClass == null)
                {
                    pClass = UsingRef.SearchSystemType(ns1, isCaseSensitive) as IClassInterface;
                    if (pClass == null)
                    {
                        // Stops at the first level that yields a class or interface; the break
                        // leaves pClass set so the import search below is skipped.
                        INamespaceDeclaration namespaceDec = this.GetEnclosingNamespaceDeclaration(isCaseSensitive);
                        while (namespaceDec != null)
                        {
                            pClass = namespaceDec.Using.SearchType(ns1, isCaseSensitive) as IClassInterface;
                            if (pClass != null)
                            {
                                break;
                            }

                            pClass = namespaceDec.Using.SearchSystemType(ns1, isCaseSensitive) as IClassInterface;
                            if (pClass != null)
                            {
                                break;
                            }
                            
                            namespaceDec = namespaceDec.ParentNamespaceDeclaration;
                        }
                    }
                }
            }
            if (pClass == null)
            {
                pClass = SearchCacheImportedType(ns1, isCaseSensitive) as IClassInterface;
            }

            // RegisterTypeGlobally ignores null, so a total miss leaves the cache untouched and
            // returns null.
            return RegisterTypeGlobally(ns1, pClass);
        }

        /// <summary>
        /// Asks the parser service for a dotted name through GetClass with its extra true argument;
        /// a null or undotted name returns null without any query. The name is cut at its first dot
        /// and rejoined with the remainder, which keeps its leading dot, for the query, so
        /// "Outer.Inner" is queried as "Outer" + ".Inner".
        /// </summary>
        private IClassBase SearchProjectInnerType(string ns1, bool isCaseSensitive)
        {
            if (ns1 == null)
            {
                return null;
            }

            int  pos = ns1.IndexOf('.');
            if (pos < 0)
            {
                return null;
            }

            string restOfName = ns1.Substring(pos);
            while (ns1.Length > 0)
            {
                ns1 = ns1.Substring(0, pos);
                // This method checks parserService for null before using it, so an unregistered
                // service makes it return null.
                if (parserService != null)
                {
                    IClassBase res = parserService.GetClass(CompilationUnitRef != null && CompilationUnitRef.Project != null ? CompilationUnitRef.Project.Name : null, ns1 + restOfName, isCaseSensitive, true);
                    if (res != null)
                    {
                        return res;
                    }
                }
                pos = ns1.IndexOf('.');
                if (pos < 0)
                {
                    break;
                }
            }
            return null;
        }
        
        /// <summary>
        /// Same dotted-name scheme as SearchProjectInnerType, but the parser service is asked for a
        /// delegate; undotted names return null without a query.
        /// </summary>
        private IClassBase SearchProjectDelegate(string ns1, bool isCaseSensitive)
        {
            int pos = ns1.IndexOf('.');
            if (pos < 0)
            {
                return null;
            }
            string restOfName = ns1.Substring(pos);
            while (ns1.Length > 0)
            {
                ns1 = ns1.Substring(0, pos);
                IClassBase res = parserService.GetDelegate(CompilationUnitRef != null && CompilationUnitRef.Project != null ? CompilationUnitRef.Project.Name : null, ns1 + restOfName, isCaseSensitive);
                if (res != null)
                {
                    return res;
                }
                pos = ns1.IndexOf('.');
                if (pos < 0)
                {
                    break;
                }
            }
            return null;
        }

        /// <summary>
        /// Same dotted-name scheme again, querying GetEnum; only names containing a dot are looked
        /// up.
        /// </summary>
        private IEnum SearchProjectEnum(string ns1, bool isCaseSensitive)
        {
            int pos = ns1.IndexOf('.');
            if (pos < 0)
            {
                return null;
            }
            string restOfName = ns1.Substring(pos);
            while (ns1.Length > 0)
            {
                ns1 = ns1.Substring(0, pos);
                IEnum res = parserService.GetEnum(CompilationUnitRef != null && CompilationUnitRef.Project != null ? CompilationUnitRef.Project.Name : null, ns1 + restOfName, isCaseSensitive);
                if (res != null)
                {
                    return res;
                }

                pos = ns1.IndexOf('.');
                if (pos < 0)
                {
                    break;
                }
            }
            return null;
        }
      
        /// <summary>
        /// Searches the currently valid namespace declaration
        /// (context) which contains the invocation location.
        /// </summary>
        /// <result>
        /// Namespace declaration that contains the specified location.
        /// </result>
        internal INamespaceDeclaration GetEnclosingNamespaceDeclaration(bool isCaseSensitive)
        {
            // Strips the last segment on each pass and looks for a namespace declaration in this
            // compilation unit with exactly that name, for example "A.B.C" tries "A.B" and then
            // "A"; the first match is the enclosing declaration, and no match falls back to
            // ParentDeclarationRef.
            string ns = FullyQualifiedNameValue;
            int pos   = ns.LastIndexOf('.');

            while (pos >= 0)
            {
                ns = ns.Substring(0, pos);
                INamespaceDeclaration result = SearchCacheNamespaceDeclaration(ns, isCaseSensitive);
                if (result != null)
                {
                    return result;
                }

                pos = ns.LastIndexOf('.');
            }

            // If the parent is another resolver whose own enclosing declaration is this one, null
            // is returned so the two do not name each other as enclosing scope.
            if ((ParentDeclarationRef != null) && (ParentDeclarationRef is NamespaceResolver))
            {
                if (((NamespaceResolver)ParentDeclarationRef).GetEnclosingNamespaceDeclaration(isCaseSensitive) == this)
                {
                    return null;
                }
            }
            return ParentDeclarationRef;
        }
        
        /// <summary>
        /// Scans the compilation unit's namespace declarations for a fully qualified name equal to
        /// ns1, ordinal or ordinal-ignore-case depending on isCaseSensitive; the length test
        /// rejects most candidates before the string comparison, and null names on either side
        /// never match.
        /// </summary>
        private INamespaceDeclaration SearchCacheNamespaceDeclaration(string ns1, bool isCaseSensitive)
        {
            NamespaceDeclarationCollection namespaceDecs = CompilationUnitRef.NamespaceDeclarations;
            if (namespaceDecs != null)
            {
                for (int i = 0, count = namespaceDecs.Count; i < count; ++i)
                {
                    INamespaceDeclaration ns = namespaceDecs[i];
                    if ((ns.FullyQualifiedName != null) && (ns1 != null))
                    {
                        if (ns.FullyQualifiedName.Length == ns1.Length)
                        {
                            if (String.Compare(ns.FullyQualifiedName,
                                               ns1,
                                               isCaseSensitive ? StringComparison.Ordinal :
                                                                 StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                return ns;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Public entry point; it always reads the resolved-types cache first.
        /// </summary>
        public override IClassBase SearchType(string baseTypeName, bool classInterfaceOnly,
                                              bool isCaseSensitive, bool throwException)
        {
            return SearchType(baseTypeName, classInterfaceOnly, isCaseSensitive, throwException, true);
        }
        /// <summary>
        /// Returns the first hit along the longest chain in this class: the cache when
        /// addTypeToCache is set, or, if classInterfaceOnly, the restricted class/interface search;
        /// otherwise the parser service's project class, the dotted inner-type lookup, declared
        /// types in the own and then enclosing using lists, system types under each import, system
        /// types in the own and then enclosing using lists, and for C# projects the inner types of
        /// modules in this namespace. Hits from the using lists onward are cached; the first two
        /// steps return theirs as is. A total miss returns null.
        /// </summary>
        private IClassBase SearchType(string baseTypeName, bool classInterfaceOnly,
                                      bool isCaseSensitive, bool throwException, bool addTypeToCache)
        {
            if (baseTypeName == null)
            {
                return null;
            }

            // addTypeToCache only decides whether the cache is read here; matches found below are
            // recorded regardless.
            if (addTypeToCache)
            {
                string fullyQualifiedName = (string)ResolvedTypesTable[baseTypeName];
                if (fullyQualifiedName != null)
                {
                    if (fullyQualifiedName.Length > 0)
                    {
                        IClassBase typeReference = parserService.ResolveTypeByName(CompilationUnitRef != null && CompilationUnitRef.Project != null ? CompilationUnitRef.Project.Name : null, fullyQualifiedName);
                        if (typeReference != null)
                        {
                            return typeReference;
                        }
                    }
                }
            }
            // This branch returns whatever the restricted search gives, null included, without
            // trying the steps below.
            if (classInterfaceOnly)
            {
                return SearchCacheParserNamespaceProjectType(baseTypeName, isCaseSensitive);
            }

            IClassBase pClass    = parserService.GetClass(CompilationUnitRef != null && CompilationUnitRef.Project != null ? CompilationUnitRef.Project.Name : null, baseTypeName, isCaseSensitive);
            if (pClass != null)
            {
                return pClass;
            }

            pClass    = SearchProjectInnerType(baseTypeName, isCaseSensitive);
            if (pClass != null)
            {
                return pClass;
            }
            if (UsingRef != null)
            {
                pClass = UsingRef.SearchType(baseTypeName, isCaseSensitive);
                if (pClass != null)
                {
                    return RegisterTypeGlobally(baseTypeName, pClass);
                }
            }
            {
                INamespaceDeclaration namespaceDec = this.GetEnclosingNamespaceDeclaration(isCaseSensitive);
                while (namespaceDec != null)
                {
                    pClass = namespaceDec.Using.SearchType(baseTypeName, isCaseSensitive);
                    if (pClass != null)
                    {
                        return RegisterTypeGlobally(baseTypeName, pClass);
                    }
                    namespaceDec = namespaceDec.ParentNamespaceDeclaration;
                }
            }
            // SearchType hits from every using scope have been tried before any system-type lookup
            // starts here, so they take precedence over system types of the same name.
            pClass = SearchCacheImportedType(baseTypeName, isCaseSensitive);
            if (pClass != null)
            {
                return RegisterTypeGlobally(baseTypeName, pClass);
            }
            if (UsingRef != null)
            {
                pClass = UsingRef.SearchSystemType(baseTypeName, isCaseSensitive);
                if (pClass != null)
                {
                    return RegisterTypeGlobally(baseTypeName, pClass);
                }
            }
            {
                INamespaceDeclaration namespaceDec = this.GetEnclosingNamespaceDeclaration(isCaseSensitive);
                while (namespaceDec != null)
                {
                    pClass = namespaceDec.Using.SearchSystemType(baseTypeName, isCaseSensitive);
                    if (pClass != null)
                    {
                        return RegisterTypeGlobally(baseTypeName, pClass);
                    }
                    namespaceDec = namespaceDec.ParentNamespaceDeclaration;
                }
            }
            // Final fallback for C# projects only: fetches this declaration's own namespace from
            // the parser service and asks each module among its inner types for a nested class or
            // interface named baseTypeName; inner types that are not modules are skipped.
            if(ProjectFileRef != null)
            {
            	if (ProjectFileRef.Project != null)
            	{
                	if (ProjectFileRef.Project.Language == ProjectLanguage.CSharp)
                	{
                    	INamespace ns = parserService.GetNamespace(FullyQualifiedNameValue, ProjectFileRef.Project, isCaseSensitive);
                    	if (ns != null)
                    	{
                        	if (ns.InnerTypes != null)
							{
								for (int i = 0, count = ns.InnerTypes.Count; i < count; ++i)
								{
									IModule root = ns.InnerTypes[i] as IModule;
									if (root != null)
									{
										IClassInterface top = root.SearchInnerType(baseTypeName, isCaseSensitive) as IClassInterface;
										if (top != null)
										{
											return RegisterTypeGlobally(baseTypeName, top);
										}
									}
								}
							}
                    	}
					}
				}
            }
            return null;
        }

        /// <summary>
        /// Public entry point; it reads the resolved-types cache.
        /// </summary>
        public override IClassBase SearchDelegate(string baseTypeName, bool isCaseSensitive, bool throwException)
        {
            return SearchDelegate(baseTypeName, isCaseSensitive, throwException, true);
        }
        /// <summary>
        /// Unlike SearchType, the parser service's delegate index is asked before the cache. The
        /// rest runs in order: own using list (delegates, then system types), each enclosing
        /// declaration with the same two steps per level, system types under each import, the
        /// dotted project-delegate lookup, and the C# module fallback. Every hit after the first
        /// step is cached; a miss throws a ParserException naming the delegate when throwException
        /// is set, and otherwise returns null.
        /// </summary>
        private IClassBase SearchDelegate(string baseTypeName, bool isCaseSensitive, bool throwException, bool addTypeToCache)
        {
            IClassBase pClass    = parserService.GetDelegate(CompilationUnitRef != null && CompilationUnitRef.Project != null ? CompilationUnitRef.Project.Name : null, baseTypeName, isCaseSensitive);
            if (pClass != null)
            {
                return pClass;
            }
            if (addTypeToCache)
            {
                string fullyQualifiedName = (string)ResolvedTypesTable[baseTypeName];
                if (fullyQualifiedName != null)
                {
                    if (fullyQualifiedName.Length > 0)
                    {
                        IClassBase typeReference = parserService.ResolveTypeByName(CompilationUnitRef != null && CompilationUnitRef.Project != null ? CompilationUnitRef.Project.Name : null, fullyQualifiedName);
                        if (typeReference != null)
                        {
                            return typeReference;
                        }
                    }
                }
            }
            // The as IDelegate cast turns a non-delegate result into a miss so the search
            // continues.
            pClass = UsingRef.SearchDelegate(baseTypeName, isCaseSensitive) as IDelegate;
            if (pClass != null)
            {
                return RegisterTypeGlobally(baseTypeName, pClass);
            }
            pClass = UsingRef.SearchSystemType(baseTypeName, isCaseSensitive);
            if (pClass != null)
            {
                return RegisterTypeGlobally(baseTypeName, pClass);
            }
            {
                INamespaceDeclaration namespaceDec = this.GetEnclosingNamespaceDeclaration(isCaseSensitive);
                while (namespaceDec != null)
                {
                    pClass = namespaceDec.Using.SearchDelegate(baseTypeName, isCaseSensitive) as IDelegate;
                    if (pClass != null)
                    {
                        return RegisterTypeGlobally(baseTypeName, pClass);
                    }
                    pClass = namespaceDec.Using.SearchSystemType(baseTypeName, isCaseSensitive);
                    if (pClass != null)
                    {
                        return RegisterTypeGlobally(baseTypeName, pClass);
                    }
                    namespaceDec = namespaceDec.ParentNamespaceDeclaration;
                }
            }
            pClass = SearchCacheImportedType(baseTypeName, isCaseSensitive);
            if (pClass != null)
            {
                return RegisterTypeGlobally(baseTypeName, pClass);
            }
            pClass = SearchProjectDelegate(baseTypeName, isCaseSensitive);
            if (pClass != null)
            {
                return RegisterTypeGlobally(baseTypeName, pClass);
            }
            if(ProjectFileRef != null)
            {
            	if(ProjectFileRef.Project != null)
            	{
					if (ProjectFileRef.Project.Language == ProjectLanguage.CSharp)
					{
						INamespace ns = parserService.GetNamespace(FullyQualifiedNameValue, ProjectFileRef.Project, isCaseSensitive);
						if (ns != null)
						{
							if (ns.InnerTypes != null)
							{
								for (int i = 0, count = ns.InnerTypes.Count; i < count; ++i)
								{
									IModule root = ns.InnerTypes[i] as IModule;
									if (root != null)
									{
										// Only nested delegates count; a nested type of another
										// kind is skipped and the next module is tried.
										IDelegate top = root.SearchInnerType(baseTypeName, isCaseSensitive) as IDelegate;
										if (top != null)
										{
											return RegisterTypeGlobally(baseTypeName, top);
										}
									}
								}
							}
						}
					}
				}
			}
            if (throwException)
            {
                throw new ParserException(String.Format(CultureInfo.InvariantCulture,
                                                        "error: unknown delegate type '{0}'",
                                                        baseTypeName));
            }
            return null;
        }
        public override IClassBase SearchEnum(string baseTypeName,  bool isCaseSensitive,  bool throwException)
        {
            return SearchEnum(baseTypeName, isCaseSensitive, throwException, true);
        }
        /// <summary>
        /// Mirrors SearchDelegate for enumerations: the parser service's enum index first, then the
        /// cache when addTypeToCache is set, then the own using list (enums, then system types),
        /// each enclosing declaration, system types under each import, the dotted project-enum
        /// lookup and the C# module fallback, caching each hit after the first step.
        /// </summary>
        private IClassBase SearchEnum(string baseTypeName, bool isCaseSensitive, bool throwException, bool addTypeToCache)
        {
            IClassBase pClass    = parserService.GetEnum(CompilationUnitRef != null && CompilationUnitRef.Project != null ? CompilationUnitRef.Project.Name : null, baseTypeName, isCaseSensitive);
            if (pClass != null)
            {
                return pClass;
            }
            if (addTypeToCache)
            {
                string fullyQualifiedName = (string)ResolvedTypesTable[baseTypeName];
                if (fullyQualifiedName != null)
                {
                    if (fullyQualifiedName.Length > 0)
                    {
                        IClassBase typeReference = parserService.ResolveTypeByName(CompilationUnitRef != null && CompilationUnitRef.Project != null ? CompilationUnitRef.Project.Name : null, fullyQualifiedName);
                        if (typeReference != null)
                        {
                            return typeReference;
                        }
                    }
                }
            }
            if (UsingRef != null)
            {
                pClass = UsingRef.SearchEnum(baseTypeName, isCaseSensitive) as IEnum;
                if (pClass != null)
                {
                    return RegisterTypeGlobally(baseTypeName, pClass);
                }
            }
            if (UsingRef != null)
            {
                pClass = UsingRef.SearchSystemType(baseTypeName, isCaseSensitive);
                if (pClass != null)
                {
                    return RegisterTypeGlobally(baseTypeName, pClass);
                }
            }
            {
                INamespaceDeclaration namespaceDec = this.GetEnclosingNamespaceDeclaration(isCaseSensitive);
                while (namespaceDec != null)
                {
                    // Within each enclosing level the enum search comes before the system-type
                    // search, so a declared enum wins over a system type of the same name at that
                    // level.
                    pClass = namespaceDec.Using.SearchEnum(baseTypeName, isCaseSensitive) as IEnum;
                    if (pClass != null)
                    {
                        return RegisterTypeGlobally(baseTypeName, pClass);
                    }
                    pClass = namespaceDec.Using.SearchSystemType(baseTypeName, isCaseSensitive);
                    if (pClass != null)
                    {
                        return RegisterTypeGlobally(baseTypeName, pClass);
                    }
                    namespaceDec = namespaceDec.ParentNamespaceDeclaration;
                }
            }
            pClass    = SearchCacheImportedType(baseTypeName, isCaseSensitive);
            if (pClass != null)
            {
                return RegisterTypeGlobally(baseTypeName, pClass);
            }
            pClass    = SearchProjectEnum(baseTypeName, isCaseSensitive);
            if (pClass != null)
            {
                return RegisterTypeGlobally(baseTypeName, pClass);
            }
            if(ProjectFileRef != null)
            {
            	if(ProjectFileRef.Project != null)
            	{
					if (ProjectFileRef.Project.Language == ProjectLanguage.CSharp)
					{
						INamespace ns = parserService.GetNamespace(FullyQualifiedNameValue, ProjectFileRef.Project, isCaseSensitive);
						if (ns != null)
						{
							if (ns.InnerTypes != null)
							{
								for (int i = 0, count = ns.InnerTypes.Count; i < count; ++i)
								{
									IModule root = ns.InnerTypes[i] as IModule;
									if (root != null)
									{
										IEnum top = root.SearchInnerType(baseTypeName, isCaseSensitive) as IEnum;
										if (top != null)
										{
											return RegisterTypeGlobally(baseTypeName, top);
										}
									}
								}
							}
						}
					}
				}
            }
            // Every scope missed; the caller chooses between an exception and null.
            if (throwException)
            {
                throw new ParserException(String.Format(CultureInfo.InvariantCulture,
                                                        "error: unknown enumeration type '{0}'",
                                                        baseTypeName));
            }
            return null;
        }

        /// <summary>
        /// Records the fully qualified name of newClass under the name as written, overwriting any
        /// earlier entry, so the next lookup of nameToSet can use ResolveTypeByName directly; for
        /// example registering "Widget" for a class whose FullyQualifiedName is "A.B.Widget" stores
        /// "A.B.Widget". A null newClass leaves the table unchanged, and the argument is returned
        /// so callers can register and return in one statement.
        /// </summary>
        private IClassBase RegisterTypeGlobally(string nameToSet, IClassBase newClass)
        {
            if (newClass != null)
            {
                ResolvedTypesTable[nameToSet] = newClass.FullyQualifiedName;
            }
            return newClass;
        }
    }
}
