/*
 * Builds a binary-writable summary of one event, either from a reflection EventInfo or from an
 * EventInfoAdapter. Each constructor first runs the parameterless one, so every field starts in a
 * known state. It then fills in a dotted full name, a FeatureFlags set derived from one accessor
 * of the event, and the handler's type name. Only the adapter path collects attribute entries.
 * WriteTo emits the fields in a fixed order, so whatever reads the output must consume them in
 * that same order.
 */
namespace Catalog
{
    #region Using

    using System;
    using System.IO;
    using System.Reflection;

    #endregion

    internal sealed class EventDescriptor : IBinaryWritable
    {
        /// <summary>
        /// Parent name, ".", then the event label; stays empty when the constructor argument fails
        /// its null check.
        /// </summary>
        private string name;
        /// <summary>
        /// Up to two independent bits plus one bit or bit pair chosen by an else-if chain;
        /// serialized as a uint.
        /// </summary>
        private FeatureFlags flags;
        /// <summary>
        /// Left null when the argument fails its null check; WriteTo then writes a default TypeName
        /// in its place.
        /// </summary>
        private TypeName typeName;
        private AttributeList entries;

        /// <summary>
        /// These defaults include a non-null, empty entry list, so WriteTo can always read a count
        /// even when no attributes were found.
        /// </summary>
        public EventDescriptor()
        {
            this.name = string.Empty;
            this.flags = FeatureFlags.Option0;
            this.entries = new AttributeList();
        }

        public EventDescriptor(EventInfo eventInfo)
            
            : this()
        {
            // When this check fails, the whole body is skipped and the defaults from this()
            // remain, including a null typeName.
            if (SingletonHolder10.Apply(eventInfo, null))
            {
                this.name = SingletonHolder03.Apply(InstanceHolder43.Invoke(ExportMarker.Invoke(eventInfo)), ".", ValueHolder36.Invoke(eventInfo));
                // When InstanceHolder18 returns zero or more for '+', ValueHolder20 is applied to
                // the name with "+" and ".".
                if (InstanceHolder18.Invoke(this.name, '+') >= 0)
                {
                    this.name = ValueHolder20.Invoke(this.name, "+", ".");
                }
                MethodInfo accessor = null;
                // A throwing lookup is swallowed, so accessor stays null and the second lookup or
                // the Option2 default applies instead of construction failing.
                try
                {
                    accessor = InstanceHolder03.Invoke(eventInfo, true);
                }
                catch (Exception)
                {
                }

                // The second lookup runs only when the first produced no accessor.
                if (DefaultHolder22.Apply(accessor, null))
                {
                    try
                    {
                        accessor = SharedHolder23.Invoke(eventInfo, true);
                    }
                    catch (Exception)
                    {
                    }
                }

                // Option128 and Option8 are tested independently. The else-if chain after them
                // adds at most one outcome, and the first match wins: Option16, Option4, Option2,
                // Option16384, or the pair Option4 plus Option8. For example, if ValueHolder93 and
                // ValueHolder56 are both true, only Option16 is added.
                if (ValueHolder19.Apply(accessor, null))
                {
                    if (FalconHolder.Invoke(accessor))
                    {
                        this.flags |= FeatureFlags.Option128;
                    }

                    if (ValueHolder66.Invoke(accessor))
                    {
                        this.flags |= FeatureFlags.Option8;
                    }

                    if (ValueHolder93.Invoke(accessor))
                    {
                        this.flags |= FeatureFlags.Option16;
                    }
                    else
                    {
                        if (ValueHolder56.Invoke(accessor))
                        {
                            this.flags |= FeatureFlags.Option4;
                        }
                        else
                        {
                            if (DoubleMarker.Invoke(accessor))
                            {
                                this.flags |= FeatureFlags.Option2;
                            }
                            else
                            {
                                if (UnknownMarker.Invoke(accessor))
                                {
                                    this.flags |= FeatureFlags.Option16384;
                                }
                                else
                                {
                                    if (InstanceHolder10.Invoke(accessor))
                                    {
                                        this.flags |= FeatureFlags.Option4;
                                        this.flags |= FeatureFlags.Option8;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // This is an assignment, not an OR, so with no accessor the flags are exactly
                    // Option2.
                    this.flags = FeatureFlags.Option2;
                }

                // This call is not inside a try, so an exception here propagates out of the
                // constructor, unlike the accessor lookups.
                this.typeName = new TypeName(InstanceHolder36.Invoke(eventInfo));
            }

            return;
        }
        
        public EventDescriptor(EventInfoAdapter eventInfo)
            
            : this()
        {
            if (!object.ReferenceEquals(eventInfo, null))
            {
                this.name = SingletonHolder03.Apply(eventInfo.Parent().GetFullName(), ".", eventInfo.Label());
                if (InstanceHolder18.Invoke(this.name, '+') >= 0)
                {
                    this.name = ValueHolder20.Invoke(this.name, "+", ".");
                }
                // The add accessor is tried first; the remove accessor is tried only when that
                // returns null. Exceptions from either lookup are swallowed.
                IMetaGenericType accessor = null;
                 try
                {
                    accessor = eventInfo.GetAddMethod();
                }
                catch (Exception)
                {
                }

                if (object.ReferenceEquals(accessor, null))
                {
                    try
                    {
                        accessor = eventInfo.GetRemoveMethod();
                    }
                    catch (Exception)
                    {
                    }
                }

                if (!object.ReferenceEquals(accessor, null))
                {
                    // Uses the same bit layout as the reflection constructor. IsPrivate and
                    // IsAbstract add Option128 and Option8. The chain IsHidden, IsSealed,
                    // IsReadOnly, IsPublic, IsStatic then picks one outcome, and IsStatic adds
                    // both Option4 and Option8.
                    if (accessor.IsPrivate())
                    {
                        this.flags |= FeatureFlags.Option128;
                    }

                    if (accessor.IsAbstract())
                    {
                        this.flags |= FeatureFlags.Option8;
                    }

                    if (accessor.IsHidden())
                    {
                        this.flags |= FeatureFlags.Option16;
                    }
                    else
                    {
                        if (accessor.IsSealed())
                        {
                            this.flags |= FeatureFlags.Option4;
                        }
                        else
                        {
                            if (accessor.IsReadOnly())
                            {
                                this.flags |= FeatureFlags.Option2;
                            }
                            else
                            {
                                if (accessor.IsPublic())
                                {
                                    this.flags |= FeatureFlags.Option16384;
                                }
                                else
                                {
                                    if (accessor.IsStatic())
                                    {
                                        this.flags |= FeatureFlags.Option4;
                                        this.flags |= FeatureFlags.Option8;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    this.flags = FeatureFlags.Option2;
                }

                // Attributes come from the accessor, not from the event itself. A null accessor or
                // a throwing GetFields leaves this null.
                object[] attributes = null;
                try
                {
                    if (!object.ReferenceEquals(accessor, null))
                    {
                        object[] fields = accessor.GetFields();
                        attributes = fields;
                    }
                }
                catch (Exception)
                {
                }

                // A null or empty array adds nothing, leaving entries empty so WriteTo writes a
                // count of zero.
                if (!object.ReferenceEquals(attributes, null) && (attributes.Length != 0))
                {
                    this.entries.Add(new EntryCollection(attributes));
                }

                this.typeName = new TypeName(eventInfo.GetHandlerType());
            }

            return;
        }

        [System.Runtime.CompilerServices.SpecialName()]
        public bool HasStaticFlag()
        {
            return ((this.flags & FeatureFlags.Option16) == FeatureFlags.Option16);
        }

        [System.Runtime.CompilerServices.SpecialName()]
        public bool HasVirtualFlag()
        {
            return ((this.flags & FeatureFlags.Option8) == FeatureFlags.Option8);
        }

        
        /// <summary>
        /// A null writer writes nothing. Otherwise the order is: name, flags as uint, entry count
        /// as uint, each entry, then a type name.
        /// </summary>
        public void WriteTo(BinaryWriter writer)
        {
            if (!object.ReferenceEquals(writer, null))
            {
                WillowHolder.Invoke(writer, this.name);
                ValueHolder42.Invoke(writer, (uint)this.flags);
                int count = this.entries.GetCount();
                ValueHolder42.Invoke(writer, (uint)count);
                // The count written just above matches the number of entries this loop writes, so
                // a reader can use it to know how many to read.
                for (int index = 0; index < count; index++)
                {
                    this.entries.GetItem(index).WriteTo(writer);
                }
                
                // A default TypeName stands in when typeName is null, so every record ends with a
                // type name.
                if (!object.ReferenceEquals(this.typeName, null))
                {
                    ((IBinaryWritable)this.typeName).WriteTo(writer);
                }
                else
                {
                    new TypeName().WriteTo(writer);
                }
            }
        }


    }
}
