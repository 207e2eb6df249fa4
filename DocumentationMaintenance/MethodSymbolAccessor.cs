/*
 * Gives reflection access to Roslyn's method-symbol interface and nine of its properties, such as
 * Parameters, ReturnType, MethodKind and OverriddenMethod. Each accessor fills its static field on
 * the first call that finds a value and returns the cached object afterwards, while a lookup that
 * yields null is retried next time. All nine getters depend on MethodSymbolType, which loads the
 * interface from the assembly held by CodeAnalysisAssemblyLoader.
 */
namespace DocumentationMaintenance
{
    using System;
    using System.Reflection;

    internal static class MethodSymbolAccessor
    {
        private static Type _type;

        /// <summary>
        /// Assembly.GetType with only a name returns null when the type is missing, leaving _type
        /// null.
        /// </summary>
        public static Type MethodSymbolType()
        {
            if (_type is null)
                _type = CodeAnalysisAssemblyLoader.CodeAnalysisAssembly.GetType("Microsoft.CodeAnalysis.IMethodSymbol");
            return _type;
        }

        private static PropertyInfo _Parameters;

        /// <summary>
        /// Lookups use GetProperty's default binding: exact, case-sensitive names among public
        /// members. Because the target is an interface, GetProperty sees only members declared on
        /// it, not those from interfaces it extends.
        /// </summary>
        public static PropertyInfo ParametersProperty()
        {
            if (_Parameters is null)
                _Parameters = MethodSymbolType().GetProperty("Parameters");
            return _Parameters;
        }

        private static PropertyInfo _ReturnType;

        public static PropertyInfo ReturnTypeProperty()
        {
            if (_ReturnType is null)
                _ReturnType = MethodSymbolType().GetProperty("ReturnType");
            return _ReturnType;
        }

        private static PropertyInfo _MethodKind;

        public static PropertyInfo MethodKindProperty()
        {
            if (_MethodKind is null)
                _MethodKind = MethodSymbolType().GetProperty("MethodKind");
            return _MethodKind;
        }

        private static PropertyInfo _IsExtensionMethod;

        public static PropertyInfo IsExtensionMethodProperty()
        {
            if (_IsExtensionMethod is null)
                _IsExtensionMethod = MethodSymbolType().GetProperty("IsExtensionMethod");
            return _IsExtensionMethod;
        }

        private static PropertyInfo _ReturnsVoid;

        public static PropertyInfo ReturnsVoidProperty()
        {
            if (_ReturnsVoid is null)
                _ReturnsVoid = MethodSymbolType().GetProperty("ReturnsVoid");
            return _ReturnsVoid;
        }

        private static PropertyInfo _TypeParameters;

        public static PropertyInfo TypeParametersProperty()
        {
            if (_TypeParameters is null)
                _TypeParameters = MethodSymbolType().GetProperty("TypeParameters");
            return _TypeParameters;
        }

        private static PropertyInfo _IsAsync;

        public static PropertyInfo IsAsyncProperty()
        {
            if (_IsAsync is null)
                _IsAsync = MethodSymbolType().GetProperty("IsAsync");
            return _IsAsync;
        }

        private static PropertyInfo _ExplicitInterfaceImplementations;

        public static PropertyInfo ExplicitInterfaceImplementationsProperty()
        {
            if (_ExplicitInterfaceImplementations is null)
                _ExplicitInterfaceImplementations = MethodSymbolType().GetProperty("ExplicitInterfaceImplementations");
            return _ExplicitInterfaceImplementations;
        }

        private static PropertyInfo _OverriddenMethod;

        /// <summary>
        /// Returns a PropertyInfo whose GetValue must be given an object implementing the
        /// method-symbol interface.
        /// </summary>
        public static PropertyInfo OverriddenMethodProperty()
        {
            if (_OverriddenMethod is null)
                _OverriddenMethod = MethodSymbolType().GetProperty("OverriddenMethod");
            return _OverriddenMethod;
        }
    }
}
