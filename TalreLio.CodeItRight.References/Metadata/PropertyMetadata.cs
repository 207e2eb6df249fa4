/*
 * Records a property's dotted full name, accessor-derived traits, read/write state, attribute
 * values and type name, from a PropertyInfo or an ICustomAttributes source, and serializes them
 * through WriteTo. Both constructors take traits from the getter, or from the setter when there is
 * no getter. They then derive canRead and canWrite by testing those traits with the private flag
 * checks, so traits must be complete before those two assignments run. WriteTo packs the traits
 * and both booleans into one uint, then writes the attribute entries and the type name.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Metadata {
    internal sealed class PropertyMetadata : IBinaryWritable {
        /// <summary>
        /// These bits are added to the traits in WriteTo; trait values must stay below 0x20000000
        /// so they do not collide.
        /// </summary>
        private const uint CanReadBit = 0x20000000u;

        /// <summary>
        /// Marks a writable property in the packed value that WriteTo writes.
        /// </summary>
        private const uint CanWriteBit = 0x40000000u;

        /// <summary>
        /// Starts empty so BinaryWriter.Write never receives null.
        /// </summary>
        private string fullName = string.Empty;

        private EntryTraits traits =
            EntryTraits.Unset;

        private TypeNameNode typeName;

        private bool canRead;

        private bool canWrite;

        /// <summary>
        /// Only the ICustomAttributes constructor adds to this list.
        /// </summary>
        private AttributeList attributes = new AttributeList();

        public PropertyMetadata() {
        }

        public PropertyMetadata(PropertyInfo property) : this() {
            if (!ReferenceEquals(property, null)) {
                // Nested types put '+' in FullName, so it is replaced to give a dotted path, e.g.
                // "Outer+Inner.Count" becomes "Outer.Inner.Count".
                fullName = string.Concat(property.DeclaringType.FullName, ".", property.Name);
                if (fullName.IndexOf('+') >=
                    0) {
                    fullName = fullName.Replace("+", ".");
                }
                try {
                    typeName =
                        new TypeNameNode(property.PropertyType);
                } catch (Exception) {
                    typeName = new TypeNameNode();
                }
                MethodInfo accessor = null;
                try {
                    // Passing true includes non-public accessors. Exceptions from either lookup
                    // are swallowed, leaving accessor null.
                    accessor = property.GetGetMethod(true);
                } catch (Exception) {
                }
                if (accessor == null) {
                    try {
                        accessor = property.GetSetMethod(true);
                    } catch (Exception) {
                    }
                }
                // Static accessors set both Octary and Senary. The access checks form an else-if
                // chain, so only the first match adds bits, with abstract taking precedence over
                // any access level.
                if (!ReferenceEquals(accessor, null)) {
                    if (accessor.IsStatic) {
                        traits |= EntryTraits.Octary;
                    }
                    if (accessor.IsVirtual) {
                        traits |= EntryTraits.Quaternary;
                    }
                    if (accessor.IsAbstract) {
                        traits |= EntryTraits.Quinary;
                    } else if (accessor.IsPrivate) {
                        traits |= EntryTraits.Tertiary;
                    } else if (accessor.IsFamily) {
                        traits |= EntryTraits.Secondary;
                    } else if (accessor.IsAssembly) {
                        traits |= EntryTraits.Quindenary;
                    } else if (accessor.IsFamilyAndAssembly) {
                        traits |= EntryTraits.Tertiary;
                        traits |= EntryTraits.Quaternary;
                    }
                    if (accessor.IsSpecialName) {
                        traits |= EntryTraits.Denary;
                    }
                    if (accessor.IsStatic) {
                        traits |= EntryTraits.Senary;
                    }
                } else {
                    // With no accessor at all, traits is replaced outright by Secondary alone.
                    traits = EntryTraits.Secondary;
                }
                // For static accessors (Senary set), readability comes from Nonary, which neither
                // constructor sets, and writability comes from Quaternary. For example, a static
                // non-virtual property ends up with canRead and canWrite both false.
                canRead = !IsStaticFlagSet()
                              ? property.CanRead
                              : IsInitOnlyFlagSet();
                canWrite = !IsStaticFlagSet()
                               ? property.CanWrite
                               : IsVirtualFlagSet();
            }
        }

        public PropertyMetadata(ICustomAttributes property) : this() {
            if (property != null) {
                fullName = string.Concat(property.Source().FullName(), ".", property.Caption());
                if (fullName.IndexOf('+') >=
                    0) {
                    fullName = fullName.Replace("+", ".");
                }
                try {
                    typeName = new TypeNameNode(property.ResolvedType());
                } catch (Exception) {
                    typeName = new TypeNameNode();
                }
                // The getter is preferred, and the setter is used only when there is no getter.
                IArchiveGroup accessor = property.Getter() ?? property.Setter();
                if (accessor != null) {
                    if (accessor.IsStatic()) {
                        traits |= EntryTraits.Octary;
                    }
                    if (accessor.IsVirtual()) {
                        traits |= EntryTraits.Quaternary;
                    }
                    if (accessor.IsAbstract()) {
                        traits |= EntryTraits.Quinary;
                    } else if (accessor.IsPrivate()) {
                        traits |= EntryTraits.Tertiary;
                    } else if (accessor.IsFamily()) {
                        traits |= EntryTraits.Secondary;
                    } else if (accessor.IsAssembly()) {
                        traits |= EntryTraits.Quindenary;
                    } else if (accessor.IsFamilyAndAssembly()) {
                        traits |= EntryTraits.Tertiary;
                        traits |= EntryTraits.Quaternary;
                    }
                    if (accessor.IsSpecialName()) {
                        traits |= EntryTraits.Denary;
                    }
                    if (accessor.IsStatic()) {
                        traits |= EntryTraits.Senary;
                    }
                } else {
                    traits = EntryTraits.Secondary;
                }
                // Failures from GetValues are swallowed. Any values are wrapped in one
                // SerializableList entry, so the count is 0 or 1.
                object[] values = null;
                try {
                    values = property.GetValues();
                } catch (Exception) {
                }
                if (values != null && values.Length > 0) {
                    attributes.Add(new SerializableList(values));
                }
                canRead = !IsStaticFlagSet()
                              ? property.HasGetter()
                              : IsInitOnlyFlagSet();
                canWrite = !IsStaticFlagSet()
                               ? property.HasSetter()
                               : IsVirtualFlagSet();
            }
        }

        /// <summary>
        /// True when Quinary is set, which the constructors do only for abstract accessors.
        /// </summary>
        [SpecialName]
        public bool IsGetterFlagSet() {
            return (traits & EntryTraits.Quinary) ==
                   EntryTraits.Quinary;
        }

        /// <summary>
        /// Tests the same Quaternary bit as IsVirtualFlagSet. That bit is set for virtual accessors
        /// and for family-and-assembly ones.
        /// </summary>
        [SpecialName]
        public bool IsSetterFlagSet() {
            return (traits & EntryTraits.Quaternary) ==
                   EntryTraits.Quaternary;
        }

        /// <summary>
        /// Senary is set only when the chosen accessor is static, and it selects the trait-based
        /// branch for canRead and canWrite.
        /// </summary>
        [SpecialName]
        private bool IsStaticFlagSet() {
            return (traits & EntryTraits.Senary) ==
                   EntryTraits.Senary;
        }

        /// <summary>
        /// Nonary is not set by either constructor here, so this returns false for any instance
        /// they build.
        /// </summary>
        [SpecialName]
        private bool IsInitOnlyFlagSet() {
            return (traits & EntryTraits.Nonary) ==
                   EntryTraits.Nonary;
        }

        [SpecialName]
        private bool IsVirtualFlagSet() {
            return (traits & EntryTraits.Quaternary) ==
                   EntryTraits.Quaternary;
        }

        public void WriteTo(BinaryWriter writer) {
            if (writer != null) {
                writer.Write(fullName);
                // The traits and the two booleans are combined by addition. For example, traits
                // 0x10 on a readable and writable property gives 0x60000010.
                writer.Write((uint)
                                  ((int) traits +
                                   (canRead ? 0x20000000 : 0) +
                                   (canWrite
                                        ? 0x40000000
                                        : 0)));
                // Each entry writes itself in order after the count, so a reader must consume
                // exactly this many entries before the type name.
                int count = attributes.Count;
                writer.Write((uint) count);
                for (int index = 0; index < count; index++) {
                    IBinaryWritable item = attributes[index];
                    item.WriteTo(writer);
                }
                // A null typeName, left by the default constructor, is written as an empty node so
                // the record layout stays fixed.
                if (typeName != null) {
                    typeName.WriteTo(writer);
                } else {
                    new TypeNameNode().WriteTo(writer);
                }
            }
        }
    }
}
