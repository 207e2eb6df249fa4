using System;
using System.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Holds reflection handles for SemanticModel members. Each handle is looked up on first use
    /// and kept for later calls. A lookup that yields null is not kept, so it runs again on the
    /// next call. Fields are filled without locking, so two first calls at the same time can both
    /// do the lookup, and the later write is the one kept.
    /// </summary>
    internal static class SemanticModelAccessor
    {
        private static Type cachedType;
        private static PropertyInfo compilationProperty;
        private static PropertyInfo syntaxTreeProperty;
        private static MethodInfo getDeclarationDiagnosticsMethod;

        public static Type SemanticModelType()
        {
            if (GlyphMarker05.IsReferenceEqual(SemanticModelAccessor.cachedType, null))
            {
                SemanticModelAccessor.cachedType = SelfInstanceHolder107.LoadType(CodeAnalysisAssemblyLoader.CodeAnalysisAssembly, "Microsoft.CodeAnalysis.SemanticModel");
            }
            return SemanticModelAccessor.cachedType;
        }

        /// <summary>
        /// Asking for any member handle also loads the SemanticModel type first if it is not yet
        /// cached.
        /// </summary>
        public static MethodInfo GetDeclarationDiagnosticsMethod()
        {
            if (InstanceHolder0443.IsReferenceEqual(SemanticModelAccessor.getDeclarationDiagnosticsMethod, null))
            {
                // Only public instance members are searched, so a static or non-public member of
                // this name would not be found.
                SemanticModelAccessor.getDeclarationDiagnosticsMethod = SingletonHolder61.GetMethod(SemanticModelAccessor.SemanticModelType(), "GetDeclarationDiagnostics", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod);
            }
            return SemanticModelAccessor.getDeclarationDiagnosticsMethod;
        }

        public static PropertyInfo CompilationProperty()
        {
            if (IronEasel.IsReferenceEqual(SemanticModelAccessor.compilationProperty, null))
            {
                SemanticModelAccessor.compilationProperty = PropertyLookup.GetProperty2(SemanticModelAccessor.SemanticModelType(), "Compilation");
            }
            return SemanticModelAccessor.compilationProperty;
        }

        public static PropertyInfo SyntaxTreeProperty()
        {
            if (IronEasel.IsReferenceEqual(SemanticModelAccessor.syntaxTreeProperty, null))
            {
                SemanticModelAccessor.syntaxTreeProperty = PropertyLookup.GetProperty2(SemanticModelAccessor.SemanticModelType(), "SyntaxTree");
            }
            return SemanticModelAccessor.syntaxTreeProperty;
        }
    }
    /// <summary>
    /// Reflection handles for Diagnostic, filled on first use the same way as
    /// SemanticModelAccessor.
    /// </summary>
    internal static class DiagnosticAccessor
    {
        private static Type cachedType;
        private static MethodInfo getMessageMethod;

        public static Type DiagnosticType()
        {
            if (GlyphMarker05.IsReferenceEqual(DiagnosticAccessor.cachedType, null))
            {
                DiagnosticAccessor.cachedType = SelfInstanceHolder107.LoadType(CodeAnalysisAssemblyLoader.CodeAnalysisAssembly, "Microsoft.CodeAnalysis.Diagnostic");
            }
            return DiagnosticAccessor.cachedType;
        }

        public static MethodInfo GetMessageMethod()
        {
            if (InstanceHolder0443.IsReferenceEqual(DiagnosticAccessor.getMessageMethod, null))
            {
                DiagnosticAccessor.getMessageMethod = SingletonHolder61.GetMethod(DiagnosticAccessor.DiagnosticType(), "GetMessage", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod);
            }
            return DiagnosticAccessor.getMessageMethod;
        }
    }
    /// <summary>
    /// Reflection handles for SyntaxToken. Span and Value are read through these handles from token
    /// values that the caller supplies.
    /// </summary>
    internal static class SyntaxTokenAccessor
    {
        private static Type cachedType;
        private static PropertyInfo spanProperty;
        private static PropertyInfo valueProperty;

        public static Type SyntaxTokenType()
        {
            if (GlyphMarker05.IsReferenceEqual(SyntaxTokenAccessor.cachedType, null))
            {
                SyntaxTokenAccessor.cachedType = SelfInstanceHolder107.LoadType(CodeAnalysisAssemblyLoader.CodeAnalysisAssembly, "Microsoft.CodeAnalysis.SyntaxToken");
            }
            return SyntaxTokenAccessor.cachedType;
        }

        public static PropertyInfo SpanProperty()
        {
            if (IronEasel.IsReferenceEqual(SyntaxTokenAccessor.spanProperty, null))
            {
                SyntaxTokenAccessor.spanProperty = PropertyLookup.GetProperty2(SyntaxTokenAccessor.SyntaxTokenType(), "Span");
            }
            return SyntaxTokenAccessor.spanProperty;
        }

        public static PropertyInfo ValueProperty()
        {
            if (IronEasel.IsReferenceEqual(SyntaxTokenAccessor.valueProperty, null))
            {
                SyntaxTokenAccessor.valueProperty = PropertyLookup.GetProperty2(SyntaxTokenAccessor.SyntaxTokenType(), "Value");
            }
            return SyntaxTokenAccessor.valueProperty;
        }
    }
    /// <summary>
    /// Reflection handles for SyntaxNode: tree, span, parent, kind, leading trivia, location and
    /// descendant search. Each one is cached on first use, and a null lookup is retried on the next
    /// call.
    /// </summary>
    internal static class SyntaxNodeAccessor
    {
        private static Type cachedType;
        private static PropertyInfo syntaxTreeProperty;
        private static PropertyInfo spanProperty;
        private static PropertyInfo parentProperty;
        private static PropertyInfo rawKindProperty;
        private static MethodInfo getLeadingTriviaMethod;
        private static MethodInfo descendantNodesMethod;
        private static MethodInfo getLocationMethod;

        public static Type SyntaxNodeType()
        {
            if (GlyphMarker05.IsReferenceEqual(SyntaxNodeAccessor.cachedType, null))
            {
                SyntaxNodeAccessor.cachedType = SelfInstanceHolder107.LoadType(CodeAnalysisAssemblyLoader.CodeAnalysisAssembly, "Microsoft.CodeAnalysis.SyntaxNode");
            }
            return SyntaxNodeAccessor.cachedType;
        }

        public static PropertyInfo SyntaxTreeProperty()
        {
            if (IronEasel.IsReferenceEqual(SyntaxNodeAccessor.syntaxTreeProperty, null))
            {
                SyntaxNodeAccessor.syntaxTreeProperty = PropertyLookup.GetProperty2(SyntaxNodeAccessor.SyntaxNodeType(), "SyntaxTree");
            }
            return SyntaxNodeAccessor.syntaxTreeProperty;
        }

        public static PropertyInfo SpanProperty()
        {
            if (IronEasel.IsReferenceEqual(SyntaxNodeAccessor.spanProperty, null))
            {
                SyntaxNodeAccessor.spanProperty = PropertyLookup.GetProperty2(SyntaxNodeAccessor.SyntaxNodeType(), "Span");
            }
            return SyntaxNodeAccessor.spanProperty;
        }

        public static PropertyInfo ParentProperty()
        {
            if (IronEasel.IsReferenceEqual(SyntaxNodeAccessor.parentProperty, null))
            {
                SyntaxNodeAccessor.parentProperty = PropertyLookup.GetProperty2(SyntaxNodeAccessor.SyntaxNodeType(), "Parent");
            }
            return SyntaxNodeAccessor.parentProperty;
        }

        public static PropertyInfo RawKindProperty()
        {
            if (IronEasel.IsReferenceEqual(SyntaxNodeAccessor.rawKindProperty, null))
            {
                SyntaxNodeAccessor.rawKindProperty = PropertyLookup.GetProperty2(SyntaxNodeAccessor.SyntaxNodeType(), "RawKind");
            }
            return SyntaxNodeAccessor.rawKindProperty;
        }

        public static MethodInfo GetLocationMethod()
        {
            if (InstanceHolder0443.IsReferenceEqual(SyntaxNodeAccessor.getLocationMethod, null))
            {
                SyntaxNodeAccessor.getLocationMethod = SingletonHolder61.GetMethod(SyntaxNodeAccessor.SyntaxNodeType(), "GetLocation", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod);
            }
            return SyntaxNodeAccessor.getLocationMethod;
        }

        public static MethodInfo GetLeadingTriviaMethod()
        {
            if (InstanceHolder0443.IsReferenceEqual(SyntaxNodeAccessor.getLeadingTriviaMethod, null))
            {
                SyntaxNodeAccessor.getLeadingTriviaMethod = SingletonHolder61.GetMethod(SyntaxNodeAccessor.SyntaxNodeType(), "GetLeadingTrivia", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod);
            }
            return SyntaxNodeAccessor.getLeadingTriviaMethod;
        }

        public static MethodInfo DescendantNodesMethod()
        {
            if (InstanceHolder0443.IsReferenceEqual(SyntaxNodeAccessor.descendantNodesMethod, null))
            {
                // DescendantNodes has several overloads with this name, so every public instance
                // member is read and only one with exactly two parameters is stored; a single
                // lookup by name is not used here.
                MemberInfo[] members = SingletonHolder029.GetMembers(SyntaxNodeAccessor.SyntaxNodeType(), "DescendantNodes", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod);
                if (members != null)
                {
                    MemberInfo[] array = members;
                    for (int i = 0; i < array.Length; i++)
                    {
                        MemberInfo memberInfo = array[i];
                        MethodInfo methodInfo = memberInfo as MethodInfo;
                        if (!CedarFerry.IsReferenceEqual(methodInfo, null))
                        {
                            ParameterInfo[] parameters = OptionGroup74.ReadParameters(methodInfo);
                            // Only a two-parameter overload is kept; overloads with any other
                            // parameter count are skipped, and the first match ends the scan.
                            if (parameters != null && parameters.Length == 2)
                            {
                                SyntaxNodeAccessor.descendantNodesMethod = methodInfo;
                                break;
                            }
                        }
                    }
                }
            }
            // If no candidate is stored, the field stays null and the whole member scan runs again
            // on every call.
            return SyntaxNodeAccessor.descendantNodesMethod;
        }
    }
    /// <summary>
    /// Reflection handles for SyntaxTrivia. RawKind is the numeric kind, so callers compare it
    /// against plain numbers and need no reference to a language-specific enum.
    /// </summary>
    internal static class SyntaxTriviaAccessor
    {
        private static Type cachedType;
        private static PropertyInfo rawKindProperty;
        private static PropertyInfo spanProperty;
        private static MethodInfo toFullStringMethod;

        public static Type SyntaxTriviaType()
        {
            if (GlyphMarker05.IsReferenceEqual(SyntaxTriviaAccessor.cachedType, null))
            {
                SyntaxTriviaAccessor.cachedType = SelfInstanceHolder107.LoadType(CodeAnalysisAssemblyLoader.CodeAnalysisAssembly, "Microsoft.CodeAnalysis.SyntaxTrivia");
            }
            return SyntaxTriviaAccessor.cachedType;
        }

        public static PropertyInfo RawKindProperty()
        {
            if (IronEasel.IsReferenceEqual(SyntaxTriviaAccessor.rawKindProperty, null))
            {
                SyntaxTriviaAccessor.rawKindProperty = PropertyLookup.GetProperty2(SyntaxTriviaAccessor.SyntaxTriviaType(), "RawKind");
            }
            return SyntaxTriviaAccessor.rawKindProperty;
        }

        public static PropertyInfo SpanProperty()
        {
            if (IronEasel.IsReferenceEqual(SyntaxTriviaAccessor.spanProperty, null))
            {
                SyntaxTriviaAccessor.spanProperty = PropertyLookup.GetProperty2(SyntaxTriviaAccessor.SyntaxTriviaType(), "Span");
            }
            return SyntaxTriviaAccessor.spanProperty;
        }

        public static MethodInfo ToFullStringMethod()
        {
            if (InstanceHolder0443.IsReferenceEqual(SyntaxTriviaAccessor.toFullStringMethod, null))
            {
                SyntaxTriviaAccessor.toFullStringMethod = SingletonHolder61.GetMethod(SyntaxTriviaAccessor.SyntaxTriviaType(), "ToFullString", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod);
            }
            return SyntaxTriviaAccessor.toFullStringMethod;
        }
    }
    /// <summary>
    /// Reflection handles for SyntaxTree. Unlike the other accessors, the three method lookups here
    /// leave out BindingFlags.InvokeMethod, so only Public and Instance are passed.
    /// </summary>
    internal static class SyntaxTreeAccessor
    {
        private static Type cachedType;
        private static PropertyInfo filePathProperty;
        private static MethodInfo getRootMethod;
        private static MethodInfo getLineSpanMethod;
        private static MethodInfo tryGetRootMethod;

        public static Type SyntaxTreeType()
        {
            if (GlyphMarker05.IsReferenceEqual(SyntaxTreeAccessor.cachedType, null))
            {
                SyntaxTreeAccessor.cachedType = SelfInstanceHolder107.LoadType(CodeAnalysisAssemblyLoader.CodeAnalysisAssembly, "Microsoft.CodeAnalysis.SyntaxTree");
            }
            return SyntaxTreeAccessor.cachedType;
        }

        public static PropertyInfo FilePathProperty()
        {
            if (IronEasel.IsReferenceEqual(SyntaxTreeAccessor.filePathProperty, null))
            {
                SyntaxTreeAccessor.filePathProperty = PropertyLookup.GetProperty2(SyntaxTreeAccessor.SyntaxTreeType(), "FilePath");
            }
            return SyntaxTreeAccessor.filePathProperty;
        }

        public static MethodInfo GetLineSpanMethod()
        {
            if (InstanceHolder0443.IsReferenceEqual(SyntaxTreeAccessor.getLineSpanMethod, null))
            {
                SyntaxTreeAccessor.getLineSpanMethod = SingletonHolder61.GetMethod(SyntaxTreeAccessor.SyntaxTreeType(), "GetLineSpan", BindingFlags.Public | BindingFlags.Instance);
            }
            return SyntaxTreeAccessor.getLineSpanMethod;
        }

        public static MethodInfo GetRootMethod()
        {
            if (InstanceHolder0443.IsReferenceEqual(SyntaxTreeAccessor.getRootMethod, null))
            {
                SyntaxTreeAccessor.getRootMethod = SingletonHolder61.GetMethod(SyntaxTreeAccessor.SyntaxTreeType(), "GetRoot", BindingFlags.Public | BindingFlags.Instance);
            }
            return SyntaxTreeAccessor.getRootMethod;
        }

        public static MethodInfo TryGetRootMethod()
        {
            if (InstanceHolder0443.IsReferenceEqual(SyntaxTreeAccessor.tryGetRootMethod, null))
            {
                SyntaxTreeAccessor.tryGetRootMethod = SingletonHolder61.GetMethod(SyntaxTreeAccessor.SyntaxTreeType(), "TryGetRoot", BindingFlags.Public | BindingFlags.Instance);
            }
            return SyntaxTreeAccessor.tryGetRootMethod;
        }
    }
    /// <summary>
    /// Reflection handles for FileLinePositionSpan. Its start and end positions are read through
    /// LinePositionAccessor.
    /// </summary>
    internal static class FileLinePositionSpanAccessor
    {
        private static Type cachedType;
        private static PropertyInfo startLinePositionProperty;
        private static PropertyInfo endLinePositionProperty;

        public static Type FileLinePositionSpanType()
        {
            if (GlyphMarker05.IsReferenceEqual(FileLinePositionSpanAccessor.cachedType, null))
            {
                FileLinePositionSpanAccessor.cachedType = SelfInstanceHolder107.LoadType(CodeAnalysisAssemblyLoader.CodeAnalysisAssembly, "Microsoft.CodeAnalysis.FileLinePositionSpan");
            }
            return FileLinePositionSpanAccessor.cachedType;
        }

        public static PropertyInfo StartLinePositionProperty()
        {
            if (IronEasel.IsReferenceEqual(FileLinePositionSpanAccessor.startLinePositionProperty, null))
            {
                FileLinePositionSpanAccessor.startLinePositionProperty = PropertyLookup.GetProperty2(FileLinePositionSpanAccessor.FileLinePositionSpanType(), "StartLinePosition");
            }
            return FileLinePositionSpanAccessor.startLinePositionProperty;
        }

        public static PropertyInfo EndLinePositionProperty()
        {
            if (IronEasel.IsReferenceEqual(FileLinePositionSpanAccessor.endLinePositionProperty, null))
            {
                FileLinePositionSpanAccessor.endLinePositionProperty = PropertyLookup.GetProperty2(FileLinePositionSpanAccessor.FileLinePositionSpanType(), "EndLinePosition");
            }
            return FileLinePositionSpanAccessor.endLinePositionProperty;
        }
    }
    /// <summary>
    /// This type is in the Microsoft.CodeAnalysis.Text namespace, not Microsoft.CodeAnalysis, so
    /// its full name differs from the other types loaded here.
    /// </summary>
    internal static class LinePositionAccessor
    {
        private static Type cachedType;
        private static PropertyInfo lineProperty;
        private static PropertyInfo characterProperty;

        public static Type LinePositionType()
        {
            if (GlyphMarker05.IsReferenceEqual(LinePositionAccessor.cachedType, null))
            {
                LinePositionAccessor.cachedType = SelfInstanceHolder107.LoadType(CodeAnalysisAssemblyLoader.CodeAnalysisAssembly, "Microsoft.CodeAnalysis.Text.LinePosition");
            }
            return LinePositionAccessor.cachedType;
        }

        public static PropertyInfo LineProperty()
        {
            if (IronEasel.IsReferenceEqual(LinePositionAccessor.lineProperty, null))
            {
                LinePositionAccessor.lineProperty = PropertyLookup.GetProperty2(LinePositionAccessor.LinePositionType(), "Line");
            }
            return LinePositionAccessor.lineProperty;
        }

        public static PropertyInfo CharacterProperty()
        {
            if (IronEasel.IsReferenceEqual(LinePositionAccessor.characterProperty, null))
            {
                LinePositionAccessor.characterProperty = PropertyLookup.GetProperty2(LinePositionAccessor.LinePositionType(), "Character");
            }
            return LinePositionAccessor.characterProperty;
        }
    }
    /// <summary>
    /// Loads the Visual Basic analysis library at most once. After a successful load, the assembly
    /// is reused on every later call.
    /// </summary>
    internal static class VisualBasicAssemblyLoader
    {
        private static Assembly visualBasicAssembly;

        public static Assembly VisualBasicAssembly()
        {
            // A missing file leaves the field null, so every later call checks the path again and
            // writes another log entry rather than failing once.
            if (AssemblyIsNull.IsReferenceEqual(VisualBasicAssemblyLoader.visualBasicAssembly, null))
            {
                // The Visual Basic library is looked for only at this fixed location under the
                // IDE's install folder; no other folder is searched.
                string assemblyPath = PathCombiner.Combine(FileUtilityService.IdePath, "CommonExtensions\\Microsoft\\ManagedLanguages\\VBCSharp\\LanguageServices\\Microsoft.CodeAnalysis.VisualBasic.dll");
                if (SingletonHolder24.FileExists(assemblyPath))
                {
                    VisualBasicAssemblyLoader.visualBasicAssembly = SingletonHolder0362.LoadAssembly(ValueHolder19.GetAssemblyName(assemblyPath));
                }
                else
                {
                    // A missing file is logged rather than thrown, so callers get null back and
                    // must handle it.
                    UnhandledExceptionManager.LogHandler(SelfHolder002.Concat("Loading VisualBasicAssembly. The \"", assemblyPath, "\" does not exist."));
                }
            }
            return VisualBasicAssemblyLoader.visualBasicAssembly;
        }
    }
    /// <summary>
    /// Unlike the other accessors, this type comes from the Visual Basic library, not the shared
    /// code-analysis library, so it depends on VisualBasicAssembly finding its file.
    /// </summary>
    internal static class EnumBlockSyntaxAccessor
    {
        private static Type cachedType;
        private static PropertyInfo enumStatementProperty;
        private static PropertyInfo membersProperty;

        public static Type EnumBlockSyntaxType()
        {
            if (GlyphMarker05.IsReferenceEqual(EnumBlockSyntaxAccessor.cachedType, null))
            {
                // Whatever VisualBasicAssembly returns is passed on unchanged, including null when
                // the library file is missing.
                EnumBlockSyntaxAccessor.cachedType = SelfInstanceHolder107.LoadType(VisualBasicAssemblyLoader.VisualBasicAssembly(), "Microsoft.CodeAnalysis.VisualBasic.Syntax.EnumBlockSyntax");
            }
            return EnumBlockSyntaxAccessor.cachedType;
        }

        public static PropertyInfo EnumStatementProperty()
        {
            if (IronEasel.IsReferenceEqual(EnumBlockSyntaxAccessor.enumStatementProperty, null))
            {
                EnumBlockSyntaxAccessor.enumStatementProperty = PropertyLookup.GetProperty2(EnumBlockSyntaxAccessor.EnumBlockSyntaxType(), "EnumStatement");
            }
            return EnumBlockSyntaxAccessor.enumStatementProperty;
        }

        public static PropertyInfo MembersProperty()
        {
            if (IronEasel.IsReferenceEqual(EnumBlockSyntaxAccessor.membersProperty, null))
            {
                EnumBlockSyntaxAccessor.membersProperty = PropertyLookup.GetProperty2(EnumBlockSyntaxAccessor.EnumBlockSyntaxType(), "Members");
            }
            return EnumBlockSyntaxAccessor.membersProperty;
        }
    }
}
