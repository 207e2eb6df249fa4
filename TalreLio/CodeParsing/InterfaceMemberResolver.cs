/*
 * Links each member of a type to the interface member it matches, drawing interface members from
 * each type in classes together with all of that type's bases. Each Implement method follows the
 * same path: collect the interface-side members recursively, then scan the given members, skip any
 * that already hold a link, and add the interface member to the ImplementInterfaceMembers of a
 * member whose CompareToInterfaceMember returns 0. Because linked members are passed over
 * afterwards, each member gets at most one link from a call, and the order of classes decides
 * which interface member it gets. Interface-side members are taken unfiltered.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
	internal sealed class InterfaceMemberResolver
	{
		private InterfaceMemberResolver()
		{
		}
		
		/// <summary>
		/// classes and methods must be non-null, and every type in classes must have non-null
		/// Methods, because the collected list's Count is read directly. There is no break after a
		/// match, so one interface method can be linked to several entries in methods that compare
		/// equal to it.
		/// </summary>
		public static void ImplementMethodInterfaces(ClassCollection classes, MethodCollection methods)
		{
            int classCount=classes.Count;
            for(int index=0; index < classCount; index++) 
            {
                IClassInterface tmpInterface = classes[index];
                MethodCollection interfaceMethods = GetAllMethodsIncludeBaseTypes(tmpInterface);

                int interfaceMethodsCount=interfaceMethods.Count;
                for (int ii = 0; ii < interfaceMethodsCount; ii++)
                {
                    IMethod interfaceMethodSignature = interfaceMethods[ii];
                    int methodsCount=methods.Count;
    
                        for (int iii = 0; iii < methodsCount; iii++)
                        {
                            IMethod methodSignature = methods[iii];
                            // Only members with no link yet are considered, for example ones left
                            // unlinked by InheritedMemberLinker. This also stops a method from
                            // collecting a second equal interface member from another type or from
                            // a base reached twice.
                            if (methodSignature.ImplementInterfaceMembers.Count == 0)
                            {
                                if (!methodSignature.IsConstructor)
                                {
                                    if (!methodSignature.IsExtern)
                                    {
                                        if (!methodSignature.IsPrivate)
                                        {
                                            // For accessible methods, the continue runs whether or
                                            // not they matched, so they never reach the private
                                            // branch below. Constructors and extern methods do
                                            // fall through and are tested there only when also
                                            // private.
                                            if (methodSignature.CompareToInterfaceMember(interfaceMethodSignature) == 0)
                                            {
                                                methodSignature.ImplementInterfaceMembers.Add(interfaceMethodSignature);
                                            }
                                            continue;
                                        }
                                    }
                                }
                                    
                                // BEG: FIX need for supporting every explicit interface implementation
                                if(methodSignature.IsPrivate)
                                {
                                    if(methodSignature.FullyQualifiedName!=null)
                                    {
                                        // Private methods match only with a dotted qualified name,
                                        // such as "IFoo.Bar" (last dot at index 4). A name like
                                        // "Bar" gives -1 and is never linked.
                                        if(methodSignature.FullyQualifiedName.LastIndexOf('.')>0)
                                        {
                                            if (methodSignature.CompareToInterfaceMember(interfaceMethodSignature) == 0)
                                            {
                                                methodSignature.ImplementInterfaceMembers.Add(interfaceMethodSignature);
                                                continue;
                                            }
                                        }
                                    }   
                                }
                                // END: FIX need for supporting every explicit interface implementation
                            }
                        }
                }
            
            }
		}

		/// <summary>
		/// Same scan as for methods, but a match ends the scan of pProperties. Each interface
		/// property is therefore linked to at most one property: the first unlinked one, in list
		/// order, that compares equal. Later properties that would also match stay free for later
		/// interface properties.
		/// </summary>
		public static void ImplementPropertyInterfaces(ClassCollection classes, PropertyCollection pProperties)
		{
            int classCount = classes.Count;
            for (int index = 0; index < classCount; index++)
            {
                // Interface members are gathered again for each type, so a base shared by several
                // types in classes is walked once per type.
                IClassInterface tmpInterface = classes[index];
                PropertyCollection interfaceProperties = GetAllPropertiesIncludeBaseTypes(tmpInterface);
                int interfaceProperiesCout = interfaceProperties.Count;
                for (int ii = 0; ii < interfaceProperiesCout; ii++)
                {
                    IProperty interfaceProperty = interfaceProperties[ii];
                    int propertiesCount = pProperties.Count;
                    for (int iii = 0; iii < propertiesCount; iii++)
                    {
                        IProperty propertySignature = pProperties[iii];
                        if (propertySignature.ImplementInterfaceMembers.Count == 0)
                        {
                            // An accessible property that does not match falls through to the
                            // private test below and fails it. Only private properties with a
                            // dotted name get the second comparison.
                            if (!propertySignature.IsExtern)
                            {
                                if (!propertySignature.IsPrivate)
                                {
                                    if (propertySignature.CompareToInterfaceMember(interfaceProperty) == 0)
                                    {
                                        propertySignature.ImplementInterfaceMembers.Add(interfaceProperty);
                                        break;
                                    }
                                }
                            }

                            // BEG: FIX need for supporting every explicit interface implementation
                            if (propertySignature.IsPrivate)
                            {
                                if (propertySignature.FullyQualifiedName != null)
                                {
                                    if (propertySignature.FullyQualifiedName.LastIndexOf('.') > 0)
                                    {
                                        if (propertySignature.CompareToInterfaceMember(interfaceProperty) == 0)
                                        {
                                            propertySignature.ImplementInterfaceMembers.Add(interfaceProperty);
                                            break;  // if not used next property not associated with anything
                                        }
                                    }
                                }
                            }
                            // END: FIX need for supporting every explicit interface implementation
                        }
                    }
                }
            }
		}

		/// <summary>
		/// Only non-extern, non-private indexers are linked; private indexers are never considered
		/// here, whatever their name. As with properties, a match ends the scan, so each interface
		/// indexer links at most one indexer.
		/// </summary>
		public static void ImplementIndexerInterfaces(ClassCollection classes, IndexerCollection pIndexers)
		{
            int classCount = classes.Count;
            for (int index = 0; index < classCount; index++)
            {
                IClassInterface tmpInterface = classes[index];
                IndexerCollection interfaceIndexers = GetAllIndexersIncludeBaseTypes(tmpInterface);
                int interfaceIndexersCount = interfaceIndexers.Count;
                for (int ii = 0; ii < interfaceIndexersCount; ii++)
                {
                    IIndexer interfaceIndexer = interfaceIndexers[ii];
                    int indexersCount = pIndexers.Count;
                    for (int iii = 0; iii < indexersCount; iii++)
                    {
                        IIndexer indexerSignature = pIndexers[iii];
                        if (indexerSignature.ImplementInterfaceMembers.Count == 0)
                        {
                            if (!indexerSignature.IsExtern)
                            {
                                if (!indexerSignature.IsPrivate)
                                {
                                    if (indexerSignature.CompareToInterfaceMember(interfaceIndexer) == 0)
                                    {
                                        indexerSignature.ImplementInterfaceMembers.Add(interfaceIndexer);
                                        break;
                                    }
                                }
                            }
                        } 
                    }
                }
            }
		}

		/// <summary>
		/// Same rules as ImplementPropertyInterfaces, applied to events: for each interface event
		/// the first unlinked match wins, and private events need a dotted qualified name.
		/// </summary>
		public static void ImplementEventInterfaces(ClassCollection classes, EventCollection pEvents)
		{
            int classCount = classes.Count;
            for (int index = 0; index < classCount; index++)
            {
                IClassInterface tmpInterface = classes[index];
                EventCollection interfaceEvents = GetAllEventsIncludeBaseTypes(tmpInterface);
                int interfaceEventsCount = interfaceEvents.Count;
                for (int ii = 0; ii < interfaceEventsCount; ii++)
                {
                    IEvent interfaceEvent = interfaceEvents[ii];
                    int eventsCount = pEvents.Count;
                    for (int iii = 0; iii < eventsCount; iii++)
                    {
                        IEvent eventSignature = pEvents[iii];
                        if (eventSignature.ImplementInterfaceMembers.Count == 0)
                        {
                            if (!eventSignature.IsExtern)
                            {
                                if (!eventSignature.IsPrivate)
                                {
                                    if (eventSignature.CompareToInterfaceMember(interfaceEvent) == 0)
                                    {
                                        eventSignature.ImplementInterfaceMembers.Add(interfaceEvent);
                                        break;
                                    }
                                }
                            }
                            // BEG: FIX need for supporting every explicit interface implementation
                            if (eventSignature.IsPrivate)
                            {
                                if (eventSignature.FullyQualifiedName != null)
                                {
                                    if (eventSignature.FullyQualifiedName.LastIndexOf('.') > 0)
                                    {
                                        if (eventSignature.CompareToInterfaceMember(interfaceEvent) == 0)
                                        {
                                            eventSignature.ImplementInterfaceMembers.Add(interfaceEvent);
                                            break;  // if not used next event not associated with anything
                                        }
                                    }
                                }
                            }
                            // END: FIX need for supporting every explicit interface implementation
                        } 
                    }
                }
            }
		}

		/// <summary>
		/// Returns the methods of classInterface and, depth first, of all its bases in base-list
		/// order, with base methods placed ahead of the type's own. For I2 : I1, where I1 declares
		/// A and I2 declares B, the result is [A, B]. A base reached by two paths contributes its
		/// methods twice. Returns null when classInterface or its Methods is null.
		/// </summary>
		private static MethodCollection GetAllMethodsIncludeBaseTypes(IClassInterface classInterface)
		{
            MethodCollection allMethods = null;
            if (classInterface != null)
            {
                if (classInterface.Methods != null)
                {
                    // The size passed counts only this type's own methods; base methods are
                    // appended on top of it.
                    allMethods = new MethodCollection(classInterface.Methods.Count);
                    if (classInterface.BaseClasses != null)
                    {
                        if (classInterface.BaseClasses.Count > 0)
                        {
                            ClassCollection baseClasses = classInterface.BaseClasses;
                            int baseCount = baseClasses.Count;
                            for (int index = 0; index < baseCount; index++)
                            {
                                IClassInterface baseInterface = baseClasses[index];
                                allMethods.AddRange(GetAllMethodsIncludeBaseTypes(baseInterface));
                            }
                        }
                    }
                    // Own methods are appended last, so a scan from index 0 compares inherited
                    // methods before the type's own.
                    allMethods.AddRange(classInterface.Methods);
                }
            }
            return allMethods;
		}

		/// <summary>
		/// Same recursion as GetAllMethodsIncludeBaseTypes, for properties: bases first, in
		/// base-list order, then the type's own. Returns null when classInterface or its Properties
		/// is null.
		/// </summary>
		private static PropertyCollection GetAllPropertiesIncludeBaseTypes(IClassInterface classInterface)
		{
            PropertyCollection allProperties = null;
            if (classInterface != null)
            {
                if (classInterface.Properties != null)
                {
                    allProperties = new PropertyCollection(classInterface.Properties.Count);
                    ClassCollection baseClasses = classInterface.BaseClasses;
                    if (baseClasses != null && baseClasses.Count > 0)
                    {
                        int baseCount = baseClasses.Count;
                        for (int index = 0; index < baseCount; index++)
                        {
                            IClassInterface baseInterface = baseClasses[index];
                            allProperties.AddRange(GetAllPropertiesIncludeBaseTypes(baseInterface));
                        }
                    }
                    allProperties.AddRange(classInterface.Properties);
                }
            }
            return allProperties;
		}

		/// <summary>
		/// Same recursion for indexers; returns null when classInterface or its Indexers is null.
		/// </summary>
		private static IndexerCollection GetAllIndexersIncludeBaseTypes(IClassInterface classInterface)
		{
            IndexerCollection allIndexers = null;
            if (classInterface != null)
            {
                if (classInterface.Indexers != null)
                {
                    allIndexers = new IndexerCollection(classInterface.Indexers.Count);
                    ClassCollection baseClasses = classInterface.BaseClasses;
                    if (baseClasses != null && baseClasses.Count > 0)
                    {
                        int baseCount = baseClasses.Count;
                        for (int index = 0; index < baseCount; index++)
                        {
                            IClassInterface baseInterface = baseClasses[index];
                            allIndexers.AddRange(GetAllIndexersIncludeBaseTypes(baseInterface));
                        }
                    }
                    allIndexers.AddRange(classInterface.Indexers);
                }
            }
            return allIndexers;
		}

		/// <summary>
		/// Same recursion for events; returns null when classInterface or its Events is null.
		/// </summary>
		private static EventCollection GetAllEventsIncludeBaseTypes(IClassInterface classInterface)
		{
            EventCollection allEvents = null;
            if (classInterface != null)
            {
                if (classInterface.Events != null)
                {
                    allEvents = new EventCollection(classInterface.Events.Count);
                    if (classInterface.BaseClasses != null)
                    {
                        if (classInterface.BaseClasses.Count > 0)
                        {
                            ClassCollection baseClasses = classInterface.BaseClasses;
                            int baseCount = baseClasses.Count;
                            for (int index = 0; index < baseCount; index++)
                            {
                                IClassInterface baseInterface = baseClasses[index];
                                allEvents.AddRange(GetAllEventsIncludeBaseTypes(baseInterface));
                            }
                        }
                    }
                    allEvents.AddRange(classInterface.Events);
                }
            }
            return allEvents;
		}

	}
}
