/*
 * Captures a method or constructor description, taken either from a System.Reflection MethodBase
 * or from an IMetaGenericType, as a name, a FeatureFlags bit set, a return TypeName,
 * ParameterSnapshot entries, attribute entries and generic argument names. WriteTo then serializes
 * that description. Both constructors chain to the parameterless one first, so the collections
 * exist and fullName is empty before any member data is read. Each path turns the nested type
 * separator '+' into '.'. WriteTo emits the fields in a fixed order that a reader must follow:
 * name, flags, attributes, generic arguments, return type, parameters.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections.Specialized;

namespace Catalog
{
    /// <summary>
    /// This class stores metadata about a member.
    /// </summary>
    internal sealed class MethodSnapshot : IBinaryWritable
    {
        /// <summary>
        /// Contains the name of the constructor.
        /// </summary>
        private const string ConstructorName = "#ctor";

        /// <summary>
        /// Contains the name of the extension attribute.
        /// </summary>
        private const string ExtensionAttributeName =
            "System.Runtime.CompilerServices.ExtensionAttribute";


        #region Fields

        /// <summary>
        /// Contains the complete name.
        /// </summary>
        private string fullName;

        /// <summary>
        /// Contains flags for different settings.
        /// </summary>
        private FeatureFlags flags;

        /// <summary>
        /// Contains metadata about the return type.
        /// </summary>
        private TypeName returnType;

        /// <summary>
        /// Contains metadata about the member's parameters.
        /// </summary>
        private AttributeList parameters;

        /// <summary>
        /// Contains metadata about the member's attributes.
        /// </summary>
        private AttributeList attributes;

        /// <summary>
        /// Contains the names of the member's generic arguments.
        /// </summary>
        private StringCollection genericArguments;

        #endregion


        #region Constructors

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="MethodSnapshot" /> class.
        /// </summary>
        public MethodSnapshot()
        {
            // These defaults let an instance built from null input still write a complete record:
            // an empty name, Option0 flags, zero counts for every list, and an empty TypeName
            // supplied by WriteTo for the missing return type.
            this.fullName = string.Empty;
            this.flags = FeatureFlags.Option0;
            this.parameters = new AttributeList();
            this.attributes = new AttributeList();
            this.genericArguments = new StringCollection();
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="MethodSnapshot" /> class.
        /// </summary>
        /// <param name="memberInfo">The reflected member.</param>
        public MethodSnapshot(MethodBase memberInfo) : this()
        {
            // A null member keeps the defaults set by the chained constructor instead of throwing.
            if (memberInfo != null)
            {
                string name = memberInfo.Name;
                // Constructors are stored under ConstructorName rather than their reflected name,
                // which is the same value the IMetaGenericType path uses when IsDeleted is true.
                ConstructorInfo constructor = memberInfo as ConstructorInfo;
                if (constructor != null)
                {
                    name = MethodSnapshot.ConstructorName;
                }

                // For declaring type "N.Outer+Inner" and method "Run" this gives
                // "N.Outer+Inner.Run", which the replacement below turns into "N.Outer.Inner.Run".
                this.fullName = String.Concat(
                    memberInfo.DeclaringType.FullName,
                    ".", name);
                if (this.fullName.IndexOf('+') >= 0)
                {
                    this.fullName = this.fullName.Replace("+", ".");
                }

                // Flags only accumulate by OR on top of the Option0 value set by the parameterless
                // constructor.
                if (memberInfo.IsStatic)
                {
                    this.flags |= FeatureFlags.Option128;
                }
                if (memberInfo.IsSpecialName)
                {
                    this.flags |= FeatureFlags.Option8;
                }
                if (memberInfo.IsAbstract)
                {
                    this.flags |= FeatureFlags.Option64;
                }

                // This else-if chain lets at most one access branch add bits, and a
                // FamilyOrAssembly member gets both Option4 and Option8. Option8, which IsVirtual
                // reads, can therefore come from IsSpecialName or from this branch.
                if (memberInfo.IsPrivate)
                {
                    this.flags |= FeatureFlags.Option16;
                }
                else if (memberInfo.IsAssembly)
                {
                    this.flags |= FeatureFlags.Option4;
                }
                else if (memberInfo.IsFamily)
                {
                    this.flags |= FeatureFlags.Option2;
                }
                else if (memberInfo.IsFamilyAndAssembly)
                {
                    this.flags |= FeatureFlags.Option16384;
                }
                else if (memberInfo.IsFamilyOrAssembly)
                {
                    this.flags |= FeatureFlags.Option4;
                    this.flags |= FeatureFlags.Option8;
                }

                // A public member matches none of the access checks above, because reflected
                // method access is exclusive, so it receives only Option512.
                if (memberInfo.IsPublic)
                {
                    this.flags |= FeatureFlags.Option512;
                }

                if (memberInfo.IsGenericMethod)
                {
                    this.flags |= FeatureFlags.Option32;
                }

                ParameterInfo[] parameters = null;

                // If GetParameters throws, the exception is swallowed and the parameter list stays
                // empty instead of aborting the whole snapshot.
                try
                {
                    parameters = memberInfo.GetParameters();
                }
                catch (Exception)
                {
                }

                if ((parameters != null) && (parameters.Length > 0))
                {
                    for (int i = 0, l = parameters.Length; i < l; i++)
                    {
                        ParameterInfo info = parameters[i];
                        this.parameters.Add(new ParameterSnapshot(info));
                    }
                }

                // Only a MethodInfo has a return type, so a ConstructorInfo leaves returnType
                // null. WriteTo later substitutes an empty TypeName for it.
                MethodInfo methodInfo = memberInfo as MethodInfo;
                if (methodInfo != null)
                {
                    try
                    {
                        this.returnType = new TypeName(
                            methodInfo.ReturnType);
                    }
                    catch (Exception)
                    {
                        // An empty TypeName stands in whenever the return type cannot be
                        // described, so the record keeps its shape.
                        this.returnType = new TypeName();
                    }
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="MethodSnapshot" /> class.
        /// </summary>
        /// <param name="memberInfo">The reflected member.</param>
        public MethodSnapshot(IMetaGenericType memberInfo) : this()
        {
            if (memberInfo != null)
            {
                // fullName is built from the parent's namespace and this member's label before any
                // flags are read.
                this.SetRestNames(memberInfo);

                // These checks OR the same FeatureFlags bits as the reflection constructor, but
                // from this interface's predicates. The hidden, sealed, read-only, public and
                // static chain adds bits only for the first true predicate, and a static match
                // adds both Option4 and Option8.
                if (memberInfo.IsPrivate())
                {
                    this.flags |= FeatureFlags.Option128;
                }
                if (memberInfo.IsAbstract())
                {
                    this.flags |= FeatureFlags.Option8;
                }

                if (memberInfo.IsHidden())
                {
                    this.flags |= FeatureFlags.Option16;
                }
                else if (memberInfo.IsSealed())
                {
                    this.flags |= FeatureFlags.Option4;
                }
                else if (memberInfo.IsReadOnly())
                {
                    this.flags |= FeatureFlags.Option2;
                }
                else if (memberInfo.IsPublic())
                {
                    this.flags |= FeatureFlags.Option16384;
                }
                else if (memberInfo.IsStatic())
                {
                    this.flags |= FeatureFlags.Option4;
                    this.flags |= FeatureFlags.Option8;
                }

                if (memberInfo.IsNullable())
                {
                    this.flags |= FeatureFlags.Option512;
                }

                if (memberInfo.IsFlagged())
                {
                    this.flags |= FeatureFlags.Option32;
                }

                // Failures from GetItems and GetFields are swallowed, which leaves the array null
                // so its block below is skipped.
                IMetaProperty[] parameters = null;
                try
                {
                    parameters = memberInfo.GetItems();
                }
                catch (Exception)
                {
                }

                object[] attributes = null;
                try
                {
                    object[] infos = memberInfo.GetFields();
                    attributes = infos;
                }
                catch (Exception)
                {
                }

                if (attributes != null)
                {
                    int l = attributes.Length;
                    if (l > 0)
                    {
                        // The whole array becomes a single EntryCollection, so attributes holds at
                        // most one entry. The loop then compares each raw object's text with
                        // ExtensionAttributeName, ignoring case, and sets Option8388608 once at
                        // the first match.
                        this.attributes.Add(new EntryCollection(attributes));
                        for (int i = 0; i < l; i++)
                        {
                            if (string.Equals(attributes[i].ToString(),
                                MethodSnapshot.ExtensionAttributeName,
                                StringComparison.OrdinalIgnoreCase))
                            {
                                this.flags |= FeatureFlags.Option8388608;
                                break;
                            }
                        }
                    }
                }

                // Each IMetaProperty becomes a ParameterSnapshot through that class's
                // IMetaProperty constructor.
                if (parameters != null && parameters.Length != 0)
                {
                    for (int i = 0; i < parameters.Length; i++)
                    {
                        IMetaProperty info = parameters[i];
                        this.parameters.Add(new ParameterSnapshot(info));
                    }
                }

                // When IsDeleted is true, SetRestNames has already named the member
                // ConstructorName, and no return type is read.
                if (memberInfo.IsDeleted())
                {
                    this.returnType = new TypeName();
                }
                else
                {
                    try
                    {
                        this.returnType = new TypeName(
                            memberInfo.Definition());
                    }
                    catch (Exception)
                    {
                        this.returnType = new TypeName();
                    }
                }

                // Generic argument names are added only when IsDirty is true and GetEntries
                // returns a non-empty array.
                if (memberInfo.IsDirty())
                {
                    IMetaType[] infos = memberInfo.GetEntries();
                    if (infos != null && infos.Length != 0)
                    {
                        int l = infos.Length;
                        // Each argument is named after this member, whose fullName already ends in
                        // its count; with fullName "N.M`2" and labels "T", "U" this gives "N.M`2.T"
                        // and "N.M`2.U".
                        string baseName = this.fullName;

                        for (int i = 0; i < l; i++)
                        {
                            this.genericArguments.Add(String.Concat(baseName,
                                ".", infos[i].Label()));
                        }

                        this.SetRestNames(memberInfo);
                    }
                }
            }
        }

        #endregion
        

        #region Properties

        /// <summary>
        /// Gets a value indicating whether the abstract flag is set.
        /// </summary>
        /// <value>
        /// <b>true</b> if the flag is set; otherwise,
        /// <b>false</b>.
        /// </value>
        public bool IsAbstract
        {
            get
            {
                // Reads the bit the reflection constructor sets for abstract members.
                return (this.flags & FeatureFlags.Option64) ==
                    FeatureFlags.Option64;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the virtual flag is set.
        /// </summary>
        /// <value>
        /// <b>true</b> if the flag is set; otherwise,
        /// <b>false</b>.
        /// </value>
        public bool IsVirtual
        {
            // True whenever Option8 is set. The reflection constructor sets it for IsSpecialName
            // or a FamilyOrAssembly member; the other constructor sets it for IsAbstract or a
            // static match.
            get
            {
                return (this.flags & FeatureFlags.Option8) ==
                    FeatureFlags.Option8;
            }
        }

        #endregion


        /// <summary>
        /// Sets the rest of the required names.
        /// </summary>
        /// <param name="memberInfo">The reflected member.</param>
        private void SetRestNames(IMetaGenericType memberInfo)
        {
            // With label "Map", two entries, IsDeleted false and parent namespace "N", the result
            // is "N.Map`2". When IsDeleted is true, ConstructorName replaces the whole name,
            // including any count suffix.
            string name = memberInfo.Label();
            if (memberInfo.IsDirty())
            {
                IMetaType[] genericArguments =
                    memberInfo.GetEntries();
                if (genericArguments != null && genericArguments.Length != 0)
                {
                    int typeArgumentCount = genericArguments.Length;
                    name = name + "`" + typeArgumentCount.ToString();
                }
            }
            if (memberInfo.IsDeleted())
            {
                name = MethodSnapshot.ConstructorName;
            }

            // This path uses the parent's namespace rather than a declaring type's full name, so
            // only the namespace precedes the member name.
            this.fullName = memberInfo.Parent().Namespace() +
                "." + name;

            if (this.fullName.IndexOf('+') >= 0)
            {
                this.fullName = this.fullName.Replace("+", ".");
            }
        }


        /// <summary>
        /// Saves the metadata.
        /// </summary>
        /// <param name="binaryWriter">The required writer.</param>
        public void WriteTo(BinaryWriter binaryWriter)
        {
            // A null writer writes nothing.
            if (binaryWriter != null)
            {
                // BinaryWriter length-prefixes the string, and the flags follow as a four-byte
                // uint.
                binaryWriter.Write(this.fullName);
                binaryWriter.Write((uint)this.flags);

                // Every list is preceded by its count as a uint so a reader knows how many entries
                // follow.
                int count = this.attributes.Count;
                binaryWriter.Write((uint)count);
                int i;
                for (i = 0; i < count; i++)
                {
                    this.attributes[i].WriteTo(binaryWriter);
                }

                count = this.genericArguments.Count;
                binaryWriter.Write((uint)count);
                for (i = 0; i < count; i++)
                {
                    binaryWriter.Write(this.genericArguments[i]);
                }

                // returnType is null for constructors and null input. Writing an empty TypeName
                // keeps the record the same shape for every member.
                if (this.returnType != null)
                {
                    this.returnType.WriteTo(binaryWriter);
                }
                else
                {
                    new TypeName().WriteTo(binaryWriter);
                }

                // Parameters come last, each one serialized by ParameterSnapshot.WriteTo.
                binaryWriter.Write((uint)this.parameters.Count);
                int l = this.parameters.Count;
                for (i = 0; i < l; i++)
                {
                    ParameterSnapshot param =
                        this.parameters[i] as ParameterSnapshot;
                    if (param != null)
                    {
                        param.WriteTo(binaryWriter);
                    }
                }
            }
        }
    }
}
