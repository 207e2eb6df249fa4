/*
 * Captures an event's dotted full name, a set of EntryTraits flags, any attribute values and its
 * handler type, from either a reflection EventInfo or an IEventMember, and serializes them with
 * WriteTo. Both source constructors chain to the parameterless one, so the name, flags and
 * attribute list are initialized before being filled in. Flags are read from the event's add
 * accessor, or from its remove accessor when the add accessor is missing or its lookup throws;
 * with neither accessor, the flags become Secondary alone. WriteTo emits the name, the flags, the
 * attribute count, each attribute and then a type node, in that fixed order.
 */
using System;
using System.IO;
using System.Reflection;

namespace Metadata
{
    /// <summary>
    /// Basic representation of an event in an assembly
    /// </summary>
    internal sealed class EventSnapshot : IBinaryWritable
    {
        #region fields
        /// <summary>
        /// Declaring type's full name plus the event name, with nested-type '+' separators turned
        /// into '.'.
        /// </summary>
        private string mstrFullName;
        private EntryTraits mflags;
        /// <summary>
        /// Null until one of the source constructors assigns it.
        /// </summary>
        private TypeNameNode mType;
        /// <summary>
        /// Created in every constructor so WriteTo can read its Count without a null check; only
        /// the IEventMember constructor adds to it.
        /// </summary>
        private AttributeList mAttributes;
        #endregion

        #region constructors
        /// <summary>
        /// Creates an empty event
        /// </summary>
        public EventSnapshot()
        {
            mstrFullName = string.Empty;
            mflags = EntryTraits.Unset;
            mAttributes = new AttributeList();
        }

        /// <summary>
        /// Creates an event from reflection info
        /// </summary>
        /// <param name="ina">The event info</param>
        public EventSnapshot(EventInfo ina) : this()
        {
            // A null event leaves the defaults from the parameterless constructor: empty name,
            // Unset flags, no attributes and no type node, so WriteTo writes an empty
            // TypeNameNode in its place.
            if (ina != null)
            {
                // For a nested type the reflection full name uses '+', e.g. "Ns.Outer+Inner" with
                // event "Changed" gives "Ns.Outer+Inner.Changed", which the next step rewrites to
                // "Ns.Outer.Inner.Changed".
                mstrFullName = string.Concat(ina.DeclaringType.FullName, ".", ina.Name);
                if (mstrFullName.IndexOf('+') >= 0)
                {
                    mstrFullName = mstrFullName.Replace("+", ".");
                }

                //
                // Copy flags
                //
                MethodInfo info = null;
                // Accessor lookup exceptions are swallowed, so an unreadable add accessor falls
                // through to the remove accessor instead of aborting the snapshot.
                try
                {
                    info = ina.GetAddMethod(true);
                }
                catch (Exception)
                {
                }
                if (info == null)
                {
                    try
                    {
                        info = ina.GetRemoveMethod(true);
                    }
                    catch (Exception)
                    {
                    }
                }
                if (info != null)
                {
                    // The static and virtual bits are tested independently and can combine; the
                    // chain below adds at most one more group of bits.
                    if (info.IsStatic)
                    {
                        mflags |= EntryTraits.Octary;
                    }
                    if (info.IsVirtual)
                    {
                        mflags |= EntryTraits.Quaternary;
                    }
                    // The abstract test comes first, so an abstract accessor records Quinary and
                    // skips the access checks that follow.
                    if (info.IsAbstract)
                    {
                        mflags |= EntryTraits.Quinary;
                    }
                    else if (info.IsPrivate)
                    {
                        mflags |= EntryTraits.Tertiary;
                    }
                    else if (info.IsFamily)
                    {
                        mflags |= EntryTraits.Secondary;
                    }
                    else if (info.IsAssembly)
                    {
                        mflags |= EntryTraits.Quindenary;
                    }
                    else if (info.IsFamilyAndAssembly)
                    {
                        // The family-and-assembly case is stored as two bits, Tertiary plus
                        // Quaternary, which are also the bits used for private and virtual.
                        mflags |= EntryTraits.Tertiary;
                        mflags |= EntryTraits.Quaternary;
                    }
                }
                else
                {
                    // Assignment replaces the Unset value left by the parameterless constructor.
                    mflags = EntryTraits.Secondary;
                }

                //
                // Copy type info
                //
                mType = new TypeNameNode(ina.EventHandlerType);
            }
        }

        /// <summary>
        /// Creates an event from an assembly model member
        /// </summary>
        /// <param name="ina">The event member</param>
        public EventSnapshot(IEventMember ina) : this()
        {
            if (ina != null)
            {
                // Same name construction as the reflection constructor, using the source member's
                // full name and caption.
                mstrFullName = string.Concat(ina.Source().FullName(), ".", ina.Caption());
                if (mstrFullName.IndexOf('+') >= 0)
                {
                    mstrFullName = mstrFullName.Replace("+", ".");
                }

                //
                // Copy flags
                //
                IArchiveGroup info = null;
                try
                {
                    info = ina.FirstAccessor();
                }
                catch (Exception)
                {
                }
                if (info == null)
                {
                    try
                    {
                        info = ina.SecondAccessor();
                    }
                    catch (Exception)
                    {
                    }
                }
                if (info != null)
                {
                    if (info.IsStatic())
                    {
                        mflags |= EntryTraits.Octary;
                    }
                    if (info.IsVirtual())
                    {
                        mflags |= EntryTraits.Quaternary;
                    }
                    // A static accessor sets Quinary here as well as Octary above, and skips the
                    // access checks below; a non-static one goes on to them.
                    if (info.IsStatic())
                    {
                        mflags |= EntryTraits.Quinary;
                    }
                    else if (info.IsPrivate())
                    {
                        mflags |= EntryTraits.Tertiary;
                    }
                    else if (info.IsFamily())
                    {
                        mflags |= EntryTraits.Secondary;
                    }
                    else if (info.IsAssembly())
                    {
                        mflags |= EntryTraits.Quindenary;
                    }
                    else if (info.IsFamilyAndAssembly())
                    {
                        mflags |= EntryTraits.Tertiary;
                        mflags |= EntryTraits.Quaternary;
                    }
                }
                else
                {
                    mflags = EntryTraits.Secondary;
                }

                //
                // Copy attributes
                //
                object[] values = null;
                // Attribute values are read from the accessor chosen above; with no accessor, or
                // if reading throws, the list stays empty.
                try
                {
                    if (info != null)
                    {
                        values = info.GetValues();
                    }
                }
                catch (Exception)
                {
                }
                // Non-empty values are wrapped as one SerializableList, so the attribute count
                // written later is 0 or 1 for this constructor.
                if (values != null && values.Length > 0)
                {
                    mAttributes.Add(new SerializableList(values));
                }

                //
                // Copy type info
                //
                mType = new TypeNameNode(ina.EventType());
            }
        }
        #endregion

        #region properties
        /// <summary>
        /// Gets a value indicating the Quinary flag is set
        /// </summary>
        public bool IsStatic()
        {
            // Reports the Quinary bit, which the constructors set for an abstract accessor
            // (reflection) or a static one (assembly model).
            return (mflags & EntryTraits.Quinary) == EntryTraits.Quinary;
        }

        /// <summary>
        /// Gets a value indicating the Quaternary flag is set
        /// </summary>
        public bool IsVirtual()
        {
            // Reports the Quaternary bit, set for a virtual accessor and also for the
            // family-and-assembly access case.
            return (mflags & EntryTraits.Quaternary) == EntryTraits.Quaternary;
        }
        #endregion

        #region serialization
        /// <summary>
        /// Write this object to a binary writer
        /// </summary>
        /// <param name="writer">The writer</param>
        public void WriteTo(BinaryWriter writer)
        {
            // A null writer makes this a no-op; nothing is written.
            if (writer != null)
            {
                writer.Write(mstrFullName);
                // Flags are written as their unsigned 32-bit value.
                writer.Write((uint)mflags);
                int count = mAttributes.Count;
                // The count prefix tells a reader how many attribute entries follow before the
                // type node.
                writer.Write((uint)count);
                for (int i = 0; i < count; i++)
                {
                    IBinaryWritable item = mAttributes[i];
                    item.WriteTo(writer);
                }
                if (mType != null)
                {
                    mType.WriteTo(writer);
                    return;
                }
                // Only reached when mType is null, so every record still ends with a type node and
                // keeps the same layout.
                new TypeNameNode().WriteTo(writer);
            }
        }
        #endregion
    }
}
