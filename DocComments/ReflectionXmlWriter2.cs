/*
 * Turns a selected code element into XML "api" fragments and appends them all to one
 * StringBuilder. WriteReflectionInfo2 checks the element's kind in a fixed order and writes one
 * api element for it. For types it then adds member-list fragments (all members, methods,
 * operators, properties, events, fields) and one fragment for each name shared by several members.
 * Reflection-model types (INamespace, ITypeDeclaration, IMember and the like) are handled by
 * BuildClassInfo, and EnvDTE code-model types by BuildCodeModelInfo and TopicWriter. Each fragment
 * has its own XmlWriter with the shared settings, and only members that are keys of
 * multipleMsdnItems are listed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Xml;

using EnvDTE;
using EnvDTE80;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Utils;
using TalreLio.GhostDoc;

namespace DocComments
{
    /// <summary>
    /// Writes reflection XML ("api" elements) for code elements.
    /// </summary>
    internal sealed class ReflectionXmlWriter2
    {
        /// <summary>
        /// Built once in the constructor and given to every XmlWriter this class creates, so all
        /// fragments are formatted the same way.
        /// </summary>
        private readonly XmlWriterSettings settings;

        /// <summary>
        /// Sets up the shared writer settings and nothing else, so a single instance can write any
        /// number of elements.
        /// </summary>
        public ReflectionXmlWriter2()
        {
            settings = new XmlWriterSettings();
            // Indented output puts each fragment's child elements on their own lines inside the
            // StringBuilder.
            settings.Indent = true;
            // Many writers append to the same StringBuilder one after another. Without this
            // setting each fragment would start with its own XML declaration in the middle of the
            // text.
            settings.OmitXmlDeclaration = true;
            // With character checking off, names or text holding characters outside XML's allowed
            // ranges are written as they are, and the writer does not throw.
            settings.CheckCharacters = false;
        }

        /// <summary>
        /// Writes the reflection information of the specified namespaces to <paramref name="sb"/>.
        /// </summary>
        /// <param name="multipleMsdnItems">The multiple MSDN items.</param>
        /// <param name="path">The path.</param>
        /// <param name="namespaces">The namespaces.</param>
        /// <param name="project">The project.</param>
        /// <param name="sb">The sb.</param>
        /// <param name="language">The language.</param>
        public void WriteNamespaceReflectionInfo(IDictionary<object, StringBuilder> multipleMsdnItems, 
            string path, Collection<CodeNamespace> namespaces, IProject project, 
            StringBuilder sb, CodeLanguage language)
        {
            // namingMethod is always MemberName on this path.
            HelpFileNamingMethod namingMethod = HelpFileNamingMethod.MemberName;

            // The writer appends to sb, and disposing it at the end of the using block flushes the
            // buffered api element into the builder.
            using (XmlWriter xmlWriter = XmlWriter.Create(sb, settings))
            {
                xmlWriter.WriteStartElement("api");

                // The namespace topic is written with CodeLanguage.Unknown, whatever the language
                // argument holds.
                TopicWriter.WriteNamespaceTopic(namingMethod, path, namespaces, 
                    xmlWriter, CodeLanguage.Unknown);

                xmlWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// Builds the element.
        /// </summary>
        /// <param name="reference">The reference.</param>
        /// <param name="multipleMsdnItems">The multiple MSDN items.</param>
        /// <param name="currentElement">The current element.</param>
        /// <param name="path">The path.</param>
        /// <param name="project">The project.</param>
        /// <param name="sb">The sb.</param>
        /// <param name="language">The language.</param>
        public void WriteReflectionInfo2(Hashtable reference, IDictionary<object, StringBuilder> multipleMsdnItems,
            object currentElement, string path,
            IProject project, StringBuilder sb,
            CodeLanguage language)
        {
            // namingMethod is always MemberName here and is passed unchanged to every topic and
            // member-list writer.
            HelpFileNamingMethod namingMethod = HelpFileNamingMethod.MemberName;
            // Both flags are fixed at false. ITypeDeclaration output therefore leaves out the
            // hierarchy, and BuildClassInfo reads no inherited members.
            bool includeHierarchy = false;
            bool includeInheritedMembers = false;

            // This using block must close before the member lists are built further down.
            // Disposing flushes the element's own api fragment into sb, so it comes before every
            // member-list fragment.
            using (XmlWriter xmlWriter = XmlWriter.Create(sb, settings))
            {
                // The first matching branch wins, and the reflection-model interfaces are tested
                // before the EnvDTE types. An object that matches none of the branches gets no api
                // element.
                if (currentElement is INamespace)
                {
                    xmlWriter.WriteStartElement("api");
                    ((INamespace)currentElement).WriteReflectionInfo(namingMethod, xmlWriter);
                    xmlWriter.WriteEndElement();
                }
                else if (currentElement is INamespaceDeclaration)
                {
                    xmlWriter.WriteStartElement("api");
                    ((INamespaceDeclaration)currentElement).WriteReflectionInfo(namingMethod, xmlWriter);
                    xmlWriter.WriteEndElement();
                }
                else if (currentElement is ITypeDeclaration)
                {
                    xmlWriter.WriteStartElement("api");
                    ((ITypeDeclaration)currentElement).WriteReflectionInfo(namingMethod, xmlWriter, includeHierarchy);
                    xmlWriter.WriteEndElement();
                }
                else if (currentElement is IMember)
                {
                    xmlWriter.WriteStartElement("api");
                    ((IMember)currentElement).WriteReflectionInfo(reference, namingMethod, xmlWriter);
                    xmlWriter.WriteEndElement();
                }
                else if (currentElement is CodeNamespace)
                {
                    xmlWriter.WriteStartElement("api");
                    // Each EnvDTE branch gives the matching TopicWriter method the project and the
                    // caller's language. The single api element around it comes from this method.
                    TopicWriter.WriteNamespaceTopic(namingMethod, (CodeNamespace)currentElement, xmlWriter, language);
                    xmlWriter.WriteEndElement();
                }
                else if (currentElement is CodeClass2)
                {
                    xmlWriter.WriteStartElement("api");
                    TopicWriter.WriteClassTopic(namingMethod, (CodeClass2)currentElement, xmlWriter, project, language);
                    xmlWriter.WriteEndElement();
                }
                else if (currentElement is CodeFunction)
                {
                    xmlWriter.WriteStartElement("api");
                    TopicWriter.WriteMethodTopic(reference, namingMethod, (CodeFunction)currentElement, xmlWriter, project, language);
                    xmlWriter.WriteEndElement();
                }
                else if (currentElement is CodeProperty2)
                {
                    xmlWriter.WriteStartElement("api");
                    TopicWriter.WritePropertyTopic(namingMethod, (CodeProperty2)currentElement, xmlWriter, project, language);
                    xmlWriter.WriteEndElement();
                }
                else if (currentElement is CodeVariable)
                {
                    xmlWriter.WriteStartElement("api");
                    TopicWriter.WriteFieldTopic(namingMethod, (CodeVariable)currentElement, xmlWriter, project, language);
                    xmlWriter.WriteEndElement();
                }
                else if (currentElement is CodeInterface2)
                {
                    xmlWriter.WriteStartElement("api");
                    TopicWriter.WriteInterfaceTopic(namingMethod, (CodeInterface2)currentElement, xmlWriter, project, language);
                    xmlWriter.WriteEndElement();
                }
                else if (currentElement is CodeStruct2)
                {
                    xmlWriter.WriteStartElement("api");
                    TopicWriter.WriteStructTopic(namingMethod, (CodeStruct2)currentElement, xmlWriter, project, language);
                    xmlWriter.WriteEndElement();
                }
                else if (currentElement is CodeDelegate2)
                {
                    xmlWriter.WriteStartElement("api");
                    TopicWriter.WriteDelegateTopic(namingMethod, (CodeDelegate2)currentElement, xmlWriter, project, language);
                    xmlWriter.WriteEndElement();
                }
                else if (currentElement is CodeEnum)
                {
                    xmlWriter.WriteStartElement("api");
                    TopicWriter.WriteEnumTopic(namingMethod, (CodeEnum)currentElement, xmlWriter, project, language);
                    xmlWriter.WriteEndElement();
                }
            }

            // The second dispatch adds member lists and overload fragments for types only.
            // Namespaces, single members, delegates and enums end with the one element written
            // above.
            if (currentElement is ITypeDeclaration)
            {
                BuildClassInfo(namingMethod, multipleMsdnItems, currentElement, 
                    sb, includeInheritedMembers, includeHierarchy);
            }
            else if(currentElement is CodeClass2)
            {
                // The class name that labels the member topics is taken from
                // TopicWriter.GetReflectionName with the caller's language. The member topics
                // themselves are later written with CodeLanguage.Unknown.
                BuildCodeModelInfo(reference, namingMethod, multipleMsdnItems, 
                    currentElement, TopicWriter.GetReflectionName((CodeClass2)currentElement, language), 
                    project, sb);
            }
            else if (currentElement is CodeInterface2)
            {
                BuildCodeModelInfo(reference, namingMethod, multipleMsdnItems, 
                    currentElement, TopicWriter.GetReflectionName((CodeInterface2)currentElement, language), 
                    project, sb);
            }
            else if (currentElement is CodeStruct2)
            {
                BuildCodeModelInfo(reference, namingMethod, multipleMsdnItems, 
                    currentElement, TopicWriter.GetReflectionName((CodeStruct2)currentElement, language), 
                    project, sb);
            }
        }

        /// <summary>
        /// Sorts the members of a reflection-model type into category lists and name groups. It
        /// then writes one fragment for each non-empty category and one for each name group that
        /// counts as overloaded here.
        /// </summary>
        private void BuildClassInfo(HelpFileNamingMethod namingMethod, 
            IDictionary<object, StringBuilder> multipleMsdnItems, 
            object typeElement, StringBuilder sb, 
            bool includeInheritedMembers, bool includeHierarchy)
        {
            if (typeElement is ITypeDeclaration)
            {
                ITypeDeclaration typeDeclaration = (ITypeDeclaration)typeElement;
                
                // Members are read from the declaration's Parent as an IClassInterface. If Parent
                // is not one, or it has no InnerMembers, nothing is written.
                IClassInterface parent = typeDeclaration.Parent as IClassInterface;
                if (parent != null)
                {
                    MemberCollection classMembers = parent.InnerMembers;

                    if (classMembers != null)
                    {
                        // shortNames maps each name, with any generic arity removed, to every
                        // member that carries it. The category collections feed the six member
                        // lists.
                        Dictionary<string, MemberCollection> shortNames = 
                            new Dictionary<string, MemberCollection>();
                        MemberCollection allMembers = new MemberCollection();
                        MemberCollection methods = new MemberCollection();
                        MemberCollection operators = new MemberCollection();
                        MemberCollection properties = new MemberCollection();
                        MemberCollection events = new MemberCollection();
                        MemberCollection fields = new MemberCollection();
                        MemberCollection inheritedMembers = new MemberCollection();
                        MemberCollection inheritedMethods = new MemberCollection();
                        MemberCollection inheritedOperators = new MemberCollection();
                        MemberCollection inheritedProperties = new MemberCollection();
                        MemberCollection inheritedEvents = new MemberCollection();
                        MemberCollection inheritedFields = new MemberCollection();

                        // A member is listed only if it is a key of multipleMsdnItems. All other
                        // members are left out of every collection.
                        for (int i = 0, count = classMembers.Count; i < count; i++)
                        {
                            IMember member = classMembers[i];

                            if (multipleMsdnItems.ContainsKey(member))
                            {
                                allMembers.Add(member);

                                string memberShortName = member.FullyQualifiedName;
                                // The backtick search starts after the last dot, so only the final
                                // name segment is trimmed. Example: "NS.Foo.Bar`1" has its last
                                // '.' at 6, the search from 7 finds '`' at 10, and the key becomes
                                // "NS.Foo.Bar". With no backtick, IndexOf gives -1 and the name
                                // stays as it is.
                                int arityIndex = memberShortName.IndexOf('`',
                                    memberShortName.LastIndexOf('.') + 1);
                                if (arityIndex > 0)
                                {
                                    memberShortName = 
                                        memberShortName.Substring(0, arityIndex);
                                }

                                // Operators are keyed by OperatorName instead, so all overloads of
                                // one operator share a group.
                                if (member is IOperator)
                                {
                                    memberShortName = ((IOperator)member).OperatorName;
                                }

                                // The first member with a given key creates the group, and later
                                // members with that key join it.
                                if (!shortNames.ContainsKey(memberShortName))
                                {
                                    shortNames[memberShortName] = new MemberCollection();
                                    shortNames[memberShortName].Add(member);
                                }
                                else
                                {
                                    shortNames[memberShortName].Add(member);
                                }

                                // IOperator is tested first, so an operator that is also an
                                // IMethod goes only to operators. Constructors, destructors and
                                // members of any other kind stay only in allMembers and their name
                                // group.
                                if (member is IOperator)
                                {
                                    operators.Add(member);
                                }
                                else if (member is IMethod &&
                                   (!((IMethod)member).IsConstructor && !((IMethod)member).IsDestructor))
                                {
                                    methods.Add(member);
                                }
                                else if (member is IPropertyBase)
                                {
                                    properties.Add(member);
                                }
                                else if (member is IEvent)
                                {
                                    events.Add(member);
                                }
                                else if (member is IField || member is IConstant)
                                {
                                    fields.Add(member);
                                }
                            }
                        }

                        // WriteReflectionInfo2 passes false for both flags, so this block is
                        // skipped there. The inherited collections then stay empty but not null.
                        if (includeHierarchy || includeInheritedMembers)
                        {
                            MemberCollection innerInheritedMembers = 
                                parent.GetInheritedMembers(includeHierarchy,
                                includeInheritedMembers);

                            for (int i = 0, count = innerInheritedMembers.Count; i < count; i++)
                            {
                                IMember member = innerInheritedMembers[i];
                                inheritedMembers.Add(member);

                                // Inherited members are keyed by Name cut at its first backtick,
                                // not by FullyQualifiedName. Example: "Item`1" becomes "Item". A
                                // name that starts with a backtick stays whole, because the check
                                // needs an index above zero.
                                string memberShortName = member.Name;
                                if (memberShortName.IndexOf('`') > 0)
                                {
                                    memberShortName =
                                        memberShortName.Substring(0, memberShortName.IndexOf('`'));
                                }

                                if (member is IOperator)
                                {
                                    memberShortName = ((IOperator)member).OperatorName;
                                }

                                if (!shortNames.ContainsKey(memberShortName))
                                {
                                    shortNames[memberShortName] = new MemberCollection();
                                    shortNames[memberShortName].Add(member);
                                }
                                else
                                {
                                    shortNames[memberShortName].Add(member);
                                }

                                if (member is IOperator)
                                {
                                    inheritedOperators.Add(member);
                                }
                                else if (member is IMethod &&
                                    (!((IMethod)member).IsConstructor && !((IMethod)member).IsDestructor))
                                {
                                    inheritedMethods.Add(member);
                                }
                                else if (member is IPropertyBase)
                                {
                                    inheritedProperties.Add(member);
                                }
                                else if (member is IEvent)
                                {
                                    inheritedEvents.Add(member);
                                }
                                else if (member is IField || member is IConstant)
                                {
                                    inheritedFields.Add(member);
                                }
                            }
                        }

                        // The six lists are written in this fixed order, each with its own prefix
                        // and resource suffix. BuildMemberAsync skips any list whose own and
                        // inherited collections are both empty.
                        BuildMemberAsync(namingMethod, sb, "AllMembers.",
                            "members", parent, allMembers, 
                            inheritedMembers, includeInheritedMembers);
                        BuildMemberAsync(namingMethod, sb, "Methods.", 
                            "Methods", parent, methods, 
                            inheritedMethods, includeInheritedMembers);
                        BuildMemberAsync(namingMethod, sb, "Operators.", 
                            "Operators", parent, operators, 
                            inheritedOperators, includeInheritedMembers);
                        BuildMemberAsync(namingMethod, sb, "Properties.", 
                            "Properties", parent, properties, 
                            inheritedProperties, includeInheritedMembers);
                        BuildMemberAsync(namingMethod, sb, "Events.", 
                            "Events", parent, events, 
                            inheritedEvents, includeInheritedMembers);
                        BuildMemberAsync(namingMethod, sb, "Fields.", 
                            "Fields", parent, fields, 
                            inheritedFields, includeInheritedMembers);

                        // Groups are visited in the dictionary's key order, which is not
                        // guaranteed to follow the order in which members were added.
                        foreach (string memberShortName in shortNames.Keys)
                        {
                            MemberCollection shortNamedMemberColl = shortNames[memberShortName];

                            // A group gets an overload fragment only if it has at least two
                            // members and at least one of them has this parent as its Parent.
                            // Example: two "Add" members that both come from other types produce
                            // nothing, but if one is declared on parent, the fragment is written.
                            if (shortNamedMemberColl.Count > 1 &&
                                !OverloadsMoreParentTypes(parent, shortNamedMemberColl))
                            {
                                using (XmlWriter xmlWriter = XmlWriter.Create(sb, settings))
                                {
                                    // The newline goes straight into sb before this writer outputs
                                    // anything, so it separates the new api element from the
                                    // fragment before it.
                                    StringBuilder memberBuilder = 
                                        sb.Append(Environment.NewLine);

                                    xmlWriter.WriteStartElement("api");

                                    parent.WriteOverloadMembersReflectionInfo(namingMethod, 
                                        xmlWriter, shortNamedMemberColl);

                                    xmlWriter.WriteEndElement();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes one member-list api fragment for a category, using the given prefix and resource
        /// suffix, when there is at least one own or inherited member. Otherwise it appends
        /// nothing, not even the separating newline.
        /// </summary>
        private void BuildMemberAsync(HelpFileNamingMethod namingMethod,
            StringBuilder sb, string threadNamePrefix, string resourceNameSuffix,
            IClassInterface parent, MemberCollection memberColl,
            MemberCollection inheritedMemberColl, bool includeInheritedMembers)
        {
            // A null inherited collection counts as empty, so only the own members decide whether
            // anything is written.
            if (memberColl.Count > 0 || (inheritedMemberColl != null && 
                inheritedMemberColl.Count > 0))
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(sb, settings))
                {
                    StringBuilder memberBuilder = sb.Append(Environment.NewLine);

                    xmlWriter.WriteStartElement("api");

                    // WriteMembersReflectionInfo on parent writes the list's content. This method
                    // only supplies the api wrapper and the separator.
                    parent.WriteMembersReflectionInfo(namingMethod, 
                        xmlWriter, threadNamePrefix, resourceNameSuffix, 
                        memberColl, inheritedMemberColl, includeInheritedMembers);                    

                    xmlWriter.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Does the same job as BuildClassInfo for EnvDTE code-model types. It reads the members
        /// through the code model, sorts them into categories and name groups, and writes each part
        /// through TopicWriter.
        /// </summary>
        private void BuildCodeModelInfo(Hashtable reference, HelpFileNamingMethod namingMethod,
            IDictionary<object, StringBuilder> multipleMsdnItems,
            object typeElement, string className, IProject project,
            StringBuilder sb)
        {
            // Members is read by name through ReflectionUtility, so one method serves classes,
            // interfaces and structs. If the result is not a CodeElements collection, the as cast
            // gives null and nothing is written.
            EnvDTE.CodeElements codeMembers =
                    ReflectionUtility.GetProperty("Members", typeElement) as EnvDTE.CodeElements;

            if (codeMembers != null)
            {
                Dictionary<string, Collection<EnvDTE.CodeElement>> shortNames = 
                    new Dictionary<string, Collection<EnvDTE.CodeElement>>();
                Collection<EnvDTE.CodeElement> allMembers = new Collection<EnvDTE.CodeElement>();
                Collection<EnvDTE.CodeElement> methods = new Collection<EnvDTE.CodeElement>();
                Collection<EnvDTE.CodeElement> operators = new Collection<EnvDTE.CodeElement>();
                Collection<EnvDTE.CodeElement> properties = new Collection<EnvDTE.CodeElement>();
                Collection<EnvDTE.CodeElement> events = new Collection<EnvDTE.CodeElement>();
                Collection<EnvDTE.CodeElement> fields = new Collection<EnvDTE.CodeElement>();

                int count = codeMembers.Count;
                // EnvDTE CodeElements.Item is indexed from 1, so the loop runs from 1 through
                // Count inclusive.
                for (int i = 1; i <= count; i++)
                {
                    EnvDTE.CodeElement codeMember = codeMembers.Item(i);

                    // Nested classes, interfaces, structs, delegates and enums are skipped, so
                    // only members of the type itself are considered.
                    if (!(codeMember is EnvDTE.CodeClass) && !(codeMember is EnvDTE.CodeInterface) && 
                        !(codeMember is EnvDTE.CodeStruct) && !(codeMember is EnvDTE.CodeDelegate) && 
                        !(codeMember is EnvDTE.CodeEnum))
                    {
                        // As in BuildClassInfo, only elements that are keys of multipleMsdnItems
                        // are collected.
                        if (multipleMsdnItems.ContainsKey(codeMember))
                        {
                            allMembers.Add(codeMember);
                            string memberShortName = codeMember.Name;

                            // Elements for which CodeModelHelper.IsOrdinaryFunction returns true
                            // all share the key "#ctor", whatever their Name. All other elements
                            // are keyed by their plain Name.
                            if (CodeModelHelper.IsOrdinaryFunction(codeMember))
                            {
                                memberShortName = "#ctor";
                            }

                            if (!shortNames.ContainsKey(memberShortName))
                            {
                                shortNames[memberShortName] = new Collection<EnvDTE.CodeElement>();
                                shortNames[memberShortName].Add(codeMember);
                            }
                            else
                            {
                                shortNames[memberShortName].Add(codeMember);
                            }

                            // A conversion method goes to operators. A CodeFunction that is
                            // neither IsOrdinaryFunction nor IsOperatorMethod goes to methods.
                            // Operator methods that IsConversionMethod rejects stay only in
                            // allMembers and their name group.
                            if (CodeModelHelper.IsConversionMethod(codeMember))
                            {
                                operators.Add(codeMember);
                            }
                            else if (codeMember is EnvDTE.CodeFunction &&
                                (!CodeModelHelper.IsOrdinaryFunction(codeMember) && !CodeModelHelper.IsOperatorMethod(codeMember)))
                            {
                                methods.Add(codeMember);
                            }
                            else if (codeMember is EnvDTE.CodeProperty)
                            {
                                properties.Add(codeMember);
                            }
                            else if (codeMember is EnvDTE80.CodeEvent)
                            {
                                events.Add(codeMember);
                            }
                            else if (codeMember is EnvDTE.CodeVariable)
                            {
                                fields.Add(codeMember);
                            }
                        }
                    }
                }

                // These six calls mirror the order in BuildClassInfo. Every list is written with
                // CodeLanguage.Unknown, and empty lists are skipped inside InsertCodeModelAsync.
                InsertCodeModelAsync(namingMethod, sb, "AllMembers.",
                    "members", typeElement, className, allMembers, 
                    project, CodeLanguage.Unknown);
                InsertCodeModelAsync(namingMethod, sb, "Methods.", 
                    "Methods", typeElement, className, methods, 
                    project, CodeLanguage.Unknown);
                InsertCodeModelAsync(namingMethod, sb, "Operators.", 
                    "Operators", typeElement, className, operators, 
                    project, CodeLanguage.Unknown);
                InsertCodeModelAsync(namingMethod, sb, "Properties.", 
                    "Properties", typeElement, className, properties, 
                    project, CodeLanguage.Unknown);
                InsertCodeModelAsync(namingMethod, sb, "Events.", 
                    "Events", typeElement, className, events, 
                    project, CodeLanguage.Unknown);
                InsertCodeModelAsync(namingMethod, sb, "Fields.", 
                    "Fields", typeElement, className, fields, 
                    project, CodeLanguage.Unknown);

                foreach (string memberShortName in shortNames.Keys)
                {
                    Collection<EnvDTE.CodeElement> elementsColl = shortNames[memberShortName];

                    // Any name shared by two or more collected elements gets an overload topic.
                    // Unlike BuildClassInfo there is no parent test, because every element here
                    // comes from typeElement's own Members.
                    if (elementsColl.Count > 1)
                    {
                        using (XmlWriter xmlWriter = XmlWriter.Create(sb, settings))
                        {
                            StringBuilder memberBuilder =
                                sb.Append(Environment.NewLine);

                            xmlWriter.WriteStartElement("api");

                            // The reference table reaches the overload topic here, just as it
                            // reaches method topics in WriteReflectionInfo2.
                            TopicWriter.WriteOverloadTopic(namingMethod, 
                                xmlWriter, typeElement, elementsColl, 
                                project, CodeLanguage.Unknown, reference);

                            xmlWriter.WriteEndElement();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes one TopicWriter type-topic fragment for a category of code-model members, with a
        /// newline before it. An empty collection appends nothing.
        /// </summary>
        private void InsertCodeModelAsync(HelpFileNamingMethod namingMethod,
            StringBuilder sb, string threadNamePrefix, string resourceNameSuffix,
            object typeElement, string className, Collection<EnvDTE.CodeElement> elementsColl,
            IProject project, CodeLanguage language)
        {
            if (elementsColl.Count > 0)
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(sb, settings))
                {
                    StringBuilder memberBuilder = sb.Append(Environment.NewLine);

                    xmlWriter.WriteStartElement("api");

                    TopicWriter.WriteTypeTopic(namingMethod, xmlWriter, 
                        threadNamePrefix, resourceNameSuffix, typeElement, 
                        className, elementsColl, project, language);

                    xmlWriter.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Returns true only when no member of the group has parent as its Parent, meaning every
        /// overload comes from another type. It returns false as soon as it finds one that parent
        /// declares.
        /// </summary>
        private bool OverloadsMoreParentTypes(IClassInterface parent, MemberCollection memberColl)
        {
            for (int i = 0, count = memberColl.Count; i < count; i++)
            {
                // The loop stops at the first member whose Parent is parent according to ==, so
                // later members are never checked.
                if (memberColl[i].Parent == parent)
                {
                    return false;
                }
            }

            // An empty collection also reaches this line and gives true. BuildClassInfo calls this
            // only for groups of more than one member.
            return true;
        }
    }
}
