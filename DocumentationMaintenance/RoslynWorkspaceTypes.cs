/*
 * Finds Roslyn workspace and compiler types by their full names at run time, and caches the
 * properties and methods that callers read or invoke through reflection. Each static class covers
 * one type and keeps a cached Type field plus one field per member, each filled on first request.
 * Solution, Project and Document come from the assembly exposed by
 * CodeAnalysisWorkspacesAssemblyLoader. TextSpan, Compilation, SymbolInfo, ModelExtensions,
 * IParameterSymbol and SyntaxReference come from CodeAnalysisAssemblyLoader. Every member getter
 * first calls its class's type getter, so callers can ask for members in any order.
 */
namespace DocumentationMaintenance
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Resolves Microsoft.CodeAnalysis.Solution and its ProjectIds and Projects properties, which
    /// callers use to enumerate a solution's projects.
    /// </summary>
    internal static class SolutionReflection
    {
        /// <summary>
        /// Null means the type has not been looked up yet, or the last lookup found nothing; any
        /// non-null value is kept for the life of the process.
        /// </summary>
        private static Type cachedType;
        private static PropertyInfo projectIdsProperty;
        private static PropertyInfo projectsProperty;
        [SpecialName]
        public static Type GetSolutionType()
        {
            // There is no lock, so two threads may both run the lookup on first use; each stores a
            // result for the same name, and later calls return the stored value.
            if (ReferenceEquals(cachedType, null))
            {
                // Assembly.GetType returns null when the name is absent, so the field stays null
                // and the lookup runs again on the next call.
                cachedType = CodeAnalysisWorkspacesAssemblyLoader.CodeAnalysisWorkspacesAssembly.GetType("Microsoft.CodeAnalysis.Solution");
            }
            return cachedType;
        }

        [SpecialName]
        public static PropertyInfo GetProjectIds()
        {
            if (ReferenceEquals(projectIdsProperty, null))
            {
                // If GetSolutionType returned null, calling GetProperty on it throws
                // NullReferenceException. A missing property instead yields null, which is not
                // cached and is searched again on every call.
                projectIdsProperty = GetSolutionType().GetProperty("ProjectIds");
            }
            return projectIdsProperty;
        }

        [SpecialName]
        public static PropertyInfo GetProjects()
        {
            if (ReferenceEquals(projectsProperty, null))
            {
                projectsProperty = GetSolutionType().GetProperty("Projects");
            }
            return projectsProperty;
        }
    }

    /// <summary>
    /// Resolves TextSpan from the core compiler assembly rather than the workspaces one.
    /// </summary>
    internal static class TextSpanReflection
    {
        private static Type cachedType;
        private static MethodInfo compareToMethod;
        [SpecialName]
        public static Type GetTextSpanType()
        {
            if (ReferenceEquals(cachedType, null))
            {
                cachedType = CodeAnalysisAssemblyLoader.CodeAnalysisAssembly.GetType("Microsoft.CodeAnalysis.Text.TextSpan");
            }
            return cachedType;
        }

        [SpecialName]
        public static MethodInfo GetCompareTo()
        {
            if (ReferenceEquals(compareToMethod, null))
            {
                // Type.GetMethod by name alone throws AmbiguousMatchException when more than one
                // public instance method has that name, so this lookup only succeeds while exactly
                // one CompareTo matches.
                compareToMethod = GetTextSpanType().GetMethod("CompareTo", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance);
            }
            return compareToMethod;
        }
    }

    /// <summary>
    /// Resolves Microsoft.CodeAnalysis.Project together with its Name, its Documents and its
    /// TryGetCompilation method.
    /// </summary>
    internal static class ProjectReflection
    {
        private static Type cachedType;
        private static PropertyInfo nameProperty;
        private static PropertyInfo documentsProperty;
        private static MethodInfo tryGetCompilationMethod;
        [SpecialName]
        public static Type GetProjectType()
        {
            if (ReferenceEquals(cachedType, null))
            {
                cachedType = CodeAnalysisWorkspacesAssemblyLoader.CodeAnalysisWorkspacesAssembly.GetType("Microsoft.CodeAnalysis.Project");
            }
            return cachedType;
        }

        [SpecialName]
        public static PropertyInfo GetName()
        {
            if (ReferenceEquals(nameProperty, null))
            {
                nameProperty = GetProjectType().GetProperty("Name");
            }
            return nameProperty;
        }

        [SpecialName]
        public static PropertyInfo GetDocuments()
        {
            if (ReferenceEquals(documentsProperty, null))
            {
                documentsProperty = GetProjectType().GetProperty("Documents");
            }
            return documentsProperty;
        }

        [SpecialName]
        public static MethodInfo GetTryGetCompilation()
        {
            if (ReferenceEquals(tryGetCompilationMethod, null))
            {
                // A Try method reports a result through an out parameter, so callers invoking it
                // by reflection pass an argument array and read that slot after the call.
                tryGetCompilationMethod = GetProjectType().GetMethod("TryGetCompilation", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance);
            }
            return tryGetCompilationMethod;
        }
    }

    /// <summary>
    /// Resolves Microsoft.CodeAnalysis.Document with its file path and its syntax tree and semantic
    /// model accessors, both the Try forms and the asynchronous form.
    /// </summary>
    internal static class DocumentReflection
    {
        private static Type cachedType;
        private static PropertyInfo filePathProperty;
        private static MethodInfo tryGetSyntaxTreeMethod;
        private static MethodInfo tryGetSemanticModelMethod;
        private static MethodInfo getSemanticModelAsyncMethod;
        [SpecialName]
        public static Type GetDocumentType()
        {
            if (ReferenceEquals(cachedType, null))
            {
                cachedType = CodeAnalysisWorkspacesAssemblyLoader.CodeAnalysisWorkspacesAssembly.GetType("Microsoft.CodeAnalysis.Document");
            }
            return cachedType;
        }

        [SpecialName]
        public static PropertyInfo GetFilePath()
        {
            if (ReferenceEquals(filePathProperty, null))
            {
                filePathProperty = GetDocumentType().GetProperty("FilePath");
            }
            return filePathProperty;
        }

        [SpecialName]
        public static MethodInfo GetTryGetSyntaxTree()
        {
            if (ReferenceEquals(tryGetSyntaxTreeMethod, null))
            {
                tryGetSyntaxTreeMethod = GetDocumentType().GetMethod("TryGetSyntaxTree", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance);
            }
            return tryGetSyntaxTreeMethod;
        }

        [SpecialName]
        public static MethodInfo GetTryGetSemanticModel()
        {
            if (ReferenceEquals(tryGetSemanticModelMethod, null))
            {
                tryGetSemanticModelMethod = GetDocumentType().GetMethod("TryGetSemanticModel", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance);
            }
            return tryGetSemanticModelMethod;
        }

        [SpecialName]
        public static MethodInfo GetGetSemanticModelAsync()
        {
            if (ReferenceEquals(getSemanticModelAsyncMethod, null))
            {
                // The asynchronous method returns a task object, so callers must wait on it and
                // read its result through reflection.
                getSemanticModelAsyncMethod = GetDocumentType().GetMethod("GetSemanticModelAsync", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance);
            }
            return getSemanticModelAsyncMethod;
        }
    }

    /// <summary>
    /// Resolves Microsoft.CodeAnalysis.Compilation with its Assembly and GlobalNamespace properties
    /// and its semantic model, type lookup and symbol search methods.
    /// </summary>
    internal static class CompilationReflection
    {
        private static Type cachedType;
        private static PropertyInfo globalNamespaceProperty;
        private static MethodInfo getSemanticModelMethod;
        private static MethodInfo getTypeByMetadataNameMethod;
        private static MethodInfo getSymbolsWithNameMethod;
        private static PropertyInfo assemblyProperty;
        [SpecialName]
        public static Type GetCompilationType()
        {
            if (ReferenceEquals(cachedType, null))
            {
                cachedType = CodeAnalysisAssemblyLoader.CodeAnalysisAssembly.GetType("Microsoft.CodeAnalysis.Compilation");
            }
            return cachedType;
        }

        [SpecialName]
        public static PropertyInfo GetAssembly()
        {
            if (ReferenceEquals(assemblyProperty, null))
            {
                assemblyProperty = GetCompilationType().GetProperty("Assembly");
            }
            return assemblyProperty;
        }

        [SpecialName]
        public static PropertyInfo GetGlobalNamespace()
        {
            if (ReferenceEquals(globalNamespaceProperty, null))
            {
                globalNamespaceProperty = GetCompilationType().GetProperty("GlobalNamespace");
            }
            return globalNamespaceProperty;
        }

        [SpecialName]
        public static MethodInfo GetGetSemanticModel()
        {
            if (ReferenceEquals(getSemanticModelMethod, null))
            {
                getSemanticModelMethod = GetCompilationType().GetMethod("GetSemanticModel", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance);
            }
            return getSemanticModelMethod;
        }

        [SpecialName]
        public static MethodInfo GetGetTypeByMetadataName()
        {
            if (ReferenceEquals(getTypeByMetadataNameMethod, null))
            {
                getTypeByMetadataNameMethod = GetCompilationType().GetMethod("GetTypeByMetadataName", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance);
            }
            return getTypeByMetadataNameMethod;
        }

        /// <summary>
        /// Unlike the other getters, this one must choose among overloads of GetSymbolsWithName, so
        /// it filters candidates by their parameter list instead of calling GetMethod.
        /// </summary>
        [SpecialName]
        public static MethodInfo GetStringOverloadSymbolsWithName()
        {
            if (ReferenceEquals(getSymbolsWithNameMethod, null))
            {
                // GetMember returns every public instance member with the name, overloads
                // included, which avoids the AmbiguousMatchException that GetMethod would throw.
                MemberInfo[] members = GetCompilationType().GetMember("GetSymbolsWithName", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance);
                if (members != null)
                {
                    foreach (MemberInfo member in members)
                    {
                        // The as cast skips any match that is not a method.
                        MethodInfo method = member as MethodInfo;
                        if (!ReferenceEquals(method, null))
                        {
                            ParameterInfo[] parameters = method.GetParameters();
                            // Only overloads with exactly three parameters qualify. An overload
                            // with two parameters is skipped even if its first parameter is a
                            // string.
                            if (parameters != null && parameters.Length == 3)
                            {
                                // Exact type identity is checked, so a three-parameter overload
                                // whose first parameter is a delegate is passed over, while one
                                // whose first parameter is string is taken.
                                if (ReferenceEquals(parameters[0].ParameterType, typeof(string)))
                                {
                                    // The first qualifying overload in the order GetMember returns
                                    // them wins, and the loop stops there.
                                    getSymbolsWithNameMethod = method;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            // When no overload qualifies, this returns null and the whole search runs again on the
            // next call.
            return getSymbolsWithNameMethod;
        }
    }

    /// <summary>
    /// Resolves SymbolInfo and its Symbol property, which holds the symbol the semantic model
    /// bound, or null when binding found none.
    /// </summary>
    internal static class SymbolInfoReflection
    {
        private static Type cachedType;
        private static PropertyInfo symbolProperty;
        [SpecialName]
        public static Type GetSymbolInfoType()
        {
            if (ReferenceEquals(cachedType, null))
            {
                cachedType = CodeAnalysisAssemblyLoader.CodeAnalysisAssembly.GetType("Microsoft.CodeAnalysis.SymbolInfo");
            }
            return cachedType;
        }

        [SpecialName]
        public static PropertyInfo GetSymbol()
        {
            if (ReferenceEquals(symbolProperty, null))
            {
                symbolProperty = GetSymbolInfoType().GetProperty("Symbol");
            }
            return symbolProperty;
        }
    }

    /// <summary>
    /// Resolves the ModelExtensions class, whose members are looked up as public static methods
    /// rather than instance methods.
    /// </summary>
    internal static class ModelExtensionsReflection
    {
        private static Type cachedType;
        private static MethodInfo getDeclaredSymbolMethod;
        private static MethodInfo getSymbolInfoMethod;
        [SpecialName]
        public static Type GetModelExtensionsType()
        {
            if (ReferenceEquals(cachedType, null))
            {
                cachedType = CodeAnalysisAssemblyLoader.CodeAnalysisAssembly.GetType("Microsoft.CodeAnalysis.ModelExtensions");
            }
            return cachedType;
        }

        [SpecialName]
        public static MethodInfo GetGetDeclaredSymbol()
        {
            if (ReferenceEquals(getDeclaredSymbolMethod, null))
            {
                // A static method is invoked with a null target, so callers pass the semantic
                // model and the syntax node as ordinary arguments.
                getDeclaredSymbolMethod = GetModelExtensionsType().GetMethod("GetDeclaredSymbol", BindingFlags.Static | BindingFlags.Public);
            }
            return getDeclaredSymbolMethod;
        }

        [SpecialName]
        public static MethodInfo GetGetSymbolInfo()
        {
            if (ReferenceEquals(getSymbolInfoMethod, null))
            {
                getSymbolInfoMethod = GetModelExtensionsType().GetMethod("GetSymbolInfo", BindingFlags.Static | BindingFlags.Public);
            }
            return getSymbolInfoMethod;
        }
    }

    /// <summary>
    /// Resolves the IParameterSymbol interface and the properties callers read from a parameter,
    /// such as its ref kind and whether it is optional, params or the this parameter of an
    /// extension method.
    /// </summary>
    internal static class ParameterSymbolReflection
    {
        private static Type cachedType;
        private static PropertyInfo refKindProperty;
        private static PropertyInfo isThisProperty;
        private static PropertyInfo isOptionalProperty;
        private static PropertyInfo isParamsProperty;
        private static PropertyInfo typeProperty;
        [SpecialName]
        public static Type GetParameterSymbolType()
        {
            if (ReferenceEquals(cachedType, null))
            {
                // Type.GetProperty on an interface searches only members that this interface
                // declares itself, not ones it inherits from other interfaces.
                cachedType = CodeAnalysisAssemblyLoader.CodeAnalysisAssembly.GetType("Microsoft.CodeAnalysis.IParameterSymbol");
            }
            return cachedType;
        }

        /// <summary>
        /// Returns the parameter symbol's Type property, whose value is the parameter's type symbol
        /// and not a System.Type.
        /// </summary>
        [SpecialName]
        public static PropertyInfo GetSymbolType()
        {
            if (ReferenceEquals(typeProperty, null))
            {
                typeProperty = GetParameterSymbolType().GetProperty("Type");
            }
            return typeProperty;
        }

        [SpecialName]
        public static PropertyInfo GetRefKind()
        {
            if (ReferenceEquals(refKindProperty, null))
            {
                refKindProperty = GetParameterSymbolType().GetProperty("RefKind");
            }
            return refKindProperty;
        }

        [SpecialName]
        public static PropertyInfo GetIsThis()
        {
            if (ReferenceEquals(isThisProperty, null))
            {
                isThisProperty = GetParameterSymbolType().GetProperty("IsThis");
            }
            return isThisProperty;
        }

        [SpecialName]
        public static PropertyInfo GetIsOptional()
        {
            if (ReferenceEquals(isOptionalProperty, null))
            {
                isOptionalProperty = GetParameterSymbolType().GetProperty("IsOptional");
            }
            return isOptionalProperty;
        }

        [SpecialName]
        public static PropertyInfo GetIsParams()
        {
            if (ReferenceEquals(isParamsProperty, null))
            {
                isParamsProperty = GetParameterSymbolType().GetProperty("IsParams");
            }
            return isParamsProperty;
        }
    }

    /// <summary>
    /// Resolves SyntaxReference and its GetSyntax method, which callers use to go from a symbol's
    /// declaration reference to its syntax node.
    /// </summary>
    internal static class SyntaxReferenceReflection
    {
        private static Type cachedType;
        private static MethodInfo getSyntaxMethod;
        [SpecialName]
        public static Type GetSyntaxReferenceType()
        {
            if (ReferenceEquals(cachedType, null))
            {
                cachedType = CodeAnalysisAssemblyLoader.CodeAnalysisAssembly.GetType("Microsoft.CodeAnalysis.SyntaxReference");
            }
            return cachedType;
        }

        [SpecialName]
        public static MethodInfo GetGetSyntax()
        {
            if (ReferenceEquals(getSyntaxMethod, null))
            {
                // As with the other name-only lookups, this relies on a single public instance
                // GetSyntax method; several overloads would make GetMethod throw
                // AmbiguousMatchException.
                getSyntaxMethod = GetSyntaxReferenceType().GetMethod("GetSyntax", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance);
            }
            return getSyntaxMethod;
        }
    }
}
