namespace DocumentationMaintenance
{
    using System;
    using System.Runtime.CompilerServices;

    // ReSharper disable InconsistentNaming
    // ReSharper disable RedundantNameQualifier

    /// <summary>
    /// Reflection accessors for the INamespaceSymbol interface.
    /// </summary>
    internal static class NamespaceReflection
    {
        /// <summary>
        /// The INamespaceSymbol type.
        /// </summary>
        private static Type namespaceType;

        /// <summary>
        /// The get members.
        /// </summary>
        private static System.Reflection.MethodInfo getMembersMethod;

        /// <summary>
        /// Gets the INamespaceSymbol Type, or null when the code analysis assembly is not available.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static Type NamespaceType()
        {
            // This is the only accessor that tolerates a missing assembly; it returns null instead
            // of throwing. Because null is not cached, each call retries. The assembly getter is
            // called twice on the non-null path.
            if ((namespaceType == null))
            {
                namespaceType = (CodeAnalysisAssemblyLoader.CodeAnalysisAssembly != null) ? CodeAnalysisAssemblyLoader.CodeAnalysisAssembly.GetType("Microsoft.CodeAnalysis.INamespaceSymbol") : null;
            }
            return namespaceType;
        }

        /// <summary>
        /// Gets the GetMembers MethodInfo.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.MethodInfo GetMembersMethod()
        {
            if ((getMembersMethod == null))
            {
                // Precondition: NamespaceType() is non-null, since it is dereferenced here.
                // Interface reflection excludes inherited members, so this finds only a GetMembers
                // declared by INamespaceSymbol itself, not the one cached in
                // NamespaceOrTypeReflection. The empty Type array picks the parameterless
                // overload.
                getMembersMethod = NamespaceType().GetMethod("GetMembers", new Type[0]);
            }
            return getMembersMethod;
        }
    }
}
