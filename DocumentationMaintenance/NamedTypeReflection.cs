namespace DocumentationMaintenance
{
    using System;
    using System.Runtime.CompilerServices;

    // ReSharper disable InconsistentNaming
    // ReSharper disable RedundantNameQualifier

    /// <summary>
    /// Reflection accessors for the INamedTypeSymbol interface.
    /// </summary>
    internal static class NamedTypeReflection
    {
        /// <summary>
        /// The INamedTypeSymbol type.
        /// </summary>
        private static Type namedTypeType;

        /// <summary>
        /// The type arguments.
        /// </summary>
        private static System.Reflection.PropertyInfo typeArgumentsProperty;

        /// <summary>
        /// The type parameters.
        /// </summary>
        private static System.Reflection.PropertyInfo typeParametersProperty;

        /// <summary>
        /// The delegate invoke method.
        /// </summary>
        private static System.Reflection.PropertyInfo delegateInvokeMethodProperty;

        /// <summary>
        /// The tuple underlying type.
        /// </summary>
        private static System.Reflection.PropertyInfo tupleUnderlyingTypeProperty;

        /// <summary>
        /// The constructed from.
        /// </summary>
        private static System.Reflection.PropertyInfo constructedFromProperty;

        /// <summary>
        /// Gets the INamedTypeSymbol Type.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static Type NamedTypeType()
        {
            if ((namedTypeType == null))
            {
                // The type is cached after the first non-null result. The assembly must be
                // available, since there is no null check here, unlike in NamespaceReflection.
                namedTypeType = CodeAnalysisAssemblyLoader.CodeAnalysisAssembly.GetType("Microsoft.CodeAnalysis.INamedTypeSymbol");
            }
            return namedTypeType;
        }

        /// <summary>
        /// Gets the TypeArguments PropertyInfo.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo TypeArgumentsProperty()
        {
            if ((typeArgumentsProperty == null))
            {
                // The lookup covers only properties declared on INamedTypeSymbol itself. Members
                // of ISymbol, or of other interfaces it extends, are not found through this Type
                // and need their own reflection class.
                typeArgumentsProperty = NamedTypeType().GetProperty("TypeArguments");
            }
            return typeArgumentsProperty;
        }

        /// <summary>
        /// Gets the TypeParameters PropertyInfo.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo TypeParametersProperty()
        {
            if ((typeParametersProperty == null))
            {
                typeParametersProperty = NamedTypeType().GetProperty("TypeParameters");
            }
            return typeParametersProperty;
        }

        /// <summary>
        /// Gets the DelegateInvokeMethod PropertyInfo.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo DelegateInvokeMethodProperty()
        {
            if ((delegateInvokeMethodProperty == null))
            {
                delegateInvokeMethodProperty = NamedTypeType().GetProperty("DelegateInvokeMethod");
            }
            return delegateInvokeMethodProperty;
        }

        /// <summary>
        /// Gets the TupleUnderlyingType PropertyInfo.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo TupleUnderlyingTypeProperty()
        {
            if ((tupleUnderlyingTypeProperty == null))
            {
                // If the loaded assembly does not declare this property, GetProperty yields null.
                // That value is returned and never cached, so each call searches again.
                tupleUnderlyingTypeProperty = NamedTypeType().GetProperty("TupleUnderlyingType");
            }
            return tupleUnderlyingTypeProperty;
        }

        /// <summary>
        /// Gets the ConstructedFrom PropertyInfo.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo ConstructedFromProperty()
        {
            if ((constructedFromProperty == null))
            {
                // Like the other accessors, this keeps the first non-null PropertyInfo for the
                // life of the process. A cached value is never re-checked against the assembly.
                constructedFromProperty = NamedTypeType().GetProperty("ConstructedFrom");
            }
            return constructedFromProperty;
        }
    }
}
