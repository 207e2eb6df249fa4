/*
 * Writes the XML reference data for one member symbol. The symbol's runtime type is tested against
 * reflected field, event, property and method symbol types, in that order, and the first match
 * picks the branch. Each branch reads the symbol through reflected property getters rather than
 * typed members. It writes an api attribute on the element the caller has already opened, then
 * appends child elements describing the member, and ends with WriteAssemblyInfo. Helpers such as
 * BuildFullName, GetMemberModifiers, WriteTypeReference and WriteParameters supply identifiers,
 * visibility and nested markup, and a symbol matching none of the four types produces no output.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Collections;
using TalreLio.GhostDoc;
using TalreLio.Core;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;
using System.Globalization;
namespace DocumentationMaintenance
{
    internal partial class ApiTopicWriter : AbstractService
    {
        /// <summary>
        /// Because the first write is an attribute, the caller must have started an element on
        /// writer and written no child content into it yet, since XmlWriter rejects attributes
        /// after content. The branches are exclusive and tested in a fixed order, so a symbol
        /// matching several reflected types is written only as the first match. The caller's
        /// element is left open for the caller to close.
        /// </summary>
        private void WriteMemberTopic(IProject project, HelpFileNamingMethod namingMethod, XmlWriter writer, object symbol)
        {
            // The runtime type is read once and compared with IsAssignableFrom, so subclasses of
            // each reflected symbol type also match their branch.
            Type symbolType = symbol.GetType();
            if (FieldSymbolAccessor.FieldSymbolType().IsAssignableFrom(symbolType))
            {
                object field = symbol;
                // The identifier is the prefix F: joined to BuildFullName's result; the event,
                // property and method branches build theirs the same way with E:, P: and M:.
                string apiId = StringConcatenator.Concat("F:", BuildFullName(field));
                writer.WriteAttributeString("api", apiId);
                writer.WriteStartElement("topicdata");
                writer.WriteAttributeString("group", "api");
                writer.WriteEndElement();
                writer.WriteStartElement("apidata");
                writer.WriteAttributeString("name", (string)SymbolReflection.NameProperty().GetValue(field, null));
                writer.WriteAttributeString("group", "member");
                writer.WriteAttributeString("subgroup", "field");
                writer.WriteEndElement();
                // Reflected values are unboxed with casts that must match the boxed type exactly;
                // casting a boxed bool, int, byte or sbyte to any other type throws
                // InvalidCastException, so these casts can only change together with the symbol
                // model.
                bool isStatic = (bool)SymbolReflection.IsStaticProperty().GetValue(field, null);
                writer.WriteStartElement("memberdata");
                MemberModifiers modifiers = GetMemberModifiers(field, (int)SymbolReflection.DeclaredAccessibilityProperty().GetValue(field, null));
                writer.WriteAttributeString("visibility", HelpTopicWriter.GetVisibilityName(modifiers));
                // The non-short-circuit | evaluates both operands, and a const field is reported
                // static even when IsStatic is false; when neither holds, the attribute is omitted
                // rather than written as false.
                if ((bool)FieldSymbolAccessor.IsConstProperty().GetValue(field, null) | isStatic)
                {
                    writer.WriteAttributeString("static", "true");
                }
                writer.WriteEndElement();
                writer.WriteStartElement("fielddata");
                // literal is always present, true for const fields and false for every other
                // field.
                if ((bool)FieldSymbolAccessor.IsConstProperty().GetValue(field, null))
                {
                    writer.WriteAttributeString("literal", "true");
                }
                else
                {
                    writer.WriteAttributeString("literal", "false");
                }
                bool isReadOnly = (bool)FieldSymbolAccessor.IsReadOnlyProperty().GetValue(field, null);
                // bool.ToString yields True or False with a capital letter, and unlike the virtual
                // attribute in the other branches this text is not lowercased.
                writer.WriteAttributeString("initonly", isReadOnly.ToString());
                // The serialized value is whatever string MatchesNoAttributeValue returns for this
                // field and the System.NonSerializedAttribute name.
                writer.WriteAttributeString("serialized", MatchesNoAttributeValue(field, "System.NonSerializedAttribute"));
                writer.WriteEndElement();
                object fieldType = FieldSymbolAccessor.FieldTypeProperty().GetValue(field, null);
                // A null field type leaves the returns element out entirely instead of writing it
                // empty.
                if (fieldType != null)
                {
                    writer.WriteStartElement("returns");
                    WriteTypeReference(writer, fieldType, true);
                    writer.WriteEndElement();
                }
                // Assembly information closes the field branch, after all member-specific
                // children.
                WriteAssemblyInfo(project, namingMethod, field, writer);
            }
            else
            {
                if (EventSymbolAccessor.EventSymbolType().IsAssignableFrom(symbolType))
                {
                    object eventSymbol = symbol;
                    string eventName = (string)SymbolReflection.NameProperty().GetValue(eventSymbol, null);
                    string apiId = StringConcatenator.Concat("E:", BuildFullName(eventSymbol));
                    object containingType = SymbolReflection.ContainingTypeProperty().GetValue(eventSymbol, null);
                    // The containing type's TypeKind is unboxed as byte and compared with 7; the
                    // result, named inInterface, later forces abstract and virtual to true for
                    // this event.
                    bool inInterface = (byte)TypeSymbolAccessor.TypeKindProperty().GetValue(containingType, null) == 7;
                    writer.WriteAttributeString("api", apiId);
                    writer.WriteStartElement("topicdata");
                    writer.WriteAttributeString("group", "api");
                    writer.WriteEndElement();
                    writer.WriteStartElement("apidata");
                    writer.WriteAttributeString("name", eventName);
                    writer.WriteAttributeString("group", "member");
                    writer.WriteAttributeString("subgroup", "event");
                    writer.WriteEndElement();
                    bool isStatic = (bool)SymbolReflection.IsStaticProperty().GetValue(eventSymbol, null);
                    bool isAbstract = (bool)SymbolReflection.IsAbstractProperty().GetValue(eventSymbol, null);
                    bool isVirtual = (bool)SymbolReflection.IsVirtualProperty().GetValue(eventSymbol, null);
                    writer.WriteStartElement("memberdata");
                    MemberModifiers modifiers = GetMemberModifiers(eventSymbol, (int)SymbolReflection.DeclaredAccessibilityProperty().GetValue(eventSymbol, null));
                    writer.WriteAttributeString("visibility", HelpTopicWriter.GetVisibilityName(modifiers));
                    if (isStatic)
                    {
                        writer.WriteAttributeString("static", "true");
                    }
                    writer.WriteEndElement();
                    writer.WriteStartElement("proceduredata");
                    // abstract appears only when true, for an abstract member or when inInterface
                    // holds; virtual is always written, as the lowercased text of isVirtual |
                    // inInterface, so True becomes true.
                    if (isAbstract | inInterface)
                    {
                        writer.WriteAttributeString("abstract", "true");
                    }
                    bool isVirtualOrInterface = isVirtual | inInterface;
                    writer.WriteAttributeString("virtual", isVirtualOrInterface.ToString().ToLower(CultureInfo.CurrentCulture));
                    writer.WriteEndElement();
                    writer.WriteStartElement("eventdata");
                    object addMethod = EventSymbolAccessor.AddMethodProperty().GetValue(eventSymbol, null);
                    object removeMethod = EventSymbolAccessor.RemoveMethodProperty().GetValue(eventSymbol, null);
                    // When neither accessor object is found, add and remove are both still
                    // reported true; otherwise each attribute appears only for an accessor that
                    // exists, and a missing one is omitted rather than set to false.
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
                    // The adder and remover names are built from the event name alone, so Changed
                    // gives add_Changed and remove_Changed, and they are written whether or not
                    // the accessor objects were found.
                    writer.WriteStartElement("adder");
                    writer.WriteAttributeString("name", StringConcatenator.Concat("add_", eventName));
                    writer.WriteEndElement();
                    writer.WriteStartElement("remover");
                    writer.WriteAttributeString("name", StringConcatenator.Concat("remove_", eventName));
                    writer.WriteEndElement();
                    writer.WriteStartElement("eventhandler");
                    object eventType = EventSymbolAccessor.EventTypeProperty().GetValue(eventSymbol, null);
                    // Without an event type, the handler reference falls back to the full name
                    // plus EventHandler: if BuildFullName returned N.C.Changed, the api value is
                    // N.C.ChangedEventHandler, marked ref true.
                    if (eventType != null)
                    {
                        WriteTypeReference(writer, eventType, true);
                    }
                    else
                    {
                        writer.WriteStartElement("type");
                        writer.WriteAttributeString("api", StringConcatenator.Concat(BuildFullName(eventSymbol), "EventHandler"));
                        writer.WriteAttributeString("ref", "true");
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                    WriteAssemblyInfo(project, namingMethod, eventSymbol, writer);
                }
                else
                {
                    if (PropertySymbolAccessor.PropertySymbolType().IsAssignableFrom(symbolType))
                    {
                        object property = symbol;
                        string propertyName = (string)SymbolReflection.NameProperty().GetValue(property, null);
                        string apiId = StringConcatenator.Concat("P:", BuildFullName(property));
                        // isIndexer changes two outputs: the apidata name becomes the fixed text
                        // Item, and memberdata gets default true.
                        bool isIndexer = (bool)PropertySymbolAccessor.IsIndexerProperty().GetValue(property, null);
                        object containingType = SymbolReflection.ContainingTypeProperty().GetValue(property, null);
                        // Same TypeKind test as in the event branch; inInterface again forces
                        // abstract and virtual to true below.
                        bool inInterface = (byte)TypeSymbolAccessor.TypeKindProperty().GetValue(containingType, null) == 7;
                        writer.WriteAttributeString("api", apiId);
                        writer.WriteStartElement("topicdata");
                        writer.WriteAttributeString("group", "api");
                        writer.WriteEndElement();
                        writer.WriteStartElement("apidata");
                        writer.WriteAttributeString("name", isIndexer
                            ? "Item"
                            : propertyName);
                        writer.WriteAttributeString("group", "member");
                        writer.WriteAttributeString("subgroup", "property");
                        writer.WriteEndElement();
                        bool isStatic = (bool)SymbolReflection.IsStaticProperty().GetValue(property, null);
                        bool isAbstract = (bool)SymbolReflection.IsAbstractProperty().GetValue(property, null);
                        bool isVirtual = (bool)SymbolReflection.IsVirtualProperty().GetValue(property, null);
                        writer.WriteStartElement("memberdata");
                        MemberModifiers modifiers = GetMemberModifiers(property, (int)SymbolReflection.DeclaredAccessibilityProperty().GetValue(property, null));
                        writer.WriteAttributeString("visibility", HelpTopicWriter.GetVisibilityName(modifiers));
                        if (isStatic)
                        {
                            writer.WriteAttributeString("static", "true");
                        }
                        if (isIndexer)
                        {
                            writer.WriteAttributeString("default", "true");
                        }
                        writer.WriteEndElement();
                        writer.WriteStartElement("proceduredata");
                        if (isAbstract | inInterface)
                        {
                            writer.WriteAttributeString("abstract", "true");
                        }
                        bool isVirtualOrInterface = isVirtual | inInterface;
                        writer.WriteAttributeString("virtual", isVirtualOrInterface.ToString().ToLower(CultureInfo.CurrentCulture));
                        writer.WriteEndElement();
                        // GetPreferredAccessor reduces the accessors to one enum value; GetAndSet
                        // counts as both, so hasGetter and hasSetter are each true for it, while a
                        // value other than Get, Set or GetAndSet leaves both false.
                        Accessors accessors = GetPreferredAccessor(property);
                        bool hasGetter = accessors == Accessors.Get || accessors == Accessors.GetAndSet;
                        bool hasSetter = accessors == Accessors.Set || accessors == Accessors.GetAndSet;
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
                        // getter and setter names are built from propertyName as read, not from
                        // the Item text substituted for indexers in apidata.
                        if (hasGetter)
                        {
                            writer.WriteStartElement("getter");
                            writer.WriteAttributeString("name", StringConcatenator.Concat("get_", propertyName));
                            writer.WriteEndElement();
                        }
                        if (hasSetter)
                        {
                            writer.WriteStartElement("setter");
                            writer.WriteAttributeString("name", StringConcatenator.Concat("set_", propertyName));
                            writer.WriteEndElement();
                        }
                        // Parameters are written only when the reflected value is an IEnumerable;
                        // a null or non-enumerable value skips them without any element.
                        if (PropertySymbolAccessor.ParametersProperty().GetValue(property, null) is IEnumerable parameters)
                        {
                            WriteParameters(namingMethod, parameters, writer);
                        }
                        object propertyType = PropertySymbolAccessor.PropertyTypeProperty().GetValue(property, null);
                        if (propertyType != null)
                        {
                            // A property type whose SpecialType, unboxed as sbyte, equals 6 gets
                            // no returns element, and any other non-null type is written as a type
                            // reference.
                            if ((sbyte)TypeSymbolAccessor.SpecialTypeProperty().GetValue(propertyType, null) != 6)
                            {
                                writer.WriteStartElement("returns");
                                WriteTypeReference(writer, propertyType, true);
                                writer.WriteEndElement();
                            }
                        }
                        // Assembly information closes the property branch, after the returns
                        // element.
                        WriteAssemblyInfo(project, namingMethod, property, writer);
                    }
                    else
                    {
                        if (MethodSymbolAccessor.MethodSymbolType().IsAssignableFrom(symbolType))
                        {
                            object method = symbol;
                            string methodName = (string)SymbolReflection.NameProperty().GetValue(method, null);
                            // When HasItems(method) is true and a '.' occurs after the first
                            // character, the name keeps only the text after the last dot. The same
                            // condition later sets the eii attribute.
                            if (HasItems(method))
                            {
                                if (methodName.IndexOf('.') > 0)
                                {
                                    // The cut is at the last dot, not the first, so N.IFoo.Run
                                    // becomes Run.
                                    methodName = methodName.Substring(methodName.LastIndexOf('.') + 1);
                                }
                            }
                            // apiId comes from BuildFullName of the symbol, not from the trimmed
                            // methodName, so the trimming above and below changes only the
                            // displayed name.
                            string apiId = StringConcatenator.Concat("M:", BuildFullName(method));
                            object containingType = SymbolReflection.ContainingTypeProperty().GetValue(method, null);
                            bool inInterface = (byte)TypeSymbolAccessor.TypeKindProperty().GetValue(containingType, null) == 7;
                            bool isConstructor = false;
                            bool isDestructor = false;
                            bool isOperator = false;
                            // MethodKind is unboxed as int: 1 sets isConstructor, 2 or 9 set
                            // isOperator, and 4 sets isDestructor. These branches are exclusive,
                            // so at most one flag is true, and every other kind leaves all three
                            // false.
                            int methodKind = (int)MethodSymbolAccessor.MethodKindProperty().GetValue(method, null);
                            if (methodKind == 1)
                            {
                                isConstructor = true;
                            }
                            else
                            {
                                if (methodKind == 2 || methodKind == 9)
                                {
                                    isOperator = true;
                                    if (methodName != null)
                                    {
                                        // Operator names lose the op_ prefix and anything from a
                                        // later '(' on: op_Addition becomes Addition, and
                                        // op_Explicit(x) becomes Explicit. Names of two characters
                                        // or fewer, or without the prefix, are kept whole while
                                        // isOperator stays true.
                                        if (methodName.Length > 2)
                                        {
                                            if (methodName.StartsWith("op_"))
                                            {
                                                string operatorName = methodName.Substring(3);
                                                if (operatorName.IndexOf('(') > 0)
                                                {
                                                    operatorName = operatorName.Substring(0, operatorName.IndexOf('('));
                                                }
                                                methodName = operatorName;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    if (methodKind == 4)
                                    {
                                        isDestructor = true;
                                    }
                                }
                            }
                            writer.WriteAttributeString("api", apiId);
                            writer.WriteStartElement("apidata");
                            // Because the flags are exclusive, a constructor always gets the name
                            // #ctor. Other names lose everything from a backtick found after the
                            // first character, so Select`1 is written as Select.
                            if (isConstructor && !isDestructor)
                            {
                                writer.WriteAttributeString("name", "#ctor");
                            }
                            else
                            {
                                writer.WriteAttributeString("name", methodName != null && methodName.IndexOf('`') > 0
                                    ? methodName.Substring(0, methodName.IndexOf('`'))
                                    : methodName);
                            }
                            writer.WriteAttributeString("group", "member");
                            // Only constructors get subgroup constructor; operators, destructors
                            // and all other methods share subgroup method, and operators
                            // additionally get subsubgroup operator.
                            if (isConstructor && !isDestructor)
                            {
                                writer.WriteAttributeString("subgroup", "constructor");
                            }
                            else
                            {
                                if (isOperator)
                                {
                                    writer.WriteAttributeString("subgroup", "method");
                                    writer.WriteAttributeString("subsubgroup", "operator");
                                }
                                else
                                {
                                    if (isDestructor)
                                    {
                                        writer.WriteAttributeString("subgroup", "method");
                                    }
                                    else
                                    {
                                        writer.WriteAttributeString("subgroup", "method");
                                    }
                                }
                            }
                            writer.WriteEndElement();
                            bool isStatic = (bool)SymbolReflection.IsStaticProperty().GetValue(method, null);
                            bool isAbstract = (bool)SymbolReflection.IsAbstractProperty().GetValue(method, null);
                            bool isVirtual = (bool)SymbolReflection.IsVirtualProperty().GetValue(method, null);
                            writer.WriteStartElement("memberdata");
                            MemberModifiers modifiers = GetMemberModifiers(method, (int)SymbolReflection.DeclaredAccessibilityProperty().GetValue(method, null));
                            writer.WriteAttributeString("visibility", HelpTopicWriter.GetVisibilityName(modifiers));
                            if (isStatic)
                            {
                                writer.WriteAttributeString("static", "true");
                            }
                            // special marks constructors and operators only; destructors and
                            // ordinary methods get no special attribute.
                            if (isConstructor | isOperator)
                            {
                                writer.WriteAttributeString("special", "true");
                            }
                            writer.WriteEndElement();
                            writer.WriteStartElement("proceduredata");
                            if (isAbstract | inInterface)
                            {
                                writer.WriteAttributeString("abstract", "true");
                            }
                            bool isVirtualOrInterface = isVirtual | inInterface;
                            writer.WriteAttributeString("virtual", isVirtualOrInterface.ToString().ToLower(CultureInfo.CurrentCulture));
                            // eii uses the same HasItems test that trimmed the dotted name
                            // earlier, so a trimmed name and this attribute go together.
                            if (HasItems(method))
                            {
                                writer.WriteAttributeString("eii", "true");
                            }
                            writer.WriteEndElement();
                            // templates is written only when the type parameter value is an
                            // IEnumerable and its Length, read by name through ReflectionUtility
                            // and unboxed as int, is greater than zero, so an empty collection
                            // writes no element.
                            if (MethodSymbolAccessor.TypeParametersProperty().GetValue(method, null) is IEnumerable typeParameters
                                && (int) TalreLio.Core.Utils.ReflectionUtility.GetProperty("Length", typeParameters) > 0)
                            {
                                writer.WriteStartElement("templates");
                                WriteGenericTemplates(namingMethod, typeParameters, writer, false);
                                writer.WriteEndElement();
                            }
                            // WriteParameters receives the collection whenever it is an
                            // IEnumerable, including an empty one.
                            if (MethodSymbolAccessor.ParametersProperty().GetValue(method, null) is IEnumerable parameters)
                            {
                                WriteParameters(namingMethod, parameters, writer);
                            }
                            object returnType = MethodSymbolAccessor.ReturnTypeProperty().GetValue(method, null);
                            if (returnType != null)
                            {
                                // As for properties, a return type whose SpecialType equals 6 gets
                                // no returns element.
                                if ((sbyte)TypeSymbolAccessor.SpecialTypeProperty().GetValue(returnType, null) != 6)
                                {
                                    writer.WriteStartElement("returns");
                                    WriteTypeReference(writer, returnType, true);
                                    writer.WriteEndElement();
                                }
                            }
                            // The HasItems overload with an out value supplies the implemented
                            // members; it must return true and the collection must be non-null
                            // before implements is opened, otherwise nothing is written here.
                            if (HasItems(method, out var implementedMembers) && implementedMembers != null)
                            {
                                writer.WriteStartElement("implements");
                                // The manual loop mirrors foreach: the finally block disposes the
                                // enumerator when it implements IDisposable, even if a write
                                // throws midway.
                                var enumerator = implementedMembers.GetEnumerator();
                                try
                                {
                                    while (enumerator.MoveNext())
                                    {
                                        var implemented = enumerator.Current;
                                        writer.WriteStartElement("member");
                                        // Every implemented member gets an M: identifier, and its
                                        // containing type, when present, is nested as a T:
                                        // reference marked ref true.
                                        writer.WriteAttributeString("api", StringConcatenator.Concat("M:", BuildFullName(implemented)));
                                        object interfaceType = SymbolReflection.ContainingTypeProperty().GetValue(implemented, null);
                                        if (interfaceType != null)
                                        {
                                            writer.WriteStartElement("type");
                                            writer.WriteAttributeString("api", StringConcatenator.Concat("T:", BuildFullName(interfaceType)));
                                            writer.WriteAttributeString("ref", "true");
                                            writer.WriteEndElement();
                                        }
                                        writer.WriteEndElement();
                                    }
                                }
                                finally
                                {
                                    if (enumerator is IDisposable disposable)
                                    {
                                        disposable.Dispose();
                                    }
                                }
                                writer.WriteEndElement();
                            }
                            // Assembly information is written last, after the implements block, as
                            // in the other branches.
                            WriteAssemblyInfo(project, namingMethod, method, writer);
                        }
                    }
                }
            }
        }
    }
}
