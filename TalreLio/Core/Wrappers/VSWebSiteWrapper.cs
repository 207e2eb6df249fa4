/*
 * Extension methods on VsWebSite objects return a site's assembly references, its event object and
 * the assembly-reference event source. Each method chooses per call on Constants.VersionAsInt:
 * below 17 goes to VsWebSite16Wrapper, which reads the typed properties directly, and 17 or more
 * goes to VsWebSite17Wrapper, which reads the same properties through reflection. The reflection
 * path uses PropertyInfo objects that nested classes of VsWebSiteWrapper resolve from the assembly
 * VsWebSiteAssembly loads and keep in static fields after first use. GetWebsiteEvents feeds
 * GetAssemblyReferencesEvents, so the event source is reached in two steps.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using ErrorReporting;
using VsWebSite;

namespace TalreLio.Core.Wrappers
{
    public static class VsWebSiteWrapper
    {
        /// <summary>
        /// The parameter is written as VsWebSite.VSWebSite because the nested class VSWebSite below
        /// shadows the imported interface name inside this class.
        /// </summary>
        public static AssemblyReferences GetReferences(this VsWebSite.VSWebSite webSite)
        {
            if (Constants.VersionAsInt < 17)
            {
                return VsWebSite16Wrapper.GetReferences(webSite);
            }

            return VsWebSite17Wrapper.GetReferences(webSite);
        }

        public static VsWebSite.VSWebSiteEvents GetWebsiteEvents(this VsWebSite.VSWebSite webSite)
        {
            if (Constants.VersionAsInt < 17)
            {
                return VsWebSite16Wrapper.GetWebsiteEvents(webSite);
            }

            return VsWebSite17Wrapper.GetWebsiteEvents(webSite);
        }

        public static AssemblyReferencesEvents GetAssemblyReferencesEvents(this VsWebSite.VSWebSiteEvents webEvents)
        {
            if (Constants.VersionAsInt < 17)
            {
                return VsWebSite16Wrapper.GetAssemblyReferencesEvents(webEvents);
            }

            return VsWebSite17Wrapper.GetAssemblyReferencesEvents(webEvents);
        }

        // region VsWebSite.VSWebSite

        public sealed class VSWebSite
        {
            /// <summary>
            /// Holds the resolved System.Type; it stays null until Type is first read, and again
            /// after a failed lookup, because GetType returns null for an unknown name.
            /// </summary>
            private static Type _typeoftype;

            private static System.Reflection.PropertyInfo _referencesproperty;

            private static System.Reflection.PropertyInfo _vswebsiteeventsproperty;
            public VSWebSite()
            {
            }

            public static Type Type
            {
                get
                {
                    if (_typeoftype is null)
                    {
                        // nameof yields simple names, so this builds "VsWebSite.VSWebSite", the
                        // full name of the interop type rather than of this nested class.
                        _typeoftype = VsWebSiteAssembly.GetAssembly().GetType(nameof(VsWebSite) + "." + nameof(VSWebSite));
                    }

                    return _typeoftype;
                }
            }

            public static System.Reflection.PropertyInfo References
            {
                get
                {
                    if (_referencesproperty is null)
                    {
                        // nameof(References) names this static property, which is spelled the same
                        // as the instance property being looked up, so renaming it would change
                        // the lookup string.
                        _referencesproperty = Type.GetProperty(nameof(References), System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.GetProperty);
                    }

                    return _referencesproperty;
                }
            }

            public static System.Reflection.PropertyInfo VSWebSiteEvents
            {
                get
                {
                    if (_vswebsiteeventsproperty is null)
                    {
                        _vswebsiteeventsproperty = Type.GetProperty(nameof(VSWebSiteEvents), System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.GetProperty);
                    }

                    return _vswebsiteeventsproperty;
                }
            }
        }

        // region VsWebSite.VSWebSiteEvents

        public sealed class VSWebSiteEvents
        {
            private static Type _typeoftype;

            private static System.Reflection.PropertyInfo _assemblyreferenceseventsproperty;
            public VSWebSiteEvents()
            {
            }

            public static Type Type
            {
                get
                {
                    if (_typeoftype is null)
                    {
                        _typeoftype = VsWebSiteAssembly.GetAssembly().GetType(nameof(VsWebSite) + "." + nameof(VSWebSiteEvents));
                    }

                    return _typeoftype;
                }
            }

            public static System.Reflection.PropertyInfo AssemblyReferencesEvents
            {
                get
                {
                    if (_assemblyreferenceseventsproperty is null)
                    {
                        // Reads the AssemblyReferencesEvents property of the events type;
                        // VsWebSite17Wrapper.GetAssemblyReferencesEvents invokes the getter it
                        // returns.
                        _assemblyreferenceseventsproperty = Type.GetProperty(nameof(AssemblyReferencesEvents), System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.GetProperty);
                    }

                    return _assemblyreferenceseventsproperty;
                }
            }
        }
        // region VsWebSite._dispAssemblyReferencesEvents_Event

        public sealed class _dispAssemblyReferencesEvents_Event
        {
            /// <summary>
            /// Type resolved by name for the events dispatch interface; both EventInfo fields below
            /// are looked up on it, so they depend on it resolving.
            /// </summary>
            private static Type _typeoftype;

            private static System.Reflection.EventInfo _assemblyreferenceaddedevent;

            private static System.Reflection.EventInfo _assemblyreferenceremovedevent;
            public _dispAssemblyReferencesEvents_Event()
            {
            }

            public static Type Type
            {
                get
                {
                    if (_typeoftype is null)
                    {
                        _typeoftype = VsWebSiteAssembly.GetAssembly().GetType(nameof(VsWebSite) + "." + nameof(_dispAssemblyReferencesEvents_Event));
                    }

                    return _typeoftype;
                }
            }

            public static System.Reflection.EventInfo AssemblyReferenceAdded
            {
                get
                {
                    if (_assemblyreferenceaddedevent is null)
                    {
                        // Only public instance events match; GetEvent returns null when none has
                        // this name, which leaves the field null for a retry.
                        _assemblyreferenceaddedevent = Type.GetEvent(nameof(AssemblyReferenceAdded), System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
                    }

                    return _assemblyreferenceaddedevent;
                }
            }

            public static System.Reflection.EventInfo AssemblyReferenceRemoved
            {
                get
                {
                    if (_assemblyreferenceremovedevent is null)
                    {
                        _assemblyreferenceremovedevent = Type.GetEvent(nameof(AssemblyReferenceRemoved), System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
                    }

                    return _assemblyreferenceremovedevent;
                }
            }
        }
    }

    /// <summary>
    /// Direct typed access: each method reads one interface property on its argument, with no
    /// reflection or caching.
    /// </summary>
    public static class VsWebSite16Wrapper
    {
        public static AssemblyReferences GetReferences(VsWebSite.VSWebSite webSite)
        {
            return webSite.References;
        }

        public static VSWebSiteEvents GetWebsiteEvents(VsWebSite.VSWebSite webSite)
        {
            return webSite.VSWebSiteEvents;
        }

        public static AssemblyReferencesEvents GetAssemblyReferencesEvents(VSWebSiteEvents webEvents)
        {
            return webEvents.AssemblyReferencesEvents;
        }
    }

    /// <summary>
    /// Reflection path: each method invokes a cached getter on its argument and casts the result
    /// with as. A value not implementing the expected interface therefore comes back as null rather
    /// than throwing.
    /// </summary>
    public static class VsWebSite17Wrapper
    {
        public static AssemblyReferences GetReferences(VsWebSite.VSWebSite webSite)
        {
            // The second GetValue argument is null because the property takes no index arguments.
            return VsWebSiteWrapper.VSWebSite.References.GetValue(webSite, null) as AssemblyReferences;
        }

        public static VSWebSiteEvents GetWebsiteEvents(VsWebSite.VSWebSite webSite)
        {
            return VsWebSiteWrapper.VSWebSite.VSWebSiteEvents.GetValue(webSite, null) as VSWebSiteEvents;
        }

        public static AssemblyReferencesEvents GetAssemblyReferencesEvents(VSWebSiteEvents webEvents)
        {
            // webEvents is expected to come from GetWebsiteEvents; a null here makes GetValue
            // throw TargetException, since the property is an instance property.
            return VsWebSiteWrapper.VSWebSiteEvents.AssemblyReferencesEvents.GetValue(webEvents, null)
                as AssemblyReferencesEvents;
        }
    }
}
