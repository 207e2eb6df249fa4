/*
 * Resolves the Roslyn field-symbol interface and its IsReadOnly, IsConst and Type properties
 * through reflection, fetching each once and then serving it from a static field. The property
 * getters go through FieldSymbolType, so a null type there surfaces as a NullReferenceException on
 * their first call.
 */
namespace DocumentationMaintenance
{
    using System;
    using System.Reflection;

    internal static class FieldSymbolAccessor
    {
        private static Type _type;

        public static Type FieldSymbolType()
        {
            if (_type is null)
                _type = CodeAnalysisAssemblyLoader.CodeAnalysisAssembly.GetType("Microsoft.CodeAnalysis.IFieldSymbol");
            return _type;
        }

        private static PropertyInfo _IsReadOnly;

        public static PropertyInfo IsReadOnlyProperty()
        {
            // GetProperty returns null when the name is absent, and that null is not cached, so
            // the search repeats on the next call.
            if (_IsReadOnly is null)
                _IsReadOnly = FieldSymbolType().GetProperty("IsReadOnly");
            return _IsReadOnly;
        }

        private static PropertyInfo _IsConst;

        public static PropertyInfo IsConstProperty()
        {
            if (_IsConst is null)
                _IsConst = FieldSymbolType().GetProperty("IsConst");
            return _IsConst;
        }

        private static PropertyInfo _Type;

        public static PropertyInfo FieldTypeProperty()
        {
            if (_Type is null)
                _Type = FieldSymbolType().GetProperty("Type");
            return _Type;
        }
    }
}
