/*
 * Keeps the solution-wide symbol tables for code intelligence. Parsed files become compilation
 * units through one of six parsers chosen by file extension, and their namespaces, classes,
 * delegates, enums and type parameters are registered in shared dictionaries keyed by
 * project-qualified or bare names. ParseFile is the hub: it hashes the file text, reuses the
 * cached entry when the hash still matches, and otherwise removes the old unit's types from every
 * registry before parsing and registering the new unit under a static lock. Lookups by cursor,
 * selection or name read those tables and parse files on demand when they have no unit yet;
 * removal either drops a type or, for a type declared in several files, strips one file's share.
 */
using System;
using System.IO;
using System.Text;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Threading;
using System.Globalization;
using System.Windows.Forms;
using EnvDTE80;
using EnvDTE;

using TalreLio.CodeObjectModel.Reflection;

using TalreLio.Core.Services;
using TalreLio.Core.Win32;
using CodeParsing;
using Languages = TalreLio.CodeObjectModel.Reflection.Languages;

namespace TalreLio.Parser.Services
{
    /// <summary>
    /// Each registry is guarded by locking the registry object itself, mostly one at a time;
    /// GetSystemClass is the one path here that nests the classes lock inside the systemClasses
    /// lock. InitializeService must run before any parsing or parser lookup.
    /// </summary>
    public class ParserService : AbstractService, IParserService
    {
        /// <summary>
        /// GUID-shaped constant that the GlobalNamespace property returns; a derived service can
        /// override the property but not this value.
        /// </summary>
        internal const string globalNamespace = "{AC73DC61-9991-4A15-B844-2532DE42AB8D}";

        /// <summary>
        /// Null until InitializeService fills it. GetParser returns fixed slot indexes from this
        /// array, so inserting or reordering a parser shifts every later slot and sends files to
        /// the wrong parser.
        /// </summary>
        IParser[] parsers;
        /// <summary>
        /// Set while ParseSolution runs, so a nested or concurrent call returns true at once
        /// instead of parsing again. It is a plain field, not a lock.
        /// </summary>
        bool isBusy = false;
        /// <summary>
        /// Static, so it serializes the remove-parse-register step of ParseFile across every
        /// instance of the service, not just this one.
        /// </summary>
        static readonly object parseLock = new object();
        /// <summary>
        /// Created lazily by ParseTextFile and set back to null by GetCounterReport after it
        /// formats the contents.
        /// </summary>
        IntCollection counters;
        /// <summary>
        /// Resolved once through the service manager when the instance is constructed, so the
        /// project service must already be registered by then; every later use goes through this
        /// reference.
        /// </summary>
        IProjectService ps = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
        /// <summary>
        /// Checked by the background polling loop at the top of each pass; StopBackgroundParsing
        /// and UnloadService set it.
        /// </summary>
        bool threadStop = false;

        /// <summary>
        /// Decides whether each new unit is trimmed with Cleanup right after parsing (Memory) or
        /// kept whole; InitializeService loads it from the property store.
        /// </summary>
        OptimizeFor optimization;
        public OptimizeFor Optimization
        {
            get
            {
                return optimization;
            }
            set
            {
                // Only a real change does any work, so assigning the current value neither
                // persists nor discards parse data.
                if (optimization != value)
                {
                    optimization = value;
                    // Persisting and logging are best effort: any exception from the property or
                    // logging services is swallowed, and the new setting still takes effect.
                    try
                    {
                        IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
                        propertyService.SetProperty("Optimization", Enum.GetName(typeof(OptimizeFor), optimization));
                        IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                        handledExceptionService.LogHandler("Set optimizaton: " + Enum.GetName(typeof(OptimizeFor), optimization));
                    }
                    catch (Exception) { }
                    // Clear(true, false) drops all project parse data and stored file checksums
                    // but keeps system classes and system namespaces, so every file is reparsed
                    // under the new setting. After switching to Memory, for example, each later
                    // ParseFile runs Cleanup on the new unit.
                    Clear(true, false);
                    OnParseInformationWasCleaned();
                }
            }
        }

        /// <summary>
        /// The registries below are shared by every parse and lookup. Namespaces are keyed by
        /// dotted name; types are looked up both by the project-qualified key from GetTypeKey and
        /// by bare name.
        /// </summary>
        NamespaceListDictionary namespaces = new NamespaceListDictionary();
        ClassListDictionary classes = new ClassListDictionary();
        /// <summary>
        /// Holds system types either as ClassRecord stubs that point into a database file or as
        /// loaded DatabaseRecord instances; GetSystemClass replaces a stub with its loaded record
        /// the first time it is read.
        /// </summary>
        ClassListDictionary systemClasses = new ClassListDictionary();
        DelegateListDictionary delegates = new DelegateListDictionary();
        EnumListDictionary enums = new EnumListDictionary();
        TypeParameterListDictionary typeParameters = new TypeParameterListDictionary();
        /// <summary>
        /// Emptied at the start of every ParseFile call and by Clear, so it only carries data
        /// gathered during the most recent parse.
        /// </summary>
        GenericArgumentListDictionary methodGenericArguments = new GenericArgumentListDictionary();
        /// <summary>
        /// Maps each project file key to its last parse result together with the content hash;
        /// ParseFile consults it to skip files whose text has not changed.
        /// </summary>
        ParseInformationListDictionary parseInformation = new ParseInformationListDictionary();

        public GenericArgumentListDictionary MethodGenericArguments
        {
            get
            {
                return this.methodGenericArguments;
            }
        }

        /// <summary>
        /// Virtual, so a derived service can report a different global namespace name; the base
        /// returns the constant above.
        /// </summary>
        public virtual string GlobalNamespace
        {
            get
            {
                return globalNamespace;
            }
        }

        public NamespaceListDictionary Namespaces
        {
            get
            {
                return this.namespaces;
            }
        }

        public ClassListDictionary Classes
        {
            get
            {
                return this.classes;
            }
        }

        public ClassListDictionary SystemClasses
        {
            get
            {
                return this.systemClasses;
            }
        }

        public DelegateListDictionary Delegates
        {
            get
            {
                return this.delegates;
            }
        }

        public EnumListDictionary Enums
        {
            get
            {
                return this.enums;
            }
        }

        public TypeParameterListDictionary TypeParameters
        {
            get
            {
                return this.typeParameters;
            }
        }

        /// <summary>
        /// Must run before ParseFile, GetParser, ParseSolution or ParseProject, because they index
        /// into the parser array this method creates.
        /// </summary>
        public override void InitializeService()
        {           
            // Slot indexes here must stay in step with the hard-coded indexes in GetParser. Each
            // slot holds one shared parser instance used by every ParseFile call.
            this.parsers = new IParser[6];
            this.parsers[0] = new FileParser();
            this.parsers[1] = new CodeParser();
            this.parsers[2] = new AspNetPageParser();
            this.parsers[3] = new XamlFileParser();
            this.parsers[4] = new JavaScriptParser();
            this.parsers[5] = new global::Parsing.TypeScriptParser();

            try
            {
                IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
                if (propertyService != null)
                {
                    // With no stored value the default name "Performance" is parsed. A stored name
                    // that is not an OptimizeFor member makes Enum.Parse throw; the catch swallows
                    // it, and optimization keeps its previous value.
                    string enumValue = propertyService.GetProperty("Optimization", "Performance");
                    this.optimization = (OptimizeFor)Enum.Parse(typeof(OptimizeFor), enumValue);
                }

                // Logging sits inside the same try, so it is skipped when reading or parsing the
                // stored value failed.
                Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("Default optimizaton: " + Enum.GetName(typeof(OptimizeFor), optimization));
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Signals the polling loop to stop, then empties and drops each registry. After it returns
        /// every registry field and the parser array are null, so the instance must not be used
        /// again.
        /// </summary>
        public override void UnloadService()
        {
            // The background thread notices this at its next loop check, which can take up to two
            // seconds because of its sleep.
            threadStop = true;

            lock (this.namespaces)
            {
                this.namespaces.Clear();
                this.namespaces = null;
            }

            lock (this.classes)
            {
                this.classes.Clear();
                this.classes = null;
            }

            lock (this.systemClasses)
            {
                this.systemClasses.Clear();
                this.systemClasses = null;
            }

            lock (this.delegates)
            {
                this.delegates.Clear();
                this.delegates = null;
            }

            lock (this.enums)
            {
                this.enums.Clear();
                this.enums = null;
            }

            lock (this.typeParameters)
            {
                this.typeParameters.Clear();
                this.typeParameters = null;
            }

            lock (this.parseInformation)
            {
                // Passes true, the same argument Clear forwards as clearFilesCheckSum, so stored
                // file hashes are discarded along with the entries.
                this.parseInformation.Clear(true);
                this.parseInformation = null;
            }

            this.parsers = null;
        }

        /// <summary>
        /// Only C# and Visual Basic have keyword tables here; every other language answers false
        /// for every word.
        /// </summary>
        public bool IsKeyword(ProjectLanguage language, string word)
        {
            switch (language)
            {
                case ProjectLanguage.CSharp:
                    return CSharpParser.IsReservedKeyword(word);
                case ProjectLanguage.VisualBasic:
                    return VisualBasicParser.IsReservedWord(word);
            }
            return false;
        }

        /// <summary>
        /// Parses a type name outside any real project by giving a fresh, empty project file to a
        /// new parser instance, so nothing is registered in the shared tables. C# text goes through
        /// FileParser.ParseContent and VB text through CodeParser.ParseType; any other language
        /// yields null.
        /// </summary>
        public IReturnType ParseReturnType(string content, ProjectLanguage language)
        {
            IProjectFile projectFile = ps.CreateProjectFile();
            if (language == ProjectLanguage.CSharp)
            {
                FileParser csParser = new FileParser();
                return csParser.ParseContent(projectFile, content);
            }
            else if (language == ProjectLanguage.VisualBasic)
            {
                CodeParser vbParser = new CodeParser();
                return vbParser.ParseType(projectFile, content);
            }
            return null;
        }

        /// <summary>
        /// The parse does not run on the caller's thread: the thread service is asked to run it
        /// elsewhere, identified by the file's full name.
        /// </summary>
        public void MarkProjectFileAsNew(IProjectFile projectFile)
        {
            IThreadService ts = (IThreadService)ServiceManager.Services.GetService(typeof(IThreadService));
            ts.RunProjectFileParseThread(projectFile.FullName);
        }

        /// <summary>
        /// Removal is also handed to the thread service, which receives the file object rather than
        /// its name.
        /// </summary>
        public void MarkProjectFileAsRemoved(IProjectFile projectFile)
        {
            IThreadService ts = (IThreadService)ServiceManager.Services.GetService(typeof(IThreadService));
            ts.RunRemoveProjectFileParseInformationThread(projectFile);
        }

        public void CollectParsingInformation()
        {            
        }

        /// <summary>
        /// Builds a constant field from a literal. The literal's parent must be a member, and the
        /// constant is attached to that member's own parent, its containing type, with the return
        /// type taken from the literal. A null literal or one not owned by a member yields null.
        /// </summary>
        public IConstant CreateVirtualConstant(IProjectFile projectFile, MemberModifiers modifiers, string fullQualifiedName, ILiteral literal)
        {
            if (literal != null)
            {
                IMember parent = literal.Parent as IMember;
                if (parent != null)
                {
                    return new ConstantField(projectFile, parent.Parent, modifiers, literal.ConvertToReturnType(), fullQualifiedName, literal);
                }
            }
            return null;
        }

        public IRegion CreateRegion(int beginLine, int beginColumn, int startOffset, int endLine, int endColumn, int endOffset)
        {
            return RegionFactory.CreateRegion(beginLine, beginColumn, startOffset, endLine, endColumn, endOffset);
        }

        public IParameter CreateVirtualParameter(IMember parent, IReturnType returnType, ParameterModifier modifier, string fullyQualifiedName)
        {
            return new ParameterModel(parent, returnType, modifier, fullyQualifiedName);
        }

        public IVirtualProperty CreateVirtualProperty(IProjectFile projectFile, IType parent, MemberModifiers modifiers, IReturnType returnType, string fullyQualifiedName, int hasGetOrSet)
        {
            return new PropertyMember(projectFile, parent, modifiers, returnType, fullyQualifiedName, hasGetOrSet);
        }

        /// <summary>
        /// Wraps a variable or field as a public property and keeps the source as Owner. A variable
        /// takes its project file from its parent and its declaring type from its parent's parent;
        /// a field uses its own project file and parent. Any other object returns null.
        /// </summary>
        public IVirtualProperty CreateAnonymousTypeProperty(object member)
        {
            IVirtualProperty vProperty = null;

            IVariable fieldVariable = member as IVariable;
            if (fieldVariable != null)
            {
                vProperty = new PropertyMember(fieldVariable.Parent.ProjectFile, fieldVariable.Parent.Parent, MemberModifiers.Public, fieldVariable.ReturnType, fieldVariable.FullyQualifiedName, 4);
                vProperty.Owner = member;
            }
            else
            {
                IField field = member as IField;
                if (field != null)
                {
                    vProperty = new PropertyMember(field.ProjectFile, field.Parent, MemberModifiers.Public, field.ReturnType, field.FullyQualifiedName, 4);
                    vProperty.Owner = member;
                }
            }

            return vProperty;
        }

        public IReturnType CreateVirtualReturnType(string fullyQualifiedName, int[] arrayDimensions, int pointerNestingLevel)
        {
            return new RankedTypeReference(fullyQualifiedName, arrayDimensions, pointerNestingLevel);
        }

        public INamespace CreateVirtualNamespace(string fullyQualifiedName)
        {
            return new NamedTypeReference(fullyQualifiedName);
        }

        public IClassBase CreateVirtualType(string fullyQualifiedName)
        {
            return new ReferencedClass(fullyQualifiedName);
        }

        public IMethod CreateVirtualMethod(IProjectFile projectFile, IRegion region, IType parent, MemberModifiers modifiers, IReturnType returnType, string fullyQualifiedName, ParameterCollection parameters)
        {
            return new MethodMember(region, projectFile, parent, modifiers, returnType, fullyQualifiedName, parameters);
        }

        public IField CreateVirtualField(IRegion region, IProjectFile projectFile, IType parent, MemberModifiers modifiers, IReturnType returnType, string fullQualifiedName, IExpression initExpression)
        {
            return new FieldMember(region, projectFile, parent, modifiers, returnType, fullQualifiedName, initExpression);
        }

        public ISystemClassStub CreateSystemClassStub(IClassInterface classInterface, string databaseFileName)
        {
            return new ClassRecord(classInterface, databaseFileName);
        }

        public ISystemClassStub CreateSystemClassStub(BinaryReader reader, string namespaceName, string databaseFileName)
        {
            return new ClassRecord(reader, namespaceName, databaseFileName);
        }

        public ISystemClass CreateSystemClass(Type systemType, ClassListDictionary systemClasses)
        {
            return new DatabaseRecord(systemType, systemClasses);
        }

        /// <summary>
        /// Handles a namespace rename by replacing only the last dotted segment. Renaming
        /// "App.Data.Old" to "New" gives LastIndexOf('.') = 8, so the new name is "App.Data." +
        /// "New" = "App.Data.New"; a name without a dot after index 0 becomes just newName. The old
        /// namespace is removed only when the new name is already registered. Other code elements
        /// and a null file are ignored.
        /// </summary>
        public void CleanupParserInformation(IProjectFile projectFile, object codeElement, string newName)
        {
            if (projectFile != null)
            {
                IProject project = projectFile.Project;
                bool isCaseSensitive = project.CaseSensitive;

                INamespaceDeclaration namespaceDeclaration = codeElement as INamespaceDeclaration;
                if (namespaceDeclaration != null)
                {
                    string fullName = namespaceDeclaration.FullyQualifiedName;

                    string newNamespaceName = namespaceDeclaration.FullyQualifiedName.LastIndexOf('.') > 0 ?
                        fullName.Substring(0, namespaceDeclaration.FullyQualifiedName.LastIndexOf('.') + 1) + newName : newName;
                    if (GetNamespace(newNamespaceName, project, isCaseSensitive) != null)
                    {
                        INamespace ns = GetNamespace(fullName, project, isCaseSensitive);
                        if (ns != null)
                        {
                            RemoveNamespaceFromParseInformation(ns, project, isCaseSensitive);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drops one file's parse data and logs rather than throws on error. The count check skips
        /// work when the table is empty. When entries exist, GetCompilationUnitFromProjectFile may
        /// first parse a C#, VB or ASP.NET file that has no unit yet, so a removal can cost a
        /// parse.
        /// </summary>
        public void RemoveProjectFileFromParseInformation(IProjectFile projectFile)
        {
            try
            {
                if (projectFile != null)
                {
                    if (parseInformation != null)
                    {
                        if (this.parseInformation.Count > 0)
                        {
                            ICompilationUnit compilationUnit = GetCompilationUnitFromProjectFile(projectFile);
                            if (compilationUnit != null)
                            {
                                RemoveCompilationUnitFromParseInformation(compilationUnit, projectFile);
                            }
                        }
                    }
                }
            }            
            catch (Exception ex)
            {
                Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Empties every per-file collection of the unit and then unregisters its types. The order
        /// at the end matters: RemoveTypesFromParsings reads TypesTable, so TypesTable is cleared
        /// only afterwards. Clearing it first would leave all the file's types registered. The
        /// file's cache entry is removed along the way.
        /// </summary>
        void RemoveCompilationUnitFromParseInformation(ICompilationUnit compilationUnit, IProjectFile projectFile)
        {
            // Each collection is skipped when null and cleared only when it has entries; the other
            // collections below follow the same pattern.
            if (compilationUnit.MiscComments != null)
            {
                if (compilationUnit.MiscComments.Count > 0)
                {
                    compilationUnit.MiscComments.Clear();
                }
            }
            if (compilationUnit.XmlComments != null)
            {
                if (compilationUnit.XmlComments.Count > 0)
                {
                    compilationUnit.XmlComments.Clear();
                }
            }
            if (compilationUnit.HtmlComments != null)
            {
                if (compilationUnit.HtmlComments.Count > 0)
                {
                    compilationUnit.HtmlComments.Clear();
                }
            }
            if (compilationUnit.AspNetComments != null)
            {
                if (compilationUnit.AspNetComments.Count > 0)
                {
                    compilationUnit.AspNetComments.Clear();
                }
            }
            if (compilationUnit.Literals != null)
            {
                if (compilationUnit.Literals.Count > 0)
                {
                    compilationUnit.Literals.Clear();
                }
            }
            if (compilationUnit.PPRegions != null)
            {
                if (compilationUnit.PPRegions.Count > 0)
                {
                    compilationUnit.PPRegions.Clear();
                }
            }
            if (compilationUnit.UsingDirectives != null)
            {
                if (compilationUnit.UsingDirectives.Count > 0)
                {
                    compilationUnit.UsingDirectives.Clear();
                }
            }
            if (compilationUnit.DefineConstants != null)
            {
                if (compilationUnit.DefineConstants.Count > 0)
                {
                    compilationUnit.DefineConstants.Clear();
                }
            }
            if (compilationUnit.AssemblyAttributes != null)
            {
                if (compilationUnit.AssemblyAttributes.Count > 0)
                {
                    compilationUnit.AssemblyAttributes.Clear();
                }
            }
            if (compilationUnit.AspNetPageSpecificAttributes != null)
            {
                if (compilationUnit.AspNetPageSpecificAttributes.Count > 0)
                {
                    compilationUnit.AspNetPageSpecificAttributes.Clear();
                }
            }
            if (compilationUnit.Tokens != null)
            {
                if (compilationUnit.Tokens.Count > 0)
                {
                    compilationUnit.Tokens.Clear();
                }
            }
            if (compilationUnit.GlobalAttributes != null)
            {
                if (compilationUnit.GlobalAttributes.Count > 0)
                {
                    compilationUnit.GlobalAttributes.Clear();
                }
            }
            if (compilationUnit.WithExpressions != null)
            {
                if (compilationUnit.WithExpressions.Count > 0)
                {
                    compilationUnit.WithExpressions.Clear();
                }
            }

            compilationUnit.TypeMembersTable.Clear();
            RemoveTypesFromParsings(compilationUnit, projectFile);
            compilationUnit.TypesTable.Clear();
        }

        /// <summary>
        /// Iterates a copy of TypesTable, because removing a type can also take it out of
        /// TypesTable while the loop is still indexing. A type declared in several files loses only
        /// this file's share; a type declared only here is removed outright.
        /// </summary>
        void RemoveTypesFromParsings(ICompilationUnit compilationUnit, IProjectFile projectFile)
        {
            try
            {
                if (compilationUnit != null)
                {
                    ClassBaseCollection removedTypes = new ClassBaseCollection(compilationUnit.TypesTable.Count);
                    removedTypes.AddRange(compilationUnit.TypesTable);

                    for (int i = removedTypes.Count, j = 0; j < i; j++)
                    {
                        IClassBase removedType = removedTypes[j];
                        ReduceClassOrNamespaceToParsings(projectFile, removedType);
                    }
                }
            }
            finally
            {
                // Runs even when a removal throws, so the file's cache entry is gone either way
                // and the next ParseFile parses the file again instead of returning the old entry.
                lock (this.parseInformation)
                {
                    this.parseInformation.Remove(projectFile.Key);
                }
            }
        }

        /// <summary>
        /// Collects the namespaces needed by the signatures in a member list. Each member's return
        /// type is resolved against the type's declaration in that member's file and passed to
        /// PopulateUsings; its parameter types follow. Parameters are visited only when the return
        /// type resolves, so a member returning an unresolved type adds nothing. The namespace of
        /// the type's first declaration is the one left out.
        /// </summary>
        public void PopulateUsingFromInterfaceMembersSignature(IClassInterface currentType, MemberCollection members, UsingMemberListDictionary usings)
        {
            if (currentType != null)
            {
                if (members != null)
                {
                    string ns = currentType.TypeDeclarations.FirstDeclaration.NamespaceDeclaration.FullyQualifiedName;
                    int totalMembersCount = members.Count;
                    bool isCaseSensitive = currentType.TypeDeclarations.FirstDeclaration.Unit.Project.CaseSensitive;

                    for (int i = 0; i < totalMembersCount; i++)
                    {
                        IMember member = members[i];
                        // Looking the declaration up by the member's file makes a partial type
                        // resolve each member in the context of the file that declares it.
                        ITypeDeclaration declaration = currentType.TypeDeclarations[member.ProjectFile.FullName];
                        IReturnType rt = member.ReturnType;

                        if (rt != null)
                        {
                            IClassBase type = rt.FindType(declaration, member, isCaseSensitive, true);
                            if (type != null)
                            {
                                PopulateUsings(rt, type, ns, usings, isCaseSensitive);

                                IParameters parameters = member as IParameters;
                                if (parameters != null)
                                {
                                    PopulateParameters(type, ns, declaration, parameters.Parameters, usings, isCaseSensitive);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a using entry for a resolved type's namespace unless that namespace is empty or
        /// equals ns. For a nested type, Inner inside Outer inside namespace Lib, the return type
        /// is renamed "Outer.Inner" and the using is "Lib", taken from the outermost type. Keys are
        /// the namespace as written when case-sensitive, otherwise its invariant lower-case form,
        /// so "Lib" and "lib" share one entry.
        /// </summary>
        static void PopulateUsings(IReturnType rt, IClassBase currentType, string ns, UsingMemberListDictionary usings, bool isCaseSensitive)
        {
            if (currentType != null)
            {
                string usingNamespace = currentType.TypeDeclarations.FirstDeclaration.NamespaceDeclaration.FullyQualifiedName;

                if (currentType.Parent != null)
                {
                    // The name is rewritten on the return type object that was passed in, so the
                    // caller's member signature now carries the dotted name.
                    rt.FullyQualifiedName = currentType.Name;
                    while (currentType.Parent != null)
                    {
                        rt.FullyQualifiedName = currentType.Parent.Name + "." + rt.FullyQualifiedName;
                        currentType = currentType.Parent as IClassBase;
                    }
                    usingNamespace = currentType.TypeDeclarations.FirstDeclaration.NamespaceDeclaration.FullyQualifiedName;
                }

                // Computed before the length test; it is used as the key only when the project is
                // case-insensitive.
                string usingKey = usingNamespace.ToLower(CultureInfo.InvariantCulture);

                if (usingNamespace.Length > 0)
                {
                    if (string.Compare(ns, usingNamespace, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        if (usings.Contains(isCaseSensitive ? usingNamespace : usingKey) == false)
                        {
                            IUsingMember usingMember = new UsingMember(null, usingNamespace);
                            usings.Add(isCaseSensitive ? usingNamespace : usingKey, usingMember);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves each parameter's type against the declaration and the parameter's parent
        /// member. The currentType parameter serves only as a local for each result, and its
        /// incoming value is ignored. Parameters whose type does not resolve are skipped.
        /// </summary>
        static void PopulateParameters(IClassBase currentType, string ns, ITypeDeclaration declaration, ParameterCollection parameters, UsingMemberListDictionary usings, bool isCaseSensitive)
        {
            for (int i = parameters.Count, j = 0; j < i; j++)
            {
                IParameter parameter = parameters[j];
                IReturnType prt = parameter.ReturnType;
                currentType = prt.FindType(declaration, parameter.Parent, isCaseSensitive, true);
                if (currentType != null)
                {
                    PopulateUsings(prt, currentType, ns, usings, isCaseSensitive);
                }
            }
        }

        /// <summary>
        /// Descends through nested types while one still contains the position and returns the
        /// innermost. For class A { class B { class C {} } } with the cursor in C, the calls go A,
        /// then B, then C, and C is returned. If no inner type matches, the type itself is the
        /// result.
        /// </summary>
        IClassBase SearchInnerType(IProjectFile projectFile, IClassBase type, int curLine, int curColumn)
        {
            IClassBase innerType = type.InnerTypeMembers.SearchByLineAndColumn(projectFile, curLine, curColumn);

            if (innerType != null)
            {
                return SearchInnerType(projectFile, innerType, curLine, curColumn);
            }

            return type;
        }

        /// <summary>
        /// Returns the comments inside a region of the file's unit. Ordinary comments are searched
        /// first, and XML comments only when none were found, so a region holding both kinds yields
        /// just the ordinary ones. A null file, a missing unit or a logged exception gives an empty
        /// array, never null.
        /// </summary>
        public IComment[] GetCommentsFromRegion(IProjectFile projectFile, IRegion region)
        {
            Collection<IComment> list = new Collection<IComment>();

            if (projectFile != null)
            {
                try
                {
                    // Goes through GetParseInformation, so a file without a unit may be parsed
                    // here first.
                    ICompilationUnit unit = this.GetCompilationUnitFromProjectFile(projectFile);
                    if (unit != null)
                    {
                        CommentCollection commentCol = unit.MiscComments.SearchByRegion(region);
                        if (commentCol != null)
                        {
                            for (int i = commentCol.Count, j = 0; j < i; j++)
                            {
                                list.Add(commentCol[j]);
                            }
                        }

                        if (list.Count == 0)
                        {
                            commentCol = unit.XmlComments.SearchByRegion(region);
                            if (commentCol != null)
                            {
                                for (int i = commentCol.Count, j = 0; j < i; j++)
                                {
                                    list.Add(commentCol[j]);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                    handledExceptionService.LogExceptionHandler(ex);
                }
            }

            IComment[] retValues = new IComment[list.Count];
            list.CopyTo(retValues, 0);
            return retValues;
        }

        /// <summary>
        /// A null region returns null, whereas the coordinate overloads return an array in every
        /// case.
        /// </summary>
        public object[] GetCodeElementsFromRegion(IProjectFile projectFile, IRegion region)
        {
            if (region != null)
            {
                return GetCodeElementsFromRegion(projectFile, region.StartLine, region.StartColumn, region.EndLine, region.EndColumn);
            }
            return null;
        }

        public object[] GetCodeElementsFromRegion(IProjectFile projectFile, int startLine, int startColumn, int endLine, int endColumn)
        {
            return GetCodeElementsFromRegion(projectFile, startLine, startColumn, endLine, endColumn, false);
        }

        /// <summary>
        /// Collects the file's types that fall in the range, then its members, in that order. The
        /// region is built with -1 offsets, so only lines and columns take part. With
        /// searchInXmlComments, an XML comment is also sought, and the parent of the first comment
        /// that has one is appended, adding at most one element.
        /// </summary>
        public object[] GetCodeElementsFromRegion(IProjectFile projectFile, int startLine, int startColumn, int endLine, int endColumn, bool searchInXmlComments)
        {
            ArrayList list = new ArrayList();
            if (projectFile != null)
            {
                try
                {
                    ICompilationUnit unit = this.GetCompilationUnitFromProjectFile(projectFile);
                    if (unit != null)
                    {
                        IRegion region = CreateRegion(startLine, startColumn, -1, endLine, endColumn, -1);

                        ClassBaseCollection types = unit.TypesTable.SearchByRegion(projectFile, region);
                        if (types != null)
                        {
                            for (int i = types.Count, j = 0; j < i; j++)
                            {
                                list.Add(types[j]);
                            }
                        }

                        MemberCollection members = unit.TypeMembersTable.SearchByRegion(projectFile.FullName, region);
                        if (members != null)
                        {
                            for (int i = members.Count, j = 0; j < i; j++)
                            {
                                list.Add(members[j]);
                            }
                        }
            
                        // Each fallback runs only when the previous search found nothing: first
                        // the whole region, then the start point, then the end point. A comment at
                        // the start therefore wins over one touching only the end.
                        if (searchInXmlComments)
                        {
                            if (unit.XmlComments != null)
                            {
                                CommentCollection commentCol = unit.XmlComments.SearchByRegion(region);
                                if (commentCol == null || commentCol.Count == 0)
                                {
                                    commentCol = unit.XmlComments.SearchByLineColumn(region.StartLine, region.StartColumn);
                                }
                                if (commentCol == null || commentCol.Count == 0)
                                {
                                    commentCol = unit.XmlComments.SearchByLineColumn(region.EndLine, region.EndColumn);
                                }
                                if (commentCol != null)
                                {
                                    for (int i = 0; i < commentCol.Count; i++)
                                    {
                                        IComment comment = commentCol[i];
                                        if (comment.Parent != null)
                                        {
                                            list.Add(comment.Parent);
                                            // Stops at the first comment that has a parent, so
                                            // comments without a parent are passed over.
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                    handledExceptionService.LogExceptionHandler(ex);
                }
            }

            object[] retValues = new object[list.Count];
            list.CopyTo(retValues);
            return retValues;
        }

        /// <summary>
        /// Scans the file's using directives for one whose region contains the position.
        /// IsInsideRegion takes the column first and the line second, and a result of zero counts
        /// as inside. Any exception is swallowed and null is returned.
        /// </summary>
        public IUsing GetUsingFromCursorPosition(IProjectFile projectFile, int curLine, int curColumn)
        {
            if (projectFile != null)
            {
                try
                {
                    ICompilationUnit unit = this.GetCompilationUnitFromProjectFile(projectFile);
                    if (unit != null)
                    {
                        NamespaceUsingDirectivesDictionary usings = unit.UsingDirectives;
                        foreach (IUsing u in usings.Values)
                        {
                            if (u.Region != null)
                            {
                                if (u.Region.IsInsideRegion(curColumn, curLine) == 0)
                                {
                                    return u;
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            return null;
        }

        public object GetObjectFromCursorPosition(IProjectFile projectFile, int curLine, int curColumn)
        {
            return GetObjectFromCursorPosition(projectFile, curLine, curColumn, false);
        }

        /// <summary>
        /// Finds the most specific element at a position by trying sources in a fixed order and
        /// returning the first hit: innermost script function, script variable, the owner of an XML
        /// comment there, the member (or an anonymous method inside it), the innermost type, then
        /// the namespace declaration. Because members come before types, a cursor in a method body
        /// returns the method, not its class. Exceptions go to the handled-exception service and
        /// null is returned.
        /// </summary>
        public object GetObjectFromCursorPosition(IProjectFile projectFile, int curLine, int curColumn, bool searchInXmlComments)
        {
            if (projectFile != null)
            {
                try
                {
                    // Script content is checked before the compilation unit, so in a file with
                    // both, a script element at the position wins.
                    if (projectFile.Script != null)
                    {
                        IScriptFunction function = GetObjectFromCursorPosition(projectFile.Script.Functions, curLine, curColumn);
                        if (function != null)
                        {
                            return function;
                        }

                        IScriptVariable variable = projectFile.Script.Variables.SearchByLineAndColumn(curLine, curColumn);
                        if (variable != null)
                        {
                            return variable;
                        }
                    }

                    ICompilationUnit unit = this.GetCompilationUnitFromProjectFile(projectFile);
                    if (unit != null)
                    {
                        CommentCollection commentCol = unit.XmlComments;
                        if (commentCol != null)
                        {
                            commentCol = commentCol.SearchByLineColumn(curLine, curColumn);
                            if (commentCol != null)
                            {
                                if (commentCol.Count > 0)
                                {
                                    // When several XML comments match, only the last one in the
                                    // collection is considered. If it has no parent, the search
                                    // moves on to members even when an earlier comment had one.
                                    if (commentCol[commentCol.Count - 1].Parent != null)
                                    {
                                        return commentCol[commentCol.Count - 1].Parent;
                                    }
                                }
                            }
                        }

                        IMember member = unit.TypeMembersTable.SearchByLineAndColumn(projectFile.FullName, curLine, curColumn);
                        if (member != null)
                        {
                            // Anonymous methods inside the member are searched first, depth-first,
                            // so a lambda nested in a lambda resolves to the inner one.
                            IMember anonymousMethod = GetObjectFromCursorPosition(member.AnonymousMethods, projectFile, curLine, curColumn);
                            if (anonymousMethod != null)
                            {
                                return anonymousMethod;
                            }

                            return member;
                        }

                        IClassBase currentType = unit.TypesTable.SearchByLineAndColumn(projectFile, curLine, curColumn);
                        if (currentType != null)
                        {
                            return SearchInnerType(projectFile, currentType, curLine, curColumn);
                        }

                        INamespaceDeclaration namespaceDeclaration = unit.NamespaceDeclarations.SearchByLineAndColumn(projectFile, curLine, curColumn);
                        if (namespaceDeclaration != null)
                        {
                            return namespaceDeclaration;
                        }
                    }
                }
                catch (Exception ex)
                {
                    IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                    handledExceptionService.HandledExceptionHandler(ex);
                }
            }
            return null;
        }

        /// <summary>
        /// Recurses into inner functions while one still contains the position, so nested script
        /// functions resolve to the deepest. A null or empty inner list ends the descent with the
        /// current function.
        /// </summary>
        public IScriptFunction GetObjectFromCursorPosition(ScriptFunctionCollection functions, int curLine, int curColumn)
        {
            IScriptFunction retValue = functions.SearchByLineAndColumn(curLine, curColumn);
            if (retValue != null)
            {
                if (retValue.InnerFunctions != null)
                {
                    if (retValue.InnerFunctions.Count > 0)
                    {
                        IScriptFunction innerFunction = GetObjectFromCursorPosition(retValue.InnerFunctions, curLine, curColumn);
                        if (innerFunction != null)
                        {
                            return innerFunction;
                        }
                    }
                }
                return retValue;
            }
            return null;
        }

        /// <summary>
        /// Returns every member and type declaration whose region lies in the selection, sorted by
        /// position. For types only the declaration in this file is tested, so a partial type
        /// contributes just its local part. Script variables and functions are gathered only when
        /// the file has no compilation unit. The result is an object[] returned as object.
        /// </summary>
        public object GetObjectFromSelection(IProjectFile projectFile, IRegion region)
        {
            ArrayList list = new ArrayList();

            if (projectFile != null)
            {
                try
                {
                    ICompilationUnit unit = this.GetCompilationUnitFromProjectFile(projectFile);
                    if (unit != null)
                    {
                        MemberCollectionDictionary memberCollectionDictionary = unit.TypeMembersTable;
                        if (memberCollectionDictionary != null)
                        {
                            for (int i = memberCollectionDictionary.Count, j = 0; j < i; j++)
                            {
                                MemberCollection memberCollection = memberCollectionDictionary[j];

                                if (memberCollection != null)
                                {
                                    for (int k = memberCollection.Count, l = 0; l < k; l++)
                                    {
                                        IMember member = memberCollection[l];
                                        if (member != null)
                                        {
                                            if (region.IsInsideRegion(member.Region))
                                            {
                                                list.Add(member);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        ClassBaseCollection currentType = unit.TypesTable;
                        if (currentType != null)
                        {
                            for (int i = currentType.Count, j = 0; j < i; j++)
                            {
                                IClassBase className = currentType[j];
                                if (className != null)
                                {
                                    if (className.TypeDeclarations != null)
                                    {
                                        if (className.TypeDeclarations.Contains(projectFile.FullName))
                                        {
                                            ITypeDeclaration declaration = className.TypeDeclarations[projectFile.FullName];
                                            if (declaration != null)
                                            {
                                                if (region.IsInsideRegion(declaration.Region))
                                                {
                                                    list.Add(declaration);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (projectFile.Script != null)
                        {
                            PopulateVariablesFromRegion(projectFile.Script.Variables, region, list);
                            PopulateFunctionsFromRegion(projectFile.Script.Functions, region, list);
                        }
                    }
                }
                catch (Exception ex)
                {
                    IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                    handledExceptionService.HandledExceptionHandler(ex);
                }
            }

            // Sorting also runs after a caught exception, on whatever was collected. Every
            // collected element must implement IScope, or the comparer's cast throws.
            list.Sort(new SourceRegionComparer());

            object[] retValues = new object[list.Count];
            list.CopyTo(retValues);
            return retValues;
        }

        /// <summary>
        /// Orders elements by region through IRegion.CompareTo. A null x sorts before y, and a null
        /// y sorts after x; non-null elements are cast to IScope.
        /// </summary>
        private sealed class SourceRegionComparer : IComparer
        {
            int IComparer.Compare(object x, object y)
            {
                if (x == null)
                {
                    return -1;
                }
                if (y == null)
                {
                    return 1;
                }

                IRegion xRegion = ((IScope)x).Region;                
                IRegion yRegion = ((IScope)y).Region;
                return xRegion.CompareTo(yRegion);
            }
        }

        /// <summary>
        /// Adds script variables whose region lies in the selection; variables without a region are
        /// skipped.
        /// </summary>
        public void PopulateVariablesFromRegion(ScriptVariableCollection vars, IRegion region, ArrayList list)
        {
            if (vars != null)
            {
                for (int i = vars.Count, j = 0; j < i; j++)
                {
                    IScriptVariable variable = vars[j];
                    if (variable.Region != null)
                    {
                        if (region.IsInsideRegion(variable.Region))
                        {
                            list.Add(variable);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds functions in the selection and recurses into their inner functions only when the
        /// outer function was itself inside. An inner function of an excluded outer function is
        /// never considered.
        /// </summary>
        public void PopulateFunctionsFromRegion(ScriptFunctionCollection functions, IRegion region, ArrayList list)
        {
            if (functions != null)
            {
                for (int i = functions.Count, j = 0; j < i; j++)
                {
                    IScriptFunction function = functions[j];
                    if (function.Region != null)
                    {
                        if (region.IsInsideRegion(function.Region))
                        {
                            list.Add(function);
                            if (function.InnerFunctions != null)
                            {
                                if (function.InnerFunctions.Count > 0)
                                {
                                    PopulateFunctionsFromRegion(function.InnerFunctions, region, list);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a snapshot under the lock, so callers can iterate the result while parsing
        /// continues; entries without a unit are skipped.
        /// </summary>
        public CompilationUnitCollection GetAllCompilationUnits()
        {
            CompilationUnitCollection collection = new CompilationUnitCollection();
            lock (this.parseInformation)
            {
                for (int i = this.parseInformation.Count, j = 0; j < i; j++)
                {
                    IParseInformation parseInformation = this.parseInformation[j];
                    ICompilationUnit compilationUnit = parseInformation.CompilationUnit;
                    if (compilationUnit != null)
                    {
                        collection.Add(compilationUnit);
                    }
                }
            }
            return collection;
        }

        /// <summary>
        /// Short form that also discards system classes and system namespaces.
        /// </summary>
        public void Clear(bool clearFilesCheckSum)
        {
            Clear(clearFilesCheckSum, true);
        }

        /// <summary>
        /// Empties the registries one at a time, each under its own lock, so a concurrent reader
        /// can find some tables already empty and others still filled. With clearSystemTypes false,
        /// namespaces drop only non-system entries and systemClasses is left as it is.
        /// clearFilesCheckSum is only forwarded to the parse cache.
        /// </summary>
        public void Clear(bool clearFilesCheckSum, bool clearSystemTypes)
        {
            lock (this.namespaces)
            {
                if (this.namespaces != null)
                {
                    if (clearSystemTypes)
                    {
                        this.namespaces.Clear();
                    }
                    else
                    {
                        this.namespaces.RemoveNonSystemTypes();
                    }
                }
            }

            lock (this.classes)
            {
                if (this.classes != null)
                {
                    this.classes.Clear();
                }
            }

            lock (this.systemClasses)
            {
                if (this.systemClasses != null)
                {
                    if (clearSystemTypes)
                    {
                        this.systemClasses.Clear();
                    }
                }
            }

            lock (this.delegates)
            {
                if (this.delegates != null)
                {
                    this.delegates.Clear();
                }
            }

            lock (this.enums)
            {
                if (this.enums != null)
                {
                    this.enums.Clear();
                }
            }

            lock (this.typeParameters)
            {
                if (this.typeParameters != null)
                {
                    this.typeParameters.Clear();
                }
            }

            lock (this.parseInformation)
            {
                if (this.parseInformation != null)
                {
                    this.parseInformation.Clear(clearFilesCheckSum);
                }
            }

            lock (this.methodGenericArguments)
            {
                if (this.methodGenericArguments != null)
                {
                    this.methodGenericArguments.Clear();
                }
            }
        }

        /// <summary>
        /// Registers a system class in its namespace and in systemClasses. The namespace is looked
        /// up case-sensitively and, when missing, created without a project. An existing entry
        /// under the class key is replaced, so adding the same class twice keeps the latest
        /// instance.
        /// </summary>
        public void AddSystemClassToParsings(IClassBase addedClass)
        {
            if (addedClass != null)
            {
                INamespaceDeclaration namespaceDeclaration = addedClass.TypeDeclarations.FirstDeclaration.NamespaceDeclaration;
                INamespace ns = null;
                lock (this.namespaces)
                {
                    if (this.namespaces.Contains(namespaceDeclaration.FullyQualifiedName, true))
                    {
                        ns = this.namespaces[namespaceDeclaration.FullyQualifiedName, true];
                    }
                    else
                    {
                        ns = new ProjectNamespace(namespaceDeclaration.FullyQualifiedName, null);
                        AddNamespaceToParsings(ns, null, true);
                    }
                }

                // Placement runs outside the namespaces lock; AllocateTypeInANamespace lets a
                // system class replace only another system class.
                AllocateTypeInANamespace(ns, addedClass);

                IClassInterface classInterface = addedClass as IClassInterface;

                lock (this.systemClasses)
                {
                    if (this.systemClasses.Contains(addedClass.Key, true))
                    {
                        this.systemClasses[addedClass.Key] = classInterface;
                    }
                    else
                    {
                        this.systemClasses.Add(classInterface);
                    }
                }
            }
        }

        /// <summary>
        /// Removes only the systemClasses entry under the given key; namespace contents are
        /// untouched.
        /// </summary>
        public void RemoveSystemClassFromParsings(string dataFileName)
        {
            lock (this.systemClasses)
            {
                this.systemClasses.Remove(dataFileName);
            }
        }

        /// <summary>
        /// Case sensitivity comes from the class's project when it has a unit; otherwise the
        /// removal is case-sensitive. The class is also removed from its namespace's inner types.
        /// </summary>
        public void RemoveSystemClassFromParsings(ISystemClass removedClass)
        {
            if (removedClass != null)
            {
                bool isCaseSensitive = true;
                if (removedClass.TypeDeclarations.FirstDeclaration.Unit != null)
                {
                    isCaseSensitive = removedClass.TypeDeclarations.FirstDeclaration.Unit.Project.CaseSensitive;
                }
                lock (this.systemClasses)
                {
                    this.systemClasses.Remove(removedClass.Key, isCaseSensitive);
                }

                RemoveClassOrNamespaceFromOwnParsings(removedClass);
            }
        }

        /// <summary>
        /// Removes a type from every place it is held: the unit's TypesTable, the parent's
        /// inner-type list, the registry for its kind, the parent's kind-specific list and the
        /// namespace's inner types. Case sensitivity defaults to true when the type has no unit or
        /// project. A type parameter is also removed from the TypeParameters list of its owner,
        /// whether class or method.
        /// </summary>
        public void RemoveTypeFromParsings(IClassBase removedClass)
        {
            if (removedClass != null)
            {
                ICompilationUnit unit = null;

                if (removedClass.TypeDeclarations != null)
                {
                    if (removedClass.TypeDeclarations.FirstDeclaration != null)
                    {
                        unit = removedClass.TypeDeclarations.FirstDeclaration.Unit;
                    }
                }
                bool isCaseSensitive = true;
                if (unit != null)
                {
                    if (unit.Project != null)
                    {
                        isCaseSensitive = unit.Project.CaseSensitive;
                    }
                }

                IClassInterface parentClass = removedClass.Parent as IClassInterface;

                if (unit != null)
                {
                    if (unit.TypesTable != null)
                    {
                        unit.TypesTable.Remove(removedClass);
                    }
                }

                if (parentClass != null)
                {
                    if (parentClass.InnerTypeMembers != null)
                    {
                        parentClass.InnerTypeMembers.Remove(removedClass);
                    }
                }

                // The registry is chosen by kind: delegates, enums and type parameters have their
                // own, and anything else is removed from classes.
                if (removedClass is IDelegate)
                {
                    lock (this.delegates)
                    {
                        this.delegates.Remove(removedClass.Key, isCaseSensitive);
                    }
                    if (removedClass.Parent != null)
                    {
                        parentClass = removedClass.Parent as IClassInterface;

                        if (parentClass != null)
                        {
                            if (parentClass.InnerDelegates != null)
                            {
                                parentClass.InnerDelegates.Remove(removedClass);
                            }
                        }
                    }
                }
                else if (removedClass is IEnum)
                {
                    lock (this.enums)
                    {
                        this.enums.Remove(removedClass.Key, isCaseSensitive);
                    }
                    if (removedClass.Parent != null)
                    {
                        parentClass = removedClass.Parent as IClassInterface;

                        if (parentClass != null)
                        {
                            if (parentClass.InnerEnums != null)
                            {
                                parentClass.InnerEnums.Remove(removedClass);
                            }
                        }
                    }
                }
                else if (removedClass is ITypeParameter)
                {
                    lock (this.typeParameters)
                    {
                        this.typeParameters.Remove(removedClass.Key, isCaseSensitive);
                    }
                    if (removedClass.Parent != null)
                    {
                        ITypeParameter tp = removedClass as ITypeParameter;
                        if (tp != null)
                        {
                            IClassInterface ownerClass = tp.Owner as IClassInterface;
                            if (ownerClass != null && ownerClass.TypeParameters != null)
                            {
                                ownerClass.TypeParameters.Remove(removedClass);
                            }
                            else
                            {
                                IMethod ownerMethod = tp.Owner as IMethod;
                                if (ownerMethod != null)
                                {
                                    if (ownerMethod.TypeParameters != null)
                                    {
                                        ownerMethod.TypeParameters.Remove(removedClass);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    lock (this.classes)
                    {
                        this.classes.Remove(removedClass.Key, isCaseSensitive);
                    }

                    IClassInterface removedInterface = removedClass as IClassInterface;
                    if (removedInterface != null)
                    {
                        if (removedClass.Parent != null)
                        {
                            parentClass = removedClass.Parent as IClassInterface;

                            if (parentClass != null)
                            {
                                // Structs and classes sit in separate inner lists on the parent,
                                // so the kind decides which list is edited.
                                if (removedInterface is IStruct)
                                {
                                    parentClass.InnerStructs.Remove(removedInterface);
                                }
                                else
                                {
                                    parentClass.InnerClasses.Remove(removedInterface);
                                }
                            }
                        }
                    }
                }
                // Runs for every kind, after the registries and parent lists have been updated.
                RemoveClassOrNamespaceFromOwnParsings(removedClass);
            }
        }

        /// <summary>
        /// Removes a namespace's types, then its inner namespaces, then the namespace itself. Types
        /// are removed from the front until the count stops falling; the prevCount check ends the
        /// loop when a removal leaves the list unchanged. The inner loop relies on each child's
        /// ParentNamespace being this namespace, so the recursive call shrinks this list. The
        /// namespace leaves the registry only if no types remain.
        /// </summary>
        void RemoveNamespaceFromParseInformation(INamespace ns, IProject project, bool isCaseSensitive)
        {
            if (ns != null)
            {
                ClassBaseListDictionary types = ns.InnerTypes;
                int prevCount;
                while (types.Count > 0)
                {
                    prevCount = types.Count;
                    RemoveTypeFromParsings(types[0]);
                    if (prevCount == types.Count)
                    {
                        break;
                    }
                }

                NamespaceCollection innerNamespaces = ns.InnerNamespaces;
                while (innerNamespaces.Count > 0)
                {
                    RemoveNamespaceFromParseInformation(innerNamespaces[0], project, isCaseSensitive);
                }

                // remove the namespace from its parent namespace
                INamespace parentNS = ns.ParentNamespace;
                if (parentNS != null)
                {
                    if (parentNS.InnerNamespaces != null)
                    {
                        if (parentNS.InnerNamespaces.Contains(ns))
                        {
                            parentNS.InnerNamespaces.Remove(ns);
                        }
                    }
                }

                lock (this.namespaces)
                {
                    if (types.Count == 0)
                    {
                        this.namespaces.Remove(ns.FullyQualifiedName, isCaseSensitive);
                    }
                }
            }
        }

        /// <summary>
        /// Chooses partial or full removal for a type declared in the given file. With more than
        /// one declaration only this file's share is stripped: a partial class in A.cs and B.cs
        /// loses its A.cs part when A.cs goes. With a single declaration the whole type is removed.
        /// Types not declared in the file are left alone.
        /// </summary>
        void ReduceClassOrNamespaceToParsings(IProjectFile projectFile, IClassBase type)
        {
            if (type != null)
            {
                TypeDeclarationListDictionary declarations = type.TypeDeclarations;
                int totalDeclarationsPrior = declarations.Count;
                if (declarations.Contains(projectFile.FullName))
                {
                    if (totalDeclarationsPrior > 1 && projectFile != null)
                    {
                        ReduceTypesFromNamespace(type, projectFile);
                    }
                    else
                    {
                        RemoveTypeFromParsings(type);
                    }
                }
            }
        }

        /// <summary>
        /// Moves a cached entry to the new file name without reparsing; both keys use the
        /// "project::file" form from GetKey.
        /// </summary>
        public void RenameProjectFileInParseInformation(string projectName, string oldProjectFileName, string newProjectFileName)
        {
            lock (this.parseInformation)
            {
                string compilationUnitKey = GetKey(projectName, oldProjectFileName);
                string newCompilationUnitName = GetKey(projectName, newProjectFileName);
                this.parseInformation.RenameKey(compilationUnitKey, newCompilationUnitName);
            }
        }

        /// <summary>
        /// Starts a background thread that runs the polling loop; being a background thread, it
        /// does not keep the process alive.
        /// </summary>
        public void RunBackgroundParsing()
        {
            System.Threading.Thread runParseServiceThread = new System.Threading.Thread(new ThreadStart(RunBackgroundParsingCallback));
            runParseServiceThread.IsBackground = true;
            runParseServiceThread.Start();
        }

        public void StopBackgroundParsing()
        {
            threadStop = true;
        }

        /// <summary>
        /// Strips a leading "global." prefix and defers to TryGetNamespace while holding the
        /// namespaces lock; the monitor is re-entrant, so the nested lock in TryGetNamespace does
        /// not block.
        /// </summary>
        public INamespace GetNamespace(string name, IProject project, bool isCaseSensitive)
        {
            lock (this.namespaces)
            {
                if (name != null)
                {
                    // The prefix is removed only when something follows it: "global.System"
                    // becomes "System", while "global." alone is looked up as written.
                    if (name.Length > "global.".Length)
                    {
                        if (name.StartsWith("global.", StringComparison.Ordinal))
                        {
                            name = name.Substring("global.".Length);
                        }
                    }
                }

                INamespace ns;
                if (TryGetNamespace(name, project, isCaseSensitive, out ns))
                {
                    return ns;
                }
                return null;
            }
        }

        /// <summary>
        /// Finds a namespace and checks that it is visible from the project. It is visible when no
        /// project is given, when the project contributes to it, when a referenced project does, or
        /// when no project is recorded for it. With App referencing Lib, "Lib.Data" recorded only
        /// for Lib is visible from App, but one recorded only for Other is not. When the visibility
        /// check fails, false is returned but ns keeps the namespace found.
        /// </summary>
        public bool TryGetNamespace(string name, IProject project, bool isCaseSensitive, out INamespace ns)
        {
            ns = null;
            if (name == null)
            {
                return false;
            }
            if (name.Length > "global.".Length)
            {
                if (name.StartsWith("global.", StringComparison.Ordinal))
                {
                    name = name.Substring("global.".Length);
                }
            }

            lock (this.namespaces)
            {
                ns = this.namespaces[name, isCaseSensitive];
                if (ns != null)
                {
                    if (project != null)
                    {
                        if (!ns.Projects.Contains(project.Name))
                        {
                            ProjectReferenceDictionary references = project.ReferencedProjects;
                            if (references != null)
                            {
                                if (references.Count > 0)
                                {
                                    foreach (IProjectReference reference in references.Values)
                                    {
                                        if (ns.Projects.Contains(reference.Name))
                                        {
                                            return true;
                                        }
                                    }
                                }
                            }
                            return ns.Projects.Count == 0;
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same lookup and visibility rules as TryGetNamespace without handing the namespace back;
        /// the two copies must change together.
        /// </summary>
        public bool NamespaceExists(string name, IProject project, bool isCaseSensitive)
        {
            if (name == null)
            {
                return false;
            }
            if (name.Length > "global.".Length)
            {
                if (name.StartsWith("global.", StringComparison.Ordinal))
                {
                    name = name.Substring("global.".Length);
                }
            }

            lock (this.namespaces)
            {
                INamespace ns = this.namespaces[name, isCaseSensitive];
                if (ns != null)
                {
                    if (project != null)
                    {
                        if (!ns.Projects.Contains(project.Name))
                        {
                            ProjectReferenceDictionary references = project.ReferencedProjects;
                            if (references != null)
                            {
                                if (references.Count > 0)
                                {
                                    foreach (IProjectReference reference in references.Values)
                                    {
                                        if (ns.Projects.Contains(reference.Name))
                                        {
                                            return true;
                                        }
                                    }
                                }
                            }
                            return ns.Projects.Count == 0;
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Finds the project file by project and file name and parses it, returning null for an
        /// unknown file or a failure. OutOfMemoryException is rethrown; every other exception,
        /// parser errors included, is logged and swallowed.
        /// </summary>
        public IParseInformation ParseFile(string projectName, string fileName)
        {
            IProjectFile projectFile = ps.GetProjectFileByFileName(projectName, fileName);
            if (projectFile == null)
            {
                return null;
            }
            try
            {
                return ParseFile(projectFile);
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (Exception ex)
            {
                IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                handledExceptionService.LogExceptionHandler(ex);
            }
            return null;
        }

        /// <summary>
        /// Parses with every language enabled.
        /// </summary>
        public virtual IParseInformation ParseFile(IProjectFile projectFile)
        {
            return ParseFile(projectFile, Languages.All);
        }

        /// <summary>
        /// Parses one file and makes its types visible in the shared registries. It picks a parser
        /// by extension and languages, reads the text into a local builder, hashes it, and returns
        /// the cached entry when the hash and languages still match and it has a unit. Otherwise,
        /// under the static lock, it removes the old unit's data, parses (inside a SQL transaction
        /// when the database is used), trims the unit for Memory, caches it and registers its
        /// namespaces and types. It returns null for a null file, an unsupported extension or no
        /// unit.
        /// </summary>
        public virtual IParseInformation ParseFile(IProjectFile projectFile, Languages languages)
        {
            // Cleared before anything else, even when the cached entry ends up being returned, so
            // arguments gathered for one file do not carry into the next.
            if (this.methodGenericArguments != null)
            {
                if (this.methodGenericArguments.Count > 0)
                {
                    this.methodGenericArguments.Clear();
                }
            }

            IParseInformation parseInfo = null;
            IParseInformation newParseInfo = null;
            StringBuilder stringbuilder = new StringBuilder();

            if (projectFile != null)
            {
                string fileName = projectFile.FullName;
                string key = projectFile.Key;
                IParser parser = GetParser(fileName, languages);
                if (parser == null)
                {
                    return null;
                }

                lock (this.parseInformation)
                {
                    parseInfo = this.parseInformation[key];
                }

                // This call's own builder receives the file text, so threads parsing at once do
                // not overwrite each other's text between hashing and parsing.
                projectFile.GetText(stringbuilder);
                if (stringbuilder == null)
                {
                    return null;
                }
                // The hash is the string hash of the whole text, or 0 for empty text; unchanged
                // text gives the same value within one process, which is what lets the cache skip
                // a reparse.
                long hash = GetContentHash(stringbuilder);

                if (parseInfo != null)
                {
                    if (parseInfo.CheckHash(hash, languages))
                    {
                        if (parseInfo.CompilationUnit != null)
                        {
                            return parseInfo;
                        }
                    }
                }

                // Removal and re-registration run under one static lock, so two parses cannot
                // interleave their changes to the registries.
                lock (parseLock)
                {
                    if (parseInfo != null)
                    {
                        if (parseInfo.CompilationUnit != null)
                        {
                            // The old unit must be torn down before the new one registers, because
                            // AddTypeToParsings keeps the first registration of a key: old types
                            // left in place would hide the new ones. This also removes the file's
                            // cache entry.
                            RemoveCompilationUnitFromParseInformation(parseInfo.CompilationUnit, projectFile);
                        }
                    }

                    ICompilationUnit unit = null;
                    IProject project = projectFile.Project;
                    // A memory reservation is held around the parse and disposed when it ends,
                    // whether or not the parser succeeded.
                    using (MemoryFailPoint memoryFailPoint = TalreLio.Core.Utils.MemoryReservation.Reserve(10))
                    {
                        try
                        {
                            // With the database store in use, each parse runs in a transaction for
                            // this file, and the finally block ends it even if the parser throws.
                            if (SqlService.UseDB)
                            {
                                SqlService.BeginTransaction(projectFile);
                            }
                            unit = parser.Parse(projectFile, stringbuilder.ToString(), languages);
                        }
                        finally
                        {
                            if (SqlService.UseDB)
                            {
                                SqlService.EndTransaction();
                            }
                        }
                    }

                    // At this point the old data and cache entry are already gone and nothing
                    // replaces them, so the next call for this file parses again.
                    if (unit == null)
                    {
                        return null;
                    }

                    if (optimization == OptimizeFor.Memory)
                    {
                        unit.Cleanup();
                    }

                    newParseInfo = new ParseInformation(unit, languages, hash);
                    lock (this.parseInformation)
                    {
                        // Stored before the types are registered, so a concurrent lookup can find
                        // the unit slightly before its types appear in the registries.
                        this.parseInformation[key] = newParseInfo;
                    }

                    NamespaceDeclarationCollection namespaceDeclarations = unit.NamespaceDeclarations;
                    int totalDeclarations = namespaceDeclarations.Count;
                    bool isCaseSensitive = project.CaseSensitive;
                    for (int i = 0; i < totalDeclarations; i++)
                    {
                        INamespaceDeclaration namespaceDeclaration = namespaceDeclarations[i];
                        INamespace ns = null;
                        lock (this.namespaces)
                        {
                            // An existing namespace gains this project in its project list; a new
                            // one is registered together with its enclosing namespaces by
                            // AddNamespaceToParsings.
                            if (this.namespaces.Contains(namespaceDeclaration.FullyQualifiedName, isCaseSensitive))
                            {
                                ns = this.namespaces[namespaceDeclaration.FullyQualifiedName, isCaseSensitive];
                                if (!ns.Projects.Contains(project.Name))
                                {
                                    ns.Projects.Add(project.Name, project);
                                }
                            }
                            else
                            {
                                ns = new ProjectNamespace(namespaceDeclaration.FullyQualifiedName, project);
                                AddNamespaceToParsings(ns, project, isCaseSensitive);
                            }
                        }

                        ClassBaseCollection types = unit.TypesTable;
                        for (int j = types.Count, k = 0; k < j; k++)
                        {
                            IClassBase type = types[k];
                            // Types are matched to this namespace declaration through their
                            // declaration in this file, so with two namespace blocks in one file
                            // each type goes only into its own namespace.
                            if (object.Equals(type.TypeDeclarations[fileName].NamespaceDeclaration, namespaceDeclaration))
                            {
                                AddTypeToParsings(ns, type, isCaseSensitive);
                            }
                        }
                    }
                }
            }
            return newParseInfo;
        }

        /// <summary>
        /// True only when an entry exists for the key and holds a unit; an entry whose parse
        /// produced no unit counts as unparsed.
        /// </summary>
        public bool Parsed(string projectName, string fileName)
        {
            lock (this.parseInformation)
            {
                string key = GetKey(projectName, fileName);
                if (this.parseInformation.Contains(key))
                {
                    if (this.parseInformation[key] != null)
                    {
                        return this.parseInformation[key].CompilationUnit != null;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Returns the cached entry for the file, parsing on demand when there is no entry or no
        /// unit. No hash comparison is made here, so an entry with a unit is returned as is; only
        /// ParseFile compares hashes. A ParserException is swallowed and the earlier, possibly
        /// null, entry returned; OutOfMemoryException is rethrown.
        /// </summary>
        public IParseInformation GetParseInformation(IProjectFile projectFile, Languages languages)
        {
            if (projectFile == null)
            {
                return null;
            }
            string fileName = projectFile.FullName;
            if (fileName == null || fileName.Length == 0)
            {
                return null;
            }

            IParseInformation parseInfo = null;
            lock (this.parseInformation)
            {
                string key = projectFile.Key;
                parseInfo = this.parseInformation[key];
            }

            if (parseInfo == null || parseInfo.CompilationUnit == null)
            {
                try
                {
                    parseInfo = ParseFile(projectFile, languages);
                }
                catch (OutOfMemoryException)
                {
                    throw;
                }
                catch (ParserException)
                {
                }
            }
            return parseInfo;
        }

        /// <summary>
        /// Plain lookup by "project::file" key that never parses; an empty file name or unknown key
        /// gives null.
        /// </summary>
        public IParseInformation GetParseInformation(string projectName, string fileName)
        {
            if (fileName == null || fileName.Length == 0)
            {
                return null;
            }
            string key = GetKey(projectName, fileName);
            lock (this.parseInformation)
            {
                return this.parseInformation[key];
            }
        }

        /// <summary>
        /// Uses all languages, so any supported extension gets a parser; ParseSolution uses this to
        /// pick files whatever languages it was given.
        /// </summary>
        IParser GetParser(string fileName)
        {
            return GetParser(fileName, Languages.All);
        }

        /// <summary>
        /// A file name is mapped to a parser slot: 0 for .cs, 1 for .vb, 3 for .xaml, 2 for ASP.NET,
        /// 4 for JavaScript and 5 for TypeScript extensions. Each is chosen only if the requested flags allow it.
        /// </summary>
        IParser GetParser(string fileName, Languages languages)
        {
            string fileExt = Path.GetExtension(fileName);
            if ((languages & Languages.CSharp) == Languages.CSharp)
            {
                // Path.GetExtension keeps the dot, so ".cs" has length 3; the length test is a
                // cheap filter before the case-insensitive compare.
                if (fileExt.Length == 3)
                {
                    if (String.Compare(fileExt, ".CS", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return this.parsers[0];
                    }
                }
            }
            if ((languages & Languages.VisualBasic) == Languages.VisualBasic)
            {
                if (fileExt.Length == 3)
                {
                    if (String.Compare(fileExt, ".VB", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return this.parsers[1];
                    }
                }
            }
            if ((languages & Languages.Xaml) == Languages.Xaml)
            {
                if (fileExt.Length == 5)
                {
                    if (String.Compare(fileExt, ".XAML", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return this.parsers[3];
                    }
                }
            }
            // The ASP.NET parser is allowed when any of C#, VB, ASP.NET or JavaScript is
            // requested. So the default C#|VB lookup in GetCompilationUnitFromProjectFile still
            // parses pages, while XAML, JavaScript and TypeScript files get no parser there.
            if ((languages & Languages.CSharp) == Languages.CSharp || (languages & Languages.VisualBasic) == Languages.VisualBasic
                || (languages & Languages.AspNet) == Languages.AspNet || (languages & Languages.JavaScript) == Languages.JavaScript)
            {
                // The extension lists come from the project service and are checked after the
                // fixed .cs, .vb and .xaml tests, so those three keep their parsers even if a list
                // also contains them.
                if (ps.AspNetSupportedExtensions.Contains(fileExt))
                {
                    return this.parsers[2];
                }
            }
            if ((languages & Languages.AspNet) == Languages.AspNet || (languages & Languages.JavaScript) == Languages.JavaScript)
            {
                if (ps.JavascriptSupportedExtensions.Contains(fileExt))
                {
                    return this.parsers[4];
                }
            }
            if ((languages & Languages.TypeScript) == Languages.TypeScript)
            {
                if (ps.TypeScriptSupportedExtensions.Contains(fileExt))
                {
                    return this.parsers[5];
                }
            }
            return null;
        }

        public IClassInterface GetClass(string projectName, string typeName, bool isCaseSensitive)
        {
            return GetClass(projectName, typeName, isCaseSensitive, false);
        }

        /// <summary>
        /// Looks up a class in three steps: the named project's key, then the keys of its
        /// referenced projects when lookIntoReferencedProjects is set, and finally the bare type
        /// name. With project App and "Ns.Foo", the first key is "App:Ns.Foo". The project is found
        /// through the open solution, so with no solution open only the bare name is tried. These
        /// reads are not taken under the classes lock.
        /// </summary>
        public IClassInterface GetClass(string projectName, string typeName, bool isCaseSensitive, bool lookIntoReferencedProjects)
        {
            if (typeName != null)
            {
                // Same "global." stripping as for namespaces: the prefix goes only when something
                // follows it.
                if (typeName.Length > "global.".Length)
                {
                    if (typeName.StartsWith("global.", StringComparison.Ordinal))
                    {
                        typeName = typeName.Substring("global.".Length);
                    }
                }
            }

            IClassInterface classInterface = null;
            if (projectName != null)
            {
                if (ps.CurrentOpenSolution != null)
                {
                    IProject project = ps.CurrentOpenSolution.GetProjectByProjectName(projectName);
                    if (project != null)
                    {
                        classInterface = this.classes[GetTypeKey(project.Name, typeName), isCaseSensitive];
                        if (lookIntoReferencedProjects && classInterface == null)
                        {
                            ProjectReferenceDictionary references = project.ReferencedProjects;
                            if (references != null)
                            {
                                if (references.Count > 0)
                                {
                                    foreach (IProjectReference reference in references.Values)
                                    {
                                        classInterface = this.classes[GetTypeKey(reference.Name, typeName), isCaseSensitive];
                                        if (classInterface != null)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (classInterface == null)
            {
                classInterface = this.classes[typeName, isCaseSensitive];
            }
            return classInterface;
        }

        /// <summary>
        /// Resolves a name from inside a type, using that type's declaration in the given file. If
        /// the declaration sits in a namespace declaration, resolution goes through that scope and
        /// its result is final. Otherwise the name is expanded by the first declaration's unit and
        /// searched project-wide. A type with no declarations yields null.
        /// </summary>
        public IClassBase ResolveTypeByName(IType currentType, IProjectFile projectFile, string typeName)
        {
            IClassBase type = null;
            bool isCaseSensitive = projectFile.Project.CaseSensitive;
            if (currentType.TypeDeclarations != null)
            {
                if (currentType.TypeDeclarations.Count > 0)
                {
                    ITypeDeclaration declaration = currentType.TypeDeclarations[projectFile.FullName];
                    INamespaceDeclaration namespaceDeclaration = declaration.NamespaceDeclaration;
                    if (namespaceDeclaration != null)
                    {
                        return ResolveTypeByName(namespaceDeclaration, typeName);
                    }
                    type = ResolveTypeByName(projectFile.Project.Name, currentType.TypeDeclarations.FirstDeclaration.Unit.GetFullTypeName(typeName));
                }
            }
            return type;
        }

        /// <summary>
        /// Tries the name as written and then the form produced by the unit's GetFullTypeName,
        /// using the project's case sensitivity. A declaration without a project file or project
        /// yields null.
        /// </summary>
        public IClassBase ResolveTypeByName(INamespaceDeclaration namespaceDeclaration, string typeName)
        {
            if (namespaceDeclaration != null)
            {
                if (namespaceDeclaration.ProjectFile != null)
                {
                    if (namespaceDeclaration.ProjectFile.Project != null)
                    {
                        bool isCaseSensitive = namespaceDeclaration.ProjectFile.Project.CaseSensitive;
                        IClassBase type = namespaceDeclaration.SearchNamespaceMember(typeName, isCaseSensitive, false);
                        if (type != null)
                        {
                            return type;
                        }
                        return namespaceDeclaration.SearchNamespaceMember(namespaceDeclaration.Unit.GetFullTypeName(typeName), isCaseSensitive, false);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Searches the kinds in a fixed order, all case-sensitively: system classes, project
        /// classes including referenced projects, enums, delegates, type parameters. A system class
        /// comes first only when no project class of that name hides it, as GetSystemClass decides.
        /// </summary>
        public IClassBase ResolveTypeByName(string projectName, string typeName)
        {
            IClassBase type = GetSystemClass(typeName, true);
            if (type == null)
            {
                type = GetClass(projectName, typeName, true, true);
                if (type == null)
                {
                    type = GetEnum(projectName, typeName, true);
                    if (type == null)
                    {
                        type = GetDelegate(projectName, typeName, true);
                        if (type == null)
                        {
                            type = GetTypeParameter(projectName, typeName, true);
                        }
                    }
                }
            }
            return type;
        }

        /// <summary>
        /// Loads the full class behind a stub from the system type database: the file is opened for
        /// shared reading, positioned at the stub's offset and read into a DatabaseRecord. The
        /// record then replaces the stub in systemClasses, so later lookups by name get it
        /// directly. A non-ClassRecord argument, a missing file name or file, or a read error
        /// returns null.
        /// </summary>
        public IClassInterface GetSystemClass(ISystemClass systemClass, bool isCaseSensitive)
        {
            ClassRecord stub = systemClass as ClassRecord;
            if (stub == null)
            {
                return null;
            }

            BinaryReader reader = null;
            DatabaseRecord loadedClass = null;
            bool corruptedDatabase = false;
            try
            {
                if (stub.DatabaseFileName != null)
                {
                    if (File.Exists(stub.DatabaseFileName))
                    {
                        reader = new BinaryReader(new BufferedStream(new FileStream(stub.DatabaseFileName, FileMode.Open, FileAccess.Read, FileShare.Read)));
                        reader.BaseStream.Seek(stub.Offset, SeekOrigin.Begin);
                        loadedClass = new DatabaseRecord(null, reader);
                    }
                }
            }
            catch (EndOfStreamException ex)
            {
                // Reading past the end means the stored offset does not fit the file; the file is
                // treated as corrupted and deleted in the finally block, after the reader is
                // closed.
                corruptedDatabase = true;
                IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                handledExceptionService.LogExceptionHandler(ex);
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (Exception ex)
            {
                IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                handledExceptionService.HandledExceptionHandler(ex);
            }
            finally
            {
                // The reader is closed before any delete, so its open handle cannot block
                // File.Delete; a failed delete is ignored.
                if (reader != null)
                {
                    reader.Close();
                    reader = null;
                }
                if (corruptedDatabase)
                {
                    try
                    {
                        File.Delete(stub.DatabaseFileName);
                    }
                    catch
                    {
                    }
                }
            }

            if (loadedClass != null)
            {
                lock (this.systemClasses)
                {
                    // The indexer replaces the stub stored under the same key as the loaded
                    // record.
                    this.systemClasses[loadedClass.Key] = loadedClass;
                }
            }
            return loadedClass;
        }

        /// <summary>
        /// Returns a system class by name unless a project class hides it: the system entry is used
        /// only when classes has no entry for the name or that entry's full name equals the system
        /// class's. A stub is loaded from disk on first use. The classes lock is taken inside the
        /// systemClasses lock, so code holding both must take them in that order.
        /// </summary>
        public IClassInterface GetSystemClass(string typeName, bool isCaseSensitive)
        {
            if (typeName != null)
            {
                if (typeName.Length > "global.".Length)
                {
                    if (typeName.StartsWith("global.", StringComparison.Ordinal))
                    {
                        typeName = typeName.Substring("global.".Length);
                    }
                }
            }

            lock (this.systemClasses)
            {
                int index = this.systemClasses.IndexOf(typeName, isCaseSensitive);
                if (index >= 0)
                {
                    bool useSystemClass = false;
                    lock (this.classes)
                    {
                        useSystemClass = this.classes[typeName, isCaseSensitive] == null
                            || string.Equals(this.classes[typeName, isCaseSensitive].FullyQualifiedName, this.systemClasses[index].FullyQualifiedName);
                    }
                    if (useSystemClass)
                    {
                        ClassRecord stub = this.systemClasses[index] as ClassRecord;
                        if (stub == null)
                        {
                            return this.systemClasses[index];
                        }
                        return GetSystemClass(stub, isCaseSensitive);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Searches delegates by the named project's key, then by each referenced project's key,
        /// then by every project of the solution in order, and last by the bare name. Unlike
        /// GetClass, the referenced and solution-wide steps run on every miss.
        /// </summary>
        public IDelegate GetDelegate(string projectName, string typeName, bool isCaseSensitive)
        {
            IDelegate type = null;
            if (projectName != null)
            {
                if (ps.CurrentOpenSolution != null)
                {
                    IProject project = ps.CurrentOpenSolution.GetProjectByProjectName(projectName);
                    if (project != null)
                    {
                        type = this.delegates[GetTypeKey(project.Name, typeName), isCaseSensitive];
                        if (type == null)
                        {
                            ProjectReferenceDictionary references = project.ReferencedProjects;
                            if (references != null)
                            {
                                if (references.Count > 0)
                                {
                                    foreach (IProjectReference reference in references.Values)
                                    {
                                        type = this.delegates[GetTypeKey(reference.Name, typeName), isCaseSensitive];
                                        if (type != null)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (type == null)
            {
                if (ps.CurrentOpenSolution != null)
                {
                    ProjectListDictionary projects = ps.CurrentOpenSolution.Projects;
                    if (projects != null)
                    {
                        for (int i = projects.Count, j = 0; j < i; j++)
                        {
                            type = this.delegates[GetTypeKey(projects[j].Name, typeName), isCaseSensitive];
                            if (type != null)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            if (type == null)
            {
                type = this.delegates[typeName, isCaseSensitive];
            }
            return type;
        }

        /// <summary>
        /// Same four-step search as GetDelegate, over the enum registry.
        /// </summary>
        public IEnum GetEnum(string projectName, string typeName, bool isCaseSensitive)
        {
            IEnum type = null;
            if (projectName != null)
            {
                if (ps.CurrentOpenSolution != null)
                {
                    IProject project = ps.CurrentOpenSolution.GetProjectByProjectName(projectName);
                    if (project != null)
                    {
                        type = this.enums[GetTypeKey(project.Name, typeName), isCaseSensitive];
                        if (type == null)
                        {
                            ProjectReferenceDictionary references = project.ReferencedProjects;
                            if (references != null)
                            {
                                if (references.Count > 0)
                                {
                                    foreach (IProjectReference reference in references.Values)
                                    {
                                        type = this.enums[GetTypeKey(reference.Name, typeName), isCaseSensitive];
                                        if (type != null)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (type == null)
            {
                if (ps.CurrentOpenSolution != null)
                {
                    ProjectListDictionary projects = ps.CurrentOpenSolution.Projects;
                    if (projects != null)
                    {
                        for (int i = projects.Count, j = 0; j < i; j++)
                        {
                            type = this.enums[GetTypeKey(projects[j].Name, typeName), isCaseSensitive];
                            if (type != null)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            if (type == null)
            {
                type = this.enums[typeName, isCaseSensitive];
            }
            return type;
        }

        /// <summary>
        /// Same four-step search as GetDelegate, over the type parameter registry.
        /// </summary>
        public ITypeParameter GetTypeParameter(string projectName, string typeName, bool isCaseSensitive)
        {
            ITypeParameter type = null;
            if (projectName != null)
            {
                if (ps.CurrentOpenSolution != null)
                {
                    IProject project = ps.CurrentOpenSolution.GetProjectByProjectName(projectName);
                    if (project != null)
                    {
                        type = this.typeParameters[GetTypeKey(project.Name, typeName), isCaseSensitive];
                        if (type == null)
                        {
                            ProjectReferenceDictionary references = project.ReferencedProjects;
                            if (references != null)
                            {
                                if (references.Count > 0)
                                {
                                    foreach (IProjectReference reference in references.Values)
                                    {
                                        type = this.typeParameters[GetTypeKey(reference.Name, typeName), isCaseSensitive];
                                        if (type != null)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (type == null)
            {
                if (ps.CurrentOpenSolution != null)
                {
                    ProjectListDictionary projects = ps.CurrentOpenSolution.Projects;
                    if (projects != null)
                    {
                        for (int i = projects.Count, j = 0; j < i; j++)
                        {
                            type = this.typeParameters[GetTypeKey(projects[j].Name, typeName), isCaseSensitive];
                            if (type != null)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            if (type == null)
            {
                type = this.typeParameters[typeName, isCaseSensitive];
            }
            return type;
        }

        /// <summary>
        /// Defaults to C# and VB, which by GetParser's rules also admits ASP.NET pages. For XAML,
        /// JavaScript and TypeScript files this returns null unless the cache already holds a unit
        /// for them.
        /// </summary>
        public ICompilationUnit GetCompilationUnitFromProjectFile(IProjectFile projectFile)
        {
            return GetCompilationUnitFromProjectFile(projectFile, Languages.CSharp | Languages.VisualBasic);
        }

        public ICompilationUnit GetCompilationUnitFromProjectFile(IProjectFile projectFile, Languages languages)
        {
            IParseInformation parseInfo = GetParseInformation(projectFile, languages);
            if (parseInfo != null)
            {
                if (parseInfo.CompilationUnit != null)
                {
                    return parseInfo.CompilationUnit;
                }
            }
            return null;
        }

        /// <summary>
        /// Never parses; it only reads the cache by project and file name.
        /// </summary>
        public ICompilationUnit GetCompilationUnitFromProjectFileName(string projectName, string projectFilePath)
        {
            IParseInformation parseInfo = GetParseInformation(projectName, projectFilePath);
            if (parseInfo != null)
            {
                if (parseInfo.CompilationUnit != null)
                {
                    return parseInfo.CompilationUnit;
                }
            }
            return null;
        }

        /// <summary>
        /// Resolves a class's base type names into base class objects once, then recurses into each
        /// base. It returns early when there are no base types or base classes are already filled;
        /// this also ends the recursion on cycles, because a class is filled before its bases are
        /// visited. Each name is resolved in the namespace of the declaration that lists it, then
        /// among the parent's inner types; a DatabaseRecord with no matching declaration uses the
        /// system registry.
        /// </summary>
        public void UpdateBaseClasses(IClassBase currentClass, bool isCaseSensitive)
        {
            if (currentClass != null)
            {
                ClassCollection baseClasses = currentClass.BaseClasses;
                int totalBaseClasses = baseClasses.Count;
                ReturnTypeCollection baseTypes = currentClass.BaseTypes;
                int totalBaseTypes = baseTypes.Count;
                if (totalBaseTypes == 0 || totalBaseClasses > 0)
                {
                    return;
                }

                for (int i = 0; i < totalBaseTypes; i++)
                {
                    IReturnType baseType = baseTypes[i];
                    INamespaceDeclaration namespaceDeclaration = null;
                    TypeDeclarationListDictionary declarations = currentClass.TypeDeclarations;
                    for (int j = declarations.Count, k = 0; k < j; k++)
                    {
                        ITypeDeclaration declaration = declarations[k];
                        ReturnTypeCollection declarationBaseTypes = declaration.BaseTypes;
                        for (int l = declarationBaseTypes.Count, m = 0; m < l; m++)
                        {
                            IReturnType declarationBaseType = declarationBaseTypes[m];
                            // Only the first declaration that names this base type is used,
                            // compared with the project's case sensitivity.
                            if (string.Compare(declarationBaseType.FullyQualifiedName, baseType.FullyQualifiedName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                namespaceDeclaration = declaration.NamespaceDeclaration;
                                break;
                            }
                        }
                        if (namespaceDeclaration != null)
                        {
                            break;
                        }
                    }

                    IClassInterface baseClass = null;
                    if (namespaceDeclaration != null)
                    {
                        baseClass = namespaceDeclaration.SearchType(baseType.FullyQualifiedName, false, isCaseSensitive, false) as IClassInterface;
                        if (baseClass == null && currentClass.Parent != null)
                        {
                            IClassInterface parentClass = currentClass.Parent as IClassInterface;
                            if (parentClass != null)
                            {
                                baseClass = parentClass.SearchInnerType(baseType.FullyQualifiedName, isCaseSensitive) as IClassInterface;
                            }
                        }
                        if (baseClass == null)
                        {
                            // A base named in a source declaration that cannot be resolved is
                            // skipped, and no placeholder is added.
                            continue;
                        }
                    }
                    else if (currentClass is DatabaseRecord)
                    {
                        baseClass = GetSystemClass(baseType.FullyQualifiedName, isCaseSensitive);
                    }

                    if (baseClass != null)
                    {
                        // A class is never added as its own base, and duplicates are skipped.
                        if (baseClasses.IndexOf(baseClass) < 0 && baseClass != currentClass)
                        {
                            baseClasses.Add(baseClass);
                        }
                    }
                }

                totalBaseClasses = baseClasses.Count;
                // With several bases, System.Object is dropped when a class or struct other than
                // Object is among them; for [Base, Object, IFoo] with Base a class, Object is
                // removed.
                if (totalBaseClasses > 1)
                {
                    bool hasNonObjectBaseClass = false;
                    for (int i = 0; i < totalBaseClasses; i++)
                    {
                        IClassBase baseClass = baseClasses[i];
                        if (baseClass.ClassType == ClassType.Class || baseClass.ClassType == ClassType.Struct)
                        {
                            if (!string.Equals(baseClass.FullyQualifiedName, "System.Object", StringComparison.Ordinal))
                            {
                                hasNonObjectBaseClass = true;
                            }
                        }
                    }

                    bool removeObject = hasNonObjectBaseClass;
                    // Otherwise one Object entry stays: the scan runs from the end, keeps the
                    // first Object it meets and removes earlier ones, so for [IFoo, Object,
                    // Object] index 2 stays and index 1 goes.
                    for (int i = totalBaseClasses - 1; i >= 0; i--)
                    {
                        if (string.Equals(baseClasses[i].FullyQualifiedName, "System.Object", StringComparison.Ordinal))
                        {
                            if (removeObject)
                            {
                                baseClasses.Remove(i);
                            }
                            else
                            {
                                removeObject = true;
                            }
                        }
                    }
                }

                totalBaseClasses = baseClasses.Count;
                for (int i = 0; i < totalBaseClasses; i++)
                {
                    UpdateBaseClasses(baseClasses[i], isCaseSensitive);
                }
            }
        }

        /// <summary>
        /// Fills base classes when needed and links inherited implementations once per class.
        /// Without forceMapMembers it returns early in the same cases as UpdateBaseClasses; with
        /// it, linking can still run for a class whose bases are known. IsMembersMapped is set
        /// before linking, so a re-entrant call for the same class skips it, and the flag stays set
        /// even if linking throws.
        /// </summary>
        public void UpdateClassInterfaceBaseTypesAndMembers(IClassInterface currentClass, bool isCaseSensitive, bool forceMapMembers)
        {
            if (currentClass != null)
            {
                if (!forceMapMembers)
                {
                    if (currentClass.BaseTypes.Count == 0 || currentClass.BaseClasses.Count > 0)
                    {
                        return;
                    }
                }

                if (currentClass.BaseTypes.Count > 0)
                {
                    if (currentClass.BaseClasses.Count == 0)
                    {
                        UpdateBaseClasses(currentClass, isCaseSensitive);
                    }
                }

                if (!currentClass.IsMembersMapped)
                {
                    currentClass.IsMembersMapped = true;
                    ClassCollection baseClasses = currentClass.BaseClasses;
                    if (baseClasses.Count > 0)
                    {
                        InheritedMemberLinker.LinkInheritedImplementations(currentClass, baseClasses, currentClass.Methods, currentClass.Properties, currentClass.Indexers, currentClass.Events);
                    }
                }
            }
        }

        /// <summary>
        /// Walks the classes registry without taking its lock and asks each class to release its
        /// base-class references.
        /// </summary>
        public void DisposeClassBaseClasses()
        {
            ClassListDictionary classList = Classes;
            if (classList != null)
            {
                for (int i = classList.Count, j = 0; j < i; j++)
                {
                    IClassInterface classInterface = classList[j];
                    if (classInterface != null)
                    {
                        classInterface.DisposeBaseClasses();
                    }
                }
            }
        }

        /// <summary>
        /// Hook called after a change of optimization has cleared the parse data; the base does
        /// nothing.
        /// </summary>
        protected virtual void OnParseInformationWasCleaned()
        {
        }

        /// <summary>
        /// An empty builder hashes to 0. String.GetHashCode is not guaranteed stable between runs
        /// or runtime versions, so these values only mean something within the running process.
        /// </summary>
        private static long GetContentHash(StringBuilder builder)
        {
            if (builder.Length > 0)
            {
                return builder.ToString().GetHashCode();
            }
            return 0;
        }

        /// <summary>
        /// String counterpart of the builder overload; null gives 0.
        /// </summary>
        private static long GetContentHash(string str)
        {
            return str != null ? str.GetHashCode() : 0;
        }

        /// <summary>
        /// Looks the type's key up in the registry for its kind: delegates, enums and type
        /// parameters each have their own, and any other type is looked up in classes. Returns null
        /// when the key is unknown.
        /// </summary>
        private IClassBase FindRegisteredType(IClassBase type, bool isCaseSensitive)
        {
            if (type is IDelegate)
            {
                lock (this.delegates)
                {
                    if (this.delegates.Contains(type.Key, isCaseSensitive))
                    {
                        return this.delegates[type.Key, isCaseSensitive];
                    }
                }
            }
            else if (type is IEnum)
            {
                lock (this.enums)
                {
                    if (this.enums.Contains(type.Key, isCaseSensitive))
                    {
                        return this.enums[type.Key, isCaseSensitive];
                    }
                }
            }
            else if (type is ITypeParameter)
            {
                lock (this.typeParameters)
                {
                    if (this.typeParameters.Contains(type.Key, isCaseSensitive))
                    {
                        return this.typeParameters[type.Key, isCaseSensitive];
                    }
                }
            }
            else
            {
                lock (this.classes)
                {
                    if (this.classes.Contains(type.Key, isCaseSensitive))
                    {
                        return this.classes[type.Key, isCaseSensitive];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Adds the type to the registry for its kind, testing delegate, enum, class or interface,
        /// then type parameter; a type of none of these kinds is not registered anywhere.
        /// </summary>
        private void RegisterType(IClassBase type)
        {
            IDelegate delegateType = type as IDelegate;
            if (delegateType != null)
            {
                lock (this.delegates)
                {
                    this.delegates.Add(delegateType);
                }
            }
            else
            {
                IEnum enumType = type as IEnum;
                if (enumType != null)
                {
                    lock (this.enums)
                    {
                        this.enums.Add(enumType);
                    }
                }
                else
                {
                    IClassInterface classInterface = type as IClassInterface;
                    if (classInterface != null)
                    {
                        lock (this.classes)
                        {
                            this.classes.Add(classInterface);
                        }
                    }
                    else
                    {
                        ITypeParameter typeParameter = type as ITypeParameter;
                        if (typeParameter != null)
                        {
                            lock (this.typeParameters)
                            {
                                this.typeParameters.Add(typeParameter);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The first registration of a key wins: when a type with the same key is already
        /// registered, the new type is neither registered nor placed in its namespace. ParseFile
        /// removes the old unit first for that reason.
        /// </summary>
        private void AddTypeToParsings(INamespace ns, IClassBase type, bool isCaseSensitive)
        {
            IClassBase existingType = FindRegisteredType(type, isCaseSensitive);
            if (existingType == null)
            {
                RegisterType(type);
                AllocateTypeInANamespace(ns, type);
            }
        }

        /// <summary>
        /// Polling loop for the background thread: every two seconds it asks the IDE automation
        /// object for the active document, maps it to a project and file, and parses that file.
        /// ParseFile's hash check makes an unchanged document cheap to revisit. Any exception other
        /// than OutOfMemoryException is swallowed so the loop continues; an OutOfMemoryException
        /// ends the thread.
        /// </summary>
        void RunBackgroundParsingCallback()
        {
            while (!this.threadStop)
            {
                Document document = null;
                ProjectItem activeProjItem = null;
                TextDocument textDocument = null;
                EnvDTE.Project activeProject = null;
                try
                {
                    AmbienceAddInService ambienceAddInService = (AmbienceAddInService)ServiceManager.Services.GetService(typeof(AmbienceAddInService));
                    DTE2 dte = ambienceAddInService.ApplicationObject;
                    try
                    {
                        // The active-document query can throw; that case is treated as having no
                        // document.
                        document = dte.ActiveDocument;
                    }
                    catch { }

                    if (document != null)
                    {
                        textDocument = (TextDocument)document.Object("TextDocument");
                        if (textDocument != null)
                        {
                            try
                            {
                                activeProjItem = document.ProjectItem;
                            }
                            catch (ArgumentException) { }

                            if (activeProjItem != null)
                            {
                                activeProject = activeProjItem.ContainingProject;
                                if (activeProject != null)
                                {
                                    IProject project = null;
                                    if (ps.CurrentOpenSolution != null)
                                    {
                                        // The project is matched by name in the open solution; a
                                        // document outside every listed project falls back to the
                                        // miscellaneous-files project.
                                        project = ps.CurrentOpenSolution.Projects[activeProject.Name];
                                    }
                                    if (project == null)
                                    {
                                        project = ps.GetMiscFilesProject(document);
                                    }
                                    if (project != null)
                                    {
                                        if (project.ProjectFiles.Count > 0)
                                        {
                                            IProjectFile projectFile = project.ProjectFiles[document.FullName];
                                            if (projectFile != null)
                                            {
                                                // Called for its side effect of refreshing the cache
                                                // and the registries for the active file.
                                                IParseInformation parse = ParseFile(projectFile);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (OutOfMemoryException) { throw; }
                catch (Exception) { }
                finally
                {
                    // The COM references taken in this pass are released in reverse order of
                    // acquisition, even when the pass failed.
                    MemoryUtil.ReleaseComObject<EnvDTE.Project>(ref activeProject);
                    MemoryUtil.ReleaseComObject<ProjectItem>(ref activeProjItem);
                    MemoryUtil.ReleaseComObject<TextDocument>(ref textDocument);
                    MemoryUtil.ReleaseComObject<Document>(ref document);
                }               

                System.Threading.Thread.Sleep(2 * 1000);
            }
        }

        /// <summary>
        /// Iterates a copy because ReduceClassOrNamespaceToParsings can remove entries from the
        /// very collection passed in, for example a parent's InnerClasses through
        /// RemoveTypeFromParsings; walking the original would skip items or run past its end. The
        /// overloads below repeat this for the other collection types.
        /// </summary>
        void RemoveTypesFromCollection(IProjectFile projectFile, ClassBaseCollection types)
        {
            int count = types.Count;
            if (count > 0)
            {
                ClassBaseCollection copy = new ClassBaseCollection(count);
                copy.AddRange(types);
                for (int i = 0; i < count; i++)
                {
                    ReduceClassOrNamespaceToParsings(projectFile, copy[i]);
                }
                copy.Clear();
            }
        }

        void RemoveTypesFromCollection(IProjectFile projectFile, ClassCollection types)
        {
            int count = types.Count;
            if (count > 0)
            {
                ClassCollection copy = new ClassCollection(count);
                copy.AddRange(types);
                for (int i = 0; i < count; i++)
                {
                    ReduceClassOrNamespaceToParsings(projectFile, copy[i]);
                }
                copy.Clear();
            }
        }

        void RemoveTypesFromCollection(IProjectFile projectFile, DelegateCollection types)
        {
            int count = types.Count;
            if (count > 0)
            {
                DelegateCollection copy = new DelegateCollection(count);
                copy.AddRange(types);
                for (int i = 0; i < count; i++)
                {
                    ReduceClassOrNamespaceToParsings(projectFile, copy[i]);
                }
                copy.Clear();
            }
        }

        void RemoveTypesFromCollection(IProjectFile projectFile, StructCollection types)
        {
            int count = types.Count;
            if (count > 0)
            {
                StructCollection copy = new StructCollection(count);
                copy.AddRange(types);
                for (int i = 0; i < count; i++)
                {
                    ReduceClassOrNamespaceToParsings(projectFile, copy[i]);
                }
                copy.Clear();
            }
        }

        void RemoveTypesFromCollection(IProjectFile projectFile, EnumCollection types)
        {
            int count = types.Count;
            if (count > 0)
            {
                EnumCollection copy = new EnumCollection(count);
                copy.AddRange(types);
                for (int i = 0; i < count; i++)
                {
                    ReduceClassOrNamespaceToParsings(projectFile, copy[i]);
                }
                copy.Clear();
            }
        }

        /// <summary>
        /// Parses every not-yet-parsed file that exists on disk in each supported project of the
        /// solution, reporting progress and optionally writing a log to the output view. A call
        /// made while another runs returns true at once without parsing. Errors are counted per
        /// project, and OutOfMemoryException aborts the whole run. Returns true when no project was
        /// counted as failed.
        /// </summary>
        public bool ParseSolution(ISolution solution, Languages languages, IProgressMonitor pm, bool addToOutput)
        {
            if (isBusy)
            {
                return true;
            }
            isBusy = true;
            int errors = 0;
            int failedProjects = 0;
            try
            {
                OutputViewService outputView = (OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));
                if (solution != null)
                {
                    ProjectListDictionary projects = solution.Projects;
                    for (int i = projects.Count, j = 0; j < i; j++)
                    {
                        IProject project = projects[j];
                        if (!project.Unsupported)
                        {
                            ProjectFileListDictionary projectFiles = project.ProjectFiles;
                            int totalFiles = projectFiles.Count;
                            if (pm != null && totalFiles > 0)
                            {
                                // DoEvents lets the progress UI repaint, since parsing runs on the
                                // calling thread.
                                Application.DoEvents();
                                pm.BeginProgress(string.Format(CultureInfo.CurrentCulture, "Parsing {0} project...", project.Name), totalFiles);
                            }
                            if (addToOutput)
                            {
                                outputView.AddRow(string.Format(CultureInfo.CurrentCulture, "  ------ Parsing started: Project: {0} ------\n", project.Name));
                            }
                            errors = 0;
                            if (addToOutput)
                            {
                                outputView.AddRow("  Parsing...");
                            }
                            for (int k = 0; k < totalFiles; k++)
                            {
                                IProjectFile projectFile = projectFiles[k];
                                if (pm != null)
                                {
                                    // The displayed path is shortened to 50 characters by
                                    // GetCompressedString; the progress step is the 1-based file
                                    // index.
                                    pm.Worked("Processing \"" + GetCompressedString(projectFile.FullName + "\"", 50), k + 1);
                                }
                                // Files are picked with all languages while the parse uses the
                                // languages argument, so a file can pass this test and still get
                                // no parser in ParseFile, which then returns null without an
                                // error.
                                if (GetParser(projectFile.Name) != null)
                                {
                                    // Files that already have a cached unit are skipped, so a
                                    // second run only parses new files or ones whose earlier parse
                                    // failed.
                                    if (!Parsed(project.Name, projectFile.FullName))
                                    {
                                        if (File.Exists(projectFile.FullName))
                                        {
                                            try
                                            {
                                                ParseFile(projectFile, languages);
                                            }
                                            catch (ParserException ex)
                                            {
                                                errors++;
                                                if (addToOutput)
                                                {
                                                    outputView.AddRow(string.Format(CultureInfo.CurrentCulture, "  Parsing file - {0}", projectFile.FullName));
                                                    outputView.AddRow(string.Format(CultureInfo.CurrentCulture, "\n  error: {0} (line: {1}, col: {2}) : {3}",
                                                        projectFile.FullName,
                                                        ex.Line.ToString(CultureInfo.CurrentCulture),
                                                        ex.Column.ToString(CultureInfo.CurrentCulture),
                                                        ex.Message));
                                                }
                                            }
                                            catch (OutOfMemoryException)
                                            {
                                                throw;
                                            }
                                            catch (Exception ex)
                                            {
                                                errors++;
                                                if (addToOutput)
                                                {
                                                    outputView.AddRow(string.Format(CultureInfo.CurrentCulture, "\n  error: {0} : {1}", projectFile.FullName, ex.Message));
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            if (!project.WasParsed)
                            {
                                project.WasParsed = true;
                            }
                            if (pm != null && totalFiles > 0)
                            {
                                pm.Done();
                                Application.DoEvents();
                            }
                            if (addToOutput)
                            {
                                outputView.AddRow("\n\n");
                            }
                            // A project counts as failed only when it had errors and output is
                            // off; with output on, errors appear in the view and are not counted
                            // into the return value.
                            if (errors > 0 && !addToOutput)
                            {
                                failedProjects++;
                                errors = 0;
                            }
                        }
                    }
                    if (addToOutput)
                    {
                        outputView.AddRow(string.Format(CultureInfo.CurrentCulture, "  ---------------------- Done ----------------------\n\n  Parsing complete -- {0} errors\n\n", errors.ToString(CultureInfo.CurrentCulture)));
                    }
                }
            }
            finally
            {
                // Reset in finally, so an exception cannot leave the service marked busy.
                isBusy = false;
            }
            return failedProjects == 0;
        }

        /// <summary>
        /// Single-project counterpart of ParseSolution: it picks files with the requested
        /// languages, parses through GetParseInformation and swallows every error except
        /// OutOfMemoryException. The project is marked as parsed even when some files failed.
        /// </summary>
        public void ParseProject(IProject project, Languages languages, IProgressMonitor pm, bool addToOutput)
        {
            if (project.Unsupported)
            {
                return;
            }
            ProjectFileListDictionary projectFiles = project.ProjectFiles;
            int totalFiles = projectFiles.Count;
            if (pm != null && totalFiles > 0)
            {
                Application.DoEvents();
                pm.BeginProgress(string.Format(CultureInfo.CurrentCulture, "Parsing {0} project...", project.Name), totalFiles);
            }
            for (int i = 0; i < totalFiles; i++)
            {
                IProjectFile projectFile = projectFiles[i];
                if (pm != null)
                {
                    pm.Worked(i + 1);
                }
                if (GetParser(projectFile.Name, languages) != null)
                {
                    if (!Parsed(project.Name, projectFile.FullName))
                    {
                        if (File.Exists(projectFile.FullName))
                        {
                            try
                            {
                                GetParseInformation(projectFile, languages);
                            }
                            catch (ParserException)
                            {
                            }
                            catch (OutOfMemoryException)
                            {
                                throw;
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
            if (!project.WasParsed)
            {
                project.WasParsed = true;
            }
            if (pm != null && totalFiles > 0)
            {
                pm.Done();
            }
            Application.DoEvents();
        }

        #region Private methods

        /// <summary>
        /// Registers a namespace and makes sure each enclosing prefix exists. For "A.B.C" the name
        /// itself is added, then "A" and "A.B" are created if missing, each new one linked under
        /// its parent ("A.B" under "A"); a prefix that already exists just gains the project. The
        /// full name is added with Add, so callers check that it is absent first, as ParseFile and
        /// AddSystemClassToParsings do.
        /// </summary>
        void AddNamespaceToParsings(INamespace ns, IProject project, bool isCaseSensitive)
        {
            if (this.namespaces != null)
            {
                if (ns.FullyQualifiedName != null)
                {
                    lock (this.namespaces)
                    {
                        this.namespaces.Add(ns.FullyQualifiedName, ns);
                    }

                    string[] splitNames = ns.FullyQualifiedName.Split('.');
                    // j runs from 1 to the segment count minus one, so only proper prefixes are
                    // visited; for a single-segment name the loop does nothing.
                    for (int i = splitNames.Length, j = 1; j < i; j++)
                    {
                        string fullyQualifiedName = String.Join(".", splitNames, 0, j);
                        lock (this.namespaces)
                        {
                            if (this.namespaces.Contains(fullyQualifiedName, isCaseSensitive) == false)
                            {
                                INamespace newNamespace = new ProjectNamespace(fullyQualifiedName, project);
                                this.namespaces.Add(fullyQualifiedName, newNamespace);

                                string parentNamespaceName = j > 1 ? String.Join(".", splitNames, 0, j - 1) : null;

                                if (parentNamespaceName != null)
                                {
                                    newNamespace.ParentNamespace = this.namespaces[parentNamespaceName, isCaseSensitive];
                                    this.namespaces[parentNamespaceName, isCaseSensitive].InnerNamespaces.Add(newNamespace);
                                }
                            }
                            else
                            {
                                INamespace existingNamespace = this.namespaces[fullyQualifiedName, isCaseSensitive];
                                if (project != null)
                                {
                                    if (existingNamespace.Projects != null)
                                    {
                                        if (existingNamespace.Projects.Contains(project.Name) == false)
                                        {
                                            existingNamespace.Projects.Add(project.Name, project);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Places a type in a namespace's inner types by full name, adding or replacing. A system
        /// class never replaces a non-system type of the same name, while any other type replaces
        /// the existing one. The namespace is flagged as holding extension methods once an
        /// extension class is placed, and this method never clears the flag. Exceptions are logged
        /// and swallowed.
        /// </summary>
        static void AllocateTypeInANamespace(INamespace ns, IClassBase type)
        {
            try
            {
                ClassBaseListDictionary types = ns.InnerTypes;
                string fullyQualifiedName = type.FullyQualifiedName;

                IClassInterface classInterface = type as IClassInterface;
                if (classInterface != null)
                {
                    if (ns.HasExtensionMethods == false)
                    {
                        if (classInterface.IsExtension)
                        {
                            ns.HasExtensionMethods = true;
                        }
                    }
                }

                if (types.Contains(fullyQualifiedName) == false)
                {
                    types.Add(type);
                }
                else
                {
                    IClassBase existingType = types[fullyQualifiedName];
                    if (type is ISystemClass)
                    {
                        if ((existingType is ISystemClass) == false)
                        {
                            return;
                        }
                    }
                    types[fullyQualifiedName] = type;
                }
            }
            catch (Exception ex)
            {
                Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("AddTypeToNamespaces: ", ex);
            }
        }

        /// <summary>
        /// Removes the type from its namespace by full name; a type with no namespace is ignored.
        /// </summary>
        static void RemoveClassOrNamespaceFromOwnParsings(IClassBase type)
        {
            INamespace ns = type.Namespace;
            if (ns != null)
            {
                ClassBaseListDictionary types = ns.InnerTypes;
                if (types.Contains(type.FullyQualifiedName))
                {
                    types.Remove(type.FullyQualifiedName);
                }
            }
        }

        /// <summary>
        /// Strips one file's share from a class or interface that stays declared in other files.
        /// Modifiers found only on the removed declaration are cleared, base types are rebuilt from
        /// the remaining declarations, the file's declaration and members are removed, and nested
        /// types, type parameters and generic method parameters from the file are reduced in turn.
        /// Types that are not IClassInterface return at once.
        /// </summary>
        void ReduceTypesFromNamespace(IClassBase type, IProjectFile projectFile)
        {
            if (projectFile == null)
            {
                return;
            }

            IClassInterface ci = type as IClassInterface;
            if (ci == null)
            {
                return;
            }

            TypeDeclarationListDictionary td = type.TypeDeclarations;

            if (td == null)
            {
                return;
            }

            int totalDeclarations = td.Count;
            if (td.Contains(projectFile.FullName))
            {
                ITypeDeclaration projectDeclaration = td[projectFile.FullName];

                if (projectDeclaration == null)
                {
                    return;
                }

                // The access level is found by testing the flags in this order. With none set the
                // mask stays None, and since (x & None) == None always holds, the scope step below
                // then changes nothing.
                MemberModifiers scopeModifier = MemberModifiers.None;
                if (type.IsPublic)
                {
                    scopeModifier = MemberModifiers.Public;
                }
                else if (type.IsInternal)
                {
                    scopeModifier = MemberModifiers.Internal;
                }
                else if (type.IsProtectedInternal)
                {
                    scopeModifier = MemberModifiers.ProtectedInternal;
                }
                else if (type.IsProtected)
                {
                    scopeModifier = MemberModifiers.Protected;
                }
                else if (type.IsPrivate)
                {
                    scopeModifier = MemberModifiers.Private;
                }

                bool noAbstractDeclarations = true;
                bool noFinalDeclarations = true;
                bool noScopeDeclarations = true;

                // Each flag stays true only if no other declaration carries the modifier. For a
                // class partial in A.cs (abstract) and B.cs (plain), removing A.cs leaves
                // noAbstractDeclarations true, so Abstract is cleared.
                for (int i = 0; i < totalDeclarations; i++)
                {
                    ITypeDeclaration td_i = td[i];
                    if (td_i != null)
                    {
                        if (object.Equals(td_i, projectDeclaration) == false)
                        {
                            if (noAbstractDeclarations)
                            {
                                if ((td_i.Modifiers & MemberModifiers.Abstract) == MemberModifiers.Abstract)
                                {
                                    noAbstractDeclarations = false;
                                }
                            }
                            if (noFinalDeclarations)
                            {
                                if ((td_i.Modifiers & MemberModifiers.Sealed) == MemberModifiers.Sealed)
                                {
                                    noFinalDeclarations = false;
                                }
                            }
                            if (noScopeDeclarations)
                            {
                                if ((td_i.Modifiers & scopeModifier) == scopeModifier)
                                {
                                    noScopeDeclarations = false;
                                }
                            }
                        }
                    }
                }

                if (noAbstractDeclarations)
                {
                    if (type.IsAbstract)
                    {
                        // XOR removes the flag here because IsAbstract has just shown it is set;
                        // toggling an unset flag would add it instead.
                        type.Modifiers ^= MemberModifiers.Abstract;
                    }
                }
                if (noFinalDeclarations)
                {
                    if (type.IsSealed)
                    {
                        type.Modifiers ^= MemberModifiers.Sealed;
                    }
                }
                if (noScopeDeclarations)
                {
                    if ((type.Modifiers & scopeModifier) == scopeModifier)
                    {
                        type.Modifiers ^= scopeModifier;
                    }
                }

                if (type.Attributes != null)
                {
                    type.Attributes.RemoveByProjectFile(projectFile);
                }

                StringDictionary baseClassNames;

                int lastIndex;
                if (ci != null)
                {
                    if (ci.BaseClasses != null)
                    {
                        ci.BaseClasses.Clear();
                    }
                    if (ci.BaseTypes != null)
                    {
                        ci.BaseTypes.Clear();
                    }

                    // Base types are rebuilt from the remaining declarations without duplicates:
                    // if A.cs lists IFoo and B.cs lists IFoo and IBar, removing A.cs leaves IFoo
                    // and IBar. StringDictionary keys are case-insensitive, so names differing
                    // only in case count once. BaseClasses was cleared so UpdateBaseClasses
                    // resolves it again.
                    baseClassNames = new StringDictionary();
                    for (lastIndex = 0; lastIndex < totalDeclarations; lastIndex++)
                    {
                        ITypeDeclaration typeDeclaration = td[lastIndex];
                        if (typeDeclaration != null)
                        {
                            if (object.Equals(typeDeclaration, projectDeclaration) == false)
                            {
                                ReturnTypeCollection btypes = typeDeclaration.BaseTypes;
                                if (btypes != null)
                                {
                                    for (int i = btypes.Count, j = 0; j < i; j++)
                                    {
                                        IReturnType brt = btypes[j];
                                        if (brt != null)
                                        {
                                            if (baseClassNames.ContainsKey(brt.FullyQualifiedName) == false)
                                            {
                                                baseClassNames.Add(brt.FullyQualifiedName, string.Empty);
                                                if (ci.BaseTypes != null)
                                                {
                                                    ci.BaseTypes.Add(brt);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    baseClassNames.Clear();
                    baseClassNames = null;
                }

                if (td != null)
                {
                    // The declaration is removed only after the other declarations have been read
                    // for modifiers and base types.
                    td.Remove(projectFile.FullName);
                }

                if (ci != null)
                {
                    if (ci.InnerMembers != null)
                    {
                        ci.InnerMembers.RemoveByProjectFile(projectFile);
                    }

                    if (ci.Constants != null)
                    {
                        ci.Constants.RemoveByProjectFile(projectFile);
                    }

                    if (ci.Fields != null)
                    {
                        ci.Fields.RemoveByProjectFile(projectFile);
                    }

                    if (ci.Methods != null)
                    {
                        ci.Methods.RemoveByProjectFile(projectFile);
                    }

                    if (ci.Indexers != null)
                    {
                        ci.Indexers.RemoveByProjectFile(projectFile);
                    }

                    if (ci.Properties != null)
                    {
                        ci.Properties.RemoveByProjectFile(projectFile);
                    }

                    if (ci.Events != null)
                    {
                        ci.Events.RemoveByProjectFile(projectFile);
                    }

                    if (ci.Operators != null)
                    {
                        ci.Operators.RemoveByProjectFile(projectFile);
                    }

                    if (ci.PartialMethodDeclarations != null)
                    {
                        ci.PartialMethodDeclarations.RemoveByProjectFile(projectFile);
                    }

                    // Type parameters from this file, those of methods and those of delegate
                    // invoke methods, are reduced before the nested types themselves.
                    RemoveTypesFromCollection(projectFile, ci.TypeParameters);

                    MethodCollection methodCol_0 = ci.Methods;
                    if (methodCol_0 != null)
                    {
                        for (int i = methodCol_0.Count, j = 0; j < i; j++)
                        {
                            IMethod mt = methodCol_0[j];
                            if (mt != null)
                            {
                                if (mt.TypeParameters != null)
                                {
                                    if (mt.TypeParameters.Count > 0)
                                    {
                                        RemoveTypesFromCollection(projectFile, mt.TypeParameters);
                                    }
                                }
                            }
                        }
                    }

                    RemoveTypesFromCollection(projectFile, ci.InnerClasses);

                    DelegateCollection delegateCol_0 = ci.InnerDelegates;
                    if (delegateCol_0 != null)
                    {
                        for (int i = delegateCol_0.Count, j = 0; j < i; j++)
                        {
                            IDelegate dg = delegateCol_0[j];
                            if (dg != null)
                            {
                                IMethod mt = dg.InvokeMethod;
                                if (mt != null)
                                {
                                    if (mt.TypeParameters != null)
                                    {
                                        if (mt.TypeParameters.Count > 0)
                                        {
                                            RemoveTypesFromCollection(projectFile, mt.TypeParameters);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    RemoveTypesFromCollection(projectFile, ci.InnerDelegates);
                    RemoveTypesFromCollection(projectFile, ci.InnerStructs);
                    RemoveTypesFromCollection(projectFile, ci.InnerEnums);
                }
            }
        }

        #endregion

        /// <summary>
        /// Builds the cache key "project::file", for example "App::Form1.cs"; a null project gives
        /// just the file name. ParseFile indexes by projectFile.Key, so that key must have the same
        /// form for Parsed and the name-based lookups to find ParseFile's entries.
        /// </summary>
        static string GetKey(string projectName, string fileName)
        {
            StringBuilder keyBuilder = new StringBuilder();
            if (projectName != null)
            {
                keyBuilder.Append(projectName);
                keyBuilder.Append("::");
            }
            keyBuilder.Append(fileName);
            return keyBuilder.ToString();
        }

        /// <summary>
        /// Builds type keys with a single colon, such as "App:Ns.Foo", in a builder local to
        /// each call, so keys built from more than one thread at once do not mix.
        /// </summary>
        static string GetTypeKey(string projectName, string typeName)
        {            
            return string.Concat(projectName, ":", typeName);
        }

        public ICompilationUnit ParseTextFile(string fileName, string content, out int lines)
        {
            lines = 0;
            IParser parser = null;
            if (counters == null)
            {
                counters = new IntCollection();
            }
            IProjectFile projectFile = ps.CreateProjectFile();
            projectFile.FullName = fileName;
            string fileExt = Path.GetExtension(fileName);
            if ((String.Compare(fileExt, @".CS", StringComparison.OrdinalIgnoreCase) == 0))
            {
                parser = new FileParser();
                projectFile.Project = ps.CreateCSharpProject();
            }
            else if (String.Compare(fileExt, ".VB", StringComparison.OrdinalIgnoreCase) == 0)
            {
                parser = new CodeParser();
                projectFile.Project = ps.CreateVBProject();
            }
            else if (String.Compare(fileExt, ".XAML", StringComparison.OrdinalIgnoreCase) == 0)
            {
                parser = new XamlFileParser();
                projectFile.Project = ps.CreateCSharpProject();
            }
            else if (ps.AspNetSupportedExtensions.Contains(fileExt))
            {
                parser = new AspNetPageParser();
                projectFile.Project = ps.CreateCSharpProject();
            }
            else if (ps.JavascriptSupportedExtensions.Contains(fileExt))
            {
                parser = new JavaScriptParser();
                projectFile.Project = ps.CreateCSharpProject();
            }

            if (parser == null)
            {
                return null;
            }

            ICompilationUnit unit = parser.Parse(projectFile, content);
            lines = projectFile.Lines;
            return unit;
        }

        /// <summary>
        /// Formats each counter as "index - value" with the "####" custom format, which prints zero
        /// as an empty string, so index 0 with value 12 appears as " - 12". The counters are
        /// dropped afterwards, so a second call reports "Counters not counted" until ParseTextFile
        /// creates them again.
        /// </summary>
        public string GetCounterReport()
        {
            if (counters == null)
            {
                return "Counters not counted";
            }
            int cnt = counters.Count;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < cnt; i++)
            {
                sb.AppendFormat("{0:####} - {1:####}\n", i, counters[i]);
            }
            counters = null;
            return sb.ToString();
        }

        #region Win32

        /// <summary>
        /// Shell API that shortens a path to fit cchMax characters by replacing part of it with an
        /// ellipsis.
        /// </summary>
        [DllImport("shlwapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool PathCompactPathEx(
            StringBuilder pszOut, // buffer to receive path
            string pszSrc, // path to convert
            int cchMax, // max characters in buffer
            int dwFlags // reserved, must be zero
            );

        /// <summary>
        /// The 260-character buffer receives the shortened path; ParseSolution passes 50 as
        /// maxLength.
        /// </summary>
        static string GetCompressedString(string s, int maxLength)
        {
            StringBuilder sb = new StringBuilder(260);
            bool v = PathCompactPathEx(sb, s, maxLength, 0);
            return sb.ToString();
        }

        #endregion

        /// <summary>
        /// Searches methods for the innermost one at the position. Each method's anonymous methods
        /// are searched first, recursively, and only then the method itself, which must be on the
        /// same project file object and contain the position. The first match in collection order
        /// wins.
        /// </summary>
        IMember GetObjectFromCursorPosition(MethodCollection methods, IProjectFile projectFile, int curLine, int curColumn)
        {
            if (methods != null)
            {
                for (int i = methods.Count, j = 0; j < i; j++)
                {
                    IMethod method = methods[j];
                    if (method.AnonymousMethods != null)
                    {
                        IMember anonymousReturnMethod = GetObjectFromCursorPosition(method.AnonymousMethods, projectFile, curLine, curColumn);
                        if (anonymousReturnMethod != null)
                        {
                            return anonymousReturnMethod;
                        }
                    }
                    if (method.ProjectFile == projectFile)
                    {
                        if (method.Region != null)
                        {
                            if (method.Region.IsInsideRegion(curColumn, curLine) == 0)
                            {
                                return method;
                            }
                        }
                    }
                }
            }
            return null;
        }
    }
}
