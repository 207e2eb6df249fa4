/*
 * Captures a field's dotted full name, EntryTraits flags, any attribute values and a type node,
 * from either a reflection FieldInfo or an IFieldSource, and serializes them with WriteTo in the
 * same layout as EventSnapshot: name, flags as uint, attribute count, each attribute, type node.
 * Flags come straight from the field's own properties, with one access bit group chosen by an
 * if-else chain. Type lookup failures are caught and replaced by an empty TypeNameNode, so a
 * snapshot built from a non-null source always carries a type.
 */
using System;
using System.IO;
using System.Reflection;

namespace Metadata
{
    /// <summary>
    /// Basic representation of a field in an assembly
    /// </summary>
    internal sealed class FieldSnapshot : IBinaryWritable
    {
        #region fields
        private string mstrFullName;
        private EntryTraits mflags;
        private TypeNameNode mType;
        private AttributeList mAttributes;
        #endregion

        #region constructors
        /// <summary>
        /// Creates an empty field
        /// </summary>
        public FieldSnapshot()
        {
            mstrFullName = string.Empty;
            mflags = EntryTraits.Unset;
            mAttributes = new AttributeList();
        }

        /// <summary>
        /// Creates a field from reflection info
        /// </summary>
        /// <param name="ina">The field info</param>
        public FieldSnapshot(FieldInfo ina) : this()
        {
            if (ina != null)
            {
                // Nested types contribute '+' to FullName; it is replaced, so type "A+B" with
                // field "x" becomes "A.B.x".
                mstrFullName = string.Concat(ina.DeclaringType.FullName, ".", ina.Name);
                if (mstrFullName.IndexOf('+') >= 0)
                {
                    mstrFullName = mstrFullName.Replace("+", ".");
                }

                //
                // Copy flags
                //
                if (ina.IsInitOnly)
                {
                    mflags |= EntryTraits.Nonary;
                }
                // The init-only, static and literal bits are set independently, so they can
                // combine with each other and with the access bits below.
                if (ina.IsStatic)
                {
                    mflags |= EntryTraits.Octary;
                }
                if (ina.IsLiteral)
                {
                    mflags |= EntryTraits.Quaternary;
                }
                // Only the first matching access test applies; a public field gets Quinary and
                // none of the other access bits.
                if (ina.IsPublic)
                {
                    mflags |= EntryTraits.Quinary;
                }
                else if (ina.IsFamily)
                {
                    mflags |= EntryTraits.Tertiary;
                }
                else if (ina.IsPrivate)
                {
                    mflags |= EntryTraits.Secondary;
                }
                else if (ina.IsAssembly)
                {
                    mflags |= EntryTraits.Quindenary;
                }
                else if (ina.IsFamilyAndAssembly)
                {
                    mflags |= EntryTraits.Tertiary;
                    mflags |= EntryTraits.Quaternary;
                }
                // NotSerializedFieldTest decides the Sexdenary bit, independent of the access
                // bits.
                if (NotSerializedFieldTest.Invoke(ina))
                {
                    mflags |= EntryTraits.Sexdenary;
                }

                //
                // Copy type info
                //
                try
                {
                    // A failure while resolving the field type falls back to an empty type node
                    // rather than leaving mType null.
                    mType = new TypeNameNode(ina.FieldType);
                }
                catch (Exception)
                {
                    mType = new TypeNameNode();
                }
            }
        }

        /// <summary>
        /// Creates a field from an assembly model member
        /// </summary>
        /// <param name="ina">The field member</param>
        public FieldSnapshot(IFieldSource ina) : this()
        {
            if (ina != null)
            {
                mstrFullName = string.Concat(ina.Source().FullName(), ".", ina.Caption());
                if (mstrFullName.IndexOf('+') >= 0)
                {
                    mstrFullName = mstrFullName.Replace("+", ".");
                }

                //
                // Copy flags
                //
                if (ina.HasInitOnlyFlag())
                {
                    mflags |= EntryTraits.Nonary;
                }
                // In this constructor the literal flag drives both Octary here and Quinary below,
                // while the static flag sets Quaternary.
                if (ina.HasLiteralFlag())
                {
                    mflags |= EntryTraits.Octary;
                }
                if (ina.HasStaticFlag())
                {
                    mflags |= EntryTraits.Quaternary;
                }
                // A literal field takes Quinary and skips the access chain; otherwise the first
                // matching access test wins.
                if (ina.HasLiteralFlag())
                {
                    mflags |= EntryTraits.Quinary;
                }
                else if (ina.HasPrivateAccess())
                {
                    mflags |= EntryTraits.Tertiary;
                }
                else if (ina.HasFamilyAccess())
                {
                    mflags |= EntryTraits.Secondary;
                }
                else if (ina.HasAssemblyAccess())
                {
                    mflags |= EntryTraits.Quindenary;
                }
                else if (ina.HasFamilyOrAssemblyAccess())
                {
                    // Family-or-assembly access is stored as Tertiary plus Quaternary, the same
                    // bits used here for private access and the static flag.
                    mflags |= EntryTraits.Tertiary;
                    mflags |= EntryTraits.Quaternary;
                }
                if (ina.HasSpecialNameFlag())
                {
                    mflags |= EntryTraits.Sexdenary;
                }

                //
                // Copy attributes
                //
                object[] values = null;
                // Exceptions from reading values are ignored, leaving the attribute list empty.
                try
                {
                    values = ina.GetValues();
                }
                catch (Exception)
                {
                }
                // All values go into a single SerializableList entry, so WriteTo writes a count of
                // 0 or 1.
                if (values != null && values.Length > 0)
                {
                    mAttributes.Add(new SerializableList(values));
                }

                //
                // Copy type info
                //
                try
                {
                    // The type node here comes from GetFieldDeclaringType, with an empty node if
                    // that call throws.
                    mType = new TypeNameNode(ina.GetFieldDeclaringType());
                }
                catch (Exception)
                {
                    mType = new TypeNameNode();
                }
            }
        }
        #endregion

        #region properties
        /// <summary>
        /// Gets a value indicating the Quinary flag is set
        /// </summary>
        public bool IsStatic()
        {
            // Tests the Quinary bit, which the constructors set for a public field (reflection) or
            // a literal one (assembly model).
            return (mflags & EntryTraits.Quinary) == EntryTraits.Quinary;
        }

        /// <summary>
        /// Gets a value indicating the Quaternary flag is set
        /// </summary>
        public bool IsVirtual()
        {
            // Tests the Quaternary bit, set for literal fields via reflection, static fields via
            // the model, and in both for the two-bit access case.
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
            // Writes nothing for a null writer.
            if (writer != null)
            {
                writer.Write(mstrFullName);
                writer.Write((uint)mflags);
                int count = mAttributes.Count;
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
                // Only reached when mType is null, i.e. after the parameterless constructor or a
                // null source, so the record always ends with a type node.
                new TypeNameNode().WriteTo(writer);
            }
        }
        #endregion
    }
}
