/*
 * Writes the body of one API reference topic to an XmlWriter for a symbol that arrives only as an
 * object, reading every property of it through reflection accessor helpers. WriteTopic tests the
 * symbol's runtime type against namespace, type, field, event, property and method symbol types in
 * that order, and it takes the first branch that matches; a symbol that matches none of them
 * produces no output. Each branch writes an id attribute on the element the caller already has
 * open. It then writes topicdata and apidata children, followed by kind-specific data such as
 * memberdata, templates, parameters and returns. The type, field, event and property branches
 * finish with WriteContainers, while methods finish with WriteMethodMember, which is the only call
 * that receives the topics table.
 */
using System.IO;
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
        /// The caller must have an element start tag open with no content written yet, because each
        /// branch begins with WriteAttributeString("id") on that element. The method never closes
        /// that outer element; only the children it opens itself are closed here.
        /// </summary>
        public void WriteTopic(Hashtable topics, IProject project, HelpFileNamingMethod namingMethod, object symbol, XmlWriter writer, bool detailed)
        {
            // These kind values are compared against the TypeKind read from symbols. A kind not
            // listed here falls into the default paths below, for example subgroup "class" and no
            // extra type data.
            const byte ClassKind = 2;
            const byte DelegateKind = 3;
            const byte EnumKind = 5;
            const byte InterfaceKind = 7;
            const byte ModuleKind = 8;
            const byte StructKind = 10;
            // This value is compared with the SpecialType of return and property types, so that no
            // returns element is written for them.
            const sbyte VoidSpecialType = 6;
            // The threshold is inclusive: a combined path of exactly 260 characters already
            // switches to the hashed file name.
            const int MaxPathLength = 260;

            var symbolType = symbol.GetType();
            // The symbol is checked against the namespace symbol type first, so a symbol type that
            // also passes a later test is still treated as a namespace.
            if (NamespaceReflection.NamespaceType().IsAssignableFrom(symbolType))
            {
                var namespaceSymbol = symbol;
                // The global namespace is shown with the name "global" in apidata, while its id
                // still comes from BuildFullName.
                var namespaceName = string.Equals(namespaceSymbol.ToString(), "<global namespace>") ?
                             "global" : namespaceSymbol.ToString();
                // The "N:" prefix marks the id as a namespace id. The same string later feeds the
                // file name, either directly or through its hash.
                var namespaceId = StringConcatenator.Concat("N:", BuildFullName(namespaceSymbol));
                writer.WriteAttributeString("id", namespaceId);
                writer.WriteStartElement("topicdata");
                writer.WriteAttributeString("group", "api");
                writer.WriteEndElement();
                writer.WriteStartElement("apidata");
                // Turns "::" separators into dots, so "A::B" is written as the name "A.B".
                writer.WriteAttributeString("name", namespaceName.Replace("::", "."));
                writer.WriteAttributeString("group", "namespace");
                writer.WriteEndElement();
                writer.WriteStartElement("elements");
                // GetMembers is invoked through reflection, and the "as" cast yields null when the
                // result is not enumerable. FilterAndSortMembers decides which members are listed
                // and in what order.
                var namespaceMembers = NamespaceReflection.GetMembersMethod().Invoke(namespaceSymbol, null) as IEnumerable;
                WriteElements(writer, FilterAndSortMembers(namespaceMembers));
                writer.WriteEndElement();
                writer.WriteStartElement("file");
                // Only the MemberName mode can produce a readable file name. Every other naming
                // method takes the else branch and always uses the hash.
                if (namingMethod == HelpFileNamingMethod.MemberName)
                {
                    // Topic files normally take their name from the fully qualified id. When root
                    // path plus "TalreLio.GhostDoc`XX\html\<name>.htm" would reach 260 characters,
                    // the name becomes a hash of the normalized id instead. For example, a
                    // 200-character root plus a 70-character tail gives 270, so the hashed name is
                    // used.
                    if (Path.Combine(ProgramFolder.GetRootPath(), string.Format
                                    ("TalreLio.GhostDoc`XX\\html\\{0}.htm", ReflectionUtility.GetReflectionFileName(namespaceName))).Length
                                >= MaxPathLength)
                    {
                        // The id is Unicode-normalized before hashing, so equivalent forms of the
                        // same id give the same number. The number is written as a decimal string,
                        // which may start with a minus sign.
                        var nameHash = namespaceId.Normalize().GetHashCode();
                        writer.WriteAttributeString("name", ReflectionUtility.GetReflectionFileName(nameHash.ToString()));
                    }
                    else
                    {
                        // The full id, including its "N:" prefix, is passed to
                        // GetReflectionFileName here, not the display name that was used for the
                        // length check.
                        writer.WriteAttributeString("name", ReflectionUtility.GetReflectionFileName(namespaceId));
                    }
                }
                else
                {
                    // This uses the same hashing as the long-path case above, so a given id yields
                    // the same hashed file name in both places.
                    var nameHash = namespaceId.Normalize().GetHashCode();
                    writer.WriteAttributeString("name", ReflectionUtility.GetReflectionFileName(nameHash.ToString()));
                }

                // This closes only the file element; the element the caller opened stays open.
                writer.WriteEndElement();
            }
            else if (TypeSymbolAccessor.TypeSymbolType().IsAssignableFrom(symbolType))
            {
                var typeSymbol = symbol;
                // The "T:" id is reused for the allMembersTopicId attribute and is passed to
                // WriteContainers at the end of this branch.
                var typeId = StringConcatenator.Concat("T:", BuildFullName(typeSymbol));
                writer.WriteAttributeString("id", typeId);
                writer.WriteStartElement("topicdata");
                writer.WriteAttributeString("group", "api");
                // The kind is read reflectively and unboxed as a byte, and is then reused by every
                // kind test in this branch.
                var typeKind = (byte)TypeSymbolAccessor.TypeKindProperty().GetValue(typeSymbol, null);
                // Enums and delegates never get an allMembersTopicId attribute.
                if (typeKind != EnumKind && typeKind != DelegateKind)
                {
                    IEnumerable typeMembers = null;

                    // GetMembers is invoked only for namespace-or-type symbols; for any other
                    // symbol, typeMembers stays null and the attribute is skipped.
                    if (NamespaceOrTypeReflection.NamespaceOrTypeType().IsAssignableFrom(typeSymbol.GetType()))
                    {
                        typeMembers = NamespaceOrTypeReflection.GetMembersMethod().Invoke(typeSymbol, null) as IEnumerable;
                    }

                    if (typeMembers != null)
                    {
                        // The member count is read through a "Length" property by reflection, so
                        // an empty member collection skips the scan entirely.
                        if ((int)ReflectionUtility.GetProperty("Length", typeMembers) > 0)
                        {
                            var documentedCount = 0;

                            // Only field, event, property and method members are counted; nested
                            // types and any other members never set the flag.
                            foreach (var member in typeMembers)
                            {
                                var memberType = member.GetType();

                                if (FieldSymbolAccessor.FieldSymbolType().IsAssignableFrom(memberType)
                                        || EventSymbolAccessor.EventSymbolType().IsAssignableFrom(memberType)
                                        || PropertySymbolAccessor.PropertySymbolType().IsAssignableFrom(memberType)
                                        || MethodSymbolAccessor.MethodSymbolType().IsAssignableFrom(memberType))
                                {
                                    if (HasElements(member))
                                    {
                                        documentedCount++;

                                        // The loop stops at the first member that passes
                                        // HasElements, so documentedCount only ever ends at 0 or 1
                                        // and works as a flag.
                                        break;
                                    }
                                }
                            }

                            if (documentedCount > 0)
                            {
                                // For a type id "T:N.C", this writes "AllMembers.T:N.C".
                                writer.WriteAttributeString("allMembersTopicId", StringConcatenator.Concat("AllMembers.", typeId));
                            }
                        }
                    }
                }

                var typeName = (string)SymbolReflection.NameProperty().GetValue(typeSymbol, null);
                // topicdata is closed only now, so that allMembersTopicId can still be added to it
                // above.
                writer.WriteEndElement();
                writer.WriteStartElement("apidata");
                // The generic arity suffix is cut at the backtick, so "Dictionary`2" becomes
                // "Dictionary". An IndexOf result of -1 (no backtick) or 0 keeps the whole name.
                writer.WriteAttributeString("name", typeName.IndexOf('`')
                        <= 0 ? typeName : typeName.Substring(0, typeName.IndexOf('`')));
                writer.WriteAttributeString("group", "type");

                // ClassKind, ModuleKind and any unlisted kind all end up in the final else branch
                // as "class".
                if (typeKind == InterfaceKind)
                {
                    writer.WriteAttributeString("subgroup", "interface");
                }
                else if (typeKind == StructKind)
                {
                    writer.WriteAttributeString("subgroup", "structure");
                }
                else if (typeKind == EnumKind)
                {
                    writer.WriteAttributeString("subgroup", "enumeration");
                }
                else if (typeKind == DelegateKind)
                {
                    writer.WriteAttributeString("subgroup", "delegate");
                }
                else
                {
                    writer.WriteAttributeString("subgroup", "class");
                }

                writer.WriteEndElement();

                var isStatic = (bool)SymbolReflection.IsStaticProperty().GetValue(typeSymbol, null);
                var isAbstract = (bool)SymbolReflection.IsAbstractProperty().GetValue(typeSymbol, null);
                var isSealed = (bool)SymbolReflection.IsSealedProperty().GetValue(typeSymbol, null);
                writer.WriteStartElement("typedata");
                // GetMemberModifiers combines the symbol with its declared accessibility read as
                // an int, and GetVisibilityName turns the result into the visibility string.
                var modifiers = GetMemberModifiers(
                            typeSymbol, (int)SymbolReflection.DeclaredAccessibilityProperty().GetValue(typeSymbol, null));
                writer.WriteAttributeString("visibility", HelpTopicWriter.GetVisibilityName(modifiers));

                // Interfaces and modules are always abstract. Static types are flagged both
                // abstract here and sealed below, which matches how static classes are marked in
                // metadata.
                if (typeKind == InterfaceKind || typeKind == ModuleKind || isAbstract || isStatic)
                {
                    writer.WriteAttributeString("abstract", "true");
                }

                // Interfaces never get the sealed attribute. Structs, enums, delegates, modules,
                // sealed types and static types always get it.
                if (typeKind != InterfaceKind)
                {
                    if (typeKind == StructKind || typeKind == EnumKind || typeKind == DelegateKind || typeKind == ModuleKind
                            || isSealed || isStatic)
                    {
                        writer.WriteAttributeString("sealed", "true");
                    }
                }

                // For interfaces, "false" is written without looking at attributes. For every
                // other type, the string returned by ContainsAttributeValue is written as it
                // stands.
                if (typeKind == InterfaceKind)
                {
                    writer.WriteAttributeString("serializable", "false");
                }
                else
                {
                    writer.WriteAttributeString("serializable", ContainsAttributeValue(typeSymbol, "System.SerializableAttribute"));
                }

                // Only structs are given sequential layout; format is written as "ansi" for every
                // type.
                if (typeKind == StructKind)
                {
                    writer.WriteAttributeString("layout", "sequential");
                }
                else
                {
                    writer.WriteAttributeString("layout", "auto");
                }

                writer.WriteAttributeString("format", "ansi");
                writer.WriteEndElement(); // typedata

                // Enums list their members, delegates write their signature, and other types
                // except modules write relations and templates. Modules get none of these.
                if (typeKind == EnumKind)
                {
                    IEnumerable enumMembers = null;

                    if (NamespaceOrTypeReflection.NamespaceOrTypeType().IsAssignableFrom(typeSymbol.GetType()))
                    {
                        enumMembers = NamespaceOrTypeReflection.GetMembersMethod().Invoke(typeSymbol, null) as IEnumerable;
                    }

                    if (enumMembers != null)
                    {
                        // The elements wrapper is written whenever the enum has members, even if
                        // none of them pass HasElements, in which case it stays empty.
                        if ((int)ReflectionUtility.GetProperty("Length", enumMembers) > 0)
                        {
                            writer.WriteStartElement("elements");

                            foreach (var enumMember in enumMembers)
                            {
                                if (HasElements(enumMember))
                                {
                                    writer.WriteStartElement("element");
                                    // Enum members are listed with the "F:" prefix because they
                                    // are field symbols, which matches the id the field branch
                                    // below gives them.
                                    writer.WriteAttributeString("api", StringConcatenator.Concat("F:", BuildFullName(enumMember)));
                                    writer.WriteEndElement();
                                }
                            }

                            writer.WriteEndElement();
                        }
                    }
                }
                else if (typeKind == DelegateKind)
                {
                    // A delegate that is not a named-type symbol gets no templates, parameters or
                    // returns.
                    if (NamedTypeReflection.NamedTypeType().IsAssignableFrom(typeSymbol.GetType()))
                    {
                        var delegateTypeParameters = NamedTypeReflection.TypeParametersProperty().GetValue(typeSymbol, null) as IEnumerable;

                        if (delegateTypeParameters != null)
                        {
                            if ((int)ReflectionUtility.GetProperty("Length", delegateTypeParameters) > 0)
                            {
                                writer.WriteStartElement("templates");
                                // Delegates pass false for the last argument; only interfaces pass
                                // true, as in the call further down.
                                WriteGenericTemplates(namingMethod, delegateTypeParameters, writer, false);
                                writer.WriteEndElement(); // templates
                            }
                        }

                        // The delegate's parameters and return type are taken from its invoke
                        // method. If that method is null, neither is written.
                        var invokeMethod = NamedTypeReflection.DelegateInvokeMethodProperty().GetValue(typeSymbol, null);

                        if (invokeMethod != null)
                        {
                            var invokeParameters = MethodSymbolAccessor.ParametersProperty().GetValue(invokeMethod, null) as IEnumerable;

                            if (invokeParameters != null)
                            {
                                WriteParameters(namingMethod, invokeParameters, writer);
                            }

                            var invokeReturnType = MethodSymbolAccessor.ReturnTypeProperty().GetValue(invokeMethod, null);

                            if (invokeReturnType != null)
                            {
                                // When the return type's special type equals VoidSpecialType, the
                                // returns element is left out.
                                if ((sbyte)TypeSymbolAccessor.SpecialTypeProperty().GetValue(invokeReturnType, null) != VoidSpecialType)
                                {
                                    writer.WriteStartElement("returns");
                                    WriteTypeReference(writer, invokeReturnType, true);
                                    writer.WriteEndElement(); // returns
                                }
                            }
                        }
                    }
                }
                else if (typeKind != ModuleKind)
                {
                    // Relations are written before templates, and this call order is the order the
                    // elements take in the output.
                    WriteTypeRelations(writer, typeSymbol, false);

                    if (NamedTypeReflection.NamedTypeType().IsAssignableFrom(typeSymbol.GetType()))
                    {
                        var typeParameters = NamedTypeReflection.TypeParametersProperty().GetValue(typeSymbol, null) as IEnumerable;

                        if (typeParameters != null)
                        {
                            if ((int)ReflectionUtility.GetProperty("Length", typeParameters) > 0)
                            {
                                writer.WriteStartElement("templates");
                                // The last argument is true only for interfaces.
                                WriteGenericTemplates(namingMethod, typeParameters, writer, typeKind == InterfaceKind);
                                writer.WriteEndElement(); // templates
                            }
                        }
                    }
                }

                // WriteContainers receives the type id and the detailed flag after all of the
                // type's own elements have been written.
                WriteContainers(project, namingMethod, typeSymbol, writer, detailed, typeId);
            }
            else if (FieldSymbolAccessor.FieldSymbolType().IsAssignableFrom(symbolType))
            {
                var fieldSymbol = symbol;
                var fieldId = StringConcatenator.Concat("F:", BuildFullName(fieldSymbol));
                // The containing type is read so that enum members can be told apart from ordinary
                // fields by that type's kind.
                var containingType = SymbolReflection.ContainingTypeProperty().GetValue(fieldSymbol, null);
                var isEnumMember = (byte)TypeSymbolAccessor.TypeKindProperty().GetValue(containingType, null) == EnumKind;
                writer.WriteAttributeString("id", fieldId);
                writer.WriteStartElement("topicdata");
                writer.WriteAttributeString("group", "api");
                writer.WriteEndElement();
                writer.WriteStartElement("apidata");
                writer.WriteAttributeString("name", (string)SymbolReflection.NameProperty().GetValue(fieldSymbol, null));
                writer.WriteAttributeString("group", "member");
                writer.WriteAttributeString("subgroup", "field");
                writer.WriteEndElement();
                var isStatic = (bool)SymbolReflection.IsStaticProperty().GetValue(fieldSymbol, null);
                writer.WriteStartElement("memberdata");
                var modifiers = GetMemberModifiers(fieldSymbol, (int)SymbolReflection.DeclaredAccessibilityProperty().GetValue(fieldSymbol, null));
                writer.WriteAttributeString("visibility", HelpTopicWriter.GetVisibilityName(modifiers));

                // Enum members and constants are reported as static even when IsStatic is false
                // for them.
                if (isEnumMember || (bool)FieldSymbolAccessor.IsConstProperty().GetValue(fieldSymbol, null)
                        || isStatic)
                {
                    writer.WriteAttributeString("static", "true");
                }

                writer.WriteEndElement();
                writer.WriteStartElement("fielddata");
                // literal is "true" for enum members and constants and "false" for every other
                // field.
                writer.WriteAttributeString("literal", isEnumMember || (bool)FieldSymbolAccessor.IsConstProperty().GetValue(fieldSymbol, null)
                                                  ? "true" : "false");
                var isReadOnly = (bool)FieldSymbolAccessor.IsReadOnlyProperty().GetValue(fieldSymbol, null);
                // bool.ToString writes "True" or "False" with a capital letter here.
                writer.WriteAttributeString("initonly", isReadOnly.ToString());
                // The serialized value is whatever string MatchesNoAttributeValue returns for
                // NonSerializedAttribute on this field.
                writer.WriteAttributeString("serialized", MatchesNoAttributeValue(fieldSymbol, "System.NonSerializedAttribute"));
                writer.WriteEndElement();

                // An enum member returns its containing enum type with ref "false", instead of the
                // declared field type used for other fields.
                if (isEnumMember)
                {
                    writer.WriteStartElement("returns");
                    writer.WriteStartElement("type");
                    writer.WriteAttributeString("api", StringConcatenator.Concat("T:", BuildFullName(containingType)));
                    writer.WriteAttributeString("ref", "false");
                    writer.WriteEndElement(); // type
                    writer.WriteEndElement(); // returns
                }
                else
                {
                    // For ordinary fields, the declared type is used; when it is null, no returns
                    // element is written.
                    var fieldType = FieldSymbolAccessor.FieldTypeProperty().GetValue(fieldSymbol, null);

                    if (fieldType != null)
                    {
                        writer.WriteStartElement("returns");
                        WriteTypeReference(writer, fieldType, true);
                        writer.WriteEndElement();
                    }
                }

                if (isEnumMember)
                {
                    // Enum members get an empty value element; the constant's value itself is not
                    // written here.
                    writer.WriteStartElement("value");
                    writer.WriteEndElement();
                }

                WriteContainers(project, namingMethod, fieldSymbol, writer, detailed, fieldId);
            }
            else if (EventSymbolAccessor.EventSymbolType().IsAssignableFrom(symbolType))
            {
                var eventSymbol = symbol;
                var eventName = (string)SymbolReflection.NameProperty().GetValue(eventSymbol, null);
                var eventId = StringConcatenator.Concat("E:", BuildFullName(eventSymbol));
                var containingType = SymbolReflection.ContainingTypeProperty().GetValue(eventSymbol, null);
                // Whether the event is declared in an interface decides the abstract and virtual
                // flags below.
                var isInterfaceMember = (byte)TypeSymbolAccessor.TypeKindProperty().GetValue(containingType, null) == InterfaceKind;
                writer.WriteAttributeString("id", eventId);
                writer.WriteStartElement("topicdata");
                writer.WriteAttributeString("group", "api");
                writer.WriteEndElement();
                writer.WriteStartElement("apidata");
                writer.WriteAttributeString("name", eventName);
                writer.WriteAttributeString("group", "member");
                writer.WriteAttributeString("subgroup", "event");
                writer.WriteEndElement();

                var isStatic = (bool)SymbolReflection.IsStaticProperty().GetValue(eventSymbol, null);
                var isAbstract = (bool)SymbolReflection.IsAbstractProperty().GetValue(eventSymbol, null);
                var isVirtual = (bool)SymbolReflection.IsVirtualProperty().GetValue(eventSymbol, null);
                writer.WriteStartElement("memberdata");
                var modifiers = GetMemberModifiers(
                             eventSymbol,
                             (int)SymbolReflection.DeclaredAccessibilityProperty().GetValue(eventSymbol, null));
                writer.WriteAttributeString("visibility", HelpTopicWriter.GetVisibilityName(modifiers));

                if (isStatic)
                {
                    writer.WriteAttributeString("static", "true");
                }

                writer.WriteEndElement();
                writer.WriteStartElement("proceduredata");

                // Events declared in an interface are marked both abstract and virtual, whatever
                // their own flags say.
                if (isAbstract || isInterfaceMember)
                {
                    writer.WriteAttributeString("abstract", "true");
                }

                writer.WriteAttributeString("virtual", isVirtual || isInterfaceMember ? "true" : "false");
                writer.WriteEndElement();
                writer.WriteStartElement("eventdata");
                var addMethod = EventSymbolAccessor.AddMethodProperty().GetValue(eventSymbol, null);
                var removeMethod = EventSymbolAccessor.RemoveMethodProperty().GetValue(eventSymbol, null);

                // When neither accessor is found, both add and remove are written as "true".
                // Otherwise only the accessors that are present are written, so an event with only
                // an add method gets add="true" and no remove attribute.
                if (addMethod == null && removeMethod == null)
                {
                    writer.WriteAttributeString("add", "true");
                    writer.WriteAttributeString("remove", "true");
                }
                else
                {
                    if (addMethod != null)
                    {
                        writer.WriteAttributeString("add", "true");
                    }

                    if (removeMethod != null)
                    {
                        writer.WriteAttributeString("remove", "true");
                    }
                }

                writer.WriteEndElement();
                // The adder and remover names are written whatever accessors exist, so an event
                // named "Changed" always gives "add_Changed" and "remove_Changed".
                writer.WriteStartElement("adder");
                writer.WriteAttributeString("name", StringConcatenator.Concat("add_", eventName));
                writer.WriteEndElement();
                writer.WriteStartElement("remover");
                writer.WriteAttributeString("name", StringConcatenator.Concat("remove_", eventName));
                writer.WriteEndElement();
                writer.WriteStartElement("eventhandler");
                var eventType = EventSymbolAccessor.EventTypeProperty().GetValue(eventSymbol, null);

                // When the event type is known, it is written as a normal type reference.
                if (eventType != null)
                {
                    WriteTypeReference(writer, eventType, true);
                }
                else
                {
                    // The fallback api value is the event's full name followed by "EventHandler"
                    // with no "T:" prefix, so "N.C.Changed" gives "N.C.ChangedEventHandler".
                    writer.WriteStartElement("type");
                    writer.WriteAttributeString("api", StringConcatenator.Concat(BuildFullName(eventSymbol), "EventHandler"));
                    writer.WriteAttributeString("ref", "true");
                    writer.WriteEndElement(); // type
                }

                writer.WriteEndElement(); // eventhandler
                WriteContainers(project, namingMethod, eventSymbol, writer, detailed, eventId);
            }
            else if (PropertySymbolAccessor.PropertySymbolType().IsAssignableFrom(symbolType))
            {
                var propertySymbol = symbol;
                var propertyName = (string)SymbolReflection.NameProperty().GetValue(propertySymbol, null);

                var propertyId = StringConcatenator.Concat("P:", BuildFullName(propertySymbol));
                var isIndexer = (bool)PropertySymbolAccessor.IsIndexerProperty().GetValue(propertySymbol, null);
                // The id is already built from the real name, but apidata and the accessor names
                // use "Item" for indexers, for example "get_Item".
                propertyName = isIndexer ? "Item" : propertyName;
                var containingType = SymbolReflection.ContainingTypeProperty().GetValue(propertySymbol, null);
                var isInterfaceMember = (byte)TypeSymbolAccessor.TypeKindProperty().GetValue(containingType, null) == InterfaceKind;
                writer.WriteAttributeString("id", propertyId);
                writer.WriteStartElement("topicdata");
                writer.WriteAttributeString("group", "api");
                writer.WriteEndElement();
                writer.WriteStartElement("apidata");
                writer.WriteAttributeString("name", propertyName);
                writer.WriteAttributeString("group", "member");
                writer.WriteAttributeString("subgroup", "property");
                writer.WriteEndElement();

                var isStatic = (bool)SymbolReflection.IsStaticProperty().GetValue(propertySymbol, null);
                var isAbstract = (bool)SymbolReflection.IsAbstractProperty().GetValue(propertySymbol, null);
                var isVirtual = (bool)SymbolReflection.IsVirtualProperty().GetValue(propertySymbol, null);
                writer.WriteStartElement("memberdata");
                var modifiers = GetMemberModifiers(
                             propertySymbol,
                             (int)SymbolReflection.DeclaredAccessibilityProperty().GetValue(propertySymbol, null));
                writer.WriteAttributeString("visibility", HelpTopicWriter.GetVisibilityName(modifiers));

                if (isStatic)
                {
                    writer.WriteAttributeString("static", "true");
                }

                if (isIndexer)
                {
                    // The default flag marks indexers only.
                    writer.WriteAttributeString("default", "true");
                }

                writer.WriteEndElement();
                writer.WriteStartElement("proceduredata");

                // Properties declared in an interface are marked both abstract and virtual,
                // whatever their own flags say.
                if (isAbstract || isInterfaceMember)
                {
                    writer.WriteAttributeString("abstract", "true");
                }

                writer.WriteAttributeString("virtual", isVirtual || isInterfaceMember ? "true" : "false");
                writer.WriteEndElement();

                // Get, Set and GetAndSet are the only values that turn on a flag; any other value
                // from GetPreferredAccessor produces neither get nor set.
                var accessors = GetPreferredAccessor(propertySymbol);
                var hasGetter = accessors == Accessors.Get || accessors == Accessors.GetAndSet;
                var hasSetter = accessors == Accessors.Set || accessors == Accessors.GetAndSet;
                writer.WriteStartElement("propertydata");

                if (hasGetter)
                {
                    writer.WriteAttributeString("get", "true");
                }

                if (hasSetter)
                {
                    writer.WriteAttributeString("set", "true");
                }

                writer.WriteEndElement();

                // The getter and setter elements follow the same two flags as the propertydata
                // attributes, so the two always agree.
                if (hasGetter)
                {
                    writer.WriteStartElement("getter");
                    writer.WriteAttributeString("name", StringConcatenator.Concat("get_", propertyName));
                    writer.WriteEndElement(); // getter
                }

                if (hasSetter)
                {
                    writer.WriteStartElement("setter");
                    writer.WriteAttributeString("name", StringConcatenator.Concat("set_", propertyName));
                    writer.WriteEndElement(); // setter
                }

                // Every property passes through WriteParameters when the parameter list is not
                // null, not only indexers.
                var propertyParameters = PropertySymbolAccessor.ParametersProperty().GetValue(propertySymbol, null) as IEnumerable;

                if (propertyParameters != null)
                {
                    WriteParameters(namingMethod, propertyParameters, writer);
                }

                var propertyType = PropertySymbolAccessor.PropertyTypeProperty().GetValue(propertySymbol, null);

                if (propertyType != null)
                {
                    // A property whose type has the void special type gets no returns element.
                    if ((sbyte)TypeSymbolAccessor.SpecialTypeProperty().GetValue(propertyType, null) != VoidSpecialType)
                    {
                        writer.WriteStartElement("returns");
                        WriteTypeReference(writer, propertyType, true);
                        writer.WriteEndElement(); // returns
                    }
                }

                WriteContainers(project, namingMethod, propertySymbol, writer, detailed, propertyId);
            }
            else if (MethodSymbolAccessor.MethodSymbolType().IsAssignableFrom(symbolType))
            {
                var methodSymbol = symbol;
                var methodName = (string)SymbolReflection.NameProperty().GetValue(methodSymbol, null);

                // For symbols that pass HasItems, the name is cut after the last dot, so
                // "Ns.IFoo.Bar" becomes "Bar". The same test writes eiiName and eii="true" below.
                if (HasItems(methodSymbol))
                {
                    if (methodName.IndexOf('.') > 0)
                    {
                        methodName = methodName.Substring(methodName.LastIndexOf('.') + 1);
                    }
                }

                // The "M:" id comes from BuildFullName on the symbol, so it is not affected by the
                // name trimming above.
                var methodId = StringConcatenator.Concat("M:", BuildFullName(methodSymbol));
                var containingType = SymbolReflection.ContainingTypeProperty().GetValue(methodSymbol, null);
                var containingKind = (byte)TypeSymbolAccessor.TypeKindProperty().GetValue(containingType, null);
                var isInterfaceMember = containingKind == InterfaceKind;
                var isConstructor = false;
                var isDestructor = false;
                var isOperator = false;
                // Kind 1 is treated as a constructor, kinds 2 and 9 as operators, and kind 4 as a
                // destructor. Any other kind is handled as an ordinary method.
                var methodKind = (int)MethodSymbolAccessor.MethodKindProperty().GetValue(methodSymbol, null);

                if (methodKind == 1)
                {
                    isConstructor = true;
                }
                else if (methodKind == 2 || methodKind == 9)
                {
                    isOperator = true;

                    if (methodName != null)
                    {
                        if (methodName.Length > 2)
                        {
                            // A name that starts with "op_" loses that prefix, so "op_Equality"
                            // becomes "Equality". Names without the prefix are kept as they are.
                            if (methodName.StartsWith("op_"))
                            {
                                var operatorName = methodName.Substring(3);

                                // Anything from a parenthesis that is not at the start of the name
                                // onward is dropped, so "op_X(int)" ends as "X".
                                if (operatorName.IndexOf('(') > 0)
                                {
                                    operatorName = operatorName.Substring(0, operatorName.IndexOf('('));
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

                writer.WriteAttributeString("id", methodId);
                writer.WriteStartElement("topicdata");
                writer.WriteAttributeString("group", "api");

                if (HasItems(methodSymbol))
                {
                    // eiiName is the trimmed name with a leading dot, for example ".Bar".
                    writer.WriteAttributeString("eiiName", StringConcatenator.Concat(".", methodName));
                }

                writer.WriteEndElement();
                writer.WriteStartElement("apidata");

                // methodKind sets at most one of the two flags, so this is simply the constructor
                // case, which is written as ".ctor".
                if (isConstructor && !isDestructor)
                {
                    writer.WriteAttributeString("name", ".ctor");
                }
                else
                {
                    // The generic arity suffix is cut at a backtick that is not at the start of
                    // the name, so "Map`2" becomes "Map".
                    writer.WriteAttributeString("name", methodName != null
                                                      ? (methodName.IndexOf('`') > 0
                                                             ? methodName.Substring(0, methodName.IndexOf('`'))
                                                             : methodName)
                                                      : methodName);
                }

                writer.WriteAttributeString("group", "member");

                // Destructors and ordinary methods are both given the subgroup "method"; only
                // operators add a subsubgroup.
                if (isConstructor && !isDestructor)
                {
                    writer.WriteAttributeString("subgroup", "constructor");
                }
                else if (isOperator)
                {
                    writer.WriteAttributeString("subgroup", "method");
                    writer.WriteAttributeString("subsubgroup", "operator");
                }
                else if (isDestructor)
                {
                    writer.WriteAttributeString("subgroup", "method");
                }
                else
                {
                    writer.WriteAttributeString("subgroup", "method");
                }

                writer.WriteEndElement();

                var isStatic = (bool)SymbolReflection.IsStaticProperty().GetValue(methodSymbol, null);
                var isAbstract = (bool)SymbolReflection.IsAbstractProperty().GetValue(methodSymbol, null);
                var isVirtual = (bool)SymbolReflection.IsVirtualProperty().GetValue(methodSymbol, null);
                writer.WriteStartElement("memberdata");
                var modifiers = GetMemberModifiers(
                             methodSymbol,
                             (int)SymbolReflection.DeclaredAccessibilityProperty().GetValue(methodSymbol, null));
                writer.WriteAttributeString("visibility", HelpTopicWriter.GetVisibilityName(modifiers));

                if (isStatic)
                {
                    writer.WriteAttributeString("static", "true");
                }

                // Constructors and operators are the only methods marked special.
                if (isConstructor || isOperator)
                {
                    writer.WriteAttributeString("special", "true");
                }

                // Overload ids are considered only for members of class, interface, struct and
                // module types, and never for kind 4.
                if (containingKind == ClassKind || containingKind == InterfaceKind || containingKind == StructKind || containingKind == ModuleKind)
                {
                    if (methodKind != 4)
                    {
                        // The lookup uses the current methodName, which by now may have lost a
                        // dotted prefix or the "op_" prefix.
                        var sameNamedMembers = NamespaceOrTypeReflection.GetMembersByNameMethod().Invoke(containingType, new object[] { methodName }) as IEnumerable;

                        if (sameNamedMembers != null)
                        {
                            // When more than one member shares the name, an overload id is
                            // written: "Overload:N.C.Add" for methods, or "Overload:N.C.#ctor" for
                            // constructors.
                            if ((int)ReflectionUtility.GetProperty("Length", sameNamedMembers) > 1)
                            {
                                writer.WriteAttributeString("overload", string.Concat("Overload:", BuildFullName(containingType), ".",
                                                                                   methodKind != 1
                                                                                   ? (methodName.IndexOf('`') <= 0
                                                                                          ? methodName
                                                                                          : methodName.Substring(0, methodName.IndexOf('`')))
                                                                                   : "#ctor"));
                            }
                        }
                    }
                }

                writer.WriteEndElement();
                writer.WriteStartElement("proceduredata");

                // Methods declared in an interface are marked both abstract and virtual, whatever
                // their own flags say.
                if (isAbstract || isInterfaceMember)
                {
                    writer.WriteAttributeString("abstract", "true");
                }

                writer.WriteAttributeString("virtual", isVirtual || isInterfaceMember ? "true" : "false");

                if (HasItems(methodSymbol))
                {
                    writer.WriteAttributeString("eii", "true");
                }

                writer.WriteEndElement();
                // Type parameters are written first, then parameters, then the return type; this
                // call order sets the element order in the output.
                var methodTypeParameters = MethodSymbolAccessor.TypeParametersProperty().GetValue(methodSymbol, null) as IEnumerable;

                if (methodTypeParameters != null)
                {
                    if ((int)ReflectionUtility.GetProperty("Length", methodTypeParameters) > 0)
                    {
                        writer.WriteStartElement("templates");
                        WriteGenericTemplates(namingMethod, methodTypeParameters, writer, false);
                        writer.WriteEndElement(); // templates
                    }
                }

                var methodParameters = MethodSymbolAccessor.ParametersProperty().GetValue(methodSymbol, null) as IEnumerable;

                if (methodParameters != null)
                {
                    WriteParameters(namingMethod, methodParameters, writer);
                }

                var returnType = MethodSymbolAccessor.ReturnTypeProperty().GetValue(methodSymbol, null);

                if (returnType != null)
                {
                    if ((sbyte)TypeSymbolAccessor.SpecialTypeProperty().GetValue(returnType, null) != VoidSpecialType)
                    {
                        writer.WriteStartElement("returns");
                        WriteTypeReference(writer, returnType, true);
                        writer.WriteEndElement(); // returns
                    }
                }

                // The implements list is written only when HasItems passes and also hands back a
                // non-null list. Each entry gets an "M:" id and, when it is known, its containing
                // type with a "T:" id and ref "true".
                if (HasItems(methodSymbol, out var implementedMembers))
                {
                    if (implementedMembers != null)
                    {
                        writer.WriteStartElement("implements");

                        foreach (var implementedMember in implementedMembers)
                        {
                            writer.WriteStartElement("member");
                            writer.WriteAttributeString("api", StringConcatenator.Concat("M:", BuildFullName(implementedMember)));
                            var implementedType = SymbolReflection.ContainingTypeProperty().GetValue(implementedMember, null);

                            if (implementedType != null)
                            {
                                writer.WriteStartElement("type");
                                writer.WriteAttributeString("api", StringConcatenator.Concat("T:", BuildFullName(implementedType)));
                                writer.WriteAttributeString("ref", "true");
                                writer.WriteEndElement(); // type
                            }

                            writer.WriteEndElement(); // member
                        }

                        writer.WriteEndElement(); // implements
                    }
                }

                // Methods finish with WriteMethodMember instead of WriteContainers, and it is the
                // only call that is given the topics table.
                WriteMethodMember(topics, project, namingMethod, methodSymbol, writer, detailed);
            }
        }
    }
}
