namespace DocumentationMaintenance
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Resolves the Solution type and its ProjectIds and Projects properties. Each is looked up on
    /// first use and held in a static field after that.
    /// </summary>
    internal static class SolutionReflection
    {
        private static Type cachedType;
        private static PropertyInfo projectIdsProperty;
        private static PropertyInfo projectsProperty;
        [SpecialName]
        public static Type GetSolutionType()
        {
            // Null means the type has not been loaded yet. A load that yields null is not
            // remembered, so each later call tries again.
            if (GlyphMarker05.IsReferenceEqual(cachedType, null))
            {
                // Solution, Project and Document come from the Workspaces assembly. The other
                // types here come from the core compiler assembly. A type name paired with the
                // wrong loader is never found.
                cachedType = SelfInstanceHolder107.LoadType(CodeAnalysisWorkspacesAssemblyLoader.CodeAnalysisWorkspacesAssembly, "Microsoft.CodeAnalysis.Solution");
            }
            return cachedType;
        }

        [SpecialName]
        public static PropertyInfo GetProjectIds()
        {
            if (IronEasel.IsReferenceEqual(projectIdsProperty, null))
            {
                // This goes through GetSolutionType, so reading any member first loads the owning
                // type.
                projectIdsProperty = PropertyLookup.GetProperty2(GetSolutionType(), "ProjectIds");
            }
            return projectIdsProperty;
        }

        [SpecialName]
        public static PropertyInfo GetProjects()
        {
            if (IronEasel.IsReferenceEqual(projectsProperty, null))
            {
                projectsProperty = PropertyLookup.GetProperty2(GetSolutionType(), "Projects");
            }
            return projectsProperty;
        }
    }

    /// <summary>
    /// Resolves the TextSpan type and its public instance CompareTo method from the core compiler
    /// assembly.
    /// </summary>
    internal static class TextSpanReflection
    {
        private static Type cachedType;
        private static MethodInfo compareToMethod;
        [SpecialName]
        public static Type GetTextSpanType()
        {
            if (GlyphMarker05.IsReferenceEqual(cachedType, null))
            {
                cachedType = SelfInstanceHolder107.LoadType(CodeAnalysisAssemblyLoader.CodeAnalysisAssembly, "Microsoft.CodeAnalysis.Text.TextSpan");
            }
            return cachedType;
        }

        [SpecialName]
        public static MethodInfo GetCompareTo()
        {
            if (InstanceHolder0443.IsReferenceEqual(compareToMethod, null))
            {
                compareToMethod = SingletonHolder61.GetMethod(GetTextSpanType(), "CompareTo", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance);
            }
            return compareToMethod;
        }
    }

    /// <summary>
    /// Resolves the Project type from the Workspaces assembly. It provides the project name, its
    /// documents and its compilation.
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
            if (GlyphMarker05.IsReferenceEqual(cachedType, null))
            {
                cachedType = SelfInstanceHolder107.LoadType(CodeAnalysisWorkspacesAssemblyLoader.CodeAnalysisWorkspacesAssembly, "Microsoft.CodeAnalysis.Project");
            }
            return cachedType;
        }

        [SpecialName]
        public static PropertyInfo GetName()
        {
            if (IronEasel.IsReferenceEqual(nameProperty, null))
            {
                nameProperty = PropertyLookup.GetProperty2(GetProjectType(), "Name");
            }
            return nameProperty;
        }

        [SpecialName]
        public static PropertyInfo GetDocuments()
        {
            if (IronEasel.IsReferenceEqual(documentsProperty, null))
            {
                documentsProperty = PropertyLookup.GetProperty2(GetProjectType(), "Documents");
            }
            return documentsProperty;
        }

        [SpecialName]
        public static MethodInfo GetTryGetCompilation()
        {
            if (InstanceHolder0443.IsReferenceEqual(tryGetCompilationMethod, null))
            {
                // TryGetCompilation hands the compilation back through an out parameter. With
                // MethodInfo.Invoke it appears in the argument array afterwards, and the return
                // value is only the success flag.
                tryGetCompilationMethod = SingletonHolder61.GetMethod(GetProjectType(), "TryGetCompilation", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance);
            }
            return tryGetCompilationMethod;
        }
    }

    /// <summary>
    /// Resolves the Document type with its file path and its syntax tree and semantic model
    /// accessors. Both the Try and async forms are available.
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
            if (GlyphMarker05.IsReferenceEqual(cachedType, null))
            {
                cachedType = SelfInstanceHolder107.LoadType(CodeAnalysisWorkspacesAssemblyLoader.CodeAnalysisWorkspacesAssembly, "Microsoft.CodeAnalysis.Document");
            }
            return cachedType;
        }

        [SpecialName]
        public static PropertyInfo GetFilePath()
        {
            if (IronEasel.IsReferenceEqual(filePathProperty, null))
            {
                filePathProperty = PropertyLookup.GetProperty2(GetDocumentType(), "FilePath");
            }
            return filePathProperty;
        }

        [SpecialName]
        public static MethodInfo GetTryGetSyntaxTree()
        {
            if (InstanceHolder0443.IsReferenceEqual(tryGetSyntaxTreeMethod, null))
            {
                // As with TryGetCompilation, the tree arrives in the argument array's out slot,
                // not in the return value.
                tryGetSyntaxTreeMethod = SingletonHolder61.GetMethod(GetDocumentType(), "TryGetSyntaxTree", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance);
            }
            return tryGetSyntaxTreeMethod;
        }

        [SpecialName]
        public static MethodInfo GetTryGetSemanticModel()
        {
            if (InstanceHolder0443.IsReferenceEqual(tryGetSemanticModelMethod, null))
            {
                tryGetSemanticModelMethod = SingletonHolder61.GetMethod(GetDocumentType(), "TryGetSemanticModel", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance);
            }
            return tryGetSemanticModelMethod;
        }

        [SpecialName]
        public static MethodInfo GetGetSemanticModelAsync()
        {
            if (InstanceHolder0443.IsReferenceEqual(getSemanticModelAsyncMethod, null))
            {
                // This method returns a task wrapping the model, not the model itself.
                getSemanticModelAsyncMethod = SingletonHolder61.GetMethod(GetDocumentType(), "GetSemanticModelAsync", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance);
            }
            return getSemanticModelAsyncMethod;
        }
    }

    /// <summary>
    /// Resolves the Compilation type from the core compiler assembly. Its members lead to the
    /// global namespace, semantic models, types by metadata name and symbols by name.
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
            if (GlyphMarker05.IsReferenceEqual(cachedType, null))
            {
                cachedType = SelfInstanceHolder107.LoadType(CodeAnalysisAssemblyLoader.CodeAnalysisAssembly, "Microsoft.CodeAnalysis.Compilation");
            }
            return cachedType;
        }

        [SpecialName]
        public static PropertyInfo GetAssembly()
        {
            if (IronEasel.IsReferenceEqual(assemblyProperty, null))
            {
                assemblyProperty = PropertyLookup.GetProperty2(GetCompilationType(), "Assembly");
            }
            return assemblyProperty;
        }

        [SpecialName]
        public static PropertyInfo GetGlobalNamespace()
        {
            if (IronEasel.IsReferenceEqual(globalNamespaceProperty, null))
            {
                globalNamespaceProperty = PropertyLookup.GetProperty2(GetCompilationType(), "GlobalNamespace");
            }
            return globalNamespaceProperty;
        }

        [SpecialName]
        public static MethodInfo GetGetSemanticModel()
        {
            if (InstanceHolder0443.IsReferenceEqual(getSemanticModelMethod, null))
            {
                getSemanticModelMethod = SingletonHolder61.GetMethod(GetCompilationType(), "GetSemanticModel", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance);
            }
            return getSemanticModelMethod;
        }

        [SpecialName]
        public static MethodInfo GetGetTypeByMetadataName()
        {
            if (InstanceHolder0443.IsReferenceEqual(getTypeByMetadataNameMethod, null))
            {
                getTypeByMetadataNameMethod = SingletonHolder61.GetMethod(GetCompilationType(), "GetTypeByMetadataName", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance);
            }
            return getTypeByMetadataNameMethod;
        }

        /// <summary>
        /// Resolves the string-name overload of GetSymbolsWithName. The result is cached only once
        /// a match is found.
        /// </summary>
        [SpecialName]
        public static MethodInfo GetStringOverloadSymbolsWithName()
        {
            if (InstanceHolder0443.IsReferenceEqual(getSymbolsWithNameMethod, null))
            {
                // Several GetSymbolsWithName overloads share the name, so all members are fetched
                // and one is chosen by its parameter shape rather than by name alone.
                MemberInfo[] members = SingletonHolder029.GetMembers(GetCompilationType(), "GetSymbolsWithName", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance);
                if (members != null)
                {
                    foreach (MemberInfo member in members)
                    {
                        MethodInfo method = member as MethodInfo;
                        if (!CedarFerry.IsReferenceEqual(method, null))
                        {
                            ParameterInfo[] parameters = OptionGroup74.ReadParameters(method);
                            // Only the three-parameter form qualifies, and only if its first
                            // parameter is a string. Every other shape is passed over.
                            if (parameters != null && parameters.Length == 3)
                            {
                                if (GlyphMarker05.IsReferenceEqual(OptionGroup133.GetParameterType(parameters[0]), ArchiveStorageGateway.GetTypeFromHandle(typeof(string).TypeHandle)))
                                {
                                    getSymbolsWithNameMethod = method;
                                    // Keeps the first overload that fits the rule. Later members
                                    // are not examined.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            // This stays null when no overload fits. The member scan then runs again on every
            // call.
            return getSymbolsWithNameMethod;
        }
    }

    /// <summary>
    /// Resolves the SymbolInfo type and its Symbol property. This is the value that GetSymbolInfo
    /// produces.
    /// </summary>
    internal static class SymbolInfoReflection
    {
        private static Type cachedType;
        private static PropertyInfo symbolProperty;
        [SpecialName]
        public static Type GetSymbolInfoType()
        {
            if (GlyphMarker05.IsReferenceEqual(cachedType, null))
            {
                cachedType = SelfInstanceHolder107.LoadType(CodeAnalysisAssemblyLoader.CodeAnalysisAssembly, "Microsoft.CodeAnalysis.SymbolInfo");
            }
            return cachedType;
        }

        [SpecialName]
        public static PropertyInfo GetSymbol()
        {
            if (IronEasel.IsReferenceEqual(symbolProperty, null))
            {
                symbolProperty = PropertyLookup.GetProperty2(GetSymbolInfoType(), "Symbol");
            }
            return symbolProperty;
        }
    }

    /// <summary>
    /// Resolves the ModelExtensions type from the core compiler assembly. Its GetDeclaredSymbol and
    /// GetSymbolInfo are the way to reach symbols from syntax nodes.
    /// </summary>
    internal static class ModelExtensionsReflection
    {
        private static Type cachedType;
        private static MethodInfo getDeclaredSymbolMethod;
        private static MethodInfo getSymbolInfoMethod;
        [SpecialName]
        public static Type GetModelExtensionsType()
        {
            if (GlyphMarker05.IsReferenceEqual(cachedType, null))
            {
                cachedType = SelfInstanceHolder107.LoadType(CodeAnalysisAssemblyLoader.CodeAnalysisAssembly, "Microsoft.CodeAnalysis.ModelExtensions");
            }
            return cachedType;
        }

        [SpecialName]
        public static MethodInfo GetGetDeclaredSymbol()
        {
            if (InstanceHolder0443.IsReferenceEqual(getDeclaredSymbolMethod, null))
            {
                // Extension methods are static members of a static class, so this lookup uses
                // Static flags. When invoked, the target is null and the semantic model is passed
                // as the first argument.
                getDeclaredSymbolMethod = SingletonHolder61.GetMethod(GetModelExtensionsType(), "GetDeclaredSymbol", BindingFlags.Static | BindingFlags.Public);
            }
            return getDeclaredSymbolMethod;
        }

        [SpecialName]
        public static MethodInfo GetGetSymbolInfo()
        {
            if (InstanceHolder0443.IsReferenceEqual(getSymbolInfoMethod, null))
            {
                getSymbolInfoMethod = SingletonHolder61.GetMethod(GetModelExtensionsType(), "GetSymbolInfo", BindingFlags.Static | BindingFlags.Public);
            }
            return getSymbolInfoMethod;
        }
    }

    /// <summary>
    /// IParameterSymbol is an interface. Properties resolved on it apply to any symbol object that
    /// implements it.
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
            if (GlyphMarker05.IsReferenceEqual(cachedType, null))
            {
                cachedType = SelfInstanceHolder107.LoadType(CodeAnalysisAssemblyLoader.CodeAnalysisAssembly, "Microsoft.CodeAnalysis.IParameterSymbol");
            }
            return cachedType;
        }

        [SpecialName]
        public static PropertyInfo GetSymbolType()
        {
            if (IronEasel.IsReferenceEqual(typeProperty, null))
            {
                typeProperty = PropertyLookup.GetProperty2(GetParameterSymbolType(), "Type");
            }
            return typeProperty;
        }

        [SpecialName]
        public static PropertyInfo GetRefKind()
        {
            if (IronEasel.IsReferenceEqual(refKindProperty, null))
            {
                refKindProperty = PropertyLookup.GetProperty2(GetParameterSymbolType(), "RefKind");
            }
            return refKindProperty;
        }

        [SpecialName]
        public static PropertyInfo GetIsThis()
        {
            if (IronEasel.IsReferenceEqual(isThisProperty, null))
            {
                isThisProperty = PropertyLookup.GetProperty2(GetParameterSymbolType(), "IsThis");
            }
            return isThisProperty;
        }

        [SpecialName]
        public static PropertyInfo GetIsOptional()
        {
            if (IronEasel.IsReferenceEqual(isOptionalProperty, null))
            {
                isOptionalProperty = PropertyLookup.GetProperty2(GetParameterSymbolType(), "IsOptional");
            }
            return isOptionalProperty;
        }

        [SpecialName]
        public static PropertyInfo GetIsParams()
        {
            if (IronEasel.IsReferenceEqual(isParamsProperty, null))
            {
                isParamsProperty = PropertyLookup.GetProperty2(GetParameterSymbolType(), "IsParams");
            }
            return isParamsProperty;
        }
    }

    /// <summary>
    /// Resolves the SyntaxReference type and its GetSyntax method, which turns a reference back
    /// into a syntax node.
    /// </summary>
    internal static class SyntaxReferenceReflection
    {
        private static Type cachedType;
        private static MethodInfo getSyntaxMethod;
        [SpecialName]
        public static Type GetSyntaxReferenceType()
        {
            if (GlyphMarker05.IsReferenceEqual(cachedType, null))
            {
                cachedType = SelfInstanceHolder107.LoadType(CodeAnalysisAssemblyLoader.CodeAnalysisAssembly, "Microsoft.CodeAnalysis.SyntaxReference");
            }
            return cachedType;
        }

        [SpecialName]
        public static MethodInfo GetGetSyntax()
        {
            if (InstanceHolder0443.IsReferenceEqual(getSyntaxMethod, null))
            {
                getSyntaxMethod = SingletonHolder61.GetMethod(GetSyntaxReferenceType(), "GetSyntax", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance);
            }
            return getSyntaxMethod;
        }
    }
}
