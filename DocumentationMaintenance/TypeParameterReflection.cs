namespace DocumentationMaintenance
{
    using System;
    using System.Runtime.CompilerServices;

    // ReSharper disable InconsistentNaming
    // ReSharper disable RedundantNameQualifier

    /// <summary>
    /// Reflection accessors for the ITypeParameterSymbol interface.
    /// </summary>
    internal static class TypeParameterReflection
    {
        /// <summary>
        /// The itype parameter symbol type.
        /// </summary>
        private static Type typeParameterType;

        /// <summary>
        /// The ordinal.
        /// </summary>
        private static System.Reflection.PropertyInfo ordinalProperty;

        /// <summary>
        /// The type parameter kind.
        /// </summary>
        private static System.Reflection.PropertyInfo typeParameterKindProperty;

        /// <summary>
        /// The declaring method.
        /// </summary>
        private static System.Reflection.PropertyInfo declaringMethodProperty;

        /// <summary>
        /// The constraint types.
        /// </summary>
        private static System.Reflection.PropertyInfo constraintTypesProperty;

        /// <summary>
        /// Gets the ITypeParameterSymbol Type.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static Type TypeParameterType()
        {
            // The type is cached once it is found. A null from GetType is retried on each call,
            // and the assembly is used without a null check.
            if ((typeParameterType == null))
            {
                typeParameterType = CodeAnalysisAssemblyLoader.CodeAnalysisAssembly.GetType("Microsoft.CodeAnalysis.ITypeParameterSymbol");
            }
            return typeParameterType;
        }

        /// <summary>
        /// Gets the Ordinal PropertyInfo.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo OrdinalProperty()
        {
            if ((ordinalProperty == null))
            {
                // Only members declared by ITypeParameterSymbol itself are found here. Inherited
                // ISymbol members such as Name must be read through SymbolReflection, because
                // reflection on an interface does not search the interfaces it extends.
                ordinalProperty = TypeParameterType().GetProperty("Ordinal");
            }
            return ordinalProperty;
        }

        /// <summary>
        /// Gets the TypeParameterKind PropertyInfo.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo TypeParameterKindProperty()
        {
            if ((typeParameterKindProperty == null))
            {
                typeParameterKindProperty = TypeParameterType().GetProperty("TypeParameterKind");
            }
            return typeParameterKindProperty;
        }

        /// <summary>
        /// Gets the DeclaringMethod PropertyInfo.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo DeclaringMethodProperty()
        {
            if ((declaringMethodProperty == null))
            {
                declaringMethodProperty = TypeParameterType().GetProperty("DeclaringMethod");
            }
            return declaringMethodProperty;
        }

        /// <summary>
        /// Gets the ConstraintTypes PropertyInfo.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo ConstraintTypesProperty()
        {
            if ((constraintTypesProperty == null))
            {
                // Any of these lookups returns null if the loaded assembly has no property by that
                // name. That null is not cached, so the lookup runs again on each call, and
                // callers receive null instead of an exception.
                constraintTypesProperty = TypeParameterType().GetProperty("ConstraintTypes");
            }
            return constraintTypesProperty;
        }
    }
}
