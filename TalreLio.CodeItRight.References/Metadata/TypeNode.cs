/*
 * Builds a serializable description of one type, either from a live System.Type through reflection
 * or from an ITypeInfo, and writes it to a BinaryWriter. Each constructor first runs the
 * parameterless one so that every list exists. It then fills in the kind, attributes, access
 * flags, base types, nested types and members, and swallows exceptions, so a failure leaves a
 * partly filled node rather than none. Public nested types are built recursively with the same
 * ClassCatalog, which, when given, also receives each nested node next to the parent's own nested
 * list. WriteTo emits the full record and WriteHeader a short one, and both leave the stream
 * untouched when handed a null writer.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;

namespace Metadata
{
    /// <summary>
    /// Being IBinaryWritable lets WriteTo write the nested TypeNode entries held in this.nested
    /// through the same interface it uses for every other list item.
    /// </summary>
    internal sealed class TypeNode : IEntryWriter, IBinaryWritable
    {
        #region Constants

        /// <summary>
        /// Matched by suffix against each attribute's ToString text; a Class carrying it is
        /// recorded as TypeKind.Module instead.
        /// </summary>
        private const String StandardModuleAttributeName = "Microsoft.VisualBasic.CompilerServices.StandardModuleAttribute";
        /// <summary>
        /// Used only by the ITypeInfo constructor, with a case-insensitive suffix match, to set
        /// EntryTraits.Bit8388608 on a class.
        /// </summary>
        private const String ExtensionAttributeName = "System.Runtime.CompilerServices.ExtensionAttribute";

        /// <summary>
        /// Covers public and non-public, instance and static members. DeclaredOnly is not included,
        /// so the reflection calls can return inherited members too, which is why each member loop
        /// also compares DeclaringType with the type being described.
        /// </summary>
        private static readonly BindingFlags allFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        #endregion Constants

        /// <summary>
        /// Dotted full name: any '+' that separates a nested type from its parent is replaced by
        /// '.', so "Outer+Inner" is stored as "Outer.Inner".
        /// </summary>
        private String fullName;
        /// <summary>
        /// Returned by Title and written first by WriteTo; holds type.Name from the reflection
        /// constructor but typeReference.Namespace() from the ITypeInfo one.
        /// </summary>
        private String name;
        /// <summary>
        /// Bit set of EntryTraits built from the abstract, sealed and visibility tests in the
        /// constructors; written as UInt32.
        /// </summary>
        private EntryTraits flags;
        /// <summary>
        /// Kind chosen once in each constructor and, for a class, possibly promoted to Module
        /// afterwards; written as Int16.
        /// </summary>
        private TypeKind type;
        /// <summary>
        /// Base class first, if there is one, then one entry per implemented interface.
        /// </summary>
        private AttributeList baseTypes;
        /// <summary>
        /// Filled only by the ITypeInfo constructor, with the dotted full names of the implemented
        /// interfaces.
        /// </summary>
        private StringCollection imports;
        /// <summary>
        /// Public nested types declared directly on this type, each one a full TypeNode.
        /// </summary>
        private ClassCatalog nested;
        /// <summary>
        /// The constructors put at most one SerializableList here: the type's attributes, with
        /// SerializableAttribute appended to it, or standing alone, when the type is serializable.
        /// </summary>
        private AttributeList attributes;
        /// <summary>
        /// Receives both methods and constructors, and for a delegate only its Invoke method, so a
        /// reader finds all of them in one section.
        /// </summary>
        private AttributeList methods;
        private AttributeList fields;
        private AttributeList properties;
        private AttributeList events;
        /// <summary>
        /// Properties that take index parameters; the plain ones go to properties instead.
        /// </summary>
        private AttributeList propertiesIndexed;

        public String Title
        {
            get
            {
                // Returns name, so its meaning depends on which constructor built the node, as
                // noted on the field.
                return this.name;
            }
        }

        #region Serialization Support

        /// <summary>
        /// Writes the full record for the node; a null writer gets nothing. Each list is written as
        /// a UInt32 count followed by its items through IBinaryWritable, so an empty list costs
        /// only the four bytes of a zero count.
        /// </summary>
        public void WriteTo(BinaryWriter bw)
        {
            if (bw != null)
            {
                // BinaryWriter writes each string with a length prefix and rejects null, which is
                // why the parameterless constructor starts name and fullName as String.Empty.
                bw.Write(this.name);

                bw.Write(this.fullName);

                bw.Write((UInt32)this.flags);

                // The stream layout is fixed: namespace, full name, flags, kind, then count-prefixed
                // lists of attributes, base types, nested types, imports, fields, properties,
                // methods, events and indexed properties. A reader must consume them in this exact
                // order, so reordering or inserting a section breaks every index already written.
                bw.Write((Int16)this.type);

                // The count is read once before the loop and the loop indexes up to it, so the
                // prefix matches the number of items written as long as the list does not change
                // during the write.
                Int32 length = this.attributes.Count;
                bw.Write((UInt32)length);
                for (Int32 index = 0; index < length; index++)
                {
                    IBinaryWritable attribute = this.attributes[index];
                    attribute.WriteTo(bw);
                }

                length = this.baseTypes.Count;
                bw.Write((UInt32)length);
                for (Int32 index = 0; index < length; index++)
                {
                    IBinaryWritable baseType = this.baseTypes[index];
                    baseType.WriteTo(bw);
                }

                length = this.nested.Count;
                bw.Write((UInt32)length);
                for (Int32 index = 0; index < length; index++)
                {
                    IBinaryWritable nested = this.nested[index];
                    nested.WriteTo(bw);
                }

                length = this.imports.Count;
                bw.Write((UInt32)length);
                // Imports are plain strings written directly rather than through IBinaryWritable;
                // the count still comes first so a reader knows how many strings follow.
                foreach (String import in this.imports)
                {
                    bw.Write(import);
                }

                length = this.fields.Count;
                bw.Write((UInt32)length);
                for (Int32 index = 0; index < length; index++)
                {
                    IBinaryWritable field = this.fields[index];
                    field.WriteTo(bw);
                }

                length = this.properties.Count;
                bw.Write((UInt32)length);
                for (Int32 index = 0; index < length; index++)
                {
                    IBinaryWritable property = this.properties[index];
                    property.WriteTo(bw);
                }

                // This section holds constructors too, because both constructors add them to the
                // same list after the methods.
                length = this.methods.Count;
                bw.Write((UInt32)length);
                for (Int32 index = 0; index < length; index++)
                {
                    IBinaryWritable method = this.methods[index];
                    method.WriteTo(bw);
                }

                length = this.events.Count;
                bw.Write((UInt32)length);
                for (Int32 index = 0; index < length; index++)
                {
                    IBinaryWritable anEvent = this.events[index];
                    anEvent.WriteTo(bw);
                }

                length = this.propertiesIndexed.Count;
                bw.Write((UInt32)length);
                for (Int32 index = 0; index < length; index++)
                {
                    IBinaryWritable propertyIndexed = this.propertiesIndexed[index];
                    propertyIndexed.WriteTo(bw);
                }
            }
        }

        /// <summary>
        /// Writes a shorter record: full name, the caller's newFlags, then the stored flags and
        /// kind, with no name and no lists. A null writer gets nothing. newFlags is written as
        /// given and leaves this.flags unchanged.
        /// </summary>
        public void WriteHeader(BinaryWriter bw, UInt32 newFlags)
        {
            if (bw != null)
            {
                bw.Write(this.fullName);

                bw.Write(newFlags);

                bw.Write((UInt32)this.flags);

                bw.Write((Int16)this.type);
            }
        }

        #endregion Serialization Support

        #region Construction Support

        /// <summary>
        /// Every list starts empty and the names start as empty strings, so WriteTo never meets a
        /// null list, even when a constructor below stops early after an exception.
        /// </summary>
        public TypeNode()
        {
            this.fullName = String.Empty;
            this.name = String.Empty;
            this.baseTypes = new AttributeList();
            this.imports = new StringCollection();
            this.flags = EntryTraits.Unset;
            this.nested = new ClassCatalog();
            this.attributes = new AttributeList();
            this.methods = new AttributeList();
            this.fields = new AttributeList();
            this.properties = new AttributeList();
            this.events = new AttributeList();
            this.propertiesIndexed = new AttributeList();
        }

        /// <summary>
        /// Describes a live System.Type. Each reflection call that can fail sits in its own try
        /// block, so one failing section leaves the others to be filled. The outer handler catches
        /// anything else, and whatever was set before a failure stays. A null type leaves the node
        /// as the parameterless constructor made it.
        /// </summary>
        public TypeNode(Type type, ClassCatalog referencesTypes)
            : this()
        {
            try
            {
                if (type != null)
                {
                    this.fullName = type.FullName;
                    if (this.fullName.IndexOf('+') >= 0)
                        this.fullName = this.fullName.Replace("+", ".");

                    this.name = type.Name;

                    MethodInfo invokeMethod = null;
                    // The kind tests run in this order, so a delegate is recognized first, and an
                    // enum, which is also a value type, is kept out of Struct2 by the IsEnum
                    // check.
                    if (IsDelegate(type))
                    {
                        this.type = TypeKind.Delegate2;
                        // For a delegate only Invoke is recorded; the later member sections are
                        // skipped because they run only when the kind is not Delegate2.
                        invokeMethod = type.GetMethod("Invoke");

                        this.methods.Add(new MethodDescriptor(invokeMethod));
                    }
                    else if (type.IsInterface)
                        this.type = TypeKind.Interface2;
                    else if (type.IsValueType && !type.IsEnum)
                        this.type = TypeKind.Struct2;
                    else if (type.IsEnum)
                        this.type = TypeKind.Enum;
                    else
                        this.type = TypeKind.Class;

                    Object[] attributes = null;

                    try
                    {
                        // Passing false leaves out attributes inherited from base classes.
                        attributes = type.GetCustomAttributes(false);
                    }
                    catch (System.Exception) { }

                    if ((attributes != null) && (attributes.Length > 0))
                    {
                        // All attributes go into one SerializableList, which is the only entry in
                        // this.attributes at this point.
                        this.attributes.Add(new SerializableList(attributes));

                        // Only a plain class can become a Module; the loop stops at the first
                        // attribute whose ToString ends with the module attribute's full name.
                        if (this.type == TypeKind.Class)
                        {
                            for (Int32 index = attributes.Length, indexLocal = 0; indexLocal < index; indexLocal++)
                            {
                                if (attributes[indexLocal].ToString().EndsWith(StandardModuleAttributeName))
                                {
                                    this.type = TypeKind.Module;
                                    break;
                                }
                            }
                        }
                    }

                    // With no attributes found, a new list holding SerializableAttribute is
                    // created. Otherwise SerializableAttribute is appended as a value to the last
                    // list, which here is the one added just above, so the attributes section
                    // still holds a single list.
                    if (type.IsSerializable)
                    {
                        if (this.attributes.Count == 0)
                        {
                            this.attributes.Add(new SerializableList(new Object[] { typeof(SerializableAttribute) }));
                        }
                        else
                        {
                            SerializableValue serializableValue = new SerializableValue(typeof(SerializableAttribute));
                            SerializableList lastList = (SerializableList)this.attributes[this.attributes.Count - 1];
                            lastList.Items.Add(serializableValue);
                        }
                    }

                    // Rebuilt from Unset. Example: a static class, which is both abstract and
                    // sealed, gets Septenary, Senary and Octary, plus Secondary if it is public.
                    this.flags = EntryTraits.Unset;
                    // IsNotPublic is true only for a non-public type that is not nested, so a
                    // top-level internal type gets Quaternary here, while nested types are handled
                    // by the chain below.
                    if (type.IsNotPublic)
                        this.flags |= EntryTraits.Quaternary;
                    if (type.IsAbstract)
                        this.flags |= EntryTraits.Septenary;
                    if (type.IsSealed)
                        this.flags |= EntryTraits.Senary;
                    if (type.IsAbstract && type.IsSealed)
                        this.flags |= EntryTraits.Octary;

                    // Only one branch of this chain runs, taken in this order. A nested type
                    // visible to family or assembly (protected internal) gets both Tertiary and
                    // Quaternary, the bits the family and assembly branches set separately.
                    if (type.IsNestedPrivate)
                        this.flags |= EntryTraits.Quinary;
                    else if (type.IsNestedFamily)
                        this.flags |= EntryTraits.Tertiary;
                    else if (type.IsNestedPublic || type.IsPublic)
                        this.flags |= EntryTraits.Secondary;
                    else if (type.IsNestedAssembly)
                        this.flags |= EntryTraits.Quaternary;
                    else if (type.IsNestedFamANDAssem)
                        this.flags |= EntryTraits.Quindenary;
                    else if (type.IsNestedFamORAssem)
                    {
                        this.flags |= EntryTraits.Tertiary;
                        this.flags |= EntryTraits.Quaternary;
                    }

                    // Object has no base type and interfaces report a null BaseType, so neither
                    // gets a base entry.
                    Type baseType = type.BaseType;
                    if (baseType != null)
                        this.baseTypes.Add(new TypeNameNode(baseType));

                    // Delegates skip everything from here on, so their base types hold only the
                    // base class and their member lists only Invoke.
                    if (this.type != TypeKind.Delegate2)
                    {
                        Type[] interfaces = null;

                        try
                        {
                            // GetInterfaces also returns interfaces implemented through base
                            // classes, so those are added here as well.
                            interfaces = type.GetInterfaces();
                        }
                        catch (System.Exception) { }

                        if ((interfaces != null) && (interfaces.Length > 0))
                        {
                            for (Int32 index = interfaces.Length, indexLocal = 0; indexLocal < index; indexLocal++)
                            {
                                Type interfaceItem = interfaces[indexLocal];
                                this.baseTypes.Add(new TypeNameNode(interfaceItem));
                            }
                        }

                        Type[] nestedTypes = null;

                        try
                        {
                            nestedTypes = type.GetNestedTypes(allFlags);
                        }
                        catch (System.Exception) { }

                        if ((nestedTypes != null) && (nestedTypes.Length > 0))
                        {
                            for (Int32 index = nestedTypes.Length, indexLocal = 0; indexLocal < index; indexLocal++)
                            {
                                Type nestedType = nestedTypes[indexLocal];

                                // Only public nested types whose DeclaringType is this type are
                                // described. Each is built recursively with the same catalog, so a
                                // public type nested two levels deep is reached through its
                                // parent's node.
                                if (nestedType != null)
                                {
                                    if (nestedType.IsNestedPublic)
                                    {
                                        if (nestedType.DeclaringType == type)
                                        {
                                            TypeNode typeNode = new TypeNode(nestedType, referencesTypes);
                                            this.nested.Add(typeNode);

                                            // When given, the catalog also receives every
                                            // described nested node at any depth, giving callers a
                                            // flat collection next to the tree in this.nested.
                                            if (referencesTypes != null)
                                                referencesTypes.Add(typeNode);
                                        }
                                    }
                                }
                            }
                        }

                        try
                        {
                            // One try covers the whole loop, so an exception from one field ends
                            // field collection but keeps the fields already added.
                            foreach (FieldInfo field in type.GetFields(allFlags))
                            {
                                if (!field.IsSpecialName)
                                {
                                    FieldSnapshot fieldSnapshot = new FieldSnapshot(field);
                                    // A field is kept only when FieldSnapshot reports it as
                                    // neither virtual nor static and it is declared on this type
                                    // rather than inherited.
                                    if (!fieldSnapshot.IsVirtual() && (!fieldSnapshot.IsStatic()))
                                    {
                                        if (field.DeclaringType == type)
                                            this.fields.Add(fieldSnapshot);
                                    }
                                }
                            }
                        }
                        catch (System.Exception) { }

                        PropertyInfo[] properties = null;

                        try
                        {
                            properties = type.GetProperties(allFlags);
                        }
                        catch (System.Exception) { }

                        if ((properties != null) && (properties.Length > 0))
                        {
                            MemberInfo[] methodsAccessable = null;

                            try
                            {
                                // The returned members are never read; if GetMembers fails, the
                                // null result skips every property.
                                methodsAccessable = type.GetMembers();
                            }
                            catch (System.Exception) { }

                            if (methodsAccessable != null)
                            {
                                for (Int32 index = properties.Length, indexLocal = 0; indexLocal < index; indexLocal++)
                                {
                                    PropertyInfo property = properties[indexLocal];
                                    ParameterInfo[] parameters = null;

                                    try
                                    {
                                        parameters = property.GetIndexParameters();
                                    }
                                    catch (System.Exception) { }

                                    // A property with no index parameters, or whose parameters
                                    // could not be read, is treated as plain; otherwise it is
                                    // indexed.
                                    if ((parameters == null) || (parameters.Length == 0))
                                    {
                                        PropertyMetadata propertyMetadata = new PropertyMetadata(property);
                                        // Plain properties are kept only when PropertyMetadata
                                        // reports neither the setter flag nor the getter flag, and
                                        // the property is declared here.
                                        if (!propertyMetadata.IsSetterFlagSet() && (!propertyMetadata.IsGetterFlagSet()))
                                        {
                                            if (property.DeclaringType == type)
                                                this.properties.Add(propertyMetadata);
                                        }
                                    }
                                    else
                                    {
                                        PropertyDescriptor propertyDescriptor = new PropertyDescriptor(property);
                                        // Indexed properties use the same virtual, static and
                                        // declaring-type filter as fields and methods.
                                        if (!propertyDescriptor.IsVirtual() && (!propertyDescriptor.IsStatic()))
                                        {
                                            if (property.DeclaringType == type)
                                                this.propertiesIndexed.Add(propertyDescriptor);
                                        }
                                    }
                                }
                            }
                        }

                        MethodInfo[] methods = null;

                        try
                        {
                            methods = type.GetMethods(allFlags);
                        }
                        catch (System.Exception) { }

                        if ((methods != null) && (methods.Length > 0))
                        {
                            for (Int32 index = methods.Length, indexLocal = 0; indexLocal < index; indexLocal++)
                            {
                                MethodInfo method = methods[indexLocal];
                                // Special-name methods such as property and event accessors are
                                // skipped; properties and events are recorded in their own
                                // sections.
                                if (!method.IsSpecialName)
                                {
                                    MethodDescriptor methodDescriptor = new MethodDescriptor(method);
                                    if (!methodDescriptor.IsVirtual() && (!methodDescriptor.IsStatic()))
                                    {
                                        if (method.DeclaringType == type)
                                            this.methods.Add(methodDescriptor);
                                    }
                                }
                            }
                        }

                        ConstructorInfo[] constructors = null;

                        try
                        {
                            // Constructors are wrapped in MethodDescriptor, pass the same filter
                            // as methods and are appended to the methods list after them.
                            constructors = type.GetConstructors(allFlags);
                        }
                        catch (System.Exception) { }

                        if ((constructors != null) && (constructors.Length > 0))
                        {
                            for (Int32 index = constructors.Length, indexLocal = 0; indexLocal < index; indexLocal++)
                            {
                                ConstructorInfo constructor = constructors[indexLocal];
                                MethodDescriptor constructorDescriptor = new MethodDescriptor(constructor);
                                if (!constructorDescriptor.IsVirtual() && (!constructorDescriptor.IsStatic()))
                                {
                                    if (constructor.DeclaringType == type)
                                        this.methods.Add(constructorDescriptor);
                                }
                            }
                        }

                        EventInfo[] events = null;

                        try
                        {
                            events = type.GetEvents(allFlags);
                        }
                        catch (System.Exception) { }

                        if ((events != null) && (events.Length > 0))
                        {
                            for (Int32 index = events.Length, indexLocal = 0; indexLocal < index; indexLocal++)
                            {
                                EventInfo anEvent = events[indexLocal];
                                // Events follow the same pattern: special names are skipped, and
                                // only non-virtual, non-static events declared on this type are
                                // kept.
                                if (!anEvent.IsSpecialName)
                                {
                                    EventSnapshot eventSnapshot = new EventSnapshot(anEvent);
                                    if (!eventSnapshot.IsVirtual() && (!eventSnapshot.IsStatic()))
                                    {
                                        if (anEvent.DeclaringType == type)
                                            this.events.Add(eventSnapshot);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception) { }
        }

        /// <summary>
        /// Describes a type through ITypeInfo using the same section layout as the reflection
        /// constructor. Here member filters test the private and assembly access flags directly,
        /// and interface names are also collected into imports. As with the other constructor,
        /// exceptions are swallowed and whatever was filled before a failure stays.
        /// </summary>
        public TypeNode(ITypeInfo typeReference, ClassCatalog referencesTypes)
            : this()
        {
            try
            {
                if (typeReference != null)
                {
                    this.fullName = typeReference.FullName();
                    if (this.fullName.IndexOf('+') >= 0)
                        this.fullName = this.fullName.Replace("+", ".");

                    // name takes the namespace here, not the simple type name.
                    this.name = typeReference.Namespace();

                    IArchiveGroup invokeMethod = null;
                    if (IsDelegate(typeReference))
                    {
                        this.type = TypeKind.Delegate2;

                        invokeMethod = typeReference.GetMethod("Invoke");
                        this.methods.Add(new MethodDescriptor(invokeMethod));
                    }
                    else if (typeReference.IsInterface())
                        this.type = TypeKind.Interface2;
                    else if (typeReference.IsValueType() && !typeReference.IsEnum())
                        this.type = TypeKind.Struct2;
                    else if (typeReference.IsEnum())
                        this.type = TypeKind.Enum;
                    else
                        this.type = TypeKind.Class;

                    object[] attributes = null;

                    try
                    {
                        attributes = typeReference.GetValues();
                    }
                    catch (System.Exception) { }

                    if ((attributes != null) && (attributes.Length > 0))
                    {
                        this.attributes.Add(new SerializableList(attributes));

                        // Both suffix checks run whenever the kind was Class on entry to this
                        // block, so a type promoted to Module can still receive the extension bit.
                        if (this.type == TypeKind.Class)
                        {
                            Int32 length = attributes.Length;
                            for (Int32 indexLocal = 0; indexLocal < length; indexLocal++)
                            {
                                if (attributes[indexLocal].ToString().EndsWith(StandardModuleAttributeName))
                                {
                                    this.type = TypeKind.Module;
                                    break;
                                }
                            }

                            for (Int32 indexLocal = 0; indexLocal < length; indexLocal++)
                            {
                                // Unlike the module match above, this match ignores case; it stops
                                // at the first hit.
                                if (attributes[indexLocal].ToString().EndsWith(ExtensionAttributeName, StringComparison.OrdinalIgnoreCase))
                                {
                                    this.flags |= EntryTraits.Bit8388608;
                                    break;
                                }
                            }
                        }
                    }

                    // Same merge rule as the reflection constructor: a new list when none exists,
                    // otherwise an append to the last one.
                    if (typeReference.IsSerializable())
                    {
                        if (this.attributes.Count == 0)
                        {
                            this.attributes.Add(new SerializableList(new Object[] { typeof(SerializableAttribute) }));
                        }
                        else
                        {
                            SerializableValue serializableValue = new SerializableValue(typeof(SerializableAttribute));
                            SerializableList lastList = (SerializableList)this.attributes[this.attributes.Count - 1];
                            lastList.Items.Add(serializableValue);
                        }
                    }

                    // Flags are not reset here, so the Bit8388608 set by the extension check above
                    // survives as these bits are ORed in.
                    if (typeReference.IsNotPublic())
                        this.flags |= EntryTraits.Quaternary;
                    if (typeReference.IsAbstract())
                        this.flags |= EntryTraits.Septenary;
                    if (typeReference.IsSealed())
                        this.flags |= EntryTraits.Senary;
                    if (typeReference.IsAbstract() && typeReference.IsSealed())
                        this.flags |= EntryTraits.Octary;

                    if (typeReference.IsNestedPrivate())
                        this.flags |= EntryTraits.Quinary;
                    else if (typeReference.IsNestedFamily())
                        this.flags |= EntryTraits.Tertiary;
                    else if (typeReference.IsNestedPublic() || typeReference.IsPublic())
                        this.flags |= EntryTraits.Secondary;
                    else if (typeReference.IsNestedAssembly())
                        this.flags |= EntryTraits.Quaternary;
                    else if (typeReference.IsNestedFamANDAssem())
                        this.flags |= EntryTraits.Quindenary;
                    else if (typeReference.IsNestedFamORAssem())
                    {
                        this.flags |= EntryTraits.Tertiary;
                        this.flags |= EntryTraits.Quaternary;
                    }

                    // BaseType() is called twice, once for the test and once for the wrapper.
                    if (typeReference.BaseType() != null)
                        this.baseTypes.Add(new TypeNameNode(typeReference.BaseType()));

                    // This GetInterfaces call has no try of its own; an exception from it goes to
                    // the outer handler and leaves every later section empty.
                    ITypeInfo[] importedTypes = typeReference.GetInterfaces();
                    if (importedTypes != null)
                    {
                        for (Int32 index = importedTypes.Length, indexLocal = 0; indexLocal < index; indexLocal++)
                        {
                            // Dots replace '+' for nesting here too, so "Outer+IInner" becomes
                            // "Outer.IInner".
                            String importName = importedTypes[indexLocal].FullName();
                            if (importName.IndexOf('+') >= 0)
                                importName = importName.Replace("+", ".");

                            this.imports.Add(importName);
                        }
                    }

                    if (this.type != TypeKind.Delegate2)
                    {
                        // For non-delegates the interfaces are fetched again and added to
                        // baseTypes as TypeNameNode entries, so each interface appears both as an
                        // import name and as a base type.
                        ITypeInfo[] interfaces = null;

                        try
                        {
                            interfaces = typeReference.GetInterfaces();
                        }
                        catch (System.Exception) { }

                        if ((interfaces != null) && (interfaces.Length > 0))
                        {
                            for (Int32 index = interfaces.Length, indexLocal = 0; indexLocal < index; indexLocal++)
                            {
                                ITypeInfo interfaceItem = interfaces[indexLocal];
                                this.baseTypes.Add(new TypeNameNode(interfaceItem));
                            }
                        }

                        ITypeInfo[] nestedTypes = null;

                        try
                        {
                            nestedTypes = typeReference.GetNestedTypes();
                        }
                        catch (System.Exception) { }

                        if ((nestedTypes != null) && (nestedTypes.Length > 0))
                        {
                            for (Int32 index = nestedTypes.Length, indexLocal = 0; indexLocal < index; indexLocal++)
                            {
                                ITypeInfo nestedType = nestedTypes[indexLocal];

                                if (nestedType != null)
                                {
                                    if (nestedType.IsNestedPublic())
                                    {
                                        // A nested type is described only when it is public and
                                        // its Source() equals this typeReference by Object.Equals,
                                        // the counterpart of the DeclaringType test.
                                        if (Object.Equals(nestedType.Source(), typeReference))
                                        {
                                            TypeNode typeNode = new TypeNode(nestedType, referencesTypes);
                                            this.nested.Add(typeNode);

                                            if (referencesTypes != null)
                                                referencesTypes.Add(typeNode);
                                        }
                                    }
                                }
                            }
                        }

                        try
                        {
                            IFieldSource[] fields = typeReference.GetFields();
                            for (Int32 index = fields.Length, indexLocal = 0; indexLocal < index; indexLocal++)
                            {
                                IFieldSource field = fields[indexLocal];
                                // Fields with a runtime special name or the literal flag, and
                                // private or assembly-access fields, are left out; the rest are
                                // kept when declared on this type.
                                if (!field.HasRuntimeSpecialName() && (!field.HasLiteralFlag()) && (!field.HasPrivateAccess()) && (!field.HasAssemblyAccess()))
                                {
                                    if (Object.Equals(field.Source(), typeReference))
                                        this.fields.Add(new FieldSnapshot(field));
                                }
                            }
                        }
                        catch (System.Exception) { }

                        ICustomAttributes[] properties = null;

                        try
                        {
                            properties = typeReference.GetProperties();
                        }
                        catch (System.Exception) { }

                        if ((properties != null) && (properties.Length > 0))
                        {
                            for (Int32 index = properties.Length, indexLocal = 0; indexLocal < index; indexLocal++)
                            {
                                ICustomAttributes property = properties[indexLocal];
                                // The getter decides the property's access when there is one,
                                // otherwise the setter. A static, private or assembly accessor
                                // skips the property, while a property with neither accessor
                                // passes these checks.
                                IArchiveGroup accessor = (property.Getter() == null) ? property.Setter() : property.Getter();
                                if (accessor != null)
                                {
                                    if (accessor.IsStatic())
                                        continue;
                                    if (accessor.IsPrivate())
                                        continue;
                                    if (accessor.IsAssembly())
                                        continue;
                                }

                                if (Object.Equals(property.Source(), typeReference))
                                {
                                    IParameterInfo[] parameters = null;

                                    try
                                    {
                                        // A non-empty GetGenericArguments result sends the
                                        // property to propertiesIndexed; an empty, null or failed
                                        // result makes it a plain property.
                                        parameters = property.GetGenericArguments();
                                    }
                                    catch (System.Exception) { }

                                    if ((parameters == null) || (parameters.Length == 0))
                                        this.properties.Add(new PropertyMetadata(property));
                                    else
                                        this.propertiesIndexed.Add(new PropertyDescriptor(property));
                                }
                            }
                        }

                        IArchiveGroup[] methods = null;

                        try
                        {
                            methods = typeReference.GetMethods();
                        }
                        catch (System.Exception) { }

                        if ((methods != null) && (methods.Length > 0))
                        {
                            for (Int32 index = methods.Length, indexLocal = 0; indexLocal < index; indexLocal++)
                            {
                                IArchiveGroup method = methods[indexLocal];
                                // Methods are filtered on their own flags here rather than through
                                // MethodDescriptor: special-name, static, private and assembly
                                // methods are skipped.
                                if (!method.IsSpecialName() && (!method.IsStatic()) && (!method.IsPrivate()) && (!method.IsAssembly()))
                                {
                                    if (Object.Equals(method.Source(), typeReference))
                                        this.methods.Add(new MethodDescriptor(method));
                                }
                            }
                        }

                        IArchiveGroup[] constructors = null;

                        try
                        {
                            constructors = typeReference.GetConstructors();
                        }
                        catch (System.Exception) { }

                        if ((constructors != null) && (constructors.Length > 0))
                        {
                            for (Int32 index = constructors.Length, indexLocal = 0; indexLocal < index; indexLocal++)
                            {
                                IArchiveGroup constructor = constructors[indexLocal];
                                // Constructors use the same access filter without the special-name
                                // test and are added to the methods list.
                                if (!constructor.IsStatic() && (!constructor.IsPrivate()) && (!constructor.IsAssembly()))
                                {
                                    if (Object.Equals(constructor.Source(), typeReference))
                                        this.methods.Add(new MethodDescriptor(constructor));
                                }
                            }
                        }

                        IPropertySource[] events = null;

                        try
                        {
                            events = typeReference.GetEvents();
                        }
                        catch (System.Exception) { }

                        if ((events != null) && (events.Length > 0))
                        {
                            for (Int32 indexLocal = 0; indexLocal < events.Length; indexLocal++)
                            {
                                // Each raw event entry is wrapped in an IEventMember before the
                                // special-name, virtual, static and source checks.
                                IEventMember anEvent = new IEventMember(events[indexLocal]);
                                if (!anEvent.IsSpecialName)
                                {
                                    EventSnapshot eventSnapshot = new EventSnapshot(anEvent);
                                    if (!eventSnapshot.IsVirtual() && (!eventSnapshot.IsStatic()))
                                    {
                                        if (Object.Equals(anEvent.Source(), typeReference))
                                            this.events.Add(eventSnapshot);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception) { }
        }

        #endregion Construction Support

        /// <summary>
        /// True for types deriving from Delegate other than MulticastDelegate itself. Delegate is
        /// not a subclass of itself, so it gives false, as does null. A user delegate, which
        /// derives from MulticastDelegate, gives true.
        /// </summary>
        private static Boolean IsDelegate(Type type)
        {
            if (type != null)
            {
                if (type.IsSubclassOf(typeof(Delegate)))
                    return (type != typeof(MulticastDelegate));

                return false;
            }

            return false;
        }

        /// <summary>
        /// Accepts subclasses of either Delegate or MulticastDelegate and excludes
        /// System.MulticastDelegate by comparing its full name as text. Null gives false.
        /// </summary>
        private static Boolean IsDelegate(ITypeInfo typeReference)
        {
            if (typeReference != null)
            {
                if (typeReference.IsSubclassOf(typeof(Delegate)) || typeReference.IsSubclassOf(typeof(MulticastDelegate)))
                    return (typeReference.FullName() != "System.MulticastDelegate");

                return false;
            }

            return false;
        }
    }
}
