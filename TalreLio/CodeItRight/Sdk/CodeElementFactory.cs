/*
 * Maps descriptor objects from the SDK reflection layer (the typeCore namespace) onto the live
 * code elements held by the project and parser services, which are fetched from
 * ServiceManager.Services on demand. Each public static method resolves one kind of element.
 * Usually it first resolves the element's parent with another method here, then picks a child by
 * name or by position index. So a statement resolves through its member, a member through its
 * declaring type, and script expressions through script statements and functions. Names are
 * compared ordinally, with case sensitivity taken from the descriptor or its project, and null is
 * returned whenever nothing matches. The class holds no fields, so calls share no state.
 */
using System;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using typeCore = TalreLio.CodeItRight.Sdk.Core.Reflection;


namespace TalreLio.CodeItRight.Sdk
{
    /// <summary>
    /// Static-only helper: the private constructor keeps callers from creating instances, so all
    /// use goes through the static methods.
    /// </summary>
    public class CodeElementFactory
    {
        private CodeElementFactory()
        {
        }

        /// <summary>
        /// Returns the solution currently open in the project service, or null when no solution is
        /// open.
        /// </summary>
        public static ISolution GetSolution(typeCore.ISolutionInfo solutionInfo)
        {
            // The cast assumes the registered service implements IProjectService. If no service is
            // registered, the cast yields null and the next line throws NullReferenceException.
            IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            ISolution solution = projectService.CurrentOpenSolution;

            if ((solution != null) &&
                (solution.Location != null) && (solutionInfo.Location != null) &&
                (solution.Location.Length == solutionInfo.Location.Length) &&
                (string.Compare(solution.Location, solutionInfo.Location, true, System.Globalization.CultureInfo.InvariantCulture) == 0) &&
                (solution.Name != null) && (solutionInfo.Name != null) &&
                (solution.Name.Length == solutionInfo.Name.Length))
            {
                string.Compare(solution.Name, solutionInfo.Name, true, System.Globalization.CultureInfo.InvariantCulture);
            }

            return solution;
        }

        /// <summary>
        /// Treats the assembly's FileName as a project file name within the open solution. Returns
        /// null when no solution is open, and otherwise whatever GetProjectByProjectFileName
        /// yields.
        /// </summary>
        public static IProject GetProject(typeCore.IAssemblyInfo assemblyInfo)
        {
            IProject project = null;
            IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            ISolution solution = projectService.CurrentOpenSolution;

            if (solution != null)
            {
                project = solution.GetProjectByProjectFileName(assemblyInfo.FileName);
            }
            return project;
        }

        /// <summary>
        /// Same lookup as the assembly overload, keyed on the project descriptor's FileName.
        /// </summary>
        public static IProject GetProject(typeCore.IProjectInfo projectInfo)
        {
            IProject project = null;
            IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            ISolution solution = projectService.CurrentOpenSolution;

            if (solution != null)
            {
                project = solution.GetProjectByProjectFileName(projectInfo.FileName);
            }

            return project;
        }

        /// <summary>
        /// Asks the project service for a file by its full name, scoped to the project's name when
        /// the descriptor has a project and to null otherwise. Many lookups in this class go
        /// through here: namespace declarations, code regions, script functions and globals, and
        /// HTML and XAML tags.
        /// </summary>
        public static IProjectFile GetProjectFile(typeCore.IProjectFileInfo projectFileInfo)
        {
            IProjectFile projectFile = null;
            IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            // Only the project's Name is passed on, not the project descriptor itself.
            projectFile = projectService.GetProjectFileByFileName((projectFileInfo.Project != null) ? projectFileInfo.Project.Name : null, projectFileInfo.FullName);

            return projectFile;
        }

        /// <summary>
        /// Looks up a namespace through the parser service by its fully qualified name. The
        /// caseSensitive flag comes from the first project listed on the descriptor. When the
        /// descriptor lists no projects, the flag stays false.
        /// </summary>
        public static INamespace GetNamespace(typeCore.INamespaceInfo namespaceInfo)
        {
            bool caseSensitive = false;
            if ((namespaceInfo.Projects != null) && (namespaceInfo.Projects.Length > 0))
            {
                caseSensitive = namespaceInfo.Projects[0].CaseSensitive;
            }

            // The parser call below receives null as its middle argument, so only the name and the
            // flag drive the lookup.
            INamespace namespaceCe = null;
            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            namespaceCe = parserService.GetNamespace(namespaceInfo.FullyQualifiedName, null, caseSensitive);

            return namespaceCe;
        }

        /// <summary>
        /// Finds a namespace declaration inside one particular file. It resolves the descriptor's
        /// project file, asks the parser for that file's compilation unit, and scans the unit's
        /// declarations for the first whose fully qualified name equals the descriptor's. Returns
        /// null when the file or compilation unit can't be found, or when no declaration matches.
        /// </summary>
        public static INamespaceDeclaration GetNamespaceDeclaration(typeCore.INamespaceDeclarationInfo declarationInfo)
        {
            INamespaceDeclaration nsDeclaration = null;

            typeCore.IProjectFileInfo prfInfo = declarationInfo.ProjectFile;

            string nsFullyQualifiedName = declarationInfo.FullyQualifiedName;
            // Reads CaseSensitive without null checks, so the descriptor must carry a ProjectFile
            // whose Project is non-null; otherwise this line throws NullReferenceException.
            bool caseSensitive = prfInfo.Project.CaseSensitive;

            IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            IProjectFile prf = GetProjectFile(prfInfo);

            if (prf != null)
            {
                IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                // The compilation unit is the parsed form of the file, and its
                // NamespaceDeclarations list is what gets searched.
                ICompilationUnit cu = parserService.GetCompilationUnitFromProjectFile(prf);

                if (cu != null)
                {
                    NamespaceDeclarationCollection nsDeclarationList = cu.NamespaceDeclarations;

                    // The count is read once before the loop, so the collection must not change
                    // during the scan.
                    for (int i = 0, nsListCount = nsDeclarationList.Count; i < nsListCount; i++)
                    {
                        INamespaceDeclaration nsDeclarationTemp = nsDeclarationList[i];

                        // The length test is a cheap filter: ordinal comparisons, with or without
                        // case folding, can't report equality for strings of different length. A
                        // declaration with a null name is skipped, never matched.
                        if (nsDeclarationTemp.FullyQualifiedName != null && nsFullyQualifiedName != null &&
                            nsDeclarationTemp.FullyQualifiedName.Length == nsFullyQualifiedName.Length)
                        {
                            // The comparison is Ordinal when the project is case-sensitive and
                            // OrdinalIgnoreCase otherwise. For example, "App.Core" matches
                            // "app.core" only in a case-insensitive project.
                            if (string.Compare(nsDeclarationTemp.FullyQualifiedName, nsFullyQualifiedName,
                                               (caseSensitive) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                nsDeclaration = nsDeclarationTemp;
                                break;
                            }
                        }
                    }
                }
            }

            return nsDeclaration;
        }

        /// <summary>
        /// Walks the namespace's inner types and each type's declarations in collection order. It
        /// returns the first type declaration's NamespaceDeclaration that is non-null and has a
        /// non-null Region. Namespaces are reached only through the types they contain, so a
        /// namespace found by GetNamespace with no declared types yields null.
        /// </summary>
        public static INamespaceDeclaration GetFirstNamespaceDeclaration(typeCore.INamespaceInfo nsInfo)
        {
            INamespace namespaceCe = GetNamespace(nsInfo);

            if (namespaceCe != null)
            {
                // Indexes the first project directly, so namespaceCe.Projects must be non-null and
                // non-empty, or this line throws.
                IProject project = namespaceCe.Projects[0];

                if (project != null)
                {
                    bool isCaseSensitive = project.CaseSensitive;
                    ClassBaseListDictionary types = namespaceCe.InnerTypes;

                    if (types != null)
                    {
                        // Each type can have several declarations, for example when a type is
                        // split across declarations. Both loops cache their counts up front.
                        for (int i = 0, count = types.Count; i < count; i++)
                        {
                            IType type = types[i];

                            if (type != null)
                            {
                                TypeDeclarationListDictionary tdecls = type.TypeDeclarations;

                                if (tdecls != null)
                                {
                                    for (int j = 0, count2 = tdecls.Count; j < count2; j++)
                                    {
                                        ITypeDeclaration tDecl = tdecls[j];

                                        if (tDecl != null)
                                        {
                                            INamespaceDeclaration nsDecl = tDecl.NamespaceDeclaration;

                                            // A declaration without a Region is passed over, so
                                            // any declaration returned here has a Region.
                                            if (nsDecl != null && nsDecl.Region != null)
                                            {
                                                return nsDecl;
                                            }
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
        /// Dispatches on the descriptor's ClassType to the parser lookup for that kind. System
        /// classes are looked up by name alone. Classes, structs, interfaces and annotations share
        /// GetClass, while delegates and enums have their own lookups scoped to the project name
        /// when present. A ClassType not listed in the switch, or a missing parser service, leaves
        /// the result null.
        /// </summary>
        public static IType GetType(typeCore.ITypeInfo typeInfo)
        {
            IType typeCe = null;

            bool caseSensitive = typeInfo.CaseSensitive;

            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

            // Unlike several other methods here, this one tolerates a missing parser service and
            // returns null.
            if (parserService != null)
            {
                switch (typeInfo.ClassType)
                {
                    // The SystemClass lookup takes no project name, only the fully qualified name
                    // and the case flag.
                    case typeCore.ClassInfoType.SystemClass:
                        typeCe = parserService.GetSystemClass(typeInfo.FullyQualifiedName, caseSensitive);
                        break;

                    case typeCore.ClassInfoType.Class:
                    case typeCore.ClassInfoType.Struct:
                    case typeCore.ClassInfoType.Interface:
                    case typeCore.ClassInfoType.Annotation:
                        // A descriptor with no project passes null as the project name, leaving
                        // the scope to the parser service.
                        typeCe = parserService.GetClass(typeInfo.Project != null ? typeInfo.Project.Name : null, typeInfo.FullyQualifiedName, caseSensitive);
                        break;

                    case typeCore.ClassInfoType.Delegate:
                        typeCe = parserService.GetDelegate(typeInfo.Project != null ? typeInfo.Project.Name : null, typeInfo.FullyQualifiedName, caseSensitive);
                        break;

                    case typeCore.ClassInfoType.Enum:
                        typeCe = parserService.GetEnum(typeInfo.Project != null ? typeInfo.Project.Name : null, typeInfo.FullyQualifiedName, caseSensitive);
                        break;
                }
            }

            return typeCe;
        }

        /// <summary>
        /// Resolves a member descriptor in up to three stages, each run only while nothing has been
        /// found. First, enum members are matched by name in the parent enum. Next, anonymous
        /// methods are found by index, or named members by overload matching in the parent class,
        /// falling back to a system class. Last, a delegate parent yields its InvokeMethod. Fields,
        /// events, properties, parameters, statements, local variables and attribute sections all
        /// resolve their member through here.
        /// </summary>
        public static IMember GetMember(typeCore.IMemberInfo memberInfo)
        {
            if (memberInfo != null)
            {
                IMember memberCE = null;
                // Every stage takes case sensitivity from the member descriptor itself rather than
                // from a project.
                bool caseSensitive = memberInfo.CaseSensitive;

                IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

                if (memberInfo.IsEnumMemberInfo)
                {
                    // The parent type's project name scopes the enum lookup. memberInfo.Parent
                    // must be non-null here and in both later stages.
                    IEnum enumCe = parserService.GetEnum(memberInfo.Parent.Project != null ? memberInfo.Parent.Project.Name : null, memberInfo.Parent.FullyQualifiedName, caseSensitive); ;

                    if (enumCe != null)
                    {
                        string memberName = memberInfo.Name;

                        // Enum members are matched by name only, and the first match in Members
                        // order wins. For example, in a case-insensitive lookup "Red" would also
                        // match a member named "RED".
                        EnumMemberCollection members = enumCe.Members;

                        for (int i = 0, count = members.Count; i < count; i++)
                        {
                            if (members[i].Name != null && memberName != null && members[i].Name.Length == memberName.Length)
                            {
                                if (string.Compare(members[i].Name, memberName,
                                                   (caseSensitive) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    memberCE = members[i];
                                    break;
                                }
                            }
                        }
                    }
                }

                // Runs for every non-enum member, and for enum members the first stage did not
                // find. The parserService null test guards this stage and the next one only.
                if (memberCE == null && parserService != null)
                {

                    // The parent is tried first as a class of the named project, then as a system
                    // class under the same fully qualified name.
                    IClassInterface declaringType = parserService.GetClass(memberInfo.Parent.Project != null ? memberInfo.Parent.Project.Name : null, memberInfo.Parent.FullyQualifiedName, caseSensitive);

                    if (declaringType == null)
                    {
                        declaringType = parserService.GetSystemClass(memberInfo.Parent.FullyQualifiedName, caseSensitive);
                    }

                    if (declaringType != null)
                    {
                        // Anonymous methods are located by position. The enclosing member is
                        // resolved recursively from ParentMember, and its AnonymousMethods list is
                        // indexed by aInfo.Index; for example, Index 1 picks the second anonymous
                        // method of that member.
                        var aInfo = memberInfo as typeCore.IAnonymousMethodInfo;
                        if (aInfo != null)
                        {
                            var parentMember = GetMember(aInfo.ParentMember);
                            // An out-of-range or negative index does not return here. Control
                            // falls through to the named-member search below.
                            if (parentMember != null && parentMember.AnonymousMethods != null && aInfo.Index >= 0 && parentMember.AnonymousMethods.Count > aInfo.Index)
                            {
                                return parentMember.AnonymousMethods[aInfo.Index];
                            }
                        }

                        // Parameter descriptors exist only for methods, events and property bases.
                        // For other members this is null, which GetBestMember and IsTargetMember
                        // treat as an empty parameter list.
                        typeCore.IParameterInfo[] parametersInfo = GetParametersFromMember(memberInfo);
                        memberCE = GetBestMember(memberInfo, memberInfo.Name, parametersInfo, declaringType, caseSensitive);
                    }
                }


                // Last resort: when the parent is a delegate, its InvokeMethod is returned
                // whatever name the descriptor carries.
                if (memberCE == null && parserService != null)
                {
                    IDelegate deleg = parserService.GetDelegate(memberInfo.Parent.Project != null ? memberInfo.Parent.Project.Name : null, memberInfo.Parent.FullyQualifiedName, caseSensitive);

                    if (deleg != null)
                    {
                        memberCE = deleg.InvokeMethod;
                    }
                }

                return memberCE;
            }
            return null;
        }

        public static IConstant GetConstant(typeCore.IConstantInfo constantInfo)
        {
            // Typed wrapper: resolves through GetMember and returns null when the result is not an
            // IConstant.
            return GetMember(constantInfo) as IConstant;
        }

        public static IField GetField(typeCore.IFieldInfo fieldInfo)
        {
            // Same pattern as GetConstant, narrowed to IField.
            return GetMember(fieldInfo) as IField;
        }

        /// <summary>
        /// Script globals are identified by position in the file's Script.Variables list. The entry
        /// at Index is returned only if its name still equals the descriptor's, compared with ==
        /// and so case-sensitively. A descriptor whose index now points at a differently named
        /// variable therefore resolves to null.
        /// </summary>
        public static IScriptVariable GetJavaScriptGlobalVariable(typeCore.IJavaScriptGlobalVariableInfo varInfo)
        {
            if (varInfo != null)
            {
                IProjectFile pf = GetProjectFile(varInfo.ProjectFile);

                if (pf != null && pf.Script != null && pf.Script.Variables != null && 
                    varInfo.Index < pf.Script.Variables.Count)
                {
                    IScriptVariable scVar = pf.Script.Variables[varInfo.Index];

                    if (scVar != null && scVar.Name == varInfo.Name)
                    {
                        return scVar;
                    }
                }
            }

            return null;
        }

        public static IEvent GetEvent(typeCore.IEventInfo eventInfo)
        {
            // Same pattern as GetConstant, narrowed to IEvent.
            return GetMember(eventInfo) as IEvent;
        }

        /// <summary>
        /// Operators resolve through GetMethod. A method result that is not an IOperator yields
        /// null.
        /// </summary>
        public static IOperator GetOperator(typeCore.IOperatorInfo operatorInfo)
        {
            return GetMethod(operatorInfo) as IOperator;
        }

        /// <summary>
        /// Works like GetMember's named-member stage, without the enum, anonymous-method or
        /// delegate handling. It finds the declaring class (project class first, then system
        /// class), lets GetBestMember choose among same-named members, and keeps the result only if
        /// it is an IMethod. The descriptor, its Parent and the parser service must all be
        /// non-null, as none is checked.
        /// </summary>
        public static IMethod GetMethod(typeCore.IMethodInfo methodInfo)
        {
            IMethod method = null;

            bool caseSensitive = methodInfo.CaseSensitive;

            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

            IClassInterface declaringType = parserService.GetClass(methodInfo.Parent.Project != null ? methodInfo.Parent.Project.Name : null, methodInfo.Parent.FullyQualifiedName, caseSensitive);

            if (declaringType == null)
            {
                declaringType = parserService.GetSystemClass(methodInfo.Parent.FullyQualifiedName, caseSensitive);
            }

            if (declaringType != null)
            {
                typeCore.IParameterInfo[] parametersInfo = GetParametersFromMember(methodInfo);

                method = GetBestMember(methodInfo, methodInfo.Name, parametersInfo, declaringType, caseSensitive) as IMethod;
            }
            
            return method;
        }

        /// <summary>
        /// Script functions are addressed by a chain of indices. A nested function resolves its
        /// parent function recursively and indexes InnerFunctions, while a top-level one indexes
        /// the Script.Functions list of its project file. In both cases the entry's name must equal
        /// the descriptor's exactly: a descriptor for "init" at Index 2 resolves only if the third
        /// function is named "init".
        /// </summary>
        public static IScriptFunction GetJavaScriptFunction(typeCore.IJavaScriptFunctionInfo functionInfo)
        {
            if (functionInfo != null)
            {
                if (functionInfo.ParentFunction != null)
                {
                    IScriptFunction parent = GetJavaScriptFunction(functionInfo.ParentFunction);

                    // Both bounds of Index are checked, so a negative or too-large index yields
                    // null rather than an exception.
                    if (parent != null && parent.InnerFunctions != null &&
                        functionInfo.Index >= 0 && functionInfo.Index < parent.InnerFunctions.Count)
                    {
                        IScriptFunction innerFunc = parent.InnerFunctions[functionInfo.Index];

                        if (innerFunc != null && innerFunc.Name == functionInfo.Name)
                        {
                            return innerFunc;
                        }
                    }
                }
                else
                {
                    IProjectFile pf = GetProjectFile(functionInfo.ProjectFile);

                    if (pf != null && pf.Script != null && pf.Script.Functions != null &&
                        functionInfo.Index >= 0 && functionInfo.Index < pf.Script.Functions.Count)
                    {
                        IScriptFunction func = pf.Script.Functions[functionInfo.Index];

                        if (func != null && func.Name == functionInfo.Name)
                        {
                            return func;
                        }
                    }
                }
            }

            return null;
        }

        public static IPropertyBase GetPropertyBase(typeCore.IPropertyBaseInfo propertyBaseInfo)
        {
            // Same pattern as GetConstant, narrowed to IPropertyBase.
            return GetMember(propertyBaseInfo) as IPropertyBase;
        }

        public static IProperty GetProperty(typeCore.IPropertyInfo propertyInfo)
        {
            // Goes through GetPropertyBase and then narrows further, so any IPropertyBase that is
            // not an IProperty yields null.
            return GetPropertyBase(propertyInfo) as IProperty;
        }

        /// <summary>
        /// Builds a new collection of the same length and order as the descriptor array, resolving
        /// each entry through GetParameter. Whatever GetParameter returns, null included, is passed
        /// to Add. A null array gives null, and an empty array gives an empty collection.
        /// </summary>
        public static ParameterCollection GetParameters(typeCore.IParameterInfo[] parametersInfo)
        {
            if (parametersInfo != null)
            {
                int count = parametersInfo.Length;

                ParameterCollection parameterCol = new ParameterCollection(count);

                for (int i = 0; i < count; i++)
                {
                    var pCE = GetParameter(parametersInfo[i]);

                    parameterCol.Add(pCE);
                }

                return parameterCol;
            }
            return null;
        }

        /// <summary>
        /// Resolves the parameter's owning member, then returns the member's parameter whose name
        /// equals newName rather than the descriptor's own name, using the project's case
        /// sensitivity. parameterInfo must be non-null, and the member's ProjectFile and Project
        /// are read without checks.
        /// </summary>
        public static IParameter GetParameter(typeCore.IParameterInfo parameterInfo, string newName)
        {
            IParameter parameterCE = null;

            // The owning member is found through GetMember, so every rule of that lookup applies
            // here, including the fallbacks.
            IMember member = GetMember(parameterInfo.Parent);
            if (member != null)
            {
                bool caseSensitive = member.ProjectFile.Project.CaseSensitive;

                if (member != null)
                {
                    IParameters parameters = member as IParameters;
                    if (parameters != null)
                    {
                        ParameterCollection parameterCol = parameters.Parameters;

                        for (int i = 0, count = parameterCol.Count; i < count; i++)
                        {
                            if (parameterCol[i].Name != null && newName != null && parameterCol[i].Name.Length == newName.Length)
                            {
                                if (string.Compare(parameterCol[i].Name, newName,
                                    caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    parameterCE = parameterCol[i];
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return parameterCE;
        }

        /// <summary>
        /// Null-tolerant counterpart of the overload above that matches on the descriptor's own
        /// Name. Returns null when the descriptor, member, member file or project is missing, when
        /// the member is not IParameters, or when no name matches.
        /// </summary>
        public static IParameter GetParameter(typeCore.IParameterInfo parameterInfo)
        {
            IParameter parameterCE = null;

            if (parameterInfo != null)
            {
                IMember member = GetMember(parameterInfo.Parent);
                // Case sensitivity comes from the member's project, not from the parameter
                // descriptor.
                if (member != null && member.ProjectFile != null && member.ProjectFile.Project != null)
                {
                    bool caseSensitive = member.ProjectFile.Project.CaseSensitive;

                    if (member != null)
                    {
                        IParameters parameters = member as IParameters;
                        if (parameters != null)
                        {
                            ParameterCollection parameterCol = parameters.Parameters;
                            if (parameterCol != null)
                            {
                                for (int i = 0, count = parameterCol.Count; i < count; i++)
                                {
                                    var pCE = parameterCol[i];

                                    if (pCE.Name != null && parameterInfo.Name != null &&
                                    pCE.Name.Length == parameterInfo.Name.Length)
                                    {
                                        if (string.Compare(pCE.Name, parameterInfo.Name,
                                            caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                                        {
                                            parameterCE = pCE;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return parameterCE;
        }

        /// <summary>
        /// Resolves the owning script function, then takes the parameter at Index, provided its
        /// name still equals the descriptor's under ==.
        /// </summary>
        public static IScriptParameter GetJavaScriptParameter(typeCore.IJavaScriptParameterInfo parameterInfo)
        {
            if (parameterInfo != null)
            {
                IScriptFunction parent = GetJavaScriptFunction(parameterInfo.Parent);

                if (parent != null && parent.Parameters != null && 
                    parameterInfo.Index < parent.Parameters.Count)
                {
                    IScriptParameter scParam = parent.Parameters[parameterInfo.Index];

                    if (scParam != null && scParam.Name == parameterInfo.Name)
                    {
                        return scParam;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Finds a local variable or local constant inside a routine member. A name match alone is
        /// not enough: the descriptor's Statement is resolved through GetStatement and must be the
        /// very same object as the candidate's Statement. This is how two locals both named "i" in
        /// different loops are told apart. Variables are searched before constants, and the first
        /// candidate passing both tests is returned.
        /// </summary>
        public static ILocalVariable GetLocalVariable(typeCore.ILocalVariableInfo variableInfo)
        {
            if (variableInfo == null)
            {
                return null;
            }

            IMember member = GetMember(variableInfo.Parent);

            if (member != null)
            {
                // Case sensitivity defaults to true when the member has no file or project.
                bool caseSensitive = true;

                if (member.ProjectFile != null && member.ProjectFile.Project != null)
                {
                    caseSensitive = member.ProjectFile.Project.CaseSensitive;
                }

                IRoutine routine = member as IRoutine;

                if (routine != null )
                {
                    // Members that are not IRoutine have no locals here, so they fall through to
                    // null.
                    VariableCollection locVarCol = routine.Variables;
                    for (int i = 0, count = locVarCol.Count; i < count; i++)
                    {
                        IVariable locVar = locVarCol[i];

                        if (locVar.Name != null && variableInfo.Name != null && 
                            locVar.Name.Length == variableInfo.Name.Length)
                        {
                            if (string.Compare(locVar.Name, variableInfo.Name, 
                                (caseSensitive) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                // GetStatement is re-run for each name match. If the descriptor's
                                // statement can't be resolved, no candidate can match.
                                IStatement statement = GetStatement(variableInfo.Statement);

                                if (statement != null && statement == locVar.Statement)
                                {
                                    return locVar;
                                }
                            }
                        }
                    }

                    // Local constants follow the same name-then-statement test as variables. They
                    // are reached only when no variable matched.
                    LocalConstantCollection locConstCol = routine.Constants;
                    for ( int i = 0, count = locConstCol.Count; i < count; i++)
                    {
                        ILocalConstant locConst = locConstCol[i];

                        if (locConst.Name != null && variableInfo.Name != null &&
                            locConst.Name.Length == variableInfo.Name.Length)
                        {
                            if (string.Compare(locConst.Name, variableInfo.Name,
                                (caseSensitive) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                IStatement statement = GetStatement(variableInfo.Statement);

                                if (statement != null && statement == locConst.Statement)
                                {
                                    return locConst;
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Local script variables are looked up by Index in the Variables list of the resolved
        /// parent function, then checked by exact name, as for globals.
        /// </summary>
        public static IScriptVariable GetJavaScriptVariable(typeCore.IJavaScriptVariableInfo variableInfo)
        {
            if (variableInfo != null && variableInfo.Parent != null)
            {
                IScriptFunction parent = GetJavaScriptFunction(variableInfo.Parent);

                if (parent != null && parent.Variables != null && 
                    variableInfo.Index < parent.Variables.Count)
                {
                    IScriptVariable scVar = parent.Variables[variableInfo.Index];

                    if (scVar != null && scVar.Name == variableInfo.Name)
                    {
                        return scVar;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Script statements are located by index along a chain. A nested statement resolves its
        /// parent statement recursively and indexes that statement's Statements list, while a
        /// top-level one indexes the function's Statements list. The function must resolve even for
        /// nested statements, though only the top-level branch reads from it. No name check is
        /// made.
        /// </summary>
        public static IScriptStatement GetJavaScriptStatement(typeCore.IJavaScriptStatementInfo statementInfo)
        {
            if (statementInfo != null && statementInfo.Function != null)
            {
                IScriptFunction parent = GetJavaScriptFunction(statementInfo.Function);
                if (parent != null)
                {
                    if (statementInfo.Parent != null)
                    {
                        // Recursion ends at a statement with no Parent, which is looked up
                        // directly in the function.
                        IScriptStatement parentStmt = GetJavaScriptStatement(statementInfo.Parent);

                        if (parentStmt != null && parentStmt.Statements != null &&
                            statementInfo.Index >= 0 && parentStmt.Statements.Count > statementInfo.Index)
                        {
                            return parentStmt.Statements[statementInfo.Index];
                        }
                    }
                    else if (parent.Statements != null && parent.Statements.Count > statementInfo.Index)
                    {
                        return parent.Statements[statementInfo.Index];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Resolves a statement by position. The member is resolved first. A statement with a
        /// Parent is found recursively in the parent's Statements. A top-level statement is indexed
        /// into the method body, or into the joined accessor statements of a property (get, then
        /// set) or event (add, then remove). For example, with 2 getter statements and 3 setter
        /// statements, Index 2 is the setter's first statement.
        /// </summary>
        public static IStatement GetStatement(typeCore.IStatementInfo statementInfo)
        {
            if (statementInfo != null)
            {
                if (statementInfo.Member != null)
                {
                    IMember member = GetMember(statementInfo.Member);
                    if (member != null)
                    {
                        if (statementInfo.Parent != null)
                        {
                            IBlock parentBlock = GetStatement(statementInfo.Parent);
                            if (parentBlock != null)
                            {
                                // This checks both bounds of Index before indexing into the
                                // parent's statements.
                                if (parentBlock.Statements != null && statementInfo.Index >= 0 &&
                                    parentBlock.Statements.Count > statementInfo.Index)
                                {
                                    return parentBlock.Statements[statementInfo.Index];
                                }
                                else
                                {
                                    // When Index is -1 under a parent and the member is an
                                    // IAnonymousMethod, the anonymous method's Block is returned
                                    // as an IStatement instead of a child statement.
                                    var anonMeth = member as IAnonymousMethod;
                                    if (anonMeth != null && statementInfo.Index == -1)
                                    {
                                        return anonMeth.Block as IStatement;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The member is tried as a method, then as a property base, then as an
                            // event. Each test is independent, so a method whose index is out of
                            // range still falls through to the later checks before null is
                            // returned.
                            IMethod method = member as IMethod;
                            if (method != null)
                            {
                               IBlock block = method.Block;

                                if (block != null && block.Statements != null &&
                                    block.Statements.Count > statementInfo.Index)
                                {
                                    return block.Statements[statementInfo.Index];
                                }
                            }

                            IPropertyBase propertyBase = member as IPropertyBase;
                            if (propertyBase != null)
                            {
                                // A fresh joined list is built on every call. Getter statements
                                // come first, so indices run on from the getter into the setter.
                                StatementCollection statements = new StatementCollection();

                                if (propertyBase.GetBlock != null)
                                {
                                    statements.AddRange(propertyBase.GetBlock.Statements);
                                }
                                if (propertyBase.SetBlock != null)
                                {
                                    statements.AddRange(propertyBase.SetBlock.Statements);
                                }

                                if (statements.Count > statementInfo.Index)
                                {
                                    return statements[statementInfo.Index];
                                }
                            }

                            IEvent propEvent = member as IEvent;
                            if (propEvent != null)
                            {
                                // Same joining for events: add-accessor statements first, then
                                // remove-accessor statements.
                                StatementCollection statements = new StatementCollection();

                                if (propEvent.AddBlock != null)
                                {
                                    statements.AddRange(propEvent.AddBlock.Statements);
                                }
                                if (propEvent.RemoveBlock != null)
                                {
                                    statements.AddRange(propEvent.RemoveBlock.Statements);
                                }

                                if (statements.Count > statementInfo.Index)
                                {
                                    return statements[statementInfo.Index];
                                }
                            }
                        }
                    }
                }

                return null;
            }

            return null;
        }

        /// <summary>
        /// Mirrors GetStatement for block descriptors. The member must resolve; a nested block is
        /// found by Index in its parent block's Statements, and a top-level one in the method body
        /// or the joined accessor lists. blockInfo must be non-null. Unlike GetStatement, there is
        /// no Index -1 case for anonymous methods.
        /// </summary>
        public static IBlock GetBlock(typeCore.IBlockInfo blockInfo)
        {
            if (blockInfo.Member != null)
            {
                IMember member = GetMember(blockInfo.Member);
                if (member != null)
                {
                    if (blockInfo.Parent != null)
                    {
                        IBlock parentBlock = GetBlock(blockInfo.Parent);
                        if (parentBlock != null)
                        {
                            // Only the upper bound of Index is tested in this lookup.
                            if (parentBlock.Statements != null && parentBlock.Statements.Count > blockInfo.Index)
                            {
                                return parentBlock.Statements[blockInfo.Index];
                            }
                        }
                    }
                    else
                    {
                        IMethod method = member as IMethod;
                        if (method != null)
                        {
                            IBlock block = method.Block;

                            if (block != null && block.Statements != null &&
                                block.Statements.Count > blockInfo.Index)
                            {
                                return block.Statements[blockInfo.Index];
                            }
                        }

                        IPropertyBase propertyBase = member as IPropertyBase;
                        if (propertyBase != null)
                        {
                            StatementCollection statements = new StatementCollection();

                            if (propertyBase.GetBlock != null)
                            {
                                statements.AddRange(propertyBase.GetBlock.Statements);
                            }
                            if (propertyBase.SetBlock != null)
                            {
                                statements.AddRange(propertyBase.SetBlock.Statements);
                            }

                            if (statements.Count > blockInfo.Index)
                            {
                                return statements[blockInfo.Index];
                            }
                        }

                        IEvent propEvent = member as IEvent;
                        if (propEvent != null)
                        {
                            StatementCollection statements = new StatementCollection();

                            if (propEvent.AddBlock != null)
                            {
                                statements.AddRange(propEvent.AddBlock.Statements);
                            }
                            if (propEvent.RemoveBlock != null)
                            {
                                statements.AddRange(propEvent.RemoveBlock.Statements);
                            }

                            if (statements.Count > blockInfo.Index)
                            {
                                return statements[blockInfo.Index];
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Dispatches on the runtime type of Parent. The parent may be another expression (inner
        /// expression by Index), a statement (its expression by Index), or a global or local script
        /// variable (its initializer). The type tests run in that order, so a parent implementing
        /// several descriptor interfaces takes the first matching branch. expressionInfo itself
        /// must be non-null.
        /// </summary>
        public static IScriptExpression GetJavaScriptExpression(typeCore.IJavaScriptExpressionInfo expressionInfo)
        {
            object parent = expressionInfo.Parent;

            if (parent != null)
            {
                var exprParent = parent as typeCore.IJavaScriptExpressionInfo;
                if (exprParent != null)
                {
                    // Recursion follows the chain of expression parents until it reaches a
                    // statement or variable parent.
                    IScriptExpression parentExpr = GetJavaScriptExpression(exprParent);
                    if (expressionInfo.Index >= 0 && parentExpr != null && parentExpr.InnerExpressions != null &&
                        parentExpr.InnerExpressions.Count > expressionInfo.Index)
                    {
                        return parentExpr.InnerExpressions[expressionInfo.Index];
                    }
                }
                else
                {
                    var stmParent = parent as typeCore.IJavaScriptStatementInfo;
                    if (stmParent != null)
                    {
                        IScriptStatement stmt = GetJavaScriptStatement(stmParent);
                        if (expressionInfo.Index >= 0 && stmt != null && stmt.Expressions != null &&
                            stmt.Expressions.Count > expressionInfo.Index)
                        {
                            return stmt.Expressions[expressionInfo.Index];
                        }
                    }
                    else
                    {
                        // For variable parents Index is not used: the variable's InitExpression is
                        // the only expression returned.
                        var variableParent = parent as typeCore.IJavaScriptGlobalVariableInfo;
                        if (variableParent != null)
                        {
                            IScriptVariable varCE = GetJavaScriptGlobalVariable(variableParent);
                            if (varCE != null && varCE.InitExpression != null)
                            {
                                return varCE.InitExpression;
                            }
                        }
                        else
                        {
                            var ljVarParent = parent as typeCore.IJavaScriptVariableInfo;
                            if (ljVarParent != null)
                            {
                                IScriptVariable varCE = GetJavaScriptVariable(ljVarParent);
                                if (varCE != null)
                                {
                                    return varCE.InitExpression;
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same scheme as GetJavaScriptExpression, with more kinds of parent. A parent may be an
        /// expression, a statement, a local variable (its initializer, else its query expression),
        /// a local constant (its initializer), or a member implementing IInitExpression. Type tests
        /// run in that order, and expressionInfo must be non-null.
        /// </summary>
        public static IExpression GetExpression(typeCore.IExpressionInfo expressionInfo)
        {
            object parent = expressionInfo.Parent;

            if (parent != null)
            {
                var exprParent = parent as typeCore.IExpressionInfo;
                if (exprParent != null)
                {
                    IExpression parentExpr = GetExpression(exprParent);
                    if (expressionInfo.Index >= 0 && parentExpr != null && parentExpr.InnerExpressions != null &&
                        parentExpr.InnerExpressions.Count > expressionInfo.Index)
                    {
                        return parentExpr.InnerExpressions[expressionInfo.Index];
                    }
                }
                else
                {
                    var stmParent = parent as typeCore.IStatementInfo;
                    if (stmParent != null)
                    {
                        // Statement parents go through GetStatement, so the statement's member,
                        // parent chain and index must all still resolve.
                        IStatement stmt = GetStatement(stmParent);
                        if (expressionInfo.Index >= 0 && stmt != null && stmt.Expressions != null &&
                            stmt.Expressions.Count > expressionInfo.Index)
                        {
                            return stmt.Expressions[expressionInfo.Index];
                        }
                    }
                    else
                    {
                        var variableParent = parent as typeCore.IVariableInfo;
                        if (variableParent != null)
                        {
                            // GetLocalVariable can return a variable or a constant, and the cast
                            // keeps only variables.
                            IVariable varCE = GetLocalVariable(variableParent) as IVariable;
                            if (varCE != null)
                            {
                                if (varCE.InitExpression != null)
                                {
                                    return varCE.InitExpression;
                                }
                                else if (varCE.QueryExpression != null)
                                {
                                    return varCE.QueryExpression;
                                }
                            }
                        }
                        else
                        {
                            var locConstParent = parent as typeCore.ILocalConstantInfo;
                            if (locConstParent != null)
                            {
                                ILocalConstant varCE = GetLocalVariable(locConstParent) as ILocalConstant;
                                if (varCE != null)
                                {
                                    return varCE.InitExpression;
                                }
                            }
                            else
                            {
                                var memberParent = parent as typeCore.IMemberInfo;
                                if (memberParent != null)
                                {
                                    // Any member kind is accepted here. Only members that
                                    // implement IInitExpression produce an expression.
                                    IMember mem = GetMember(memberParent);

                                    if (mem != null)
                                    {
                                        IInitExpression prop = mem as IInitExpression;
                                        if (prop != null)
                                        {
                                            return prop.InitExpression;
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
        /// Miscellaneous comments are addressed purely by Index in the MiscComments list of the
        /// file's compilation unit. The unit is fetched by project name and file full name rather
        /// than through GetProjectFile.
        /// </summary>
        public static IComment GetComment(typeCore.ICommentInfo commentInfo)
        {
            IComment comment = null;

            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

            if (commentInfo != null && commentInfo.ProjectFile != null)
            {
                ICompilationUnit cu = parserService.GetCompilationUnitFromProjectFileName(
                    (commentInfo.ProjectFile.Project != null) ? commentInfo.ProjectFile.Project.Name : null,
                    commentInfo.ProjectFile.FullName);

                if (cu != null && cu.MiscComments != null && commentInfo.Index >= 0 && cu.MiscComments.Count > commentInfo.Index)
                {
                    comment = cu.MiscComments[commentInfo.Index];
                 }
            }

            return comment;
        }

        /// <summary>
        /// Same positional lookup as GetComment, over the unit's XmlComments list.
        /// </summary>
        public static IComment GetXmlComment(typeCore.IXmlCommentInfo commentInfo)
        {
            IComment comment = null;

            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

            if (commentInfo != null && commentInfo.ProjectFile != null)
            {
                ICompilationUnit cu = parserService.GetCompilationUnitFromProjectFileName(
                    (commentInfo.ProjectFile.Project != null) ? commentInfo.ProjectFile.Project.Name : null,
                    commentInfo.ProjectFile.FullName);

                if (cu != null && cu.XmlComments != null && commentInfo.Index >= 0 && cu.XmlComments.Count > commentInfo.Index)
                {
                    comment = cu.XmlComments[commentInfo.Index];
                }
            }

            return comment;
        }

        /// <summary>
        /// Returns the preprocessor region at the descriptor's index in the given file's
        /// compilation unit. The index is read by casting codeRegionInfo to the concrete
        /// CodeRegionInfo class. Any other ICodeRegionInfo implementation therefore throws
        /// InvalidCastException, and a null codeRegionInfo throws NullReferenceException.
        /// </summary>
        public static IPPRegion GetCodeRegion(typeCore.ICodeRegionInfo codeRegionInfo, typeCore.IProjectFileInfo projectFileInfo)
        {
            if (projectFileInfo != null)
            {
                IProjectFile prf = GetProjectFile(projectFileInfo);

                if (prf != null)
                {
                    IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

                    // The file's compilation unit holds the PPRegions list that the index points
                    // into.
                    ICompilationUnit cu = parserService.GetCompilationUnitFromProjectFile(prf);

                    if (cu != null)
                    {
                        PPRegionCollection regions = cu.PPRegions;
                        int regionIndex = ((TalreLio.CodeItRight.Sdk.Reflection.CodeRegionInfo)codeRegionInfo).Index;

                        if (regions != null && cu.PPRegions.Count > regionIndex && regionIndex >= 0)
                        {
                            return regions[regionIndex];
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Looks nothing up: asks the parser service to create a new region from the descriptor's
        /// start and end line, column and offset.
        /// </summary>
        public static IRegion GetRegion(typeCore.IRegionInfo regionInfo)
        {
            if (regionInfo != null)
            {
                IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

                return parserService.CreateRegion(regionInfo.StartLine, regionInfo.StartColumn, regionInfo.StartOffset,
                                                 regionInfo.EndLine, regionInfo.EndColumn, regionInfo.EndOffset);
            }

            return null;
        }

        /// <summary>
        /// Finds the attribute section a descriptor describes. The candidate collection comes from
        /// the parent: a member's Attributes, a type's Attributes, or, for a namespace declaration,
        /// the assembly attributes the project stores under that file's full name. It then returns
        /// the first section with the same AttributeTarget and the same attribute names in the same
        /// order.
        /// </summary>
        public static IAttributeSection GetAttibuteSection(typeCore.IAttributeSectionInfo attributeSectionInfo)
        {

            if (attributeSectionInfo != null)
            {

                AttributeSectionCollection attributeSectionCol = null;

                typeCore.ICodeElementInfo parent = attributeSectionInfo.Parent;

                if (parent != null)
                {
                    var memberInfo = parent as typeCore.IMemberInfo;
                    if( memberInfo != null )
                    {
                        IMember memberCE = GetMember(memberInfo);

                        if (memberCE != null)
                        {
                            attributeSectionCol = memberCE.Attributes;
                        }
                    }

                    // The parent tests are not exclusive. If a parent matches more than one
                    // descriptor interface, the collection from the last matching branch is used.
                    var typeInfo = parent as typeCore.ITypeInfo;
                    if( typeInfo != null )
                    {
                        IClassBase typeClass = GetType(typeInfo) as IClassBase;
                        if( typeClass != null )
                        {
                            attributeSectionCol = typeClass.Attributes;
                        }
                    }

                    var nsDeclInfo = parent as typeCore.INamespaceDeclarationInfo;
                    if (nsDeclInfo != null)
                    {
                        INamespaceDeclaration nsDecl = GetNamespaceDeclaration(nsDeclInfo);

                        if (nsDecl != null && nsDecl.ProjectFile != null && nsDecl.ProjectFile.Project != null)
                        {
                            System.Collections.Hashtable asmAttrs = nsDecl.ProjectFile.Project.AssemblyAttributes;
                            if (asmAttrs != null)
                            {
                                // AssemblyAttributes is a Hashtable keyed by file full name. A
                                // missing key yields null, and so does a value of another type
                                // through the as cast; both end with no match.
                                attributeSectionCol = asmAttrs[nsDecl.ProjectFile.FullName] as AttributeSectionCollection;
                            }
                        }
                    }
                }

                if (attributeSectionCol != null)
                {
                    for (int i = 0, count = attributeSectionCol.Count; i < count; i++)
                    {
                        var attrSectionCE = attributeSectionCol[i];

                        bool isTheSame = false;

                        // Sections are compared by target, then by attribute count, then by names
                        // position by position with exact ==. For example, a section
                        // [Serializable, Obsolete] does not match a descriptor listing Obsolete
                        // then Serializable. Attribute arguments are not compared.
                        if (attrSectionCE.AttributeTarget == attributeSectionInfo.AttributeTarget)
                        {
                            if (attrSectionCE.Attributes != null)
                            {
                                // A section with zero attributes matches a descriptor returning an
                                // empty array, since the count test passes and the name loop never
                                // runs.
                                typeCore.IAttributeInfo[] attributesInfo = attributeSectionInfo.GetAttributes();

                                if (attributesInfo != null)
                                {
                                    int attrCECount = attrSectionCE.Attributes.Count;

                                    if (attrCECount == attributesInfo.Length)
                                    {
                                        isTheSame = true;
                                        for (int j = 0; j < attrCECount; j++)
                                        {
                                            IAttribute attrCE = attrSectionCE.Attributes[j];

                                            typeCore.IAttributeInfo attrInfo = attributesInfo[j];

                                            if (attrCE.Name != attrInfo.Name)
                                            {
                                                isTheSame = false;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        if (isTheSame)
                        {
                            return attrSectionCE;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Resolves the owning section first, then returns the attribute at Index within it, with
        /// both bounds checked.
        /// </summary>
        public static IAttribute GetAttribute(typeCore.IAttributeInfo attributeInfo)
        {
            if (attributeInfo != null)
            {
                typeCore.IAttributeSectionInfo attrSectionInfo = attributeInfo.ParentAttributeSectionInfo;
                if (attrSectionInfo != null)
                {
                    IAttributeSection attributeSectionCE = GetAttibuteSection(attrSectionInfo);

                    if (attributeInfo.Index >= 0 && attributeSectionCE != null && attributeSectionCE.Attributes != null &&
                        attributeSectionCE.Attributes.Count > attributeInfo.Index)
                    {
                        return attributeSectionCE.Attributes[attributeInfo.Index];
                    }
                }
            }

            return null;
        }

        public static IIdentifier GetIdentifier(typeCore.IIdentifierInfo identifierInfo)
        {
            return null;
        }

        /// <summary>
        /// HTML tags are taken from the project file's Tags list by Index. A tag is kept only if
        /// its name still equals the descriptor's exactly.
        /// </summary>
        public static ITag GetHtmlTag(typeCore.IHtmlTagInfo tagInfo)
        {
            if (tagInfo != null)
            {
                IProjectFile pf = GetProjectFile(tagInfo.ProjectFile);

                if (pf != null && pf.Tags != null && pf.Tags.Count > tagInfo.Index)
                {
                    ITag tag = pf.Tags[tagInfo.Index];

                    if (tag.Name == tagInfo.Name)
                    {
                        return tag;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// XAML tags come from the compilation unit's ServerTags list at Index. An entry that is
        /// not an IXamlTag yields null, and no name check is made.
        /// </summary>
        public static IXamlTag GetXamlTag(typeCore.IXamlTagInfo tagInfo)
        {
            if (tagInfo != null)
            {
                IProjectFile pf = GetProjectFile(tagInfo.ProjectFile);

                if (pf != null)
                {
                    IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

                    ICompilationUnit cu = parserService.GetCompilationUnitFromProjectFile(pf);

                    if (cu != null && cu.ServerTags != null && cu.ServerTags.Count > tagInfo.Index)
                    {
                        return cu.ServerTags[tagInfo.Index] as IXamlTag;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Resolves the owning XAML tag, then looks the attribute up by name through FindAttribute
        /// on the tag's attribute collection.
        /// </summary>
        public static ITagAttribute GetXamlTagAttribute(typeCore.IXamlTagAttributeInfo tagAttributeInfo)
        {
            if (tagAttributeInfo != null && tagAttributeInfo.Parent != null)
            {
                IXamlTag tag = GetXamlTag(tagAttributeInfo.Parent);
                if (tag != null)
                {
                    TagAttributeCollection tac = tag.Attributes;

                    if (tac != null)
                    {
                        return tac.FindAttribute(tagAttributeInfo.Name);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Picks one member named memberInfoName from the declaring type by narrowing candidates in
        /// stages, returning as soon as exactly one remains. Stage one: SearchMembers by name,
        /// where a single hit wins outright. Stage two: keep members whose parameter count fits the
        /// descriptor, plus any without a parameter list. Stage three: keep those whose Modifiers
        /// equal the descriptor's. Stage four: return the first candidate that passes the
        /// explicit-interface test and IsTargetMember. Returns null when nothing qualifies.
        /// </summary>
        private static IMember GetBestMember(typeCore.IMemberInfo memberInfo, string memberInfoName, typeCore.IParameterInfo[] parametersInfo, IClassInterface type, bool isCaseSensitive)
        {
            if (type != null)
            {
                MemberCollection memberCol = type.SearchMembers(memberInfoName);

                if (memberCol != null && memberCol.Count > 0)
                {
                    int memberCount = memberCol.Count;

                    // A single name hit is returned without checking parameters or modifiers. For
                    // example, a lone method Save(int) satisfies a descriptor for Save(string).
                    if (memberCount == 1)
                    {
                        return memberCol[0];
                    }

                    // memberSubCol collects the survivors of the parameter-count filter in their
                    // original order.
                    MemberCollection memberSubCol = new MemberCollection(memberCount);
                    for (int i = 0; i < memberCount; i++)
                    {
                        IMember item = memberCol[i];

                        IParameters parameters = item as IParameters;
                        if (parameters != null)
                        {
                            ParameterCollection parameterCol = parameters.Parameters;

                            // A member whose parameter list is null is kept whatever parameters
                            // the descriptor has.
                            if (parameterCol == null)
                            {
                                memberSubCol.Add(item);
                                continue;
                            }
                            else
                            {
                                int parameterColCount = parameterCol.Count;
                                // Counts must agree: a descriptor with two parameters keeps Add(a,
                                // b) and drops Add(a). A null descriptor array keeps
                                // zero-parameter members through this branch, and an empty array
                                // keeps them through the length test below.
                                if (parameterColCount == 0 && parametersInfo == null)
                                {
                                    memberSubCol.Add(item);
                                    continue;
                                }
                                else if (parametersInfo != null && parameterColCount == parametersInfo.Length)
                                {
                                    memberSubCol.Add(item);
                                    continue;
                                }
                            }
                        }
                        else
                        {
                            // A candidate that is not IParameters is returned at once if it comes
                            // first in the search results. At later positions it is only kept as a
                            // candidate.
                            if (i == 0)
                            {
                                return item;
                            }
                            else
                            {
                                memberSubCol.Add(item);
                                continue;
                            }
                        }

                    }

                    // When several candidates survive, or none do, the modifier filter runs next;
                    // with none it yields an empty list and the method ends with null.
                    int count = memberSubCol.Count;
                    if (count == 1)
                    {
                        return memberSubCol[0];
                    }
                    else
                    {
                        MemberCollection tmpMemberCol = new MemberCollection();
                        for (int i = 0; i < count; i++)
                        {
                            IMember item = memberSubCol[i];

                            // The descriptor's Modifiers value is cast to MemberModifiers and
                            // compared as a whole value, so candidates differing in any part of it
                            // are dropped.
                            if (item != null && memberInfo != null && item.Modifiers == (MemberModifiers)memberInfo.Modifiers)
                            {
                                tmpMemberCol.Add(item);
                            }
                        }

                        memberSubCol = tmpMemberCol;
                    }

                    // If the modifier filter left exactly one member, it wins. Otherwise the
                    // explicit-interface and parameter tests decide among what remains.
                    count = memberSubCol.Count;
                    if (count == 1)
                    {
                        return memberSubCol[0];
                    }
                    else
                    {
                        bool returnsDoNotMatch = false;

                        for (int i = 0; i < count; i++)
                        {
                            IMember item = memberSubCol[i];

                            // A candidate passes when exactly one side is an explicit interface
                            // implementation, when neither is, or when both are and the interface
                            // types match.
                            if (item != null && memberInfo != null &&
                                (((item.ExplicitDeclarationInterfaceType == null) && (memberInfo.ExplicitInterfaceImplementationType == null)) ||
                                 ((item.ExplicitDeclarationInterfaceType != null) && (memberInfo.ExplicitInterfaceImplementationType == null)) ||
                                 ((item.ExplicitDeclarationInterfaceType == null) && (memberInfo.ExplicitInterfaceImplementationType != null)) ||
                                ((item.ExplicitDeclarationInterfaceType != null) && (memberInfo.ExplicitInterfaceImplementationType != null) &&
                                 (CompareReturnTypes(memberInfo.ExplicitInterfaceImplementationType, item.ExplicitDeclarationInterfaceType, isCaseSensitive)))))
                            {
                                // After the interface test, parameter names and types decide. The
                                // first candidate in collection order that passes both is
                                // returned.
                                if (IsTargetMember(item, parametersInfo, isCaseSensitive))
                                {
                                    return item;
                                }
                            }
                        }
                    }

                    return null;
                }
            }

            return null;
        }

        /// <summary>
        /// Checks a member's parameters against the descriptors position by position, by name and
        /// by type through CompareReturnTypes. A member without a parameter list never matches, and
        /// both sides empty or null is a match. A null descriptor array against a non-empty
        /// parameter list also returns true, and null entries on either side are skipped.
        /// </summary>
        private static bool IsTargetMember(IMember member, typeCore.IParameterInfo[] parametersInfo, bool isCaseSensitive)
        {
            IParameters parameters = member as IParameters;
            if (parameters != null)
            {
                if (((parametersInfo == null) || (parametersInfo.Length == 0)) &&
                    ((parameters.Parameters == null) || (parameters.Parameters.Count == 0)))
                {
                    return true;
                }
                else if (parametersInfo != null)
                {
                    ParameterCollection parameterCol = parameters.Parameters;
                    if (parameterCol != null)
                    {
                        // The loop runs over the member's parameters and indexes parametersInfo
                        // with the same i, so the descriptor array must be at least as long. For
                        // calls from GetBestMember, its parameter-count filter keeps the two
                        // lengths equal.
                        for (int i = 0, count = parameterCol.Count; i < count; i++)
                        {
                            var pCE = parameterCol[i];
                            var pInfo = parametersInfo[i];

                            if (pCE != null && pInfo != null)
                            {
                                // Names are compared without the length pre-check used elsewhere.
                                // For example, "value" and "Value" match only in a
                                // case-insensitive comparison.
                                if (string.Compare(pCE.Name, pInfo.Name,
                                                                                        (isCaseSensitive) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) != 0)
                                {
                                    return false;
                                }

                                var rtInfo = pInfo.ReturnType;
                                var rt = pCE.ReturnType;

                                if (!CompareReturnTypes(rtInfo, rt, isCaseSensitive))
                                {
                                    return false;
                                }
                            }

                        }
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Compares a type descriptor with a parsed type in order: array rank count, nullability,
        /// name (skipped when either name is null), then generic arguments pair by pair,
        /// recursively. A null on either side counts as a match, and so does a null
        /// generic-argument list on either side. For example, descriptors for List&lt;int&gt; and
        /// List&lt;string&gt; fail at the recursive comparison of the single argument.
        /// </summary>
        private static bool CompareReturnTypes(typeCore.IReturnTypeInfo returnTypeInfo, IReturnType returnType, bool isCaseSensitive)
        {
            if (returnType != null && returnTypeInfo != null)
            {
                int arrayCount = 0;

                if (returnTypeInfo.GetArrayRank() != null)
                {
                    // The length of the descriptor's rank array is compared with ArrayCount, and a
                    // null rank array counts as zero. So a non-array descriptor matches only a
                    // type whose ArrayCount is 0.
                    arrayCount = returnTypeInfo.GetArrayRank().Length;
                }

                if (arrayCount != returnType.ArrayCount)
                {
                    return false;
                }

                if (returnTypeInfo.IsNullable != returnType.IsNullable)
                {
                    return false;
                }

                // A length mismatch rejects the pair before the full comparison, as in the other
                // name checks here.
                if (returnTypeInfo.Name != null && returnType.Name != null)
                {
                    if (returnTypeInfo.Name.Length != returnType.Name.Length)
                    {
                        return false;
                    }

                    if (string.Compare(returnTypeInfo.Name, returnType.Name,
                                       (isCaseSensitive) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        return false;
                    }
                }

                // Generic argument counts must agree before the pairwise recursion, e.g.
                // Dictionary<K, V> against a one-argument descriptor fails here.
                ReturnTypeCollection returnTypeCol = returnType.GenericArguments;

                typeCore.IReturnTypeInfo[] typeArguments = returnTypeInfo.GetGenericArguments();

                if (returnTypeCol != null && typeArguments != null)
                {
                    if (returnTypeCol.Count != typeArguments.Length)
                    {
                        return false;
                    }

                    for (int i = 0, count = returnTypeCol.Count; i < count; i++)
                    {
                        if (!CompareReturnTypes(typeArguments[i], returnTypeCol[i], isCaseSensitive))
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Collects parameter descriptors for the member kinds that carry them: methods, events and
        /// property bases, tested in that order. Returns null for any other member, which the
        /// overload matching treats as having no parameters.
        /// </summary>
        private static typeCore.IParameterInfo[] GetParametersFromMember(typeCore.IMemberInfo memberInfo)
        {
            typeCore.IParameterInfo[] parametersInfo = null;
            var methodInfo = memberInfo as typeCore.IMethodInfo;
            if (methodInfo != null)
            {
                parametersInfo = methodInfo.GetParameters();
            }
            else
            {
                var eventInfo = memberInfo as typeCore.IEventInfo;
                if (eventInfo != null)
                {
                    parametersInfo = eventInfo.GetParameters();
                }
                else
                {
                    var propBaseInfo = memberInfo as typeCore.IPropertyBaseInfo;
                    if (propBaseInfo != null)
                    {
                        parametersInfo = propBaseInfo.GetParameters();
                    }
                }
            }

            return parametersInfo;
        }
    }
}
