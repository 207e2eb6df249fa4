/*
 * Resolves types and members of the code analysis libraries by reflection, so the rest of the
 * program can read semantic models, diagnostics, syntax nodes, tokens, trivia, trees and line
 * positions without a compile-time reference to those libraries. Each accessor class owns private
 * static fields and fills each one on its first request, checking with ReferenceEquals against
 * null and returning the stored value after that. Every member getter goes through its class's
 * type getter, so the first member request also triggers the type lookup. Core types come from
 * CodeAnalysisAssemblyLoader.CodeAnalysisAssembly, while the Visual Basic enum block type comes
 * from an assembly that VisualBasicAssemblyLoader loads from under the IDE path. A lookup that
 * yields null is not remembered, so it is tried again on every later call.
 */
using System;
using System.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using System.IO;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Caches the SemanticModel type with its Compilation and SyntaxTree properties and its
    /// GetDeclarationDiagnostics method; callers apply the returned reflection objects to a
    /// semantic model instance obtained elsewhere.
    /// </summary>
    internal static class SemanticModelAccessor
    {
        /// <summary>
        /// Null until the first successful lookup, and it stays null when the assembly has no type
        /// of that full name.
        /// </summary>
        private static Type cachedType;
        private static PropertyInfo compilationProperty;
        private static PropertyInfo syntaxTreeProperty;
        private static MethodInfo getDeclarationDiagnosticsMethod;

        public static Type SemanticModelType()
        {
            // ReferenceEquals gives a plain reference check against null, bypassing the equality
            // operators that Type defines.
            if (ReferenceEquals(SemanticModelAccessor.cachedType, null))
            {
                // Assembly.GetType with a name only returns null rather than throwing when the
                // name is absent, so a failed lookup leaves the cache empty, and the member
                // getters below would then call GetProperty or GetMethod on null and throw
                // NullReferenceException.
                SemanticModelAccessor.cachedType = CodeAnalysisAssemblyLoader.CodeAnalysisAssembly.GetType("Microsoft.CodeAnalysis.SemanticModel");
            }
            return SemanticModelAccessor.cachedType;
        }

        public static MethodInfo GetDeclarationDiagnosticsMethod()
        {
            if (ReferenceEquals(SemanticModelAccessor.getDeclarationDiagnosticsMethod, null))
            {
                // GetMethod with a name and binding flags throws AmbiguousMatchException when more
                // than one matching public instance method has this name, so this lookup relies on
                // the name being unique on SemanticModel.
                SemanticModelAccessor.getDeclarationDiagnosticsMethod = SemanticModelAccessor.SemanticModelType().GetMethod("GetDeclarationDiagnostics", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod);
            }
            return SemanticModelAccessor.getDeclarationDiagnosticsMethod;
        }

        public static PropertyInfo CompilationProperty()
        {
            if (ReferenceEquals(SemanticModelAccessor.compilationProperty, null))
            {
                // GetProperty with a name only searches public properties, case-sensitively; a
                // missing name returns null, which is not cached, so the search repeats on each
                // call.
                SemanticModelAccessor.compilationProperty = SemanticModelAccessor.SemanticModelType().GetProperty("Compilation");
            }
            return SemanticModelAccessor.compilationProperty;
        }

        public static PropertyInfo SyntaxTreeProperty()
        {
            if (ReferenceEquals(SemanticModelAccessor.syntaxTreeProperty, null))
            {
                SemanticModelAccessor.syntaxTreeProperty = SemanticModelAccessor.SemanticModelType().GetProperty("SyntaxTree");
            }
            return SemanticModelAccessor.syntaxTreeProperty;
        }
    }
    /// <summary>
    /// Caches the Diagnostic type and its GetMessage method with the same null-checked pattern; the
    /// method must be invoked on a diagnostic instance to produce its text.
    /// </summary>
    internal static class DiagnosticAccessor
    {
        private static Type cachedType;
        private static MethodInfo getMessageMethod;

        public static Type DiagnosticType()
        {
            if (ReferenceEquals(DiagnosticAccessor.cachedType, null))
            {
                DiagnosticAccessor.cachedType = CodeAnalysisAssemblyLoader.CodeAnalysisAssembly.GetType("Microsoft.CodeAnalysis.Diagnostic");
            }
            return DiagnosticAccessor.cachedType;
        }

        public static MethodInfo GetMessageMethod()
        {
            if (ReferenceEquals(DiagnosticAccessor.getMessageMethod, null))
            {
                DiagnosticAccessor.getMessageMethod = DiagnosticAccessor.DiagnosticType().GetMethod("GetMessage", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod);
            }
            return DiagnosticAccessor.getMessageMethod;
        }
    }
    /// <summary>
    /// Caches the SyntaxToken type with its Span and Value properties, read by passing a token
    /// object to PropertyInfo.GetValue.
    /// </summary>
    internal static class SyntaxTokenAccessor
    {
        private static Type cachedType;
        private static PropertyInfo spanProperty;
        private static PropertyInfo valueProperty;

        public static Type SyntaxTokenType()
        {
            if (ReferenceEquals(SyntaxTokenAccessor.cachedType, null))
            {
                SyntaxTokenAccessor.cachedType = CodeAnalysisAssemblyLoader.CodeAnalysisAssembly.GetType("Microsoft.CodeAnalysis.SyntaxToken");
            }
            return SyntaxTokenAccessor.cachedType;
        }

        public static PropertyInfo SpanProperty()
        {
            if (ReferenceEquals(SyntaxTokenAccessor.spanProperty, null))
            {
                SyntaxTokenAccessor.spanProperty = SyntaxTokenAccessor.SyntaxTokenType().GetProperty("Span");
            }
            return SyntaxTokenAccessor.spanProperty;
        }

        public static PropertyInfo ValueProperty()
        {
            if (ReferenceEquals(SyntaxTokenAccessor.valueProperty, null))
            {
                SyntaxTokenAccessor.valueProperty = SyntaxTokenAccessor.SyntaxTokenType().GetProperty("Value");
            }
            return SyntaxTokenAccessor.valueProperty;
        }
    }
    /// <summary>
    /// Caches the largest set of members, enough to walk a syntax tree by reflection: a node's
    /// tree, span, parent and raw kind, its location, its leading trivia and its descendants.
    /// </summary>
    internal static class SyntaxNodeAccessor
    {
        private static Type cachedType;
        private static PropertyInfo syntaxTreeProperty;
        private static PropertyInfo spanProperty;
        private static PropertyInfo parentProperty;
        /// <summary>
        /// RawKind on the shared node type is an int, so comparing it needs the numeric kind values
        /// of whichever language produced the node.
        /// </summary>
        private static PropertyInfo rawKindProperty;
        private static MethodInfo getLeadingTriviaMethod;
        private static MethodInfo descendantNodesMethod;
        /// <summary>
        /// Like the other method caches, each of these stays null until its own getter runs once
        /// and finds a match.
        /// </summary>
        private static MethodInfo getLocationMethod;

        public static Type SyntaxNodeType()
        {
            if (ReferenceEquals(SyntaxNodeAccessor.cachedType, null))
            {
                SyntaxNodeAccessor.cachedType = CodeAnalysisAssemblyLoader.CodeAnalysisAssembly.GetType("Microsoft.CodeAnalysis.SyntaxNode");
            }
            return SyntaxNodeAccessor.cachedType;
        }

        public static PropertyInfo SyntaxTreeProperty()
        {
            if (ReferenceEquals(SyntaxNodeAccessor.syntaxTreeProperty, null))
            {
                SyntaxNodeAccessor.syntaxTreeProperty = SyntaxNodeAccessor.SyntaxNodeType().GetProperty("SyntaxTree");
            }
            return SyntaxNodeAccessor.syntaxTreeProperty;
        }

        public static PropertyInfo SpanProperty()
        {
            if (ReferenceEquals(SyntaxNodeAccessor.spanProperty, null))
            {
                SyntaxNodeAccessor.spanProperty = SyntaxNodeAccessor.SyntaxNodeType().GetProperty("Span");
            }
            return SyntaxNodeAccessor.spanProperty;
        }

        public static PropertyInfo ParentProperty()
        {
            if (ReferenceEquals(SyntaxNodeAccessor.parentProperty, null))
            {
                SyntaxNodeAccessor.parentProperty = SyntaxNodeAccessor.SyntaxNodeType().GetProperty("Parent");
            }
            return SyntaxNodeAccessor.parentProperty;
        }

        public static PropertyInfo RawKindProperty()
        {
            if (ReferenceEquals(SyntaxNodeAccessor.rawKindProperty, null))
            {
                SyntaxNodeAccessor.rawKindProperty = SyntaxNodeAccessor.SyntaxNodeType().GetProperty("RawKind");
            }
            return SyntaxNodeAccessor.rawKindProperty;
        }

        public static MethodInfo GetLocationMethod()
        {
            if (ReferenceEquals(SyntaxNodeAccessor.getLocationMethod, null))
            {
                SyntaxNodeAccessor.getLocationMethod = SyntaxNodeAccessor.SyntaxNodeType().GetMethod("GetLocation", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod);
            }
            return SyntaxNodeAccessor.getLocationMethod;
        }

        public static MethodInfo GetLeadingTriviaMethod()
        {
            if (ReferenceEquals(SyntaxNodeAccessor.getLeadingTriviaMethod, null))
            {
                SyntaxNodeAccessor.getLeadingTriviaMethod = SyntaxNodeAccessor.SyntaxNodeType().GetMethod("GetLeadingTrivia", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod);
            }
            return SyntaxNodeAccessor.getLeadingTriviaMethod;
        }

        public static MethodInfo DescendantNodesMethod()
        {
            if (ReferenceEquals(SyntaxNodeAccessor.descendantNodesMethod, null))
            {
                // GetMember returns every public instance member named DescendantNodes, all
                // overloads included, whereas GetMethod by name alone would throw
                // AmbiguousMatchException when the name is overloaded.
                MemberInfo[] members = SyntaxNodeAccessor.SyntaxNodeType().GetMember("DescendantNodes", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod);
                if (members != null)
                {
                    MemberInfo[] array = members;
                    for (int i = 0; i < array.Length; i++)
                    {
                        MemberInfo memberInfo = array[i];
                        MethodInfo methodInfo = memberInfo as MethodInfo;
                        if (!ReferenceEquals(methodInfo, null))
                        {
                            ParameterInfo[] parameters = methodInfo.GetParameters();
                            // The first method found with exactly two parameters is kept. If none
                            // matches, the field stays null and this whole scan repeats on every
                            // call. Reflection promises no order for the returned members, so the
                            // choice is only stable while just one overload has two parameters.
                            if (parameters != null && parameters.Length == 2)
                            {
                                SyntaxNodeAccessor.descendantNodesMethod = methodInfo;
                                break;
                            }
                        }
                    }
                }
            }
            return SyntaxNodeAccessor.descendantNodesMethod;
        }
    }
    /// <summary>
    /// Caches the SyntaxTrivia type with RawKind, which tells trivia kinds apart by number, Span,
    /// which gives its position, and ToFullString, which returns its text when invoked on a trivia
    /// object.
    /// </summary>
    internal static class SyntaxTriviaAccessor
    {
        private static Type cachedType;
        private static PropertyInfo rawKindProperty;
        private static PropertyInfo spanProperty;
        private static MethodInfo toFullStringMethod;

        public static Type SyntaxTriviaType()
        {
            if (ReferenceEquals(SyntaxTriviaAccessor.cachedType, null))
            {
                // Like every type lookup here, a missing name leaves null behind, so
                // RawKindProperty, SpanProperty and ToFullStringMethod would throw on their
                // GetProperty or GetMethod call.
                SyntaxTriviaAccessor.cachedType = CodeAnalysisAssemblyLoader.CodeAnalysisAssembly.GetType("Microsoft.CodeAnalysis.SyntaxTrivia");
            }
            return SyntaxTriviaAccessor.cachedType;
        }

        public static PropertyInfo RawKindProperty()
        {
            if (ReferenceEquals(SyntaxTriviaAccessor.rawKindProperty, null))
            {
                SyntaxTriviaAccessor.rawKindProperty = SyntaxTriviaAccessor.SyntaxTriviaType().GetProperty("RawKind");
            }
            return SyntaxTriviaAccessor.rawKindProperty;
        }

        public static PropertyInfo SpanProperty()
        {
            if (ReferenceEquals(SyntaxTriviaAccessor.spanProperty, null))
            {
                SyntaxTriviaAccessor.spanProperty = SyntaxTriviaAccessor.SyntaxTriviaType().GetProperty("Span");
            }
            return SyntaxTriviaAccessor.spanProperty;
        }

        public static MethodInfo ToFullStringMethod()
        {
            if (ReferenceEquals(SyntaxTriviaAccessor.toFullStringMethod, null))
            {
                SyntaxTriviaAccessor.toFullStringMethod = SyntaxTriviaAccessor.SyntaxTriviaType().GetMethod("ToFullString", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod);
            }
            return SyntaxTriviaAccessor.toFullStringMethod;
        }
    }
    /// <summary>
    /// Caches the SyntaxTree type with FilePath, GetRoot, TryGetRoot and GetLineSpan. Unlike the
    /// other method lookups, these pass only Public and Instance.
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
            if (ReferenceEquals(SyntaxTreeAccessor.cachedType, null))
            {
                SyntaxTreeAccessor.cachedType = CodeAnalysisAssemblyLoader.CodeAnalysisAssembly.GetType("Microsoft.CodeAnalysis.SyntaxTree");
            }
            return SyntaxTreeAccessor.cachedType;
        }

        public static PropertyInfo FilePathProperty()
        {
            if (ReferenceEquals(SyntaxTreeAccessor.filePathProperty, null))
            {
                SyntaxTreeAccessor.filePathProperty = SyntaxTreeAccessor.SyntaxTreeType().GetProperty("FilePath");
            }
            return SyntaxTreeAccessor.filePathProperty;
        }

        public static MethodInfo GetLineSpanMethod()
        {
            if (ReferenceEquals(SyntaxTreeAccessor.getLineSpanMethod, null))
            {
                // Relies on GetLineSpan being the only public instance method of that name on the
                // tree type, since GetMethod throws AmbiguousMatchException otherwise.
                SyntaxTreeAccessor.getLineSpanMethod = SyntaxTreeAccessor.SyntaxTreeType().GetMethod("GetLineSpan", BindingFlags.Public | BindingFlags.Instance);
            }
            return SyntaxTreeAccessor.getLineSpanMethod;
        }

        public static MethodInfo GetRootMethod()
        {
            if (ReferenceEquals(SyntaxTreeAccessor.getRootMethod, null))
            {
                SyntaxTreeAccessor.getRootMethod = SyntaxTreeAccessor.SyntaxTreeType().GetMethod("GetRoot", BindingFlags.Public | BindingFlags.Instance);
            }
            return SyntaxTreeAccessor.getRootMethod;
        }

        public static MethodInfo TryGetRootMethod()
        {
            if (ReferenceEquals(SyntaxTreeAccessor.tryGetRootMethod, null))
            {
                // If the method found takes an out parameter, MethodInfo.Invoke writes the
                // produced value back into the argument array passed in, so callers read it from
                // there after the call.
                SyntaxTreeAccessor.tryGetRootMethod = SyntaxTreeAccessor.SyntaxTreeType().GetMethod("TryGetRoot", BindingFlags.Public | BindingFlags.Instance);
            }
            return SyntaxTreeAccessor.tryGetRootMethod;
        }
    }
    /// <summary>
    /// StartLinePosition and EndLinePosition return LinePosition values, whose Line and Character
    /// are read in turn through LinePositionAccessor.
    /// </summary>
    internal static class FileLinePositionSpanAccessor
    {
        private static Type cachedType;
        private static PropertyInfo startLinePositionProperty;
        private static PropertyInfo endLinePositionProperty;

        public static Type FileLinePositionSpanType()
        {
            if (ReferenceEquals(FileLinePositionSpanAccessor.cachedType, null))
            {
                FileLinePositionSpanAccessor.cachedType = CodeAnalysisAssemblyLoader.CodeAnalysisAssembly.GetType("Microsoft.CodeAnalysis.FileLinePositionSpan");
            }
            return FileLinePositionSpanAccessor.cachedType;
        }

        public static PropertyInfo StartLinePositionProperty()
        {
            if (ReferenceEquals(FileLinePositionSpanAccessor.startLinePositionProperty, null))
            {
                FileLinePositionSpanAccessor.startLinePositionProperty = FileLinePositionSpanAccessor.FileLinePositionSpanType().GetProperty("StartLinePosition");
            }
            return FileLinePositionSpanAccessor.startLinePositionProperty;
        }

        public static PropertyInfo EndLinePositionProperty()
        {
            if (ReferenceEquals(FileLinePositionSpanAccessor.endLinePositionProperty, null))
            {
                FileLinePositionSpanAccessor.endLinePositionProperty = FileLinePositionSpanAccessor.FileLinePositionSpanType().GetProperty("EndLinePosition");
            }
            return FileLinePositionSpanAccessor.endLinePositionProperty;
        }
    }
    internal static class LinePositionAccessor
    {
        private static Type cachedType;
        private static PropertyInfo lineProperty;
        private static PropertyInfo characterProperty;

        public static Type LinePositionType()
        {
            if (ReferenceEquals(LinePositionAccessor.cachedType, null))
            {
                // LinePosition sits in the Microsoft.CodeAnalysis.Text namespace, unlike the other
                // types resolved here, so its full name carries that extra segment.
                LinePositionAccessor.cachedType = CodeAnalysisAssemblyLoader.CodeAnalysisAssembly.GetType("Microsoft.CodeAnalysis.Text.LinePosition");
            }
            return LinePositionAccessor.cachedType;
        }

        public static PropertyInfo LineProperty()
        {
            if (ReferenceEquals(LinePositionAccessor.lineProperty, null))
            {
                LinePositionAccessor.lineProperty = LinePositionAccessor.LinePositionType().GetProperty("Line");
            }
            return LinePositionAccessor.lineProperty;
        }

        public static PropertyInfo CharacterProperty()
        {
            if (ReferenceEquals(LinePositionAccessor.characterProperty, null))
            {
                LinePositionAccessor.characterProperty = LinePositionAccessor.LinePositionType().GetProperty("Character");
            }
            return LinePositionAccessor.characterProperty;
        }
    }
    /// <summary>
    /// Loads the Visual Basic code analysis assembly from a fixed location under
    /// FileUtilityService.IdePath. A missing file yields null and a log entry, and because null is
    /// not cached, each later call checks the disk and logs again.
    /// </summary>
    internal static class VisualBasicAssemblyLoader
    {
        private static Assembly visualBasicAssembly;

        public static Assembly VisualBasicAssembly()
        {
            if (ReferenceEquals(VisualBasicAssemblyLoader.visualBasicAssembly, null))
            {
                // Path.Combine appends a relative path written with backslash separators to
                // IdePath; for example an IdePath of C:\Ide gives
                // C:\Ide\CommonExtensions\...\Microsoft.CodeAnalysis.VisualBasic.dll.
                string assemblyPath = Path.Combine(FileUtilityService.IdePath, "CommonExtensions\\Microsoft\\ManagedLanguages\\VBCSharp\\LanguageServices\\Microsoft.CodeAnalysis.VisualBasic.dll");
                // Checking existence first turns a missing file into a logged message and a null
                // return, instead of the FileNotFoundException that AssemblyName.GetAssemblyName
                // raises for an absent file.
                if (File.Exists(assemblyPath))
                {
                    // GetAssemblyName reads the identity from the file's metadata, and
                    // Assembly.Load binds by that identity through the runtime's usual rules
                    // rather than by path.
                    VisualBasicAssemblyLoader.visualBasicAssembly = Assembly.Load(AssemblyName.GetAssemblyName(assemblyPath));
                }
                else
                {
                    UnhandledExceptionManager.LogHandler(string.Concat("Loading VisualBasicAssembly. The \"", assemblyPath, "\" does not exist."));
                }
            }
            return VisualBasicAssemblyLoader.visualBasicAssembly;
        }
    }
    /// <summary>
    /// Caches the Visual Basic EnumBlockSyntax type with its EnumStatement and Members properties,
    /// for reading an enum declaration's header and member list from a block node.
    /// </summary>
    internal static class EnumBlockSyntaxAccessor
    {
        private static Type cachedType;
        private static PropertyInfo enumStatementProperty;
        private static PropertyInfo membersProperty;

        public static Type EnumBlockSyntaxType()
        {
            if (ReferenceEquals(EnumBlockSyntaxAccessor.cachedType, null))
            {
                // Depends on VisualBasicAssembly() having found the file; when it returns null,
                // this GetType call throws NullReferenceException, and the next call reaches it
                // again because nothing is cached.
                EnumBlockSyntaxAccessor.cachedType = VisualBasicAssemblyLoader.VisualBasicAssembly().GetType("Microsoft.CodeAnalysis.VisualBasic.Syntax.EnumBlockSyntax");
            }
            return EnumBlockSyntaxAccessor.cachedType;
        }

        public static PropertyInfo EnumStatementProperty()
        {
            if (ReferenceEquals(EnumBlockSyntaxAccessor.enumStatementProperty, null))
            {
                EnumBlockSyntaxAccessor.enumStatementProperty = EnumBlockSyntaxAccessor.EnumBlockSyntaxType().GetProperty("EnumStatement");
            }
            return EnumBlockSyntaxAccessor.enumStatementProperty;
        }

        public static PropertyInfo MembersProperty()
        {
            if (ReferenceEquals(EnumBlockSyntaxAccessor.membersProperty, null))
            {
                EnumBlockSyntaxAccessor.membersProperty = EnumBlockSyntaxAccessor.EnumBlockSyntaxType().GetProperty("Members");
            }
            return EnumBlockSyntaxAccessor.membersProperty;
        }
    }
}
