/*
 * Resolves partial names of namespaces, types, delegates, enums, system types, extension methods
 * and F# module members against the import directives of one scope. Every actual lookup is
 * delegated to a parser service obtained from the service manager. Most searches try the name as
 * written, then with each plain import as a prefix, then under successively shorter forms of the
 * namespace held by the empty-key alias entry, and finally through alias keys, though the order of
 * these steps differs from search to search. Derived classes fill the compilation unit, the
 * namespace declaration and the import collections, and implement EmptyClone and GetUsingMember.
 * Most searches return the first hit or null; the extension-method search instead gathers hits
 * from every source.
 */
using System;
using System.Collections.Generic;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace Parsing
{
    /// <summary>
    /// Abstract base for a scope of import directives; every search reads the current contents of
    /// the using and alias collections at call time rather than caching results.
    /// </summary>
    internal abstract class AbstractUsing : IUsing
    {
        /// <summary>
        /// Unit the directives belong to; it is assigned only by derived classes. The searches read
        /// its Project first, so it must be set before any of them run.
        /// </summary>
        protected ICompilationUnit compilationUnit;
        /// <summary>
        /// Enclosing namespace declaration, returned by Namespace; when the declaration has a
        /// parent, SearchType also uses it to try imports relative to each enclosing namespace
        /// prefix.
        /// </summary>
        protected INamespaceDeclaration namespaceDeclaration;
        /// <summary>
        /// Source region of the directives, read and written directly by the virtual Region
        /// property.
        /// </summary>
        protected IRegion region;
        /// <summary>
        /// Resolved once, when the instance is constructed, so all searches of this instance use
        /// the parser service registered at that moment; the explicit cast fails if the registered
        /// object is not an IParserService.
        /// </summary>
        private IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
        /// <summary>
        /// Imports without an alias, in declaration order; every search walks them by index, so an
        /// earlier entry wins when several would match.
        /// </summary>
        protected UsingMemberCollection usingMembers = new UsingMemberCollection();
        /// <summary>
        /// Aliased imports, read both by position and by string key. Each entry carries a Key and a
        /// FullyQualifiedName; the entry stored under the empty string key supplies the namespace
        /// that the searches shorten segment by segment.
        /// </summary>
        protected UsingMemberListDictionary aliases = new UsingMemberListDictionary();
        /// <summary>
        /// Identifiers of this scope, handed out by GetIdentifiers and trimmed by PartialCleanup.
        /// </summary>
        protected IdentifierCollection identifiers = new IdentifierCollection();

        /// <summary>
        /// Initializes a new instance of the <see cref="AbstractUsing"/> class.
        /// </summary>
        protected AbstractUsing()
        {
        }

        #region IScope members

        /// <summary>
        /// Gets the namespace this instance belongs to.
        /// </summary>
        /// <value>The namespace this instance belongs to; <c>null</c> if this instance does not belong to a namespace.</value>
        public INamespaceDeclaration Namespace { get { return this.namespaceDeclaration; } }

        /// <summary>
        /// Virtual, so a derived class may override it; the base getter and setter read and write
        /// the region field directly.
        /// </summary>
        public virtual IRegion Region
        {
            get { return this.region; }
            set { this.region = value; }
        }

        /// <summary>
        /// Returns the compilation unit field; virtual, so a derived class may override it.
        /// </summary>
        public virtual ICompilationUnit Unit { get { return this.compilationUnit; } }

        /// <summary>
        /// Returns the stored collection itself rather than a copy, so changes a caller makes to it
        /// are seen by this scope.
        /// </summary>
        public virtual IdentifierCollection GetIdentifiers()
        {
            return identifiers;
        }

        #endregion

        #region IUsing members

        /// <summary>
        /// Gets the names that are imported without alias.
        /// </summary>
        /// <value>The names that are imported without alias.</value>
        /// <remarks>Each string is created by concatenating the segments of the namespace, each segment separated by a '.'.</remarks>
        public UsingMemberCollection Usings { get { return this.usingMembers; } }

        /// <summary>
        /// Gets the names that are imported with alias.
        /// </summary>
        /// <value>The names that are imported with alias.</value>
        /// <remarks>Each string is created by concatenating the segments of the namespace, each segment separated by a '.'.</remarks>
        public UsingMemberListDictionary Aliases { get { return this.aliases; } }

        /// <summary>
        /// <para>Creates an empty clone of this instance.</para>
        /// </summary>
        /// <returns>An empty clone of this instance.</returns>
        public abstract IUsing EmptyClone();

        /// <summary>
        /// <para>Creates a using member for the given parent and fully qualified name.</para>
        /// </summary>
        /// <param name="parent">The using the member belongs to.</param>
        /// <param name="fullQualifiedName">The fully qualified name of the member.</param>
        /// <returns>The created using member.</returns>
        public abstract IUsingMember GetUsingMember(IUsing parent, string fullQualifiedName);

        /// <summary>
        /// <para>Searches for a namespace by a partitial namespace name.</para>
        /// </summary>
        /// <param name="partitialNamespaceName">The partitial namespace name to search for.</param>
        /// <param name="isCaseSensitive">Whether or not the search should be case sensitive.</param>
        /// <returns>The namespace if found; <c>null</c> if no matching namespace was found.</returns>
        public INamespace SearchNamespace(string partitialNamespaceName, bool isCaseSensitive)
        {
            // The project is read first and passed to every lookup below; a null project is passed
            // on unchanged.
            var project = this.compilationUnit.Project;

            // try exact match
            INamespace n;
            // Step one: the name exactly as given, so a name that is already complete needs no
            // prefixing.
            if (parserService.TryGetNamespace(partitialNamespaceName, project, isCaseSensitive, out n))
            {
                return n;
            }

            // try lookup all imports using namespaces
            if (this.usingMembers != null)
            {
                // Step two: each plain import as a prefix. For example, import System with partial
                // name IO asks for System.IO. The first import that yields a namespace wins.
                for (int i = 0, j = this.usingMembers.Count; i < j; ++i)
                {
                    string fullname = this.usingMembers[i].FullyQualifiedName + "." + partitialNamespaceName;
                    n = this.parserService.GetNamespace(fullname, project, isCaseSensitive);
                    if (n != null)
                    {
                        return n;
                    }
                }
            }
            // try lookup the global space of imports
            string curns = this.aliases[string.Empty].FullyQualifiedName;
            // Step three walks up from the namespace of the empty-key alias entry. With that
            // namespace A.B.C and partial name D, it tries A.B.C.D, then A.B.D, then A.D, and
            // stops because A contains no dot.
            if (curns != null)
            {
                while (curns.Length > 0)
                {
                    if (curns.Length > 0)
                    {
                        string fullname = curns + "." + partitialNamespaceName;
                        if (parserService.TryGetNamespace(fullname, project, isCaseSensitive, out n))
                        {
                            return n;
                        }
                        // Somewhat dirty: second appeding may add a namespace name twice.
                        // we use curns + . + namespace because in this case, namespace == logs, curns == using Main.Core.Logs.
                        // see unit LogService.cs

                        if (curns.EndsWith(partitialNamespaceName))
                        {
                            if (parserService.TryGetNamespace(curns, project, isCaseSensitive, out n))
                            {
                                return n;
                            }
                        }
                        // Cut off the last segment; an index of 0 or -1 (a leading dot, or no dot
                        // left) ends the walk, so a single-segment namespace is tried only once.
                        int i = curns.LastIndexOf('.');
                        if (i <= 0)
                            break;
                        curns = curns.Substring(0, i);
                    }
                }
            }

            // try lookup all using aliases
            {
                // Step four: an alias whose key equals the partial name in full is resolved
                // through its target namespace. Matching requires the same length and an ordinal
                // comparison, case-folded when isCaseSensitive is false. Partial keys never match
                // here, so alias IO with the name IO.Ports is not expanded.
                int i = this.aliases.Count;
                for (int j = 0; j < i; ++j)
                {
                    var member = this.aliases[j];
                    string key = member.Key;
                    if (key != null)
                    {
                        if (key.Length >= partitialNamespaceName.Length)
                        {
                            if (partitialNamespaceName.Length == key.Length)
                            {
                                if (string.Compare(partitialNamespaceName, key,
                                    isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    string fullname = member.FullyQualifiedName;
                                    if (parserService.TryGetNamespace(fullname, project, isCaseSensitive, out n))
                                    {
                                        return n;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Null when none of the four steps produced a namespace.
            return null;
        }

        /// <summary>
        /// <para>Searches for a type by a partitial type name.</para>
        /// </summary>
        /// <param name="partitialTypeName">The partitial type name to search for.</param>
        /// <param name="isCaseSensitive">Whether or not the search should be case sensitive.</param>
        /// <returns>The type if found; <c>null</c> if no matching type was found.</returns>
        public IClassBase SearchType(string partitialTypeName, bool isCaseSensitive)
        {
            // Step one: the name as given, passing the project name, or null when the unit has no
            // project. The trailing true argument is passed the same way to every GetClass call in
            // this method.
            IClassBase c = this.parserService.GetClass(this.compilationUnit.Project == null ? null : this.compilationUnit.Project.Name, partitialTypeName, isCaseSensitive, true);
            if (c != null)
            {
                return c;
            }

            // F# projects only: retry the name directly under the parser service's global
            // namespace, resolved through ResolveTypeByName rather than GetClass.
            if (this.compilationUnit != null && this.compilationUnit.Project != null && this.compilationUnit.Project.Language.Equals(ProjectLanguage.FSharp))
            {
                string globalExceptionName = ((IParserService)ServiceManager.Services.GetService(typeof(IParserService))).GlobalNamespace + "." + partitialTypeName;
                c = this.parserService.ResolveTypeByName(this.compilationUnit.Project == null ? null : this.compilationUnit.Project.Name, globalExceptionName);
                if (c != null)
                {
                    return c;
                }
            }

            // try lookup all using -aliases
            {
                // In this method the aliases are tried before the plain imports, and entries whose
                // key is null or empty are skipped.
                int i = this.aliases.Count;
                for (int j = 0; j < i; ++j)
                {
                    var imem = this.aliases[j];
                    string key = imem.Key;
                    string fullname = imem.FullyQualifiedName;
                    if (key != null)
                    {
                        if (key.Length > 0)
                        {
                            // TryReplace expands a key match into the alias target; for example,
                            // key Col, target System.Collections and name Col.List give
                            // System.Collections.List. Null means the alias does not apply.
                            string ret = AbstractUsing.TryReplace(partitialTypeName, fullname, key, isCaseSensitive);
                            if (ret != null)
                            {
                                // The expanded name goes through the full search recursively, so
                                // it may again pass through imports and aliases. TryReplace
                                // returns null when the name already starts with the alias target,
                                // which stops an alias from re-expanding its own result. For
                                // example, key X with target X.Y turns X.Z into X.Y.Z; on the
                                // recursive call X.Y.Z starts with X.Y, so that alias is skipped.
                                c = this.SearchType(ret, isCaseSensitive);
                                if (c != null)
                                {
                                    return c;
                                }
                            }
                        }
                    }
                }
            }

            {
                int i = this.usingMembers.Count;
                for (int j = 0; j < i; ++j)
                {
                    var imem = this.usingMembers[j];

                    // Each import is first tried as a direct prefix; its relative forms below are
                    // tried before the loop moves on to the next import.
                    string nspace = imem.FullyQualifiedName + "." + partitialTypeName;
                    c = this.parserService.GetClass(this.compilationUnit.Project == null ? null : this.compilationUnit.Project.Name, nspace, isCaseSensitive, true);
                    if (c != null)
                    {
                        return c;
                    }

                    // Only for a namespace declaration nested in another one: the import is also
                    // resolved relative to each enclosing namespace prefix, longest first.
                    if (this.namespaceDeclaration != null)
                    {
                        if (this.namespaceDeclaration.ParentNamespaceDeclaration != null)
                        {
                            // Splitting on both '.' and '+' makes nested-type separators count as
                            // segments too.
                            var nparts = ((IClassContent)this.namespaceDeclaration).FullyQualifiedName.Split('.', '+');
                            if (nparts != null)
                            {
                                for (int ni = nparts.Length - 1; ni >= 0; --ni)
                                {
                                    // With enclosing namespace A.B, import C and type T, this loop
                                    // asks for A.B.C.T, then A.C.T.
                                    nspace = String.Join(".", nparts, 0, ni + 1) + "." + imem.FullyQualifiedName + "." + partitialTypeName;
                                    c = this.parserService.GetClass(this.compilationUnit.Project == null ? null : this.compilationUnit.Project.Name, nspace, isCaseSensitive, true);
                                    if (c != null)
                                    {
                                        return c;
                                    }
                                }
                            }
                        }

                    }
                }
            }

            // try lookup the global space of imports
            string curns = this.aliases[string.Empty].FullyQualifiedName;
            // Last step: the empty-key alias namespace, shortened one segment at a time as in
            // SearchNamespace but without the ends-with check.
            if (curns != null)
            {
                while (curns.Length > 0)
                {
                    string tname = curns + "." + partitialTypeName;
                    c = this.parserService.GetClass(this.compilationUnit.Project == null ? null : this.compilationUnit.Project.Name, tname, isCaseSensitive, true);
                    if (c != null)
                    {
                        return c;
                    }

                    int i = curns.LastIndexOf('.');
                    if (i <= 0)
                        break;
                    curns = curns.Substring(0, i);
                }
            }

            // Null when no step resolved a class.
            return null;
        }

        /// <summary>
        /// <para>Searches for a delegate by a partitial delegate name.</para>
        /// </summary>
        /// <param name="partitialTypeName">The partitial delegate name to search for.</param>
        /// <param name="isCaseSensitive">Whether or not the search should be case sensitive.</param>
        /// <returns>The delegate if found; <c>null</c> if no matching delegate was found.</returns>
        public IClassBase SearchDelegate(string partitialTypeName, bool isCaseSensitive)
        {
            // Same first step as SearchType, but through GetDelegate and without the F# retry.
            IClassBase c = this.parserService.GetDelegate(this.compilationUnit.Project == null ? null : this.compilationUnit.Project.Name, partitialTypeName, isCaseSensitive);
            if (c != null)
            {
                return c;
            }

            // try lookup all imports
            {
                // Imports are tried only as direct prefixes here; unlike SearchType, there are no
                // forms relative to the enclosing namespace.
                int i = this.usingMembers.Count;
                for (int j = 0; j < i; ++j)
                {
                    string fpn = this.usingMembers[j].FullyQualifiedName + "." + partitialTypeName;
                    c = this.parserService.GetDelegate(this.compilationUnit.Project == null ? null : this.compilationUnit.Project.Name, fpn, isCaseSensitive);
                    if (c != null)
                    {
                        return c;
                    }
                }
            }

            // try lookup the global space of imports
            string curns = this.aliases[string.Empty].FullyQualifiedName;
            // Unlike SearchType, this method walks the shortened namespaces before trying the
            // aliases.
            if (curns != null)
            {
                while (curns.Length > 0)
                {
                    string tname = curns + "." + partitialTypeName;
                    c = this.parserService.GetDelegate(this.compilationUnit.Project == null ? null : this.compilationUnit.Project.Name, tname, isCaseSensitive);
                    if (c != null)
                    {
                        return c;
                    }
                    int i = curns.LastIndexOf('.');
                    if (i <= 0)
                        break;
                    curns = curns.Substring(0, i);
                }
            }

            // try lookup all using aliases
            {
                int i = this.aliases.Count;
                for (int j = 0; j < i; ++j)
                {
                    var imem = this.aliases[j];
                    string key = imem.Key;
                    string fullname = imem.FullyQualifiedName;
                    if (key != null)
                    {
                        if (key.Length > 0)
                        {
                            // The expanded alias name is looked up once with GetDelegate; there is
                            // no recursive search as in SearchType.
                            string ret = AbstractUsing.TryReplace(partitialTypeName, fullname, key, isCaseSensitive);
                            if (ret != null)
                            {
                                c = this.parserService.GetDelegate(this.compilationUnit.Project == null ? null : this.compilationUnit.Project.Name, ret, isCaseSensitive);
                                if (c != null)
                                {
                                    return c;
                                }
                            }
                        }
                    }
                }
            }
            // Null when no step found a delegate.
            return null;
        }

        /// <summary>
        /// <para>Searches for a enum by a partitial enum name.</para>
        /// </summary>
        /// <param name="partitialTypeName">The partitial enum name to search for.</param>
        /// <param name="isCaseSensitive">Whether or not the search should be case sensitive.</param>
        /// <returns>The enum if found; <c>null</c> if no matching enum was found.</returns>
        public IClassBase SearchEnum(string partitialTypeName, bool isCaseSensitive)
        {
            // Mirrors SearchDelegate step for step, with GetEnum in every lookup: the direct name,
            // the imports, the shortened namespace walk, then alias expansion without recursion.
            IClassBase c = this.parserService.GetEnum(this.compilationUnit.Project == null ? null : this.compilationUnit.Project.Name, partitialTypeName, isCaseSensitive);
            if (c != null)
            {
                return c;
            }

            // try lookup all imports
            {
                int i = this.usingMembers.Count;
                for (int j = 0; j < i; ++j)
                {
                    string fpn = this.usingMembers[j].FullyQualifiedName + "." + partitialTypeName;
                    c = this.parserService.GetEnum(this.compilationUnit.Project == null ? null : this.compilationUnit.Project.Name, fpn, isCaseSensitive);
                    if (c != null)
                    {
                        return c;
                    }
                }
            }

            // try lookup the global space of imports
            string curns = this.aliases[string.Empty].FullyQualifiedName;
            if (curns != null)
            {
                while (curns.Length > 0)
                {
                    string tname = curns + "." + partitialTypeName;
                    c = this.parserService.GetEnum(this.compilationUnit.Project == null ? null : this.compilationUnit.Project.Name, tname, isCaseSensitive);
                    if (c != null)
                    {
                        return c;
                    }
                    int i = curns.LastIndexOf('.');
                    if (i <= 0)
                        break;
                    curns = curns.Substring(0, i);
                }
            }

            // try lookup all using aliases
            {
                int i = this.aliases.Count;
                for (int j = 0; j < i; ++j)
                {
                    var imem = this.aliases[j];
                    string key = imem.Key;
                    string fullname = imem.FullyQualifiedName;
                    if (key != null)
                    {
                        if (key.Length > 0)
                        {
                            string ret = AbstractUsing.TryReplace(partitialTypeName, fullname, key, isCaseSensitive);
                            if (ret != null)
                            {
                                c = this.parserService.GetEnum(this.compilationUnit.Project == null ? null : this.compilationUnit.Project.Name, ret, isCaseSensitive);
                                if (c != null)
                                {
                                    return c;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// <para>Searches for a system type by a partitial type name.</para>
        /// </summary>
        /// <param name="partitialTypeName">The partitial type name to search for.</param>
        /// <param name="isCaseSensitive">Whether or not the search should be case sensitive.</param>
        /// <returns>The type if found; <c>null</c> if no matching system type was found.</returns>
        public IClassBase SearchSystemType(string partitialTypeName, bool isCaseSensitive)
        {
            // Every lookup in this method goes to GetSystemClass, which takes no project name.
            IClassInterface ci = this.parserService.GetSystemClass(partitialTypeName, isCaseSensitive);
            if (ci != null)
            {
                return ci;
            }
            // Second try: the compilation unit rewrites the name into a fully qualified form
            // before the lookup; the remaining steps use the partial name as given again.
            string dn = this.compilationUnit.GetFullTypeName(partitialTypeName); // fully qualify the type according to project language
            ci = this.parserService.GetSystemClass(dn, isCaseSensitive);
            if (ci != null)
            {
                return ci;
            }

            // try lookup all imports
            {
                // Then come the imports, the shortened namespace walk and alias expansion, in the
                // same order as SearchDelegate.
                int i = this.usingMembers.Count;
                for (int j = 0; j < i; ++j)
                {
                    string fpn = this.usingMembers[j].FullyQualifiedName + "." + partitialTypeName;
                    ci = this.parserService.GetSystemClass(fpn, isCaseSensitive);
                    if (ci != null)
                    {
                        return ci;
                    }
                }
            }

            // try lookup the global space of imports
            string curns = this.aliases[string.Empty].FullyQualifiedName;
            if (curns != null)
            {
                while (curns.Length > 0)
                {
                    string tname = curns + "." + partitialTypeName;
                    ci = this.parserService.GetSystemClass(tname, isCaseSensitive);
                    if (ci != null)
                    {
                        return ci;
                    }
                    int i = curns.LastIndexOf('.');
                    if (i <= 0)
                        break;
                    curns = curns.Substring(0, i);
                }
            }

            // try lookup all using aliases
            {
                int i = this.aliases.Count;
                for (int j = 0; j < i; ++j)
                {
                    var imem = this.aliases[j];
                    string key = imem.Key;
                    string fullname = imem.FullyQualifiedName;
                    if (key != null)
                    {
                        if (key.Length > 0)
                        {
                            string ret = AbstractUsing.TryReplace(partitialTypeName, fullname, key, isCaseSensitive);
                            if (ret != null)
                            {
                                ci = this.parserService.GetSystemClass(ret, isCaseSensitive);
                                if (ci != null)
                                {
                                    return ci;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// <para>Searches for extension methods by a name.</para>
        /// </summary>
        /// <param name="methodName">The method name to search for.</param>
        /// <param name="isCaseSensitive">Whether or not the search should be case sensitive.</param>
        /// <returns>The method collection if found; <c>null</c> if no extension methods were found.</returns>
        public MethodCollection SearchExtensionMethod(string methodName, bool isCaseSensitive)
        {
            // Collects matches rather than returning the first one. An empty collection, not null,
            // is returned when nothing matches or the unit has no project.
            MethodCollection ret = new MethodCollection();
            var project = this.compilationUnit.Project;
            if (this.compilationUnit != null && project != null)
            {
                INamespace n = null;

                // global scope
                var p = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                // Only GlobalNamespace is read from the freshly resolved service p; the lookup
                // itself goes through the cached parserService field.
                n = this.parserService.GetNamespace(p.GlobalNamespace, project, isCaseSensitive);
                if (n != null)
                {
                    ret.AddRange(n.SearchExtensionMethod(methodName, isCaseSensitive));
                }

                // imports
                int i = this.usingMembers.Count;
                // Every import that resolves to a namespace adds its matching extension methods.
                for (int j = 0; j < i; ++j)
                {
                    var imem = this.usingMembers[j];
                    string fullname = imem.FullyQualifiedName;
                    n = this.parserService.GetNamespace(fullname, project, isCaseSensitive);
                    if (n != null)
                    {
                        ret.AddRange(n.SearchExtensionMethod(methodName, isCaseSensitive));
                    }
                }

                // global space of imports
                string curns = this.aliases[string.Empty].FullyQualifiedName;
                if (curns != null)
                {
                    // The empty-key alias namespace is searched as a whole, and only when it
                    // starts with the global namespace name; unlike in the other searches, it is
                    // not shortened segment by segment.
                    if (curns.StartsWith(p.GlobalNamespace))
                    {
                        n = this.parserService.GetNamespace(curns, project, isCaseSensitive);
                        if (n != null)
                        {
                            ret.AddRange(n.SearchExtensionMethod(methodName, isCaseSensitive));
                        }
                    }
                }

                // aliases
                {
                    i = this.aliases.Count;
                    for (int j = 0; j < i; ++j)
                    {
                        var imem = this.aliases[j];
                        string key = imem.Key;
                        if (key != null)
                        {
                            if (key.Length > 0)
                            {
                                // Aliases are resolved by their Key, not their FullyQualifiedName.
                                // The empty key is skipped, because that entry's target namespace
                                // was handled above.
                                n = this.parserService.GetNamespace(key, project, isCaseSensitive);
                                if (n != null)
                                {
                                    ret.AddRange(n.SearchExtensionMethod(methodName, isCaseSensitive));
                                }
                            }
                        }
                    }
                }
            }
            // Results are appended in the order: global namespace, imports, empty-key namespace,
            // aliases.
            return ret;
        }

        /// <summary>
        /// <para>Searches for a module member by name.</para>
        /// </summary>
        /// <param name="memberName">The module member name to search for.</param>
        /// <param name="isCaseSensitive">Whether or not the search should be case sensitive.</param>
        /// <returns>The module member if found; <c>null</c> if no module member was found.</returns>
        public IMember SearchModuleMember(string memberName, bool isCaseSensitive)
        {
            // Stays null unless the project is F#; for other languages nothing is searched.
            IMember member = null;
            var project = this.compilationUnit.Project;
            if (this.compilationUnit != null && project != null)
            {
                // Sources are tried in this order: the global namespace, the imports, the
                // empty-key alias namespace (not shortened), then alias keys used as namespace
                // names. The first non-null result of INamespace.SearchModuleMember wins.
                if (project.Language.Equals(ProjectLanguage.FSharp))
                {
                    INamespace n = null;
                    var p = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                    n = this.parserService.GetNamespace(p.GlobalNamespace, project, isCaseSensitive);
                    // Each source returns as soon as its namespace yields a member; a namespace
                    // that exists but has no match just passes on to the next source.
                    if (n != null) { member = n.SearchModuleMember(memberName, isCaseSensitive); if (member != null) return member; }
                    int i = this.usingMembers.Count;
                    for (int j = 0; j < i; ++j)
                    {
                        var imem = this.usingMembers[j];
                        string fullname = imem.FullyQualifiedName;
                        n = this.parserService.GetNamespace(fullname, project, isCaseSensitive);
                        if (n != null) { member = n.SearchModuleMember(memberName, isCaseSensitive); if (member != null) return member; }
                    }
                    string curns = this.aliases[string.Empty].FullyQualifiedName;
                    if (curns != null) { n = this.parserService.GetNamespace(curns, project, isCaseSensitive); if (n != null) { member = n.SearchModuleMember(memberName, isCaseSensitive); if (member != null) return member; } }
                    {
                        i = this.aliases.Count;
                        for (int j = 0; j < i; ++j)
                        {
                            string key = this.aliases[j].Key;
                            // As in SearchExtensionMethod, aliases are looked up by Key rather
                            // than by target, and empty keys are skipped.
                            if (key != null) { if (key.Length > 0) { n = this.parserService.GetNamespace(key, project, isCaseSensitive); if (n != null) { member = n.SearchModuleMember(memberName, isCaseSensitive); if (member != null) return member; } } }
                        }
                    }
                }
            }
            return member;
        }

        /// <summary>
        /// <para>Searches for a module type by name.</para>
        /// </summary>
        /// <param name="memberName">The module type name to search for.</param>
        /// <param name="isCaseSensitive">Whether or not the search should be case sensitive.</param>
        /// <returns>The module type if found; <c>null</c> if no module type was found.</returns>
        public IType SearchModuleType(string memberName, bool isCaseSensitive)
        {
            IType member = null;
            var project = this.compilationUnit.Project;
            if (this.compilationUnit != null && project != null)
            {
                // Same sequence of sources as SearchModuleMember, with INamespace.SearchModuleType
                // used in place of SearchModuleMember.
                if (project.Language.Equals(ProjectLanguage.FSharp))
                {
                    INamespace n = null;
                    var p = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                    n = this.parserService.GetNamespace(p.GlobalNamespace, project, isCaseSensitive);
                    if (n != null) { member = n.SearchModuleType(memberName, isCaseSensitive); if (member != null) return member; }
                    int i = this.usingMembers.Count;
                    for (int j = 0; j < i; ++j)
                    {
                        var imem = this.usingMembers[j];
                        string fullname = imem.FullyQualifiedName;
                        n = this.parserService.GetNamespace(fullname, project, isCaseSensitive);
                        if (n != null) { member = n.SearchModuleType(memberName, isCaseSensitive); if (member != null) return member; }
                    }
                    string curns = this.aliases[string.Empty].FullyQualifiedName;
                    if (curns != null) { n = this.parserService.GetNamespace(curns, project, isCaseSensitive); if (n != null) { member = n.SearchModuleType(memberName, isCaseSensitive); if (member != null) return member; } }
                    {
                        i = this.aliases.Count;
                        for (int j = 0; j < i; ++j)
                        {
                            string key = this.aliases[j].Key;
                            if (key != null) { if (key.Length > 0) { n = this.parserService.GetNamespace(key, project, isCaseSensitive); if (n != null) { member = n.SearchModuleType(memberName, isCaseSensitive); if (member != null) return member; } } }
                        }
                    }
                }
            }
            // Null for non-F# projects, for a missing project, or when no source yields a type.
            return member;
        }

        /// <summary>
        /// Collects, in import order, every plain import whose full name ResolveTypeByName resolves
        /// to a type; imports that do not resolve are left out.
        /// </summary>
        public ClassBaseCollection GetTypesFromImports()
        {
            ClassBaseCollection list = new ClassBaseCollection();
            for (int i = this.usingMembers.Count, j = 0; j < i; ++j)
            {
                var imem = this.usingMembers[j];
                // The project name comes from each member's own parent unit, falling back to null
                // when that unit or its project is missing, rather than from this instance's unit.
                var t = this.parserService.ResolveTypeByName(imem.Parent.Unit != null ? (imem.Parent.Unit.Project == null ? null : imem.Parent.Unit.Project.Name) : null, imem.FullyQualifiedName);
                if (t != null)
                {
                    list.Add(t);
                }
            }
            return list;
        }

        /// <summary>
        /// Returns the first alias whose key matches the name in full under ordinal comparison,
        /// case-folded when isCaseSensitive is false. An empty name matches the empty-key entry,
        /// and entries with a null key are skipped.
        /// </summary>
        public IUsingMember SearchAlias(string name, bool isCaseSensitive)
        {
            int i = this.aliases.Count;
            for (int j = 0; j < i; ++j)
            {
                var imem = this.aliases[j];
                string key = imem.Key;
                if (key != null)
                {
                    if (key.Length >= name.Length)
                    {
                        if (name.Length == key.Length)
                        {
                            if (string.Compare(name, key,
                                isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                return imem;
                            }
                        }
                    }
                }
            }
            // No alias key matched.
            return null;
        }

        /// <summary>
        /// For imports System and System.IO this yields [AbstractUsing: using list=System,
        /// System.IO, ]; aliases are not listed.
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder("[AbstractUsing: using list=");
            for (int i = this.usingMembers.Count, j = 0; j < i; ++j)
            {
                var imem = this.usingMembers[j];
                sb.Append(imem.FullyQualifiedName); sb.Append(", ");
            }
            sb.Append("]");
            return sb.ToString();
        }

        /// <summary>
        /// Passes PartialCleanup on to the three collections, skipping any that is null; the unit,
        /// namespace and region references are left untouched.
        /// </summary>
        public void PartialCleanup()
        {
            if (this.usingMembers != null) this.usingMembers.PartialCleanup();
            if (this.aliases != null) this.aliases.PartialCleanup();
            if (this.identifiers != null) this.identifiers.PartialCleanup();
        }

        /// <summary>
        /// Expands typeName through one alias, where partTypeName is the alias key and fullTypeName
        /// its target. Comparisons use the invariant culture and ignore case when isCaseSensitive
        /// is false. Returns the expanded name, or null when the alias does not apply.
        /// </summary>
        static string TryReplace(string typeName, string fullTypeName, string partTypeName, bool isCaseSensitive)
        {
            // Case one: the whole name equals the key; for example, name IO with key IO and target
            // System.IO gives System.IO.
            if (typeName.Length == partTypeName.Length)
            {
                if (string.Compare(typeName, partTypeName, !isCaseSensitive, System.Globalization.CultureInfo.InvariantCulture) == 0)
                {
                    // Null when the name already equals the target or begins with it, so a name
                    // that is already expanded is not expanded again.
                    if (fullTypeName.Length == typeName.Length)
                    {
                        if (string.Compare(fullTypeName, typeName, !isCaseSensitive, System.Globalization.CultureInfo.InvariantCulture) == 0)
                            return null;
                    }
                    if (typeName.Length > fullTypeName.Length)
                    {
                        if (typeName.StartsWith(fullTypeName, !isCaseSensitive, System.Globalization.CultureInfo.InvariantCulture))
                            return null;
                    }
                    return fullTypeName;
                }
            }
            // Case two: the name begins with the key followed by a dot. A bare prefix does not
            // count, so IOX.File with key IO falls through.
            if (typeName.Length > partTypeName.Length)
            {
                if (typeName.StartsWith(partTypeName + ".", !isCaseSensitive, System.Globalization.CultureInfo.InvariantCulture))
                {
                    if (fullTypeName.Length == typeName.Length)
                    {
                        if (string.Compare(fullTypeName, typeName, !isCaseSensitive, System.Globalization.CultureInfo.InvariantCulture) == 0)
                            return null;
                    }
                    // Same guard as in case one; for example, key X with target X.Y and name X.Y.Z
                    // gives null, because the name starts with X.Y.
                    if (typeName.Length > fullTypeName.Length)
                    {
                        if (typeName.StartsWith(fullTypeName, !isCaseSensitive, System.Globalization.CultureInfo.InvariantCulture))
                            return null;
                    }
                    // Keeps the remainder with its leading dot: key Col, target System.Collections
                    // and name Col.Generic.List give System.Collections + .Generic.List =
                    // System.Collections.Generic.List.
                    return fullTypeName + typeName.Remove(0, partTypeName.Length);
                }
            }
            // Neither case applies; for example, key IO with the name System.IO.
            return null;
        }

        #endregion
    }
}
