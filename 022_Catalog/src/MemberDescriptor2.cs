/*
 * Builds a binary-serializable description of a class member, either from a reflected PropertyInfo
 * or from an IRecordSet. Both constructors produce the same state: a dotted qualified name, a
 * return TypeName, FeatureFlags bits derived from one accessor, optional parameter entries, and
 * getter/setter booleans. WriteTo then emits that state as the name, a packed uint of flags plus
 * getter/setter bits, a counted parameter list, and a return type.
 */
#region Using Directives

using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

#endregion

namespace Catalog {
    #region Types

    /// <summary>
    /// The metadata about a class member.
    /// </summary>
    internal sealed class MemberDescriptor2 : IBinaryWritable {
        #region Constants

        /// <summary>
        /// These are the same bit values (2^29 and 2^30) that WriteTo adds to the flags word when a
        /// getter or setter is present.
        /// </summary>
        private const uint GetterFlag = 536870912u;
        private const uint SetterFlag = 1073741824u;

        #endregion Constants

        #region Fields

        private bool hasGetter;
        private bool hasSetter;
        private FeatureFlags memberType;
        private AttributeList parameters;
        private string parentName;
        private TypeName returnType;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Defaults used when a constructor receives null: empty name, Option0 flags, an empty
        /// parameter list and a null returnType, which WriteTo replaces with a default TypeName.
        /// </summary>
        public MemberDescriptor2() {
            this.parentName = string.Empty;
            this.memberType = FeatureFlags.Option0;
            this.parameters = new AttributeList();
        }

        /// <summary>
        /// Flags are taken from the getter if there is one, otherwise from the setter. Non-public
        /// accessors are included because true is passed.
        /// </summary>
        public MemberDescriptor2(PropertyInfo a)
            : this() {
            if (a != null) {
                this.parentName = System.String.Concat(a.DeclaringType.FullName, ".",
                                                       a.Name);
                // Nested types report '+' in FullName, so "Outer+Inner.Prop" becomes
                // "Outer.Inner.Prop".
                if (this.parentName.IndexOf('+') >= 0) {
                    this.parentName = this.parentName.Replace("+", ".");
                }
                try {
                    this.returnType =
                        new TypeName(a.PropertyType);
                } catch {
                    this.returnType = new TypeName();
                }

                MethodInfo accessor = null;
                try {
                    accessor = a.GetGetMethod(true);
                } catch {
                }
                if (accessor == null) {
                    try {
                        accessor = a.GetSetMethod(true);
                    } catch {
                    }
                }
                if (accessor != null) {
                    if (accessor.IsStatic) {
                        this.memberType |= FeatureFlags.Option128;
                    }
                    // Option8 is set on its own for assembly access, apart from the exclusive
                    // chain below. FamilyOrAssembly sets both Option4 and Option8, the union of
                    // the family and assembly bits.
                    if (accessor.IsAssembly) {
                        this.memberType |= FeatureFlags.Option8;
                    }
                    if (accessor.IsPublic) {
                        this.memberType |= FeatureFlags.Option16;
                    } else if (accessor.IsFamily) {
                        this.memberType |= FeatureFlags.Option4;
                    } else if (accessor.IsPrivate) {
                        this.memberType |= FeatureFlags.Option2;
                    } else if (accessor.IsFamilyAndAssembly) {
                        this.memberType |= FeatureFlags.Option16384;
                    } else if (accessor.IsFamilyOrAssembly) {
                        this.memberType |= FeatureFlags.Option4;
                        this.memberType |= FeatureFlags.Option8;
                    }
                    if (accessor.IsVirtual) {
                        this.memberType |= FeatureFlags.Option512;
                    }
                    if (accessor.IsConstructor) {
                        this.memberType |= FeatureFlags.Option32;
                    }
                } else {
                    // With no reachable accessor, the flags are overwritten with only Option2, not
                    // OR-ed.
                    this.memberType = FeatureFlags.Option2;
                }

                // CanRead and CanWrite are used unless Option32 is set. In that case the Option256
                // and Option262144 bits decide instead.
                this.hasGetter = !this.IsConstructor()
                    ? a.CanRead
                    : this.HasGetterFlag();
                
                this.hasSetter = !this.IsConstructor()
                    ? a.CanWrite
                    : this.HasSetterFlag();
            }
        }

        /// <summary>
        /// Mirrors the PropertyInfo constructor, mapping the accessor's predicates onto the same
        /// flag bits in the same exclusive-chain shape.
        /// </summary>
        public MemberDescriptor2(IRecordSet a)
            : this() {
            if (a != null) {
                this.parentName = String.Concat(a.Parent().FullName(), ".", a.Label());
                if (this.parentName.IndexOf('+') >= 0) {
                    this.parentName = parentName.Replace("+", ".");
                }
                try {
                    this.returnType =
                        new TypeName(a.Header());
                } catch {
                    this.returnType = new TypeName();
                }

                // Previous() is preferred, and Next() is used only when Previous() is null.
                IMetaGenericType accessor = a.Previous() == null ? a.Next() : a.Previous();
                if (accessor != null) {
                    if (accessor.IsPrivate()) {
                        this.memberType |= FeatureFlags.Option128;
                    }
                    if (accessor.IsAbstract()) {
                        this.memberType |= FeatureFlags.Option8;
                    }
                    if (accessor.IsHidden()) {
                        this.memberType |= FeatureFlags.Option16;
                    } else if (accessor.IsSealed()) {
                        this.memberType |= FeatureFlags.Option4;
                    } else if (accessor.IsReadOnly()) {
                        this.memberType |= FeatureFlags.Option2;
                    } else if (accessor.IsPublic()) {
                        this.memberType |= FeatureFlags.Option16384;
                    } else if (accessor.IsStatic()) {
                        this.memberType |= FeatureFlags.Option4;
                        this.memberType |= FeatureFlags.Option8;
                    }
                    if (accessor.IsNullable()) {
                        this.memberType |= FeatureFlags.Option512;
                    }
                    if (accessor.IsFlagged()) {
                        this.memberType |= FeatureFlags.Option32;
                    }
                } else {
                    this.memberType = FeatureFlags.Option2;
                }

                object[] attributes = null;
                try {
                    // Exceptions from GetFields are swallowed. A null or empty result adds
                    // nothing, and a non-empty result is wrapped as a single EntryCollection.
                    attributes = a.GetFields();
                } catch {
                }
                if ((attributes != null) && (attributes.Length > 0)) {
                    this.parameters.Add(new EntryCollection(attributes));
                }
                this.hasGetter = !this.IsConstructor()
                                               ?
                                                   a.IsDirty
                                               ()
                                               : (this.HasGetterFlag());
                
                this.hasSetter = !this.IsConstructor()
                    ? a.IsEnabled()
                    : this.HasSetterFlag();
                
            }
        }

        #endregion Constructors

        #region Properties

        [SpecialName]
        public bool IsMethod() {
            // True when Option16 is present, which the constructors set for a public accessor or
            // an IsHidden one.
            return (this.memberType & FeatureFlags.Option16) ==
                   FeatureFlags.Option16;
        }

        [SpecialName]
        public bool CanWrite() {
            return (this.memberType & FeatureFlags.Option8) ==
                   FeatureFlags.Option8;
        }

        [SpecialName]
        private bool IsConstructor() {
            return (this.memberType & FeatureFlags.Option32) ==
                   FeatureFlags.Option32;
        }

        [SpecialName]
        private bool HasGetterFlag() {
            return (this.memberType & FeatureFlags.Option256) ==
                   FeatureFlags.Option256;
        }

        [SpecialName]
        private bool HasSetterFlag() {
            return (this.memberType & FeatureFlags.Option262144) ==
                   FeatureFlags.Option262144;
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// A null writer writes nothing. The field order here is the on-stream layout: string,
        /// flags uint, count, entries, type.
        /// </summary>
        public void WriteTo(BinaryWriter reference) {
            if (reference != null) {
                reference.Write(parentName);
                // The getter and setter bits are added to the flag value arithmetically. For
                // example, a flags value of 24 with both a getter and a setter gives 24 +
                // 536870912 + 1073741824 = 1610612760.
                reference.Write((uint)((int)this.memberType +
                                   (this.hasGetter ? 536870912 : 0) +
                                   (this.hasSetter ? 1073741824 : 0)));

                int parameterCount = this.parameters.Count();
                // The count is written first so a reader knows how many entry records follow.
                reference.Write((uint)parameterCount);
                for (int i = 0; i < parameterCount; i++) {
                    this.parameters.GetAt(i).WriteTo(reference);
                }

                if (returnType != null) {
                    ((IBinaryWritable)returnType).WriteTo(reference);
                } else {
                    // A default TypeName is written in place of a null returnType, so every record
                    // ends with a type entry.
                    new TypeName().WriteTo(reference);
                }
            }
        }

        #endregion Methods
    }

    #endregion Types
}
