/*
 * Caches reflection handles for Roslyn's Location class and its Kind and SourceTree properties,
 * resolving each lazily from the assembly exposed by CodeAnalysisAssemblyLoader.
 */
namespace DocumentationMaintenance
{
    using System;
    using System.Reflection;

    internal static class LocationAccessor
    {
        private static Type _type;

        public static Type LocationType()
        {
            if (_type is null)
                _type = CodeAnalysisAssemblyLoader.CodeAnalysisAssembly.GetType("Microsoft.CodeAnalysis.Location");
            return _type;
        }

        private static PropertyInfo _Kind;

        /// <summary>
        /// The PropertyInfo is taken from the class type, so its GetValue expects a Location
        /// instance.
        /// </summary>
        public static PropertyInfo KindProperty()
        {
            if (_Kind is null)
                _Kind = LocationType().GetProperty("Kind");
            return _Kind;
        }

        private static PropertyInfo _SourceTree;

        public static PropertyInfo SourceTreeProperty()
        {
            if (_SourceTree is null)
                _SourceTree = LocationType().GetProperty("SourceTree");
            return _SourceTree;
        }
    }
}
