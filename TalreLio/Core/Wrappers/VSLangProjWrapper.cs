/*
 * Extension methods for VSLangProj project objects return imports, references and their event
 * sources. Each method branches on Constants.VersionAsInt: a value below 17, such as 16, goes to
 * ProjectEventsAccessor, and 17 or more goes to VsProjectAccessor, so callers use one API
 * whichever branch runs. The nested classes look up VSLangProj types and events by name in the
 * assembly that VsLangProjAssembly loads. Each result is cached in a static field on first use, so
 * later calls skip the reflection.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using ErrorReporting;

namespace TalreLio.Core.Wrappers
{
    public static class VSLangProjWrapper
    {
        public static VSLangProj.ImportsEvents GetImportsEvents(this VSLangProj.VSProjectEvents vsEvents)
        {
            // The check runs on every call rather than once, and all five extension methods repeat
            // this same threshold of 17, so changing it means changing each one.
            if (Constants.VersionAsInt < 17)
            {
                return ProjectEventsAccessor.GetImportsEvents(vsEvents);
            }

            return VsProjectAccessor.GetImportsEvents(vsEvents);
        }

        public static VSLangProj.ReferencesEvents GetReferencesEvents(this VSLangProj.VSProjectEvents vsEvents)
        {
            if (Constants.VersionAsInt < 17)
            {
                return ProjectEventsAccessor.GetReferencesEvents(vsEvents);
            }

            return VsProjectAccessor.GetReferencesEvents(vsEvents);
        }

        /// <summary>
        /// Returns the VSProjectEvents of a VSProject2, which can then be passed to
        /// GetImportsEvents or GetReferencesEvents above.
        /// </summary>
        public static VSLangProj.VSProjectEvents GetProjectEvents(this VSLangProj80.VSProject2 vsProject)
        {
            if (Constants.VersionAsInt < 17)
            {
                return ProjectEventsAccessor.GetVsProjectEvents(vsProject);
            }

            return VsProjectAccessor.GetVsProjectEvents(vsProject);
        }

        public static VSLangProj.Imports GetProjectImports(this VSLangProj80.VSProject2 vsProject)
        {
            if (Constants.VersionAsInt < 17)
            {
                return ProjectEventsAccessor.GetImports(vsProject);
            }

            return VsProjectAccessor.GetImports(vsProject);
        }

        public static VSLangProj.References GetProjectReferences(this VSLangProj80.VSProject2 vsProject)
        {
            if (Constants.VersionAsInt < 17)
            {
                return ProjectEventsAccessor.GetReferences(vsProject);
            }

            return VsProjectAccessor.GetReferences(vsProject);
        }

        internal sealed class VsLangProjReference
        {
            private static Type _typeoftype;
            public VsLangProjReference()
            {
            }

            public static Type ReferenceType()
            {
                // Assembly.GetType returns null when the name is not found, so a miss leaves the
                // field null and the lookup repeats on the next call.
                if (_typeoftype is null)
                {
                    _typeoftype = VsLangProjAssembly.GetAssembly().GetType("VSLangProj.Reference");
                }

                return _typeoftype;
            }
        }

        internal sealed class DispImportsEvents
        {
            private static Type _typeoftype;

            /// <summary>
            /// Cached EventInfo for ImportAdded; an EventInfo lets a caller attach a handler
            /// through AddEventHandler without compile-time binding to the event interface.
            /// </summary>
            private static System.Reflection.EventInfo _importaddedevent;

            private static System.Reflection.EventInfo _importremovedevent;
            public DispImportsEvents()
            {
            }

            public static Type ImportsEventsType()
            {
                if (_typeoftype is null)
                {
                    _typeoftype = VsLangProjAssembly.GetAssembly().GetType("VSLangProj._dispImportsEvents_Event");
                }

                return _typeoftype;
            }

            public static System.Reflection.EventInfo ImportAddedEvent()
            {
                if (_importaddedevent is null)
                {
                    // Relies on ImportsEventsType; if that returned null, calling GetEvent on it
                    // throws NullReferenceException rather than returning null.
                    _importaddedevent = ImportsEventsType().GetEvent("ImportAdded", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
                }

                return _importaddedevent;
            }

            public static System.Reflection.EventInfo ImportRemovedEvent()
            {
                if (_importremovedevent is null)
                {
                    _importremovedevent = ImportsEventsType().GetEvent("ImportRemoved", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
                }

                return _importremovedevent;
            }
        }
    }
}
