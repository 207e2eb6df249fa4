/*
 * Finds the declarations and references of one type across the code the type can be seen from. The
 * constructors take the type's declaration identifier in the given file, and from it the name, the
 * region and the project's case setting. Run works out how far the type is visible from its own
 * access modifier and those of its enclosing types. It then gathers the classes, delegates, enums
 * and assembly attributes in that reach and hands each to the Populate methods. The overrides here
 * match identifiers by name, resolve them with TypeIdentifierResolver and record hits through
 * AddFoundRegion, which fills tables shared with the base class and can set _stop, which Run
 * checks between classes.
 */
using System;
using System.Collections;

using ExpressionEvaluatorSupport;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Refactoring.Resolvers;
using TalreLio.Refactoring.Utils;

using Attribute = TalreLio.CodeObjectModel.Reflection.IAttribute;

namespace TalreLio.Refactoring.Commands
{

    /// <summary>
    /// This class is required to find all identifiers or references 
    /// to the specified type.
    /// </summary>
    public sealed class SearchForTypeCommand : AbstractSearchTypeCommand
    {
        /// <summary>
        /// Full name that Run looks up through the parser service. The current type counts as
        /// attribute-derived only when helper.IsInheritedFrom finds that it inherits from the class
        /// found under this name.
        /// </summary>
        private const string AttributeTypeName = "System.Attribute";
        /// <summary>
        /// IsSourceName uses this to append the suffix to a written name, so a short use such as
        /// "Marker" is compared as "MarkerAttribute" against the searched name.
        /// </summary>
        private const string AttributeNameFormat = "{0}Attribute";

        /// <summary>
        /// Set in Run from CheckForAttributeType, and forced true for enums. When true, Run makes a
        /// second pass over every collected class and asks the progress monitor for twice as many
        /// units.
        /// </summary>
        private bool _isAttribute;
        /// <summary>
        /// True only when the current type inherits from the class named by AttributeTypeName. It
        /// turns on suffix matching in IsSourceName and, in Run, the scans of enums, compilation
        /// units and enum member attributes.
        /// </summary>
        private bool _integratedTypeAddressable;
        /// <summary>
        /// Starts true, but the first constructor always overwrites it with the project's setting.
        /// It picks ordinal or ordinal ignore-case comparison for the name matches in IsSourceName,
        /// in the expression search and in the destructor check; server tags use ignore-case
        /// regardless.
        /// </summary>
        private bool _caseSensitive = true;

        #region Constructors
        /// <summary>
        /// Sets two file-specific information to the command
        /// </summary>
        /// <param name="projectFile">Current ProjectFile</param>
        /// <param name="typeObject">Current Type, which has involved this command</param>
        /// <param name="pm">The process monitor of this operation</param>
        public SearchForTypeCommand(IProjectFile projectFile,
            IClassBase typeObject, IProgressMonitor pm)
        {
            // The null and missing-declaration checks that follow only report through this
            // service. Construction carries on after each report.
            var es = (IHandledExceptionService)
                ServiceManager.Services.GetService(typeof(IHandledExceptionService));

            if (projectFile == null)
            {
                es.LogHandler("SearchForTypeCommand->ctor, " +
                    "_currentProjectFile is Null");
            }
            _currentProjectFile = projectFile;

            _currentType = typeObject;

            if (_currentType == null)
            {
                es.LogHandler("SearchForTypeCommand->ctor, _currentType is Null");
            }

            if (_currentType.TypeDeclarations == null)
            {
                es.LogHandler("SearchForTypeCommand->ctor, " +
                    "_currentType.TypeDeclarations is Null");
            }
            // The declaration is looked up by the file's full name, so the source name and region
            // are set only when the type has a declaration in exactly the file that was passed in.
            if (!_currentType.TypeDeclarations.Contains(_currentProjectFile.FullName))
            {
                es.LogHandler("SearchForTypeCommand->ctor, " +
                    "_currentType.TypeDeclarations does not contain file '" +
                    ((_currentProjectFile == null) ? string.Empty :
                    _currentProjectFile.FullName) + "'");
            }

            // These nested tests repeat the checks above so that the declaration identifier is
            // read only when the type, its declaration list and a declaration for this file all
            // exist.
            if (_currentType != null)
            {
                if (_currentType.TypeDeclarations != null)
                {
                    if (_currentType.TypeDeclarations.Contains(
                        _currentProjectFile.FullName))
                    {
                        // The identifier of the type's declaration in this file supplies
                        // _sourceName, which every later name match compares against, and
                        // _sourceRegion.
                        _sourceIdentifier =
                            _currentType.TypeDeclarations[
                            _currentProjectFile.FullName].DeclarationIdentifier;

                        if (_sourceIdentifier == null)
                        {
                            es.LogHandler("SearchForTypeCommand->ctor, " +
                                "_sourceIdentifier is Null");
                        }

                        if (_sourceIdentifier != null)
                        {
                            _sourceName = _sourceIdentifier.Name;
                            _sourceRegion = _sourceIdentifier.Region;
                        }
                    }
                }
            }

            // Case sensitivity comes from the project of the file given here, while Run later
            // takes its project and solution from the type's first declaration; the two can differ
            // for a type declared in several files.
            _caseSensitive = projectFile.Project.CaseSensitive;
            // May be null; every progress call in Run tests it before use.
            _pm = pm;
        }

        /// <summary>
        /// Sets two file-specific information and a list of classes which we need
        /// to skip to the command.
        /// </summary>
        /// <param name="projectFile">Current ProjectFile</param>
        /// <param name="typeObject">Current Type, which has involved this command</param>
        /// <param name="typesToSkip">List of classes which we need to skip.</param>
        /// <param name="pm">The process monitor of this operation</param>
        public SearchForTypeCommand(IProjectFile projectFile,
            IClassBase typeObject, ClassBaseCollection typesToSkip,
            IProgressMonitor pm) : this(projectFile, typeObject, pm)
        {
            // Run checks this collection in both of its class loops. A class found here is skipped
            // entirely, including the using directives of its files, but delegates and enums are
            // still scanned.
            _typesToSkip = typesToSkip;
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Work is done only on the managed path: the base class is disposed first, then the
            // skip list is dropped and the class collections are released. With disposing false,
            // nothing happens here and the base Dispose is not called.
            if (disposing)
            {
                base.Dispose(disposing);

                //Allow the garbage collector to cleanup the field
                _typesToSkip = null;
                DisposeClassBaseClasses();
            }
        }
        #endregion

        #region Run
        /// <summary>
        /// Runs the command
        /// </summary>
        public override void Run()
        {
            // Reset because AddFoundRegion sets _stop in find-usage-only mode. A value left over
            // from an earlier run would otherwise end this run after its first class.
            _stop = false;

            string classFullName = _currentType.FullyQualifiedName;

            // allClasses drives both class passes, notAllInnerTypes holds delegates, allAttributes
            // holds enums whose attributes are searched, and assemblyAttributes maps keys to
            // attribute section collections.
            ClassBaseCollection allClasses = new ClassBaseCollection();
            ClassBaseCollection notAllInnerTypes = new ClassBaseCollection();
            ClassBaseCollection allAttributes = new ClassBaseCollection();
            ClassBaseCollection derivedClasses = new ClassBaseCollection();
            ClassBaseCollection derivedAttributes = new ClassBaseCollection();
            CompilationUnitCollection vbUnits = new CompilationUnitCollection();
            Hashtable assemblyAttributes = new Hashtable();

            // The project and solution for every lookup below come from the type's first
            // declaration, not from the file passed to the constructor.
            IProject project = _currentType.TypeDeclarations.FirstDeclaration.ProjectFile.Project;
            ISolution solution = project.Solution;

            int classesCount = 0;
            // ResolveClassModifier reduces the modifier flags to a single access level. For
            // example, Protected|Internal stays Protected|Internal, and a nested type with no
            // access flag becomes Private.
            MemberModifiers classModifier = ResolveClassModifier(_currentType.Modifiers, _currentType);

            IClassBase currentClass = _currentType;

            // Walks outward through the enclosing types. At each step ResolveModifier combines the
            // parent's modifiers with the level so far, and a Default result narrows to Private.
            // The level therefore reflects the whole chain of enclosing types, not only the type's
            // own modifier.
            while (currentClass.IsNestedType)
            {//the Class is nested or the parent of a class is nested or other

                currentClass = currentClass.Parent as IClassBase;

                //Resolve Parent-Modifier
                MemberModifiers parentModifier =
                    ResolveModifier(currentClass.Modifiers, classModifier);
                if (parentModifier.Equals(MemberModifiers.Default))
                {
                    classModifier = MemberModifiers.Private;
                }
                else
                {
                    classModifier = parentModifier;
                }
            }

            //resolves internals modifier
            //by variating between public or private
            if (classModifier == MemberModifiers.Internal)
            {
                classModifier = ConfirmInternalModifier(_currentProjectFile);
            }

            ClassHelper helper = new ClassHelper();

            // check 'IsInheritedFrom'
            if (_currentType is IClassInterface)
            {

                IParserService ps = (IParserService)
                    ServiceManager.Services.GetService(typeof(IParserService));
                IClassInterface systemAttribute =
                    ps.GetSystemClass(AttributeTypeName, _caseSensitive);

                if (systemAttribute != null)
                {
                    _integratedTypeAddressable =
                        helper.IsInheritedFrom(_currentType as IClassInterface,
                        systemAttribute);
                }
            }

            // Each branch fills allClasses with the classes whose code can name the type,
            // notAllInnerTypes with delegates and allAttributes with enums. A sealed protected
            // type adds nothing here and ends up searched only in itself.
            if (classModifier == MemberModifiers.Protected)
            {//current type is a Protected class or Attribute

                if (!_currentType.IsSealed)
                {
                    // Classes in the solution are gathered starting from the enclosing type. Then
                    // the delegates declared inside each gathered class are collected, using the
                    // count taken before the enclosing types are appended.
                    helper.GetClassesFromSolution(solution, project,
                        _currentType.Parent as IClassBase, allClasses, true);
                    classesCount = allClasses.Count;

                    for (int i = 0; i < classesCount; i++)
                    {
                        DelegateCollector.AddInnerDelegates(allClasses[i] as IClassInterface,
                            notAllInnerTypes);
                    }

                    //now add all outer classes
                    IType parent = _currentType.Parent;
                    // Enclosing types are appended only after the delegate loop, so delegates come
                    // from the gathered classes alone. The enum scan below recounts and so also
                    // covers these enclosing types.
                    while (parent != null)
                    {
                        allClasses.Add(parent as IClassBase);
                        parent = parent.Parent;
                    }

                    if (_integratedTypeAddressable)
                    {
                        // The count is taken again here so that the enums inside the enclosing
                        // types just added are collected as well.
                        classesCount = allClasses.Count;
                        for (int i = 0; i < classesCount; i++)
                        {
                            EnumCollector.AddInnerEnums(allClasses[i] as IClassInterface,
                                allAttributes);
                        }
                    }
                }
            }
            else if (classModifier == MemberModifiers.Internal)
            {//current type is a Internal class or Attribute

                // Internal reach is the project. It covers the project's classes, every delegate
                // in it and, for attribute-derived types, its enums. The project's own assembly
                // attribute table then replaces the empty one.
                helper.GetClassesFromProject(project,
                    _currentType, allClasses, false);

                DelegateCollector.AddProjectDelegates(project, notAllInnerTypes);

                if (_integratedTypeAddressable)
                {
                    EnumCollector.AddProjectEnums(project, allAttributes);
                }

                assemblyAttributes = project.AssemblyAttributes;
            }
            else if (classModifier == (MemberModifiers.Internal |
                MemberModifiers.Protected))
            {

                // Protected-or-internal reach is the union of the two branches above: the
                // protected steps when the type is not sealed, then the project-wide internal
                // steps. Both append to the same collections, so a class can appear in allClasses
                // more than once.
                if (!_currentType.IsSealed)
                {
                    helper.GetClassesFromSolution(solution, project,
                        _currentType.Parent as IClassBase, allClasses, true);
                    classesCount = allClasses.Count;

                    for (int i = 0; i < classesCount; i++)
                    {
                        DelegateCollector.AddInnerDelegates(allClasses[i] as IClassInterface,
                            notAllInnerTypes);
                    }

                    //now add all outer classes
                    IType parent = _currentType.Parent;
                    while (parent != null)
                    {
                        allClasses.Add(parent as IClassBase);
                        parent = parent.Parent;
                    }

                    if (_integratedTypeAddressable)
                    {
                        classesCount = allClasses.Count;

                        for (int i = 0; i < classesCount; i++)
                        {
                            EnumCollector.AddInnerEnums(allClasses[i] as IClassInterface,
                                allAttributes);
                        }
                    }
                }

                helper.GetClassesFromProject(project, _currentType,
                    allClasses, false);

                DelegateCollector.AddProjectDelegates(project, notAllInnerTypes);

                if (_integratedTypeAddressable)
                {
                    EnumCollector.AddProjectEnums(project, allAttributes);
                }

                assemblyAttributes = project.AssemblyAttributes;
            }
            else if (classModifier == MemberModifiers.Public)
            {//current type is a Public class or Attribute

                // Public reach is the whole solution plus every delegate known to
                // DelegateCollector.
                helper.GetClassesFromSolution(solution, project,
                    _currentType, allClasses, false);

                DelegateCollector.AddAllDelegates(notAllInnerTypes);
                if (_integratedTypeAddressable)
                {
                    IParserService ps = (IParserService)
                        ServiceManager.Services.GetService(typeof(IParserService));

                    // vbUnits receives every compilation unit from the parser service. It is
                    // filled only for attribute-derived public types.
                    vbUnits.AddRange(ps.GetAllCompilationUnits());
                    EnumCollector.AddAllEnums(allAttributes);
                }

                // The assembly attributes of all projects are merged into one table. On a
                // duplicate key the entry from the earlier project is kept and the later ones are
                // ignored.
                if (solution.Projects != null)
                {
                    int coutLoop = solution.Projects.Count;
                    for (int i = 0; i < coutLoop; i++)
                    {
                        foreach (System.Collections.DictionaryEntry attributes in
                            solution.Projects[i].AssemblyAttributes)
                        {
                            if (!assemblyAttributes.ContainsKey(attributes.Key))
                            {
                                assemblyAttributes.Add(attributes.Key, attributes.Value);
                            }
                        }
                    }
                }
            }
            else if (classModifier == MemberModifiers.Private)
            {
                // A private type can only be named from its enclosing type and that type's other
                // inner types. A private type with no enclosing class gains no extra classes here.
                IClassBase parent = _currentType.Parent as IClassBase;
                if (parent != null)
                {
                    allClasses.Add(parent);
                    if (parent.InnerTypeMembers != null)
                    {
                        allClasses.AddRange(parent.InnerTypeMembers);
                    }
                }
            }

            // The type itself is always searched, whatever the branch collected, and IndexOf keeps
            // it from being added a second time.
            if (allClasses.IndexOf(_currentType) < 0)
            {
                allClasses.Add(_currentType);
            }

            MemberModifiers resolvedModifier = MemberModifiers.Default;
            // Returns true when the class has any constant or any static field, method, property,
            // operator or event. Through the modifiers of those members it narrows classModifier
            // into resolvedModifier. For a non-class type it returns false and Default.
            _isAttribute = CheckForAttributeType(_currentType as IClassInterface,
                classModifier, out resolvedModifier);

            if (_isAttribute)
            {
                // These branches repeat the reach rules above for resolvedModifier, filling
                // derivedClasses and derivedAttributes instead. The protected-or-internal case
                // gathers from the project rather than the solution, and the current type is
                // appended last in every case.
                if (resolvedModifier == MemberModifiers.Protected)
                {

                    if (!_currentType.IsSealed)
                    {
                        helper.GetClassesFromSolution(solution, project,
                            _currentType.Parent as IClassBase, derivedClasses, true);
                        classesCount = derivedClasses.Count;

                        for (int i = 0; i < classesCount; i++)
                        {
                            EnumCollector.AddInnerEnums(derivedClasses[i] as IClassInterface, derivedAttributes);
                        }
                    }
                }
                else if (resolvedModifier == MemberModifiers.Internal)
                {
                    helper.GetClassesFromProject(project,
                        _currentType, derivedClasses, false);

                    EnumCollector.AddProjectEnums(project, derivedAttributes);
                }
                else if (resolvedModifier ==
                    (MemberModifiers.Internal | MemberModifiers.Protected))
                {

                    if (!_currentType.IsSealed)
                    {
                        helper.GetClassesFromProject(project,
                            _currentType.Parent as IClassBase, derivedClasses, true);
                        classesCount = derivedClasses.Count;

                        for (int i = 0; i < classesCount; i++)
                        {
                            EnumCollector.AddInnerEnums(derivedClasses[i] as IClassInterface,
                                derivedAttributes);
                        }
                    }
                }
                else if (resolvedModifier == MemberModifiers.Public)
                {//current type is a Public class or Attribute

                    helper.GetClassesFromSolution(solution, project,
                        _currentType, derivedClasses, false);

                    EnumCollector.AddAllEnums(derivedAttributes);
                }
                else if (resolvedModifier == MemberModifiers.Private)
                {
                    derivedClasses.Add(_currentType.Parent as IClassBase);
                }

                derivedClasses.Add(_currentType);
            }

            if (!_isAttribute)
            {
                // Enums also get the second class pass and the doubled progress total, even
                // without any static members.
                if (_currentType is IEnum)
                {
                    _isAttribute = true;
                }
            }

            // Released once all collections are filled; nothing below uses the helper again.
            helper.Dispose();

            //all bound to a project classes
            classesCount = allClasses.Count;

            int worked = 0;

            // The total counts one unit per collected class, or two when the second pass runs.
            // Each Worked call passes the running count before it is incremented, starting at 0.
            if (_pm != null)
            {
                _pm.BeginProgress(string.Empty, _isAttribute ? classesCount * 2 : classesCount);
            }

            //add the declarations of the current type itself
            PopulateIdentifiersFromHyperSearch();

            // Keyed by project file. A file's using directives are scanned once, for the first
            // collected class declared there, and not again for later classes in the same file.
            Hashtable projectFiles = new Hashtable();
            //get all references for the class - hierarchy
            for (int i = 0; i < classesCount; i++)
            {
                if (_pm != null)
                {
                    _pm.Worked(worked++);
                }

                IClassBase baseClass = allClasses[i];
                // The skip test runs before any work for the class, so a skipped class contributes
                // neither identifiers nor using directives.
                if (_typesToSkip != null && _typesToSkip.Count > 0)
                {//here we get typrs for skip
                    if (_typesToSkip.Contains(baseClass))
                    {
                        continue;
                    }
                }

                PopulateIdentifiersFromType(baseClass);

                TypeDeclarationListDictionary tlDictionary =
                    baseClass.TypeDeclarations;
                int classDeclarationCount = tlDictionary.Count;
                // A partial type has one declaration per file. Each declaration contributes its
                // own file's chain of namespace declarations.
                for (int cltnumber = 0; cltnumber < classDeclarationCount; cltnumber++)
                {
                    ITypeDeclaration declaration = tlDictionary[cltnumber];
                    if (!projectFiles.ContainsKey(declaration.ProjectFile))
                    {

                        INamespaceDeclaration nsDeclaration =
                            declaration.NamespaceDeclaration;
                        // Walks from the innermost namespace declaration outward, so the using
                        // directives at every nesting level are searched with baseClass as
                        // context.
                        while (nsDeclaration != null)
                        {
                            PopulateIdentifiersFromUsing(declaration.ProjectFile,
                                nsDeclaration.Using, baseClass);
                            nsDeclaration = nsDeclaration.ParentNamespaceDeclaration;
                        }

                        projectFiles.Add(declaration.ProjectFile, 0);
                    }
                }

                // Forces a full collection after each class, so memory from one class's search is
                // reclaimed before the next class is searched.
                System.GC.Collect();

                // _stop is checked only once per class, so a class already started is finished
                // first. Returning here also skips the assembly attributes, the later passes and
                // the Done call on the progress monitor.
                if (_stop)
                {
                    return;
                }
            }

            if (assemblyAttributes != null)
            {

                // Each value is cast to AttributeSectionCollection. Passing null as the member
                // means hits found in assembly attributes are recorded with no owning member.
                IDictionaryEnumerator attributes = assemblyAttributes.GetEnumerator();
                while (attributes.MoveNext())
                {
                    AttributeSectionCollection asCollection =
                        (AttributeSectionCollection) attributes.Value;

                    PopulateIdentifiersFromAttributes(null, asCollection);
                }
            }

            //clear HashTable for disposing in Garbage Collector
            projectFiles.Clear();
            projectFiles = null;

            // The second pass repeats the skip test and calls the two-argument overload for each
            // collected class.
            if (_isAttribute)
            {
                for (int i = 0; i < classesCount; i++)
                {
                    if (_pm != null)
                    {
                        _pm.Worked(worked++);
                    }

                    IClassBase baseClass = allClasses[i];//here we get typrs for skip
                    if (_typesToSkip != null && _typesToSkip.Count > 0)
                    {
                        if (_typesToSkip.Contains(baseClass))
                        {
                            continue;
                        }
                    }

                    PopulateIdentifiersFromType(baseClass, true);

                    System.GC.Collect();
                }
            }

            // Checked again before delegates and enums; a stop raised during the attribute or
            // second pass is only noticed here.
            if (_stop)
            {
                return;
            }
            // Delegates are searched without consulting _typesToSkip.
            if (notAllInnerTypes.Count > 0)
            {

                classesCount = notAllInnerTypes.Count;
                for (int i = 0; i < classesCount; i++)
                {
                    if (_pm != null)
                    {
                        _pm.Worked(worked++);
                    }

                    IClassBase baseClass = notAllInnerTypes[i];
                    PopulateIdentifiersFromType(baseClass);

                    System.GC.Collect();
                }
            }

            // For attribute-derived types, the attributes on each collected enum and on each of
            // its members are searched. Entries that are not enums still advance the progress
            // count but are otherwise ignored.
            if (_integratedTypeAddressable)
            {
                if (allAttributes.Count > 0)
                {
                    classesCount = allAttributes.Count;
                    for (int i = 0; i < classesCount; i++)
                    {
                        if (_pm != null)
                        {
                            _pm.Worked(worked++);
                        }

                        IEnum currEnum = allAttributes[i] as IEnum;
                        if (currEnum != null)
                        {
                            PopulateIdentifiersFromAttributes(currEnum,
                                currEnum.Attributes);

                            EnumMemberCollection members =
                                currEnum.Members;
                            int count = members.Count;
                            for (int j = 0; j < count; j++)
                            {
                                IEnumMember curEnumMember = members[j];
                                PopulateIdentifiersFromAttributes(curEnumMember,
                                    curEnumMember.Attributes);
                            }
                        }

                        System.GC.Collect();
                    }
                }
            }

            // Done is reached only when no stop ended the run early.
            if (_pm != null)
            {
                _pm.Done();
            }
        }
        #endregion

        #region PopulateIdentifiersFromHyperSearch
        /// <summary>
        /// Adds the declarations of the current type, its constructors,
        /// its destructors and its type parameters.
        /// </summary>
        private void PopulateIdentifiersFromHyperSearch()
        {
            // Every declaration of the type, one per file for a partial type, is recorded with the
            // type as its member and no identifier. A declaration without an identifier is
            // skipped.
            TypeDeclarationListDictionary declarations = _currentType.TypeDeclarations;
            int count = declarations.Count;
            for (int i = 0; i < count; i++)
            {
                ITypeDeclaration declaration = declarations[i];
                if (declaration.DeclarationIdentifier != null)
                {
                    AddFoundRegion(_currentType, null,
                        declaration.DeclarationIdentifier.Region, declarations[i].ProjectFile);
                }
            }

            IClassInterface classInterface = _currentType as IClassInterface;
            if (classInterface != null)
            {
                string name = classInterface.Name;
                MethodCollection methods = classInterface.Methods;
                int methodCount = methods.Count;
                int nameLength = name.Length;
                for (int i = 0; i < methodCount; i++)
                {
                    IMethod method = methods[i];
                    if (method.IsConstructor)
                    {
                        // The language test uses the project of the file given to the constructor,
                        // not the constructor method's own file. In any other language,
                        // constructors are not recorded as hits.
                        if (_currentProjectFile.Project.Language == ProjectLanguage.CSharp)
                        {
                            AddFoundRegion(method, method.DeclarationIdentifier, null,
                                method.ProjectFile);
                        }
                    }

                    if (method.IsDestructor)
                    {
                        // Compares the type name with the destructor's name from its second
                        // character on, over the type name's length. For type "Node" and
                        // destructor "~Node", both sides read "Node", so the comparison returns 0
                        // and the region is recorded.
                        if (string.Compare(name, 0, method.Name, 1, nameLength,
                            _caseSensitive ? StringComparison.Ordinal :
                            StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            // The region is cloned before storing. Constructors instead pass their
                            // identifier, so their stored region is the identifier's own.
                            IRegion region = method.DeclarationIdentifier.Region.Clone();
                            AddFoundRegion(method, null, region, method.ProjectFile);
                        }
                    }
                }

                // Type parameters are searched only for class-like types, after constructors and
                // destructors.
                PopulateIdentifiersFromTypeParameters(classInterface);
            }
        }
        #endregion

        #region AddFoundRegion
        /// <summary>
        /// Stores a found region of the searched type
        /// </summary>
        /// <param name="member">member which contains the region</param>
        /// <param name="identifier">found identifier, its region is taken if set</param>
        /// <param name="region">found region</param>
        /// <param name="projectFile">file of the region</param>
        private void AddFoundRegion(object member, IIdentifier identifier,
            IRegion region, IProjectFile projectFile)
        {
            // One-element collection that becomes this hit's ProjectFileSortedRegions entry.
            RegionCollection regions = new RegionCollection(1);
            // An identifier's region replaces any region argument. Callers pass either an
            // identifier or a region, and with neither nothing is recorded.
            if (identifier != null)
            {
                region = identifier.Region;
            }

            if (region != null)
            {
                regions.Add(region);
                // In preview mode the first member recorded for a region is kept and a later hit
                // at the same region does not replace it. Any failure is logged and the search
                // carries on.
                if (_isSearchForPreview)
                {
                    try
                    {
                        if (!_memberRegionTable.ContainsKey(region))
                        {
                            _memberRegionTable.Add(region, member);
                        }
                    }
                    catch (Exception ex)
                    {
                        ((IHandledExceptionService)ServiceManager.Services.GetService(
                            typeof(IHandledExceptionService))).LogExceptionHandler(ex);
                    }
                }
            }

            // In identifier mode, a copy of the identifier is stored per region, with its parent
            // replaced by a copy when that parent is an expression or a return type. The clone's
            // Parent is not replaced for other parent kinds.
            if (_isSearchForIdentifiers && identifier != null)
            {
                try
                {
                    if (region != null)
                    {
                        if (!_memberIdentifierTable.ContainsKey(region))
                        {
                            IIdentifier clonedIdentifier = (IIdentifier)identifier.Clone();
                            if (identifier.Parent != null)
                            {
                                IExpression parentExpression = identifier.Parent as IExpression;
                                if (parentExpression != null)
                                {
                                    clonedIdentifier.Parent = (IExpression)parentExpression.Clone();
                                }
                                else
                                {
                                    IReturnType parentReturnType = identifier.Parent as IReturnType;
                                    if (parentReturnType != null)
                                    {
                                        clonedIdentifier.Parent = (IReturnType)parentReturnType.Clone();
                                    }
                                }
                            }

                            _memberIdentifierTable.Add(region, clonedIdentifier);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ((IHandledExceptionService)ServiceManager.Services.GetService(
                        typeof(IHandledExceptionService))).LogExceptionHandler(ex);
                }
            }

            if (region != null)
            {
                // In find-usage-only mode, a hit that is not a declaration is dropped without
                // being stored when it lies inside one of the type's own declarations in that
                // file. Any other such hit is stored but sets _stop, so Run ends after the current
                // class.
                if (_findUsageOnly)
                {
                    if (identifier == null || identifier.Type != IdentifierType.Declaration)
                    {
                        if (SearchSourceTypeDeclarationInside(_currentType, projectFile, region))
                        {
                            return;
                        }

                        _stop = true;
                    }
                }

                ProjectFileSortedRegions sortedRegions =
                    new ProjectFileSortedRegions(projectFile, regions);
                // Keyed by the file's full name in the collection shared with the base class; each
                // call adds one region.
                _projectFileRegions.Add(projectFile.FullName, sortedRegions);
            }
        }
        #endregion

        #region PopulateIdentifiersFromExpression
        /// <summary>
        /// Searches the type inside an expression
        /// </summary>
        /// <param name="expression">expression to search</param>
        protected override void PopulateIdentifiersFromExpression(IExpression expression)
        {
            // Forwards with no attribute, so an identifier that sits outside any member or type is
            // skipped by the overload.
            PopulateIdentifiersFromExpression(expression, (Attribute)null);
        }

        /// <summary>
        /// Searches the type inside an expression of an attribute
        /// </summary>
        /// <param name="expression">expression to search</param>
        /// <param name="attribute">attribute which contains the expression</param>
        protected override void PopulateIdentifiersFromExpression(IExpression expression,
            Attribute attribute)
        {
            if (expression != null)
            {
                IdentifierCollection identifiers = expression.Identifiers;
                int count = identifiers.Count;
                for (int i = 0; i < count; i++)
                {
                    IIdentifier identifier = identifiers[i];
                    // Only the exact searched name is matched here; the suffix form that
                    // IsSourceName accepts is not tried inside expressions.
                    if (_sourceName != null)
                    {
                        if (string.Equals(_sourceName, identifier.Name,
                            _caseSensitive ? StringComparison.Ordinal :
                            StringComparison.OrdinalIgnoreCase))
                        {
                            IType parentType = null;
                            IMember parentMember = expression.ParentMember;
                            // The enclosing type comes from the member's parent, or straight from
                            // the expression when it sits outside a member. With neither a type
                            // nor an attribute the identifier cannot be resolved and is skipped.
                            if (parentMember == null)
                            {
                                parentType = expression.ParentType;
                                if (parentType == null && attribute == null)
                                {
                                    continue;
                                }
                            }

                            if (parentType == null && parentMember != null)
                            {
                                parentType = parentMember.Parent;
                            }

                            if (parentType != null || attribute != null)
                            {
                                INamespaceDeclaration nsDeclaration = null;
                                // The namespace context is the enclosing type's declaration in
                                // this expression's file. For attribute expressions outside any
                                // type it falls back to the unit's first namespace declaration, or
                                // stays null when the unit has none.
                                if (parentType != null)
                                {
                                    nsDeclaration = parentType.TypeDeclarations[
                                        expression.ProjectFile.FullName].NamespaceDeclaration;
                                }
                                else if (expression.Unit != null)
                                {
                                    if (expression.Unit.NamespaceDeclarations != null)
                                    {
                                        if (expression.Unit.NamespaceDeclarations.Count > 0)
                                        {
                                            nsDeclaration = expression.Unit.NamespaceDeclarations[0];
                                        }
                                    }
                                }

                                TypeIdentifierResolver resolver = new TypeIdentifierResolver(
                                    nsDeclaration, parentType as IClassBase, _currentType);
                                if (resolver.ResolveIdentifierFromExpression(identifier, expression))
                                {
                                    // The member recorded is the enclosing member, which is null
                                    // for hits found outside members.
                                    AddFoundRegion(parentMember, identifier, null,
                                        expression.ProjectFile);
                                }
                            }
                        }
                    }
                }

                // Anonymous method bodies are searched as statements, which can lead back into
                // this method for the expressions inside them.
                if (expression.ExpressionType == ExpressionType.AnonymousMethod)
                {
                    IAnonymousMethod anonymousMethod = expression.AnonymousMethod;
                    if (anonymousMethod != null)
                    {
                        if (anonymousMethod.Block != null)
                        {
                            if (anonymousMethod.Block.Statements != null)
                            {
                                PopulateIdentifiersFromStatements(anonymousMethod.Block.Statements);
                            }
                        }
                    }
                }

                ExpressionCollection innerExpressions = expression.InnerExpressions;
                if (innerExpressions != null)
                {
                    if (innerExpressions.Count > 0)
                    {
                        // Inner expressions keep the same attribute, so nested parts of an
                        // attribute argument still get the namespace fallback above.
                        PopulateIdentifiersFromExpressions(innerExpressions, attribute);
                    }
                }
            }
        }
        #endregion

        #region PopulateIdentifiers
        /// <summary>
        /// Searches the type inside a list of identifiers
        /// </summary>
        /// <param name="projectFile">file of the identifiers</param>
        /// <param name="type">type which contains the identifiers</param>
        /// <param name="identifiers">identifiers to search</param>
        protected override void PopulateIdentifiers(IProjectFile projectFile,
            IClassBase type, IdentifierCollection identifiers)
        {
            if (identifiers == null)
            {
                return;
            }

            // Passed by reference across the loop, so the whole collection is bound at most once,
            // and only when some identifier's name matches.
            bool identifiersResolved = false;
            int count = identifiers.Count;
            for (int i = 0; i < count; i++)
            {
                IIdentifier identifier = identifiers[i];
                PopulateIdentifier(projectFile, type, identifiers, identifier,
                    ref identifiersResolved);
            }
        }

        private void PopulateIdentifier(IProjectFile projectFile, IClassBase type,
            IdentifierCollection identifiers, IIdentifier identifier,
            ref bool identifiersResolved)
        {
            // Identifiers with a non-matching name are skipped before any binding or resolver
            // work.
            if (IsSourceName(identifier.Name))
            {
                if (!identifiersResolved)
                {
                    // Binding covers the whole collection at once, so later matches in the same
                    // collection reuse the definitions set here.
                    IdentifierBinder.ResolveIdentifiers(projectFile, type, identifiers,
                        _caseSensitive);
                    identifiersResolved = true;
                }

                // The resolver needs a declaration of type in this file; its namespace declaration
                // supplies the using context.
                TypeIdentifierResolver resolver = new TypeIdentifierResolver(
                    type.TypeDeclarations[projectFile.FullName].NamespaceDeclaration,
                    type, _currentType);

                // A bound definition is tried first. If it is the searched type, the hit is
                // recorded. If it is a using member, the identifier is dropped without trying the
                // fallback below.
                if (identifier.Definition != null)
                {
                    if (resolver.IsSearchedIdentifier(identifier, _currentType))
                    {
                        AddFoundRegion(identifier.Parent as IType, identifier, null, projectFile);
                        return;
                    }

                    if (identifier.Definition is IUsingMember)
                    {
                        return;
                    }
                }

                // Identifiers with no definition, or bound to something other than the type or a
                // using member, get a second chance through the resolver's own lookup.
                if (resolver.ResolveIdentifier(identifier))
                {
                    AddFoundRegion(identifier.Parent as IType, identifier, null, projectFile);
                }
            }
        }

        /// <summary>
        /// Example: with _sourceName "MarkerAttribute", the name "MarkerAttribute" matches
        /// directly. The name "Marker" fails the direct test, but for an attribute-derived type it
        /// is formatted to "MarkerAttribute" and matches. A null _sourceName always gives false.
        /// </summary>
        private bool IsSourceName(string name)
        {
            if (_sourceName != null)
            {
                if (string.Equals(_sourceName, name,
                    _caseSensitive ? StringComparison.Ordinal :
                    StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            if (_integratedTypeAddressable)
            {
                if (_sourceName != null)
                {
                    return string.Equals(_sourceName,
                        string.Format(AttributeNameFormat, name),
                        _caseSensitive ? StringComparison.Ordinal :
                        StringComparison.OrdinalIgnoreCase);
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Searches the type inside a server tag
        /// </summary>
        /// <param name="projectFile">file of the tag</param>
        /// <param name="type">type which contains the tag</param>
        /// <param name="tag">tag to search</param>
        protected override void PopulateIdentifiers(IProjectFile projectFile,
            IClassBase type, IServerTag tag)
        {
            // Server tags are searched only when the type is a class.
            if (_currentType is IClass)
            {
                ITypeIdentifier typeIdentifier = tag.ReturnTypeDeclarationIdentifier;
                if (typeIdentifier != null && _sourceName != null)
                {
                    // The tag's type name is compared ignoring case, whatever the project's case
                    // setting.
                    if (string.Equals(_sourceName, tag.TypeName,
                        StringComparison.OrdinalIgnoreCase))
                    {
                        // A one-element collection lets the shared binder bind this single
                        // identifier.
                        IdentifierCollection identifiers = new IdentifierCollection(1);
                        identifiers.Add(typeIdentifier);
                        IdentifierBinder.ResolveIdentifiers(projectFile, type, identifiers,
                            _caseSensitive);

                        TypeIdentifierResolver resolver = new TypeIdentifierResolver(
                            type.TypeDeclarations[projectFile.FullName].NamespaceDeclaration,
                            type, _currentType);

                        // Unlike PopulateIdentifier, a bound identifier that is not the searched
                        // type is not retried through ResolveIdentifier.
                        if (typeIdentifier.Definition != null)
                        {
                            if (resolver.IsSearchedIdentifier(typeIdentifier, _currentType))
                            {
                                AddFoundRegion(typeIdentifier.Parent as IType, typeIdentifier,
                                    null, projectFile);
                            }
                        }
                        else if (resolver.ResolveIdentifier(typeIdentifier))
                        {
                            AddFoundRegion(typeIdentifier.Parent as IType, typeIdentifier,
                                null, projectFile);
                        }
                    }
                }
            }
        }
        #endregion

        #region ResolveClassModifier
        /// <summary>
        /// Resolves an modifier of the current class
        /// the result depends only on ONE modifier
        /// other modifiers will be ignored 
        /// </summary>
        /// <param name="classModifier">modifier to resolve</param>
        /// <param name="classObject">class of the modifier</param>
        /// <returns>resolved modifier</returns>
        public static MemberModifiers ResolveClassModifier(
            MemberModifiers classModifier, IClassBase classObject)
        {

            // Tests from widest to narrowest and returns the first level whose flags are all set.
            // Public|Internal gives Public, Protected|Internal gives Protected|Internal, and
            // Protected|Private gives Protected.
            if ((classModifier & MemberModifiers.Public) == MemberModifiers.Public)
            {
                return MemberModifiers.Public;
            }
            else if (
                (classModifier & (MemberModifiers.Internal | MemberModifiers.Protected))
                == (MemberModifiers.Internal | MemberModifiers.Protected))
            {
                return MemberModifiers.Internal | MemberModifiers.Protected;
            }
            else if (
                (classModifier & MemberModifiers.Protected) == MemberModifiers.Protected)
            {
                return MemberModifiers.Protected;
            }
            else if (
                (classModifier & MemberModifiers.Internal) == MemberModifiers.Internal)
            {
                return MemberModifiers.Internal;
            }
            else if (
                (classModifier & MemberModifiers.Private) == MemberModifiers.Private)
            {
                return MemberModifiers.Private;
            }
            else if (classObject.IsNestedType)
            {
                return MemberModifiers.Private;
            }

            return MemberModifiers.Internal;
        }
        #endregion

        #region CheckForAttributeType
        private bool CheckForAttributeType(IClassInterface currentClass,
            MemberModifiers classModifier, out MemberModifiers resolvedModifier)
        {
            if (currentClass == null)
            {
                resolvedModifier = MemberModifiers.Default;
                return false;
            }

            bool result = false;

            // Starts from classModifier and is narrowed member by member: constants, then static
            // fields, methods, properties, operators and events. A Default result from
            // ResolveModifier becomes Private.
            MemberModifiers confirmedModifier = classModifier;

            ConstantCollection constants = currentClass.Constants;
            int count = constants.Count;
            // Constants count without any static test; the other member kinds count only when
            // static.
            for (int i = 0; i < count;++i)
            {
                IConstant constant = constants[i];
                if (!result)
                {
                    result = true;
                }

                MemberModifiers currentModifier =
                    ResolveModifier(confirmedModifier, constant.Modifiers);
                if (currentModifier.Equals(MemberModifiers.Default))
                {
                    confirmedModifier = MemberModifiers.Private;
                }
                else
                {
                    confirmedModifier = currentModifier;
                }
            }

            FieldCollection fields = currentClass.Fields;
            count = fields.Count;
            for (int i = 0; i < count; ++i)
            {
                IField field = fields[i];
                if (field.IsStatic)
                {
                    if (!result)
                    {
                        result = true;
                    }

                    MemberModifiers currentModifier =
                        ResolveModifier(confirmedModifier, field.Modifiers);
                    if (currentModifier.Equals(MemberModifiers.Default))
                    {
                        confirmedModifier = MemberModifiers.Private;
                    }
                    else
                    {
                        confirmedModifier = currentModifier;
                    }
                }
            }

            MethodCollection methods = currentClass.Methods;
            count = methods.Count;
            for (int i = 0; i < count; ++i)
            {
                IMethod method = methods[i];
                if (method.IsStatic)
                {
                    if (!result)
                    {
                        result = true;
                    }

                    MemberModifiers currentModifier =
                        ResolveModifier(confirmedModifier, method.Modifiers);
                    if (currentModifier.Equals(MemberModifiers.Default))
                    {
                        confirmedModifier = MemberModifiers.Private;
                    }
                    else
                    {
                        confirmedModifier = currentModifier;
                    }
                }
            }

            PropertyCollection properties = currentClass.Properties;
            count = properties.Count;
            for (int i = 0; i < count; ++i)
            {
                IProperty property = properties[i];
                if (property.IsStatic)
                {
                    if (!result)
                    {
                        result = true;
                    }

                    MemberModifiers currentModifier =
                        ResolveModifier(confirmedModifier, property.Modifiers);
                    if (currentModifier.Equals(MemberModifiers.Default))
                    {
                        confirmedModifier = MemberModifiers.Private;
                    }
                    else
                    {
                        confirmedModifier = currentModifier;
                    }
                }
            }

            OperatorCollection operators = currentClass.Operators;
            count = operators.Count;
            for (int i = 0; i < count; ++i)
            {
                IOperator oprtr = operators[i];
                if (oprtr.IsStatic)
                {
                    if (!result)
                    {
                        result = true;
                    }

                    MemberModifiers currentModifier =
                        ResolveModifier(confirmedModifier, oprtr.Modifiers);
                    if (currentModifier.Equals(MemberModifiers.Default))
                    {
                        confirmedModifier = MemberModifiers.Private;
                    }
                    else
                    {
                        confirmedModifier = currentModifier;
                    }
                }
            }

            EventCollection events = currentClass.Events;
            count = events.Count;
            for (int i = 0; i < count; ++i)
            {
                IEvent currEvent = events[i];
                if (currEvent.IsStatic)
                {
                    if (!result)
                    {
                        result = true;
                    }

                    MemberModifiers currentModifier =
                        ResolveModifier(confirmedModifier, currEvent.Modifiers);
                    if (currentModifier.Equals(MemberModifiers.Default))
                    {
                        confirmedModifier = MemberModifiers.Private;
                    }
                    else
                    {
                        confirmedModifier = currentModifier;
                    }
                }
            }

            // With no qualifying member, result stays false and resolvedModifier equals the
            // classModifier passed in.
            resolvedModifier = confirmedModifier;
            return result;
        }
        #endregion

        /// <summary>
        /// Search type content as a type declaration inside pointed file
        /// </summary>
        /// <param name="type">pointed type</param>
        /// <param name="projectFile">pointed file</param>
        /// <param name="region">pointed region</param>
        /// <returns>true if the region lies inside a declaration of the type in the file</returns>
        private bool SearchSourceTypeDeclarationInside(IType type,
            IProjectFile projectFile, IRegion region)
        {
            // A null declaration list means the region cannot lie inside the type, so the result
            // is false.
            TypeDeclarationListDictionary tdList = type.TypeDeclarations;
            if (tdList != null)
            {
                int count = tdList.Count;
                for (int i = 0; i < count; i++)
                {
                    ITypeDeclaration currTD = tdList[i];
                    IProjectFile currFile = currTD.ProjectFile;

                    // Files are compared by reference, so only the same file object matches, and a
                    // null file on either side never matches.
                    if (currFile != null && projectFile != null &&
                        projectFile == currFile)
                    {
                        // The declaration's region is asked whether the hit region lies inside it;
                        // the first declaration that says so ends the search.
                        if (currTD.Region.IsInsideRegion(region))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
    }
}
