/*
 * Links members of classes to the interface members they implement by adding matches to each
 * member's ImplementInterfaceMembers list. Each public Link method walks the given interfaces and
 * collects each interface's members, together with those inherited from its base interfaces,
 * through a recursive ...ByClass helper. It then compares every collected member with every
 * candidate member of the same kind. A candidate that already has any entry in
 * ImplementInterfaceMembers is skipped, so each candidate gets at most one link. Private methods,
 * properties and events are compared only when their fully qualified name contains a dot, and
 * private indexers are never linked.
 */
using System.Linq;
using TalreLio.CodeObjectModel.Reflection;

namespace Parsing
{
    /// <summary>
    /// Holds only static methods, and the private constructor keeps it from being instantiated.
    /// </summary>
    sealed class InterfaceImplementationLinker
    {
        private InterfaceImplementationLinker()
        {
        }

        /// <summary>
        /// Makes interfaces × collected interface methods × methods comparisons. Unlike the
        /// property, indexer and event variants, it has no break after a match, so one interface
        /// method can be linked to several candidate methods in one pass. Each of those candidates
        /// then stops taking part.
        /// </summary>
        public static void LinkMethodImplementations(ClassCollection interfaces, MethodCollection methods)
        {
            // The interface count is read into i once before the loop, as in every loop of this
            // class, so the bound does not follow changes made to the collection during the pass.
            for (int i = interfaces.Count, j = 0; j < i; j++)
            {
                MethodCollection interfaceMethods = MethodsByClass(interfaces[j]);

                for (int k = interfaceMethods.Count, l = 0; l < k; l++)
                {
                    IMethod interfaceMethod = interfaceMethods[l];
                    for (int m = methods.Count, n = 0; n < m; n++)
                    {
                        IMethod method = methods[n];

                        // Skipping candidates that already have a link means the earliest
                        // interface that compares equal keeps the candidate, and within that
                        // interface the earliest collected member does. A second call with the
                        // same inputs adds nothing to methods that are already linked.
                        if (method.ImplementInterfaceMembers.Count == 0)
                        {
                            // Only non-private methods that are neither constructors nor extern
                            // are compared here. A non-private constructor or extern method fails
                            // this test and also fails the private test below, so it is never
                            // linked.
                            if (!method.IsConstructor
                                && !method.IsExtern
                                && !method.IsPrivate)
                            {
                                // A CompareToInterfaceMember result of 0 is taken as a match, and
                                // no other result is used.
                                if (method.CompareToInterfaceMember(interfaceMethod) == 0)
                                {
                                    method.ImplementInterfaceMembers.Add(interfaceMethod);
                                }
                            }
                            else if (method.IsPrivate)
                            {
                                // Any private method reaches this branch, whatever its constructor
                                // or extern flags. It is compared only if its fully qualified name
                                // contains at least one '.': a name such as "Parsing.Foo.Bar"
                                // passes, while a bare "Bar" or a null name leaves the method
                                // unlinked.
                                if (method.FullyQualifiedName != null)
                                {
                                    if (method.FullyQualifiedName.Count(b => b == '.') > 0)
                                    {
                                        if (method.CompareToInterfaceMember(interfaceMethod) == 0)
                                        {
                                            method.ImplementInterfaceMembers.Add(interfaceMethod);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same rules as LinkMethodImplementations, without the constructor check. After
        /// each link it breaks out of the scan over properties and moves to the next interface
        /// property, so each interface property links to at most one property per call.
        /// </summary>
        public static void LinkPropertyImplementations(ClassCollection interfaces, PropertyCollection properties)
        {
            for (int i = interfaces.Count, j = 0; j < i; j++)
            {
                PropertyCollection interfaceProperties = PropertiesByClass(interfaces[j]);

                for (int k = interfaceProperties.Count, l = 0; l < k; l++)
                {
                    IProperty interfaceProperty = interfaceProperties[l];
                    for (int m = properties.Count, n = 0; n < m; n++)
                    {
                        IProperty property = properties[n];

                        if (property.ImplementInterfaceMembers.Count == 0)
                        {
                            if (!property.IsExtern && !property.IsPrivate)
                            {
                                if (property.CompareToInterfaceMember(interfaceProperty) == 0)
                                {
                                    property.ImplementInterfaceMembers.Add(interfaceProperty);
                                    break;
                                }
                            }
                            else if (property.IsPrivate)
                            {
                                // As with methods, a private property is compared only when its
                                // fully qualified name is non-null and contains a dot.
                                if (property.FullyQualifiedName != null)
                                {
                                    if (property.FullyQualifiedName.Count(b => b == '.') > 0)
                                    {
                                        if (property.CompareToInterfaceMember(interfaceProperty) == 0)
                                        {
                                            property.ImplementInterfaceMembers.Add(interfaceProperty);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Indexers have no private branch, so only non-extern, non-private indexers are compared.
        /// The first match for each interface indexer ends the scan over indexers.
        /// </summary>
        public static void LinkIndexerImplementations(ClassCollection interfaces, IndexerCollection indexers)
        {
            for (int i = interfaces.Count, j = 0; j < i; j++)
            {
                IndexerCollection interfaceIndexers = IndexersByClass(interfaces[j]);

                for (int k = interfaceIndexers.Count, l = 0; l < k; l++)
                {
                    IIndexer interfaceIndexer = interfaceIndexers[l];
                    for (int m = indexers.Count, n = 0; n < m; n++)
                    {
                        IIndexer indexer = indexers[n];

                        if (indexer.ImplementInterfaceMembers.Count == 0)
                        {
                            if (!indexer.IsExtern && !indexer.IsPrivate)
                            {
                                if (indexer.CompareToInterfaceMember(interfaceIndexer) == 0)
                                {
                                    indexer.ImplementInterfaceMembers.Add(interfaceIndexer);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Follows the property rules. Non-private, non-extern events are compared directly,
        /// private ones only when they have a dotted fully qualified name, and the first match for
        /// each interface event ends the scan.
        /// </summary>
        public static void LinkEventImplementations(ClassCollection interfaces, EventCollection events)
        {
            for (int i = interfaces.Count, j = 0; j < i; j++)
            {
                EventCollection interfaceEvents = EventsByClass(interfaces[j]);

                for (int k = interfaceEvents.Count, l = 0; l < k; l++)
                {
                    IEvent interfaceEvent = interfaceEvents[l];
                    for (int m = events.Count, n = 0; n < m; n++)
                    {
                        IEvent ev = events[n];

                        if (ev.ImplementInterfaceMembers.Count == 0)
                        {
                            if (!ev.IsExtern && !ev.IsPrivate)
                            {
                                if (ev.CompareToInterfaceMember(interfaceEvent) == 0)
                                {
                                    ev.ImplementInterfaceMembers.Add(interfaceEvent);
                                    break;
                                }
                            }
                            else if (ev.IsPrivate)
                            {
                                if (ev.FullyQualifiedName != null)
                                {
                                    if (ev.FullyQualifiedName.Count(b => b == '.') > 0)
                                    {
                                        if (ev.CompareToInterfaceMember(interfaceEvent) == 0)
                                        {
                                            ev.ImplementInterfaceMembers.Add(interfaceEvent);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects the methods of cls and, recursively, of its base interfaces, with inherited
        /// methods first in BaseClasses order and the class's own methods last. If I2 has base I1,
        /// I1 declares M1 and I2 declares M2, the result is [M1, M2]. Duplicates are not removed,
        /// so a base reached along two paths adds its methods twice. Returns null when cls or its
        /// Methods is null.
        /// </summary>
        private static MethodCollection MethodsByClass(IClassInterface cls)
        {
            MethodCollection retVal = null;

            if (cls != null)
            {
                if (cls.Methods != null)
                {
                    // The initial capacity covers only the class's own methods; inherited ones
                    // grow the collection as they are added.
                    retVal = new MethodCollection(cls.Methods.Count);

                    if (cls.BaseClasses != null)
                    {
                        if (cls.BaseClasses.Count > 0)
                        {
                            ClassCollection baseClasses = cls.BaseClasses;

                            for (int i = baseClasses.Count, j = 0; j < i; j++)
                            {
                                IClassInterface baseClass = baseClasses[j];
                                retVal.AddRange(MethodsByClass(baseClass));
                            }
                        }
                    }

                    // Own methods are appended after the inherited ones, so the linking loop
                    // compares inherited members first.
                    retVal.AddRange(cls.Methods);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Property counterpart of MethodsByClass with the same base-first order. It returns null
        /// when cls or its Properties is null.
        /// </summary>
        private static PropertyCollection PropertiesByClass(IClassInterface cls)
        {
            PropertyCollection retVal = null;

            if (cls != null)
            {
                if (cls.Properties != null)
                {
                    retVal = new PropertyCollection(cls.Properties.Count);

                    if (cls.BaseClasses.Count > 0)
                    {
                        ClassCollection baseClasses = cls.BaseClasses;

                        if (baseClasses != null)
                        {
                            for (int i = baseClasses.Count, j = 0; j < i; j++)
                            {
                                IClassInterface baseClass = baseClasses[j];
                                retVal.AddRange(PropertiesByClass(baseClass));
                            }
                        }
                    }

                    retVal.AddRange(cls.Properties);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Indexer counterpart with the same base-first order. It returns null for a null class or
        /// a null Indexers collection.
        /// </summary>
        private static IndexerCollection IndexersByClass(IClassInterface cls)
        {
            IndexerCollection retVal = null;

            if (cls != null)
            {
                if (cls.Indexers != null)
                {
                    retVal = new IndexerCollection(cls.Indexers.Count);

                    if (cls.BaseClasses.Count > 0)
                    {
                        ClassCollection baseClasses = cls.BaseClasses;
                        
                        if (baseClasses != null)
                        {
                            for (int i = baseClasses.Count, j = 0; j < i; j++)
                            {
                                IClassInterface baseClass = baseClasses[j];
                                retVal.AddRange(IndexersByClass(baseClass));
                            }
                        }
                    }

                    retVal.AddRange(cls.Indexers);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Event counterpart that, like MethodsByClass, checks BaseClasses for null before
        /// recursing. It returns inherited events before cls.Events.
        /// </summary>
        private static EventCollection EventsByClass(IClassInterface cls)
        {
            EventCollection retVal = null;

            if (cls != null)
            {
                if (cls.Events != null)
                {
                    retVal = new EventCollection(cls.Events.Count);

                    if (cls.BaseClasses != null)
                    {
                        if (cls.BaseClasses.Count > 0)
                        {
                            ClassCollection baseClasses = cls.BaseClasses;

                            for (int i = baseClasses.Count, j = 0; j < i; j++)
                            {
                                IClassInterface baseClass = baseClasses[j];
                                retVal.AddRange(EventsByClass(baseClass));
                            }
                        }
                    }

                    retVal.AddRange(cls.Events);
                }
            }

            return retVal;
        }
    }
}
