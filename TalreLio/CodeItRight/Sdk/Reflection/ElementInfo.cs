/*
 * Provides an abstract, serializable base for element descriptors. It answers every kind question
 * by checking at runtime which interfaces the instance implements, so the Is... properties and
 * To... conversions follow whatever a derived class implements. IsValid and ResolveProjectFile
 * test the kinds in a fixed order, and some kinds are resolved to live project objects through
 * CodeElementFactory. IsInScope decides whether a rule's RuleScopes flags select the element. The
 * static AddAttribute and GetAttributes map info objects to live code elements, then either run a
 * SaveAddAttributeCommand or turn attribute sections back into info objects, while ordering is
 * left to the abstract CompareTo.
 */
using System;
using System.Globalization;
using System.Collections;
using System.IO;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Commands;
using TalreLio.CodeItRight.Sdk.Reflection;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Sdk.Reflection
{
    /// <summary>
    /// SerializableAttribute is not inherited, so each derived class must carry its own
    /// [Serializable] to be serialized through the formatter.
    /// </summary>
    [Serializable]
    abstract public class ElementInfo : IElementInfo, IComparable
    {
        #region Constructors

        /// <summary>
        /// Protected so that only derived element kinds can be created; this base holds no state to
        /// initialize.
        /// </summary>
        protected ElementInfo()
        {

        }

        #endregion

        #region Protected Methods

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Derived classes should access this method")]
        protected abstract int CompareTo(IElementInfo compValue);

        #endregion

        #region IElementInfo Members

        /// <summary>
        /// Kind checks test the interfaces this instance implements, so the answers are not
        /// exclusive: an object implementing both IMemberInfo and IMethodInfo reports true for
        /// IsMemberInfo and IsMethodInfo alike.
        /// </summary>
        bool IElementInfo.IsCodeElementInfo
        {
            get { return this is ICodeElementInfo; }
        }

        bool IElementInfo.IsTypeInfo
        {
            get { return this is ITypeInfo; }
        }

        bool IElementInfo.IsEnumInfo
        {
            get { return this is IEnumInfo; }
        }

        bool IElementInfo.IsClassInfo
        {
            get { return this is IClassInfo; }
        }

        bool IElementInfo.IsMemberInfo
        {
            get { return this is IMemberInfo; }
        }

        bool IElementInfo.IsMethodInfo
        {
            get { return this is IMethodInfo; }
        }

        bool IElementInfo.IsPropertyInfo
        {
            get { return this is IPropertyInfo; }
        }

        bool IElementInfo.IsFieldInfo
        {
            get { return this is IFieldInfo; }
        }

        bool IElementInfo.IsEnumMemberInfo
        {
            get { return this is IEnumMemberInfo; }
        }

        bool IElementInfo.IsParameterInfo
        {
            get { return this is IParameterInfo; }
        }

        bool IElementInfo.IsAssemblyInfo
        {
            get { return this is IAssemblyInfo; }
        }

        /// <summary>
        /// The To... conversions use as, so they return null instead of throwing when the instance
        /// is not of that kind; callers pair them with the matching Is... property or test the
        /// result for null.
        /// </summary>
        ICodeElementInfo IElementInfo.ToCodeElementInfo()
        {
            return this as ICodeElementInfo;
        }

        ITypeInfo IElementInfo.ToTypeInfo()
        {
            return this as ITypeInfo;
        }

        IEnumInfo IElementInfo.ToEnumInfo()
        {
            return this as IEnumInfo;
        }

        IClassInfo IElementInfo.ToClassInfo()
        {
            return this as IClassInfo;
        }

        IMemberInfo IElementInfo.ToMemberInfo()
        {
            return this as IMemberInfo;
        }

        IMethodInfo IElementInfo.ToMethodInfo()
        {
            return this as IMethodInfo;
        }

        IPropertyInfo IElementInfo.ToPropertyInfo()
        {
            return this as IPropertyInfo;
        }

        IFieldInfo IElementInfo.ToFieldInfo()
        {
            return this as IFieldInfo;
        }

        IEnumMemberInfo IElementInfo.ToEnumMemberInfo()
        {
            return this as IEnumMemberInfo;
        }

        IParameterInfo IElementInfo.ToParameterInfo()
        {
            return this as IParameterInfo;
        }

        IAssemblyInfo IElementInfo.ToAssemblyInfo()
        {
            return this as IAssemblyInfo;
        }

        /// <summary>
        /// The result depends on kind. A code element is valid only when the lookup finds both the
        /// live element and its project file. Expressions, regions, statements, comments, XML
        /// comments and IVisualStudioInfo are accepted without any lookup. Project files, projects
        /// and solutions are valid when CodeElementFactory resolves them, and everything else is
        /// invalid.
        /// </summary>
        bool IElementInfo.IsValid()
        {
            object element;
            IProjectFile projectFile;

            // Is there a code element?
            ICodeElementInfo codeElementInfo = this as ICodeElementInfo;
            // A failed code element lookup does not return false here but falls through to the
            // remaining checks, so an object that also implements one of the later interfaces can
            // still be reported valid.
            if (codeElementInfo != null)
            {
                CodeElementInfo.FindCodeElementAndProjectFile(codeElementInfo, out element, out projectFile);
                if (element != null && projectFile != null)
                {
                    return true;
                }
            }

            // These kinds return true without consulting the project, so a stale expression,
            // region, statement or comment descriptor still counts as valid.
            IExpressionInfo expressionInfo = this as IExpressionInfo;
            if (expressionInfo != null)
            {
                return true;
            }

            ICodeRegionInfo codeRegionInfo = this as ICodeRegionInfo;
            if (codeRegionInfo != null)
            {
                return true;
            }

            IStatementInfo statementInfo = this as IStatementInfo;
            if (statementInfo != null)
            {
                return true;
            }

            ICommentInfo commentInfo = this as ICommentInfo;
            if (commentInfo != null)
            {
                return true;
            }

            IXmlCommentInfo xmlCommentInfo = this as IXmlCommentInfo;
            if (xmlCommentInfo != null)
            {
                return true;
            }

            // VisualStudio.
            IVisualStudioInfo visualStudioInfo = this as IVisualStudioInfo;
            if (visualStudioInfo != null)
            {
                return true;
            }

            // Project file?
            IProjectFileInfo projectFileInfo = this as IProjectFileInfo;
            // Each of the last three kinds returns its lookup result and stops, so an object of
            // these kinds never reaches the later checks or the final false.
            if (projectFileInfo != null)
            {
                IProjectFile projectFileFound = CodeElementFactory.GetProjectFile(projectFileInfo);
                return (projectFileFound != null);
            }

            // Project?
            IProjectInfo projectInfo = this as IProjectInfo;
            if (projectInfo != null)
            {
                IProject projectFound = CodeElementFactory.GetProject(projectInfo);
                return (projectFound != null);
            }

            // Solution?
            ISolutionInfo solutionInfo = this as ISolutionInfo;
            if (solutionInfo != null)
            {
                ISolution solutionFound = CodeElementFactory.GetSolution(solutionInfo);
                return (solutionFound != null);
            }

            // Reached only when the instance implements none of the tested interfaces, or when it
            // is a code element whose lookup failed and no later kind matched.
            return false;
        }

        /// <summary>
        /// The checks run in a fixed order and the first matching kind decides the result. A kind
        /// whose parent or file list is missing falls through to the next check, and null means no
        /// project file could be found.
        /// </summary>
        IProjectFileInfo IElementInfo.ResolveProjectFile()
        {
            // a local variable?
            ILocalVariableInfo localVariableInfo = this as ILocalVariableInfo;
            // A local variable without a parent does not return here; it continues down the checks
            // and ends with null unless it also implements a later interface.
            if (localVariableInfo != null && localVariableInfo.Parent != null)
            {
                return localVariableInfo.Parent.ProjectFile;
            }

            // a member?
            IMemberInfo memberInfo = this as IMemberInfo;
            // Members return their own ProjectFile directly, which may itself be null; no further
            // checks are tried for them.
            if (memberInfo != null)
            {
                return memberInfo.ProjectFile;
            }

            // a class or enum?
            ITypeInfo typeInfo = this as ITypeInfo;
            if (typeInfo != null)
            {
                // A type can report several project files, so one is chosen. Example: for
                // [Form1.Designer.cs, Form1.cs] where only the first is flagged generated by
                // RuleUtilities, Form1.cs is returned; if both are flagged, Form1.Designer.cs is
                // returned.
                IProjectFileInfo[] projectFileInfos = typeInfo.GetProjectFiles();
                // A null or empty array skips on to the namespace check instead of returning.
                if (projectFileInfos != null && projectFileInfos.Length > 0)
                {
                    // There is only one project file, return it.
                    if (projectFileInfos.Length == 1)
                    {
                        return projectFileInfos[0];
                    }
                    // Return the first project file that is not generated.
                    int upper = projectFileInfos.Length;
                    for (int i = 0; i < upper; i++)
                    {
                        IProjectFileInfo projectFileInfo = projectFileInfos[i];
                        if (!RuleUtilities.IsGeneratedProjectFile(projectFileInfo.FullName))
                        {
                            return projectFileInfo;
                        }
                    }
                    // There are only generated project files. return the first.
                    return projectFileInfos[0];
                }
            }

            // a namespace? (no actual namespace object)
            INamespaceInfo namespaceInfo = this as INamespaceInfo;
            // A namespace has no file of its own, so the first file of its first type stands in.
            // That file is not filtered for generated files the way the type branch above filters
            // them.
            if (namespaceInfo != null)
            {
                ITypeInfo[] typeInfos = namespaceInfo.GetTypes();
                if (typeInfos != null && typeInfos.Length > 0)
                {
                    IProjectFileInfo[] projectFileInfos = typeInfos[0].GetProjectFiles();
                    if (projectFileInfos != null && projectFileInfos.Length > 0)
                    {
                        return projectFileInfos[0];
                    }
                }
            }

            // a parameter?
            IParameterInfo parameterInfo = this as IParameterInfo;
            // Parameters resolve through the member that owns them; a parameter without a parent
            // continues to the later checks.
            if (parameterInfo != null && parameterInfo.Parent != null)
            {
                return parameterInfo.Parent.ProjectFile;
            }

            // an expression?
            IExpressionInfo expressionInfo = this as IExpressionInfo;
            if (expressionInfo != null)
            {
                return expressionInfo.ProjectFile;
            }

            // an statement?
            IStatementInfo statementInfo = this as IStatementInfo;
            // Statements resolve through their owning Member, and a statement with no Member falls
            // through.
            if (statementInfo != null && statementInfo.Member != null)
            {
                return statementInfo.Member.ProjectFile;
            }

            // a code region?
            CodeRegionInfo codeRegionInfo = this as CodeRegionInfo;
            // From here the casts use the concrete classes CodeRegionInfo, CommentInfo and
            // XmlCommentInfo, not their interfaces, so other implementations of ICodeRegionInfo,
            // ICommentInfo or IXmlCommentInfo do not match these branches.
            if (codeRegionInfo != null)
            {
                return codeRegionInfo.ProjectFileInfo;
            }

            // a comment?
            CommentInfo commentInfo = this as CommentInfo;
            if (commentInfo != null)
            {
                return commentInfo.ProjectFile;
            }

            // a xmlcomment?
            XmlCommentInfo xmlCommentInfo = this as XmlCommentInfo;
            if (xmlCommentInfo != null)
            {
                return xmlCommentInfo.ProjectFile;
            }

            // a javascript function?
            IJavaScriptFunctionInfo javaScriptFunctionInfo = this as IJavaScriptFunctionInfo;
            if (javaScriptFunctionInfo != null)
            {
                return javaScriptFunctionInfo.ProjectFile;
            }

            // a javascript parameter?
            IJavaScriptParameterInfo javaScriptParameterInfo = this as IJavaScriptParameterInfo;
            if (javaScriptParameterInfo != null)
            {
                return javaScriptParameterInfo.ProjectFile;
            }

            // a javascript global variable?
            IJavaScriptGlobalVariableInfo javaScriptGlobalVariableInfo = this as IJavaScriptGlobalVariableInfo;
            if (javaScriptGlobalVariableInfo != null)
            {
                return javaScriptGlobalVariableInfo.ProjectFile;
            }

            // a javascript variable?
            IJavaScriptVariableInfo javaScriptVariableInfo = this as IJavaScriptVariableInfo;
            if (javaScriptVariableInfo != null)
            {
                return javaScriptVariableInfo.ProjectFile;
            }

            // a Html tag?
            IHtmlTagInfo htmlTagInfo = this as IHtmlTagInfo;
            if (htmlTagInfo != null)
            {
                return htmlTagInfo.ProjectFile;
            }
            
            // Reached by kinds with no file mapping, such as project, solution or assembly
            // descriptors, and by kinds whose parent links were null above.
            return null;
        }

        /// <summary>
        /// Returns true at the first rule that admits the element. RuleScopes.All admits
        /// everything, and a list of structural and script kinds is admitted whatever the flags.
        /// Enum members are always admitted, while types and members are admitted when at least one
        /// requested flag matches one of their modifiers.
        /// </summary>
        bool IElementInfo.IsInScope(RuleScopes scopes)
        {
            // all
            if (scopes == RuleScopes.All)
            {
                return true;
            }

            // VisualStudio
            if (this is IVisualStudioInfo)
            {
                return true;
            }

            // Project
            if (this is IProjectInfo)
            {
                return true;
            }

            // Solution
            if (this is ISolutionInfo)
            {
                return true;
            }

            // Project File.
            if (this is IProjectFileInfo)
            {
                return true;
            }

            // Assembly.
            if (this is IAssemblyInfo)
            {
                return true;
            }

            // Code Region?
            if (this is ICodeRegionInfo)
            {
                return true;
            }

            // a namespace?
            if (this is INamespaceInfo)
            {
                return true;
            }

            // Local Variable?
            if (this is ILocalVariableInfo)
            {
                return true;
            }

            // Expression Element?
            if (this is IExpressionElementInfo)
            {
                return true;
            }

            // Expression?
            if (this is IExpressionInfo)
            {
                return true;
            }

            // Statement Element?
            if (this is IStatementElementInfo)
            {
                return true;
            }

            // Statement?
            if (this is IStatementInfo)
            {
                return true;
            }

            // Comment Element?
            if (this is ICommentElementInfo)
            {
                return true;
            }

            // XmlComment Element?
            if (this is IXmlCommentElementInfo)
            {
                return true;
            }

            // JavaScript function?
            if (this is IJavaScriptFunctionInfo)
            {
                return true;
            }

            // JavaScript global variable?
            if (this is IJavaScriptGlobalVariableInfo)
            {
                return true;
            }

            // JavaScript function parameter?
            if (this is IJavaScriptParameterInfo)
            {
                return true;
            }

            // Javascript local variable?
            if (this is IJavaScriptVariableInfo)
            {
                return true;
            }

            // Parameter?
            if (this is IParameterInfo)
            {
                return true;
            }

            // Types test only New, Public, Protected, Internal, Private, Abstract and Sealed, so
            // member-only flags never admit a type. Example: scopes = Public | Static on an
            // internal type returns false, because Public does not match and Static is not tested
            // here.
            if (this is ITypeInfo)
            {
                ITypeInfo typeInfo = (ITypeInfo)this;

                //		- New: type and member hides an inherited member
                if ((scopes & RuleScopes.New) != 0)
                {
                    if (typeInfo.IsNew)
                    {
                        return true;
                    }
                }
                //		- Public
                if ((scopes & RuleScopes.Public) != 0)
                {
                    if (typeInfo.IsPublic)
                    {
                        return true;
                    }
                }
                //		- Protected
                if ((scopes & RuleScopes.Protected) != 0)
                {
                    if (typeInfo.IsProtected)
                    {
                        return true;
                    }
                }
                //		- Internal
                if ((scopes & RuleScopes.Internal) != 0)
                {
                    if (typeInfo.IsInternal)
                    {
                        return true;
                    }
                }
                //		- Private
                if ((scopes & RuleScopes.Private) != 0)
                {
                    if (typeInfo.IsPrivate)
                    {
                        return true;
                    }
                }
                //		- Abstract
                if ((scopes & RuleScopes.Abstract) != 0)
                {
                    if (typeInfo.IsAbstract)
                    {
                        return true;
                    }
                }
                //		- Sealed
                if ((scopes & RuleScopes.Sealed) != 0)
                {
                    if (typeInfo.IsSealed)
                    {
                        return true;
                    }
                }
            }
            else
            {
                // The else branch means an ITypeInfo is never evaluated as a member. Enum members
                // are admitted regardless of flags, before any member modifier is read.
                if (this is IEnumMemberInfo)
                {
                    return true;
                }

                // Members test the same accessibility flags as types plus Static, Readonly,
                // Virtual, Override, Extern and Const.
                if (this is IMemberInfo)
                {
                    IMemberInfo memberInfo = (IMemberInfo)this;

                    //		- New: type and member hides an inherited member
                    if ((scopes & RuleScopes.New) != 0)
                    {
                        if (memberInfo.IsNew)
                        {
                            return true;
                        }
                    }
                    //		- Public
                    if ((scopes & RuleScopes.Public) != 0)
                    {
                        if (memberInfo.IsPublic)
                        {
                            return true;
                        }
                    }
                    //		- Protected
                    if ((scopes & RuleScopes.Protected) != 0)
                    {
                        if (memberInfo.IsProtected)
                        {
                            return true;
                        }
                    }
                    //		- Internal
                    if ((scopes & RuleScopes.Internal) != 0)
                    {
                        if (memberInfo.IsInternal)
                        {
                            return true;
                        }
                    }
                    //		- Private
                    if ((scopes & RuleScopes.Private) != 0)
                    {
                        if (memberInfo.IsPrivate)
                        {
                            return true;
                        }
                    }
                    //		- Abstract
                    if ((scopes & RuleScopes.Abstract) != 0)
                    {
                        if (memberInfo.IsAbstract)
                        {
                            return true;
                        }
                    }
                    //		- Sealed
                    if ((scopes & RuleScopes.Sealed) != 0)
                    {
                        if (memberInfo.IsSealed)
                        {
                            return true;
                        }
                    }
                    //		- Static
                    if ((scopes & RuleScopes.Static) != 0)
                    {
                        if (memberInfo.IsStatic)
                        {
                            return true;
                        }
                    }
                    //		- Readonly
                    if ((scopes & RuleScopes.Readonly) != 0)
                    {
                        if (memberInfo.IsReadonly)
                        {
                            return true;
                        }
                    }
                    //		- Virtual
                    if ((scopes & RuleScopes.Virtual) != 0)
                    {
                        if (memberInfo.IsVirtual)
                        {
                            return true;
                        }
                    }
                    //		- Override
                    if ((scopes & RuleScopes.Override) != 0)
                    {
                        if (memberInfo.IsOverride)
                        {
                            return true;
                        }
                    }
                    //		- Extern
                    if ((scopes & RuleScopes.Extern) != 0)
                    {
                        if (memberInfo.IsExtern)
                        {
                            return true;
                        }
                    }
                    //		- Const
                    if ((scopes & RuleScopes.Const) != 0)
                    {
                        // The Const flag is matched against IsLiteral.
                        if (memberInfo.IsLiteral)
                        {
                            return true;
                        }
                    }
                }
            }

            // Also reached when scopes is zero for a type or member, since no flag can intersect,
            // and for instances of no listed kind.
            return false;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Add an attribute.
        /// </summary>
        public static void AddAttribute(IElementInfo elementInfo, AttributeTargets targets, string attributeName, string[] arguments)
        {
            // Whichever branch matches the element's kind fills these three locals. The command
            // runs only if both codeElement and projectFile end up set, so an unmatched kind, or
            // an assembly whose merged collection is empty, returns without adding anything.
            object codeElement = null;
            IProjectFile projectFile = null;
            AttributeSectionCollection atts = null;
            
            //namespace
            INamespaceDeclarationInfo namespaceDeclarationInfo = elementInfo as INamespaceDeclarationInfo;
            if (namespaceDeclarationInfo != null)
            {
                throw new NotImplementedException();
            }

            //member
            IMemberInfo memberInfo = elementInfo as IMemberInfo;
            IMember member = null;
            // A member that CodeElementFactory cannot resolve throws CirCorrectException instead
            // of being skipped.
            if (memberInfo != null)
            {
                member = CodeElementFactory.GetMember(memberInfo);
                if (member != null)
                {
                    projectFile = member.ProjectFile;
                    codeElement = member;
                    atts = member.Attributes;
                }
                else
                {
                    throw new CirCorrectException("Internal error - Can't add attribute to member \"" + memberInfo.FullyQualifiedName + "\" because the member is invalid.");
                }
            }

            //type
            ITypeInfo typeInfo = elementInfo as ITypeInfo;
            IType type = null;
            if (typeInfo != null)
            {
                type = CodeElementFactory.GetType(typeInfo);
                // A type's attributes are read through IClassBase, and its target file is the file
                // of the first declaration, so that file receives the new attribute.
                if (type != null && type.TypeDeclarations != null)
                {
                    projectFile = type.TypeDeclarations.FirstDeclaration.ProjectFile;
                    codeElement = type;
                    atts = ((IClassBase)type).Attributes;
                }
                else
                {
                    throw new CirCorrectException("Can't add attribute to type \"" + typeInfo.FullyQualifiedName + "\" because the type is not invalid.");
                }
            }

            //assembly
            IAssemblyInfo assemblyInfo = elementInfo as IAssemblyInfo;
            if (assemblyInfo != null)
            {
                IProject project = CodeElementFactory.GetProject(assemblyInfo);
                if (project != null)
                {
                    // AssemblyAttributes maps files to attribute collections. Non-null collections
                    // are merged into one, so the command sees every assembly-level section at
                    // once.
                    Hashtable files = project.AssemblyAttributes;

                    if (files == null || files.Count == 0)
                    {
                        throw new CirCorrectException("Assembly does not have any attributes.");
                    }

                    //merge all possible files
                    atts = new AttributeSectionCollection();
                    foreach (AttributeSectionCollection fileAts in files.Values)
                    {
                        if (fileAts != null)
                        {
                            atts.AddRange(fileAts);
                        }
                    }

                    //find a preferred file (AssemblyInfo.cs)
                    if (atts.Count > 0)
                    {
                        codeElement = project;

                        try
                        {
                            int upper = atts.Count;
                            // The first section whose file name without extension equals
                            // AssemblyInfo (case-insensitive, invariant culture) decides the file.
                            // Examples are Properties/AssemblyInfo.cs or AssemblyInfo.vb.
                            for (int i = 0; i < upper; i++)
                            {
                                if (atts[i].ProjectFile != null && String.Compare(Path.GetFileNameWithoutExtension(atts[i].ProjectFile.FullName), "AssemblyInfo", true, CultureInfo.InvariantCulture) == 0)
                                {
                                    projectFile = atts[i].ProjectFile;
                                    break;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors while searching are logged through the handled-exception
                            // service instead of propagating, so the fallback below still applies.
                            IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                            handledExceptionService.LogExceptionHandler(ex);
                        }

                        if (projectFile == null)
                        {
                            // This fallback takes the first merged section's file. If that section
                            // has no ProjectFile, projectFile stays null and no command runs.
                            projectFile = atts[0].ProjectFile;
                        }
                    }
                }
            }

            if (codeElement != null && projectFile != null)
            {
                // The using block disposes the command after Run, whether Run completes or throws.
                using (SaveAddAttributeCommand command = new SaveAddAttributeCommand(codeElement, targets, atts, attributeName, projectFile, arguments))
                {
                    command.Run();
                }
            }
        }

        /// <summary>
        /// Get an array of <see cref="IAttributeSectionInfo"/> objects. Handles all all IElementInfo types allowed by the
        /// IAttributeRenameProvider.
        /// </summary>
        public static IAttributeSectionInfo[] GetAttributes(ICodeElementInfo codeElementInfo)
        {
            // member.
            IMemberInfo memberInfo = codeElementInfo as IMemberInfo;
            // Resolution order is member, then parameter, then type. An element that is none of
            // these, or that resolves to nothing, yields null rather than an empty array.
            if (memberInfo != null)
            {
                IMember member = CodeElementFactory.GetMember(memberInfo);
                if (member != null)
                {
                    return CodeElementInfoFactory.GetAttributeSectionInfoArray(member.Attributes.GetArray());
                }
            }

            // parameter.
            IParameterInfo parameterInfo = codeElementInfo as IParameterInfo;
            if (parameterInfo != null)
            {
                IParameter parameter = CodeElementFactory.GetParameter(parameterInfo);
                // A parameter whose Attributes collection is null is handled like an unresolved
                // one and falls through toward null.
                if (parameter != null && parameter.Attributes != null)
                {
                    return CodeElementInfoFactory.GetAttributeSectionInfoArray(parameter.Attributes.GetArray());
                }
            }

            // type.
            ITypeInfo typeInfo = codeElementInfo as ITypeInfo;
            if (typeInfo != null)
            {
                // The type info is first passed through ChangedCodeElementInfoFactory, and that
                // result is what gets resolved. Attributes are read only if the live type
                // implements IDecoration.
                ITypeInfo changedTypeInfo = ChangedCodeElementInfoFactory.GetChangedCodeElementInfo(typeInfo) as ITypeInfo;
                IDecoration type = CodeElementFactory.GetType(changedTypeInfo) as IDecoration;
                if (type != null)
                {
                    return CodeElementInfoFactory.GetAttributeSectionInfoArray(type.Attributes.GetArray());
                }
            }

            return null;
        }

        #endregion

        #region IComparable Members

        /// <inherit />
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes", Justification = "This method is relaunch to an instance method.")]
        int IComparable.CompareTo(object value)
        {
            // Any argument that is not an IElementInfo, including null, reaches the derived
            // CompareTo as null, so that method decides how such values sort.
            return CompareTo(value as IElementInfo);
        }

        #endregion
    }
}
