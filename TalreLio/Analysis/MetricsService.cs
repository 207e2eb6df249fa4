using System;
using System.Collections;
using System.Collections.Generic;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.CodeMetrics;

using TalreLio.Core.Services;

namespace Analysis
{
    /// <summary>
    /// Holds no fields of its own, so every public method starts from empty collections and caches
    /// and looks up the parser and project services afresh from ServiceManager.Services on each
    /// call.
    /// </summary>
    internal sealed class MetricsService : AbstractService
    {
        /// <summary>
        /// Walks every project of the currently open solution and every file of each project,
        /// adding a CodeMetricsItem for each file that ExclusionFilter.IsExcludedFile does not
        /// reject for the given file and project selection. The result is a new collection on every
        /// path, so with no open solution or no project list the caller gets an empty collection
        /// rather than null.
        /// </summary>
        public CodeMetricsCollection CollectProjectFileMetrics(FileCollection filesSelected, ProjectCollection projectSelected)
        {
            CodeMetricsCollection codeMetricsItems = new CodeMetricsCollection();

            IProjectService proj = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            // When no solution is open, the whole walk is skipped and the empty collection created
            // above is returned.
            ISolution solution = proj.CurrentOpenSolution;

            if ( solution != null)
            {
                ProjectListDictionary projs = solution.Projects;
                if (projs != null)
                {
                    // The project count is read once in the loop header, so the loop visits
                    // exactly the projects present when it starts.
                    for (int i = 0, count = projs.Count; i < count; ++i)
                    {
                        IProject project = projs[i];
                        // The wrapper is built once per project before its files are filtered and
                        // is shared by every item from that project; it is not cached across
                        // projects or across calls.
                        ProjectWrapper projWrapper = new ProjectWrapper(project);

                        ProjectFileListDictionary projFilesList = project.ProjectFiles;
                        if (projFilesList != null)
                        {
                            for (int j = 0, count2 = projFilesList.Count; j < count2; ++j)
                            {
                                IProjectFile projFile = projFilesList[j];
                                // The exclusion test sees both selections together, so whether a
                                // file counts depends on the chosen files and on the chosen
                                // projects, not on the file alone.
                                if (ExclusionFilter.IsExcludedFile(projFile, filesSelected, projectSelected) == false)
                                {
                                    CodeMetricsItem codeMetricsItem = new CodeMetricsItem(projWrapper, new FileWrapper(projFile));
                                    codeMetricsItems.Add(codeMetricsItem);
                                }
                            }
                        }
                    }
                }
            }

            return codeMetricsItems;
        }

        /// <summary>
        /// Produces one CodeMetricsItem per distinct source file that appears in the broken rules,
        /// in the order each file is first met in the list. For example, rules pointing at A, B and
        /// then A again yield two items, A then B. A rule is skipped when it has no file name, when
        /// its project name does not resolve in the open solution, or when that project has no file
        /// by that name.
        /// </summary>
        public CodeMetricsCollection CollectRuleFileMetrics(List<IRule> allBrokenRules)
        {
            CodeMetricsCollection codeMetricsItems = new CodeMetricsCollection();

            // Used only as a set of full file names already added; the values are always null.
            // With the default string comparer, names that differ only in letter case count as
            // different files.
            Dictionary<string, string> includedProjFiles = new Dictionary<string, string>();

            IProjectService proj = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            ISolution solution = proj.CurrentOpenSolution;

            // No open solution means no project can be resolved, so the rule list is not even read
            // and the result stays empty.
            if ( solution != null)
            {
                if (allBrokenRules != null)
                {
                    for (int i = 0; i < allBrokenRules.Count; ++i)
                    {
                        IRule rule = allBrokenRules[i];
                        string fileName = rule.GetFullFileName();
                        // Rules whose GetFullFileName gives null or an empty string carry no file
                        // and add nothing.
                        if (string.IsNullOrEmpty(fileName) == false)
                        {
                            if (includedProjFiles.ContainsKey(fileName) == false)
                            {
                                // The project is found by the name stored on the rule, not by
                                // searching for the file, so a file is only reported under the
                                // project the rule names.
                                IProject projContainingFile = solution.GetProjectByProjectName(rule.Project);
                                if (projContainingFile != null)
                                {
                                    ProjectWrapper projWrapper = new ProjectWrapper(projContainingFile);

                                    // The file is looked up through the project service by project
                                    // name and file name; a null result leaves the file
                                    // unrecorded.
                                    IProjectFile projFile = proj.GetProjectFileByFileName(projContainingFile.Name, fileName);
                                    if (projFile != null)
                                    {
                                        CodeMetricsItem codeMetricsItem = new CodeMetricsItem(projWrapper, new FileWrapper(projFile));
                                        codeMetricsItems.Add(codeMetricsItem);
                                        // The name is recorded only after an item was added, so a
                                        // rule whose project or file lookup failed does not block
                                        // a later rule for the same file from adding it.
                                        includedProjFiles.Add(fileName, null);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return codeMetricsItems;
        }

        /// <summary>
        /// Collects member metrics for classes that have a declaration in one of the given project
        /// files, using the same class, declaration and member filters as CollectMemberMetrics. It
        /// restricts by file membership in includedFiles rather than calling IsExcludedMember for
        /// each member. The list must not be null, because Contains is called on it for each
        /// declaration that has a project file and project.
        /// </summary>
        public MemberMetricsCollection CollectMemberMetricsForFiles(List<IProjectFile> includedFiles)
        {
            MemberMetricsCollection codeMetricsMembers = new MemberMetricsCollection();

            // Both tables live only for this call. projDictionary maps each IProject to one
            // ProjectWrapper and typeDictionary maps each class to one TypeWrapper, so all items
            // of a project or class share a wrapper. The Hashtable indexer returns null for a
            // missing key, and the lookups below use that to decide when to create one.
            Hashtable projDictionary = new Hashtable();
            Hashtable typeDictionary = new Hashtable();

            // The excluded attribute names are read once and passed to every attribute check
            // below, at class, project and member level.
            string[] excludedAttributes = ExclusionFilter.GetExcludedAttributeNames();
            string[] excludedRegions = ExclusionFilter.GetExcludedRegionNames();

            IParserService parser = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            IProjectService proj = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

            // Every class known to the parser is visited, whatever file it lives in; file
            // restrictions apply per declaration further down.
            ClassListDictionary classes = parser.Classes;
            for (int i = 0, count = classes.Count; i < count; ++i)
            {
                IClassInterface typeClass = classes[i];
                // For an entry that is not an IClass, the as cast passes null into
                // IsWebServiceClass.
                bool isWebServiceClass = ExclusionFilter.IsWebServiceClass(typeClass as IClass);
                if (isWebServiceClass == false)
                {
                    if (ExclusionFilter.HasExcludedAttribute(typeClass, excludedAttributes) == false)
                    {
                        // Deserialize and Cleanup are paired by this try/finally, so Cleanup runs
                        // for every class that passed the two class-level checks, even when a
                        // later filter or metric calculation throws.
                        try
                        {
                            // Declarations and members are read only after this call; the
                            // type-metrics methods below read TypeDeclarations without calling
                            // Deserialize.
                            typeClass.Deserialize();

                            TypeDeclarationListDictionary typeDeclarationList = typeClass.TypeDeclarations;
                            if (typeDeclarationList != null)
                            {
                                // A class may have several declarations. The loop stops at the
                                // break below after the first one that passes every check and has
                                // a non-null member list.
                                for (int j = 0, count2 = typeDeclarationList.Count; j < count2; ++j)
                                {
                                    ITypeDeclaration typeDeclaration = typeDeclarationList[j];
                                    ICompilationUnit unit = typeDeclaration.Unit;
                                    // The preprocessor regions come from the declaration's
                                    // compilation unit and are used both for the class-level
                                    // region test and for each member's region test in this file.
                                    PPRegionCollection ppRegions = unit.PPRegions;
                                    IProjectFile prjFile = typeDeclaration.ProjectFile;
                                    // Declarations without a project file or owning project are
                                    // skipped, since the filters below need both.
                                    if ((prjFile != null) && (prjFile.Project != null))
                                    {
                                        // Only declarations located in one of the caller's files
                                        // are considered.
                                        if (includedFiles.Contains(prjFile) == true)
                                        {
                                            IProject prj = prjFile.Project;

                                            if (ExclusionFilter.HasExcludedAttribute(prj, excludedAttributes) == false)
                                            {
                                                if (ExclusionFilter.IsDesignerFile(prjFile) == false)
                                                {
                                                    // The class-level region test uses this
                                                    // declaration's file name and its unit's regions, so
                                                    // a class can pass through one declaration even if
                                                    // another of its declarations is excluded.
                                                    if (ExclusionFilter.IsInExcludedRegion(typeClass, prjFile.FullName, ppRegions) == false)
                                                    {
                                                        INamespaceDeclaration nsp = typeDeclaration.NamespaceDeclaration;
                                                        bool isCaseSensitive = prjFile.Project.CaseSensitive;

                                                        IAmbience ambience = AmbienceService.CurrentAmbience(prjFile);
                                                        // The type name is the class display name followed
                                                        // by its type parameters as converted by the file's
                                                        // ambience; with no ambience it stays empty.
                                                        string typeName = string.Empty;
                                                        if (ambience != null)
                                                        {
                                                            typeName = string.Concat(typeClass.DisplayName, ambience.Convert(typeClass.TypeParameters));
                                                        }

                                                        // Members are read from the class as a whole, not
                                                        // from this declaration, and because of the break
                                                        // below they are processed once, attributed to this
                                                        // declaration's file, namespace and regions.
                                                        MemberCollection members = typeClass.InnerMembers;
                                                        if (members != null)
                                                        {
                                                            // The TypeWrapper is built with the file of the
                                                            // first accepted declaration and reused for every
                                                            // item of this class in this call.
                                                            TypeWrapper typeWrapper = (TypeWrapper)typeDictionary[typeClass];
                                                            if (typeWrapper == null)
                                                            {
                                                                typeWrapper = new TypeWrapper(typeClass, prjFile);
                                                                typeDictionary.Add(typeClass, typeWrapper);
                                                            }

                                                            // The project wrapper is shared by all classes of
                                                            // the same project within this call.
                                                            ProjectWrapper projWrap = (ProjectWrapper)projDictionary[prj];
                                                            if (projWrap == null)
                                                            {
                                                                projWrap = new ProjectWrapper(prj);
                                                                projDictionary.Add(prj, projWrap);
                                                            }

                                                            // The member count is kept so that, after the loop,
                                                            // a class with no members at all can still be
                                                            // recorded.
                                                            int counter = members.Count;
                                                            for (int k = 0; k < counter; ++k)
                                                            {
                                                                IMember member = members[k];

                                                                // Only properties, methods and events produce
                                                                // metrics; every other member kind is passed over.
                                                                if ((member is IPropertyBase) || (member is IMethod) || (member is IEvent))
                                                                {
                                                                    // For properties and events the cast yields null,
                                                                    // which is what IsWebMethod receives for them.
                                                                    if (ExclusionFilter.IsWebMethod((member as IMethod)) == false)
                                                                    {
                                                                        if (ExclusionFilter.HasExcludedAttribute(member, excludedAttributes) == false)
                                                                        {
                                                                            // Each member is tested against the same file name
                                                                            // and region collection as its class.
                                                                            if (ExclusionFilter.IsInExcludedRegion(member, prjFile.FullName, ppRegions) == false)
                                                                            {
                                                                                if ((member is IMethod) == true)
                                                                                {
                                                                                    // In a Visual Basic project, a method named Select
                                                                                    // in any letter case is skipped entirely, and
                                                                                    // continue moves straight to the next member. For
                                                                                    // example, select and SELECT are both skipped there,
                                                                                    // while a C# method named Select is kept.
                                                                                    if ((prjFile.Project != null) && (prjFile.Project.Language == ProjectLanguage.VisualBasic))
                                                                                    {
                                                                                        if (string.Compare(member.Name, "Select", StringComparison.OrdinalIgnoreCase) == 0)
                                                                                        {
                                                                                            continue;
                                                                                        }
                                                                                    }
                                                                                }

                                                                                // AddClassDataItem reads nsp.FullyQualifiedName for
                                                                                // every item, so members of a declaration without a
                                                                                // namespace declaration produce no item.
                                                                                if (nsp != null)
                                                                                {
                                                                                    this.AddClassDataItem(codeMetricsMembers, prjFile, nsp, typeName, member, 0, typeWrapper, projWrap);
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }

                                                            // A class with zero members yields one placeholder
                                                            // item with a null member and zero metrics, so it
                                                            // still appears. A class whose members all existed
                                                            // but were filtered out yields nothing.
                                                            if ((counter == 0) && (nsp != null))
                                                            {
                                                                this.AddClassDataItem(codeMetricsMembers, prjFile, nsp, typeName, null, 0, typeWrapper, projWrap);
                                                            }

                                                            // Reached only when the member list was non-null; if
                                                            // it was null, the loop moves on to the next
                                                            // declaration of the same class.
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        finally
                        {
                            // Runs whether the class produced items, was skipped at declaration
                            // level, or failed with an exception.
                            typeClass.Cleanup();
                        }
                    }
                }
            }

            return codeMetricsMembers;
        }

        /// <summary>
        /// Same walk as CollectMemberMetricsForFiles, but the file and project selection is applied
        /// per member through IsExcludedMember instead of per declaration. The first declaration
        /// that passes the project, designer and region checks is therefore chosen without regard
        /// to the selection. Whether its members are reported then depends on the member filter.
        /// </summary>
        public MemberMetricsCollection CollectMemberMetrics(FileCollection filesSelected, ProjectCollection projectSelected)
        {
            Hashtable projDictionary = new Hashtable();
            Hashtable typeDictionary = new Hashtable();

            string[] excludedAttributes = ExclusionFilter.GetExcludedAttributeNames();
            // Read alongside the attribute names; the region checks below work from each unit's
            // PPRegions.
            string[] excludedRegions = ExclusionFilter.GetExcludedRegionNames();

            MemberMetricsCollection codeMetricsMembers = new MemberMetricsCollection();

            IParserService parser = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            IProjectService proj = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

            ClassListDictionary classes = parser.Classes;
            for (int i = 0, count = classes.Count; i < count; ++i)
            {
                IClassInterface typeClass = classes[i];
                bool isWebServiceClass = ExclusionFilter.IsWebServiceClass(typeClass as IClass);
                if (isWebServiceClass == false)
                {
                    if (ExclusionFilter.HasExcludedAttribute(typeClass, excludedAttributes) == false)
                    {
                        try
                        {
                            // Declarations and members are read only after this call, and the
                            // finally block below undoes it with Cleanup.
                            typeClass.Deserialize();

                            TypeDeclarationListDictionary typeDeclarationList = typeClass.TypeDeclarations;

                            if (typeDeclarationList != null)
                            {
                                for (int j = 0, count2 = typeDeclarationList.Count; j < count2; ++j)
                                {
                                    ITypeDeclaration typeDeclaration = typeDeclarationList[j];
                                    ICompilationUnit unit = typeDeclaration.Unit;
                                    // The regions of this declaration's unit govern both the
                                    // class-level and the member-level region tests.
                                    PPRegionCollection ppRegions = unit.PPRegions;
                                    IProjectFile prjFile = typeDeclaration.ProjectFile;
                                    if ((prjFile != null) && (prjFile.Project != null))
                                    {
                                        IProject prj = prjFile.Project;

                                        if (ExclusionFilter.HasExcludedAttribute(prj, excludedAttributes) == false)
                                        {
                                            if (ExclusionFilter.IsDesignerFile(prjFile) == false)
                                            {
                                                if (ExclusionFilter.IsInExcludedRegion(typeClass, prjFile.FullName, ppRegions) == false)
                                                {
                                                    INamespaceDeclaration nsp = typeDeclaration.NamespaceDeclaration;
                                                    bool isCaseSensitive = prjFile.Project.CaseSensitive;

                                                    IAmbience ambience = AmbienceService.CurrentAmbience(prjFile);
                                                    string typeName = string.Empty;
                                                    if (ambience != null)
                                                    {
                                                        // Built the same way as in the file-list variant:
                                                        // display name plus converted type parameters, or
                                                        // empty without an ambience.
                                                        typeName = string.Concat(typeClass.DisplayName, ambience.Convert(typeClass.TypeParameters));
                                                    }

                                                    MemberCollection members = typeClass.InnerMembers;
                                                    if (members != null)
                                                    {
                                                        // Wrappers are cached per class and per project for
                                                        // this call only, as in the file-list variant.
                                                        TypeWrapper typeWrapper = (TypeWrapper)typeDictionary[typeClass];
                                                        if (typeWrapper == null)
                                                        {
                                                            typeWrapper = new TypeWrapper(typeClass, prjFile);
                                                            typeDictionary.Add(typeClass, typeWrapper);
                                                        }

                                                        ProjectWrapper projWrap = (ProjectWrapper)projDictionary[prj];
                                                        if (projWrap == null)
                                                        {
                                                            projWrap = new ProjectWrapper(prj);
                                                            projDictionary.Add(prj, projWrap);
                                                        }

                                                        int counter = members.Count;
                                                        for (int k = 0; k < counter; ++k)
                                                        {
                                                            IMember member = members[k];
                                                            // The selection check comes first, so members
                                                            // outside the chosen files or projects are dropped
                                                            // before any kind, attribute or region test.
                                                            if (ExclusionFilter.IsExcludedMember(member, filesSelected, projectSelected) == false)
                                                            {
                                                                if ((member is IPropertyBase) || (member is IMethod) || (member is IEvent))
                                                                {
                                                                    if (ExclusionFilter.IsWebMethod((member as IMethod)) == false)
                                                                    {
                                                                        if (ExclusionFilter.HasExcludedAttribute(member, excludedAttributes) == false)
                                                                        {
                                                                            if (ExclusionFilter.IsInExcludedRegion(member, prjFile.FullName, ppRegions) == false)
                                                                            {
                                                                                if ((member is IMethod) == true)
                                                                                {
                                                                                    if ((prjFile.Project != null) && (prjFile.Project.Language == ProjectLanguage.VisualBasic))
                                                                                    {
                                                                                        // Same Visual Basic rule as in the file-list
                                                                                        // variant: a method named Select in any case is
                                                                                        // skipped.
                                                                                        if (string.Compare(member.Name, "Select", StringComparison.OrdinalIgnoreCase) == 0)
                                                                                        {
                                                                                            continue;
                                                                                        }
                                                                                    }
                                                                                }

                                                                                if (nsp != null)
                                                                                {
                                                                                    this.AddClassDataItem(codeMetricsMembers, prjFile, nsp, typeName, member, 0, typeWrapper, projWrap);
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }

                                                        // The empty-class placeholder does not go through
                                                        // IsExcludedMember, so a class with no members is
                                                        // recorded whenever its chosen declaration passed
                                                        // the declaration-level checks.
                                                        if ((counter == 0) && (nsp != null))
                                                        {
                                                            this.AddClassDataItem(codeMetricsMembers, prjFile, nsp, typeName, null, 0, typeWrapper, projWrap);
                                                        }

                                                        // At most one declaration per class is processed; a
                                                        // null member list lets the loop try the next
                                                        // declaration.
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        finally
                        {
                            typeClass.Cleanup();
                        }
                    }
                }
            }

            return codeMetricsMembers;
        }

        /// <summary>
        /// Produces at most one TypeMetricsItem per class, taken from the first declaration whose
        /// file is in includedFiles and that passes the project attribute, designer file and region
        /// checks. Each item carries the shared project wrapper, the namespace name, a wrapper for
        /// the class and the class's depth of inheritance. Unlike the member walks, this method
        /// neither deserializes nor cleans up classes.
        /// </summary>
        public TypeMetricsCollection CollectTypeMetricsForFiles(List<IProjectFile> includedFiles)
        {
            TypeMetricsCollection codeMetricsTypes = new TypeMetricsCollection();

            // Maps each IProject to one ProjectWrapper for the length of this call, so types of
            // the same project share it.
            Hashtable projDictionary = new Hashtable();

            string[] excludedAttributes = ExclusionFilter.GetExcludedAttributeNames();
            string[] excludedRegions = ExclusionFilter.GetExcludedRegionNames();

            IParserService parser = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            IProjectService proj = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

            ClassListDictionary classes = parser.Classes;
            for (int i = 0, count = classes.Count; i < count; ++i)
            {
                IClassInterface typeClass = classes[i];
                // Reset for every class; they only keep a value between declarations of the same
                // class, and the break below means that happens at most once.
                TypeWrapper typeWrapper = null;
                ProjectWrapper projWrap = null;

                bool isWebServiceClass = ExclusionFilter.IsWebServiceClass(typeClass as IClass);
                if (isWebServiceClass == false)
                {
                    if (ExclusionFilter.HasExcludedAttribute(typeClass, excludedAttributes) == false)
                    {
                        TypeDeclarationListDictionary typeDeclarationList = typeClass.TypeDeclarations;
                        if (typeDeclarationList != null)
                        {
                            for (int j = 0, count2 = typeDeclarationList.Count; j < count2; ++j)
                            {
                                ITypeDeclaration typeDeclaration = typeDeclarationList[j];
                                ICompilationUnit unit = typeDeclaration.Unit;
                                PPRegionCollection ppRegions = unit.PPRegions;
                                IProjectFile prjFile = typeDeclaration.ProjectFile;
                                // Only declarations located in one of the caller's files are
                                // considered.
                                if (includedFiles.Contains(prjFile) == true)
                                {
                                    if ((prjFile != null) && (prjFile.Project != null))
                                    {
                                        IProject prj = prjFile.Project;

                                        if (ExclusionFilter.HasExcludedAttribute(prj, excludedAttributes) == false)
                                        {
                                            if (ExclusionFilter.IsDesignerFile(prjFile) == false)
                                            {
                                                // The region test uses this declaration's file and
                                                // unit regions, so which declaration is chosen can
                                                // depend on where the excluded regions lie.
                                                if (ExclusionFilter.IsInExcludedRegion(typeClass, prjFile.FullName, ppRegions) == false)
                                                {
                                                    INamespaceDeclaration nsp = typeDeclaration.NamespaceDeclaration;
                                                    bool isCaseSensitive = prjFile.Project.CaseSensitive;

                                                    IAmbience ambience = AmbienceService.CurrentAmbience(prjFile);
                                                    string typeName = string.Empty;
                                                    if (ambience != null)
                                                    {
                                                        typeName = string.Concat(typeClass.DisplayName, ambience.Convert(typeClass.TypeParameters));
                                                    }

                                                    // The type wrapper is not cached across classes
                                                    // here; each class gets its own, built with the file
                                                    // of its chosen declaration.
                                                    if (typeWrapper == null)
                                                    {
                                                        typeWrapper = new TypeWrapper(typeClass, prjFile);
                                                    }

                                                    // The project wrapper comes from the per-call table,
                                                    // so every type of one project points at the same
                                                    // wrapper.
                                                    if (projWrap == null)
                                                    {
                                                        projWrap = (ProjectWrapper)projDictionary[prj];
                                                        if (projWrap == null)
                                                        {
                                                            projWrap = new ProjectWrapper(prj);
                                                            projDictionary.Add(prj, projWrap);
                                                        }
                                                    }

                                                    // A declaration with no namespace declaration is
                                                    // reported with an empty namespace name.
                                                    codeMetricsTypes.Add(
                                                        new TypeMetricsItem(
                                                            projWrap,
                                                            (nsp != null) ? nsp.FullyQualifiedName : string.Empty,
                                                            typeWrapper,
                                                            typeClass.CalculateDepthOfInheritance(false)));

                                                    // Ends the declaration loop after the first item, so
                                                    // a class declared in several included files is
                                                    // reported once.
                                                    break;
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

            return codeMetricsTypes;
        }

        /// <summary>
        /// Selection-based counterpart of CollectTypeMetricsForFiles: each declaration's file is
        /// tested with IsExcludedFile against the chosen files and projects, and the first
        /// declaration that passes that test and the remaining checks supplies the single item for
        /// its class.
        /// </summary>
        public TypeMetricsCollection CollectTypeMetrics(FileCollection filesSelected, ProjectCollection projectSelected)
        {
            Hashtable projDictionary = new Hashtable();

            string[] excludedAttributes = ExclusionFilter.GetExcludedAttributeNames();
            string[] excludedRegions = ExclusionFilter.GetExcludedRegionNames();

            TypeMetricsCollection codeMetricsTypes = new TypeMetricsCollection();

            IParserService parser = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            IProjectService proj = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

            ClassListDictionary classes = parser.Classes;
            for (int i = 0, count = classes.Count; i < count; ++i)
            {
                IClassInterface typeClass = classes[i];
                TypeWrapper typeWrapper = null;
                ProjectWrapper projWrap = null;

                bool isWebServiceClass = ExclusionFilter.IsWebServiceClass(typeClass as IClass);
                if (isWebServiceClass == false)
                {
                    if (ExclusionFilter.HasExcludedAttribute(typeClass, excludedAttributes) == false)
                    {
                        TypeDeclarationListDictionary typeDeclarationList = typeClass.TypeDeclarations;
                        if (typeDeclarationList != null)
                        {
                            for (int j = 0, count2 = typeDeclarationList.Count; j < count2; ++j)
                            {
                                ITypeDeclaration typeDeclaration = typeDeclarationList[j];
                                ICompilationUnit unit = typeDeclaration.Unit;
                                PPRegionCollection ppRegions = unit.PPRegions;
                                IProjectFile prjFile = typeDeclaration.ProjectFile;
                                // The file selection is applied per declaration, so a class is
                                // reported when any one of its declarations lies in a selected
                                // file and passes the other checks.
                                if (ExclusionFilter.IsExcludedFile(prjFile, filesSelected, projectSelected) == false)
                                {
                                    if ((prjFile != null) && (prjFile.Project != null))
                                    {
                                        IProject prj = prjFile.Project;

                                        if (ExclusionFilter.HasExcludedAttribute(prj, excludedAttributes) == false)
                                        {
                                            if (ExclusionFilter.IsDesignerFile(prjFile) == false)
                                            {
                                                if (ExclusionFilter.IsInExcludedRegion(typeClass, prjFile.FullName, ppRegions) == false)
                                                {
                                                    INamespaceDeclaration nsp = typeDeclaration.NamespaceDeclaration;
                                                    bool isCaseSensitive = prjFile.Project.CaseSensitive;

                                                    IAmbience ambience = AmbienceService.CurrentAmbience(prjFile);
                                                    string typeName = string.Empty;
                                                    if (ambience != null)
                                                    {
                                                        typeName = string.Concat(typeClass.DisplayName, ambience.Convert(typeClass.TypeParameters));
                                                    }

                                                    if (typeWrapper == null)
                                                    {
                                                        typeWrapper = new TypeWrapper(typeClass, prjFile);
                                                    }

                                                    if (projWrap == null)
                                                    {
                                                        projWrap = (ProjectWrapper)projDictionary[prj];
                                                        if (projWrap == null)
                                                        {
                                                            projWrap = new ProjectWrapper(prj);
                                                            projDictionary.Add(prj, projWrap);
                                                        }
                                                    }

                                                    // Depth of inheritance is computed once per reported
                                                    // class, with false as its argument; a missing
                                                    // namespace declaration again gives an empty
                                                    // namespace name rather than skipping the type.
                                                    codeMetricsTypes.Add(
                                                        new TypeMetricsItem(
                                                            projWrap,
                                                            (nsp != null) ? nsp.FullyQualifiedName : string.Empty,
                                                            typeWrapper,
                                                            typeClass.CalculateDepthOfInheritance(false)));

                                                    // At most one item per class, from the first
                                                    // declaration that got this far.
                                                    break;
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

            return codeMetricsTypes;
        }

        /// <summary>
        /// Adds the metric items for one member, or one placeholder item when member is null.
        /// Methods give one item. Properties and events give one item per accessor block that
        /// qualifies, or a single default item when they have no accessor blocks at all. For
        /// bodies, complexity is 1 plus CalculateCCInAnonymousMethods plus CalculateCC of the
        /// block. Nesting depth and local count come from the two calculators below. nsp must be
        /// non-null, because every branch reads nsp.FullyQualifiedName; both callers check it.
        /// </summary>
        private void AddClassDataItem(MemberMetricsCollection codeMetricsMembers,
                    IProjectFile projFile,
                    INamespaceDeclaration nsp,
                    string typeName,
                    IMember member,
                    int fileIndex,
                    TypeWrapper typeWrapper,
                    ProjectWrapper projWrap)
        {
            AmbienceReflectionDecorator ambience = AmbienceService.CurrentAmbience(projFile);

            // A null member is the empty-class placeholder passed by the member walks and is
            // handled in the final else.
            if (member != null)
            {
                MemberWrapper wrap = new MemberWrapper(member);

                IMethod method = member as IMethod;
                if (method != null)
                {
                    // A method with a body gets measured metrics; a method without one falls to
                    // the fixed defaults below.
                    if (method.Block != null)
                    {
                        // For example, a body where CalculateCCInAnonymousMethods gives 1 and
                        // CalculateCC gives 3 is recorded with complexity 1 + 1 + 3 = 5.
                        int complexityCount = 1 + method.Block.CalculateCCInAnonymousMethods();
                        codeMetricsMembers.Add(new MemberMetricsItem(
                                projWrap,
                                nsp.FullyQualifiedName,
                                typeWrapper,
                                wrap,
                                complexityCount + method.Block.CalculateCC(),
                                method.CalculateLinesOfCode(),
                                CalculateNestingDepth(method.Block.Statements),
                                CalculateLocalVarsCount(method, method.Block.Region)));
                    }
                    else
                    {
                        // A bodiless method is recorded with complexity 1, its own line count, and
                        // zero nesting depth and locals.
                        codeMetricsMembers.Add(new MemberMetricsItem(
                                projWrap,
                                nsp.FullyQualifiedName,
                                typeWrapper,
                                wrap,
                                1, // complexity
                                method.CalculateLinesOfCode(),
                                0,
                                0));
                    }
                }
                else
                {
                    IPropertyBase propMember = member as IPropertyBase;
                    if (propMember != null)
                    {
                        // A property with at least one accessor block is measured per block, so a
                        // property with both a get and a set block can produce two items that
                        // share one member wrapper.
                        if ((propMember.GetBlock != null) || (propMember.SetBlock != null))
                        {
                            if (propMember.GetBlock != null)
                            {
                                // A getter is measured only when the property has a return type;
                                // otherwise it produces no item.
                                if (propMember.ReturnType != null)
                                {
                                    int complexityCount = 1 + propMember.GetBlock.CalculateCCInAnonymousMethods();
                                    codeMetricsMembers.Add(new MemberMetricsItem(
                                            projWrap,
                                            nsp.FullyQualifiedName,
                                            typeWrapper,
                                            wrap,
                                            complexityCount + propMember.GetBlock.CalculateCC(),
                                            propMember.GetBlock.CalculateLinesOfCode(),
                                            CalculateNestingDepth(propMember.GetBlock.Statements),
                                            CalculateLocalVarsCount(propMember, propMember.GetBlock.Region)));
                                }
                            }

                            if (propMember.SetBlock != null)
                            {
                                // A setter is measured when the property has at least one
                                // parameter, or otherwise when it has a return type. For example,
                                // a property with one parameter is measured even without a return
                                // type, while one with neither produces no setter item.
                                if ((propMember.Parameters != null) && (propMember.Parameters.Count > 0))
                                {
                                    int complexityCount = 1 + propMember.SetBlock.CalculateCCInAnonymousMethods();
                                    codeMetricsMembers.Add(new MemberMetricsItem(
                                            projWrap,
                                            nsp.FullyQualifiedName,
                                            typeWrapper,
                                            wrap,
                                            complexityCount + propMember.SetBlock.CalculateCC(),
                                            propMember.SetBlock.CalculateLinesOfCode(),
                                            CalculateNestingDepth(propMember.SetBlock.Statements),
                                            CalculateLocalVarsCount(propMember, propMember.SetBlock.Region)));
                                }
                                else if (propMember.ReturnType != null)
                                {
                                    int complexityCount = 1 + propMember.SetBlock.CalculateCCInAnonymousMethods();
                                    codeMetricsMembers.Add(new MemberMetricsItem(
                                            projWrap,
                                            nsp.FullyQualifiedName,
                                            typeWrapper,
                                            wrap,
                                            complexityCount + propMember.SetBlock.CalculateCC(),
                                            propMember.SetBlock.CalculateLinesOfCode(),
                                            CalculateNestingDepth(propMember.SetBlock.Statements),
                                            CalculateLocalVarsCount(propMember, propMember.SetBlock.Region)));
                                }
                            }
                        }
                        else
                        {
                            // A property without accessor blocks gives a single item with
                            // complexity 1 and the property's own line count, but only when it has
                            // a return type.
                            if (propMember.ReturnType != null)
                            {
                                codeMetricsMembers.Add(new MemberMetricsItem(
                                            projWrap,
                                            nsp.FullyQualifiedName,
                                            typeWrapper,
                                            wrap,
                                            1, // complexity
                                            propMember.CalculateLinesOfCode(),
                                            0,
                                            0));
                            }
                        }
                    }
                    else
                    {
                        IEvent eventItem = member as IEvent;
                        if (eventItem != null)
                        {
                            // Events follow the property pattern: one item for the add block and
                            // one for the remove block, each only when the event has a return
                            // type.
                            if ((eventItem.AddBlock != null) || (eventItem.RemoveBlock != null))
                            {
                                if (eventItem.AddBlock != null)
                                {
                                    if (eventItem.ReturnType != null)
                                    {
                                        int complexityCount = 1 + eventItem.AddBlock.CalculateCCInAnonymousMethods();
                                        codeMetricsMembers.Add(new MemberMetricsItem(
                                                projWrap,
                                                nsp.FullyQualifiedName,
                                                typeWrapper,
                                                wrap,
                                                complexityCount + eventItem.AddBlock.CalculateCC(),
                                                eventItem.AddBlock.CalculateLinesOfCode(),
                                                CalculateNestingDepth(eventItem.AddBlock.Statements),
                                                CalculateLocalVarsCount(eventItem, eventItem.AddBlock.Region)));
                                    }
                                }

                                if (eventItem.RemoveBlock != null)
                                {
                                    if (eventItem.ReturnType != null)
                                    {
                                        int complexityCount = 1 + eventItem.RemoveBlock.CalculateCCInAnonymousMethods();
                                        codeMetricsMembers.Add(new MemberMetricsItem(
                                                projWrap,
                                                nsp.FullyQualifiedName,
                                                typeWrapper,
                                                wrap,
                                                complexityCount + eventItem.RemoveBlock.CalculateCC(),
                                                eventItem.RemoveBlock.CalculateLinesOfCode(),
                                                CalculateNestingDepth(eventItem.RemoveBlock.Statements),
                                                CalculateLocalVarsCount(eventItem, eventItem.RemoveBlock.Region)));
                                    }
                                }
                            }
                            else if (eventItem.ReturnType != null)
                            {
                                // An event with no accessor blocks is recorded with complexity 1
                                // and zero lines, nesting and locals, unlike a bodiless property,
                                // which keeps its line count.
                                codeMetricsMembers.Add(new MemberMetricsItem(
                                    projWrap,
                                    nsp.FullyQualifiedName,
                                    typeWrapper,
                                    wrap,
                                    1, // complexity
                                    0,
                                    0,
                                    0));
                            }
                        }
                    }
                }
            }
            else
            {
                // The placeholder has a null member wrapper and complexity 0, not the 1 used for
                // bodiless members, with all other metrics 0.
                codeMetricsMembers.Add(new MemberMetricsItem(
                        projWrap,
                        nsp.FullyQualifiedName,
                        typeWrapper,
                        null,
                        0, // complexity
                        0,
                        0,
                        0));
            }
        }

        private int CalculateCommentsCount()
        {
            int commentsCount = 0;

            return commentsCount;
        }

        /// <summary>
        /// Returns the sum of StQuantity over every statement in the tree, walking child statement
        /// collections recursively, rather than the deepest level reached. For example, two
        /// top-level statements with StQuantity 1 each, the first holding one child statement with
        /// StQuantity 1, give 1 + 1 + 1 = 3. A null collection gives 0.
        /// </summary>
        private int CalculateNestingDepth(StatementCollection statements)
        {
            int nestingDepth = 0;

            if (statements != null)
            {
                for (int j = 0, count2 = statements.Count; j < count2; ++j)
                {
                    IStatement statement = statements[j];
                    nestingDepth += statement.StQuantity;
                    if (statement != null)
                    {
                        if (statement.Statements != null)
                        {
                            // The recursion follows each statement's own Statements collection, so
                            // every nested level adds its statements to the same running total.
                            nestingDepth += CalculateNestingDepth(statement.Statements);
                        }
                    }
                }
            }

            return nestingDepth;
        }

        /// <summary>
        /// Counts the local constants and local variables of a routine whose region satisfies
        /// region.IsInsideRegion, so the count is limited to the given block. For example, a method
        /// with two variables and one constant all inside its block gives 3. A member that is not
        /// an IRoutine gives 0, and entries with no region are never counted.
        /// </summary>
        private int CalculateLocalVarsCount(IMember member, IRegion region)
        {
            int localVarsCount = 0;

            IRoutine method = member as IRoutine;
            if (method != null)
            {
                LocalConstantCollection localConsts = method.Constants;
                if (localConsts != null)
                {
                    for (int j = 0, count2 = localConsts.Count; j < count2; ++j)
                    {
                        ILocalConstant temp = localConsts[j];
                        if (temp.Region != null)
                        {
                            // Only entries inside the given region count, which keeps a property's
                            // getter and setter counts separate when both come from the same
                            // routine's lists.
                            if (region.IsInsideRegion(temp.Region) == true)
                            {
                                localVarsCount++;
                            }
                        }
                    }
                }

                // Variables are added to the same total as the constants above, so the result is
                // their combined count within the region.
                VariableCollection localVars = method.Variables;
                if (localVars != null)
                {
                    for (int j = 0, count2 = localVars.Count; j < count2; ++j)
                    {
                        IVariable temp = localVars[j];
                        if (temp.Region != null)
                        {
                            if (region.IsInsideRegion(temp.Region) == true)
                            {
                                localVarsCount++;
                            }
                        }
                    }
                }
            }

            return localVarsCount;
        }
    }
}
