using System;
using System.Xml;
using System.Collections.Generic;
using System.Collections;
using TalreLio.GhostDoc;
using TalreLio.Core;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;
namespace DocumentationMaintenance
{
    internal partial class ApiTopicWriter : AbstractService
    {
        /// <summary>
        /// Writes the reflection data for one field, event, property or method symbol into the
        /// element the caller has already opened. The kind is chosen by comparing the symbol's
        /// runtime type with each accessor's symbol type. If none of them matches, nothing is
        /// written. Every branch writes the "api" attribute before it starts any child element,
        /// because attributes cannot follow child content on an XmlWriter. That order must be kept.
        /// </summary>
        private void WriteMemberTopic(IProject project, HelpFileNamingMethod namingMethod, XmlWriter writer, object symbol)
        {
            Type symbolType = SingletonHolder0193.GetRuntimeType(symbol);
            if (InstanceHolder0763.TypeEquals(FieldSymbolAccessor.FieldSymbolType(), symbolType))
            {
                object field = symbol;
                string apiId = StringConcatenator.Concat("F:", BuildFullName(field));
                InstanceHolder0252.WriteAttribute(writer, "api", apiId);
                XmlElementStarter.WriteStart(writer, "topicdata");
                InstanceHolder0252.WriteAttribute(writer, "group", "api");
                XmlEndElementWriter.WriteEnd(writer);
                XmlElementStarter.WriteStart(writer, "apidata");
                InstanceHolder0252.WriteAttribute(writer, "name", (string)MemberInvoker.GetValue(SymbolReflection.NameProperty(), field, null));
                InstanceHolder0252.WriteAttribute(writer, "group", "member");
                InstanceHolder0252.WriteAttribute(writer, "subgroup", "field");
                XmlEndElementWriter.WriteEnd(writer);
                bool isStatic = (bool)MemberInvoker.GetValue(SymbolReflection.IsStaticProperty(), field, null);
                XmlElementStarter.WriteStart(writer, "memberdata");
                MemberModifiers modifiers = GetMemberModifiers(field, (int)MemberInvoker.GetValue(SymbolReflection.DeclaredAccessibilityProperty(), field, null));
                InstanceHolder0252.WriteAttribute(writer, "visibility", HelpTopicWriter.GetVisibilityName(modifiers));
                // A constant field is marked static even when IsStatic reports false. The
                // non-short-circuit | evaluates both operands.
                if ((bool)MemberInvoker.GetValue(FieldSymbolAccessor.IsConstProperty(), field, null) | isStatic)
                {
                    InstanceHolder0252.WriteAttribute(writer, "static", "true");
                }
                XmlEndElementWriter.WriteEnd(writer);
                XmlElementStarter.WriteStart(writer, "fielddata");
                if ((bool)MemberInvoker.GetValue(FieldSymbolAccessor.IsConstProperty(), field, null))
                {
                    InstanceHolder0252.WriteAttribute(writer, "literal", "true");
                }
                else
                {
                    InstanceHolder0252.WriteAttribute(writer, "literal", "false");
                }
                bool isReadOnly = (bool)MemberInvoker.GetValue(FieldSymbolAccessor.IsReadOnlyProperty(), field, null);
                InstanceHolder0252.WriteAttribute(writer, "initonly", SingletonHolder0442.BoolToString(ref isReadOnly));
                // The serialized flag comes from the field's attributes, checked against
                // System.NonSerializedAttribute by name.
                InstanceHolder0252.WriteAttribute(writer, "serialized", MatchesNoAttributeValue(field, "System.NonSerializedAttribute"));
                XmlEndElementWriter.WriteEnd(writer);
                object fieldType = MemberInvoker.GetValue(FieldSymbolAccessor.FieldTypeProperty(), field, null);
                if (fieldType != null)
                {
                    XmlElementStarter.WriteStart(writer, "returns");
                    WriteTypeReference(writer, fieldType, true);
                    XmlEndElementWriter.WriteEnd(writer);
                }
                // Assembly information is always the last thing written for each member kind.
                WriteAssemblyInfo(project, namingMethod, field, writer);
            }
            else
            {
                if (InstanceHolder0763.TypeEquals(EventSymbolAccessor.EventSymbolType(), symbolType))
                {
                    object eventSymbol = symbol;
                    string eventName = (string)MemberInvoker.GetValue(SymbolReflection.NameProperty(), eventSymbol, null);
                    string apiId = StringConcatenator.Concat("E:", BuildFullName(eventSymbol));
                    object containingType = MemberInvoker.GetValue(SymbolReflection.ContainingTypeProperty(), eventSymbol, null);
                    // The containing type's kind value 7 sets inInterface. The property and method
                    // branches use the same test, and it later forces the abstract and virtual
                    // flags.
                    bool inInterface = (byte)MemberInvoker.GetValue(TypeSymbolAccessor.TypeKindProperty(), containingType, null) == 7;
                    InstanceHolder0252.WriteAttribute(writer, "api", apiId);
                    XmlElementStarter.WriteStart(writer, "topicdata");
                    InstanceHolder0252.WriteAttribute(writer, "group", "api");
                    XmlEndElementWriter.WriteEnd(writer);
                    XmlElementStarter.WriteStart(writer, "apidata");
                    InstanceHolder0252.WriteAttribute(writer, "name", eventName);
                    InstanceHolder0252.WriteAttribute(writer, "group", "member");
                    InstanceHolder0252.WriteAttribute(writer, "subgroup", "event");
                    XmlEndElementWriter.WriteEnd(writer);
                    bool isStatic = (bool)MemberInvoker.GetValue(SymbolReflection.IsStaticProperty(), eventSymbol, null);
                    bool isAbstract = (bool)MemberInvoker.GetValue(SymbolReflection.IsAbstractProperty(), eventSymbol, null);
                    bool isVirtual = (bool)MemberInvoker.GetValue(SymbolReflection.IsVirtualProperty(), eventSymbol, null);
                    XmlElementStarter.WriteStart(writer, "memberdata");
                    MemberModifiers modifiers = GetMemberModifiers(eventSymbol, (int)MemberInvoker.GetValue(SymbolReflection.DeclaredAccessibilityProperty(), eventSymbol, null));
                    InstanceHolder0252.WriteAttribute(writer, "visibility", HelpTopicWriter.GetVisibilityName(modifiers));
                    if (isStatic)
                    {
                        InstanceHolder0252.WriteAttribute(writer, "static", "true");
                    }
                    XmlEndElementWriter.WriteEnd(writer);
                    XmlElementStarter.WriteStart(writer, "proceduredata");
                    // A member whose containing type sets inInterface is written as abstract and
                    // virtual, even if the symbol's own flags are false.
                    if (isAbstract | inInterface)
                    {
                        InstanceHolder0252.WriteAttribute(writer, "abstract", "true");
                    }
                    bool isVirtualOrInterface = isVirtual | inInterface;
                    // The virtual value is lowercased with the provider's culture, so it appears
                    // in the same lowercase form as the literal "true" values.
                    InstanceHolder0252.WriteAttribute(writer, "virtual", InstanceHolder0394.ToLower(SingletonHolder0442.BoolToString(ref isVirtualOrInterface), CultureInfoProvider.GetCulture()));
                    XmlEndElementWriter.WriteEnd(writer);
                    XmlElementStarter.WriteStart(writer, "eventdata");
                    object addMethod = MemberInvoker.GetValue(EventSymbolAccessor.AddMethodProperty(), eventSymbol, null);
                    object removeMethod = MemberInvoker.GetValue(EventSymbolAccessor.RemoveMethodProperty(), eventSymbol, null);
                    // When neither accessor method is available, both add and remove are still
                    // reported as present. Otherwise only the accessors that exist are reported.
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
                    // The adder and remover elements are always written, named from the event name
                    // whatever the accessors are. For example, an event named "Changed" gives
                    // "add_Changed" and "remove_Changed".
                    XmlElementStarter.WriteStart(writer, "adder");
                    InstanceHolder0252.WriteAttribute(writer, "name", StringConcatenator.Concat("add_", eventName));
                    XmlEndElementWriter.WriteEnd(writer);
                    XmlElementStarter.WriteStart(writer, "remover");
                    InstanceHolder0252.WriteAttribute(writer, "name", StringConcatenator.Concat("remove_", eventName));
                    XmlEndElementWriter.WriteEnd(writer);
                    XmlElementStarter.WriteStart(writer, "eventhandler");
                    object eventType = MemberInvoker.GetValue(EventSymbolAccessor.EventTypeProperty(), eventSymbol, null);
                    // When the event type is unavailable, a handler type reference is built from
                    // the event's own full name plus "EventHandler", with no "T:" prefix. For
                    // example, "N.C.Changed" gives "N.C.ChangedEventHandler".
                    if (eventType != null)
                    {
                        WriteTypeReference(writer, eventType, true);
                    }
                    else
                    {
                        XmlElementStarter.WriteStart(writer, "type");
                        InstanceHolder0252.WriteAttribute(writer, "api", StringConcatenator.Concat(BuildFullName(eventSymbol), "EventHandler"));
                        InstanceHolder0252.WriteAttribute(writer, "ref", "true");
                        XmlEndElementWriter.WriteEnd(writer);
                    }
                    XmlEndElementWriter.WriteEnd(writer);
                    WriteAssemblyInfo(project, namingMethod, eventSymbol, writer);
                }
                else
                {
                    if (InstanceHolder0763.TypeEquals(PropertySymbolAccessor.PropertySymbolType(), symbolType))
                    {
                        object property = symbol;
                        string propertyName = (string)MemberInvoker.GetValue(SymbolReflection.NameProperty(), property, null);
                        string apiId = StringConcatenator.Concat("P:", BuildFullName(property));
                        bool isIndexer = (bool)MemberInvoker.GetValue(PropertySymbolAccessor.IsIndexerProperty(), property, null);
                        object containingType = MemberInvoker.GetValue(SymbolReflection.ContainingTypeProperty(), property, null);
                        bool inInterface = (byte)MemberInvoker.GetValue(TypeSymbolAccessor.TypeKindProperty(), containingType, null) == 7;
                        InstanceHolder0252.WriteAttribute(writer, "api", apiId);
                        XmlElementStarter.WriteStart(writer, "topicdata");
                        InstanceHolder0252.WriteAttribute(writer, "group", "api");
                        XmlEndElementWriter.WriteEnd(writer);
                        XmlElementStarter.WriteStart(writer, "apidata");
                        // An indexer is always published under the name "Item". Its getter and
                        // setter names below still use the property's own name.
                        InstanceHolder0252.WriteAttribute(writer, "name", isIndexer
                            ? "Item"
                            : propertyName);
                        InstanceHolder0252.WriteAttribute(writer, "group", "member");
                        InstanceHolder0252.WriteAttribute(writer, "subgroup", "property");
                        XmlEndElementWriter.WriteEnd(writer);
                        bool isStatic = (bool)MemberInvoker.GetValue(SymbolReflection.IsStaticProperty(), property, null);
                        bool isAbstract = (bool)MemberInvoker.GetValue(SymbolReflection.IsAbstractProperty(), property, null);
                        bool isVirtual = (bool)MemberInvoker.GetValue(SymbolReflection.IsVirtualProperty(), property, null);
                        XmlElementStarter.WriteStart(writer, "memberdata");
                        MemberModifiers modifiers = GetMemberModifiers(property, (int)MemberInvoker.GetValue(SymbolReflection.DeclaredAccessibilityProperty(), property, null));
                        InstanceHolder0252.WriteAttribute(writer, "visibility", HelpTopicWriter.GetVisibilityName(modifiers));
                        if (isStatic)
                        {
                            InstanceHolder0252.WriteAttribute(writer, "static", "true");
                        }
                        if (isIndexer)
                        {
                            // Indexers are flagged as the default member.
                            InstanceHolder0252.WriteAttribute(writer, "default", "true");
                        }
                        XmlEndElementWriter.WriteEnd(writer);
                        XmlElementStarter.WriteStart(writer, "proceduredata");
                        if (isAbstract | inInterface)
                        {
                            InstanceHolder0252.WriteAttribute(writer, "abstract", "true");
                        }
                        bool isVirtualOrInterface = isVirtual | inInterface;
                        InstanceHolder0252.WriteAttribute(writer, "virtual", InstanceHolder0394.ToLower(SingletonHolder0442.BoolToString(ref isVirtualOrInterface), CultureInfoProvider.GetCulture()));
                        XmlEndElementWriter.WriteEnd(writer);
                        // The preferred accessor decides both the propertydata flags and whether
                        // getter and setter elements are written. With neither Getter, Setter nor
                        // Both, none of them are written.
                        Accessors accessors = GetPreferredAccessor(property);
                        bool hasGetter = accessors == Accessors.Get || accessors == Accessors.GetAndSet;
                        bool hasSetter = accessors == Accessors.Set || accessors == Accessors.GetAndSet;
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
                            XmlEndElementWriter.WriteEnd(writer);
                        }
                        if (hasSetter)
                        {
                            XmlElementStarter.WriteStart(writer, "setter");
                            InstanceHolder0252.WriteAttribute(writer, "name", StringConcatenator.Concat("set_", propertyName));
                            XmlEndElementWriter.WriteEnd(writer);
                        }
                        // Parameters are written only when the value is an IEnumerable. A null
                        // value skips the element.
                        if (MemberInvoker.GetValue(PropertySymbolAccessor.ParametersProperty(), property, null) is IEnumerable parameters)
                        {
                            WriteParameters(namingMethod, parameters, writer);
                        }
                        object propertyType = MemberInvoker.GetValue(PropertySymbolAccessor.PropertyTypeProperty(), property, null);
                        if (propertyType != null)
                        {
                            // When the type's special-type value is 6, no returns element is
                            // written. The method branch applies the same rule.
                            if ((sbyte)MemberInvoker.GetValue(TypeSymbolAccessor.SpecialTypeProperty(), propertyType, null) != 6)
                            {
                                XmlElementStarter.WriteStart(writer, "returns");
                                WriteTypeReference(writer, propertyType, true);
                                XmlEndElementWriter.WriteEnd(writer);
                            }
                        }
                        WriteAssemblyInfo(project, namingMethod, property, writer);
                    }
                    else
                    {
                        if (InstanceHolder0763.TypeEquals(MethodSymbolAccessor.MethodSymbolType(), symbolType))
                        {
                            object method = symbol;
                            string methodName = (string)MemberInvoker.GetValue(SymbolReflection.NameProperty(), method, null);
                            // When HasItems(method) is true and a '.' occurs after the first
                            // character, the name keeps only the text after the last dot. The same
                            // condition later sets the eii attribute.
                            if (HasItems(method))
                            {
                                if (SingletonHolder1163.IndexOfCharacter(methodName, '.') > 0)
                                {
                                    methodName = SingletonHolder0873.Tail(methodName, methodName.LastIndexOf('.') + 1);
                                }
                            }
                            string apiId = StringConcatenator.Concat("M:", BuildFullName(method));
                            object containingType = MemberInvoker.GetValue(SymbolReflection.ContainingTypeProperty(), method, null);
                            bool inInterface = (byte)MemberInvoker.GetValue(TypeSymbolAccessor.TypeKindProperty(), containingType, null) == 7;
                            bool isConstructor = false;
                            bool isDestructor = false;
                            bool isOperator = false;
                            // Method kind 1 marks a constructor, 2 or 9 an operator, and 4 a
                            // destructor. Any other kind stays an ordinary method.
                            int methodKind = (int)MemberInvoker.GetValue(MethodSymbolAccessor.MethodKindProperty(), method, null);
                            if (methodKind == 1)
                            {
                                isConstructor = true;
                            }
                            else
                            {
                                if (methodKind == 2 || methodKind == 9)
                                {
                                    isOperator = true;
                                    // Operator names are shortened only when they start with
                                    // "op_". The three-character prefix is removed, and so is
                                    // anything from a '(' after the first character. For example,
                                    // "op_Implicit(X)" becomes "Implicit".
                                    if (methodName != null)
                                    {
                                        if (LumenMarker.GetLength(methodName) > 2)
                                        {
                                            if (InstanceHolder532.StartsWith(methodName, "op_"))
                                            {
                                                string operatorName = SingletonHolder0873.Tail(methodName, 3);
                                                if (SingletonHolder1163.IndexOfCharacter(operatorName, '(') > 0)
                                                {
                                                    operatorName = StringSlicer.Slice(operatorName, 0, SingletonHolder1163.IndexOfCharacter(operatorName, '('));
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
                            InstanceHolder0252.WriteAttribute(writer, "api", apiId);
                            // Unlike fields, events and properties, methods write no topicdata
                            // element before apidata.
                            XmlElementStarter.WriteStart(writer, "apidata");
                            if (isConstructor && !isDestructor)
                            {
                                // Constructors are always published under the name "#ctor",
                                // whatever their symbol name is.
                                InstanceHolder0252.WriteAttribute(writer, "name", "#ctor");
                            }
                            else
                            {
                                // A generic arity suffix is removed from the first backtick found
                                // after the first character. For example, "Map`2" becomes "Map". A
                                // null name is passed through unchanged.
                                InstanceHolder0252.WriteAttribute(writer, "name", methodName != null && SingletonHolder1163.IndexOfCharacter(methodName, '`') > 0
                                    ? StringSlicer.Slice(methodName,
                                        0, SingletonHolder1163.IndexOfCharacter(methodName, '`'))
                                    : methodName);
                            }
                            InstanceHolder0252.WriteAttribute(writer, "group", "member");
                            if (isConstructor && !isDestructor)
                            {
                                InstanceHolder0252.WriteAttribute(writer, "subgroup", "constructor");
                            }
                            else
                            {
                                // Operators get an extra subsubgroup. Destructors and ordinary
                                // methods share the plain "method" subgroup.
                                if (isOperator)
                                {
                                    InstanceHolder0252.WriteAttribute(writer, "subgroup", "method");
                                    InstanceHolder0252.WriteAttribute(writer, "subsubgroup", "operator");
                                }
                                else
                                {
                                    if (isDestructor)
                                    {
                                        InstanceHolder0252.WriteAttribute(writer, "subgroup", "method");
                                    }
                                    else
                                    {
                                        InstanceHolder0252.WriteAttribute(writer, "subgroup", "method");
                                    }
                                }
                            }
                            XmlEndElementWriter.WriteEnd(writer);
                            bool isStatic = (bool)MemberInvoker.GetValue(SymbolReflection.IsStaticProperty(), method, null);
                            bool isAbstract = (bool)MemberInvoker.GetValue(SymbolReflection.IsAbstractProperty(), method, null);
                            bool isVirtual = (bool)MemberInvoker.GetValue(SymbolReflection.IsVirtualProperty(), method, null);
                            XmlElementStarter.WriteStart(writer, "memberdata");
                            MemberModifiers modifiers = GetMemberModifiers(method, (int)MemberInvoker.GetValue(SymbolReflection.DeclaredAccessibilityProperty(), method, null));
                            InstanceHolder0252.WriteAttribute(writer, "visibility", HelpTopicWriter.GetVisibilityName(modifiers));
                            if (isStatic)
                            {
                                InstanceHolder0252.WriteAttribute(writer, "static", "true");
                            }
                            // Constructors and operators are flagged special. Destructors are not.
                            if (isConstructor | isOperator)
                            {
                                InstanceHolder0252.WriteAttribute(writer, "special", "true");
                            }
                            XmlEndElementWriter.WriteEnd(writer);
                            XmlElementStarter.WriteStart(writer, "proceduredata");
                            if (isAbstract | inInterface)
                            {
                                InstanceHolder0252.WriteAttribute(writer, "abstract", "true");
                            }
                            bool isVirtualOrInterface = isVirtual | inInterface;
                            InstanceHolder0252.WriteAttribute(writer, "virtual", InstanceHolder0394.ToLower(SingletonHolder0442.BoolToString(ref isVirtualOrInterface), CultureInfoProvider.GetCulture()));
                            if (HasItems(method))
                            {
                                InstanceHolder0252.WriteAttribute(writer, "eii", "true");
                            }
                            XmlEndElementWriter.WriteEnd(writer);
                            // The templates element is written only for a non-empty type-parameter
                            // collection. Length is read by name through reflection, so the
                            // collection must expose an int Length property.
                            if (MemberInvoker.GetValue(MethodSymbolAccessor.TypeParametersProperty(), method, null) is IEnumerable typeParameters
                                && (int) TalreLio.Core.Utils.ReflectionUtility.GetProperty("Length", typeParameters) > 0)
                            {
                                XmlElementStarter.WriteStart(writer, "templates");
                                WriteGenericTemplates(namingMethod, typeParameters, writer, false);
                                XmlEndElementWriter.WriteEnd(writer);
                            }
                            if (MemberInvoker.GetValue(MethodSymbolAccessor.ParametersProperty(), method, null) is IEnumerable parameters)
                            {
                                WriteParameters(namingMethod, parameters, writer);
                            }
                            object returnType = MemberInvoker.GetValue(MethodSymbolAccessor.ReturnTypeProperty(), method, null);
                            if (returnType != null)
                            {
                                if ((sbyte)MemberInvoker.GetValue(TypeSymbolAccessor.SpecialTypeProperty(), returnType, null) != 6)
                                {
                                    XmlElementStarter.WriteStart(writer, "returns");
                                    WriteTypeReference(writer, returnType, true);
                                    XmlEndElementWriter.WriteEnd(writer);
                                }
                            }
                            // Implemented members are listed only when HasItems reports them and
                            // the returned collection is not null. Each entry gets an "M:"
                            // identifier. Its containing type is added as a "T:" reference when
                            // one is present.
                            if (HasItems(method, out var implementedMembers) && implementedMembers != null)
                            {
                                XmlElementStarter.WriteStart(writer, "implements");
                                var enumerator = InstanceHolder472.GetEnumerator(implementedMembers);
                                try
                                {
                                    while (InstanceHolder081.MoveNext(enumerator))
                                    {
                                        var implemented = InstanceHolder482.GetCurrent(enumerator);
                                        XmlElementStarter.WriteStart(writer, "member");
                                        InstanceHolder0252.WriteAttribute(writer, "api", StringConcatenator.Concat("M:", BuildFullName(implemented)));
                                        object interfaceType = MemberInvoker.GetValue(SymbolReflection.ContainingTypeProperty(), implemented, null);
                                        if (interfaceType != null)
                                        {
                                            XmlElementStarter.WriteStart(writer, "type");
                                            InstanceHolder0252.WriteAttribute(writer, "api", StringConcatenator.Concat("T:", BuildFullName(interfaceType)));
                                            InstanceHolder0252.WriteAttribute(writer, "ref", "true");
                                            XmlEndElementWriter.WriteEnd(writer);
                                        }
                                        XmlEndElementWriter.WriteEnd(writer);
                                    }
                                }
                                finally
                                {
                                    if (enumerator is IDisposable disposable)
                                    {
                                        ObjectDisposer.Dispose(disposable);
                                    }
                                }
                                // This closes the implements element, after the loop has closed
                                // each member element.
                                XmlEndElementWriter.WriteEnd(writer);
                            }
                            WriteAssemblyInfo(project, namingMethod, method, writer);
                        }
                    }
                }
            }
        }
    }
}
