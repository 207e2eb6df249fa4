/*
 * Finds and loads the SDK assembly at run time, then binds delegate fields to the public static
 * methods of its CodeElementInfoFactory type. Those methods turn code-model objects into their
 * info counterparts, such as solutions, types, members, comments, script items and HTML tags. The
 * resolved type is kept in CachedType and mirrored in ruleType. While CachedType is non-null,
 * later calls skip the probing and binding and just return it. Other code in the class needs this
 * method to have run and found the type before the delegate fields hold anything bound here.
 */
using System;
using System.Reflection;
using System.IO;

using TalreLio.CodeObjectModel.Reflection;

using TalreLio.CodeItRight.Sdk.Core.Reflection;

using TalreLio.Core.Services;
using TalreLio.Core.ExceptionHandling;

namespace Analysis
{
    internal sealed partial class AnalyzeService :
        TalreLio.Core.Services.AbstractService, IAnalyzeService
    {
        /// <summary>
        /// Returns the SDK factory type, or null when the DLL or the type cannot be found. In the
        /// null case CachedType stays null, so the whole search and load is tried again on the next
        /// call.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        private System.Type ResolveFactoryType()
        {
            // Probing, loading and binding happen only while CachedType is null; once it is set,
            // control falls straight through to the final assignment.
            if (CachedType == null)
            {
                Assembly a = null;
                string path = null;

                // Probe order is the IDE folder, then the IDE private-assemblies folder, then the
                // folder of the executing assembly, then the installed-app folder. Each later step
                // runs only if the previous candidate is null or missing. For example, with
                // IdePath set but no DLL there, and the DLL present under the private-assemblies
                // folder, the path from the second step is the one loaded.
                string idePath = FileUtilityService.IdePath;
                if (idePath != null) path = Path.Combine(idePath, "TalreLio.CodeItRight.Sdk.dll");

                // The null test short-circuits before File.Exists, which also covers IdePath
                // having been null so that no candidate was built.
                if (path == null || File.Exists(path) == false)
                {
                    string privateAssembliesPath = FileUtilityService.IdePrivateAssembliesPath;
                    if (privateAssembliesPath != null) path = Path.Combine(privateAssembliesPath, "TalreLio.CodeItRight.Sdk.dll");
                }

                if (path == null || File.Exists(path) == false)
                {
                    // Fallback to the directory that holds the executing assembly. The log entry
                    // below is written whenever this step is reached, before the file's existence
                    // is checked and regardless of LogUnhandledExceptions.
                    path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "TalreLio.CodeItRight.Sdk.dll");
                    UnhandledExceptionManager.LogHandler("Loaded SDK for cmd version: " + path);
                }

                if (path == null || File.Exists(path) == false)
                {
                    // Last candidate. If it is missing too, the else branch below logs this
                    // installed-app path as the one that was not found.
                    path = Path.Combine(TalreLio.Core.Services.FileUtilityService.InstalledAppPath, "TalreLio.CodeItRight.Sdk.dll");
                }

                if (File.Exists(path) == true)
                {
                    try
                    {
                        // LoadFile accepts only an absolute path, so the candidate goes through
                        // GetFullPath first. A load failure is logged and swallowed, which leaves
                        // the assembly null and therefore CachedType null.
                        a = System.Reflection.Assembly.LoadFile(Path.GetFullPath(path));
                        if (LogUnhandledExceptions) UnhandledExceptionManager.LogHandler("Loaded SDK: " + path);
                    }
                    catch (Exception ex)
                    {
                        UnhandledExceptionManager.LogExceptionHandler(ex);
                    }
                }
                else
                {
                    UnhandledExceptionManager.LogHandler("Cannot find Sdk assembly: " + (path ?? "null"));
                }

                // Assembly.GetType(string) returns null rather than throwing when the name is
                // absent, so a loaded assembly without the factory type also ends with CachedType
                // null.
                CachedType = a != null ? a.GetType("TalreLio.CodeItRight.Sdk.CodeElementInfoFactory") : null;

                if (CachedType != null)
                {
                    // If ruleType already refers to this same type, the delegates are taken as
                    // already bound and the method returns without rebinding. The assignment keeps
                    // both fields equal.
                    if (ruleType == CachedType) { CachedType = ruleType; return CachedType; }
                    // ruleType stays null while the binding below runs and is set to the type only
                    // at the end of the method.
                    ruleType = null;

                    // Only public static methods are searched. The binder is null and each lookup
                    // passes an exact parameter-type array, so only an overload with exactly those
                    // parameters matches.
                    BindingFlags bf = BindingFlags.Public | BindingFlags.Static | BindingFlags.InvokeMethod;

                    // Each delegate type must match its method's parameters and return type. A
                    // missing or mismatched method makes GetMethod return null or CreateDelegate
                    // reject it, and the exception leaves this method after CachedType has already
                    // been assigned.
                    solutionCache = (InfoConverter<ISolution, ISolutionInfo>)Delegate.CreateDelegate(
                        typeof(InfoConverter<ISolution, ISolutionInfo>),
                        CachedType.GetMethod("GetSolutionInfo", bf, null, new Type[] { typeof(ISolution) }, null));

                    projectCache = (InfoConverter<IProject, IProjectInfo>)Delegate.CreateDelegate(
                        typeof(InfoConverter<IProject, IProjectInfo>),
                        CachedType.GetMethod("GetProjectInfo", bf, null, new Type[] { typeof(IProject) }, null));

                    // The empty Type array selects the parameterless overload, matching a Producer
                    // that takes no arguments and only returns the info.
                    visualStudioCache = (Producer<IVisualStudioInfo>)Delegate.CreateDelegate(
                        typeof(Producer<IVisualStudioInfo>),
                        CachedType.GetMethod("GetVisualStudioInfo", bf, null, new Type[0], null));

                    namespaceCache = (InfoConverter<INamespace, INamespaceInfo>)Delegate.CreateDelegate(
                        typeof(InfoConverter<INamespace, INamespaceInfo>),
                        CachedType.GetMethod("GetNamespaceInfo", bf, null, new Type[] { typeof(INamespace) }, null));

                    // Module, class, struct, interface, delegate and enum lookups all return
                    // ITypeInfo, each bound to its own method chosen by the element's interface
                    // type.
                    moduleCache = (InfoConverter<IModule, ITypeInfo>)Delegate.CreateDelegate(
                        typeof(InfoConverter<IModule, ITypeInfo>),
                        CachedType.GetMethod("GetModuleInfo", bf, null, new Type[] { typeof(IModule) }, null));
                    classCache = (InfoConverter<IClass, ITypeInfo>)Delegate.CreateDelegate(
                        typeof(InfoConverter<IClass, ITypeInfo>),
                        CachedType.GetMethod("GetClassInfo", bf, null, new Type[] { typeof(IClass) }, null));
                    structCache = (InfoConverter<IStruct, ITypeInfo>)Delegate.CreateDelegate(
                        typeof(InfoConverter<IStruct, ITypeInfo>),
                        CachedType.GetMethod("GetStructInfo", bf, null, new Type[] { typeof(IStruct) }, null));
                    interfaceCache = (InfoConverter<IInterface, ITypeInfo>)Delegate.CreateDelegate(
                        typeof(InfoConverter<IInterface, ITypeInfo>),
                        CachedType.GetMethod("GetInterfaceInfo", bf, null, new Type[] { typeof(IInterface) }, null));
                    delegateCache = (InfoConverter<IDelegate, ITypeInfo>)Delegate.CreateDelegate(
                        typeof(InfoConverter<IDelegate, ITypeInfo>),
                        CachedType.GetMethod("GetDelegateInfo", bf, null, new Type[] { typeof(IDelegate) }, null));
                    enumCache = (InfoConverter<IEnum, ITypeInfo>)Delegate.CreateDelegate(
                        typeof(InfoConverter<IEnum, ITypeInfo>),
                        CachedType.GetMethod("GetEnumInfo", bf, null, new Type[] { typeof(IEnum) }, null));

                    // Enum members get their own IEnumMemberInfo result. The operator through
                    // event lookups below, and the general member lookup, all return IMemberInfo.
                    enumMemberCache = (InfoConverter<IEnumMember, IEnumMemberInfo>)Delegate.CreateDelegate(
                        typeof(InfoConverter<IEnumMember, IEnumMemberInfo>),
                        CachedType.GetMethod("GetEnumMemberInfo", bf, null, new Type[] { typeof(IEnumMember) }, null));
                    operatorCache = (InfoConverter<IOperator, IMemberInfo>)Delegate.CreateDelegate(
                        typeof(InfoConverter<IOperator, IMemberInfo>),
                        CachedType.GetMethod("GetOperatorInfo", bf, null, new Type[] { typeof(IOperator) }, null));
                    methodCache = (InfoConverter<IMethod, IMemberInfo>)Delegate.CreateDelegate(
                        typeof(InfoConverter<IMethod, IMemberInfo>),
                        CachedType.GetMethod("GetMethodInfo", bf, null, new Type[] { typeof(IMethod) }, null));
                    propertyCache = (InfoConverter<IProperty, IMemberInfo>)Delegate.CreateDelegate(
                        typeof(InfoConverter<IProperty, IMemberInfo>),
                        CachedType.GetMethod("GetPropertyInfo", bf, null, new Type[] { typeof(IProperty) }, null));
                    indexerCache = (InfoConverter<IIndexer, IMemberInfo>)Delegate.CreateDelegate(
                        typeof(InfoConverter<IIndexer, IMemberInfo>),
                        CachedType.GetMethod("GetIndexerInfo", bf, null, new Type[] { typeof(IIndexer) }, null));
                    constantCache = (InfoConverter<IConstant, IMemberInfo>)Delegate.CreateDelegate(
                        typeof(InfoConverter<IConstant, IMemberInfo>),
                        CachedType.GetMethod("GetConstantInfo", bf, null, new Type[] { typeof(IConstant) }, null));
                    fieldCache = (InfoConverter<IField, IMemberInfo>)Delegate.CreateDelegate(
                        typeof(InfoConverter<IField, IMemberInfo>),
                        CachedType.GetMethod("GetFieldInfo", bf, null, new Type[] { typeof(IField) }, null));
                    eventCache = (InfoConverter<IEvent, IMemberInfo>)Delegate.CreateDelegate(
                        typeof(InfoConverter<IEvent, IMemberInfo>),
                        CachedType.GetMethod("GetEventInfo", bf, null, new Type[] { typeof(IEvent) }, null));
                    // Bound to the overload taking the general IMember, alongside the specific
                    // member kinds above.
                    memberCache = (InfoConverter<IMember, IMemberInfo>)Delegate.CreateDelegate(
                        typeof(InfoConverter<IMember, IMemberInfo>),
                        CachedType.GetMethod("GetMemberInfo", bf, null, new Type[] { typeof(IMember) }, null));

                    localConstantCache = (InfoConverter<ILocalConstant, ILocalConstantInfo>)Delegate.CreateDelegate(
                        typeof(InfoConverter<ILocalConstant, ILocalConstantInfo>),
                        CachedType.GetMethod("GetLocalConstantInfo", bf, null, new Type[] { typeof(ILocalConstant) }, null));

                    variableCache = (InfoConverter<IVariable, IVariableInfo>)Delegate.CreateDelegate(
                        typeof(InfoConverter<IVariable, IVariableInfo>),
                        CachedType.GetMethod("GetVariableInfo", bf, null, new Type[] { typeof(IVariable) }, null));
                    // Unlike the one-argument converters, the parameter lookup takes the parameter
                    // together with an IMemberInfo, such as one returned by methodCache. A caller
                    // therefore needs a member info before it can get parameter info.
                    parameterCache = (BinaryMapper<IParameter, IMemberInfo, IParameterInfo>)Delegate.CreateDelegate(
                        typeof(BinaryMapper<IParameter, IMemberInfo, IParameterInfo>),
                        CachedType.GetMethod("GetParameterInfo", bf, null, new Type[] { typeof(IParameter), typeof(IMemberInfo) }, null));
                    expressionCache = (InfoConverter<IExpression, IExpressionElementInfo>)Delegate.CreateDelegate(
                        typeof(InfoConverter<IExpression, IExpressionElementInfo>),
                        CachedType.GetMethod("GetExpressionElementInfo", bf, null, new Type[] { typeof(IExpression) }, null));
                    statementCache = (InfoConverter<IStatement, IStatementElementInfo>)Delegate.CreateDelegate(
                        typeof(InfoConverter<IStatement, IStatementElementInfo>),
                        CachedType.GetMethod("GetStatementElementInfo", bf, null, new Type[] { typeof(IStatement) }, null));
                    projectFileCache = (InfoConverter<IProjectFile, IProjectFileInfo>)Delegate.CreateDelegate(
                        typeof(InfoConverter<IProjectFile, IProjectFileInfo>),
                        CachedType.GetMethod("GetProjectFileInfo", bf, null, new Type[] { typeof(IProjectFile) }, null));
                    // Region lookup likewise takes a second argument, an IProjectFileInfo of the
                    // kind projectFileCache returns.
                    regionCache = (BinaryMapper<IPPRegion, IProjectFileInfo, ICodeRegionInfo>)Delegate.CreateDelegate(
                        typeof(BinaryMapper<IPPRegion, IProjectFileInfo, ICodeRegionInfo>),
                        CachedType.GetMethod("GetCodeRegionInfo", bf, null, new Type[] { typeof(IPPRegion), typeof(IProjectFileInfo) }, null));

                    // Both comment lookups share the parameter list IComment, int, IProjectFile
                    // and differ only in method name and result type. The method name alone
                    // decides which one each field is bound to.
                    commentCache = (CommentInfoGetter<IComment, int, IProjectFile, ICommentElementInfo>)Delegate.CreateDelegate(
                        typeof(CommentInfoGetter<IComment, int, IProjectFile, ICommentElementInfo>),
                        CachedType.GetMethod("GetCommentElementInfo", bf, null, new Type[] { typeof(IComment), typeof(int), typeof(IProjectFile) }, null));
                    xmlCommentCache = (CommentInfoGetter<IComment, int, IProjectFile, IXmlCommentElementInfo>)Delegate.CreateDelegate(
                        typeof(CommentInfoGetter<IComment, int, IProjectFile, IXmlCommentElementInfo>),
                        CachedType.GetMethod("GetXmlCommentElementInfo", bf, null, new Type[] { typeof(IComment), typeof(int), typeof(IProjectFile) }, null));

                    scriptFunctionCache = (InfoConverter<IScriptFunction, IJavaScriptFunctionInfo>)Delegate.CreateDelegate(
                        typeof(InfoConverter<IScriptFunction, IJavaScriptFunctionInfo>),
                        CachedType.GetMethod("GetJavaScriptFunctionInfo", bf, null, new Type[] { typeof(IScriptFunction) }, null));
                    // The global-variable and plain-variable script lookups both take
                    // IScriptVariable; only the method name and the result type tell them apart.
                    globalVariableCache = (InfoConverter<IScriptVariable, IJavaScriptGlobalVariableInfo>)Delegate.CreateDelegate(
                        typeof(InfoConverter<IScriptVariable, IJavaScriptGlobalVariableInfo>),
                        CachedType.GetMethod("GetJavaScriptGlobalVariableInfo", bf, null, new Type[] { typeof(IScriptVariable) }, null));
                    scriptVariableCache = (InfoConverter<IScriptVariable, IJavaScriptVariableInfo>)Delegate.CreateDelegate(
                        typeof(InfoConverter<IScriptVariable, IJavaScriptVariableInfo>),
                        CachedType.GetMethod("GetJavaScriptVariableInfo", bf, null, new Type[] { typeof(IScriptVariable) }, null));
                    scriptParameterCache = (InfoConverter<IScriptParameter, IJavaScriptParameterInfo>)Delegate.CreateDelegate(
                        typeof(InfoConverter<IScriptParameter, IJavaScriptParameterInfo>),
                        CachedType.GetMethod("GetJavaScriptParameterInfo", bf, null, new Type[] { typeof(IScriptParameter) }, null));

                    // HTML tag lookup takes the tag plus a TagCollection as its second argument.
                    htmlTagCache = (BinaryMapper<ITag, TagCollection, IHtmlTagInfo>)Delegate.CreateDelegate(
                        typeof(BinaryMapper<ITag, TagCollection, IHtmlTagInfo>),
                        CachedType.GetMethod("GetHtmlTagInfo", bf, null, new Type[] { typeof(ITag), typeof(TagCollection) }, null));
                }
            }

            // Runs on every normal return that reaches it, including the cached and not-found
            // cases, so ruleType ends equal to CachedType, null included.
            ruleType = CachedType;

            return CachedType;
        }
    }
}
