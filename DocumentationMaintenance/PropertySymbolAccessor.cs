/*
 * Resolves Roslyn's property-symbol interface and six of its members (Parameters, Type, IsIndexer,
 * GetMethod, SetMethod, OverriddenProperty) on demand through reflection, caching each in a static
 * field. Every getter calls PropertySymbolType first, so the interface is found once and shared by
 * all of them. A null there makes the member lookups throw NullReferenceException.
 */
namespace DocumentationMaintenance
{
    using System;
    using System.Reflection;

    internal static class PropertySymbolAccessor
    {
        private static Type _type;

        public static Type PropertySymbolType()
        {
            if (_type is null)
                _type = CodeAnalysisAssemblyLoader.CodeAnalysisAssembly.GetType("Microsoft.CodeAnalysis.IPropertySymbol");
            return _type;
        }

        private static PropertyInfo _Parameters;

        public static PropertyInfo ParametersProperty()
        {
            if (_Parameters is null)
                _Parameters = PropertySymbolType().GetProperty("Parameters");
            return _Parameters;
        }

        /// <summary>
        /// Holds the PropertyInfo for the Type property, while the lower-case _type holds the
        /// interface itself.
        /// </summary>
        private static PropertyInfo _Type;

        public static PropertyInfo PropertyTypeProperty()
        {
            if (_Type is null)
                _Type = PropertySymbolType().GetProperty("Type");
            return _Type;
        }

        private static PropertyInfo _IsIndexer;

        public static PropertyInfo IsIndexerProperty()
        {
            if (_IsIndexer is null)
                _IsIndexer = PropertySymbolType().GetProperty("IsIndexer");
            return _IsIndexer;
        }

        private static PropertyInfo _GetMethod;

        /// <summary>
        /// Returns reflection data about the property named GetMethod, not about a getter of this
        /// class.
        /// </summary>
        public static PropertyInfo GetMethodProperty()
        {
            if (_GetMethod is null)
                _GetMethod = PropertySymbolType().GetProperty("GetMethod");
            return _GetMethod;
        }

        private static PropertyInfo _SetMethod;

        public static PropertyInfo SetMethodProperty()
        {
            if (_SetMethod is null)
                _SetMethod = PropertySymbolType().GetProperty("SetMethod");
            return _SetMethod;
        }

        private static PropertyInfo _OverriddenProperty;

        public static PropertyInfo OverriddenPropertyProperty()
        {
            if (_OverriddenProperty is null)
                _OverriddenProperty = PropertySymbolType().GetProperty("OverriddenProperty");
            return _OverriddenProperty;
        }
    }
}
