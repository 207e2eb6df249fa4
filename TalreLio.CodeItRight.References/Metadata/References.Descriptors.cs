/*
 * Builds flat descriptions of properties and methods, either from reflection objects or from an
 * item-data model reached through ICustomAttributes and IArchiveGroup, and writes them with a
 * BinaryWriter. Every constructor first chains to the default one, which sets an empty name, Unset
 * flags and empty lists. It then fills a dotted full name, a flags word built from modifiers and
 * accessibility, an optional attribute entry, the parameters and a return type node. WriteTo emits
 * these in a fixed order, with a count before each list, so a reader must consume fields in the
 * same sequence. Several source lookups sit in empty catch blocks, so a failure there leaves that
 * field at its default instead of aborting construction.
 */
namespace Metadata
{
   
    /// <summary>
    /// Describes one property. Because every constructor chains to the default one, parameters and
    /// attributes are non-null when WriteTo runs, while returnType can still be null.
    /// </summary>
    internal sealed class PropertyDescriptor : IBinaryWritable
    {
        //--Fields 
        private string fullName;                                       // fProp.NameFullName
        private EntryTraits flags;                                     // fProp.Flags
        private TypeNameNode returnType;                               // fProp.ReturnType
        private AttributeList parameters;                              // fProp.Parameters
        private AttributeList attributes;                              // fProp.Attributes

        //--Constructor: Default 
        public PropertyDescriptor()
        {
            fullName = string.Empty;
            flags = EntryTraits.Unset;
            parameters = new AttributeList();
            attributes = new AttributeList();
        }

        //--Constructor From ReflectionData 
        public PropertyDescriptor(System.Reflection.PropertyInfo a) : this()
        {
            // A null PropertyInfo leaves the default descriptor: empty name, Unset flags and empty
            // lists.
            if (a != null)
            {
                // Reflection separates nested types with '+', so declaring type 'N.Outer+Inner'
                // and property 'Count' give 'N.Outer+Inner.Count', which the replacement below
                // turns into 'N.Outer.Inner.Count'.
                fullName = string.Concat(a.DeclaringType.FullName, ".", a.Name);
                if (fullName.IndexOf('+') >= 0)
                {
                    fullName = fullName.Replace("+", ".");
                }

                returnType = new TypeNameNode(a.PropertyType);

                // Flags
                System.Reflection.MethodInfo accessor = null;
                // GetGetMethod(true) also returns non-public getters. A write-only property has no
                // getter, so the setter is tried next, and a throwing call is swallowed so that
                // fallback still runs.
                try { accessor = a.GetGetMethod(true); }
                catch (System.Exception) { }
                if (accessor == null) { try { accessor = a.GetSetMethod(true); } catch (System.Exception) { } }
                if (accessor != null)
                {
                    // The first three checks are independent and may each add a bit. The else-if
                    // chain after them adds at most one bit, and an abstract accessor skips the
                    // access checks entirely. A public, instance, non-virtual accessor adds
                    // nothing, so flags keeps its Unset value.
                    if (accessor.IsStatic) { flags |= EntryTraits.Octary; }
                    if (accessor.IsVirtual) { flags |= EntryTraits.Quaternary; }
                    if (accessor.IsAbstract) { flags |= EntryTraits.Quinary; }
                    else if (accessor.IsPrivate) { flags |= EntryTraits.Tertiary; }
                    else if (accessor.IsFamily) { flags |= EntryTraits.Secondary; }
                    else if (accessor.IsAssembly) { flags |= EntryTraits.Quindenary; }
                    else if (accessor.IsFamilyAndAssembly) { flags |= EntryTraits.Tertiary | EntryTraits.Quaternary; }
                }
                else
                {
                    // With no accessor found, flags is assigned outright rather than combined with
                    // |=.
                    flags = EntryTraits.Secondary;
                }

                // fParams
                System.Reflection.ParameterInfo[] pms = null;
                // Only indexers have index parameters. An ordinary property yields an empty array,
                // so parameters stays empty and is written with a count of 0.
                try { pms = a.GetIndexParameters(); }
                catch (System.Exception) { }
                if (pms != null && pms.Length > 0)
                {
                    for (int pmIndex = pms.Length, v = 0; v < pmIndex; v++)
                    {
                        System.Reflection.ParameterInfo pm = pms[v];
                        // Each parameter is stored as ParameterMetadata, which the property
                        // WriteTo relies on when it casts entries back.
                        parameters.Add(new ParameterMetadata(pm));
                    }
                }
            }
        }

        //--Constructor From Data 
        public PropertyDescriptor(ICustomAttributes a) : this()
        {
            if (a != null)
            {
                // Uses the same dotted-name rule as the reflection constructor, built from the
                // source type's FullName() and the caption.
                fullName = string.Concat(a.Source().FullName(), ".", a.Caption());
                if (fullName.IndexOf('+') >= 0)
                {
                    fullName = fullName.Replace("+", ".");
                }

                returnType = new TypeNameNode(a.ResolvedType());
                // The getter is preferred; the setter is used only when Getter() returns null.
                IArchiveGroup member = a.Getter() == null ? a.Setter() : a.Getter();
                if (member != null)
                {
                    // Flags follow the same pattern, driven by the item-data predicates: three
                    // independent bits, then at most one bit from the else-if chain, which a
                    // static member skips.
                    if (member.IsFinal()) { flags |= EntryTraits.Octary; }
                    if (member.IsVirtual()) { flags |= EntryTraits.Quaternary; }
                    if (member.IsStatic()) { flags |= EntryTraits.Quinary; }
                    else if (member.IsFamily()) { flags |= EntryTraits.Tertiary; }
                    else if (member.IsPrivate()) { flags |= EntryTraits.Secondary; }
                    else if (member.IsAssembly()) { flags |= EntryTraits.Quindenary; }
                    else if (member.IsFamilyOrAssembly()) { flags |= EntryTraits.Tertiary | EntryTraits.Quaternary; }
                }
                else
                {
                    flags = EntryTraits.Secondary;
                }

                // fAttr 
                object[] atts = null;
                try { atts = a.GetValues(); }
                catch (System.Exception) { }
                // All attribute values are wrapped into a single SerializableList, so the
                // attribute list ends up with either zero or one entry.
                if (atts != null && atts.Length > 0) { attributes.Add(new SerializableList(atts)); }

                // fParams
                IParameterInfo[] pms = a.GetGenericArguments();
                // Parameters here come from GetGenericArguments(), one ParameterMetadata per
                // element, in array order.
                for (int pmsCount = pms.Length, index = 0; index < pmsCount; index++)
                {
                    parameters.Add(new ParameterMetadata(pms[index]));
                }
            }
        }

        //--Logic 
        [System.Runtime.CompilerServices.SpecialName()] public bool IsStatic() { return (flags & EntryTraits.Quinary) == EntryTraits.Quinary; }
        /// <summary>
        /// Both predicates test one bit with a mask compare, so other bits set in flags don't
        /// change the answer.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName()] public bool IsVirtual() { return (flags & EntryTraits.Quaternary) == EntryTraits.Quaternary; }

        /// <summary>
        /// Writes the full name as a length-prefixed string, then flags as a uint, the attribute
        /// count and entries, one type node, and finally the parameter count and entries. A null
        /// writer writes nothing.
        /// </summary>
        public void WriteTo(System.IO.BinaryWriter a)
        {
            if (a != null)
            {
                a.Write(fullName);
                a.Write((uint)flags);

                // Each list's count is written as a uint before its items, so a reader knows how
                // many entries follow.
                int atCount = attributes.Count;
                a.Write((uint)atCount);
                int i;
                IBinaryWritable rf;
                for (i = 0; i < atCount; i++)
                {
                    rf = attributes[i];
                    rf.WriteTo(a);
                }

                // A type node is always written, an empty one when returnType is null (after the
                // default constructor or a null source), so the layout stays fixed.
                if (returnType != null) { returnType.WriteTo(a); }
                else { new TypeNameNode().WriteTo(a); }

                int pcCount = parameters.Count;
                a.Write((uint)pcCount);
                for (int x = 0; x < pcCount; x++)
                {
                    // The constructors add only ParameterMetadata to parameters, and this direct
                    // cast depends on that.
                    ParameterMetadata pc = (ParameterMetadata)parameters[x];
                    pc.WriteTo(a);
                }
            }
        }
    }

    // ===================================================================================================================================================================

    internal sealed class MethodDescriptor : IBinaryWritable
    { 
        //--Consts 
        private const string ConstructorName = "#ctor";                        // Hard coded internal member name for .Net constructors
        /// <summary>
        /// Compared case-insensitively against each attribute value's ToString() to detect
        /// extension methods.
        /// </summary>
        private const string ExtensionAttributeName = "System.Runtime.CompilerServices.ExtensionAttribute";

        //--Fields 
        private string fullName;                                       // fProp.NameFullName
        private EntryTraits flags;                                     // fProp.Flags
        private TypeNameNode returnType;                               // fProp.ReturnType
        private AttributeList parameters;                              // fProp.Parameters
        private AttributeList attributes;                              // fProp.Attributes
        /// <summary>
        /// Holds one dotted name per generic argument. Only the item-data constructor fills it;
        /// otherwise WriteTo writes a count of 0.
        /// </summary>
        private System.Collections.Specialized.StringCollection genericTypeArguments;   // fProp.GenericTypeArguments

        //--Constructor: Default 
        public MethodDescriptor() : base()
        {
            fullName = string.Empty;
            flags = EntryTraits.Unset;
            parameters = new AttributeList();
            attributes = new AttributeList();
            genericTypeArguments = new System.Collections.Specialized.StringCollection();
        }

        //--Constructor: FromReflectionData 
        public MethodDescriptor(System.Reflection.MethodBase a) : this()
        {
            if (a != null)
            {
                string itemName = a.Name;
                if (a is System.Reflection.ConstructorInfo) { itemName = ConstructorName; }   // Constructors all use #ctor for their name
                // For example, a constructor of 'N.Outer+T' becomes 'N.Outer.T.#ctor' after the
                // '+' replacement below.
                fullName = string.Concat(a.DeclaringType.FullName, ".", itemName);
                if (fullName.IndexOf('+') >= 0)
                {
                    fullName = fullName.Replace("+", ".");
                }

                // Flags
                if (a.IsStatic) { flags |= EntryTraits.Octary; }
                // IsStatic and IsVirtual add their bits independently; the access chain below adds
                // at most one bit.
                if (a.IsVirtual) { flags |= EntryTraits.Quaternary; }

                // An abstract method takes the first branch, skipping the access checks, and also
                // gets Senary further down, so it carries both bits.
                if (a.IsAbstract) { flags |= EntryTraits.Quinary; }
                else if (a.IsPrivate) { flags |= EntryTraits.Tertiary; }
                else if (a.IsFamily) { flags |= EntryTraits.Secondary; }
                else if (a.IsAssembly) { flags |= EntryTraits.Quindenary; }
                else if (a.IsFamilyAndAssembly) { flags |= EntryTraits.Tertiary | EntryTraits.Quaternary; }

                // IsSpecialName is true for members such as property accessors and operators; it
                // adds Denary on top of the other bits.
                if (a.IsSpecialName) { flags |= EntryTraits.Denary; }
                if (a.IsAbstract) { flags |= EntryTraits.Senary; }

                // fParams
                System.Reflection.ParameterInfo[] likelyLameArgs = null;
                // If GetParameters throws, the exception is swallowed and parameters stays empty.
                try { likelyLameArgs = a.GetParameters(); }
                catch (System.Exception) { }
                if (likelyLameArgs != null)
                {
                    if (likelyLameArgs.Length > 0)
                    {
                        for (int cx = likelyLameArgs.Length, i = 0; i < cx; i++)
                        {
                            System.Reflection.ParameterInfo rp = likelyLameArgs[i];
                            parameters.Add(new ParameterMetadata(rp));
                        }
                    }
                }

                // Return data type
                System.Reflection.MethodInfo mi = a as System.Reflection.MethodInfo;
                // Only MethodInfo carries a return type; for constructors returnType stays null
                // and WriteTo writes an empty type node instead.
                if (mi != null)
                {
                    // If reading ReturnType throws, an empty node is stored, so a MethodInfo
                    // source always ends with a non-null returnType.
                    try { returnType = new TypeNameNode(mi.ReturnType); }
                    catch (System.Exception) { returnType = new TypeNameNode(); }  // Default normal data item
                }
            }
        }

        //--Constructor: FromItemData 
        public MethodDescriptor(IArchiveGroup a) : this()
        {
            // A null source leaves the default descriptor.
            if (a != null)
            {
                // fullName is set first because the generic-argument names built further down are
                // prefixed with it.
                SetFullName(a);

                // Flags
                if (a.IsFinal()) { flags |= EntryTraits.Octary; }
                // Same pattern as the reflection constructor, driven by the item-data predicates.
                // A static member takes the first branch of the chain and skips the access checks.
                if (a.IsVirtual()) { flags |= EntryTraits.Quaternary; }

                if (a.IsStatic()) { flags |= EntryTraits.Quinary; }
                else if (a.IsFamily()) { flags |= EntryTraits.Tertiary; }
                else if (a.IsPrivate()) { flags |= EntryTraits.Secondary; }
                else if (a.IsAssembly()) { flags |= EntryTraits.Quindenary; }
                else if (a.IsFamilyOrAssembly()) { flags |= EntryTraits.Tertiary | EntryTraits.Quaternary; }

                if (a.IsSpecialName()) { flags |= EntryTraits.Denary; }
                if (a.IsAbstract()) { flags |= EntryTraits.Senary; }

                // fAttr/fParam
                IParameterInfo[] likelyLameArgs = null;
                // The child lookup and the attribute lookup are guarded separately, so if one
                // fails the other can still be recorded.
                try { likelyLameArgs = a.GetChildren(); }
                catch (System.Exception) { }
                object[] atts = null;
                try { atts = a.GetValues(); }
                catch (System.Exception) { }
                if (atts != null)
                {
                    int aCount = atts.Length;
                    if (aCount > 0)
                    {
                        // The whole attribute array becomes one SerializableList entry; the loop
                        // then scans the raw values.
                        attributes.Add(new SerializableList(atts));
                        for (int index = 0; index < aCount; index++)
                        {
                            // The loop stops at the first match, so repeated extension attributes
                            // set the bit only once. Case is ignored, so a value printing as
                            // 'system.runtime.compilerservices.extensionattribute' also matches.
                            if (string.Equals(atts[index].ToString(), ExtensionAttributeName, System.StringComparison.OrdinalIgnoreCase))
                            {
                                flags |= EntryTraits.Bit8388608;  // fMethd.IsExtensionMethod
                                break;
                            }
                        }
                    }
                }
                // Each child becomes a ParameterMetadata, kept in the order GetChildren()
                // returned.
                if (likelyLameArgs != null && likelyLameArgs.Length > 0)
                {
                    for (int cx = likelyLameArgs.Length, i = 0; i < cx; i++)
                    {
                        IParameterInfo np = likelyLameArgs[i];
                        parameters.Add(new ParameterMetadata(np));
                    }
                }

                // Return data type
                if (a.IsConstructor()) { returnType = new TypeNameNode(); }     // Constructor
                else
                {
                    // Non-constructors take their type node from Root(). A throw there falls back
                    // to an empty node, so returnType is never null once a non-null source has
                    // been processed.
                    try { returnType = new TypeNameNode(a.Root()); }
                    catch (System.Exception) { returnType = new TypeNameNode(); }  // Default normal data item
                }

                // Generic Type Arguments
                if (a.ChildrenLoaded())
                {
                    // Generic arguments are read only when ChildrenLoaded() is true; otherwise the
                    // collection stays empty.
                    ITypeInfo[] types = a.GetChildNodes();
                    if (types != null && types.Length > 0)
                    {
                        int gCount = types.Length;
                        // The prefix is the full name, which already ends in a backtick and the
                        // argument count, e.g. "N.T.M`2", and each argument is stored as
                        // "N.T.M`2.TArg".
                        string targetAssyName = fullName;
                        for (int i = 0; i < gCount; i++)
                        {
                            // Arguments keep the order of GetChildNodes(), and WriteTo emits them
                            // in that same order.
                            int ww = genericTypeArguments.Add(string.Concat(targetAssyName, ".", types[i].Caption()));
                        }

                        // Reset names for Generics
                        SetFullName(a);
                    }
                }
            }
        }

        //--Logic 
        [System.Runtime.CompilerServices.SpecialName()] public bool IsStatic() { return (flags & EntryTraits.Quinary) == EntryTraits.Quinary; }
        [System.Runtime.CompilerServices.SpecialName()] public bool IsVirtual() { return (flags & EntryTraits.Quaternary) == EntryTraits.Quaternary; }

        /// <summary>
        /// Builds Source().FullName() + '.' + name, where name is the caption, plus '`' and the
        /// child count when generic children are loaded. For example, source 'N.Outer+T', caption
        /// 'Map' and two children give 'N.Outer.T.Map`2'. A constructor's name is replaced with
        /// '#ctor' after the suffix step, so it carries no backtick count.
        /// </summary>
        private void SetFullName(IArchiveGroup a)
        {
            // fProp.NameFullName
            string itemName = a.Caption();
            if (a.ChildrenLoaded())
            {
                ITypeInfo[] types = a.GetChildNodes();
                if (types != null && types.Length > 0)
                {
                    int gCount = types.Length;
                    itemName = string.Concat(itemName, "`", gCount.ToString());
                }
            }
            if (a.IsConstructor()) { itemName = ConstructorName; }   // Constructors all use #ctor for their name
            fullName = string.Concat(a.Source().FullName(), ".", itemName);
            if (fullName.IndexOf('+') >= 0)
            {
                fullName = fullName.Replace("+", ".");
            }
        }

        /// <summary>
        /// Same layout as the property writer, except that the generic-argument count and strings
        /// come between the attributes and the return type node. A reader must follow this order.
        /// </summary>
        public void WriteTo(System.IO.BinaryWriter a)
        {
            if (a != null)
            {
                a.Write(fullName);
                a.Write((uint)flags);

                int atCount = attributes.Count;
                a.Write((uint)atCount);
                int i;
                IBinaryWritable rf;
                for (i = 0; i < atCount; i++)
                {
                    rf = attributes[i];
                    rf.WriteTo(a);
                }

                // Each generic argument name is written as its own length-prefixed string after
                // the count.
                int gCount = genericTypeArguments.Count;
                a.Write((uint)gCount);
                for (i = 0; i < gCount; i++)
                {
                    a.Write(genericTypeArguments[i]);
                }

                // Here the return type is written through IBinaryWritable.WriteTo, while the
                // null case uses WriteTo on an empty node.
                if (returnType != null) { returnType.WriteTo(a); }
                else { new TypeNameNode().WriteTo(a); }

                // The constructors add only ParameterMetadata, so every entry counted here is also
                // written by the loop.
                a.Write((uint)parameters.Count);
                for (int pcCount = parameters.Count, x = 0; x < pcCount; x++)
                {
                    ParameterMetadata pc = parameters[x] as ParameterMetadata;
                    if (pc != null) { pc.WriteTo(a); }
                }
            }
        }
    }
}
