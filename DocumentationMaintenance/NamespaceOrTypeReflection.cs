namespace DocumentationMaintenance
{
    using System;
    using System.Runtime.CompilerServices;

    // ReSharper disable InconsistentNaming
    // ReSharper disable RedundantNameQualifier

    /// <summary>
    /// Reflection accessors for the INamespaceOrTypeSymbol interface.
    /// </summary>
    internal static class NamespaceOrTypeReflection
    {
        /// <summary>
        /// The INamespaceOrTypeSymbol type.
        /// </summary>
        private static Type namespaceOrTypeType;

        /// <summary>
        /// The get members.
        /// </summary>
        private static System.Reflection.MethodInfo getMembersMethod;

        /// <summary>
        /// The get members by name.
        /// </summary>
        private static System.Reflection.MethodInfo getMembersByNameMethod;

        /// <summary>
        /// The get type members.
        /// </summary>
        private static System.Reflection.MethodInfo getTypeMembersMethod;

        /// <summary>
        /// Gets the INamespaceOrTypeSymbol Type.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static Type NamespaceOrTypeType()
        {
            // This uses the same caching as SymbolReflection. A missing type name is retried on
            // each call, and the assembly must be non-null.
            if ((namespaceOrTypeType == null))
            {
                namespaceOrTypeType = CodeAnalysisAssemblyLoader.CodeAnalysisAssembly.GetType("Microsoft.CodeAnalysis.INamespaceOrTypeSymbol");
            }
            return namespaceOrTypeType;
        }

        /// <summary>
        /// Gets the GetMembers MethodInfo.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.MethodInfo GetMembersMethod()
        {
            if ((getMembersMethod == null))
            {
                // The empty Type array selects the parameterless overload. GetMethod("GetMembers")
                // alone would throw AmbiguousMatchException, because GetMembers(string) also
                // exists, as the next accessor shows.
                getMembersMethod = NamespaceOrTypeType().GetMethod("GetMembers", new Type[0]);
            }
            return getMembersMethod;
        }

        /// <summary>
        /// Gets the GetMembers(string) MethodInfo.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.MethodInfo GetMembersByNameMethod()
        {
            if ((getMembersByNameMethod == null))
            {
                // This selects the overload that takes exactly one string. The two GetMembers
                // lookups are different methods, so each is cached in its own field.
                getMembersByNameMethod = NamespaceOrTypeType().GetMethod("GetMembers", new Type[] {
                                typeof(System.String)});
            }
            return getMembersByNameMethod;
        }

        /// <summary>
        /// Gets the GetTypeMembers MethodInfo.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.MethodInfo GetTypeMembers()
        {
            if ((getTypeMembersMethod == null))
            {
                // The empty Type array pins the lookup to the parameterless overload. Without it,
                // any other GetTypeMembers overload would make a name-only lookup ambiguous.
                getTypeMembersMethod = NamespaceOrTypeType().GetMethod("GetTypeMembers", new Type[0]);
            }
            return getTypeMembersMethod;
        }
    }
}
