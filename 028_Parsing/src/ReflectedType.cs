/*
 * Models a parsed type, which may be built from several partial declarations in different project
 * files, and merges those declarations into one view. Initialize attaches each new declaration,
 * copies its attributes and folds its modifiers into the type's own. RemoveDeclaration and
 * RecalculateModifiers undo that when a file's declaration is replaced. AddBaseTypes and
 * RebuildBaseTypes keep a merged list of base types across the declarations. The Write methods
 * emit XML reflection data for documentation topics about the type and its overload groups.
 * Cleanup and Deserialize pass through to each distinct compilation unit behind the declarations.
 */
namespace Parsing
{
    using TalreLio.CodeObjectModel;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.Services;
    using TalreLio.Core.Utils;
    using System;
    using System.Collections;
    using System.Xml;

    /// <summary>
    /// Abstract base for reflected types. Its state is spread over the declarations dictionary, the
    /// current declaration and the merged modifier, attribute and base-type lists, and most members
    /// read or update several of these together.
    /// </summary>
    abstract class ReflectedType :
    ReflectionClassBase,
    TalreLio.CodeObjectModel.Reflection.IClassBase,
    TalreLio.CodeObjectModel.Reflection.IDecoration, System.IComparable,
    TalreLio.CodeObjectModel.Reflection.IType,
    TalreLio.CodeObjectModel.Reflection.IClassContent
    {
        /// <summary>
        /// Row key passed to SqlService when the fully qualified name is stored in the database
        /// rather than in fullName.
        /// </summary>
        protected int databaseId;

        /// <summary>
        /// Declaration most recently attached by Initialize. RemoveDeclaration resets it to null,
        /// and RebuildBaseTypes does nothing while it is null.
        /// </summary>
        protected ITypeDeclaration currentDeclaration;

        protected ClassCollection baseClassList;

        protected ClassType classKind;

        protected IType parentType;

        protected ICompilationUnit compilationUnit;

        /// <summary>
        /// Declarations of this type, looked up by the owning project file's FullName and also by
        /// position. More than one entry means a partial type spread over several files.
        /// </summary>
        protected TypeDeclarationListDictionary declarations = new TypeDeclarationListDictionary();

        protected ClassBaseCollection innerMemberList;

        /// <summary>
        /// Merged base types from all declarations. It is created here, so BaseTypes never returns
        /// null unless the setter is given null.
        /// </summary>
        protected ReturnTypeCollection baseTypeList = new ReturnTypeCollection();

        protected bool unitTestedFlag;

        protected ParameterCollection parameterList;

        /// <summary>
        /// Backing store for FullyQualifiedName, used when the database is off or the instance is a
        /// ReflectedClass or ExemptTypeB. The overload and inheritance checks read this field
        /// directly and never go to the database.
        /// </summary>
        protected string fullName = string.Empty;

        protected bool isGenericDefinition;

        protected ReflectedType()
        {
        }

        public TalreLio.CodeObjectModel.Reflection.IProject Project
        {
            get
            {
                // Without a compilation unit there is no project to report.
                if (this.compilationUnit != null)
                {
                    return this.compilationUnit.Project;
                }

                return null;
            }
        }

        /// <summary>
        /// Removes the namespace prefix and its dot from the fully qualified name. For example,
        /// "A.B.Outer+Inner" in namespace "A.B" gives "Outer+Inner". The name is returned unchanged
        /// when there is no namespace, the namespace name is empty or not shorter, or the name does
        /// not start with it.
        /// </summary>
        public string ShortName
        {
            get
            {
                string fullyQualifiedName = this.FullyQualifiedName;
                INamespace ns = this.Namespace;
                if (ns != null)
                {
                    string nsName = ns.FullyQualifiedName;
                    if (nsName != null)
                    {
                        if (nsName.Length > 0)
                        {
                            if (fullyQualifiedName.Length > nsName.Length)
                            {
                                if (fullyQualifiedName.StartsWith(nsName))
                                {
                                    // Adds the length of "." so that the separating dot is dropped
                                    // along with the prefix.
                                    fullyQualifiedName = fullyQualifiedName.Substring(nsName.Length + ".".Length);
                                }
                            }
                        }
                    }
                }

                return fullyQualifiedName;
            }
        }
        public TypeDeclarationListDictionary TypeDeclarations
        {
            get
            {
                return this.declarations;
            }
        }
        public ITypeDeclaration CurrentTypeDeclaration
        {
            get
            {
                return this.currentDeclaration;
            }
        }

        public virtual ClassCollection BaseClasses
        {
            get
            {
                if (this.baseClassList == null)
                {
                    this.baseClassList = new ClassCollection();
                }

                return this.baseClassList;
            }

            set
            {
                this.baseClassList = value;
            }
        }

        public virtual ReturnTypeCollection BaseTypes
        {
            get
            {
                return this.baseTypeList;
            }

            set
            {
                this.baseTypeList = value;
            }
        }

        public bool IsNestedType
        {
            get
            {
                // A type counts as nested only when its parent is an IClassInterface; any other
                // kind of parent does not count.
                return this.parentType != null && (this.parentType is IClassInterface);
            }
        }

        /// <summary>
        /// The list is created on first access, so callers always get a collection.
        /// </summary>
        public virtual ClassBaseCollection InnerTypeMembers
        {
            get
            {
                if (this.innerMemberList == null)
                {
                    this.innerMemberList = new ClassBaseCollection();
                }

                return this.innerMemberList;
            }
        }

        public IType Parent
        {
            get
            {
                return this.parentType;
            }

            set
            {
                this.parentType = value;
            }
        }

        public virtual ICompilationUnit GetCompilationUnit()
        {
            return this.compilationUnit;
        }

        public virtual void SetCompilationUnit(ICompilationUnit b)
        {
            this.compilationUnit = b;
        }

        public virtual ClassType ClassType
        {
            get
            {
                return this.classKind;
            }
        }

        /// <summary>
        /// Qualifies the name with the project name when there is one, so types with the same name
        /// in different projects get different keys. For example, project "Core" and type "A.B.Foo"
        /// give "Core:A.B.Foo".
        /// </summary>
        public virtual string Key
        {
            get
            {
                IProject project = this.Project;
                if (project != null)
                {
                    string projectName = project.Name;
                    if (projectName != null)
                    {
                        return projectName + ":" + this.FullyQualifiedName;
                    }
                }

                return this.FullyQualifiedName;
            }
        }

        public virtual string FullyQualifiedName
        {
            get
            {
                // The name lives in fullName unless the database is in use and the instance is
                // neither ReflectedClass nor ExemptTypeB. In that case every read and write goes
                // through SqlService with databaseId.
                if (!SqlService.UseDB || this is ReflectedClass || this is ExemptTypeB)
                {
                    return this.fullName;
                }

                return SqlService.GetStringValue(this.databaseId, "Type.Get.FullyQualifiedName");
            }

            set
            {
                if (!SqlService.UseDB || this is ReflectedClass || this is ExemptTypeB)
                {
                    this.fullName = value;
                    return;
                }

                SqlService.SetStringValue(this.databaseId, "Type.Set.FullyQualifiedName", value);
            }
        }

        /// <summary>
        /// The last segment after splitting on both '.' and '+', so nested types lose their outer
        /// type too. For example, "A.B.Outer+Inner" gives "Inner". A null full name gives null.
        /// </summary>
        public virtual string Name
        {
            get
            {
                string fullyQualifiedName = this.FullyQualifiedName;
                if (fullyQualifiedName == null)
                {
                    return null;
                }

                string[] parts = fullyQualifiedName.Split(new[] { '.', '+' });
                return parts[parts.Length - 1];
            }
        }

        public virtual string DisplayName
        {
            get
            {
                string name = this.Name;
                if (name != null)
                {
                    // Cuts off the generic arity suffix: "List`1" becomes "List". Names without a
                    // backtick are returned unchanged.
                    int index = name.IndexOf('`');
                    if (index >= 0)
                    {
                        name = name.Substring(0, index);
                    }
                }

                return name;
            }
        }

        /// <summary>
        /// Case sensitivity comes from the current declaration's project and is false when any link
        /// in that chain is missing. The namespace itself is always resolved from the first
        /// declaration, not the current one.
        /// </summary>
        public virtual INamespace Namespace
        {
            get
            {
                bool caseSensitive = false;
                if (this.currentDeclaration != null)
                {
                    if (this.currentDeclaration.ProjectFile != null)
                    {
                        if (this.currentDeclaration.ProjectFile.Project != null)
                        {
                            caseSensitive = this.currentDeclaration.ProjectFile.Project.CaseSensitive;
                        }
                    }
                }

                if (this.declarations != null)
                {
                    if (this.declarations.FirstDeclaration != null)
                    {
                        if (this.declarations.FirstDeclaration.NamespaceDeclaration != null)
                        {
                            return
                            this.declarations.FirstDeclaration.NamespaceDeclaration.GetNamespace(
                            caseSensitive);
                        }
                    }
                }

                return null;
            }
        }

        public ParameterCollection GetParameters()
        {
            return this.parameterList;
        }

        public void SetParameters(ParameterCollection b)
        {
            this.parameterList = b;
        }

        public bool IsUnitTested
        {
            get
            {
                return this.unitTestedFlag;
            }

            set
            {
                this.unitTestedFlag = value;
            }
        }

        public bool IsGenericTypeDefinition
        {
            get
            {
                return this.isGenericDefinition;
            }
        }

        public virtual string ReflectionName
        {
            get
            {
                // Builds a documentation id with the "T:" prefix and the escaped full name, for
                // example "T:A.B.Foo".
                return "T:" + DocReflectionUtility.EscapeReflectionTypeName(this.FullyQualifiedName);
            }
        }

        /// <summary>
        /// Drops the file's contribution to the type before dropping the declaration.
        /// RecalculateModifiers looks the declaration up by the file's FullName, so it must run
        /// while the entry is still in the dictionary. The current declaration is cleared because
        /// it may be the one that was removed.
        /// </summary>
        protected void RemoveDeclaration(ITypeDeclaration b)
        {
            IProjectFile pf = b.ProjectFile;
            this.Attributes.RemoveByProjectFile(pf);
            this.RecalculateModifiers(pf);
            this.declarations.Remove(pf.FullName);
            this.currentDeclaration = null;
        }

        /// <summary>
        /// Attaches declaration b, with its attribute sections c, parent type d and compilation
        /// unit e, to this type. The order matters: the stale declaration from the same file is
        /// removed before the new one's attributes and modifiers are merged, so nothing from the
        /// old copy is counted twice.
        /// </summary>
        public void Initialize(ITypeDeclaration b, AttributeSectionCollection c, IType d, ICompilationUnit e)
        {
            // When the declaration's existing parent has the same name as this type, differing
            // only in letter case, this type adopts the parent's spelling. For example, "Ns.FOO"
            // against a parent named "Ns.Foo" is renamed to "Ns.Foo". Names that differ in length
            // or in more than case are left alone.
            if (b.Parent != null)
            {
                string developerName = this.FullyQualifiedName;
                string xmlName = ((IClassContent)b.Parent).FullyQualifiedName;
                if (developerName != null && xmlName != null)
                {
                    if (xmlName.Length == developerName.Length)
                    {
                        if (string.Compare(developerName, xmlName, StringComparison.Ordinal) != 0)
                        {
                            if (string.Compare(developerName, xmlName, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                this.FullyQualifiedName = xmlName;
                            }
                        }
                    }
                }
            }

            IProjectFile pf = b.ProjectFile;
            // A declaration from the same file with an equal region is treated as the same
            // declaration parsed again, and is removed before the new one is merged.
            if (this.declarations.Contains(pf.FullName))
            {
                if (this.declarations[pf.FullName].Region != null)
                {
                    if (Region.CompareRegion(this.declarations[pf.FullName].Region, b.Region) == 0)
                    {
                        this.RemoveDeclaration(b);
                    }
                }
            }

            this.parentType = d;
            this.compilationUnit = e;
            if (b.DeclarationIdentifier != null)
            {
                // Points the declaration's identifier back at this type, both as its parent and as
                // its definition.
                b.DeclarationIdentifier.Parent = this;
                b.DeclarationIdentifier.Definition = this;
            }

            b.Parent = this;
            this.currentDeclaration = b;
            this.AddAttributes(c);
            this.MergeModifiers(b);
            IClassInterface cint = this as IClassInterface;
            if (cint != null)
            {
                // Type parameters take the new declaration's namespace declaration, so that names
                // inside them resolve in the same namespace scope.
                ClassBaseCollection paramTypes = cint.TypeParameters;
                if (paramTypes != null)
                {
                    for (int i = paramTypes.Count, j = 0; j < i; j++)
                    {
                        ITypeParameter tp = paramTypes[j] as ITypeParameter;
                        if (tp != null)
                        {
                            if (tp.TypeDeclarations != null)
                            {
                                if (tp.TypeDeclarations.Count > 0)
                                {
                                    tp.TypeDeclarations.FirstDeclaration.NamespaceDeclaration = b.NamespaceDeclaration;
                                }
                            }
                        }
                    }
                }

                // Marks members as not mapped after a declaration changes, so the member mapping
                // is redone.
                cint.IsMembersMapped = false;
            }
        }

        /// <summary>
        /// Sets this type as the parent of each section before adding it. A null or empty
        /// collection leaves the attributes unchanged.
        /// </summary>
        protected void AddAttributes(AttributeSectionCollection b)
        {
            if (b != null)
            {
                if (b.Count > 0)
                {
                    for (int i = b.Count, j = 0; j < i; j++)
                    {
                        b[j].SetParent(this);
                    }

                    this.Attributes.AddRange(b);
                }
            }
        }

        /// <summary>
        /// Folds a declaration's modifiers into the type's own. When the type has no modifiers yet,
        /// it copies them. Otherwise, wider incoming access replaces narrower existing access in
        /// the order Public, ProtectedInternal, Internal, Protected. For example, an existing
        /// Private with an incoming Public clears Private and sets Public. Abstract, Sealed and
        /// Partial are only ever added here, never removed.
        /// </summary>
        protected void MergeModifiers(ITypeDeclaration b)
        {
            MemberModifiers i = b.Modifiers;
            if (this.Modifiers == 0)
            {
                this.Modifiers = i;
                return;
            }

            if ((i & MemberModifiers.Public) == MemberModifiers.Public)
            {
                if (!this.IsPublic)
                {
                    if (this.IsPrivate)
                    {
                        // XOR clears the flag here, because the branch is only taken when the flag
                        // is known to be set.
                        this.Modifiers = this.Modifiers ^ MemberModifiers.Private;
                    }
                    else if (this.IsProtectedInternal)
                    {
                        this.Modifiers = this.Modifiers ^ MemberModifiers.ProtectedInternal;
                    }
                    else if (this.IsInternal)
                    {
                        this.Modifiers = this.Modifiers ^ MemberModifiers.Internal;
                    }
                    else if (this.IsProtected)
                    {
                        this.Modifiers = this.Modifiers ^ MemberModifiers.Protected;
                    }

                    this.Modifiers = this.Modifiers | MemberModifiers.Public;
                }
            }
            else if ((i & MemberModifiers.ProtectedInternal) == MemberModifiers.ProtectedInternal)
            {
                // An incoming ProtectedInternal does not narrow a type that is already Public.
                if (!this.IsProtectedInternal)
                {
                    if (!this.IsPublic)
                    {
                        if (this.IsPrivate)
                        {
                            this.Modifiers = this.Modifiers ^ MemberModifiers.Private;
                        }
                        else if (this.IsInternal)
                        {
                            this.Modifiers = this.Modifiers ^ MemberModifiers.Internal;
                        }
                        else if (this.IsProtected)
                        {
                            this.Modifiers = this.Modifiers ^ MemberModifiers.Protected;
                        }

                        this.Modifiers = this.Modifiers | MemberModifiers.ProtectedInternal;
                    }
                }
            }
            else if ((i & MemberModifiers.Internal) == MemberModifiers.Internal)
            {
                if (!this.IsInternal)
                {
                    if (!this.IsPublic)
                    {
                        if (this.IsPrivate)
                        {
                            this.Modifiers = this.Modifiers ^ MemberModifiers.Private;
                        }

                        this.Modifiers = this.Modifiers | MemberModifiers.Internal;
                    }
                }
            }
            else if ((i & MemberModifiers.Protected) == MemberModifiers.Protected)
            {
                if (!this.IsProtected)
                {
                    if (!this.IsPublic)
                    {
                        if (this.IsPrivate)
                        {
                            this.Modifiers = this.Modifiers ^ MemberModifiers.Private;
                        }

                        this.Modifiers = this.Modifiers | MemberModifiers.Protected;
                    }
                }
            }

            if ((i & MemberModifiers.Abstract) == MemberModifiers.Abstract)
            {
                if (!this.IsAbstract)
                {
                    this.Modifiers = this.Modifiers | MemberModifiers.Abstract;
                }
            }

            if ((i & MemberModifiers.Sealed) == MemberModifiers.Sealed)
            {
                if (!this.IsSealed)
                {
                    this.Modifiers = this.Modifiers | MemberModifiers.Sealed;
                }
            }

            if ((i & MemberModifiers.Partial) == MemberModifiers.Partial)
            {
                if (!this.IsPartial)
                {
                    this.Modifiers = this.Modifiers | MemberModifiers.Partial;
                }
            }
        }

        /// <summary>
        /// Recomputes modifiers for when the declaration from file b goes away. Abstract, Sealed
        /// and the current access modifier are each kept only if some other declaration also
        /// carries them. For example, with two declarations where only the removed one says
        /// abstract, Abstract is cleared. With a single declaration, all three are cleared. Nothing
        /// changes when the file has no declaration here.
        /// </summary>
        protected void RecalculateModifiers(IProjectFile b)
        {
            ITypeDeclaration decl = this.declarations[b.FullName];
            if (decl != null)
            {
                // Takes the first access flag set on the type, checked in the order Public,
                // Internal, ProtectedInternal, Protected, Private. If none is set it stays 0.
                MemberModifiers modifier = 0;
                if (this.IsPublic)
                {
                    modifier = MemberModifiers.Public;
                }
                else if (this.IsInternal)
                {
                    modifier = MemberModifiers.Internal;
                }
                else if (this.IsProtectedInternal)
                {
                    modifier = MemberModifiers.ProtectedInternal;
                }
                else if (this.IsProtected)
                {
                    modifier = MemberModifiers.Protected;
                }
                else if (this.IsPrivate)
                {
                    modifier = MemberModifiers.Private;
                }

                bool abstractModifier = true;
                bool sealedModifier = true;
                bool accessModifier = true;
                // Scans every other declaration, and each flag goes false as soon as another
                // declaration is found that still supplies that modifier.
                for (int i = this.declarations.Count, j = 0; j < i; j++)
                {
                    ITypeDeclaration xmlDecl = this.declarations[j];
                    if (xmlDecl != decl)
                    {
                        if (abstractModifier)
                        {
                            if ((xmlDecl.Modifiers & MemberModifiers.Abstract) == MemberModifiers.Abstract)
                            {
                                abstractModifier = false;
                            }
                        }

                        if (sealedModifier)
                        {
                            if ((xmlDecl.Modifiers & MemberModifiers.Sealed) == MemberModifiers.Sealed)
                            {
                                sealedModifier = false;
                            }
                        }

                        if (accessModifier)
                        {
                            if ((xmlDecl.Modifiers & modifier) == modifier)
                            {
                                accessModifier = false;
                            }
                        }
                    }
                }

                if (abstractModifier)
                {
                    if (this.IsAbstract)
                    {
                        this.Modifiers = this.Modifiers ^ MemberModifiers.Abstract;
                    }
                }

                if (sealedModifier)
                {
                    if (this.IsSealed)
                    {
                        this.Modifiers = this.Modifiers ^ MemberModifiers.Sealed;
                    }
                }

                if (accessModifier)
                {
                    if ((this.Modifiers & modifier) == modifier)
                    {
                        this.Modifiers = this.Modifiers ^ modifier;
                    }
                }
            }
        }

        /// <summary>
        /// Adds base types from the current declaration. They are appended to that declaration's
        /// own list and merged into the type's list, skipping any whose full name is already
        /// present. Names are compared ordinally, with or without case depending on the project.
        /// Requires currentDeclaration with a ProjectFile and Project, which are dereferenced
        /// without checks. A null or empty list returns at once.
        /// </summary>
        public void AddBaseTypes(ReturnTypeCollection b)
        {
            if (b == null || b.Count == 0)
            {
                return;
            }

            bool caseSensitive = this.currentDeclaration.ProjectFile.Project.CaseSensitive;
            // Rebuilds the merged list from the other declarations first, so base types from an
            // earlier parse of the current declaration are dropped before the new ones are merged.
            this.RebuildBaseTypes(caseSensitive);
            ReturnTypeCollection bases = new ReturnTypeCollection(b.Count);
            bases.AddRange(b);
            this.currentDeclaration.BaseTypes.AddRange(bases);
            if (this.baseTypeList.Count == 0)
            {
                this.baseTypeList.AddRange(bases);
                return;
            }

            int bc = b.Count;
            // The count is taken before the loop, so base types added during the loop are not
            // compared with later entries from b.
            int btc = this.baseTypeList.Count;
            for (int i = 0; i < bc; i++)
            {
                IReturnType btype = b[i];
                bool flag = false;
                for (int j = 0; j < btc; j++)
                {
                    IReturnType alrBase = this.baseTypeList[j];

                    if (string.Compare(
                            btype.FullyQualifiedName,
                            alrBase.FullyQualifiedName,
                            caseSensitive ?
                            StringComparison.Ordinal :
                            StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        flag = true;
                        break;
                    }
                }

                if (!flag)
                {
                    this.baseTypeList.Add(btype);
                }
            }
        }

        /// <summary>
        /// Does nothing unless there is a current declaration and at least two declarations.
        /// Otherwise it clears the base class cache and the merged base types, then refills the
        /// merged list from every declaration except the current one, keeping the first occurrence
        /// of each base type. Argument b selects case-sensitive keys; when false, the hashtable
        /// uses a case-insensitive key provider.
        /// </summary>
        public void RebuildBaseTypes(bool b)
        {
            if (this.currentDeclaration == null)
            {
                return;
            }

            if (this.declarations.Count < 2)
            {
                return;
            }

            if (this.baseClassList != null)
            {
                this.baseClassList.Clear();
            }

            this.baseTypeList.Clear();

            Hashtable alrMappedXmlBaseTypes = null;
            if (b)
            {
                alrMappedXmlBaseTypes = new Hashtable();
            }
            else
            {
                alrMappedXmlBaseTypes = new Hashtable(TalreLio.Core.Utils.HashtableUtility.CaseInsensitiveStringProvider);
            }

            try
            {
                for (int i = this.declarations.Count, j = 0; j < i; j++)
                {
                    ITypeDeclaration typeDecl = this.declarations[j];
                    if (typeDecl != this.currentDeclaration)
                    {
                        ReturnTypeCollection baseTypes = typeDecl.BaseTypes;
                        for (int k = baseTypes.Count, l = 0; l < k; l++)
                        {
                            IReturnType baseType = baseTypes[l];
                            // Duplicates are detected by the hashtable's key comparison on the
                            // return type objects, so the first declaration that lists a base type
                            // sets its position.
                            if (!alrMappedXmlBaseTypes.Contains(baseType))
                            {
                                alrMappedXmlBaseTypes.Add(baseType, string.Empty);
                                this.baseTypeList.Add(baseType);
                            }
                        }
                    }
                }
            }
            finally
            {
                alrMappedXmlBaseTypes.Clear();
                alrMappedXmlBaseTypes = null;
            }
        }

        public void Cleanup()
        {
            this.Cleanup(null);
        }

        /// <summary>
        /// Cleans up each distinct compilation unit behind the declarations, except the one for
        /// fileToSkip, then the partial data of typeDeclaration and each declaration's return type
        /// cache. When the parser service is set to optimize for speed, nothing happens at all.
        /// </summary>
        public void Cleanup(IProjectFile fileToSkip)
        {
            if (((IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IParserService))).Optimization ==
            OptimizeFor.Speed)
            {
                return;
            }

            CompilationUnitListDictionary files = this.GetCompilationUnits(fileToSkip);
            if (files != null)
            {
                for (int i = files.Count, j = 0; j < i; j++)
                {
                    files[j].Cleanup();
                }
            }

            if (this.typeDeclaration != null)
            {
                this.typeDeclaration.PartialCleanup();
            }

            IClassInterface ci = this as IClassInterface;
            if (ci != null)
            {
                TypeDeclarationListDictionary typeDecls = ci.TypeDeclarations;
                if (typeDecls != null)
                {
                    for (int i = typeDecls.Count, j = 0; j < i; j++)
                    {
                        ITypeDeclaration typeDecl = typeDecls[j];
                        if (typeDecl != null)
                        {
                            typeDecl.ReturnTypesCache.Clear();
                        }
                    }
                }
            }
        }

        public void Deserialize()
        {
            this.Deserialize(null);
        }

        /// <summary>
        /// Deserializes each distinct compilation unit except the one for fileToSkip. As with
        /// Cleanup, it returns at once when the parser is optimized for speed.
        /// </summary>
        public void Deserialize(IProjectFile fileToSkip)
        {
            if (((IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IParserService))).Optimization ==
            OptimizeFor.Speed)
            {
                return;
            }

            CompilationUnitListDictionary files = this.GetCompilationUnits(fileToSkip);
            if (files != null)
            {
                for (int i = files.Count, j = 0; j < i; j++)
                {
                    files[j].Deserialize();
                }
            }
        }

        /// <summary>
        /// Writes this type's reflection info under its own "T:" reflection name.
        /// </summary>
        public virtual void WriteReflectionInfo(
            HelpFileNamingMethod method,
            XmlWriter writer,
            bool documentInheritedMembers)
        {
            this.WriteReflectionInfoCore(
                method,
                writer,
                documentInheritedMembers,
                this.ReflectionName);
        }

        /// <summary>
        /// Writes the containers element (library, namespace and any enclosing type), then the
        /// attributes, then a file element whose name is derived from e. The library gets assembly
        /// and module attributes set to the project name, and kind is "DynamicallyLinkedLibrary"
        /// only for library output. All data comes from the first declaration, so a type with no
        /// declarations gets an empty library and no namespace or type entries.
        /// </summary>
        public virtual void WriteReflectionInfoCore(
            HelpFileNamingMethod b,
            XmlWriter c,
            bool d,
            string e)
        {
            c.WriteStartElement("containers");
            c.WriteStartElement("library");
            ITypeDeclaration typeDecl = null;
            ICompilationUnit unit = null;
            if (this.declarations != null)
            {
                if (this.declarations.Count > 0)
                {
                    typeDecl = this.declarations[0];
                    if (typeDecl != null)
                    {
                        unit = typeDecl.Unit;
                    }
                }
            }

            if (unit != null)
            {
                if (unit.Project != null)
                {
                    c.WriteAttributeString("assembly", unit.Project.Name);
                    c.WriteAttributeString("module", unit.Project.Name);
                    if (unit.Project.OutputType == ProjectOutputType.Library)
                    {
                        c.WriteAttributeString("kind", "DynamicallyLinkedLibrary");
                    }
                    else
                    {
                        c.WriteAttributeString("kind", "WindowsApplication");
                    }
                }
            }

            c.WriteEndElement();
            if (typeDecl != null)
            {
                if (typeDecl.NamespaceDeclaration != null)
                {
                    c.WriteStartElement("namespace");
                    c.WriteAttributeString(
                        "api",
                        "N:" + DocReflectionUtility.EscapeReflectionTypeName(
                        typeDecl.NamespaceDeclaration.FullyQualifiedName));
                    c.WriteEndElement();
                }
            }

            // For a nested type, the parent is written as a referenced container type, so the
            // topic sits under its enclosing type.
            if (typeDecl != null &&
                this.Parent != null &&
                (this.Parent is IClassBase))
            {
                c.WriteStartElement("type");
                c.WriteAttributeString("api", ((IClassBase)this.Parent).ReflectionName);
                c.WriteAttributeString("ref", "true");
                c.WriteEndElement();
            }

            c.WriteEndElement();
            ReflectionWriter.WriteAttributesReflectionInfo(c, this);
            c.WriteStartElement("file");
            // When naming by type, the file name comes from e unless the full help path would
            // reach 260 characters or more. In that case, as in the other naming methods, the
            // absolute value of e's hash code is used instead.
            if (b == HelpFileNamingMethod.ByType)
            {
                if ((Services.AssemblyLoading.GetDirectoryPath() +
                string.Format("TalreLio.GhostDoc`XX\\html\\{0}.htm", ReflectionUtility.GetReflectionFileName(e))).Length >= 260)
                {
                    c.WriteAttributeString("name", Math.Abs(e.GetHashCode()).ToString());
                }
                else
                {
                    c.WriteAttributeString("name", ReflectionUtility.GetReflectionFileName(e));
                }
            }
            else
            {
                c.WriteAttributeString("name", Math.Abs(e.GetHashCode()).ToString());
            }

            c.WriteEndElement();
        }

        /// <summary>
        /// Same container and file output as WriteReflectionInfoCore, but the type element names
        /// this type rather than its parent, and ref is "false" for structs and "true" otherwise.
        /// No attributes are written.
        /// </summary>
        public virtual void WriteTypeReflectionInfo(
            HelpFileNamingMethod b,
            XmlWriter c,
            bool d,
            string e)
        {
            c.WriteStartElement("containers");
            c.WriteStartElement("library");
            ITypeDeclaration typeDecl = null;
            ICompilationUnit unit = null;
            if (this.declarations != null)
            {
                if (this.declarations.Count > 0)
                {
                    typeDecl = this.declarations[0];
                    if (typeDecl != null)
                    {
                        unit = typeDecl.Unit;
                    }
                }
            }

            if (unit != null)
            {
                if (unit.Project != null)
                {
                    c.WriteAttributeString("assembly", unit.Project.Name);
                    c.WriteAttributeString("module", unit.Project.Name);
                    if (unit.Project.OutputType == ProjectOutputType.Library)
                    {
                        c.WriteAttributeString("kind", "DynamicallyLinkedLibrary");
                    }
                    else
                    {
                        c.WriteAttributeString("kind", "WindowsApplication");
                    }
                }
            }

            c.WriteEndElement();
            if (typeDecl != null)
            {
                if (typeDecl.NamespaceDeclaration != null)
                {
                    c.WriteStartElement("namespace");
                    c.WriteAttributeString(
                        "api",
                        "N:" + DocReflectionUtility.EscapeReflectionTypeName(
                        typeDecl.NamespaceDeclaration.FullyQualifiedName));
                    c.WriteEndElement();
                }
            }

            if (typeDecl != null)
            {
                c.WriteStartElement("type");
                c.WriteAttributeString("api", this.ReflectionName);
                c.WriteAttributeString("ref", (this is IStruct) ? "false" : "true");
                c.WriteEndElement();
            }

            c.WriteEndElement();
            c.WriteStartElement("file");
            if (b == HelpFileNamingMethod.ByType)
            {
                if ((Services.AssemblyLoading.GetDirectoryPath() +
                string.Format("TalreLio.GhostDoc`XX\\html\\{0}.htm", ReflectionUtility.GetReflectionFileName(e))).Length >= 260)
                {
                    c.WriteAttributeString("name", Math.Abs(e.GetHashCode()).ToString());
                }
                else
                {
                    c.WriteAttributeString("name", ReflectionUtility.GetReflectionFileName(e));
                }
            }
            else
            {
                c.WriteAttributeString("name", Math.Abs(e.GetHashCode()).ToString());
            }

            c.WriteEndElement();
        }

        /// <summary>
        /// Writes an elements list when either members or inheritedMembers has entries, then the
        /// container and file data under a topic name made from prefix and this type's reflection
        /// name.
        /// </summary>
        public virtual void WriteMembersReflectionInfo(
            HelpFileNamingMethod method,
            XmlWriter writer,
            string prefix,
            string subgroup,
            MemberCollection members,
            MemberCollection inheritedMembers,
            bool documentInheritedMembers)
        {
            if ((members != null && members.Count > 0) || (inheritedMembers != null && inheritedMembers.Count > 0))
            {
                writer.WriteStartElement("elements");
                members.WriteOverloadedReflectionInfo(method, writer, this, inheritedMembers);
                writer.WriteEndElement();
            }

            this.WriteReflectionInfoCore(method, writer, false, (prefix + this.ReflectionName));
        }

        /// <summary>
        /// Writes an overload-group topic for members, which must hold at least one member because
        /// members[0] is read first. The caller must already have an element open, since "id" is
        /// written as an attribute on it. The name comes from the first member's reflection name.
        /// Members declared on another type are rebased onto this type and marked as inherited.
        /// </summary>
        public virtual void WriteOverloadMembersReflectionInfo(
            HelpFileNamingMethod method,
            XmlWriter writer,
            MemberCollection members)
        {
            IMember sampleMember = members[0];
            string name = sampleMember.Name;
            string subgroup = "method";
            if (sampleMember is IPropertyBase)
            {
                subgroup = "property";
            }

            // Strips the two-character kind prefix and the parameter list. For example,
            // "M:A.B.Foo.Bar(System.Int32)" becomes "A.B.Foo.Bar".
            string unescapedName = sampleMember.ReflectionName.Substring(2);
            if (unescapedName.IndexOf('(') > 0)
            {
                unescapedName = unescapedName.Substring(0, unescapedName.IndexOf('('));
                // Operators use the type's name plus the operator name, and the display name loses
                // the "op_" prefix. For example, "op_Addition" gives the name "Addition".
                if (sampleMember is IOperator)
                {
                    string opName = ((IOperator)sampleMember).OperatorName;
                    unescapedName = this.FullyQualifiedName + "." + opName;
                    if (opName != null)
                    {
                        if (opName.Length > 2)
                        {
                            if (opName.StartsWith("op_"))
                            {
                                name = opName.Substring(3);
                                if (name.IndexOf('(') > 0)
                                {
                                    name = name.Substring(0, name.IndexOf('('));
                                }
                            }
                        }
                    }
                }
            }

            bool isBase = false;
            if (this.fullName != null)
            {
                // A name that does not start with this type's full name belongs to a base type.
                // Its last segment is moved under this type. For example, "Base.Bar" on type
                // "A.Foo" becomes "A.Foo.Bar".
                if (unescapedName.Length > this.fullName.Length)
                {
                    if (!unescapedName.StartsWith(this.fullName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        isBase = true;

                        int index = unescapedName.IndexOf('(');
                        if (index > 0)
                        {
                            index = unescapedName.LastIndexOf('.', index) + 1;
                        }
                        else
                        {
                            index = unescapedName.LastIndexOf('.') + 1;
                        }

                        unescapedName = this.fullName + "." + unescapedName.Substring(index);
                    }
                }
            }

            if (sampleMember is IMethod)
            {
                if (((IMethod)sampleMember).IsConstructor)
                {
                    name = ".ctor";
                    subgroup = "constructor";
                }
            }

            // Strips backtick suffixes that come after the last dot, so a generic method's arity
            // is dropped from the overload id. For example, "A.Foo.Bar``1" becomes "A.Foo.Bar". A
            // backtick before the last dot, which belongs to a generic type, stops the loop.
            string tmp = unescapedName;
            for (int index = tmp.LastIndexOf('`'); index > 0; index = tmp.LastIndexOf('`'))
            {
                int dotIndex = tmp.LastIndexOf('.');
                if (dotIndex >= 0 && dotIndex >= index)
                {
                    break;
                }

                tmp = tmp.Substring(0, index);
            }

            writer.WriteAttributeString("id", "Overload:" + tmp);
            writer.WriteStartElement("topicdata");
            writer.WriteAttributeString("name", name.IndexOf('`') > 0 ? name.Substring(0, name.IndexOf('`')) : name);
            writer.WriteAttributeString("group", "list");
            writer.WriteAttributeString("subgroup", "overload");
            writer.WriteAttributeString("memberSubgroup", subgroup);
            writer.WriteAttributeString("pseudo", "true");
            writer.WriteAttributeString("allMembersTopicId", "AllMembers." + this.ReflectionName);
            // Inherited groups also point to the overload topic under the member's own declaring
            // type name.
            if (isBase)
            {
                String selfAndBaseTopic = sampleMember.ReflectionName.Substring(2);
                if (selfAndBaseTopic.IndexOf('(') > 0)
                {
                    selfAndBaseTopic = selfAndBaseTopic.Substring(0, selfAndBaseTopic.IndexOf('('));
                }

                writer.WriteAttributeString("allInherited", "true");
                writer.WriteAttributeString("parentTopicId", "Overload:" + selfAndBaseTopic);
            }

            writer.WriteEndElement();
            writer.WriteStartElement("apidata");
            writer.WriteAttributeString("name", name.IndexOf('`') > 0 ? name.Substring(0, name.IndexOf('`')) : name);
            writer.WriteAttributeString("group", "member");
            writer.WriteAttributeString("subgroup", subgroup);
            if (sampleMember is IOperator)
            {
                writer.WriteAttributeString("subsubgroup", "operator");
            }

            writer.WriteEndElement();

            if (members != null)
            {
                if (members.Count > 0)
                {
                    writer.WriteStartElement("elements");
                    for (int i = members.Count, j = 0; j < i; j++)
                    {
                        IMember member = members[j];
                        writer.WriteStartElement("element");
                        if (this.IsInheritedMember(member))
                        {
                            member.WriteInheritedReflectionInfo(method, writer);
                        }
                        else
                        {
                            writer.WriteAttributeString("api", member.ReflectionName);
                        }

                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                }
            }

            // Cuts the name at its last backtick when that backtick comes after the last dot,
            // before the container and file data are written.
            int genericIndex = unescapedName.LastIndexOf('`');
            if (genericIndex > 0)
            {
                if (genericIndex > unescapedName.LastIndexOf('.'))
                {
                    unescapedName = unescapedName.Substring(0, genericIndex);
                }
            }

            // Inherited groups are written as type info for this type. Otherwise the member writes
            // its own data, so it must be a ReflectionWriter, or the cast throws
            // InvalidCastException.
            if (isBase)
            {
                this.WriteTypeReflectionInfo(method, writer, true, "Overload:" + unescapedName);
            }
            else
            {
                ((ReflectionWriter)(object)sampleMember).WriteReflectionInfoCore(
                null,
                method,
                writer,
                ("Overload:" + unescapedName));
            }
        }

        /// <summary>
        /// Collects the compilation units behind all declarations, one per project file FullName.
        /// It skips units without a file, files with a null or empty name, and file b; a null b
        /// skips none. The first unit seen for a given file is kept.
        /// </summary>
        private CompilationUnitListDictionary GetCompilationUnits(IProjectFile b)
        {
            CompilationUnitListDictionary dictionary = new CompilationUnitListDictionary();
            if (this.declarations != null)
            {
                for (int i = this.declarations.Count, j = 0; j < i; j++)
                {
                    ICompilationUnit file = this.declarations[j].Unit;
                    if (file != null)
                    {
                        IProjectFile tmpb = file.ProjectFile;
                        if (b == null || b != tmpb)
                        {
                            if (tmpb != null)
                            {
                                if (tmpb.FullName != null)
                                {
                                    if (tmpb.FullName.Length > 0)
                                    {
                                        if (!dictionary.Contains(tmpb.FullName))
                                        {
                                            dictionary.Add(tmpb.FullName, file);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return dictionary;
        }

        /// <summary>
        /// Decides whether a member belongs to another type by comparing its reflection name,
        /// without the two-character prefix, against fullName. It is inherited if that name is no
        /// longer than fullName, or does not start with it case-insensitively. For example,
        /// "M:A.Foo.Bar" on type "A.Foo" is not inherited, but "M:B.Baz.Bar" is. A null fullName
        /// always gives false.
        /// </summary>
        private bool IsInheritedMember(IMember b)
        {
            string unescapedName = b.ReflectionName.Substring(2);
            if (this.fullName != null)
            {
                if (unescapedName.Length <= this.fullName.Length)
                {
                    return true;
                }
                else if (unescapedName.Length > this.fullName.Length)
                {
                    if (!unescapedName.StartsWith(
                            this.fullName,
                            StringComparison.InvariantCultureIgnoreCase))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
