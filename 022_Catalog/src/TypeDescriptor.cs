/*
 * Builds a description of one type, either from a System.Type through reflection or from an
 * IMetaType declaration, and writes it out with a BinaryWriter. Both filling constructors first
 * run the parameterless one, so every list exists and WriteTo can always read counts. They then
 * set the name, kind and modifier flags, gather attributes and related types, and add member
 * descriptors that pass each filter. Public nested types (reflection) or qualifying interfaces
 * (IMetaType) become nested descriptors, built recursively and also appended to the caller's
 * counter list when one is given. WriteTo(BinaryWriter) emits the full record as counted sections,
 * and WriteTo(BinaryWriter, uint) emits a short head paired with an offset.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;

namespace Catalog {
    /// <summary>
    /// Holds one type's description in eleven fields that the constructors fill and the two WriteTo
    /// methods read. The field order used in WriteTo(BinaryWriter) is the record layout, so adding
    /// or moving a field means changing both the writer and whatever reads the record.
    /// </summary>
    internal sealed class TypeDescriptor : IPersistable, IBinaryWritable {
        /// <summary>
        /// The binding flags used to find type members.
        /// </summary>
        private static readonly BindingFlags BindingFlags = BindingFlags.Public | BindingFlags.NonPublic |
                                                            BindingFlags.Static | BindingFlags.Instance;

        /// <summary>
        /// The name of the <c>StandardModule</c> attribute.
        /// </summary>
        private const string StandardModuleName =
            "Microsoft.VisualBasic.CompilerServices.StandardModuleAttribute";

        /// <summary>
        /// The name of the <c>ExtensionAttribute</c>.
        /// </summary>
        private const string ExtensionAttributeName =
            "System.Runtime.CompilerServices.ExtensionAttribute";

        /// <summary>
        /// The full name of this type.
        /// </summary>
        private string _fullName;

        /// <summary>
        /// The name of this type.
        /// </summary>
        private string _name;

        /// <summary>
        /// The modifiers and the scope of this type.
        /// </summary>
        private FeatureFlags _modifiers;

        /// <summary>
        /// The kind of this type.
        /// </summary>
        private Stage _kind;

        /// <summary>
        /// The base type, the interfaces and the nested types referenced by this type.
        /// </summary>
        private AttributeList _relatedTypes;

        /// <summary>
        /// The full names of the child types.
        /// </summary>
        private StringCollection _childTypeNames;

        /// <summary>
        /// The sub-types of this type.
        /// </summary>
        private ReflectionClassList _subTypes;

        /// <summary>
        /// The attributes.
        /// </summary>
        private AttributeList _attributes;

        /// <summary>
        /// The methods and constructors.
        /// </summary>
        private AttributeList _methods;

        /// <summary>
        /// The fields.
        /// </summary>
        private AttributeList _fields;

        /// <summary>
        /// The properties.
        /// </summary>
        private AttributeList _properties;

        /// <summary>
        /// The events.
        /// </summary>
        private AttributeList _events;

        /// <summary>
        /// The index properties.
        /// </summary>
        private AttributeList _indexProperties;

        /// <summary>
        /// Initializes a new instance of the <see cref="TypeDescriptor"/> class.
        /// </summary>
        public TypeDescriptor() {
            // Every field gets a non-null, empty value here, so a constructor that stops early
            // through its catch still leaves an object WriteTo can serialize. _kind is not
            // assigned, so it keeps the default value of Stage until a constructor picks a kind.
            _fullName = String.Empty;
            _name = String.Empty;
            _relatedTypes = new AttributeList();
            _childTypeNames = new StringCollection();
            // The reflection constructor resets _modifiers to Option0 before OR-ing in flags,
            // while the IMetaType constructor ORs onto this initial value directly.
            _modifiers = FeatureFlags.Option0;
            _subTypes = new ReflectionClassList();
            _attributes = new AttributeList();
            _methods = new AttributeList();
            _fields = new AttributeList();
            _properties = new AttributeList();
            _events = new AttributeList();
            _indexProperties = new AttributeList();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TypeDescriptor"/> class.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="counter">The list that collects the created sub-types.</param>
        public TypeDescriptor(Type type, ReflectionClassList counter) : this() {
            // The whole body sits in a try whose catch discards every exception. A failure at any
            // step leaves the descriptor filled up to that point, and the counter may already hold
            // nested descriptors added before the failure.
            try {
                // A null type leaves the default descriptor: empty names, default kind, Option0
                // modifiers and empty lists.
                if (type != null) {
                    // Type.ToString joins a nested type to its declaring type with '+'. Replacing
                    // it gives a dotted form, so Outer+Inner in namespace N becomes
                    // "N.Outer.Inner". The IndexOf test only skips Replace when there is nothing
                    // to replace, and the result is the same either way.
                    _fullName = type.ToString();
                    if (_fullName.IndexOf('+') >= 0) {
                        _fullName = _fullName.Replace("+", ".");
                    }
                    // _name is the short Type.Name, with no namespace or declaring type, and is
                    // what Label returns.
                    _name = type.Name;

                    // Delegates are tested first because a delegate type is also a class and would
                    // otherwise take the IsClass branch. A delegate gets Stage.Paused and records
                    // only its Invoke method, and the member scan further down is skipped for
                    // Paused.
                    if (IsDelegate(type)) {
                        _kind = Stage.Paused;
                        // Every delegate type declares an Invoke method with the delegate's
                        // signature, so this records the call shape the delegate represents.
                        MethodSnapshot del = new MethodSnapshot(type.GetMethod("Invoke"));
                        _methods.Add(del);
                    } else if (type.IsClass) {
                        _kind = Stage.Ready;
                    } else if (type.IsInterface) {
                        _kind = Stage.Loading;
                    } else if (type.IsEnum) {
                        _kind = Stage.Running;
                    } else { // struct
                        // This catches whatever is not a delegate, class, interface or enum, which
                        // for an ordinary type is a struct.
                        _kind = Stage.Initial;
                    }

                    // check for StandardModule
                    object[] customAttributes = null;
                    // The attribute lookup has its own guard. If loading an attribute throws,
                    // customAttributes stays null and the rest of the descriptor still fills.
                    // Passing false asks only for attributes applied to this type itself, not
                    // inherited ones.
                    try {
                        customAttributes = type.GetCustomAttributes(false);
                    } catch (Exception) {
                    }
                    if (customAttributes != null && customAttributes.Length > 0) {
                        // All found attributes go into a single EntryCollection, so at this point
                        // _attributes holds at most one entry.
                        _attributes.Add(new EntryCollection(customAttributes));
                        // Only a type already classed as Ready (a class) can become Closed.
                        if (_kind == Stage.Ready) {
                            for (int i = 0, j = customAttributes.Length; i < j; i++) {
                                // The match compares each attribute's ToString with the full
                                // attribute name. This relies on ToString returning the
                                // attribute's full type name, which Object.ToString does unless a
                                // type overrides it.
                                if (String.Equals(customAttributes[i].ToString(), StandardModuleName)) {
                                    // The scan stops at the first match, so duplicate matching
                                    // attributes change nothing.
                                    _kind = Stage.Closed;
                                    break;
                                }
                            }
                        }
                    }

                    // The serializable flag is recorded by adding typeof(SerializableAttribute), a
                    // Type object rather than an attribute instance, to the attribute set.
                    if (type.IsSerializable) {
                        // If no collection exists yet, a new one holds just that Type. Otherwise
                        // the Type is appended to the last collection, which here is the one added
                        // above. The cast holds because this constructor adds only EntryCollection
                        // items to _attributes.
                        if (_attributes.Count == 0) {
                            // first attribute is marked with Serializable
                            object[] attributeArray = new object[] { typeof(SerializableAttribute) };
                            _attributes.Add(new EntryCollection(attributeArray));
                        }
                        else {
                            ValueEntry entry = new ValueEntry((object)typeof(SerializableAttribute));
                            ((EntryCollection)_attributes[_attributes.Count - 1]).GetEntries().Add(entry);
                        }
                    }

                    // type modifiers
                    _modifiers = FeatureFlags.Option0;
                    // IsNotPublic is true only for a top-level non-public type. Nested internal
                    // types get the same Option8 from the scope chain below instead.
                    if (type.IsNotPublic) {
                        _modifiers |= FeatureFlags.Option8;
                    }
                    // A C# static class is compiled as both sealed and abstract, so it ends up
                    // with Option64, Option32 and the Option128 added for the pair.
                    if (type.IsSealed) {
                        _modifiers |= FeatureFlags.Option64;
                    }
                    if (type.IsAbstract) {
                        _modifiers |= FeatureFlags.Option32;
                    }
                    if (type.IsSealed) {
                        if (type.IsAbstract) {
                            _modifiers |= FeatureFlags.Option128;
                        }
                    }

                    // type scope
                    if (type.IsNestedPrivate) {
                        // The scope tests form an else-if chain, so the first match wins and at
                        // most one scope branch runs. A top-level public type reaches the IsPublic
                        // test and gets Option2. A top-level non-public type matches none and
                        // keeps only the Option8 set earlier.
                        _modifiers |= FeatureFlags.Option16;
                    }
                    else if (type.IsNestedFamily) {
                        _modifiers |= FeatureFlags.Option4;
                    }
                    else if (type.IsNestedPublic || type.IsPublic) {
                        _modifiers |= FeatureFlags.Option2;
                    }
                    else if (type.IsNestedAssembly) {
                        _modifiers |= FeatureFlags.Option8;
                    }
                    else if (type.IsNestedFamANDAssem) {
                        // A nested type that is both protected and internal-only gets its own
                        // flag, Option16384, rather than a combination of bits.
                        _modifiers |= FeatureFlags.Option16384;
                    }
                    else if (type.IsNestedFamORAssem) {
                        // A protected-or-internal nested type gets Option4 and Option8 together,
                        // the same bits that the protected and internal branches set one at a
                        // time.
                        _modifiers |= FeatureFlags.Option4;
                        _modifiers |= FeatureFlags.Option8;
                    }

                    // base type
                    if (type.BaseType != null) {
                        // BaseType is null for interfaces and for System.Object, so those have no
                        // base entry. Otherwise the base is the first related type, ahead of the
                        // interfaces. Delegates still record their base even though their member
                        // scan is skipped.
                        _relatedTypes.Add(new TypeName(type.BaseType));
                    }

                    // Delegates (Paused) stop here, so they get no interfaces, nested descriptors
                    // or members beyond Invoke.
                    if (_kind != Stage.Paused) {
                        Type[] interfaces = null;
                        try {
                            // GetInterfaces returns every interface the type implements, including
                            // ones inherited through base types and other interfaces, so the
                            // related list is not limited to directly declared interfaces.
                            interfaces = type.GetInterfaces();
                        } catch (Exception) {
                        }
                        if (interfaces != null && interfaces.Length > 0) {
                            for (int i = 0, j = interfaces.Length; i < j; i++) {
                                Type iface = interfaces[i];
                                _relatedTypes.Add(new TypeName(iface));
                            }
                        }

                        Type[] subTypes = null;
                        try {
                            // The binding flags include non-public nested types, but the loop
                            // below keeps only public ones whose DeclaringType is this type.
                            subTypes = type.GetNestedTypes(BindingFlags);
                        } catch (Exception) {
                        }
                        if (subTypes != null && subTypes.Length > 0) {
                            for (int i = 0, j = subTypes.Length; i < j; i++) {
                                Type subType = subTypes[i];
                                if (subType != null) {
                                    if (subType.IsNestedPublic) {
                                        if (subType.DeclaringType == type) {
                                            // The recursion passes the same counter down, so
                                            // descriptors at every depth land in it. Each nested
                                            // descriptor is added after its own children. For
                                            // Outer containing Inner containing Deep, the counter
                                            // ends as [Deep, Inner]; Outer itself is added by
                                            // whoever built it.
                                            TypeDescriptor proxy = new TypeDescriptor(subType, counter);
                                            _subTypes.Add(proxy);
                                            if (counter != null) {
                                                counter.Add(proxy);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // fields
                        try {
                            // One try wraps the whole field loop. An exception on any field stops
                            // the remaining fields but keeps those already added, unlike the other
                            // sections, which guard only the fetch. The flags include inherited
                            // members, which is why each member loop also compares DeclaringType
                            // with this type.
                            foreach (FieldInfo field in type.GetFields(BindingFlags)) {
                                // IsSpecialName drops runtime-special fields, such as the value__
                                // field that holds an enum's underlying value.
                                if (!field.IsSpecialName) {
                                    FieldDescriptor value = new FieldDescriptor(field);
                                    // A field is kept only when FieldDescriptor reports neither
                                    // flag and the field is declared by this type rather than
                                    // inherited.
                                    if (!value.HasVirtualFlag()) {
                                        if (!value.HasStaticFlag()) {
                                            if (field.DeclaringType == type) {
                                                _fields.Add(value);
                                            }
                                        }
                                    }
                                }
                            }
                        } catch (Exception) {
                        }

                        // properties
                        PropertyInfo[] properties = null;
                        try {
                            properties = type.GetProperties(BindingFlags);
                        } catch (Exception) {
                        }
                        // Properties are recorded only when the lookup succeeds and
                        // GetDefaultMembers returns without throwing. If that call throws, every
                        // property is skipped.
                        if (properties != null && properties.Length > 0) {
                            MemberInfo[] defaultMembers = null;
                            try {
                                defaultMembers = type.GetDefaultMembers();
                            } catch (Exception) {
                            }
                            if (defaultMembers != null) {
                                for (int i = 0, j = properties.Length; i < j; i++) {
                                    PropertyInfo property = properties[i];
                                    ParameterInfo[] parameters = null;
                                    try {
                                        parameters = property.GetIndexParameters();
                                    } catch (Exception) {
                                    }
                                    // A property whose index parameters are empty, or whose lookup
                                    // failed and left null, is filed as a normal property. Any
                                    // parameter makes it an index property.
                                    if (parameters == null || parameters.Length == 0) {
                                        // normal property
                                        MemberDescriptor2 valuePropertyProxy = new MemberDescriptor2(property);
                                        // A normal property is kept only when MemberDescriptor2
                                        // reports false for both CanWrite and IsMethod and this
                                        // type declares it.
                                        if (!valuePropertyProxy.CanWrite()) {
                                            if (!valuePropertyProxy.IsMethod()) {
                                                if (property.DeclaringType == type) {
                                                    _properties.Add(valuePropertyProxy);
                                                }
                                            }
                                        }
                                    }
                                    else {
                                        // index property
                                        MemberDescriptor valueIndexPropertyProxy = new MemberDescriptor(property);
                                        // An index property is kept only when MemberDescriptor
                                        // reports false for both IsWritable and IsStatic and this
                                        // type declares it.
                                        if (!valueIndexPropertyProxy.IsWritable()) {
                                            if (!valueIndexPropertyProxy.IsStatic()) {
                                                if (property.DeclaringType == type) {
                                                    _indexProperties.Add(valueIndexPropertyProxy);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // methods
                        MethodInfo[] methods = null;
                        try {
                            methods = type.GetMethods(BindingFlags);
                        } catch (Exception) {
                        }
                        if (methods != null && methods.Length > 0) {
                            for (int i = 0, j = methods.Length; i < j; i++) {
                                MethodInfo value = methods[i];
                                // IsSpecialName drops compiler-generated accessors such as get_,
                                // set_, add_, remove_ and op_ methods, so properties and events
                                // are not listed twice as methods.
                                if (!value.IsSpecialName) {
                                    MethodSnapshot valueMethodProxy = new MethodSnapshot(value);
                                    // A method is kept only when MethodSnapshot reports it neither
                                    // virtual nor abstract and this type declares it.
                                    if (!valueMethodProxy.IsVirtual()) {
                                        if (!valueMethodProxy.IsAbstract()) {
                                            if (value.DeclaringType == type) {
                                                _methods.Add(valueMethodProxy);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // constructors
                        ConstructorInfo[] constructors = null;
                        try {
                            constructors = type.GetConstructors(BindingFlags);
                        } catch (Exception) {
                        }
                        // Constructors skip the IsSpecialName test because every constructor
                        // carries that flag and would otherwise be dropped. In this path _methods
                        // holds methods first and constructors after.
                        if (constructors != null && constructors.Length > 0) {
                            for (int i = 0, j = constructors.Length; i < j; i++) {
                                ConstructorInfo value = constructors[i];
                                MethodSnapshot valueMethodProxy = new MethodSnapshot(value);
                                if (!valueMethodProxy.IsVirtual()) {
                                    if (!valueMethodProxy.IsAbstract()) {
                                        if (value.DeclaringType == type) {
                                            _methods.Add(valueMethodProxy);
                                        }
                                    }
                                }
                            }
                        }

                        // events
                        EventInfo[] events = null;
                        try {
                            events = type.GetEvents(BindingFlags);
                        } catch (Exception) {
                        }
                        if (events != null && events.Length > 0) {
                            for (int i = 0, j = events.Length; i < j; i++) {
                                EventInfo value = events[i];
                                // An event is kept when it is not special-name, EventDescriptor
                                // reports neither flag, and this type declares it.
                                if (!value.IsSpecialName) {
                                    EventDescriptor valueEventProxy = new EventDescriptor(value);
                                    if (!valueEventProxy.HasVirtualFlag()) {
                                        if (!valueEventProxy.HasStaticFlag()) {
                                            if (value.DeclaringType == type) {
                                                _events.Add(valueEventProxy);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            } catch (Exception) {
                // ignore every exception
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TypeDescriptor"/> class.
        /// </summary>
        /// <param name="typeDeclaration">The type declaration.</param>
        /// <param name="counter">The list that collects the created sub-types.</param>
        public TypeDescriptor(IMetaType typeDeclaration, ReflectionClassList counter) : this() {
            // Same structure as the reflection constructor, but it reads everything through
            // IMetaType calls. The catch likewise discards every exception and keeps whatever was
            // filled before the failure.
            try {
                if (typeDeclaration != null) {
                    // The full name comes from Namespace(), with '+' turned into '.' just as in
                    // the reflection path.
                    _fullName = typeDeclaration.Namespace();
                    if (_fullName.IndexOf('+') >= 0) {
                        _fullName = _fullName.Replace("+", ".");
                    }
                    _name = typeDeclaration.Name();

                    // The kind tests run in this order and the first true one wins. For example, a
                    // declaration for which both IsPublic() and IsFinal() are true gets Ready.
                    if (IsDelegate(typeDeclaration)) {
                        _kind = Stage.Paused;
                        MethodSnapshot del = new MethodSnapshot(typeDeclaration.FindMethod("Invoke"));
                        _methods.Add(del);
                    } else if (typeDeclaration.IsPublic()) {
                        _kind = Stage.Ready;
                    } else if (typeDeclaration.IsFinal()) {
                        _kind = Stage.Loading;
                    } else if (typeDeclaration.IsPrivate()) {
                        _kind = Stage.Running;
                    } else { // struct
                        _kind = Stage.Initial;
                    }

                    // check for StandardModule
                    object[] customAttributes = null;
                    try {
                        // Here the attribute set comes from GetFields(), again stored as a single
                        // EntryCollection.
                        customAttributes = typeDeclaration.GetFields();
                    } catch (Exception) {
                    }
                    if (customAttributes != null && customAttributes.Length > 0) {
                        _attributes.Add(new EntryCollection(customAttributes));
                        // Both scans below run when the kind was Ready before the first scan, even
                        // if that scan switches it to Closed. If the entries' ToString values
                        // include both names, the result is Closed plus Option8388608.
                        if (_kind == Stage.Ready) {
                            int count = customAttributes.Length;
                            for (int i = 0; i < count; i++) {
                                // The StandardModule match uses String.Equals' default ordinal,
                                // case-sensitive comparison.
                                if (String.Equals(customAttributes[i].ToString(), StandardModuleName)) {
                                    _kind = Stage.Closed;
                                    break;
                                }
                            }
                            for (int i = 0; i < count; i++) {
                                // The extension match ignores case, so an entry whose ToString
                                // differs from the name only in letter case still sets
                                // Option8388608.
                                if (String.Equals(customAttributes[i].ToString(), ExtensionAttributeName, StringComparison.OrdinalIgnoreCase)) {
                                    _modifiers |= FeatureFlags.Option8388608;
                                    break;
                                }
                            }
                        }
                    }

                    // IsHidden() decides whether typeof(SerializableAttribute) is added, using the
                    // same create-or-append logic as the reflection path.
                    if (typeDeclaration.IsHidden()) {
                        if (_attributes.Count == 0) {
                            // first attribute is marked with Serializable
                            object[] attributeArray = new object[] { typeof(SerializableAttribute) };
                            _attributes.Add(new EntryCollection(attributeArray));
                        }
                        else {
                            ValueEntry entry = new ValueEntry((object)typeof(SerializableAttribute));
                            ((EntryCollection)_attributes[_attributes.Count - 1]).GetEntries().Add(entry);
                        }
                    }

                    // type modifiers
                    if (typeDeclaration.IsEnum()) {
                        _modifiers |= FeatureFlags.Option8;
                    }
                    if (typeDeclaration.IsStatic()) {
                        _modifiers |= FeatureFlags.Option64;
                    }
                    if (typeDeclaration.IsProtected()) {
                        _modifiers |= FeatureFlags.Option32;
                    }
                    if (typeDeclaration.IsStatic()) {
                        if (typeDeclaration.IsProtected()) {
                            _modifiers |= FeatureFlags.Option128;
                        }
                    }

                    // type scope
                    if (typeDeclaration.IsClass()) {
                        _modifiers |= FeatureFlags.Option16;
                    }
                    else if (typeDeclaration.IsValueType()) {
                        _modifiers |= FeatureFlags.Option4;
                    }
                    else if (typeDeclaration.IsInterface() || typeDeclaration.IsSealed()) {
                        _modifiers |= FeatureFlags.Option2;
                    }
                    else if (typeDeclaration.IsAbstract()) {
                        _modifiers |= FeatureFlags.Option8;
                    }
                    else if (typeDeclaration.IsGeneric()) {
                        _modifiers |= FeatureFlags.Option16384;
                    }
                    else if (typeDeclaration.IsPrimitive()) {
                        _modifiers |= FeatureFlags.Option4;
                        _modifiers |= FeatureFlags.Option8;
                    }

                    // base type
                    if (typeDeclaration.DeclaringType() != null) {
                        _relatedTypes.Add(new TypeName(typeDeclaration.DeclaringType()));
                    }

                    // child type names
                    IMetaType[] children = typeDeclaration.Children();
                    if (children != null) {
                        for (int i = 0, j = children.Length; i < j; i++) {
                            string childName = children[i].Namespace();
                            if (childName.IndexOf('+') >= 0) {
                                childName = childName.Replace("+", ".");
                            }
                            _childTypeNames.Add(childName);
                        }
                    }

                    // Paused declarations skip nested types, sub-descriptors and members, keeping
                    // only the Invoke method added above.
                    if (_kind != Stage.Paused) {
                        IMetaType[] nestedTypes = null;
                        try {
                            nestedTypes = typeDeclaration.GetNestedTypes();
                        } catch (Exception) {
                        }
                        if (nestedTypes != null && nestedTypes.Length > 0) {
                            for (int i = 0, j = nestedTypes.Length; i < j; i++) {
                                IMetaType nestedType = nestedTypes[i];
                                // Nested types are stored only as TypeName entries in
                                // _relatedTypes, not as nested descriptors.
                                _relatedTypes.Add(new TypeName(nestedType));
                            }
                        }

                        IMetaType[] subTypes = null;
                        try {
                            subTypes = typeDeclaration.GetInterfaces();
                        } catch (Exception) {
                        }
                        if (subTypes != null && subTypes.Length > 0) {
                            for (int i = 0, j = subTypes.Length; i < j; i++) {
                                IMetaType subType = subTypes[i];
                                if (subType != null) {
                                    if (subType.IsInterface()) {
                                        // object.Equals returns false when Parent() is null and
                                        // typeDeclaration is not, so parentless entries are
                                        // skipped. The recursion shares the counter exactly as in
                                        // the reflection path.
                                        if (object.Equals(subType.Parent(), typeDeclaration)) {
                                            TypeDescriptor proxy = new TypeDescriptor(subType, counter);
                                            _subTypes.Add(proxy);
                                            if (counter != null) {
                                                counter.Add(proxy);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // fields
                        try {
                            // One try covers the fetch and the loop. A null array throws on Length
                            // and leaves _fields empty. A field is kept only when all four checks
                            // are false and its Parent() equals this declaration.
                            IDescriptor2[] fields = typeDeclaration.GetFields2();
                            for (int i = 0, j = fields.Length; i < j; i++) {
                                IDescriptor2 field = fields[i];
                                if (!field.IsDeleted()) {
                                    if (!field.IsVisible()) {
                                        if (!field.IsHidden()) {
                                            if (!field.IsSystem()) {
                                                if (object.Equals(field.Parent(), typeDeclaration)) {
                                                    _fields.Add(new FieldDescriptor(field));
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        } catch (Exception) {
                        }

                        // properties
                        IRecordSet[] properties = null;
                        try {
                            properties = typeDeclaration.GetAllAttributes();
                        } catch (Exception) {
                        }
                        if (properties != null && properties.Length > 0) {
                            for (int i = 0, j = properties.Length; i < j; i++) {
                                IRecordSet property = properties[i];
                                // The accessor is Previous() when present, otherwise Next(). When
                                // both are null no accessor filter applies and the property still
                                // reaches the parent check.
                                IMetaGenericType accessor = property.Previous() == null ? property.Next() : property.Previous();
                                if (accessor != null) {
                                    if (accessor.IsHidden()) {
                                        continue;
                                    }
                                    if (accessor.IsAbstract()) {
                                        continue;
                                    }
                                    if (accessor.IsStatic()) {
                                        continue;
                                    }
                                }
                                if (object.Equals(property.Parent(), typeDeclaration)) {
                                    IMetaProperty[] parameters = null;
                                    try {
                                        // As in the reflection path, a failed or empty GetItems()
                                        // files the property as normal, and any items file it as
                                        // indexed. This path applies no writability filter.
                                        parameters = property.GetItems();
                                    } catch (Exception) {
                                    }
                                    if (parameters == null || parameters.Length == 0) {
                                        // normal property
                                        _properties.Add(new MemberDescriptor2(property));
                                    }
                                    else {
                                        // index property
                                        _indexProperties.Add(new MemberDescriptor(property));
                                    }
                                }
                            }
                        }

                        // constructors
                        IMetaGenericType[] constructors = null;
                        try {
                            constructors = typeDeclaration.GetConstructors();
                        } catch (Exception) {
                        }
                        // In this path constructors are added before methods, the reverse of the
                        // reflection order, and WriteTo writes _methods in list order.
                        if (constructors != null && constructors.Length > 0) {
                            for (int i = 0, j = constructors.Length; i < j; i++) {
                                IMetaGenericType value = constructors[i];
                                // A constructor needs IsCached() false in addition to the checks
                                // that methods get, and its Parent() must equal this declaration.
                                if (!value.IsCached()) {
                                    if (!value.IsHidden()) {
                                        if (!value.IsAbstract()) {
                                            if (!value.IsStatic()) {
                                                if (object.Equals(value.Parent(), typeDeclaration)) {
                                                    _methods.Add(new MethodSnapshot(value));
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // methods
                        IMetaGenericType[] methods = null;
                        try {
                            methods = typeDeclaration.GetMethods();
                        } catch (Exception) {
                        }
                        if (methods != null && methods.Length > 0) {
                            for (int i = 0, j = methods.Length; i < j; i++) {
                                IMetaGenericType value = methods[i];
                                if (!value.IsHidden()) {
                                    if (!value.IsAbstract()) {
                                        if (!value.IsStatic()) {
                                            if (object.Equals(value.Parent(), typeDeclaration)) {
                                                _methods.Add(new MethodSnapshot(value));
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // events
                        IMetaField[] events = null;
                        try {
                            // Events come from GetDeclaredFields(), each wrapped in
                            // EventInfoAdapter. The loop has no per-item guard, so a throw ends
                            // construction through the outer catch.
                            events = typeDeclaration.GetDeclaredFields();
                        } catch (Exception) {
                        }
                        if (events != null && events.Length > 0) {
                            for (int i = 0; i < events.Length; i++) {
                                EventInfoAdapter value = new EventInfoAdapter(events[i]);
                                // An event is kept only when the adapter reports IsCached() false,
                                // EventDescriptor reports neither flag, and its Parent() is this
                                // declaration.
                                if (!value.IsCached()) {
                                    EventDescriptor valueEventProxy = new EventDescriptor(value);
                                    if (!valueEventProxy.HasVirtualFlag()) {
                                        if (!valueEventProxy.HasStaticFlag()) {
                                            if (object.Equals(value.Parent(), typeDeclaration)) {
                                                _events.Add(valueEventProxy);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            } catch (Exception) {
                // ignore every exception
            }
        }

        /// <summary>
        /// Returns the name of this type.
        /// </summary>
        /// <returns>The name.</returns>
        public string Label() {
            // Returns the short name, which is empty for a descriptor built from null or from the
            // parameterless constructor.
            return _name;
        }

        /// <summary>
        /// Saves the type to a stream.
        /// </summary>
        /// <param name="bw">The binary writer to save to.</param>
        public void WriteTo(BinaryWriter bw) {
            // A null writer writes nothing. BinaryWriter length-prefixes each string, _modifiers
            // takes 4 bytes and _kind 2. Nine sections follow in a fixed order: attributes,
            // related types, sub-types, child names, fields, properties, methods, events and index
            // properties. A reader must use exactly this order.
            if (bw != null) {
                bw.Write(_name);
                bw.Write(_fullName);
                bw.Write((uint)_modifiers);
                bw.Write((short)_kind);

                int cacheCount = _attributes.Count;
                // Each section starts with its item count as a uint, so an empty list writes only
                // a 4-byte zero.
                bw.Write((uint)cacheCount);
                for (int i = 0; i < cacheCount; i++) {
                    _attributes[i].WriteTo(bw);
                }
                cacheCount = _relatedTypes.Count;
                bw.Write((uint)cacheCount);
                for (int i = 0; i < cacheCount; i++) {
                    _relatedTypes[i].WriteTo(bw);
                }
                cacheCount = _subTypes.Count;
                bw.Write((uint)cacheCount);
                for (int i = 0; i < cacheCount; i++) {
                    // Nested descriptors are written in full, recursively, inside their parent's
                    // record. If the counter was used, they can be serialized separately as well.
                    _subTypes[i].WriteTo(bw);
                }
                cacheCount = _childTypeNames.Count;
                bw.Write((uint)cacheCount);
                // Child names are written as bare strings, while every other section delegates to
                // each item's own WriteTo.
                foreach (string childName in _childTypeNames) {
                    bw.Write(childName);
                }
                cacheCount = _fields.Count;
                bw.Write((uint)cacheCount);
                for (int i = 0; i < cacheCount; i++) {
                    _fields[i].WriteTo(bw);
                }
                cacheCount = _properties.Count;
                bw.Write((uint)cacheCount);
                for (int i = 0; i < cacheCount; i++) {
                    _properties[i].WriteTo(bw);
                }
                cacheCount = _methods.Count;
                bw.Write((uint)cacheCount);
                for (int i = 0; i < cacheCount; i++) {
                    _methods[i].WriteTo(bw);
                }
                cacheCount = _events.Count;
                bw.Write((uint)cacheCount);
                for (int i = 0; i < cacheCount; i++) {
                    _events[i].WriteTo(bw);
                }
                cacheCount = _indexProperties.Count;
                bw.Write((uint)cacheCount);
                for (int i = 0; i < cacheCount; i++) {
                    _indexProperties[i].WriteTo(bw);
                }
            }
        }

        /// <summary>
        /// Saves the head of the type to a stream.
        /// </summary>
        /// <param name="bw">The binary writer to save to.</param>
        /// <param name="offSet">The offset of the full type data.</param>
        public void WriteTo(BinaryWriter bw, uint offSet) {
            // The head holds only the full name, the caller's offset, the modifiers and the kind.
            // Unlike the full record it omits the short name and places the offset between the
            // full name and the modifiers. The offset is written as given, without checks.
            if (bw != null) {
                bw.Write(_fullName);
                bw.Write(offSet);
                bw.Write((uint)_modifiers);
                bw.Write((short)_kind);
            }
        }

        /// <summary>
        /// Returns true if a specified type is a delegate type.
        /// </summary>
        /// <param name="type">The type to test.</param>
        /// <returns><c>true</c> if a specified type is a delegate type; otherwise, <c>false</c>.</returns>
        private static bool IsDelegate(Type type) {
            // IsSubclassOf is true for MulticastDelegate and for every delegate type derived from
            // it, but false for System.Delegate itself. So Action gives true, while
            // MulticastDelegate is excluded explicitly and Delegate fails the subclass test.
            if (type != null) {
                if (type.IsSubclassOf(typeof(Delegate))) {
                    return type != typeof(MulticastDelegate);
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Returns true if a specified type is a delegate type.
        /// </summary>
        /// <param name="typeDeclaration">The type declaration to test.</param>
        /// <returns><c>true</c> if a specified type declaration is a delegate type; otherwise, <c>false</c>.</returns>
        private static bool IsDelegate(IMetaType typeDeclaration) {
            // Passes when IsAssignableFromType reports true for Delegate or MulticastDelegate. It
            // then excludes the declaration whose Namespace() is exactly
            // "System.MulticastDelegate", compared ordinally and with case.
            if (typeDeclaration != null) {
                if (typeDeclaration.IsAssignableFromType(typeof(Delegate)) ||
                    typeDeclaration.IsAssignableFromType(typeof(MulticastDelegate))) {
                    return typeDeclaration.Namespace() != "System.MulticastDelegate";
                }
                return false;
            }
            return false;
        }
    }
}
