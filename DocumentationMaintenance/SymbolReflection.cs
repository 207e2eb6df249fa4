namespace DocumentationMaintenance
{
    using System;
    using System.Runtime.CompilerServices;

    // ReSharper disable InconsistentNaming
    // ReSharper disable RedundantNameQualifier

    /// <summary>
    /// Reflection accessors for the ISymbol interface.
    /// </summary>
    internal static class SymbolReflection
    {
        /// <summary>
        /// The isymbol type.
        /// </summary>
        private static Type symbolType;

        /// <summary>
        /// The name.
        /// </summary>
        private static System.Reflection.PropertyInfo nameProperty;

        /// <summary>
        /// The locations.
        /// </summary>
        private static System.Reflection.PropertyInfo locationsProperty;

        /// <summary>
        /// The declaring syntax references.
        /// </summary>
        private static System.Reflection.PropertyInfo declaringSyntaxReferencesProperty;

        /// <summary>
        /// The declared accessibility.
        /// </summary>
        private static System.Reflection.PropertyInfo declaredAccessibilityProperty;

        /// <summary>
        /// The containing type.
        /// </summary>
        private static System.Reflection.PropertyInfo containingTypeProperty;

        /// <summary>
        /// The containing assembly.
        /// </summary>
        private static System.Reflection.PropertyInfo containingAssemblyProperty;

        /// <summary>
        /// The containing namespace.
        /// </summary>
        private static System.Reflection.PropertyInfo containingNamespaceProperty;

        /// <summary>
        /// The is static.
        /// </summary>
        private static System.Reflection.PropertyInfo isStaticProperty;

        /// <summary>
        /// The kind.
        /// </summary>
        private static System.Reflection.PropertyInfo kindProperty;

        /// <summary>
        /// The is sealed.
        /// </summary>
        private static System.Reflection.PropertyInfo isSealedProperty;

        /// <summary>
        /// The is abstract.
        /// </summary>
        private static System.Reflection.PropertyInfo isAbstractProperty;

        /// <summary>
        /// The is virtual.
        /// </summary>
        private static System.Reflection.PropertyInfo isVirtualProperty;

        /// <summary>
        /// The metadata name.
        /// </summary>
        private static System.Reflection.PropertyInfo metadataNameProperty;

        /// <summary>
        /// The get attributes.
        /// </summary>
        private static System.Reflection.MethodInfo getAttributesMethod;

        /// <summary>
        /// The get documentation comment xml.
        /// </summary>
        private static System.Reflection.MethodInfo getDocumentationCommentXmlMethod;

        /// <summary>
        /// Gets the ISymbol Type.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static Type SymbolType()
        {
            // The Type is stored in a static field after the first successful lookup, so later
            // accessor calls skip the assembly search. The assembly returned by
            // get_CodeAnalysisAssembly is used without a null check, so it must already be
            // available when this first runs.
            if ((symbolType == null))
            {
                // Assembly.GetType(string) returns null rather than throwing when the name is not
                // found, and the name match is case-sensitive. A null result leaves the field
                // null, so the search repeats on every call.
                symbolType = CodeAnalysisAssemblyLoader.CodeAnalysisAssembly.GetType("Microsoft.CodeAnalysis.ISymbol");
            }
            return symbolType;
        }

        /// <summary>
        /// Gets the Name PropertyInfo.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo NameProperty()
        {
            // Each PropertyInfo has its own cache field, so only the members that are actually
            // used get looked up. Every accessor here goes through SymbolType() first.
            if ((nameProperty == null))
            {
                // GetProperty on an interface type searches only the members declared on that
                // interface, not those of interfaces it extends, so each name here must be
                // declared by ISymbol itself. If the name is absent, the result is null and
                // nothing is cached. If more than one property has the name, GetProperty throws
                // AmbiguousMatchException.
                nameProperty = SymbolType().GetProperty("Name");
            }
            return nameProperty;
        }

        /// <summary>
        /// Gets the Locations PropertyInfo.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo LocationsProperty()
        {
            if ((locationsProperty == null))
            {
                locationsProperty = SymbolType().GetProperty("Locations");
            }
            return locationsProperty;
        }

        /// <summary>
        /// Gets the DeclaringSyntaxReferences PropertyInfo.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo DeclaringSyntaxReferencesProperty()
        {
            if ((declaringSyntaxReferencesProperty == null))
            {
                declaringSyntaxReferencesProperty = SymbolType().GetProperty("DeclaringSyntaxReferences");
            }
            return declaringSyntaxReferencesProperty;
        }

        /// <summary>
        /// Gets the DeclaredAccessibility PropertyInfo.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo DeclaredAccessibilityProperty()
        {
            if ((declaredAccessibilityProperty == null))
            {
                declaredAccessibilityProperty = SymbolType().GetProperty("DeclaredAccessibility");
            }
            return declaredAccessibilityProperty;
        }

        /// <summary>
        /// Gets the ContainingType PropertyInfo.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo ContainingTypeProperty()
        {
            if ((containingTypeProperty == null))
            {
                containingTypeProperty = SymbolType().GetProperty("ContainingType");
            }
            return containingTypeProperty;
        }

        /// <summary>
        /// Gets the ContainingAssembly PropertyInfo.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo ContainingAssemblyProperty()
        {
            if ((containingAssemblyProperty == null))
            {
                containingAssemblyProperty = SymbolType().GetProperty("ContainingAssembly");
            }
            return containingAssemblyProperty;
        }

        /// <summary>
        /// Gets the ContainingNamespace PropertyInfo.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo ContainingNamespaceProperty()
        {
            if ((containingNamespaceProperty == null))
            {
                containingNamespaceProperty = SymbolType().GetProperty("ContainingNamespace");
            }
            return containingNamespaceProperty;
        }

        /// <summary>
        /// Gets the IsStatic PropertyInfo.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo IsStaticProperty()
        {
            if ((isStaticProperty == null))
            {
                isStaticProperty = SymbolType().GetProperty("IsStatic");
            }
            return isStaticProperty;
        }

        /// <summary>
        /// Gets the IsSealed PropertyInfo.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo IsSealedProperty()
        {
            if ((isSealedProperty == null))
            {
                isSealedProperty = SymbolType().GetProperty("IsSealed");
            }
            return isSealedProperty;
        }

        /// <summary>
        /// Gets the IsAbstract PropertyInfo.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo IsAbstractProperty()
        {
            if ((isAbstractProperty == null))
            {
                isAbstractProperty = SymbolType().GetProperty("IsAbstract");
            }
            return isAbstractProperty;
        }

        /// <summary>
        /// Gets the IsVirtual PropertyInfo.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo IsVirtualProperty()
        {
            if ((isVirtualProperty == null))
            {
                isVirtualProperty = SymbolType().GetProperty("IsVirtual");
            }
            return isVirtualProperty;
        }

        /// <summary>
        /// Gets the Kind PropertyInfo.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo KindProperty()
        {
            if ((kindProperty == null))
            {
                kindProperty = SymbolType().GetProperty("Kind");
            }
            return kindProperty;
        }

        /// <summary>
        /// Gets the MetadataName PropertyInfo.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo MetadataNameProperty()
        {
            if ((metadataNameProperty == null))
            {
                metadataNameProperty = SymbolType().GetProperty("MetadataName");
            }
            return metadataNameProperty;
        }

        /// <summary>
        /// Gets the GetAttributes MethodInfo.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.MethodInfo GetAttributesMethod()
        {
            if ((getAttributesMethod == null))
            {
                // Public and Instance are both needed, because passing BindingFlags without Public
                // or NonPublic and without Instance or Static matches nothing. This name-only
                // lookup throws AmbiguousMatchException if ISymbol declares more than one matching
                // overload named GetAttributes.
                getAttributesMethod = SymbolType().GetMethod("GetAttributes", (System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod));
            }
            return getAttributesMethod;
        }

        /// <summary>
        /// Gets the GetDocumentationCommentXml MethodInfo.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.MethodInfo GetDocumentationCommentXmlMethod()
        {
            if ((getDocumentationCommentXmlMethod == null))
            {
                // This MethodInfo belongs to the interface method, so invoking it on a symbol
                // object dispatches to that object's implementation. The same single-overload rule
                // applies as for GetAttributes.
                getDocumentationCommentXmlMethod = SymbolType().GetMethod("GetDocumentationCommentXml", (System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod));
            }
            return getDocumentationCommentXmlMethod;
        }
    }
}
