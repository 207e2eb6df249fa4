/*
 * Resolves Roslyn's type-symbol interface and six of its properties, BaseType, Interfaces,
 * TypeKind, SpecialType, IsReferenceType and IsTupleType, by reflection from the assembly held by
 * CodeAnalysisAssemblyLoader. Each accessor checks its static field, performs the lookup only
 * while that field is null, and returns the cached value, so repeated calls cost one null check.
 */
namespace DocumentationMaintenance
{
    using System;
    using System.Reflection;

    internal static class TypeSymbolAccessor
    {
        private static Type _type;

        /// <summary>
        /// Every other accessor here routes through this method, so the interface is resolved
        /// before its members.
        /// </summary>
        public static Type TypeSymbolType()
        {
            if (_type is null)
                _type = CodeAnalysisAssemblyLoader.CodeAnalysisAssembly.GetType("Microsoft.CodeAnalysis.ITypeSymbol");
            return _type;
        }

        private static PropertyInfo _BaseType;

        public static PropertyInfo BaseTypeProperty()
        {
            if (_BaseType is null)
                _BaseType = TypeSymbolType().GetProperty("BaseType");
            return _BaseType;
        }

        private static PropertyInfo _Interfaces;

        /// <summary>
        /// Since the target is an interface, GetProperty searches only the members it declares
        /// itself, and a name defined on an interface it extends yields null.
        /// </summary>
        public static PropertyInfo InterfacesProperty()
        {
            if (_Interfaces is null)
                _Interfaces = TypeSymbolType().GetProperty("Interfaces");
            return _Interfaces;
        }

        private static PropertyInfo _TypeKind;

        public static PropertyInfo TypeKindProperty()
        {
            if (_TypeKind is null)
                _TypeKind = TypeSymbolType().GetProperty("TypeKind");
            return _TypeKind;
        }

        private static PropertyInfo _SpecialType;

        public static PropertyInfo SpecialTypeProperty()
        {
            if (_SpecialType is null)
                _SpecialType = TypeSymbolType().GetProperty("SpecialType");
            return _SpecialType;
        }

        private static PropertyInfo _IsReferenceType;

        public static PropertyInfo IsReferenceTypeProperty()
        {
            if (_IsReferenceType is null)
                _IsReferenceType = TypeSymbolType().GetProperty("IsReferenceType");
            return _IsReferenceType;
        }

        private static PropertyInfo _IsTupleType;

        public static PropertyInfo IsTupleTypeProperty()
        {
            if (_IsTupleType is null)
                _IsTupleType = TypeSymbolType().GetProperty("IsTupleType");
            return _IsTupleType;
        }
    }
}
