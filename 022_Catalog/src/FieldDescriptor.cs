/*
 * Builds a binary-writable summary of one field, either from a reflection FieldInfo or from an
 * IDescriptor2. It uses the same pattern as the event summary: a dotted full name, a FeatureFlags
 * set, attribute entries and a type name. The output is written in the same order by WriteTo.
 * Unlike the event version, the flags come from the field itself, and two extra independent bits,
 * Option256 and Option32768, are possible. Type-name lookup failures fall back to a default
 * TypeName rather than escaping the constructor.
 */
namespace Catalog
{
    #region Using

    using System;
    using System.IO;
    using System.Reflection;

    #endregion

    internal sealed class FieldDescriptor : IBinaryWritable
    {
        private string name;
        private FeatureFlags flags;
        private TypeName typeName;
        private AttributeList entries;

        /// <summary>
        /// Sets an empty name, Option0 flags and a non-null empty entry list, so a field that fails
        /// its null check still serializes.
        /// </summary>
        public FieldDescriptor()
        {
            this.name = string.Empty;
            this.flags = FeatureFlags.Option0;
            this.entries = new AttributeList();
        }

        public FieldDescriptor(FieldInfo field)
                                                 
            : this()
        {
            // When this check fails, the defaults from this() remain and typeName stays null.
            if (SingletonHolder30.Apply(field, null))
            {
                this.name = SingletonHolder03.Apply(InstanceHolder43.Invoke(ExportMarker.Invoke(field)), ".", ValueHolder36.Invoke(field));
                // When InstanceHolder18 returns zero or more for '+', ValueHolder20 is applied to
                // the name with "+" and ".".
                if (InstanceHolder18.Invoke(this.name, '+') >= 0)
                {
                    this.name = ValueHolder20.Invoke(this.name, "+", ".");
                }
                // Option256, Option128 and Option8 are each tested independently before the
                // else-if chain.
                if (NewSlotMarker.Invoke(field))
                {
                    this.flags |= FeatureFlags.Option256;
                }
                if (ValueHolder29.Invoke(field))
                {
                    this.flags |= FeatureFlags.Option128;
                }
                if (SharedHolder20.Invoke(field))
                {
                    this.flags |= FeatureFlags.Option8;
                }
                // The first match wins: Option16, Option4, Option2, Option16384, or the pair
                // Option4 plus Option8. Example: if InstanceHolder25 is false and SharedHolder03
                // is true, only Option2 is added.
                if (InstanceHolder25.Invoke(field))
                {
                    this.flags |= FeatureFlags.Option16;
                }
                else
                {
                    if (field.IsGenericParameter)
                    {
                        this.flags |= FeatureFlags.Option4;
                    }
                    else
                    {
                        if (SharedHolder03.Invoke(field))
                        {
                            this.flags |= FeatureFlags.Option2;
                        }
                        else
                        {
                            if (InstanceHolder29.Invoke(field))
                            {
                                this.flags |= FeatureFlags.Option16384;
                            }
                            else
                            {
                                if (ValueHolder02.Invoke(field))
                                {
                                    this.flags |= FeatureFlags.Option4;
                                    this.flags |= FeatureFlags.Option8;
                                }
                            }
                        }
                    }
                }
                // This is checked after the chain whatever branch it took, so Option32768 can
                // combine with any chain outcome.
                if (SharedHolder32.Invoke(field))
                {
                    this.flags |= FeatureFlags.Option32768;
                }

                // A throwing type lookup leaves a default TypeName, so typeName is non-null
                // whenever the argument passed the null check.
                try
                {
                    this.typeName = new TypeName(InstanceHolder09.Invoke(field));
                }
                catch (Exception)
                {
                    this.typeName = new TypeName();
                }
            }

            return;
        }
        
        public FieldDescriptor(IDescriptor2 field)
                           
            : this()
        {
            if (!object.ReferenceEquals(field, null))
            {
                this.name = SingletonHolder03.Apply(field.Parent().GetFullName(), ".", field.Label());
                if (InstanceHolder18.Invoke(this.name, '+') >= 0)
                {
                    this.name = ValueHolder20.Invoke(this.name, "+", ".");
                }
                // Uses the same bit layout as the reflection constructor. IsEncrypted,
                // IsCompressed and IsHidden add Option256, Option128 and Option8. The chain
                // IsVisible, IsReadOnly, IsEnabled, IsArchived, IsSystem then picks one outcome,
                // and IsTemporary adds Option32768.
                if (field.IsEncrypted())
                {
                    this.flags |= FeatureFlags.Option256;
                }
                if (field.IsCompressed())
                {
                    this.flags |= FeatureFlags.Option128;
                }
                if (field.IsHidden())
                {
                    this.flags |= FeatureFlags.Option8;
                }
                if (field.IsVisible())
                {
                    this.flags |= FeatureFlags.Option16;
                }
                else
                {
                    if (field.IsReadOnly())
                    {
                        this.flags |= FeatureFlags.Option4;
                    }
                    else
                    {
                        if (field.IsEnabled())
                        {
                            this.flags |= FeatureFlags.Option2;
                        }
                        else
                        {
                            if (field.IsArchived())
                            {
                                this.flags |= FeatureFlags.Option16384;
                            }
                            else
                            {
                                if (field.IsSystem())
                                {
                                    this.flags |= FeatureFlags.Option4;
                                    this.flags |= FeatureFlags.Option8;
                                }
                            }
                        }
                    }
                }
                if (field.IsTemporary())
                {
                    this.flags |= FeatureFlags.Option32768;
                }

                // Attributes are read only on this path; the FieldInfo constructor always leaves
                // entries empty. A throwing GetFields leaves this null.
                object[] attributes = null;
                try
                {
                    object[] fields = field.GetFields();
                    attributes = fields;
                }
                catch (Exception)
                {
                }

                // A null or empty array adds nothing, so WriteTo writes a count of zero.
                if (!object.ReferenceEquals(attributes, null) && (attributes.Length != 0))
                {
                    this.entries.Add(new EntryCollection(attributes));
                }

                try
                {
                    // The type name is built from field.Owner() and falls back to a default
                    // TypeName if that throws.
                    this.typeName = new TypeName(field.Owner());
                }
                catch (Exception)
                {
                    this.typeName = new TypeName();
                }
            }

            return;
        }

        [System.Runtime.CompilerServices.SpecialName()]
        public bool HasStaticFlag()
        {
            // True only when the first branch of the chain matched.
            return ((this.flags & FeatureFlags.Option16) == FeatureFlags.Option16);
        }

        [System.Runtime.CompilerServices.SpecialName()]
        public bool HasVirtualFlag()
        {
            // Also true when the last chain branch added Option4 with Option8.
            return ((this.flags & FeatureFlags.Option8) == FeatureFlags.Option8);
        }

        
        /// <summary>
        /// Same record layout as EventDescriptor: name, uint flags, uint entry count, each entry,
        /// then a type name. A default TypeName is used when typeName is null, and a null writer
        /// writes nothing.
        /// </summary>
        public void WriteTo(BinaryWriter writer)
        {
            if (!object.ReferenceEquals(writer, null))
            {
                WillowHolder.Invoke(writer, this.name);
                ValueHolder42.Invoke(writer, (uint)this.flags);
                int count = this.entries.GetCount();
                ValueHolder42.Invoke(writer, (uint)count);
                for (int index = 0; index < count; index++)
                {
                    this.entries.GetItem(index).WriteTo(writer);
                }
                
                if (!object.ReferenceEquals(this.typeName, null))
                {
                    this.typeName.WriteTo(writer);
                }
                else
                {
                    new TypeName().WriteTo(writer);
                }
            }
        }


    }
}
