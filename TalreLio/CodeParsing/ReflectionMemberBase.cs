/*
 * Holds the shared state and behaviour of a parsed type member (method, property, event and
 * similar): its name, regions, return type, parent type and compilation unit, plus helpers that
 * resolve declaration and implements identifiers after the declaration is read. A second job is
 * writing reflection XML for help output: WriteReflectionInfo picks a unique file name and hands
 * it to WriteReflectionFileInfo, which writes containers, attributes and the file reference. Body
 * analysis can run later: SavePreprocessingState keeps the preprocessor stack while the
 * declaration is read, and AnalyzeRegion re-reads the member's region, restores that stack in
 * StartParser and runs the derived PrepareAnalysis. Cleanup and Deserialize act only when the
 * parser service's Optimization setting is not None.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;

namespace CodeParsing
{
    /// <summary>
    /// Abstract base for member models; derived classes supply Identifiers and override
    /// PrepareAnalysis, ReflectionName and the serialization hooks, while the protected stores
    /// below are filled by the parser and by the resolve helpers in this class.
    /// </summary>
    internal abstract class ReflectionMemberBase : ClassCore, IMember, IDecoration, IComparable, IClassContent, IReturnTypeContent, IDeclarationIdentifier, IScope
    {
        #region private members
        /// <summary>
        /// Spans from the start of the member's region to the end of its declaration identifier;
        /// set by ResolveMemberFullName and ResolveMethodFullName.
        /// </summary>
        protected IRegion DeclarationRegionStore;
        private LiteralCollection _literals;
        /// <summary>
        /// True when the member is declared inside an interface; exposed read-only through
        /// InterfaceContent and set only by derived classes.
        /// </summary>
        protected bool interfaceContentFlag;
        protected IType parentType;
        /// <summary>
        /// Created lazily by ImplementInterfaceMembers, so it stays null until first read.
        /// </summary>
        protected MemberCollection InterfaceMemberStore;
        protected ICompilationUnit CompilationUnitStore;
        protected bool unitTestedFlag;
        protected IIdentifier DeclarationIdentifierStore;
        protected IReturnType ReturnTypeStore;
        protected IRegion RegionStore;
        protected IProjectFile ProjectFileStore;
        protected IRegion ModifiersRegionStore;
        /// <summary>
        /// Filled as an out argument by ResolveMethodFullName when the parser finds an explicit
        /// interface qualifier on the member name.
        /// </summary>
        protected IReturnType ExplicitInterfaceTypeStore;
        #region Serialization
        /// <summary>
        /// Copy of the preprocessor conditional stack taken by SavePreprocessingState; StartParser
        /// hands it back to the analyzer so a later re-parse of the body starts inside the same #if
        /// nesting.
        /// </summary>
        private PreprocessingConditionalStack _serialized_conditionalStack;
        /// <summary>
        /// Starts as an empty string, so Name returns an empty string rather than null until a name
        /// is resolved.
        /// </summary>
        protected string FullyQualifiedNameStore = string.Empty;
        #endregion
        #region Anonymous methods and LocalFunctions
        /// <summary>
        /// Null until first read through AnonymousMethods; SerializeChildren and Deserialize set it
        /// back to null to release the child methods.
        /// </summary>
        protected MethodCollection AnonymousMethodStore;
        protected MethodCollection LocalFunctionStore;
        #endregion
        #endregion
        #region abstract properties
        /// <summary>
        /// Every identifier of the member; each derived class decides which identifiers it
        /// collects.
        /// </summary>
        public abstract IdentifierCollection Identifiers { get; }
        #endregion
        #region public virtual properties
        /// <summary>
        /// A collection of anonymous methods.
        /// </summary>
        public MethodCollection AnonymousMethods
        {
            // Created on first access, so callers never get null; code inside this class reads
            // AnonymousMethodStore directly to avoid creating an empty collection.
            get
            {
                if (AnonymousMethodStore == null)
                    AnonymousMethodStore = new MethodCollection();

                return AnonymousMethodStore;
            }
        }
        /// <summary>
        /// A collection of local functions.
        /// </summary>
        public MethodCollection LocalFunctions
        {
            // Same lazy creation as AnonymousMethods: the collection exists only after the first
            // read.
            get
            {
                if (LocalFunctionStore == null)
                    LocalFunctionStore = new MethodCollection();

                return LocalFunctionStore;
            }
        }
        /// <summary>
        /// The explicit declaration interface type of a member
        /// </summary>
        public IReturnType ExplicitDeclarationInterfaceType
        {
            get
            {
                return ExplicitInterfaceTypeStore;
            }
            set
            {
                ExplicitInterfaceTypeStore = value;
            }
        }
        /// <summary>
        /// The modifiers region of a member
        /// </summary>
        public IRegion ModifiersRegion
        {
            get
            {
                return ModifiersRegionStore;
            }
        }
        /// <summary>
        /// The project file of a member.
        /// </summary>
        public IProjectFile ProjectFile
        {
            get
            {
                return ProjectFileStore;
            }
        }
        /// <summary>
        /// The literal collection of a member.
        /// </summary>
        public LiteralCollection Literals
        {
            // Created on first read; StartParser reads this property, so the collection always
            // exists once a body has been analyzed.
            get
            {
                if (_literals == null)
                    _literals = new LiteralCollection();

                return _literals;
            }
        }
        /// <summary>
        /// The declaration region of a member
        /// </summary>
        public IRegion DeclarationRegion
        {
            get
            {
                return DeclarationRegionStore;
            }
        }
        /// <summary>
        /// Returns true if the member belongs to an interface.
        /// </summary>
        public bool InterfaceContent
        {
            get
            {
                return interfaceContentFlag;
            }
        }
        /// <summary>
        /// The parent type.
        /// </summary>
        public IType Parent
        {
            get
            {
                return parentType;
            }
            set
            {
                parentType = value;
            }
        }
        /// <summary>
        /// A collection of interface members that this member implements. If there are no members
        /// this member implements, this collection is empty.
        /// </summary>
        public MemberCollection ImplementInterfaceMembers
        {
            // Lazily created so the property is never null; it stays empty when the member
            // implements nothing.
            get
            {
                if (InterfaceMemberStore == null)
                    InterfaceMemberStore = new MemberCollection();

                return InterfaceMemberStore;
            }
        }
        /// <summary>
        /// The region of the declaration in the compilation unit.
        /// </summary>
        public virtual IRegion Region
        {
            get
            {
                return RegionStore;
            }
            set
            {
                RegionStore = value;
            }
        }
        /// <summary>
        /// The declaration identifier of the member.
        /// </summary>
        public virtual IIdentifier DeclarationIdentifier
        {
            get
            {
                return DeclarationIdentifierStore;
            }
            set
            {
                DeclarationIdentifierStore = value;
            }
        }
        /// <summary>
        /// The compilation unit of the member.
        /// </summary>
        public virtual ICompilationUnit Unit
        {
            get
            {
                return CompilationUnitStore;
            }
        }
        /// <summary>
        /// Gets the fully qualified name of this class member. It cotains the full declaration
        /// path including the namespace.
        /// </summary>
        public virtual string FullyQualifiedName
        {
            // Name is derived from this value, so setting it also changes Name.
            get
            {
                return FullyQualifiedNameStore;
            }
            set
            {
                FullyQualifiedNameStore = value;
            }
        }
        /// <summary>
        /// Gets the name of the class member.
        /// </summary>
        public virtual string Name
        {
            // Takes the text after the last dot, for example "Ns.Type.Method" gives "Method"; with
            // no dot the whole value is returned, and null stays null.
            get
            {
                if (FullyQualifiedNameStore == null)
                    return null;

                int i = FullyQualifiedNameStore.LastIndexOf('.');
                if (i >= 0)
                    return FullyQualifiedNameStore.Substring(i + 1);

                return FullyQualifiedNameStore;
            }
        }
        /// <summary>
        /// The return type of this member.
        /// </summary>
        public virtual IReturnType ReturnType
        {
            get
            {
                return ReturnTypeStore;
            }
            set
            {
                ReturnTypeStore = value;
            }
        }
        /// <summary>
        /// A value indicating if the method is tested with a unit test.
        /// </summary>
        public bool IsUnitTested
        {
            get
            {
                return unitTestedFlag;
            }
            set
            {
                unitTestedFlag = value;
            }
        }
        #endregion
        #region public virtual methods
        /// <summary>
        /// Releases memory only when the parser runs with an optimization; with OptimizeFor.None
        /// the model keeps everything.
        /// </summary>
        public virtual void Cleanup()
        {
            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            if (parserService.Optimization != OptimizeFor.None)
            {
                // clean up anonymous methods
                if (AnonymousMethodStore != null)
                {
                    int count = AnonymousMethodStore.Count;
                    for (int i = 0; i < count; i++)
                    {
                        // Each anonymous method cleans its own state; the collection itself is
                        // kept so its entries remain reachable.
                        AnonymousMethodStore[i].Cleanup();
                    }
                }
                // we can't remove this information but we can remove the
                // pointers to other types.
                if (attributeSections != null)
                    attributeSections.PartialCleanup();

                // do the same for the return type
                if (ReturnTypeStore != null)
                {
                    ReturnTypeStore.PartialCleanup();
                }
            }
        }
        /// <summary>
        /// Restores state after the member is read back under an active optimization: anonymous
        /// methods are dropped so they are rebuilt by a later analysis.
        /// </summary>
        public virtual void Deserialize()
        {
            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            if (parserService.Optimization != OptimizeFor.None)
            {
                AnonymousMethodStore = null;
                // Only a ClassModel parent has SetUnit, so other parent types keep whatever unit
                // they already hold.
                if (parentType is ClassModel)
                {
                    // restore the compilation unit of the parent type
                    ((ClassModel)parentType).SetUnit(CompilationUnitStore);
                }
            }
        }
        public virtual void Serialize()
        {

        }
        /// <summary>
        /// Serializes each anonymous method, clears its slot and then drops the whole collection,
        /// so after this call AnonymousMethods starts again with an empty list.
        /// </summary>
        public virtual void SerializeChildren(BinaryWriter writer)
        {
            if (AnonymousMethodStore != null)
            {
                int count = AnonymousMethodStore.Count;
                for (int i = 0; i < count; i++)
                {
                    // Serializes anonymous methods
                    AnonymousMethodStore[i].Serialize();
                    AnonymousMethodStore[i] = null;
                }

                AnonymousMethodStore = null;
            }
        }
        /// <summary>
        /// Called from StartParser after the analyzer is set up; derived classes override it to run
        /// the actual body parse, and the base does nothing.
        /// </summary>
        internal virtual void PrepareAnalysis()
        {

        }
        #region implementing IMember
        /// <summary>
        /// Counts lines inclusively from the member region: StartLine 10 and EndLine 12 give 3;
        /// without a region the result is 0.
        /// </summary>
        int IMember.CalculateLinesOfCode()
        {
            int lineCount = 0;
            if (RegionStore != null)
            {
                lineCount = RegionStore.EndLine - RegionStore.StartLine + 1;
            }

            return lineCount;
        }
        #endregion
        #endregion
        #region Helper functions

        /// <summary>
        /// Base members have no reflection name; derived classes override this to produce the API
        /// id used in file names.
        /// </summary>
        public virtual string ReflectionName
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Hook used when naming files by member name; the base simply forwards to ReflectionName,
        /// derived classes may return a different form.
        /// </summary>
        internal virtual string GetInternalReflectionName()
        {
            return ReflectionName;
        }

        /// <summary>
        /// Writes XML reflection data about all inherited members.
        /// </summary>
        /// <param name="method">Method how files should be named.</param>
        /// <param name="writer">XML writer.</param>
        public virtual void WriteInheritedReflectionInfo(TalreLio.CodeObjectModel.Reflection.HelpFileNamingMethod method, XmlWriter writer)
        {
            // Writes a containers element describing where the inherited member lives: a library,
            // an optional namespace and the declaring type.
            writer.WriteStartElement("containers");

            // language ids are not required
            writer.WriteStartElement("library");

            // The namespace of the first type declaration is used for both assembly and module
            // names; when any link in that chain is missing both attributes are written as empty
            // strings.
            if (parentType != null && parentType.TypeDeclarations != null
                && parentType.TypeDeclarations.Count > 0
                && parentType.TypeDeclarations[0].NamespaceDeclaration != null)
            {
                // assembly and module names should be the same
                string ns = DocReflectionUtility.EscapeReflectionTypeName(parentType.TypeDeclarations[0].NamespaceDeclaration.FullyQualifiedName);
                writer.WriteAttributeString("assembly", ns);
                writer.WriteAttributeString("module", ns);
            }
            else
            {
                writer.WriteAttributeString("assembly", String.Empty);
                writer.WriteAttributeString("module", String.Empty);
            }
            // The kind is fixed here, unlike WriteReflectionFileInfo, which picks it from the
            // project's output type.
            writer.WriteAttributeString("kind", "DynamicallyLinkedLibrary");

            writer.WriteEndElement();

            // namespace
            if (parentType != null
                && parentType.TypeDeclarations != null
                && parentType.TypeDeclarations.Count > 0
                && parentType.TypeDeclarations[0].NamespaceDeclaration != null)
            {
                writer.WriteStartElement("namespace");
                writer.WriteAttributeString("api", "N:" + DocReflectionUtility.EscapeReflectionTypeName(parentType.TypeDeclarations[0].NamespaceDeclaration.FullyQualifiedName));
                writer.WriteEndElement();
            }

            // type
            writer.WriteStartElement("type");
            // Parent is read without a null check at this point, unlike the parentType checks
            // above.
            writer.WriteAttributeString("api", "T:" + DocReflectionUtility.EscapeReflectionTypeName(Parent.FullyQualifiedName));
            // Writes "true" for classes and other reference types and "false" when the parent is a
            // struct; ToLower turns "True"/"False" into the XML form.
            writer.WriteAttributeString("ref", (!(Parent is IStruct)).ToString().ToLower());
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes XML reflection data about this member.
        /// </summary>
        /// <param name="method">Method how files should be named.</param>
        /// <param name="writer">XML writer.</param>
        public virtual void WriteReflectionInfo(Hashtable fileNameHashtable, TalreLio.CodeObjectModel.Reflection.HelpFileNamingMethod method, XmlWriter writer)
        {
            // MemberName naming uses the internal reflection name; every other naming method uses
            // ReflectionName directly.
            string name = (method == HelpFileNamingMethod.MemberName) ? GetInternalReflectionName() : ReflectionName;

            // Collision handling applies only to methods named by member name, because overloads
            // can share a name and would otherwise map to the same file.
            if (this is TalreLio.CodeObjectModel.Reflection.IMethod && method == HelpFileNamingMethod.MemberName)
            {
                if (fileNameHashtable != null)
                {
                    // fileNameHashtable collects every name handed out so far; only its keys
                    // matter, the stored values are null.
                    if (fileNameHashtable.ContainsKey(name))
                    {
                        // While name exists in hashtable, make fileName longer.
                        while (fileNameHashtable.ContainsKey(name))
                        {
                            // Repeats until free, for example with "Foo" and "Foo_1" already
                            // taken, "Foo" becomes "Foo_1" and then "Foo_2".
                            name = this.MakeUniqueFileName(name);
                        }

                        IPropertyService propertyService = (IPropertyService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IPropertyService));
                        // When the suffixed name grows past the configured limit, the file is
                        // named by hash instead; the limit comes from the property service with a
                        // default constant.
                        if (name.Length > propertyService.GetProperty("UseHashedMethodNameIfExceeds", TalreLio.Core.Constants.Property.HashedMethodNameDefaultLength))
                            method = HelpFileNamingMethod.HashedMemberName;
                    }
                }

                if (fileNameHashtable != null)
                {
                    // Recording the name here, after any renaming, makes the next overload with
                    // the same base name pick the next suffix.
                    fileNameHashtable[name] = null; // add file name to hashtable
                }
            }
            // The possibly changed name and naming method are passed on; a switch to
            // HashedMemberName here changes how the file element is written.
            this.WriteReflectionFileInfo(fileNameHashtable, method, writer, name);
        }
        //udnerlying core-implementation providing common output capabilities
        internal virtual void WriteReflectionFileInfo(Hashtable fileNameHashtable, TalreLio.CodeObjectModel.Reflection.HelpFileNamingMethod method, XmlWriter writer, string name)
        {
            writer.WriteStartElement("containers");

            // The library element is written only when the compilation unit has a project; its
            // name serves as assembly and module.
            if (this.CompilationUnitStore != null && this.CompilationUnitStore.Project != null)
            {
                // language ids are not required
                writer.WriteStartElement("library");
                writer.WriteAttributeString("assembly", this.CompilationUnitStore.Project.Name);
                writer.WriteAttributeString("module", this.CompilationUnitStore.Project.Name);
                // Library projects are reported as DynamicallyLinkedLibrary, every other output
                // type as WindowsApplication.
                if (this.CompilationUnitStore.Project.OutputType == ProjectOutputType.Library)
                    writer.WriteAttributeString("kind", "DynamicallyLinkedLibrary");
                else
                    writer.WriteAttributeString("kind", "WindowsApplication");
                writer.WriteEndElement();
            }

            // namespace
            if (parentType != null
                && parentType.TypeDeclarations != null
                && parentType.TypeDeclarations.Count > 0
                && parentType.TypeDeclarations[0].NamespaceDeclaration != null)
            {
                writer.WriteStartElement("namespace");
                writer.WriteAttributeString("api", "N:" + DocReflectionUtility.EscapeReflectionTypeName(parentType.TypeDeclarations[0].NamespaceDeclaration.FullyQualifiedName));
                writer.WriteEndElement();
            }

            // type
            writer.WriteStartElement("type");
            writer.WriteAttributeString("api", "T:" + DocReflectionUtility.EscapeReflectionTypeName(Parent.FullyQualifiedName));
            writer.WriteAttributeString("ref", (!(Parent is IStruct)).ToString().ToLower());
            writer.WriteEndElement();


            writer.WriteEndElement();

            // Attributes are written after the containers element closes, so they appear as a
            // sibling of it.
            WriteAttributesInfo(writer, this);

            // file reference
            writer.WriteStartElement("file");
            // Member-name files use the reflection file name unless the full path under the
            // startup folder would reach 260 characters, in which case the hash of the name is
            // used.
            if (method == HelpFileNamingMethod.MemberName)
            {
                // Windows paths are limited to 260 characters.
                if (Path.Combine(Application.StartupPath, String.Format(@"TalreLio.GhostDoc`XX\html\{0}.htm", ReflectionUtility.GetReflectionFileName(name))).Length >= 260)
                {
                    int hash = Math.Abs(name.GetHashCode());
                    writer.WriteAttributeString("name", hash.ToString());
                }
                else
                {
                    writer.WriteAttributeString("name", ReflectionUtility.GetReflectionFileName(name));
                }
            }
            else
            {
                // Hashed naming uses the absolute value of the string hash, giving a short numeric
                // file name that does not depend on the length of the member name.
                int hash = Math.Abs(name.GetHashCode());
                writer.WriteAttributeString("name", hash.ToString());
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Write attribute reflection info.
        /// </summary>
        static internal void WriteAttributesInfo(XmlWriter writer, object o)
        {
            // Errors are logged through the exception manager and not rethrown, so one unresolved
            // attribute does not stop the rest of the reflection output.
            try
            {
                bool ignoreCase = true;

                AttributeSectionCollection attributes = null;
                IClassBase cls = null;

                // A class uses its own attributes and is itself the lookup scope; a member uses
                // its attributes and its parent class as the scope.
                if (o != null)
                {
                    if (o is IClassBase)
                    {
                        cls = (IClassBase)o;
                        attributes = cls.Attributes;
                    }
                    else if (o is IMember)
                    {
                        attributes = ((IMember)o).Attributes;
                        cls = ((IMember)o).Parent as IClassBase;
                    }
                }

                if (attributes != null)
                {
                    if (attributes.Count > 0)
                    {
                        bool wroteFirstAttribute = false;
                        for (int j = attributes.Count, i = 0; i < j; i++)
                        {
                            IAttributeSection section = attributes[i];

                            // search attribute type
                            INamespaceDeclaration decl = SearchAttributesNamespaceDeclaration(
                             cls,
                             section.ProjectFile.Project != null ? section.ProjectFile.Project.Name : null,
                             section.ProjectFile.FullName);

                            AttributeCollection attColl = section.Attributes;
                            if (attColl != null)
                            {
                                for (int acCount = attColl.Count, acCounter = 0; acCounter < acCount; acCounter++)
                                {
                                    IAttribute att = attColl[acCounter];

                                    // Resolves the written attribute name to a type, adding the
                                    // Attribute suffix when needed; unresolved attributes are
                                    // skipped silently.
                                    IType attributeType = SearchAttributesAttributeType(decl, att.Name, ignoreCase);

                                    if (attributeType != null && attributeType.FullyQualifiedName != null)
                                    {
                                        // hide SerializableAttribute as it is implicit
                                        if (String.Compare(attributeType.FullyQualifiedName, "System.SerializableAttribute", ignoreCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                                            continue;

                                        // The attributes wrapper is opened lazily on the first
                                        // written attribute, so members whose attributes are all
                                        // skipped produce no empty element.
                                        if (!wroteFirstAttribute)
                                        {
                                            writer.WriteStartElement("attributes");
                                            wroteFirstAttribute = true;
                                        }

                                        writer.WriteStartElement("attribute");
                                        writer.WriteStartElement("type");
                                        writer.WriteAttributeString("api", "T:" + attributeType.FullyQualifiedName);
                                        writer.WriteAttributeString("ref", "true");
                                        writer.WriteEndElement();
                                        writer.WriteEndElement();
                                    }
                                }
                            }
                        }

                        // Closes the wrapper only if it was opened, keeping the XML element
                        // nesting balanced.
                        if (wroteFirstAttribute)
                        {
                            writer.WriteEndElement();
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                UnhandledExceptionManager.LogExceptionHandler("WriteAttributesReflectionInfo: ", exc);
            }
        }
        #endregion

        /// <summary>
        /// Depth-first search over statements: for each statement its own expressions are offered
        /// to the delegate first, then its nested statements, and the first non-null result the
        /// delegate returns ends the whole search.
        /// </summary>
        protected internal static IExpression FindFirstExpression(StatementCollection statements, ExpressionEnumeratorDelegate enumerator)
        {
            IExpression returnValue = null;

            if (statements != null)
            {
                for (int i = statements.Count, j = 0; j < i; j++)
                {
                    IStatement statement = statements[j];
                    if (statement.Expressions != null)
                    {
                        ExpressionCollection expressions = statement.Expressions;
                        for (int k = expressions.Count, l = 0; l < k; l++)
                        {
                            // The delegate receives the owning statement as well as the
                            // expression, so it can decide based on context; returning null means
                            // keep searching.
                            returnValue = enumerator(statement, expressions[l]);
                            if (returnValue != null)
                                return returnValue;
                        }
                    }
                    if (statement.Statements != null)
                    {
                        if (statement.Statements.Count > 0)
                        {
                            returnValue = FindFirstExpression(statement.Statements, enumerator);
                            if (returnValue != null)
                                return returnValue;
                        }
                    }
                }
            }
            // Reached when no statement yields a match, or when statements is null.
            return null;
        }

        /// <summary>
        /// Resolves the member's full name through the compilation unit, then sets its declaration
        /// identifier and extends DeclarationRegionStore to end at that identifier.
        /// </summary>
        protected virtual void ResolveMemberFullName(IMember member)
        {
            if (member != null)
            {
                IdentifierCollection identifiers = new IdentifierCollection();

                // The identifiers collection starts empty and is filled by the resolve call, which
                // also returns the full name.
                member.FullyQualifiedName = this.CompilationUnitStore.ResolveNamespaceOrTypeFullName(identifiers, false);
                ApplyDeclarationIdentifiers(member, identifiers);
                if (this.DeclarationRegionStore == null)
                {
                    // The declaration region is created only once, as a copy of the member region,
                    // so later calls only move its end.
                    this.DeclarationRegionStore = member.Region.Clone();
                }
                // The end is set to the end of the declaration identifier, so the region covers
                // modifiers, type and name but not the body.
                this.DeclarationRegionStore.EndLine = member.DeclarationIdentifier.Region.EndLine;
                this.DeclarationRegionStore.EndColumn = member.DeclarationIdentifier.Region.EndColumn;
            }
        }


        /// <summary>
        /// Resolves the full name of a method-like member through the C# parser, which also reports
        /// an explicit interface qualifier and any generic type parameters.
        /// </summary>
        protected void ResolveMethodFullName(IMember member)
        {
            if (member != null)
            {
                IdentifierCollection identifiers = new IdentifierCollection();
                ClassBaseCollection typeParameters = new ClassBaseCollection();

                // create namespace declaration
                INamespaceDeclaration namespaceDeclaration = null;
                // The type declaration is looked up by this member's project file name, because a
                // partial parent type can have one declaration per file with different namespaces.
                ITypeDeclaration typeDeclaration = member.Parent.TypeDeclarations[this.ProjectFileStore.FullName];
                if (typeDeclaration != null)
                {
                    namespaceDeclaration = typeDeclaration.NamespaceDeclaration;
                }

                // The compilation unit is cast to the parser here, so this method relies on
                // CompilationUnitStore actually being a CSharpParser.
                member.FullyQualifiedName = ((CSharpParser)(object)CompilationUnitStore).ResolveOuterTypeName(identifiers,
                member.Parent as IClassInterface, out this.ExplicitInterfaceTypeStore, typeParameters,
                namespaceDeclaration);

                // Type parameters found in the name, such as T in Method<T>, are copied to the
                // method's TypeParameters; non-method members ignore them.
                if (typeParameters != null)
                {
                    if (typeParameters.Count > 0)
                    {
                        IMethod method = member as IMethod;
                        if (method != null)
                        {
                            method.TypeParameters.AddRange(typeParameters);
                        }
                    }
                }

                // The last identifier is the member's own name and is marked as a definition
                // before ApplyDeclarationIdentifiers uses it.
                identifiers.LastItem.Type = IdentifierType.Definition;
                ApplyDeclarationIdentifiers(member, identifiers);
                if (this.DeclarationRegionStore == null)
                {
                    this.DeclarationRegionStore = member.Region.Clone();
                }
                this.DeclarationRegionStore.EndLine = member.DeclarationIdentifier.Region.EndLine;
                this.DeclarationRegionStore.EndColumn = member.DeclarationIdentifier.Region.EndColumn;
            }
        }
        /// <summary>
        /// Splits a qualified name into its parts: every identifier except the last goes to
        /// ImplementsIdentifiers when the member supports them, and the last becomes the
        /// declaration identifier.
        /// </summary>
        protected static void ApplyDeclarationIdentifiers(IMember member, IdentifierCollection identifiers)
        {
            if (member != null)
            {
                if (identifiers != null)
                {
                    if (identifiers.Count > 0)
                    {
                        // Only qualified names have a prefix, for example IFoo.Bar gives IFoo as
                        // an implements identifier and Bar as the declaration identifier.
                        if (identifiers.Count > 1)
                        {
                            if (member is IImplementsIdentifiers)
                            {
                                IImplementsIdentifiers implmentsMember = (IImplementsIdentifiers)member;
                                for (int i = identifiers.Count, j = 0; j < i - 1; j++)
                                {
                                    implmentsMember.ImplementsIdentifiers.Add(identifiers[j]);
                                }

                                // Parent links are set after all prefix identifiers are added, so
                                // each of them points to this member.
                                implmentsMember.ImplementsIdentifiers.SetIdentifierParent(member);
                                // A non-empty prefix marks the member as an explicit
                                // implementation; the assignment replaces the member's modifiers
                                // with Explicit.
                                if (implmentsMember.ImplementsIdentifiers.Count > 0)
                                    member.Modifiers = MemberModifiers.Explicit;
                            }
                        }
                        // The declaration identifier is tied both ways: it names this member as
                        // its definition and as its parent.
                        member.DeclarationIdentifier = identifiers.LastItem;
                        member.DeclarationIdentifier.Type = IdentifierType.Definition;
                        member.DeclarationIdentifier.Definition = member;
                        member.DeclarationIdentifier.Parent = member;
                    }
                }
            }
        }

        #region ProcessImplementsIdentifier
        /// <summary>
        /// Appends identifiers from an implements clause; the last one is the implemented member
        /// and is marked as a reference rather than a definition.
        /// </summary>
        public void ProcessImplementsIdentifiers(IdentifierCollection identifiers)
        {
            // Members that do not support implements identifiers ignore the call, as does a null
            // or empty list.
            IImplementsIdentifiers member = this as IImplementsIdentifiers;
            if (identifiers != null)
            {
                if (member != null)
                {
                    if (identifiers.Count > 0)
                    {
                        member.ImplementsIdentifiers.AddRange(identifiers);
                        member.ImplementsIdentifiers.LastItem.Type = IdentifierType.Reference;
                        member.ImplementsIdentifiers.SetIdentifierParent(this);
                    }
                }
            }
        }
        #endregion


        #region GetExpression
        /// <summary>
        /// Collects every expression of the given type from the member's bodies: the method block,
        /// both property accessors, or both event accessors.
        /// </summary>
        public ExpressionCollection GetExpressions(ExpressionType expressionType)
        {
            // A method without a block falls through to the property and event checks and ends
            // with null.
            IMethod method = this as IMethod;
            if (method != null)
            {
                if (method.Block != null)
                {
                    return SearchExpressionsRecursive(method.Block.Statements, expressionType);
                }
            }
            IPropertyBase propertyBase = this as IPropertyBase;
            if (propertyBase != null)
            {
                ExpressionCollection expressionCollection = new ExpressionCollection();
                if (propertyBase.GetBlock != null)
                {
                    // Get and set results are merged into one collection, get expressions first.
                    expressionCollection.AddRange(SearchExpressionsRecursive(propertyBase.GetBlock.Statements, expressionType));
                }
                if (propertyBase.SetBlock != null)
                {
                    expressionCollection.AddRange(SearchExpressionsRecursive(propertyBase.SetBlock.Statements, expressionType));
                }

                return expressionCollection;
            }
            IEvent eventMember = this as IEvent;
            if (eventMember != null)
            {
                ExpressionCollection expressionCollection = new ExpressionCollection();
                if (eventMember.AddBlock != null)
                {
                    expressionCollection.AddRange(SearchExpressionsRecursive(eventMember.AddBlock.Statements, expressionType));
                }
                if (eventMember.RemoveBlock != null)
                {
                    expressionCollection.AddRange(SearchExpressionsRecursive(eventMember.RemoveBlock.Statements, expressionType));
                }

                return expressionCollection;
            }

            // Null, not an empty collection, means the member has no body this method knows how to
            // search.
            return null;
        }

        /// <summary>
        /// Walks statements in order, gathering matches from each statement's expressions before
        /// those of its nested statements.
        /// </summary>
        private static ExpressionCollection SearchExpressionsRecursive(StatementCollection statements, ExpressionType expressionType)
        {
            if (statements != null)
            {
                ExpressionCollection returnValue = new ExpressionCollection();
                for (int i = statements.Count, j = 0; j < i; j++)
                {
                    IStatement statement = statements[j];
                    returnValue.AddRange(SearchExpressionsRecursive(statement.Expressions, expressionType));
                    if (statement.Statements != null)
                    {
                        if (statement.Statements.Count > 0)
                        {
                            // Nested statements are searched only when present and non-empty, so
                            // empty child lists cost no extra collection.
                            returnValue.AddRange(SearchExpressionsRecursive(statement.Statements, expressionType));
                        }
                    }
                }
                return returnValue;
            }

            return null;
        }
        /// <summary>
        /// Checks each expression and then recurses into its inner expressions, so a match nested
        /// inside another match is also returned after its parent.
        /// </summary>
        private static ExpressionCollection SearchExpressionsRecursive(ExpressionCollection expressions, ExpressionType expressionType)
        {
            if (expressions != null)
            {
                ExpressionCollection returnValue = new ExpressionCollection();
                for (int j = expressions.Count, k = 0; k < j; k++)
                {
                    IExpression expression = expressions[k];
                    if (expression.ExpressionType == expressionType)
                    {
                        returnValue.Add(expression);
                    }
                    if (expression.InnerExpressions != null)
                    {
                        if (expression.InnerExpressions.Count > 0)
                        {
                            returnValue.AddRange(SearchExpressionsRecursive(expression.InnerExpressions, expressionType));
                        }
                    }
                }

                return returnValue;
            }

            return null;
        }
        #endregion
        #region AttributeReflectionInfo
        /// <summary>
        /// Returns the strings "true" or "false" rather than a bool, telling whether the object
        /// carries an attribute whose resolved full type name equals fullQualifiedName.
        /// </summary>
        protected internal static string HasNamedAttribute(object o, string fullQualifiedName)
        {
            bool ignoreCase = true;
            AttributeSectionCollection attributes = null;
            IClassBase cls = null;

            // A class uses its own attributes and itself as scope; a member uses its attributes
            // and its parent class; any other object has no attributes and yields "false".
            if (o != null)
            {
                if (o is IClassBase)
                {
                    cls = (IClassBase)o;
                    attributes = cls.Attributes;
                }
                else if (o is IMember)
                {
                    attributes = ((IMember)o).Attributes;
                    cls = ((IMember)o).Parent as IClassBase;
                }
            }

            if (fullQualifiedName != null)
            {
                int fqnLength = fullQualifiedName.Length;
                if (attributes != null)
                {
                    for (int j = attributes.Count, i = 0; i < j; i++)
                    {
                        IAttributeSection section = attributes[i];
                        if (section != null)
                        {
                            if (section.ProjectFile != null)
                            {
                                // Each section resolves names in the namespace of its own file, as
                                // in WriteAttributesInfo.
                                INamespaceDeclaration decl = SearchAttributesNamespaceDeclaration(
                                 cls,
                                 section.ProjectFile.Project != null ? section.ProjectFile.Project.Name : null,
                                 section.ProjectFile.FullName);

                                AttributeCollection attColl = section.Attributes;
                                if (attColl != null)
                                {
                                    for (int acCount = attColl.Count, acCounter = 0; acCounter < acCount; acCounter++)
                                    {
                                        IAttribute att = attColl[acCounter];
                                        if (att != null)
                                        {
                                            IType attributeType = SearchAttributesAttributeType(decl, att.Name, ignoreCase);

                                            if (attributeType != null && attributeType.FullyQualifiedName != null)
                                            {
                                                // The length comparison is a quick test that skips
                                                // the string comparison for names of a different
                                                // length.
                                                if (fqnLength == attributeType.FullyQualifiedName.Length)
                                                {
                                                    if (String.Compare(attributeType.FullyQualifiedName, fullQualifiedName, ignoreCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                                                    {
                                                        // Returns on the first match; the remaining sections
                                                        // are not examined.
                                                        return "true";
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return "false";
        }
        /// <summary>
        /// Returns the namespace declaration of the type's declaration in the given file, or null
        /// when the type has none there; the project argument is not used in the lookup.
        /// </summary>
        private static INamespaceDeclaration SearchAttributesNamespaceDeclaration(
         IType type, string project, string file)
        {
            if (type != null)
            {
                if (type.TypeDeclarations != null)
                {
                    if (type.TypeDeclarations.Count > 0)
                    {
                        ITypeDeclaration attributesTypeDeclaration = type.TypeDeclarations[file];
                        if (attributesTypeDeclaration != null)
                        {
                            return attributesTypeDeclaration.NamespaceDeclaration;
                        }
                    }
                }
            }

            return null;
        }
        /// <summary>
        /// Names ending in "attribute" in any casing and longer than that suffix are searched as
        /// written; any other name gets "Attribute" appended, so "Serializable" is searched as
        /// "SerializableAttribute".
        /// </summary>
        private static IType SearchAttributesAttributeType(
         INamespaceDeclaration decl, string attributeNameExpression, bool bIgnoreCase)
        {
            IType attributeType = null;
            if (decl != null)
            {
                // The length test stops a bare "Attribute" from being taken as already suffixed;
                // it is searched as "AttributeAttribute".
                if (attributeNameExpression != null
                    && attributeNameExpression.Length > "attribute".Length
                    && attributeNameExpression.EndsWith("attribute", StringComparison.OrdinalIgnoreCase))
                {
                    attributeType = decl.SearchType(attributeNameExpression, true, bIgnoreCase, false);
                }
                else
                {
                    attributeType = decl.SearchType(attributeNameExpression + "Attribute", true, bIgnoreCase, false);
                }
            }

            return attributeType;
        }
        #endregion
        /// <summary>
        /// Each parameter adds its declaration identifier followed by every identifier of its type,
        /// keeping the order of the parameter list.
        /// </summary>
        protected IdentifierCollection GetParameterIdentifiers(ParameterCollection parameters)
        {
            IdentifierCollection returnValue = new IdentifierCollection();
            for (int i = parameters.Count, j = 0; j < i; j++)
            {
                IParameter parameter = parameters[j];
                returnValue.Add(parameter.DeclarationIdentifier);
                if (parameter.ReturnType != null)
                {
                    returnValue.AddRange(parameter.ReturnType.GetAllIdentifiers());
                }
            }

            return returnValue;
        }
        /// <summary>
        /// Same collection order as GetParameterIdentifiers: the variable name, then the
        /// identifiers of its type.
        /// </summary>
        protected IdentifierCollection GetVariableIdentifiers(VariableCollection variables)
        {
            IdentifierCollection returnValue = new IdentifierCollection();
            for (int i = variables.Count, j = 0; j < i; j++)
            {
                IVariable variable = variables[j];
                returnValue.Add(variable.DeclarationIdentifier);
                if (variable.ReturnType != null)
                {
                    returnValue.AddRange(variable.ReturnType.GetAllIdentifiers());
                }
            }

            return returnValue;
        }
        /// <summary>
        /// Local constants follow the same pattern: the declaration identifier, then its type's
        /// identifiers.
        /// </summary>
        protected IdentifierCollection GetLocalConstantIdentifiers(LocalConstantCollection variables)
        {
            IdentifierCollection returnValue = new IdentifierCollection();
            for (int i = variables.Count, j = 0; j < i; j++)
            {
                ILocalConstant variable = variables[j];
                returnValue.Add(variable.DeclarationIdentifier);
                if (variable.ReturnType != null)
                {
                    returnValue.AddRange(variable.ReturnType.GetAllIdentifiers());
                }
            }

            return returnValue;
        }
        /// <summary>
        /// Gathers identifiers from all statements of a block; together with
        /// GetStatementIdentifiers this recurses through the whole statement tree.
        /// </summary>
        protected IdentifierCollection GetBlockIdentifiers(IBlock block)
        {
            IdentifierCollection identifiers = new IdentifierCollection();
            StatementCollection statements = block.Statements;
            if (statements != null)
            {
                for (int i = statements.Count, j = 0; j < i; j++)
                {
                    identifiers.AddRange(this.GetStatementIdentifiers(statements[j]));
                }
            }

            return identifiers;
        }
        /// <summary>
        /// Order is the statement's own identifiers, then those of its nested statements, then
        /// those of its expressions and their inner expressions.
        /// </summary>
        protected IdentifierCollection GetStatementIdentifiers(IStatement statement)
        {
            IdentifierCollection identifiers = new IdentifierCollection();
            identifiers.AddRange(statement.Identifiers);
            // The statement is passed as a block here, so nested statements are reached through
            // the same Statements list that GetBlockIdentifiers reads.
            identifiers.AddRange(this.GetBlockIdentifiers(statement));
            ExpressionCollection expressions = statement.Expressions;
            if (expressions != null)
            {
                for (int i = expressions.Count, j = 0; j < i; j++)
                {
                    identifiers.AddRange(this.GetExpressionIdentifiers(expressions[j]));
                }
            }

            return identifiers;
        }
        /// <summary>
        /// Recurses through inner expressions, so identifiers appear parent first and then child by
        /// child.
        /// </summary>
        protected IdentifierCollection GetExpressionIdentifiers(IExpression expression)
        {
            IdentifierCollection identifiers = new IdentifierCollection();
            identifiers.AddRange(expression.Identifiers);

            ExpressionCollection expressions = expression.InnerExpressions;
            if (expressions != null)
            {
                for (int i = expressions.Count, j = 0; j < i; j++)
                {
                    identifiers.AddRange(this.GetExpressionIdentifiers(expressions[j]));
                }
            }

            return identifiers;
        }

        // We pass only the start and end lines into the parser.
        protected internal void AnalyzeRegion(IRegion region)
        {
            // Re-parses a member body only when an optimization is active; with OptimizeFor.None
            // the body was parsed with the declaration and nothing is done.
            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            if (parserService.Optimization != OptimizeFor.None)
            {
                IReader reader = null;

                IAnalyzer an = CompilationUnitStore.Analyzer != null ? CompilationUnitStore.Analyzer : null;

                // An analyzer already attached to the compilation unit is reused, and in that case
                // the finally block below does not run, so that analyzer is not cleared here.
                if (an != null)
                {
                    StartParser(an, region);
                }
                else
                {
                    try
                    {
                        // Only the text of the region is read from the project file, not the whole
                        // file.
                        string text = FileUtilityService.GetProjectFileRegionContent(this.ProjectFileStore, region);

                        // An empty or whitespace-only region is not parsed; the finally block
                        // still detaches the analyzer.
                        if (text == null || text.Trim().Length == 0)
                            return;

                        // take the starting offsets into account 
                        text = String.Concat(new String(' ', region.StartOffset), text);

                        reader = new StringTextReader(text);

                        ProjectLanguage language = this.CompilationUnitStore.Language;
                        // The lexer depends on the unit's language: C# and Visual Basic each get
                        // their own preprocessing lexer.
                        if (language == ProjectLanguage.CSharp)
                        {
                            an = new PreprocessingLexer(reader);
                        }
                        else if (language == ProjectLanguage.VisualBasic)
                        {
                            an = new PreprocessingLexer2(reader);
                        }

                        this.StartParser(an, region); // PARSE
                    }
                    finally
                    {
                        // The temporary analyzer is detached from the unit and both reader and
                        // lexer are cleared, even when parsing throws.
                        if (CompilationUnitStore != null)
                            CompilationUnitStore.SetAnalyzer(null);

                        if (reader != null)
                        {
                            reader.Clear();
                            reader = null;
                        }

                        if (an != null)
                        {
                            an.Clear();
                            an = null;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Start a parser
        /// </summary>
        private void StartParser(IAnalyzer analyzer, IRegion region)
        {
            // Positions the analyzer at the region, attaches it to the unit and restores the saved
            // preprocessor stack before the derived parse runs.
            analyzer.SetReaderPoint(region);
            CompilationUnitStore.SetAnalyzer(analyzer);
            ((TokenAnalyzerBase)analyzer).SetConditionalStack(_serialized_conditionalStack);

            // Counts are taken before parsing so every collection the body parse appends to can be
            // trimmed back to its earlier size afterwards.
            int miscCommentCount = CompilationUnitStore.MiscComments != null ? CompilationUnitStore.MiscComments.Count : 0;
            int xmlCommentCount = CompilationUnitStore.XmlComments != null ? CompilationUnitStore.XmlComments.Count : 0;
            int sourceLiteralCount = CompilationUnitStore.Literals != null ? CompilationUnitStore.Literals.Count : 0;
            int membersLiteralsCount = this.Literals != null ? this.Literals.Count : 0;
            int unitPPRegionCount = CompilationUnitStore.PPRegions != null ? CompilationUnitStore.PPRegions.Count : 0;

            int projectFileEmptyLineCount = CompilationUnitStore.ProjectFile != null ? CompilationUnitStore.ProjectFile.EmptyLines : 0;

            // PrepareAnalysis does the derived parsing; the finally block restores counters even
            // if it throws.
            try
            {
                this.PrepareAnalysis();
            }
            finally
            {
                // declaration analyzer will lower the IncludeLineCount via CommentCollection.Remove()
                // reset this counters to be sure
                if (CompilationUnitStore.ProjectFile != null)
                    CompilationUnitStore.ProjectFile.EmptyLines = projectFileEmptyLineCount;

                if (CompilationUnitStore.MiscComments != null)
                    CompilationUnitStore.MiscComments.Trim(miscCommentCount);

                if (CompilationUnitStore.XmlComments != null)
                    CompilationUnitStore.XmlComments.Trim(xmlCommentCount);

                if (CompilationUnitStore.Literals != null)
                    CompilationUnitStore.Literals.Trim(sourceLiteralCount);

                // Literals of this member are trimmed too, since the re-parse may add the same
                // literals again.
                if (this.Literals != null)
                    this.Literals.Trim(membersLiteralsCount);

                if (CompilationUnitStore.PPRegions != null)
                    CompilationUnitStore.PPRegions.Trim(unitPPRegionCount);
            }
        }

        /// <summary>
        /// Takes a copy of the analyzer's conditional stack while the declaration is being read, so
        /// a later AnalyzeRegion can start inside the same #if nesting.
        /// </summary>
        internal void SavePreprocessingState(ICompilationUnit unit)
        {
            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            if (parserService != null)
            {
                // When the service exists and optimization is off, nothing is saved because bodies
                // are not re-parsed; a missing service does not stop the save.
                if (parserService.Optimization == OptimizeFor.None)
                    return;
            }

            // store the preprocessing stack before the children are parsed
            PreprocessingConditionalStack preprocessingConditionalStack = ((TokenAnalyzerBase)CompilationUnitStore.Analyzer).GetConditionalStack();
            if (preprocessingConditionalStack != null)
            {
                // An empty stack is not stored, leaving any earlier saved stack in place.
                if (preprocessingConditionalStack.Count > 0)
                {
                    // Cloning keeps the saved state fixed while the analyzer keeps changing its
                    // own stack.
                    _serialized_conditionalStack = preprocessingConditionalStack.Clone();
                }
            }
        }
        /// <summary>
        /// Adds or increments a numeric suffix after the last underscore: "Foo_3" becomes "Foo_4",
        /// "Foo" and "Foo_bar" get "_1" appended.
        /// </summary>
        internal string MakeUniqueFileName(string name)
        {
            int index = name.LastIndexOf('_');
            // An underscore at the start or end does not count as a suffix, so "_5" becomes "_5_1"
            // and "Foo_" becomes "Foo__1".
            if (index > 0 && index < name.Length - 1)
            {
                string postFix = name.Substring(index + 1);
                int indexVal = -1;
                if (Int32.TryParse(postFix, out indexVal))
                {
                    indexVal = indexVal + 1;
                    // The number is replaced after the underscore and the prefix is kept, so
                    // "Get_9" becomes "Get_10".
                    name = name.Substring(0, index + 1) + indexVal.ToString();
                }
                else
                {
                    name += "_1";
                }
            }
            else
            {
                name = name + "_1";
            }

            return name;
        }
    }
}
