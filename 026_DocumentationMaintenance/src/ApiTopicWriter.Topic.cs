namespace DocumentationMaintenance
{
    using System;
    using System.Collections;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.Services;
    using TalreLio.Core.Utils;
    using TalreLio.GhostDoc;
    using System.Xml;

    internal partial class ApiTopicWriter : AbstractService
    {
        /// <summary>
        /// Writes one topic for a namespace, type, field, event, property or method. The first
        /// matching kind wins, in that order, and any other symbol writes nothing. Each topic
        /// starts with attributes on the caller's open element, then topicdata and apidata, then
        /// kind-specific elements.
        /// </summary>
        public void WriteTopic(Hashtable topics, IProject project, HelpFileNamingMethod namingMethod, object symbol, XmlWriter writer, bool detailed)
        {
            const byte ClassKind = 2;
            const byte DelegateKind = 3;
            const byte EnumKind = 5;
            const byte InterfaceKind = 7;
            const byte ModuleKind = 8;
            const byte StructKind = 10;
            const sbyte VoidSpecialType = 6;
            const int MaxPathLength = 260;

            var symbolType = SingletonHolder0193.GetRuntimeType(symbol);
            if (InstanceHolder0763.IsAssignableFrom(NamespaceReflection.NamespaceType(), symbolType))
            {
                var namespaceSymbol = symbol;
                // The global namespace is shown as "global" rather than its display text. Only the
                // displayed name changes; namespaceId is built from the symbol, so it is
                // unaffected.
                var namespaceName = HarborPulley.Equals2(InstanceHolder0463.ToText(namespaceSymbol), "<global namespace>") ?
                             "global" : InstanceHolder0463.ToText(namespaceSymbol);
                var namespaceId = StringConcatenator.Concat("N:", BuildFullName(namespaceSymbol));
                // The id attribute goes on the element the caller already has open, so it must be
                // written before the first WriteStart below. Once a child element is open, the
                // attribute would land on that child instead.
                InstanceHolder0252.WriteAttribute(writer, "id", namespaceId);
                XmlElementStarter.WriteStart(writer, "topicdata");
                InstanceHolder0252.WriteAttribute(writer, "group", "api");
                XmlEndElementWriter.WriteEnd(writer);
                XmlElementStarter.WriteStart(writer, "apidata");
                // "::" separators in the display name are rewritten as dots, so "A::B" is shown as
                // "A.B".
                InstanceHolder0252.WriteAttribute(writer, "name", StringReplacer.Replace(namespaceName, "::", "."));
                InstanceHolder0252.WriteAttribute(writer, "group", "namespace");
                XmlEndElementWriter.WriteEnd(writer);
                XmlElementStarter.WriteStart(writer, "elements");
                var namespaceMembers = SingletonHolder0544.Invoke(NamespaceReflection.GetMembersMethod(), namespaceSymbol, null) as IEnumerable;
                WriteElements(writer, FilterAndSortMembers(namespaceMembers));
                XmlEndElementWriter.WriteEnd(writer);
                XmlElementStarter.WriteStart(writer, "file");
                if (namingMethod == HelpFileNamingMethod.MemberName)
                {
                    // Topic files normally take their name from the fully qualified id. When root
                    // path plus "TalreLio.GhostDoc`XX\html\<name>.htm" would reach 260 characters,
                    // the name becomes a hash of the normalized id instead. For example, a
                    // 200-character root plus a 70-character tail gives 270, so the hashed name is
                    // used.
                    if (LumenMarker.GetLength(PathCombiner.Combine(
                                SingletonHolder0483.GetRootPath(), SingletonHolder0343.Format
                                    ("TalreLio.GhostDoc`XX\\html\\{0}.htm", ReflectionUtility.GetReflectionFileName(namespaceName))))
                                >= MaxPathLength)
                    {
                        var nameHash = GlyphMarker102.GetHash(SingletonHolder125.Normalize(namespaceId));
                        InstanceHolder0252.WriteAttribute(writer, "name", ReflectionUtility.GetReflectionFileName(InstanceHolder0653.ToText(ref nameHash)));
                    }
                    else
                    {
                        InstanceHolder0252.WriteAttribute(writer, "name", ReflectionUtility.GetReflectionFileName(namespaceId));
                    }
                }
                else
                {
                    // Every other naming method always uses the hashed name, whatever the path
                    // length. Both hashed branches must stay identical so a namespace gets the
                    // same file name either way.
                    var nameHash = GlyphMarker102.GetHash(SingletonHolder125.Normalize(namespaceId));
                    InstanceHolder0252.WriteAttribute(writer, "name", ReflectionUtility.GetReflectionFileName(InstanceHolder0653.ToText(ref nameHash)));
                }

                XmlEndElementWriter.WriteEnd(writer);
            }
            else if (InstanceHolder0763.IsAssignableFrom(TypeSymbolAccessor.TypeSymbolType(), symbolType))
            {
                var typeSymbol = symbol;
                var typeId = StringConcatenator.Concat("T:", BuildFullName(typeSymbol));
                InstanceHolder0252.WriteAttribute(writer, "id", typeId);
                XmlElementStarter.WriteStart(writer, "topicdata");
                InstanceHolder0252.WriteAttribute(writer, "group", "api");
                var typeKind = (byte)MemberInvoker.GetValue(TypeSymbolAccessor.TypeKindProperty(), typeSymbol, null);
                // Enums and delegates never get an allMembersTopicId. Their elements are written
                // further down, or they have none.
                if (typeKind != EnumKind && typeKind != DelegateKind)
                {
                    IEnumerable typeMembers = null;

                    if (InstanceHolder0763.IsAssignableFrom(
                            NamespaceOrTypeReflection.NamespaceOrTypeType(), SingletonHolder0193.GetRuntimeType(typeSymbol)))
                    {
                        typeMembers = SingletonHolder0544.Invoke(NamespaceOrTypeReflection.GetMembersMethod(), typeSymbol, null) as IEnumerable;
                    }

                    if (typeMembers != null)
                    {
                        // Member lists are sized through a reflected "Length" property, so
                        // GetMembers is expected to return an array. An empty array writes
                        // nothing.
                        if ((int)ReflectionUtility.GetProperty("Length", (object)typeMembers) > 0)
                        {
                            var documentedCount = 0;

                            // This only tests whether at least one field, event, property or
                            // method has elements. The loop stops at the first hit, so
                            // documentedCount is never more than 1.
                            foreach (var member in typeMembers)
                            {
                                var memberType = SingletonHolder0193.GetRuntimeType(member);

                                if (InstanceHolder0763.IsAssignableFrom(FieldSymbolAccessor.FieldSymbolType(), memberType)
                                        || InstanceHolder0763.IsAssignableFrom(EventSymbolAccessor.EventSymbolType(), memberType)
                                        || InstanceHolder0763.IsAssignableFrom(PropertySymbolAccessor.PropertySymbolType(), memberType)
                                        || InstanceHolder0763.IsAssignableFrom(MethodSymbolAccessor.MethodSymbolType(), memberType))
                                {
                                    if (HasElements(member))
                                    {
                                        documentedCount++;

                                        break;
                                    }
                                }
                            }

                            // The all-members topic id is "AllMembers." followed by the type id,
                            // for example "AllMembers.T:Ns.Foo".
                            if (documentedCount > 0)
                            {
                                InstanceHolder0252.WriteAttribute(writer, "allMembersTopicId",
                                    StringConcatenator.Concat("AllMembers.", typeId));
                            }
                        }
                    }
                }

                var typeName = (string)MemberInvoker.GetValue(SymbolReflection.NameProperty(), typeSymbol, null);
                XmlEndElementWriter.WriteEnd(writer);
                XmlElementStarter.WriteStart(writer, "apidata");
                // The generic arity suffix is dropped from the display name, so "List`1" becomes
                // "List". A name with no backtick, or one starting with it, is kept whole.
                InstanceHolder0252.WriteAttribute(writer, "name", SingletonHolder1163.IndexOfCharacter(typeName, '`')
                        <= 0 ? typeName : StringSlicer.Slice(typeName, 0, SingletonHolder1163.IndexOfCharacter(typeName, '`')));
                InstanceHolder0252.WriteAttribute(writer, "group", "type");

                if (typeKind == InterfaceKind)
                {
                    InstanceHolder0252.WriteAttribute(writer, "subgroup", "interface");
                }
                else if (typeKind == StructKind)
                {
                    InstanceHolder0252.WriteAttribute(writer, "subgroup", "structure");
                }
                else if (typeKind == EnumKind)
                {
                    InstanceHolder0252.WriteAttribute(writer, "subgroup", "enumeration");
                }
                else if (typeKind == DelegateKind)
                {
                    InstanceHolder0252.WriteAttribute(writer, "subgroup", "delegate");
                }
                else
                {
                    InstanceHolder0252.WriteAttribute(writer, "subgroup", "class");
                }

                XmlEndElementWriter.WriteEnd(writer);

                var isStatic = (bool)MemberInvoker.GetValue(SymbolReflection.IsStaticProperty(), typeSymbol, null);
                var isAbstract = (bool)MemberInvoker.GetValue(SymbolReflection.IsAbstractProperty(), typeSymbol, null);
                var isSealed = (bool)MemberInvoker.GetValue(SymbolReflection.IsSealedProperty(), typeSymbol, null);
                XmlElementStarter.WriteStart(writer, "typedata");
                var modifiers = GetMemberModifiers(
                            typeSymbol, (int)MemberInvoker.GetValue(SymbolReflection.DeclaredAccessibilityProperty(), typeSymbol, null));
                InstanceHolder0252.WriteAttribute(writer, "visibility", HelpTopicWriter.GetVisibilityName(modifiers));

                // Interfaces, modules and static types are all reported as abstract. Combined with
                // the sealed rule below, a static class gets both abstract and sealed.
                if (typeKind == InterfaceKind || typeKind == ModuleKind || isAbstract || isStatic)
                {
                    InstanceHolder0252.WriteAttribute(writer, "abstract", "true");
                }

                // Interfaces never get a sealed attribute. Structs, enums, delegates, modules,
                // sealed and static types all do.
                if (typeKind != InterfaceKind)
                {
                    if (typeKind == StructKind || typeKind == EnumKind || typeKind == DelegateKind || typeKind == ModuleKind
                            || isSealed || isStatic)
                    {
                        InstanceHolder0252.WriteAttribute(writer, "sealed", "true");
                    }
                }

                // Interfaces are always written as not serializable, without looking at their
                // attributes.
                if (typeKind == InterfaceKind)
                {
                    InstanceHolder0252.WriteAttribute(writer, "serializable", "false");
                }
                else
                {
                    InstanceHolder0252.WriteAttribute(writer, "serializable", ContainsAttributeValue(typeSymbol, "System.SerializableAttribute"));
                }

                // Only structs are reported with sequential layout; every other kind gets auto.
                // The format is always ansi.
                if (typeKind == StructKind)
                {
                    InstanceHolder0252.WriteAttribute(writer, "layout", "sequential");
                }
                else
                {
                    InstanceHolder0252.WriteAttribute(writer, "layout", "auto");
                }

                InstanceHolder0252.WriteAttribute(writer, "format", "ansi");
                XmlEndElementWriter.WriteEnd(writer); // typedata

                // After typedata, each kind writes different children. Enums list their fields,
                // delegates write templates, parameters and return, and other non-module types
                // write relations and templates. Modules write none of these.
                if (typeKind == EnumKind)
                {
                    IEnumerable enumMembers = null;

                    if (InstanceHolder0763.IsAssignableFrom(NamespaceOrTypeReflection.NamespaceOrTypeType(), SingletonHolder0193.GetRuntimeType(typeSymbol)))
                    {
                        enumMembers = SingletonHolder0544.Invoke(NamespaceOrTypeReflection.GetMembersMethod(), typeSymbol, null) as IEnumerable;
                    }

                    if (enumMembers != null)
                    {
                        if ((int)ReflectionUtility.GetProperty("Length", (object)enumMembers) > 0)
                        {
                            XmlElementStarter.WriteStart(writer, "elements");

                            foreach (var enumMember in enumMembers)
                            {
                                // Only enum fields that have elements are listed. Each one is
                                // written with an "F:" id built from the field's full name.
                                if (HasElements(enumMember))
                                {
                                    XmlElementStarter.WriteStart(writer, "element");
                                    InstanceHolder0252.WriteAttribute(writer, "api", StringConcatenator.Concat("F:", BuildFullName(enumMember)));
                                    XmlEndElementWriter.WriteEnd(writer);
                                }
                            }

                            XmlEndElementWriter.WriteEnd(writer);
                        }
                    }
                }
                else if (typeKind == DelegateKind)
                {
                    // Delegate details are read only when the symbol is a named type. Otherwise
                    // the delegate topic ends with its typedata.
                    if (InstanceHolder0763.IsAssignableFrom(NamedTypeReflection.NamedTypeType(), SingletonHolder0193.GetRuntimeType(typeSymbol)))
                    {
                        var delegateTypeParameters = MemberInvoker.GetValue(NamedTypeReflection.TypeParametersProperty(), typeSymbol, null) as IEnumerable;

                        if (delegateTypeParameters != null)
                        {
                            if ((int)ReflectionUtility.GetProperty("Length", (object)delegateTypeParameters) > 0)
                            {
                                XmlElementStarter.WriteStart(writer, "templates");
                                WriteGenericTemplates(namingMethod, delegateTypeParameters, writer, false);
                                XmlEndElementWriter.WriteEnd(writer); // templates
                            }
                        }

                        // The delegate's signature comes from its invoke method. A missing invoke
                        // method leaves out parameters and returns.
                        var invokeMethod = MemberInvoker.GetValue(NamedTypeReflection.DelegateInvokeMethodProperty(), typeSymbol, null);

                        if (invokeMethod != null)
                        {
                            var invokeParameters = MemberInvoker.GetValue(MethodSymbolAccessor.ParametersProperty(), invokeMethod, null) as IEnumerable;

                            if (invokeParameters != null)
                            {
                                WriteParameters(namingMethod, invokeParameters, writer);
                            }

                            var invokeReturnType = MemberInvoker.GetValue(MethodSymbolAccessor.ReturnTypeProperty(), invokeMethod, null);

                            if (invokeReturnType != null)
                            {
                                // A void return writes no returns element. The same rule is used
                                // for properties and methods.
                                if ((sbyte)MemberInvoker.GetValue(TypeSymbolAccessor.SpecialTypeProperty(), invokeReturnType, null) != VoidSpecialType)
                                {
                                    XmlElementStarter.WriteStart(writer, "returns");
                                    WriteTypeReference(writer, invokeReturnType, true);
                                    XmlEndElementWriter.WriteEnd(writer); // returns
                                }
                            }
                        }
                    }
                }
                else if (typeKind != ModuleKind)
                {
                    WriteTypeRelations(writer, typeSymbol, false);

                    if (InstanceHolder0763.IsAssignableFrom(
                            NamedTypeReflection.NamedTypeType(), SingletonHolder0193.GetRuntimeType(typeSymbol)))
                    {
                        var typeParameters = MemberInvoker.GetValue(NamedTypeReflection.TypeParametersProperty(), typeSymbol, null) as IEnumerable;

                        if (typeParameters != null)
                        {
                            if ((int)ReflectionUtility.GetProperty("Length", (object)typeParameters) > 0)
                            {
                                XmlElementStarter.WriteStart(writer, "templates");
                                // Only interfaces pass true for the last template flag; delegates
                                // and methods always pass false.
                                WriteGenericTemplates(namingMethod, typeParameters, writer, typeKind == InterfaceKind);
                                XmlEndElementWriter.WriteEnd(writer); // templates
                            }
                        }
                    }
                }

                // Container data is written last for types. Fields, events and properties do the
                // same after their own elements.
                WriteContainers(project, namingMethod, typeSymbol, writer, detailed, typeId);
            }
            else if (InstanceHolder0763.IsAssignableFrom(FieldSymbolAccessor.FieldSymbolType(), symbolType))
            {
                var fieldSymbol = symbol;
                var fieldId = StringConcatenator.Concat("F:", BuildFullName(fieldSymbol));
                var containingType = MemberInvoker.GetValue(SymbolReflection.ContainingTypeProperty(), fieldSymbol, null);
                // Enum members are decided by the kind of the containing type, not by the field
                // itself. They are then written as static and literal, and their return type is
                // the enum.
                var isEnumMember = (byte)MemberInvoker.GetValue(TypeSymbolAccessor.TypeKindProperty(), containingType, null) == EnumKind;
                InstanceHolder0252.WriteAttribute(writer, "id", fieldId);
                XmlElementStarter.WriteStart(writer, "topicdata");
                InstanceHolder0252.WriteAttribute(writer, "group", "api");
                XmlEndElementWriter.WriteEnd(writer);
                XmlElementStarter.WriteStart(writer, "apidata");
                InstanceHolder0252.WriteAttribute(writer, "name", (string)MemberInvoker.GetValue(SymbolReflection.NameProperty(), fieldSymbol, null));
                InstanceHolder0252.WriteAttribute(writer, "group", "member");
                InstanceHolder0252.WriteAttribute(writer, "subgroup", "field");
                XmlEndElementWriter.WriteEnd(writer);
                var isStatic = (bool)MemberInvoker.GetValue(SymbolReflection.IsStaticProperty(), fieldSymbol, null);
                XmlElementStarter.WriteStart(writer, "memberdata");
                var modifiers = GetMemberModifiers(fieldSymbol, (int)MemberInvoker.GetValue(SymbolReflection.DeclaredAccessibilityProperty(), fieldSymbol, null));
                InstanceHolder0252.WriteAttribute(writer, "visibility", HelpTopicWriter.GetVisibilityName(modifiers));

                // Enum members, constants and static fields all get static="true". An enum member
                // counts even though it is neither const nor static here.
                if (isEnumMember || (bool)MemberInvoker.GetValue(FieldSymbolAccessor.IsConstProperty(), fieldSymbol, null)
                        || isStatic)
                {
                    InstanceHolder0252.WriteAttribute(writer, "static", "true");
                }

                XmlEndElementWriter.WriteEnd(writer);
                XmlElementStarter.WriteStart(writer, "fielddata");
                InstanceHolder0252.WriteAttribute(writer, "literal",
                                                  isEnumMember || (bool)MemberInvoker.GetValue(FieldSymbolAccessor.IsConstProperty(), fieldSymbol, null)
                                                  ? "true" : "false");
                var isReadOnly = (bool)MemberInvoker.GetValue(FieldSymbolAccessor.IsReadOnlyProperty(), fieldSymbol, null);
                InstanceHolder0252.WriteAttribute(writer, "initonly", SingletonHolder0442.ToText(ref isReadOnly));
                // The serialized value comes from checking that NonSerializedAttribute is absent,
                // the opposite of the Serializable check used for types.
                InstanceHolder0252.WriteAttribute(writer, "serialized", MatchesNoAttributeValue(fieldSymbol, "System.NonSerializedAttribute"));
                XmlEndElementWriter.WriteEnd(writer);

                if (isEnumMember)
                {
                    XmlElementStarter.WriteStart(writer, "returns");
                    XmlElementStarter.WriteStart(writer, "type");
                    InstanceHolder0252.WriteAttribute(writer, "api", StringConcatenator.Concat("T:", BuildFullName(containingType)));
                    // An enum member's return type points back at its own enum with ref="false".
                    // Ordinary fields use WriteTypeReference instead.
                    InstanceHolder0252.WriteAttribute(writer, "ref", "false");
                    XmlEndElementWriter.WriteEnd(writer); // type
                    XmlEndElementWriter.WriteEnd(writer); // returns
                }
                else
                {
                    var fieldType = MemberInvoker.GetValue(FieldSymbolAccessor.FieldTypeProperty(), fieldSymbol, null);

                    if (fieldType != null)
                    {
                        XmlElementStarter.WriteStart(writer, "returns");
                        WriteTypeReference(writer, fieldType, true);
                        XmlEndElementWriter.WriteEnd(writer);
                    }
                }

                // Enum members get an empty value element; no actual value is written.
                if (isEnumMember)
                {
                    XmlElementStarter.WriteStart(writer, "value");
                    XmlEndElementWriter.WriteEnd(writer);
                }

                WriteContainers(project, namingMethod, fieldSymbol, writer, detailed, fieldId);
            }
            else if (InstanceHolder0763.IsAssignableFrom(EventSymbolAccessor.EventSymbolType(), symbolType))
            {
                var eventSymbol = symbol;
                var eventName = (string)MemberInvoker.GetValue(SymbolReflection.NameProperty(), eventSymbol, null);
                var eventId = StringConcatenator.Concat("E:", BuildFullName(eventSymbol));
                var containingType = MemberInvoker.GetValue(SymbolReflection.ContainingTypeProperty(), eventSymbol, null);
                // Interface events are reported as abstract and virtual, whatever their own flags
                // say. Properties and methods follow the same rule.
                var isInterfaceMember = (byte)MemberInvoker.GetValue(TypeSymbolAccessor.TypeKindProperty(), containingType, null) == InterfaceKind;
                InstanceHolder0252.WriteAttribute(writer, "id", eventId);
                XmlElementStarter.WriteStart(writer, "topicdata");
                InstanceHolder0252.WriteAttribute(writer, "group", "api");
                XmlEndElementWriter.WriteEnd(writer);
                XmlElementStarter.WriteStart(writer, "apidata");
                InstanceHolder0252.WriteAttribute(writer, "name", eventName);
                InstanceHolder0252.WriteAttribute(writer, "group", "member");
                InstanceHolder0252.WriteAttribute(writer, "subgroup", "event");
                XmlEndElementWriter.WriteEnd(writer);

                var isStatic = (bool)MemberInvoker.GetValue(SymbolReflection.IsStaticProperty(), eventSymbol, null);
                var isAbstract = (bool)MemberInvoker.GetValue(SymbolReflection.IsAbstractProperty(), eventSymbol, null);
                var isVirtual = (bool)MemberInvoker.GetValue(SymbolReflection.IsVirtualProperty(), eventSymbol, null);
                XmlElementStarter.WriteStart(writer, "memberdata");
                var modifiers = GetMemberModifiers(
                             eventSymbol,
                             (int)MemberInvoker.GetValue(SymbolReflection.DeclaredAccessibilityProperty(), eventSymbol, null));
                InstanceHolder0252.WriteAttribute(writer, "visibility", HelpTopicWriter.GetVisibilityName(modifiers));

                if (isStatic)
                {
                    InstanceHolder0252.WriteAttribute(writer, "static", "true");
                }

                XmlEndElementWriter.WriteEnd(writer);
                XmlElementStarter.WriteStart(writer, "proceduredata");

                if (isAbstract || isInterfaceMember)
                {
                    InstanceHolder0252.WriteAttribute(writer, "abstract", "true");
                }

                InstanceHolder0252.WriteAttribute(writer, "virtual",
                                                  isVirtual || isInterfaceMember ? "true" : "false");
                XmlEndElementWriter.WriteEnd(writer);
                XmlElementStarter.WriteStart(writer, "eventdata");
                var addMethod = MemberInvoker.GetValue(EventSymbolAccessor.AddMethodProperty(), eventSymbol, null);
                var removeMethod = MemberInvoker.GetValue(EventSymbolAccessor.RemoveMethodProperty(), eventSymbol, null);

                // When neither accessor is present, both add and remove are still written as true.
                // Otherwise each flag is written only when its accessor exists.
                if (addMethod == null && removeMethod == null)
                {
                    InstanceHolder0252.WriteAttribute(writer, "add", "true");
                    InstanceHolder0252.WriteAttribute(writer, "remove", "true");
                }
                else
                {
                    if (addMethod != null)
                    {
                        InstanceHolder0252.WriteAttribute(writer, "add", "true");
                    }

                    if (removeMethod != null)
                    {
                        InstanceHolder0252.WriteAttribute(writer, "remove", "true");
                    }
                }

                XmlEndElementWriter.WriteEnd(writer);
                XmlElementStarter.WriteStart(writer, "adder");
                // Adder and remover names are derived from the event name ("Changed" becomes
                // "add_Changed" and "remove_Changed"), not read from the accessor symbols.
                InstanceHolder0252.WriteAttribute(writer, "name", StringConcatenator.Concat("add_", eventName));
                XmlEndElementWriter.WriteEnd(writer);
                XmlElementStarter.WriteStart(writer, "remover");
                InstanceHolder0252.WriteAttribute(writer, "name", StringConcatenator.Concat("remove_", eventName));
                XmlEndElementWriter.WriteEnd(writer);
                XmlElementStarter.WriteStart(writer, "eventhandler");
                var eventType = MemberInvoker.GetValue(EventSymbolAccessor.EventTypeProperty(), eventSymbol, null);

                if (eventType != null)
                {
                    WriteTypeReference(writer, eventType, true);
                }
                else
                {
                    XmlElementStarter.WriteStart(writer, "type");
                    InstanceHolder0252.WriteAttribute(writer, "api", StringConcatenator.Concat(BuildFullName(eventSymbol), "EventHandler"));
                    InstanceHolder0252.WriteAttribute(writer, "ref", "true");
                    XmlEndElementWriter.WriteEnd(writer); // type
                }

                XmlEndElementWriter.WriteEnd(writer); // eventhandler
                WriteContainers(project, namingMethod, eventSymbol, writer, detailed, eventId);
            }
            else if (InstanceHolder0763.IsAssignableFrom(PropertySymbolAccessor.PropertySymbolType(), symbolType))
            {
                var propertySymbol = symbol;
                var propertyName = (string)MemberInvoker.GetValue(SymbolReflection.NameProperty(), propertySymbol, null);

                // The id comes from the symbol, so renaming indexers to "Item" on the next lines
                // changes only the displayed and accessor names.
                var propertyId = StringConcatenator.Concat("P:", BuildFullName(propertySymbol));
                var isIndexer = (bool)MemberInvoker.GetValue(PropertySymbolAccessor.IsIndexerProperty(), propertySymbol, null);
                // Indexers are always named "Item". Their accessors are therefore "get_Item" and
                // "set_Item", and they are marked as the default member.
                propertyName = isIndexer ? "Item" : propertyName;
                var containingType = MemberInvoker.GetValue(SymbolReflection.ContainingTypeProperty(), propertySymbol, null);
                var isInterfaceMember = (byte)MemberInvoker.GetValue(TypeSymbolAccessor.TypeKindProperty(), containingType, null) == InterfaceKind;
                InstanceHolder0252.WriteAttribute(writer, "id", propertyId);
                XmlElementStarter.WriteStart(writer, "topicdata");
                InstanceHolder0252.WriteAttribute(writer, "group", "api");
                XmlEndElementWriter.WriteEnd(writer);
                XmlElementStarter.WriteStart(writer, "apidata");
                InstanceHolder0252.WriteAttribute(writer, "name", propertyName);
                InstanceHolder0252.WriteAttribute(writer, "group", "member");
                InstanceHolder0252.WriteAttribute(writer, "subgroup", "property");
                XmlEndElementWriter.WriteEnd(writer);

                var isStatic = (bool)MemberInvoker.GetValue(SymbolReflection.IsStaticProperty(), propertySymbol, null);
                var isAbstract = (bool)MemberInvoker.GetValue(SymbolReflection.IsAbstractProperty(), propertySymbol, null);
                var isVirtual = (bool)MemberInvoker.GetValue(SymbolReflection.IsVirtualProperty(), propertySymbol, null);
                XmlElementStarter.WriteStart(writer, "memberdata");
                var modifiers = GetMemberModifiers(
                             propertySymbol,
                             (int)MemberInvoker.GetValue(SymbolReflection.DeclaredAccessibilityProperty(), propertySymbol, null));
                InstanceHolder0252.WriteAttribute(writer, "visibility", HelpTopicWriter.GetVisibilityName(modifiers));

                if (isStatic)
                {
                    InstanceHolder0252.WriteAttribute(writer, "static", "true");
                }

                if (isIndexer)
                {
                    InstanceHolder0252.WriteAttribute(writer, "default", "true");
                }

                XmlEndElementWriter.WriteEnd(writer);
                XmlElementStarter.WriteStart(writer, "proceduredata");

                if (isAbstract || isInterfaceMember)
                {
                    InstanceHolder0252.WriteAttribute(writer, "abstract", "true");
                }

                InstanceHolder0252.WriteAttribute(writer, "virtual",
                                                  isVirtual || isInterfaceMember ? "true" : "false");
                XmlEndElementWriter.WriteEnd(writer);

                // Get and set flags come only from the preferred accessor result. Missing get or
                // set elements mean that result did not include that side.
                var accessors = GetPreferredAccessor(propertySymbol);
                var hasGetter = accessors == Accessors.Get || accessors == Accessors.GetAndSet;
                var hasSetter = accessors == Accessors.Set || accessors == Accessors.GetAndSet;
                XmlElementStarter.WriteStart(writer, "propertydata");

                if (hasGetter)
                {
                    InstanceHolder0252.WriteAttribute(writer, "get", "true");
                }

                if (hasSetter)
                {
                    InstanceHolder0252.WriteAttribute(writer, "set", "true");
                }

                XmlEndElementWriter.WriteEnd(writer);

                if (hasGetter)
                {
                    XmlElementStarter.WriteStart(writer, "getter");
                    InstanceHolder0252.WriteAttribute(writer, "name", StringConcatenator.Concat("get_", propertyName));
                    XmlEndElementWriter.WriteEnd(writer); // getter
                }

                if (hasSetter)
                {
                    XmlElementStarter.WriteStart(writer, "setter");
                    InstanceHolder0252.WriteAttribute(writer, "name", StringConcatenator.Concat("set_", propertyName));
                    XmlEndElementWriter.WriteEnd(writer); // setter
                }

                // For an ordinary property this parameter list is expected to be empty. Indexers
                // write their index parameters here.
                var propertyParameters = MemberInvoker.GetValue(PropertySymbolAccessor.ParametersProperty(), propertySymbol, null) as IEnumerable;

                if (propertyParameters != null)
                {
                    WriteParameters(namingMethod, propertyParameters, writer);
                }

                var propertyType = MemberInvoker.GetValue(PropertySymbolAccessor.PropertyTypeProperty(), propertySymbol, null);

                if (propertyType != null)
                {
                    if ((sbyte)MemberInvoker.GetValue(TypeSymbolAccessor.SpecialTypeProperty(), propertyType, null) != VoidSpecialType)
                    {
                        XmlElementStarter.WriteStart(writer, "returns");
                        WriteTypeReference(writer, propertyType, true);
                        XmlEndElementWriter.WriteEnd(writer); // returns
                    }
                }

                WriteContainers(project, namingMethod, propertySymbol, writer, detailed, propertyId);
            }
            else if (InstanceHolder0763.IsAssignableFrom(MethodSymbolAccessor.MethodSymbolType(),
                                                         symbolType))
            {
                var methodSymbol = symbol;
                var methodName = (string)MemberInvoker.GetValue(SymbolReflection.NameProperty(), methodSymbol, null);

                // For symbols that pass HasItems, the name is cut after the last dot, so
                // "Ns.IFoo.Bar" becomes "Bar". The same test writes eiiName and eii="true" below.
                if (HasItems(methodSymbol))
                {
                    if (SingletonHolder1163.IndexOfCharacter(methodName, '.') > 0)
                    {
                        methodName = SingletonHolder0873.Tail(methodName, methodName.LastIndexOf('.') + 1);
                    }
                }

                var methodId = StringConcatenator.Concat("M:", BuildFullName(methodSymbol));
                var containingType = MemberInvoker.GetValue(SymbolReflection.ContainingTypeProperty(), methodSymbol, null);
                var containingKind = (byte)MemberInvoker.GetValue(TypeSymbolAccessor.TypeKindProperty(), containingType, null);
                var isInterfaceMember = containingKind == InterfaceKind;
                var isConstructor = false;
                var isDestructor = false;
                var isOperator = false;
                var methodKind = (int)MemberInvoker.GetValue(MethodSymbolAccessor.MethodKindProperty(), methodSymbol, null);

                // The reflected method kind decides the flags: 1 is a constructor, 2 or 9 an
                // operator, 4 a destructor. Every other kind is an ordinary method.
                if (methodKind == 1)
                {
                    isConstructor = true;
                }
                else if (methodKind == 2 || methodKind == 9)
                {
                    isOperator = true;

                    if (methodName != null)
                    {
                        // Operator names lose the "op_" prefix and anything from the first "(" on,
                        // so "op_Addition" becomes "Addition". Names of three characters or fewer,
                        // or without the prefix, are left as they are.
                        if (LumenMarker.GetLength(methodName) > 2)
                        {
                            if (InstanceHolder532.StartsWith(methodName, "op_"))
                            {
                                var operatorName = SingletonHolder0873.Tail(methodName, 3);

                                if (SingletonHolder1163.IndexOfCharacter(operatorName, '(') > 0)
                                {
                                    operatorName = StringSlicer.Slice(operatorName, 0, SingletonHolder1163.IndexOfCharacter(operatorName, '('));
                                }

                                methodName = operatorName;
                            }
                        }
                    }
                }
                else if (methodKind == 4)
                {
                    isDestructor = true;
                }

                InstanceHolder0252.WriteAttribute(writer, "id", methodId);
                XmlElementStarter.WriteStart(writer, "topicdata");
                InstanceHolder0252.WriteAttribute(writer, "group", "api");

                if (HasItems(methodSymbol))
                {
                    // eiiName is the trimmed method name with a leading dot, for example ".Bar".
                    InstanceHolder0252.WriteAttribute(writer, "eiiName",
                                                      StringConcatenator.Concat(".", methodName));
                }

                XmlEndElementWriter.WriteEnd(writer);
                XmlElementStarter.WriteStart(writer, "apidata");

                // Constructors are always named ".ctor" in apidata. Other names lose their generic
                // arity suffix, so "Map`2" becomes "Map", and a null name is written as is.
                if (isConstructor && !isDestructor)
                {
                    InstanceHolder0252.WriteAttribute(writer, "name", ".ctor");
                }
                else
                {
                    InstanceHolder0252.WriteAttribute(writer, "name",
                                                      methodName != null
                                                      ? (SingletonHolder1163.IndexOfCharacter(methodName, '`') > 0
                                                             ? StringSlicer.Slice(
                                                                   methodName, 0, SingletonHolder1163.IndexOfCharacter(methodName, '`'))
                                                             : methodName)
                                                      : methodName);
                }

                InstanceHolder0252.WriteAttribute(writer, "group", "member");

                if (isConstructor && !isDestructor)
                {
                    InstanceHolder0252.WriteAttribute(writer, "subgroup", "constructor");
                }
                else if (isOperator)
                {
                    InstanceHolder0252.WriteAttribute(writer, "subgroup", "method");
                    InstanceHolder0252.WriteAttribute(writer, "subsubgroup", "operator");
                }
                else if (isDestructor)
                {
                    InstanceHolder0252.WriteAttribute(writer, "subgroup", "method");
                }
                else
                {
                    InstanceHolder0252.WriteAttribute(writer, "subgroup", "method");
                }

                XmlEndElementWriter.WriteEnd(writer);

                var isStatic = (bool)MemberInvoker.GetValue(SymbolReflection.IsStaticProperty(), methodSymbol, null);
                var isAbstract = (bool)MemberInvoker.GetValue(SymbolReflection.IsAbstractProperty(), methodSymbol, null);
                var isVirtual = (bool)MemberInvoker.GetValue(SymbolReflection.IsVirtualProperty(), methodSymbol, null);
                XmlElementStarter.WriteStart(writer, "memberdata");
                var modifiers = GetMemberModifiers(
                             methodSymbol,
                             (int)MemberInvoker.GetValue(SymbolReflection.DeclaredAccessibilityProperty(), methodSymbol, null));
                InstanceHolder0252.WriteAttribute(writer, "visibility", HelpTopicWriter.GetVisibilityName(modifiers));

                if (isStatic)
                {
                    InstanceHolder0252.WriteAttribute(writer, "static", "true");
                }

                // Constructors and operators are marked special. Destructors are not.
                if (isConstructor || isOperator)
                {
                    InstanceHolder0252.WriteAttribute(writer, "special", "true");
                }

                // Overload ids are only produced for members of classes, interfaces, structs and
                // modules, and never for kind 4. The by-name lookup uses methodName as adjusted
                // above.
                if (containingKind == ClassKind || containingKind == InterfaceKind || containingKind == StructKind || containingKind == ModuleKind)
                {
                    if (methodKind != 4)
                    {
                        var sameNamedMembers = SingletonHolder0544.Invoke(
                                 NamespaceOrTypeReflection.GetMembersByNameMethod(),
                                 containingType, new object[] { methodName }) as IEnumerable;

                        if (sameNamedMembers != null)
                        {
                            // Two or more members with the same name give an overload id like
                            // "Overload:Ns.Foo.Bar". Constructors use "#ctor" in place of the
                            // name, and a generic arity suffix is trimmed.
                            if ((int)ReflectionUtility.GetProperty("Length", (object)sameNamedMembers) > 1)
                            {
                                InstanceHolder0252.WriteAttribute(writer, "overload",
                                                                  Marker053.Concat("Overload:", BuildFullName(containingType), ".",
                                                                                   methodKind != 1
                                                                                   ? (SingletonHolder1163.IndexOfCharacter(methodName, '`') <= 0
                                                                                          ? methodName
                                                                                          : StringSlicer.Slice(methodName, 0, SingletonHolder1163.IndexOfCharacter(methodName, '`')))
                                                                                   : "#ctor"));
                            }
                        }
                    }
                }

                XmlEndElementWriter.WriteEnd(writer);
                XmlElementStarter.WriteStart(writer, "proceduredata");

                if (isAbstract || isInterfaceMember)
                {
                    InstanceHolder0252.WriteAttribute(writer, "abstract", "true");
                }

                InstanceHolder0252.WriteAttribute(writer, "virtual",
                                                  isVirtual || isInterfaceMember ? "true" : "false");

                if (HasItems(methodSymbol))
                {
                    InstanceHolder0252.WriteAttribute(writer, "eii", "true");
                }

                XmlEndElementWriter.WriteEnd(writer);
                var methodTypeParameters = MemberInvoker.GetValue(MethodSymbolAccessor.TypeParametersProperty(), methodSymbol, null) as IEnumerable;

                if (methodTypeParameters != null)
                {
                    if ((int)ReflectionUtility.GetProperty("Length", (object)methodTypeParameters) > 0)
                    {
                        XmlElementStarter.WriteStart(writer, "templates");
                        WriteGenericTemplates(namingMethod, methodTypeParameters, writer, false);
                        XmlEndElementWriter.WriteEnd(writer); // templates
                    }
                }

                var methodParameters = MemberInvoker.GetValue(MethodSymbolAccessor.ParametersProperty(), methodSymbol, null) as IEnumerable;

                if (methodParameters != null)
                {
                    WriteParameters(namingMethod, methodParameters, writer);
                }

                var returnType = MemberInvoker.GetValue(MethodSymbolAccessor.ReturnTypeProperty(), methodSymbol, null);

                if (returnType != null)
                {
                    if ((sbyte)MemberInvoker.GetValue(TypeSymbolAccessor.SpecialTypeProperty(), returnType, null) != VoidSpecialType)
                    {
                        XmlElementStarter.WriteStart(writer, "returns");
                        WriteTypeReference(writer, returnType, true);
                        XmlEndElementWriter.WriteEnd(writer); // returns
                    }
                }

                // HasItems must report true and also return a non-null list before any implements
                // element is written. An empty list still writes an empty implements.
                if (HasItems(methodSymbol, out var implementedMembers))
                {
                    if (implementedMembers != null)
                    {
                        XmlElementStarter.WriteStart(writer, "implements");

                        foreach (var implementedMember in implementedMembers)
                        {
                            XmlElementStarter.WriteStart(writer, "member");
                            // Every implemented member is written with an "M:" prefix, and its
                            // containing type, when known, as a referenced "T:" type.
                            InstanceHolder0252.WriteAttribute(writer, "api", StringConcatenator.Concat("M:", BuildFullName(implementedMember)));
                            var implementedType = MemberInvoker.GetValue(SymbolReflection.ContainingTypeProperty(), implementedMember, null);

                            if (implementedType != null)
                            {
                                XmlElementStarter.WriteStart(writer, "type");
                                InstanceHolder0252.WriteAttribute(writer, "api", StringConcatenator.Concat("T:", BuildFullName(implementedType)));
                                InstanceHolder0252.WriteAttribute(writer, "ref", "true");
                                XmlEndElementWriter.WriteEnd(writer); // type
                            }

                            XmlEndElementWriter.WriteEnd(writer); // member
                        }

                        XmlEndElementWriter.WriteEnd(writer); // implements
                    }
                }

                // Methods finish through WriteMethodMember, which is also given the topics table.
                // The other symbol kinds finish through WriteContainers.
                WriteMethodMember(topics, project, namingMethod, methodSymbol, writer, detailed);
            }
        }
    }
}
