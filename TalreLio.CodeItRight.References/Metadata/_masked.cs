/*
 * Wraps rows of the metadata Params and Property tables as objects that other readers query.
 * MemberBinding reads its parameter row and custom attributes once, in the constructor, and then
 * only returns the stored values. LazyMemberInfo decodes nothing until asked: its type and index
 * parameters come from the signature blob, and its accessors come from the semantics table.
 * Getting the signature can trigger loading the accessors, because index parameters are taken from
 * the setter or getter method. PrimitiveTypeChecker is a stateless lookup by full type name.
 */
using System.Collections;
namespace Metadata
{
    internal sealed class MemberBinding : IParameterInfo
    {
        NodeEntry owner;
        int index;
        ITypeInfo declaringType;
        string name;
        int arity;
        MemberAttributes attributes;
        CustomAttribute[] customAttributes;

        /// <summary>
        /// Resolves everything eagerly. The index is mapped to a Params row, and that row supplies
        /// the name and flags.
        /// </summary>
        public MemberBinding(NodeEntry owner, int index, ITypeInfo declaringType, int arity, SiteNodeBase site)
        {
            this.owner = owner;
            this.index = index;
            this.declaringType = declaringType;
            this.arity = arity;
            int row = owner.GetModule().Provider().GetRowIndex(index);
            // A row past the end of the Params table gets an empty name and MemberAttributes.None2
            // instead of an out-of-range read.
            if (row < owner.GetModule().Provider().Tables().Params().Length)
            {
                NodeOffset entry = owner.GetModule().Provider().Tables().Params()[row];
                name = this.owner.GetModule().Provider().ReadString(entry.NameIndex);
                attributes = entry.Flags;
            }
            else
            {
                name = "";
                attributes = MemberAttributes.None2;
            }
            // Family-and-assembly, family and family-or-assembly owners never carry custom attributes, so the site is not
            // asked for them.
            if (owner.IsFamilyAndAssembly() || (owner.IsFamily() || owner.IsFamilyOrAssembly()))
            {
                customAttributes = new CustomAttribute[0];
            }
            else
            {
                // The site receives this half-built binding together with the original index, not
                // the mapped row.
                customAttributes = site.GetRecords(this, index);
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int Index()
        {
            return index;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public ITypeInfo DeclaringType()
        {
            return declaringType;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string Name()
        {
            return name;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int Arity()
        {
            return arity;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public MemberAttributes Attributes()
        {
            return attributes;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool IsStatic()
        {
            // Each flag test masks one bit of the stored attributes, so several of these can be
            // true at once.
            return ((attributes & MemberAttributes.Static2) != 0);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool IsVirtual()
        {
            return ((attributes & MemberAttributes.Virtual) != 0);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool IsFinal()
        {
            return ((attributes & MemberAttributes.Final) != 0);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool IsAbstract()
        {
            return ((attributes & MemberAttributes.Abstract) != 0);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool IsSpecialName()
        {
            return ((attributes & MemberAttributes.SpecialName2) != 0);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public object DefaultValue()
        {
            // Returns null for every parameter, whatever the Params row's flags say.
            return null;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public IArchiveItem Owner()
        {
            return owner;
        }

        /// <summary>
        /// Returns the array built in the constructor, either the empty array or what the site
        /// returned. No copy is made.
        /// </summary>
        public CustomAttribute[] GetParameters()
        {
            return customAttributes;
        }
    }

    /// <summary>
    /// Decides primitiveness by exact full name only, not by any flag on the type.
    /// </summary>
    internal sealed class PrimitiveTypeChecker
    {
        public PrimitiveTypeChecker()
        {
        }

        /// <summary>
        /// Fourteen names. string.Equals with two strings compares ordinally and is case-sensitive,
        /// so "System.Int32" matches but "system.int32" and "System.String" do not.
        /// </summary>
        static string[] primitiveNames = { "System.Boolean", "System.Byte", "System.Char", "System.Double", "System.Int16", "System.Int32", "System.Int64", "System.IntPtr", "System.SByte", "System.Single", "System.UInt16", "System.UInt32", "System.UInt64", "System.UIntPtr", };

        public static bool IsPrimitive(ITypeInfo type)
        {
            for (int i = 0; i < primitiveNames.Length; i++)
            {
                if (string.Equals(primitiveNames[i], type.FullName()))
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Property wrapper whose signature and accessors are decoded on first use and cached in the
    /// fields below.
    /// </summary>
    internal sealed class LazyMemberInfo : NamedReference, ICustomAttributes, IArchiveItem
    {
        PropertyRow row;
        ITypeInfo resolvedType;
        /// <summary>
        /// Set only after the semantics table produced a list for this property. Until then, every
        /// accessor query calls LoadAccessors again.
        /// </summary>
        bool accessorsLoaded = false;
        IArchiveGroup getter = null;
        IArchiveGroup setter = null;
        IArchiveGroup[] accessors = null;
        IParameterInfo[] parameters = null;

        public LazyMemberInfo(RuntimeTypeInfo declaringType, PropertyRow row, int index)
            : base(declaringType, index, row.NameIndex, declaringType.GetModule())
        {
            this.row = row;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public ITypeInfo ResolvedType()
        {
            if (resolvedType == null)
            {
                LoadSignature();
            }
            return resolvedType;
        }

        public IArchiveGroup[] GetAccessors()
        {
            if (!accessorsLoaded)
            {
                LoadAccessors();
            }
            return accessors;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public IArchiveGroup Setter()
        {
            if (!accessorsLoaded)
            {
                LoadAccessors();
            }
            return setter;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public IArchiveGroup Getter()
        {
            if (!accessorsLoaded)
            {
                LoadAccessors();
            }
            return getter;
        }

        public IParameterInfo[] GetGenericArguments()
        {
            if (parameters == null)
            {
                LoadSignature();
            }
            return parameters;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public AccessorModifiers Modifiers()
        {
            return row.Flags;
        }

        /// <summary>
        /// Each mask is compared with ==, so every bit of PublicAccess or of FamilyAccess must be
        /// set for that test to pass.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public bool HasVisibilityFlags()
        {
            return ((row.Flags & AccessorModifiers.PublicAccess) == AccessorModifiers.PublicAccess || (row.Flags & AccessorModifiers.FamilyAccess) == AccessorModifiers.FamilyAccess);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool HasSetter()
        {
            if (!accessorsLoaded)
            {
                LoadAccessors();
            }
            return !(setter == null);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool HasGetter()
        {
            if (!accessorsLoaded)
            {
                LoadAccessors();
            }
            return !(getter == null);
        }

        /// <summary>
        /// Fills resolvedType and, when the signature declares index parameters, parameters.
        /// </summary>
        void LoadSignature()
        {
            MetadataReader reader = GetModule().Provider();
            byte[] blob = reader.GetBlob(row.SignatureIndex);
            BufferedByteStream stream = new BufferedByteStream(blob);
            // The reads must follow the blob's layout: first the calling-convention byte, then the
            // compressed parameter count, then the type.
            byte callingConvention = stream.ReadUInt8();
            // Only the low four bits are checked. For example, 0x28 gives 0x8 and passes, while
            // 0x06 fails and throws with the declaring type name, the caption and the raw byte.
            if ((0xf & callingConvention) != 8)
            {
                string[] parts = new string[6];
                parts[0] = "ERROR0005: ";
                parts[1] = Source().FullName();
                parts[2] = ", ";
                parts[3] = Caption();
                parts[4] = ", ";
                parts[5] = callingConvention.ToString();
                throw new MetadataException(string.Concat(parts));
            }
            int parameterCount = reader.ReadCompressedUInt(stream);
            this.resolvedType = reader.ReadTypeSignature(stream);
            SymbolType symbol = this.resolvedType as SymbolType;
            if (symbol == null)
            {
                // A plain type with this caption is replaced by the declaring type's generic
                // argument at its Level(). If the declaring type has no generic arguments, it is
                // kept unchanged.
                if (string.Equals(this.resolvedType.Caption(), "`$+0"))
                {
                    ITypeInfo[] genericArguments = Source().GetGenericArguments();
                    if (genericArguments.Length > 0)
                    {
                        this.resolvedType = genericArguments[this.resolvedType.Level()];
                    }
                }
            }
            else if (string.Equals(this.resolvedType.GetUnderlyingType().Caption(), "`$+0"))
            {
                ITypeInfo[] genericArguments = Source().GetGenericArguments();
                if (genericArguments.Length > 0)
                {
                    // For a SymbolType, the substitution is made on the underlying type, which is
                    // then wrapped again with the original symbol name.
                    this.resolvedType = new SymbolType(genericArguments[this.resolvedType.GetUnderlyingType().Level()], symbol.OriginalName());
                }
            }
            // With a zero count, parameters stays null.
            if (parameterCount > 0)
            {
                // Prefers the setter and falls back to the getter. This call runs LoadAccessors if
                // the accessors are not loaded yet.
                IArchiveGroup accessor = this.Setter();
                if (accessor == null)
                {
                    accessor = this.Getter();
                }
                this.parameters = new IParameterInfo[parameterCount];
                // Index parameters are the first parameterCount children of the chosen accessor.
                // For example, with a count of 1, only children[0] is copied, even if a setter
                // also has a value parameter.
                IParameterInfo[] children = accessor.GetChildren();
                for (int i = 0; i < parameterCount; i++)
                {
                    this.parameters[i] = children[i];
                }
            }
        }

        /// <summary>
        /// Builds getter, setter and the full accessor list from the semantics entries stored under
        /// this property's Level().
        /// </summary>
        void LoadAccessors()
        {
            System.Collections.Hashtable semantics = GetModule().Provider().Tables().GetSemantics();
            System.Collections.ArrayList entries = semantics[Level()] as System.Collections.ArrayList;
            if (entries != null)
            {
                System.Collections.ArrayList found = new ArrayList();
                for (int count = entries.Count, i = 0; i < count; i++)
                {
                    SemanticEntry entry = (SemanticEntry)entries[i];
                    // Each entry's method index is resolved through the declaring type, and the
                    // result is cast to a method group.
                    IArchiveGroup method = (IArchiveGroup)Source().GetMemberAt(entry.MethodIndex);
                    // If several entries share a semantics value, the last one wins. Every entry,
                    // whatever its semantics, is still added to the accessors list in table order.
                    if (entry.Semantics == PropertySemantics.Setter)
                    {
                        this.setter = method;
                    }
                    if (entry.Semantics == PropertySemantics.Getter)
                    {
                        this.getter = method;
                    }
                    found.Add(method);
                }
                // Copied into an array so that callers get a fixed array rather than the working
                // ArrayList.
                this.accessors = new IArchiveGroup[found.Count];
                found.CopyTo(this.accessors, 0);
                this.accessorsLoaded = true;
            }
        }
    }
}
