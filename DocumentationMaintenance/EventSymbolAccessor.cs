/*
 * Looks up, by reflection and on first request, the Roslyn event-symbol interface and four of its
 * properties from the assembly held by CodeAnalysisAssemblyLoader. Each result is cached in a
 * static field. Every property getter first calls EventSymbolType, so the interface is resolved
 * before any of its members.
 */
namespace DocumentationMaintenance
{
    using System;
    using System.Reflection;

    internal static class EventSymbolAccessor
    {
        /// <summary>
        /// Stays null while GetType finds no such type, so the lookup runs again on each call.
        /// </summary>
        private static Type _type;

        public static Type EventSymbolType()
        {
            if (_type is null)
                _type = CodeAnalysisAssemblyLoader.CodeAnalysisAssembly.GetType("Microsoft.CodeAnalysis.IEventSymbol");
            return _type;
        }

        /// <summary>
        /// Differs from _type only by case: this caches the PropertyInfo for the event's Type
        /// property.
        /// </summary>
        private static PropertyInfo _Type;

        public static PropertyInfo EventTypeProperty()
        {
            if (_Type is null)
                _Type = EventSymbolType().GetProperty("Type");
            return _Type;
        }

        private static PropertyInfo _AddMethod;

        public static PropertyInfo AddMethodProperty()
        {
            if (_AddMethod is null)
                _AddMethod = EventSymbolType().GetProperty("AddMethod");
            return _AddMethod;
        }

        private static PropertyInfo _RemoveMethod;

        public static PropertyInfo RemoveMethodProperty()
        {
            if (_RemoveMethod is null)
                _RemoveMethod = EventSymbolType().GetProperty("RemoveMethod");
            return _RemoveMethod;
        }

        private static PropertyInfo _OverriddenEvent;

        public static PropertyInfo OverriddenEventProperty()
        {
            if (_OverriddenEvent is null)
                _OverriddenEvent = EventSymbolType().GetProperty("OverriddenEvent");
            return _OverriddenEvent;
        }
    }
}
