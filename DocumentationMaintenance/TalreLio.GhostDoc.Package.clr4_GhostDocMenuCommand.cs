/*
 * Writes the XML topic metadata for API reference pages: one set of elements for a type and one
 * for an overload group of members. Symbol data comes through reflection accessors, and kind
 * numbers are compared against local constants. WriteTypeTopic emits the type's topicdata,
 * apidata, typedata and templates, then hands its pages to WriteOverloadElements. That method
 * groups members by name, and WriteMemberElement decides whether each member gets a full topic or
 * only an api reference. WriteMemberTopic builds the overload topic id, re-rooting inherited
 * members under the containing type, and every method writes into an element the caller has
 * already opened.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;

namespace DocumentationMaintenance
{
    internal partial class ApiTopicWriter : AbstractService
    {
        #region Topic writing methods

        /// <summary>
        /// Writes the topic data of the specified type.
        /// </summary>
        /// <param name="project">The project object.</param>
        /// <param name="namingMethod">The help file naming method.</param>
        /// <param name="writer">The xml writer to which to write.</param>
        /// <param name="member">The type to write the topic for.</param>
        /// <param name="id">The id prefix to use for the topic.</param>
        /// <param name="subGroupName">The name of the subgroup.</param>
        /// <param name="pages">The members of the type.</param>
        /// <param name="additionalPages">The additional members of the type.</param>
        /// <param name="externallyVisible">true if the member is externally visible, otherwise false.</param>
        private void WriteTypeTopic(IProject project, HelpFileNamingMethod namingMethod, 
			XmlWriter writer, object member, string id, 
			string subGroupName, List<object> pages, List<object> additionalPages, bool externallyVisible)
        {
            // Local kind codes compared against the value read from TypeKindProperty. Any kind not
            // listed here, including ordinary classes, falls through to the "class" subgroup
            // below.
            const byte TypeKindDelegate = 3;
            const byte TypeKindEnum = 5;
            const byte TypeKindInterface = 7;
            const byte TypeKindModule = 8;
            const byte TypeKindStruct = 10;

            // The name read here may carry a generic arity suffix such as "List`1". It is trimmed
            // at the first backtick wherever it is written as a display name.
            string fullName = (string)SymbolReflection.NameProperty().GetValue(member, null);

            // The "T:" prefix marks a type id. The id passed in is concatenated in front of it for
            // the topic id, and that same combined value is passed to WriteContainers.
            string topicId = "T:" + BuildFullName(member);

            // This writes an attribute on the element the caller has already opened. XmlWriter
            // only accepts attributes before any child content, so this must come before the
            // topicdata element.
            writer.WriteAttributeString("id", string.Concat(id, topicId));

            writer.WriteStartElement("topicdata");
            // The check is "> 0", so a backtick at position 0 leaves the name as is. "List`1"
            // becomes "List".
            writer.WriteAttributeString("name", 
                (fullName.IndexOf('`') > 0) ? fullName.Substring(0, fullName.IndexOf('`')) : fullName);
            writer.WriteAttributeString("group", "list");
            writer.WriteAttributeString("subgroup", subGroupName);
            writer.WriteAttributeString("typeTopicId", topicId);
            writer.WriteEndElement();

            writer.WriteStartElement("apidata");
            writer.WriteAttributeString("name", 
                (fullName.IndexOf('`') > 0) ? fullName.Substring(0, fullName.IndexOf('`')) : fullName);
            writer.WriteAttributeString("group", "type");

            // This is the kind value compared against the constants above. It drives the apidata
            // subgroup, the abstract, sealed, serializable and layout attributes, and the
            // isInterface flag for templates.
            byte memberType = (byte)TypeSymbolAccessor.TypeKindProperty().GetValue(member, null);
            if (memberType == TypeKindInterface)
            {
                writer.WriteAttributeString("subgroup", "interface");
            }
            else if (memberType == TypeKindStruct)
            {
                writer.WriteAttributeString("subgroup", "structure");
            }
            else if (memberType == TypeKindEnum)
            {
                writer.WriteAttributeString("subgroup", "enumeration");
            }
            else if (memberType == TypeKindDelegate)
            {
                writer.WriteAttributeString("subgroup", "delegate");
            }
            else
            {
                writer.WriteAttributeString("subgroup", "class");
            }
            writer.WriteEndElement();

            writer.WriteStartElement("typedata");

            bool staticClass = (bool)SymbolReflection.IsStaticProperty().GetValue(member, null);
            bool abstractClass = (bool)SymbolReflection.IsAbstractProperty().GetValue(member, null);
            bool sealedClass = (bool)SymbolReflection.IsSealedProperty().GetValue(member, null);
            // GetMemberModifiers combines the symbol with its declared accessibility as an int.
            // GetVisibilityName then turns the result into the visibility attribute text.
            MemberModifiers modifiers = GetMemberModifiers(
                member, (int)SymbolReflection.DeclaredAccessibilityProperty().GetValue(member, null));

            writer.WriteAttributeString("visibility", 
                HelpTopicWriter.GetVisibilityName(modifiers));

            // Interfaces, modules, and abstract or static classes are all marked abstract. When
            // nothing matches, no abstract attribute is written at all, not "false".
            if ((memberType == TypeKindInterface || memberType == TypeKindModule) ||
                (abstractClass || staticClass))
            {
                writer.WriteAttributeString("abstract", "true");
            }
            // Interfaces never get a sealed attribute. A static class therefore ends up with both
            // abstract="true" and sealed="true".
            if (memberType != TypeKindInterface)
            {
                // Structs, enums, delegates and modules are always marked sealed. Other kinds are
                // sealed only when the symbol reports IsSealed or IsStatic.
                if (memberType == TypeKindStruct 
                    || memberType == TypeKindEnum 
                    || memberType == TypeKindDelegate
				    || memberType == TypeKindModule
				    )
                {
                    writer.WriteAttributeString("sealed", "true");
                }
                else if (sealedClass || staticClass)
                {
                    writer.WriteAttributeString("sealed", "true");
                }
            }

            // Interfaces are hard-coded as not serializable. For every other kind, the attribute
            // text comes from ContainsAttributeValue looking for System.SerializableAttribute on
            // the symbol.
            if (memberType == TypeKindInterface)
            {
                writer.WriteAttributeString("serializable", "false");
            }
            else
            {
                writer.WriteAttributeString("serializable",
                                            ContainsAttributeValue(member, "System.SerializableAttribute"));				
            }

            // Layout is not read from the symbol. Structs get "sequential", everything else gets
            // "auto", and format is always "ansi".
            if (memberType == TypeKindStruct)
            {
                writer.WriteAttributeString("layout", "sequential");
            }
            else
            {
                writer.WriteAttributeString("layout", "auto");
            }

            writer.WriteAttributeString("format", "ansi");
            writer.WriteEndElement();

            // Templates are only considered for symbols assignable to the named-type type. Their
            // type parameters are read as an IEnumerable whose "Length" property is read by
            // reflection.
            if (NamedTypeReflection.NamedTypeType().IsAssignableFrom(member.GetType()))
            {
                IEnumerable types = NamedTypeReflection.TypeParametersProperty().GetValue(member, null) as IEnumerable;

                if (types != null)
                {
                    // The templates element is only written when at least one type parameter
                    // exists, so a non-generic type has no empty templates element. The last
                    // argument tells WriteGenericTemplates whether the owner is an interface.
                    if ((int)ReflectionUtility.GetProperty("Length", types) > 0)
                    {
                        writer.WriteStartElement("templates");
                        WriteGenericTemplates(namingMethod, types, writer, (memberType == TypeKindInterface));
                        writer.WriteEndElement();
                    }
                }
            }

            // The elements wrapper is written only when either page list has entries. A null list
            // counts as empty here.
            if ((pages != null && pages.Count > 0) || (additionalPages != null && additionalPages.Count > 0))
            {
                writer.WriteStartElement("elements");
                WriteOverloadElements(project, namingMethod, writer, member, pages, additionalPages);
                writer.WriteEndElement();
            }

            // Containers are written last, after all typedata and elements children, with the same
            // combined id used for the id attribute.
            WriteContainers(project, namingMethod, member, writer, false, string.Concat(id, topicId));
        }

        /// <summary>
        /// Groups pages and additionalPages into entries of uniqueNames and writes one element per
        /// entry. An entry with several members is wrapped in an "Overload:" element; an entry with
        /// one member is written on its own. Members found in the lookup built from additionalPages
        /// get a full topic, and the rest get only an api reference.
        /// </summary>
        public void WriteOverloadElements(IProject project, HelpFileNamingMethod namingMethod, XmlWriter writer,
                                              object type, List<object> pages, List<object> additionalPages)
        {
            if (pages.Count > 0 || (additionalPages != null && additionalPages.Count > 0))
            {
                Dictionary<string, List<object>> uniqueNames = new Dictionary<string, List<object>>();

                // Both lists go into the same dictionary, so same-named members from pages and
                // additionalPages end up in one list under one key.
                FillDictionary(uniqueNames, pages);
                FillDictionary(uniqueNames, additionalPages);

                // This lookup is built from additionalPages alone. It is passed to
                // WriteMemberElement to decide between a full member topic and an api-only
                // element.
                Dictionary<object, object> additionalPageVisibilityLookup = CreateDictionaryWithAllValues(additionalPages);

                foreach (string name in uniqueNames.Keys)
                {
                    List<object> members = uniqueNames[name];

                    // With two or more members, an overload element is written whose api is
                    // "Overload:" plus the type's full name, a dot and the key without its arity.
                    // For example, type "N.T" and key "Add`1" give "Overload:N.T.Add".
                    if (members.Count > 1)
                    {
                        writer.WriteStartElement("element");

                        string elementName = (name.IndexOf('`') > 0) ?
                            name.Substring(0, name.IndexOf('`')) : name;
                        writer.WriteAttributeString("api",
                              "Overload:" + BuildFullName(type) + "." + elementName);

                        for (int c = members.Count, i = 0; i < c; i++)
                        {
                            object item = members[i];

                            WriteMemberElement(project, namingMethod, writer,
                                                additionalPageVisibilityLookup, item);
                        }
                        writer.WriteEndElement();
                    }
                    else
                    {
                        // A single member is not wrapped in an overload element and is written
                        // straight into the current elements container.
                        WriteMemberElement(project, namingMethod,
                                           writer, additionalPageVisibilityLookup, members[0]);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the short name used for a property or method. Indexers map to "Item" and
        /// constructors map to "#ctor". Any symbol that is neither a property nor a method yields
        /// an empty string.
        /// </summary>
        private string GetMemberShortName(object member)
        {
            const int MethodKindConstructor = 1;
            const int MethodKindConversion = 2;
            const int MethodKindExplicitInterfaceImplementation = 8;

            Type type = member.GetType();

            if (PropertySymbolAccessor.PropertySymbolType().IsAssignableFrom(type))
            {
                if ((bool)PropertySymbolAccessor.IsIndexerProperty().GetValue(member, null))
                {
                    return "Item";
                }
                else
                {
                    return (string)SymbolReflection.NameProperty().GetValue(member, null);
                }
            }
            else if (MethodSymbolAccessor.MethodSymbolType().IsAssignableFrom(type))
            {
                // This variable holds the method kind, which is compared against the constants
                // above, not a parameter count.
                int parameters = (int)MethodSymbolAccessor.MethodKindProperty().GetValue(member, null);

                if (parameters == MethodKindConstructor)
                {
                    return "#ctor";
                }
                else if (parameters == MethodKindConversion)
                {
                    return (string)SymbolReflection.NameProperty().GetValue(member, null);
                }
                else if (parameters == MethodKindExplicitInterfaceImplementation)
                {
                    string name = (string)SymbolReflection.NameProperty().GetValue(member, null);

                    // The check is "> 0", so a name whose only dot is at position 0 is returned
                    // unchanged.
                    if (name.IndexOf('.') > 0)
                    {
                        name = name.Substring(name.LastIndexOf('.') + 1);
                    }

                    return name;
                }
                else
                {
                    return (string)SymbolReflection.NameProperty().GetValue(member, null);
                }
            }

            return String.Empty;
        }

        /// <summary>
        /// Writes the overload topic data of the specified members.
        /// </summary>
        /// <param name="project">The project object.</param>
        /// <param name="namingMethod">The help file naming method.</param>
        /// <param name="writer">The xmlwriter to which to write.</param>
        /// <param name="type">The type that contains the members.</param>
        /// <param name="members">The members to write the topic for.</param>
        private void WriteMemberTopic(IProject project, HelpFileNamingMethod namingMethod, 
            XmlWriter writer, object type, List<object> members)
        {
            const int MethodKindConstructor = 1;
            const int MethodKindConversion = 2;
            const int MethodKindUserDefinedOperator = 9;

            object firstMember = members[0];
            Type firstType = firstMember.GetType();

            string memberId = GetMemberPrefix(firstMember);
            string firstMemberName = (string)SymbolReflection.MetadataNameProperty().GetValue(firstMember, null);

            string caption = "method";
            bool isConstructor = false;
            bool isOperator = false;

            if (MethodSymbolAccessor.MethodSymbolType().IsAssignableFrom(firstType))
            {
                int parameters = (int)MethodSymbolAccessor.MethodKindProperty().GetValue(firstMember, null);

                // Conversions and user-defined operators are both treated as operators. This adds
                // subsubgroup="operator" to apidata and allows the metadata name to be cut at '('.
                if (parameters == MethodKindConversion || parameters == MethodKindUserDefinedOperator)
                {
                    isOperator = true;
                }
                else if (parameters == MethodKindConstructor)
                {
                    isConstructor = true;
                }
            }

            if (PropertySymbolAccessor.PropertySymbolType().IsAssignableFrom(firstType))
            {
                caption = "property";
            }

            // This drops the first two characters of the prefix string. For
            // "M:N.T.Foo(System.Int32)", id becomes "N.T.Foo(System.Int32)", and the next step
            // cuts it to "N.T.Foo".
            string id = memberId.Substring(2);

            if (id.IndexOf('(') > 0)
            {
                id = id.Substring(0, id.IndexOf('('));

                // An operator's metadata name is trimmed at '(' only when the id itself contained
                // a parameter list.
                if (isOperator)
                {
                    if (firstMemberName.IndexOf('(') > 0)
                    {
                        firstMemberName = firstMemberName.Substring(0, firstMemberName.IndexOf('('));
                    }
                }
            }

            bool isInherited = false;
            string typeName = BuildFullName(type);

            if (typeName != null)
            {
                // A member counts as inherited when its id is longer than the type's name and does
                // not start with it, ignoring case. For example, with typeName "N.Derived" and id
                // "N.Base.Foo", the last segment "Foo" is kept and id becomes "N.Derived.Foo".
                if (id.Length > typeName.Length)
                {
                    if (!id.StartsWith(typeName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        isInherited = true;

                        // By this point id has usually been cut at '(', so the dot-only branch
                        // normally picks the start of the last segment.
                        int start = id.IndexOf('(');

                        if (start > 0)
                        {
                            int mark = id.LastIndexOf('.', start) + 1;

                            start = mark;
                        }
                        else
                        {
                            int mark = id.LastIndexOf('.') + 1;

                            start = mark;
                        }				

                        id = typeName + "." + id.Substring(start);
                    }
                }
            }

            // The constructor override is applied after the id work, so it only affects the
            // displayed names and caption, not the topic id.
            if (isConstructor)
            {
                firstMemberName = ".ctor";
                caption = "constructor";
            }

            var helpFileName = id;

            // Backtick suffixes are stripped only while the last backtick sits after the last dot.
            // "N.T.Foo``1" first becomes "N.T.Foo`" and then "N.T.Foo". In "N.List`1.Add", the
            // backtick comes before the last dot, so the loop stops at once.
            var backtickIndex = helpFileName.LastIndexOf('`');
            while (backtickIndex > 0)
            {
                var index = helpFileName.LastIndexOf('.');
                if (index >= 0 && index >= backtickIndex)
                    break;

                helpFileName = helpFileName.Substring(0, backtickIndex);
                backtickIndex = helpFileName.LastIndexOf('`');
            }

            writer.WriteAttributeString("id", string.Concat("Overload:", helpFileName));

            writer.WriteStartElement("topicdata");
            writer.WriteAttributeString("name",
                (firstMemberName.IndexOf('`') > 0) ? firstMemberName.Substring(0, firstMemberName.IndexOf('`')) : firstMemberName);
            writer.WriteAttributeString("group", "list");
            writer.WriteAttributeString("subgroup", "overload");
            writer.WriteAttributeString("memberSubgroup", caption);
            writer.WriteAttributeString("pseudo", "true");
            // The all-members topic id is always built from the containing type, whether or not
            // the members are inherited.
            writer.WriteAttributeString("allMembersTopicId", string.Concat("AllMembers.T:", BuildFullName(type)));

            // For inherited members, parentTopicId points at the overload topic under the
            // declaring type. It is built from the unmodified prefix without its parameter list,
            // for example "Overload:N.Base.Foo".
            if (isInherited)
            {
                var idSub = memberId.Substring(2);

                if (idSub.IndexOf('(') > 0)
                {
                    idSub = idSub.Substring(0, idSub.IndexOf('('));
                }

                writer.WriteAttributeString("allInherited", "true");

                writer.WriteAttributeString("parentTopicId",
                    string.Concat("Overload:", idSub));
            }

            writer.WriteEndElement();

            writer.WriteStartElement("apidata");
            writer.WriteAttributeString("name", 
                (firstMemberName.IndexOf('`') > 0) ? firstMemberName.Substring(0, firstMemberName.IndexOf('`')) : firstMemberName);
            writer.WriteAttributeString("group", "member");
            writer.WriteAttributeString("subgroup", caption);
            if (isOperator)
            {
                writer.WriteAttributeString("subsubgroup", "operator");
            }
            writer.WriteEndElement();

            if (members != null)
            {
                if (members.Count > 0)
                {
                    writer.WriteStartElement("elements");

                    for (int c = members.Count, i = 0; i < c; i++)
                    {
                        object item = members[i];

                        writer.WriteStartElement("element");

                        // Members whose prefix matches the containing type's name, as judged by
                        // DoesNotMatchPrefix, get a full topic via the four-argument
                        // WriteMemberTopic. Any other member gets only an api attribute.
                        if (!DoesNotMatchPrefix(typeName, item))
                        {
                            WriteMemberTopic(project, namingMethod, writer, item);
                        }
                        else
                        {
                            writer.WriteAttributeString("api", GetMemberPrefix(item));
                        }

                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                }
            }

            // Only one trailing arity suffix is removed here, and only when it follows the last
            // dot. "N.T.Foo`1" becomes "N.T.Foo".
            string innerId = id;
            var backtickPosition = id.LastIndexOf('`');

            if (backtickPosition > 0)
            {
                if (backtickPosition > id.LastIndexOf('.'))
                {
                    innerId = id.Substring(0, backtickPosition);
                }
            }            

            // Inherited overloads are indexed through WriteMemberIndex against the containing
            // type. Declared overloads go through WriteProjectIndex using the first member.
            if (isInherited)
            {
                WriteMemberIndex(project, namingMethod, type, writer, true, 
                             string.Concat("Overload:", innerId)); 
            }
            else
            {
                WriteProjectIndex(null, project, namingMethod, firstMember, 
                                writer, string.Concat("Overload:", innerId));
            }
        }

        /// <summary>
        /// Writes an element for the specified member to the specified xmlwriter.
        /// </summary>
        /// <param name="project">The project object.</param>
        /// <param name="namingMethod">The help file naming method.</param>
        /// <param name="writer">The xmlwriter to which to write.</param>
        /// <param name="includedMembers">The members whose topic is written in full.</param>
        /// <param name="member">The member for which to write the element.</param>
        private void WriteMemberElement(IProject project, HelpFileNamingMethod namingMethod, 
            XmlWriter writer, Dictionary<object, object> includedMembers, object member)
        {
            // Both branches wrap the member in an "element". Members found in the lookup receive
            // the full topic written by the four-argument WriteMemberTopic, and all others receive
            // only their prefix as the api attribute.
            if (includedMembers.ContainsKey(member))
            {
                writer.WriteStartElement("element");

                WriteMemberTopic(project, namingMethod, writer, member);

                writer.WriteEndElement();
            }
            else
            {
                writer.WriteStartElement("element");
                writer.WriteAttributeString("api", GetMemberPrefix(member));
                writer.WriteEndElement();
            }
        }
        #endregion
    }
}
