/*
 * Represents a type built from another type plus a textual suffix: an array shape such as "[]" or
 * "[0..4,]", a by-ref "&", or a pointer "*". The constructor parses the suffix once, setting one
 * of the array, by-ref or pointer markers and building an ArrayShapeFactory of dimensions for
 * arrays. For arrays, flags and member lookups come from AttributeKinds.GetArrayBase(); for other
 * suffixes, flags come from the wrapped type and member lookups return null. Names are the wrapped
 * type's names with the suffix appended, and the flag predicates read bits of the flags cached at
 * construction.
 */
using System;
using System.Globalization;
namespace Metadata {
    /// <summary>
    /// Holds no mutable state after construction; every field is set in the constructor or by its
    /// initializer, so answers stay fixed for the lifetime of the instance.
    /// </summary>
    internal sealed class SymbolType: ITypeInfo, IArchiveItem
    {
        private ITypeInfo wrappedType;
        private string suffix;
        private bool isArray;
        private bool isPointer;
        private bool isByRef;
        private TypeFlags flags;
        /// <summary>
        /// Indexed by the constants in SymbolTokens: 0 '[', 1 ']', 2 '&amp;', 3 '+', 4 ',', 5 '*'.
        /// The constructor reads indexes 0, 1, 2, 4 and 5; index 3 is not consulted here.
        /// </summary>
        internal static char[] DescriptorChars = { '[', ']', '&', '+', ',', '*' };
        /// <summary>
        /// Non-array symbols keep this default-constructed shape, which is what GetArrayShape
        /// returns for them; only an array suffix replaces it.
        /// </summary>
        private ArrayShapeFactory arrayShape = new ArrayShapeFactory ();
        /// <summary>
        /// The suffix is classified by its first character alone, so suffixText must be non-empty:
        /// an empty string fails on the index, and null fails before any check. A first character
        /// other than '[', '&amp;' or '*' sets none of the three markers, and flags then come from
        /// the wrapped type.
        /// </summary>
        internal SymbolType(ITypeInfo wrapped, string suffixText)
        {
            System.Collections.ArrayList dimensions;
            wrappedType = wrapped;
            suffix = suffixText;
            // Array branch: the suffix is split into comma-separated dimensions, each becoming an
            // ArrayDimension collected in order of appearance.
            if (suffixText[0] == DescriptorChars[0]) {
                dimensions = new System.Collections.ArrayList ();
                // An array suffix must also end in ']', so "[]&" starts as an array but is
                // rejected here with ArgumentException.
                if (suffixText[suffixText.Length - 1] != DescriptorChars[1]) {
                    throw new System.ArgumentException ("Suufixes must be exactly array description!");
                }
                string text = suffixText;
                string[] parts;
                ArrayShapeFactory.ArrayDimension dimension;
                string[] bounds;
                int lower,upper;
                char[] brackets = new char[2];
                brackets[0] = DescriptorChars[0];
                brackets[1] = DescriptorChars[1];
                // Trim strips every leading and trailing bracket, not just one pair. "[]" becomes
                // "", which Split turns into one empty part and so one unbounded dimension; "[,]"
                // becomes ",", giving two empty parts and two unbounded dimensions.
                string inner = text.Trim(brackets);
                char[] separators = new char[1];
                separators[0] = DescriptorChars[4];
                parts = inner.Split(separators);
                foreach (string part in parts) {
                    dimension = null;
                    // An empty part means no bounds were written; it is recorded as Unbounded with
                    // lower 0 and upper -1.
                    if (part.Length == 0) {
                        dimension = new ArrayShapeFactory.ArrayDimension (ArrayShapeFactory.DimensionKind.Unbounded, 0, -1);
                    } else {
                        string partText = part;
                        char[] dots = new char[1];
                        dots[0] = '.';
                        // Bounds are split on single dots, so "0..4" yields {"0", "", "4"}; only
                        // the first and last pieces are parsed, giving lower 0 and upper 4, and
                        // the empty middle piece is ignored.
                        bounds = partText.Split(dots);
                        lower = 0;
                        upper = -1;
                        // A lone number is stored as the upper bound with lower 0, so "[5]"
                        // records lower 0 and upper 5. Text that int.Parse rejects, including the
                        // empty last piece of "3..", throws FormatException and aborts
                        // construction.
                        if (bounds.Length == 1) {
                            upper = int.Parse(bounds[0], CultureInfo.InvariantCulture);
                        } else {
                            lower = int.Parse(bounds[0], CultureInfo.InvariantCulture);
                            upper = int.Parse(bounds[bounds.Length - 1], CultureInfo.InvariantCulture);
                        }
                        dimension = new ArrayShapeFactory.ArrayDimension (ArrayShapeFactory.DimensionKind.Bounded, lower, upper);
                    }
                    int index = dimensions.Add(dimension);
                }
                isArray = true;
                // ToArray with an element type returns a typed ArrayDimension array; the cast
                // through object only restates that static type for the ArrayShapeFactory
                // constructor.
                arrayShape = new ArrayShapeFactory ((ArrayShapeFactory.ArrayDimension[])(object)dimensions.ToArray(typeof (ArrayShapeFactory.ArrayDimension)));
            }
            // By-ref and pointer checks run after the array branch, but a suffix starting with '['
            // cannot also start with '&' or '*', so at most one marker is set.
            if (suffixText[0] == DescriptorChars[2]) {
                isByRef = true;
            }
            if (suffixText[0] == DescriptorChars[5]) {
                isPointer = true;
            }
            if (isArray) {
                // Arrays take their flags from the array base type rather than the wrapped element
                // type; the early return keeps the wrapped type's flags from overwriting them.
                flags = AttributeKinds.GetArrayBase ().Flags ();
                return;
            }
            flags = wrappedType.Flags ();
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public ResourceDirectory Module ()
        {
            return wrappedType.Module ();
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public IArchiveNode Assembly ()
        {
            return wrappedType.Assembly ();
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public string FullName ()
        {
            // For a wrapped type named "System.Int32" and suffix "[,]", this returns
            // "System.Int32[,]".
            return string.Concat(wrappedType.FullName (), suffix);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public string Namespace ()
        {
            return wrappedType.Namespace ();
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public ITypeInfo BaseType ()
        {
            // No base type is reported, for arrays as well as other suffixes;
            // DerivesFromEnumOrDelegate therefore starts its walk from the wrapped type instead of
            // from this object.
            return null;
        }
        /// <summary>
        /// This and the lookups below follow one pattern: array symbols answer with the array base
        /// type's members, while by-ref, pointer and unmarked symbols return null rather than an
        /// empty result, so callers must check for null.
        /// </summary>
        public IArchiveGroup GetConstructor(ITypeInfo[] types, BitSet[] modifiers)
        {
            if (isArray) {
                return AttributeKinds.GetArrayBase ().GetConstructor (types, modifiers);
            }
            return null;
        }
        public IArchiveGroup[] GetConstructors()
        {
            if (isArray) {
                return AttributeKinds.GetArrayBase ().GetConstructors ();
            }
            return null;
        }
        public IArchiveGroup GetMethod(string name, ITypeInfo[] types, BitSet[] modifiers)
        {
            if (isArray) {
                return AttributeKinds.GetArrayBase ().GetMethod (name, types, modifiers);
            }
            return null;
        }
        IArchiveGroup ITypeInfo.GetMethod (string name)
        {
            if (isArray) {
                return AttributeKinds.GetArrayBase ().GetMethod (name);
            }
            return null;
        }
        public IArchiveGroup[] GetMethods()
        {
            if (isArray) {
                return AttributeKinds.GetArrayBase ().GetMethods ();
            }
            return null;
        }
        public IFieldSource GetField(string name)
        {
            if (isArray) {
                return AttributeKinds.GetArrayBase ().GetField (name);
            }
            return null;
        }
        public IFieldSource[] GetFields()
        {
            if (isArray) {
                return AttributeKinds.GetArrayBase ().GetFields ();
            }
            return null;
        }
        public ITypeInfo GetInterface(string name)
        {
            if (isArray) {
                return AttributeKinds.GetArrayBase ().GetInterface (name);
            }
            return null;
        }
        public ITypeInfo[] GetNestedTypes()
        {
            if (isArray) {
                return AttributeKinds.GetArrayBase ().GetNestedTypes ();
            }
            return null;
        }
        public ITypeInfo GetNestedType(string name)
        {
            if (isArray) {
                return AttributeKinds.GetArrayBase ().GetNestedType (name);
            }
            return null;
        }
        public IArchiveItem GetMemberAt(int index)
        {
            if (isArray) {
                return AttributeKinds.GetArrayBase ().GetMemberAt (index);
            }
            return null;
        }
        public IPropertySource GetEvent(string name)
        {
            if (isArray) {
                return AttributeKinds.GetArrayBase ().GetEvent (name);
            }
            return null;
        }
        public IPropertySource[] GetEvents()
        {
            if (isArray) {
                return AttributeKinds.GetArrayBase ().GetEvents ();
            }
            return null;
        }
        public ICustomAttributes[] GetPropertiesByName(string name)
        {
            if (isArray) {
                return AttributeKinds.GetArrayBase ().GetPropertiesByName (name);
            }
            return null;
        }
        public ICustomAttributes[] GetProperties()
        {
            if (isArray) {
                return AttributeKinds.GetArrayBase ().GetProperties ();
            }
            return null;
        }
        public ITypeInfo[] GetInterfaces()
        {
            if (isArray) {
                return AttributeKinds.GetArrayBase ().GetInterfaces ();
            }
            return null;
        }
        IArchiveItem[] ITypeInfo.GetMember(string name)
        {
            if (isArray) {
                return AttributeKinds.GetArrayBase ().GetMember (name);
            }
            return null;
        }
        public IArchiveItem[] GetMembers()
        {
            if (isArray) {
                return AttributeKinds.GetArrayBase ().GetMembers ();
            }
            return null;
        }
        public IArchiveItem[] GetDeclaredMembers()
        {
            if (isArray) {
                return AttributeKinds.GetArrayBase ().GetDeclaredMembers ();
            }
            return null;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public TypeFlags Flags ()
        {
            return flags;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool IsNotPublic ()
        {
            // Visibility predicates compare the masked bits for equality, so exactly one of them
            // holds for any flags value.
            return (flags & TypeFlags.VisibilityMask) == 0;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool IsPublic ()
        {
            return (flags & TypeFlags.VisibilityMask) == TypeFlags.Public;
        }
        public bool IsPublicClass
        {
            get { return IsPublic () && IsClass (); }
        }
        public bool IsPublicInterface
        {
            get { return IsPublic () && IsInterface (); }
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool IsNestedPublic ()
        {
            return (flags & TypeFlags.VisibilityMask) == TypeFlags.NestedPublic;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool IsNestedPrivate ()
        {
            return (flags & TypeFlags.VisibilityMask) == TypeFlags.NestedPrivate;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool IsNestedFamily ()
        {
            return (flags & TypeFlags.VisibilityMask) == TypeFlags.NestedFamily;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool IsNestedAssembly ()
        {
            return (flags & TypeFlags.VisibilityMask) == TypeFlags.NestedAssembly;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool IsNestedFamANDAssem ()
        {
            return (flags & TypeFlags.VisibilityMask) == TypeFlags.NestedFamANDAssem;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool IsNestedFamORAssem ()
        {
            // The family-or-assembly visibility is the value with every visibility bit set, which
            // is why the comparison uses the mask itself.
            return (flags & TypeFlags.VisibilityMask) == TypeFlags.VisibilityMask;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool IsAutoLayout ()
        {
            return (flags & TypeFlags.LayoutMask) == 0;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool IsSequentialLayout ()
        {
            return (flags & TypeFlags.LayoutMask) == TypeFlags.SequentialLayout;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool IsExplicitLayout ()
        {
            return (flags & TypeFlags.LayoutMask) == TypeFlags.ExplicitLayout;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool IsClass ()
        {
            // True whenever the Interface bit is clear, so it also holds for value types and
            // arrays.
            return (flags & TypeFlags.Interface) == 0;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool IsInterface ()
        {
            return (flags & TypeFlags.Interface) == TypeFlags.Interface;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool IsValueType ()
        {
            ITypeInfo self = this;
            // The name test excludes ValueType and Enum themselves; any other name falls to the
            // explicit IsSubclassOf(Type), which in this class returns false, so both paths end in
            // false for a SymbolType.
            if (string.Equals(self.FullName (), typeof (System.ValueType).FullName) || string.Equals(self.FullName (), typeof (System.Enum).FullName)) {
                return false;
            }
            return ((ITypeInfo)this).IsSubclassOf (typeof (System.ValueType));
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool IsAbstract ()
        {
            return !((flags & TypeFlags.Abstract) == 0);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool IsSealed ()
        {
            return !((flags & TypeFlags.Sealed) == 0);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool IsEnum ()
        {
            // Only a full name exactly matching System.Enum yields true; the IsSubclassOf(Type)
            // fallback returns false here.
            if (string.Equals(FullName (), typeof (System.Enum).FullName)) {
                return true;
            }
            return ((ITypeInfo)this).IsSubclassOf (typeof (System.Enum));
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool IsImport ()
        {
            return !((flags & TypeFlags.Import) == 0);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool IsSerializable ()
        {
            // A clear Serializable bit is not final: types deriving from Enum or Delegate are
            // still reported as serializable.
            if ((flags & TypeFlags.Serializable) == 0) {
                return DerivesFromEnumOrDelegate ();
            }
            return true;
        }
        private bool DerivesFromEnumOrDelegate()
        {
            // Walks the wrapped type and its base chain by full name until a BaseType call returns
            // null; a cycle in BaseType would keep the loop running.
            for (ITypeInfo current = GetUnderlyingType (); current != null; current = current.BaseType ()) {
                if (string.Equals(current.FullName (), typeof (System.Enum).FullName) || string.Equals(current.FullName (), typeof (System.Delegate).FullName)) {
                    return true;
                }
            }
            return false;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool HasSpecialName ()
        {
            return !((flags & TypeFlags.SpecialName) == 0);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool HasSecurity ()
        {
            return !((flags & TypeFlags.HasSecurity) == 0);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool HasSpecialFlag ()
        {
            return !((flags & TypeFlags.RTSpecialName) == 0);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool IsAnsiClass ()
        {
            return (flags & TypeFlags.StringFormatMask) == 0;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool IsUnicodeClass ()
        {
            return (flags & TypeFlags.StringFormatMask) == TypeFlags.UnicodeClass;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool IsAutoClass ()
        {
            return (flags & TypeFlags.StringFormatMask) == TypeFlags.AutoClass;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool IsArray ()
        {
            // Besides the parsed array marker, a symbol whose full name equals System.Array's is
            // also treated as an array.
            if (string.Equals(FullName (), typeof (System.Array).FullName)) {
                return true;
            }
            return isArray;
        }
        /// <summary>
        /// Symbols built here never stand for generic parameters or generic types; the generic
        /// queries that follow answer false or null, except ContainsGenericParameters and
        /// GetGenericArguments, which defer to the wrapped type.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName()]
        public bool IsGenericParameter ()
        {
            return false;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool ContainsGenericParameters ()
        {
            return wrappedType.ContainsGenericParameters ();
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool IsPointerType ()
        {
            return isPointer;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool IsByRefType ()
        {
            return isByRef;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool IsGenericType ()
        {
            return false;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool IsGenericTypeDefinition ()
        {
            return false;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool IsMarshalByRef ()
        {
            return wrappedType.IsMarshalByRef ();
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool IsVisible ()
        {
            // Visibility, COM and by-ref-like queries return fixed answers and do not consult the
            // flags or the wrapped type.
            return true;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool IsCOMObject ()
        {
            return false;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool IsByRefLike ()
        {
            return false;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool IsSecurityCritical ()
        {
            return wrappedType.IsSecurityCritical ();
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public int ElementSize ()
        {
            // Size and element queries pass straight to the wrapped type; GetElementType returns
            // the wrapped type's own element type, whereas GetUnderlyingType and GetWrappedType
            // return the wrapped type itself.
            return wrappedType.ElementSize ();
        }
        public ITypeInfo GetElementType()
        {
            return wrappedType.GetElementType ();
        }
        public ITypeInfo[] GetGenericArguments()
        {
            return wrappedType.GetGenericArguments ();
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public ITypeInfo GetUnderlyingType ()
        {
            return wrappedType;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public ArrayShapeFactory GetArrayShape ()
        {
            // Holds parsed dimensions only for array suffixes; other symbols get the default shape
            // from the field initializer.
            return arrayShape;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public ITypeInfo GetWrappedType ()
        {
            return wrappedType;
        }
        public ITypeInfo[] GetGenericParameters()
        {
            return null;
        }
        public ITypeInfo GetEnclosingType()
        {
            return wrappedType.GetEnclosingType ();
        }
        /// <summary>
        /// Both IsSubclassOf overloads return false, which is what IsValueType and IsEnum rely on
        /// after their name checks.
        /// </summary>
        public bool IsSubclassOf(ITypeInfo other)
        {
            return false;
        }
        bool ITypeInfo.IsSubclassOf(System.Type type)
        {
            return false;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public IArchiveGroup DeclaringMethod ()
        {
            return null;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public string Caption ()
        {
            // Built the same way as FullName, appending the suffix to the wrapped type's caption.
            return string.Concat(wrappedType.Caption (), suffix);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public int Level ()
        {
            return 0;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public ITypeInfo Source ()
        {
            return null;
        }
        /// <summary>
        /// Unlike the member lookups, non-array symbols do not return null here but fall back to
        /// the wrapped type's custom attributes.
        /// </summary>
        public CustomAttribute[] GetValues()
        {
            if (isArray) {
                return AttributeKinds.GetArrayBase ().GetValues ();
            }
            return wrappedType.GetValues ();
        }
        /// <summary>
        /// Names for the positions in DescriptorChars, so DescriptorChars[SymbolTokens.Separator]
        /// is ','.
        /// </summary>
        internal sealed class SymbolTokens {
            public const int OpenBracket = 0;
            public const int CloseBracket = 1;
            public const int ByRefMarker = 2;
            public const int ReservedMarker = 3;
            public const int Separator = 4;
            public const int PointerMarker = 5;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public string OriginalName ()
        {
            // Returns only the suffix text passed to the constructor, such as "[,]" or "&",
            // without the wrapped type's name.
            return suffix;
        }
    }
}
