/*
 * Finds, by reflection over the workspaces assembly held by CodeAnalysisWorkspacesAssemblyLoader,
 * Roslyn's SymbolFinder class and one public static FindDeclarationsAsync overload, caching both
 * in static fields. The method is chosen by parameter count rather than by full signature.
 */
namespace DocumentationMaintenance
{
    using System;
    using System.Reflection;

    internal static class SymbolFinderAccessor
    {
        private static Type _type;

        public static Type FinderType()
        {
            if (_type is null)
                _type = CodeAnalysisWorkspacesAssemblyLoader.CodeAnalysisWorkspacesAssembly.GetType("Microsoft.CodeAnalysis.FindSymbols.SymbolFinder");
            return _type;
        }

        private static MethodInfo _FindDeclarationsAsync_Document;

        public static MethodInfo FindDeclarationsMethod()
        {
            if (_FindDeclarationsAsync_Document is null)
            {
                MemberInfo[] FindDeclarationsAsyncMethods = FinderType().GetMember("FindDeclarationsAsync", BindingFlags.Public | BindingFlags.Static | BindingFlags.InvokeMethod);

                if (FindDeclarationsAsyncMethods != null)
                {
                    foreach (MemberInfo FindDeclarationsAsyncMethod in FindDeclarationsAsyncMethods)
                    {
                        MethodInfo ContainingMethod = FindDeclarationsAsyncMethod as MethodInfo;

                        if (ContainingMethod != null)
                        {
                            // The first overload in GetMember's returned order with exactly four
                            // parameters wins. If none has four, the field stays null, null is
                            // returned, and the scan repeats on the next call.
                            ParameterInfo[] Parameters = ContainingMethod.GetParameters();

                            if (Parameters != null && Parameters.Length == 4)
                            {
                                _FindDeclarationsAsync_Document = ContainingMethod;
                                break;
                            }
                        }
                    }
                }
            }

            return _FindDeclarationsAsync_Document;
        }
    }
}
