/*
 * Links members of one type to the members they match in the other types listed with it and in
 * those types' bases. The caller's method, property, indexer and event lists are first narrowed to
 * accessible, non-extern members (and, for methods, non-constructors), plus private ones with a
 * dotted qualified name; indexers get no such exception. For each other type, GetAllMembers
 * collects its accessible members and those of its bases. Each kept signature is then compared
 * with CompareToInterfaceMember, and the first equal member is added to the signature's
 * ImplementInterfaceMembers.
 */
using System;

using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
	internal sealed class InheritedMemberLinker
	{
		private InheritedMemberLinker()
		{
		}

		/// <summary>
		/// Changes only the member objects. The parameters are reassigned to filtered copies, so
		/// the caller's collections keep their contents. classes must be non-null; any member
		/// collection may be null and then counts as empty. If two other types in classes both
		/// declare a matching method, the same signature gets two entries, one per type.
		/// </summary>
		public static void LinkInheritedImplementations(IClassInterface classInterface, ClassCollection classes, MethodCollection methodSignatures, PropertyCollection properties, IndexerCollection indexers, EventCollection events)
		{
            methodSignatures    = FilterMethods(methodSignatures);
            int signaturesCount = (methodSignatures == null) ? 0 : methodSignatures.Count;

	        properties            = FilterProperties(properties);
	        int propertyCount = (properties == null) ? 0 : properties.Count;

	        indexers			= FilterIndexers(indexers);
	        int indexerCount	= (indexers == null)    ? 0 : indexers.Count;

	        events				= FilterEvents(events);
	        int eventCount		= (events == null)      ? 0 : events.Count;

	        int count = classes.Count;
	        // Walks classes from last to first and skips the entry that is the same object as
	        // classInterface, so a type is not matched against itself; a different object with the
	        // same name is not skipped here.
	        for (int i = count - 1; i >= 0; i--)
	        {
		        IClassInterface currentInterface = classes[i];
		        if (classInterface != currentInterface)
		        {
			        // Reset to null for each type so members collected for one type never reach
			        // the next. GetAllMembers allocates them, and they stay null only when
			        // currentInterface is null.
			        MethodCollection    methods    = null;
			        PropertyCollection  props	   = null;
			        IndexerCollection	indx	   = null;
			        EventCollection		evt		   = null;
			        GetAllMembers(classInterface, currentInterface, ref methods, ref props, ref indx, ref evt);

			        int methodCount = (methods == null) ? 0 : methods.Count;
			        if (methodCount > 0 && signaturesCount > 0)
			        {
						for (int mi = signaturesCount - 1; mi >= 0; mi--)
						{
							IMethod methodSignature = methodSignatures[mi];
							for (int ii = 0; ii < methodCount; ii++)
							{
								IMethod interfaceMethod = methods[ii];
								// The break stops at the first equal member of this type. One type
								// therefore adds at most one link per signature, even when a base
								// reached by two paths puts a member in the list twice.
								if (methodSignature.CompareToInterfaceMember(interfaceMethod) == 0)
								{
									methodSignature.ImplementInterfaceMembers.Add(interfaceMethod);
									break;
								}
							}
						}
			        }

			        int propsCount = (props == null) ? 0 : props.Count;
			        if (propsCount > 0 && propertyCount > 0)
			        {
						for (int pi = propertyCount - 1; pi >= 0; pi--)
						{
							IProperty mainSignature = properties[pi];
							for (int ii = 0; ii < propsCount; ii++)
							{
								IProperty interfaceProperty = props[ii];
								if (mainSignature.CompareToInterfaceMember(interfaceProperty) == 0)
								{
									mainSignature.ImplementInterfaceMembers.Add(interfaceProperty);
									break;
								}	
							}
						}
			        }

			        int indxCount = (indx == null) ? 0 : indx.Count;
			        if (indxCount > 0 && indexerCount > 0)
			        {
						for (int ii = indexerCount - 1; ii >= 0; ii--)
						{
							IIndexer mainSignature = indexers[ii];
							for (int j = 0; j < indxCount; j++)
							{
								IIndexer interfaceProperty = indx[j];
								if (mainSignature.CompareToInterfaceMember(interfaceProperty) == 0)
								{
									mainSignature.ImplementInterfaceMembers.Add(interfaceProperty);
									break;
								}
							}
						}
			        }

			        int eventsCount = (evt == null) ? 0 : evt.Count;
			        if (eventsCount > 0 && eventCount > 0)
			        {
				        for (int ei = eventCount - 1; ei >= 0; ei--)
				        {
					        IEvent eventSignature = events[ei];
					        for (int ii = 0; ii < eventsCount; ii++)
					        {
						        IEvent interfaceEvent = evt[ii];
						        if (eventSignature.CompareToInterfaceMember(interfaceEvent) == 0)
						        {
							        eventSignature.ImplementInterfaceMembers.Add(interfaceEvent);
							        break;
						        }
					        }
				        }
			        }
		        }
	        }
        }

		/// <summary>
		/// Returns a new collection, or null for null input, holding the kept methods in reverse
		/// input order because the loop runs from the end. A method that is neither a constructor,
		/// extern nor private is kept, and the continue keeps it from being tested again below.
		/// </summary>
		private static MethodCollection FilterMethods(MethodCollection methods)
		{
            if (methods != null)
            {
	            int count = methods.Count;
	            MethodCollection tempMethods = new MethodCollection(count);
	            for (int i = count - 1; i >= 0; i--)
	            {
		            IMethod method = methods[i];
		            if (!method.IsConstructor)
		            {
			            if (!method.IsExtern)
			            {
				            if (!method.IsPrivate)
				            {
					            tempMethods.Add(method);
					            continue;
				            }
			            }
		            }

		            // BEG: FIX need for supporting every explicit interface implementation
		            if (method.IsPrivate)
		            {
			            // A private method is kept only if its qualified name has a dot after the
			            // first character. For example, "IFoo.Bar" gives LastIndexOf 4 and is
			            // kept, while "Bar" (-1) and ".Bar" (0) are dropped. Private constructors
			            // and private externs reach this test too.
			            if (method.FullyQualifiedName != null)
			            {
				            if (method.FullyQualifiedName.LastIndexOf('.') > 0)
				            {
					            tempMethods.Add(method);
				            }
			            }

		            }
		            // END: FIX need for supporting every explicit interface implementation
	            }
	            return tempMethods;
            }
            return null;
		}

		/// <summary>
		/// Same rules as FilterMethods but with no constructor test; the output is again in reverse
		/// input order.
		/// </summary>
		private static PropertyCollection FilterProperties(PropertyCollection properties)
		{
            if (properties != null)
            {
	            int count = properties.Count;
	            PropertyCollection tempProperties = new PropertyCollection(count);

	            for (int i = count - 1; i >= 0; i--)
	            {
		            IProperty property = properties[i];
		            if (!property.IsExtern)
		            {
			            if (!property.IsPrivate)
			            {
				            tempProperties.Add(property);
				            continue;
			            }
		            }

		            // BEG: FIX need for supporting every explicit interface implementation
		            if (property.IsPrivate)
		            {
			            if (property.FullyQualifiedName != null)
			            {
				            if (property.FullyQualifiedName.LastIndexOf('.') > 0)
				            {
					            tempProperties.Add(property);
				            }
			            }
		            }
		            // END: FIX need for supporting every explicit interface implementation
	            }
	            return tempProperties;
            }
            return null;
		}

		/// <summary>
		/// Keeps only non-extern, non-private indexers, in reverse order. Unlike the other filters,
		/// a private indexer is dropped whatever its name.
		/// </summary>
		private static IndexerCollection FilterIndexers(IndexerCollection indexers)
		{
            if (indexers != null)
            {
	            int indexersCount = indexers.Count;
	            IndexerCollection tempIndexerss = new IndexerCollection(indexersCount);
	            for (int i = indexersCount - 1; i >= 0; i--)
	            {
		            IIndexer indexer = indexers[i];
		            if (!indexer.IsExtern)
		            {
			            if (!indexer.IsPrivate)
			            {
				            tempIndexerss.Add(indexer);
			            }
		            }
	            }
	            return tempIndexerss;
            }
            return null;
		}

		/// <summary>
		/// Same rules as FilterProperties, applied to events.
		/// </summary>
		private static EventCollection FilterEvents(EventCollection events)
		{
			if (events != null)
			{
				int count = events.Count;
				EventCollection tempEvents = new EventCollection(count);
				for (int i = count - 1; i >= 0; i--)
				{
					IEvent evt = events[i];
					if (!evt.IsExtern)
					{
						if (!evt.IsPrivate)
						{
							tempEvents.Add(evt);
							continue;
						}
					}
				    
					// BEG: FIX need for supporting every explicit interface implementation
					if (evt.IsPrivate)
					{
						if (evt.FullyQualifiedName != null)
						{
							if (evt.FullyQualifiedName.LastIndexOf('.') > 0)
							{
								tempEvents.Add(evt);
							}
						}
					}
					// END: FIX need for supporting every explicit interface implementation
				}
				return tempEvents;
			}
			return null;
		}

		/// <summary>
		/// Appends to met, prop, indx and evt the accessible members of baseInterface and,
		/// recursively, of its bases, with base members placed before baseInterface's own. For I2 :
		/// I1, where I1 declares A and I2 declares B, met ends as [A, B]. Does nothing when
		/// baseInterface is null; otherwise all four collections are non-null on return.
		/// </summary>
		private static void GetAllMembers(IClassInterface cls, IClassInterface baseInterface, ref MethodCollection met, ref PropertyCollection prop, ref IndexerCollection indx, ref EventCollection evt)
		{
			if (baseInterface != null)
			{
				ClassCollection classes = baseInterface.BaseClasses;
				int    comp  = (classes   == null) ? 0 : classes.Count;
			    
				MethodCollection temp  = baseInterface.Methods;
				int methodCount   = (temp      == null) ? 0 : temp.Count;
			        
				PropertyCollection temp1    = baseInterface.Properties;
				int propertyCount = (temp1     == null) ? 0 : temp1.Count;
			   
			    IndexerCollection temp2	  = baseInterface.Indexers;
				int indexerCount  = (temp2     == null) ? 0 : temp2.Count;
			   
			    EventCollection temp3	= baseInterface.Events;
				int eventCount  = (temp3  == null) ? 0 : temp3.Count;

				if (comp > 0)
				{
					if (met == null)
					{
						// Created before recursing so every base adds into the same collections.
						// The size passed is this type's own count plus 5 per base for methods and
						// properties, or 2 per base for indexers and events; for example, 3
						// methods and 2 bases give 13.
						met = new MethodCollection(methodCount + (comp * 5));
					}
			    
					if (prop == null)
					{
						prop = new PropertyCollection(propertyCount + (comp * 5));
					}
			    
					if (indx == null)
					{
						indx = new IndexerCollection(indexerCount + (comp * 2));
					}
			    
					if (evt == null)
					{
						evt = new EventCollection(eventCount + (comp * 2));
					}

					for (int i = comp - 1; i >= 0; i--)
					{
						IClassInterface ce = classes[i];
						// Skips a base whose name equals cls's name, so the walk does not descend
						// into the type being linked. Differing hash codes settle inequality at
						// once, and a case-sensitive string.Compare decides when the hashes match.
						// Both names must be non-null here.
						if (ce.FullyQualifiedName.GetHashCode() != cls.FullyQualifiedName.GetHashCode() ||
							string.Compare(ce.FullyQualifiedName, cls.FullyQualifiedName, false) != 0)
						{
							GetAllMembers(cls, ce, ref met, ref prop, ref indx, ref evt);
						}
					}
				}

				if (met == null)
				{
					met = new MethodCollection(methodCount);
				}
				// Own members are filtered as in FilterMethods but without the dotted-private
				// exception. They are added after all base members, in reverse of their collection
				// order.
				for (int i = methodCount - 1; i >= 0; i--)
				{
					IMethod method = temp[i];
					if (!method.IsConstructor)
					{
						if (!method.IsExtern)
						{
							if (!method.IsPrivate)
							{
								met.Add(method);
							}
						}
					}
				}
			    
				if (prop == null)
				{
					prop = new PropertyCollection(propertyCount);
				}
				for (int i = propertyCount - 1; i >= 0; i--)
				{
					IProperty property = temp1[i];
					if (!property.IsExtern)
					{
						if (!property.IsPrivate)
						{
							prop.Add(property);
						}
					}
				}
			    
				if (indx == null)
				{
					indx = new IndexerCollection(indexerCount);
				}
				for (int i = indexerCount - 1; i >= 0; i--)
				{
					IIndexer indexer = temp2[i];
					if (!indexer.IsExtern)
					{
						if (!indexer.IsPrivate)
						{
							indx.Add(indexer);
						}
					}
				}
			    
				if (evt == null)
				{
					evt = new EventCollection(eventCount);
				}
				for (int i = eventCount - 1; i >= 0; i--)
				{
					IEvent eventSignature = temp3[i];
					if (!eventSignature.IsExtern)
					{
						if (!eventSignature.IsPrivate)
						{
							evt.Add(eventSignature);
						}
					}
				}
			}
		}

   }
}
