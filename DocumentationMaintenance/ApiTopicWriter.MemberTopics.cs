/*
 * Writes XML help topics for the members of a type, reaching every symbol only as an object
 * through reflection accessors. WriteMemberTopics resolves the target type and keeps only its
 * members whose declarations are in declarationCache. It sorts them, plus optional inherited or
 * framework members, into method, operator, property, event and field lists and passes each pair
 * of lists to WriteApiDocument. It also groups members by name and writes one api element per
 * overload group. WriteTypeReference and WriteTypeRelations emit nested type references for
 * arrays, type parameters, tuples, generic arguments, base types and interfaces.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;

namespace DocumentationMaintenance
{
    internal partial class ApiTopicWriter : AbstractService
    {
        /// <summary>
        /// Writes six category topics and then the overload group topics, all into helpFileBuilder.
        /// It returns without writing anything when the target cannot be resolved, is not a
        /// namespace-or-type symbol, or has a type kind outside the four accepted cases. The
        /// declaration filter below always works from namespaceName, even when type is supplied.
        /// </summary>
        public void WriteMemberTopics(IProject project,
            HelpFileNamingMethod helpFileNaming,
            IDictionary<object, StringBuilder> declarationCache,
            object namespaceName, MemberSource type, StringBuilder helpFileBuilder,
            bool includeInherited, bool includeFramework)
        {
            // A non-null type takes precedence and its Symbol is used; otherwise namespaceName is
            // resolved to a symbol.
            object ns = type != null ? type.Symbol : ResolveValue(namespaceName);
            if (ns == null)
                return;

            if (NamespaceOrTypeReflection.NamespaceOrTypeType().IsAssignableFrom(ns.GetType()))
            {
                // only classes, interfaces, modules and structs get member topics
                byte kind = (byte)TypeSymbolAccessor.TypeKindProperty().GetValue(ns, null);
                switch (kind)
                {
                    case 2:
                    case 7:
                    case 8:
                    case 10:
                        break;
                    default:
                        return;
                }
            }
            else
            {
                return;
            }

            // GetMembers is invoked by reflection; a null or non-enumerable result ends the method
            // before any topic is written.
            IEnumerable namespaceMembers = NamespaceOrTypeReflection.GetMembersMethod()
                .Invoke(ns, null) as IEnumerable;

            if (namespaceMembers == null)
                return;

            // procs maps a member's name to every member sharing it, whether own or inherited, so
            // the overloads of one name fall into a single group for the topics at the end.
            Dictionary<string, List<object>> procs =
                new Dictionary<string, List<object>>();
            // The plain lists hold members of this type that passed the declaration filter. The
            // ext lists hold members from CollectUniqueMembers. Each category pair is handed
            // together to one WriteApiDocument call.
            List<object> allMembers = new List<object>();
            List<object> methodMembers = new List<object>();
            List<object> operatorMembers = new List<object>();
            List<object> propertyMembers = new List<object>();
            List<object> eventMembers = new List<object>();
            List<object> fieldMembers = new List<object>();
            List<object> extAllMembers = new List<object>();
            List<object> extMethodMembers = new List<object>();
            List<object> extOperatorMembers = new List<object>();
            List<object> extPropertyMembers = new List<object>();
            List<object> extEventMembers = new List<object>();
            List<object> extFieldMembers = new List<object>();

            // Used only as a set of accepted symbols: only the keys are read, and every value is
            // null.
            Dictionary<object, object> namespaceDict = new Dictionary<object, object>();

            // Keeps property-like declarations whose enclosing type is namespaceName and that
            // appear in declarationCache. The enclosing-type test uses object ==, so it compares
            // references, not values.
            List<object>.Enumerator declEnum = FlattenMembers(namespaceName).GetEnumerator();

            while (declEnum.MoveNext())
            {
                object decl = declEnum.Current;
                if (IsPropertyLike(decl))
                {
                    if (FindEnclosingType(decl) == namespaceName)
                    {
                        if (declarationCache.ContainsKey(decl))
                            namespaceDict.Add(ResolveValue(decl), null);
                    }
                }
            }

            IEnumerator nameSpaceEnum = namespaceMembers.GetEnumerator();

            while (nameSpaceEnum.MoveNext())
            {
                object member = nameSpaceEnum.Current;
                Type memberType = member.GetType();

                // A symbol from GetMembers without a matching cached declaration is skipped
                // entirely, so it appears in no list and in no overload group.
                if (!(namespaceDict.ContainsKey(member)))
                    continue;

                allMembers.Add(member);
                string procName = (string)SymbolReflection.MetadataNameProperty().GetValue(member, null);
                // For a metadata name such as List`1, IndexOf gives 4 and the name becomes List. A
                // backtick at index 0 is left in place, because only a positive index is stripped.
                var genericIntro = procName.IndexOf('`');
                if (genericIntro > 0)
                    procName = procName.Substring(0, procName.IndexOf('`'));

                // Method kind 1 maps to the shared key #ctor, so all such members group together.
                // Kinds 2 and 9 re-read the metadata name, which drops the backtick trim for them.
                if (MethodSymbolAccessor.MethodSymbolType().IsAssignableFrom(memberType))
                {
                    int kind = (int)MethodSymbolAccessor.MethodKindProperty().GetValue(member, null);
                    if (kind == 1)
                        procName = "#ctor";
                    else if (kind == 2 || kind == 9)
                        procName = (string)SymbolReflection.MetadataNameProperty().GetValue(member, null);
                }

                // The list is created on the first sight of a name; both branches end with the
                // member appended.
                if (!(procs.ContainsKey(procName)))
                {
                    procs.Add(procName, new List<object>());
                    procs[procName].Add(member);
                }
                else
                    procs[procName].Add(member);

                // Each member lands in at most one category list. A member of none of the four
                // symbol kinds still stays in allMembers and in procs.
                if (MethodSymbolAccessor.MethodSymbolType().IsAssignableFrom(memberType))
                {
                    int kind = (int)MethodSymbolAccessor.MethodKindProperty().GetValue(member, null);
                    // conversions and user-defined operators
                    if (kind == 2 || kind == 9)
                        operatorMembers.Add(member);
                    // constructors and destructors are not listed
                    else if (kind != 1 && kind != 4)
                        methodMembers.Add(member);
                }
                else if (PropertySymbolAccessor.PropertySymbolType().IsAssignableFrom(memberType))
                    propertyMembers.Add(member);
                else if (EventSymbolAccessor.EventSymbolType().IsAssignableFrom(memberType))
                    eventMembers.Add(member);
                else if (FieldSymbolAccessor.FieldSymbolType().IsAssignableFrom(memberType))
                    fieldMembers.Add(member);
            }

            // Extra members are gathered when either flag is set; otherwise every ext list stays
            // empty and is still passed on.
            if (includeInherited || includeFramework)
            {
                // Unlike the own members, these are not checked against declarationCache.
                List<object> extMembers = CollectUniqueMembers(
                    ns, includeInherited, includeFramework);
                for (int i = 0, l = extMembers.Count; i < l; i++)
                {
                    object member = extMembers[i];
                    Type memberType = member.GetType();
                    extAllMembers.Add(member);

                    string procName = (string)SymbolReflection.MetadataNameProperty().GetValue(member, null);
                    var genericIntro = procName.IndexOf('`');
                    if (genericIntro > 0)
                        procName = procName.Substring(0, procName.IndexOf('`'));

                    if (MethodSymbolAccessor.MethodSymbolType().IsAssignableFrom(memberType))
                    {
                        int kind = (int)MethodSymbolAccessor.MethodKindProperty().GetValue(member, null);
                        if (kind == 1)
                            procName = "#ctor";
                        else if (kind == 2 || kind == 9)
                            procName = (string)SymbolReflection.MetadataNameProperty().GetValue(member, null);
                    }

                    // These share procs with the own members. An own method and an inherited
                    // member of the same name therefore form one group of two, which can produce
                    // an overload topic.
                    if (!(procs.ContainsKey(procName)))
                    {
                        procs.Add(procName, new List<object>());
                        procs[procName].Add(member);
                    }
                    else
                        procs[procName].Add(member);

                    if (MethodSymbolAccessor.MethodSymbolType().IsAssignableFrom(memberType))
                    {
                        int kind = (int)MethodSymbolAccessor.MethodKindProperty().GetValue(member, null);
                        if (kind == 2 || kind == 9)
                            extOperatorMembers.Add(member);
                        else if (kind != 1)
                        {
                            // For kinds other than 1, 2 and 9, the member is listed unless it is
                            // kind 4 and HasElements returns true. A kind 4 member with no
                            // elements is therefore listed here, while the own-member loop never
                            // lists kind 4.
                            if (!HasElements(member) || kind != 4)
                                extMethodMembers.Add(member);
                        }
                    }
                    else if (PropertySymbolAccessor.PropertySymbolType().IsAssignableFrom(memberType))
                        extPropertyMembers.Add(member);
                    else if (EventSymbolAccessor.EventSymbolType().IsAssignableFrom(memberType))
                        extEventMembers.Add(member);
                    else if (FieldSymbolAccessor.FieldSymbolType().IsAssignableFrom(memberType))
                        extFieldMembers.Add(member);
                }
            }

            // The six topics are written in a fixed order, each with its file prefix, title, own
            // list and ext list. The AllMembers topic receives every member, including those
            // placed in no category list.
            WriteApiDocument(
                project,
                helpFileNaming,
                helpFileBuilder,
                "AllMembers.", "members", ns,
                allMembers, extAllMembers, includeInherited);

            WriteApiDocument(
                project,
                helpFileNaming,
                helpFileBuilder,
                "Methods.", "Methods", ns,
                methodMembers, extMethodMembers, includeInherited);

            WriteApiDocument(
                project,
                helpFileNaming,
                helpFileBuilder,
                "Operators.", "Operators", ns,
                operatorMembers, extOperatorMembers, includeInherited);

            WriteApiDocument(
                project,
                helpFileNaming,
                helpFileBuilder,
                "Properties.", "Properties", ns,
                propertyMembers, extPropertyMembers, includeInherited);

            WriteApiDocument(
                project,
                helpFileNaming,
                helpFileBuilder,
                "Events.", "Events", ns,
                eventMembers, extEventMembers, includeInherited);

            WriteApiDocument(
                project,
                helpFileNaming,
                helpFileBuilder,
                "Fields.", "Fields", ns,
                fieldMembers, extFieldMembers, includeInherited);

            // An overload topic is written only for names with two or more members where
            // SelectIfBearsEqualResponsibilities returns false. A single member gets no group topic.
            foreach (string key in procs.Keys)
            {
                List<object> procList = procs[key];
                if (procList.Count > 1)
                {
                    if (!SelectIfBearsEqualResponsibilities(ns, procList))
                    {
                        // Each qualifying group gets its own XmlWriter over helpFileBuilder,
                        // without an XML declaration, so several fragments can follow one another
                        // in the builder. Disposing the writer at the end of the using block
                        // flushes its output.
                        XmlWriterSettings settings = new XmlWriterSettings();
                        settings.OmitXmlDeclaration = true;
                        settings.Indent = true;
                        settings.NewLineOnAttributes = false;
                        using(XmlWriter writer = XmlWriter.Create(
                            helpFileBuilder, settings))
                        {
                            StringBuilder output = helpFileBuilder.Append(
                                Environment.NewLine);
                            // Each group is wrapped in its own api element, and WriteMemberTopic
                            // fills it with the group's members.
                            writer.WriteStartElement("api");
                            WriteMemberTopic(project, helpFileNaming,
                                writer, ns, procList);
                            writer.WriteEndElement();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks up the base type chain. Each accepted base opens family and ancestors elements,
        /// writes that base, and recurses into it before closing both. The result is one further
        /// level of nesting per generation, with each level's interfaces written afterwards.
        /// </summary>
        private void WriteTypeRelations(XmlWriter writer,
            object type, bool addReference)
        {
            object baseType = TypeSymbolAccessor.BaseTypeProperty().GetValue(type, null);

            // The chain stops at a null base or at a base whose SpecialType value is 5.
            if (baseType != null &&
                    (sbyte)TypeSymbolAccessor.SpecialTypeProperty().GetValue(baseType, null) != 5)
            {
                writer.WriteStartElement("family");
                writer.WriteStartElement("ancestors");
                // The reference is always written with addReference set to true; the caller's flag
                // is only passed on to the recursive call.
                WriteTypeReference(writer, baseType, true);
                WriteTypeRelations(writer, baseType, addReference);

                writer.WriteEndElement();
                writer.WriteEndElement();
            }

            IEnumerable derived
                = TypeSymbolAccessor.InterfacesProperty().GetValue(type, null) as IEnumerable;

            // Length is read by reflection, so the interfaces value must expose a Length property,
            // as an array does. A null value leaves length at 0, and no implements element is
            // written.
            int length = 0;
            if (derived != null)
            {
                length = (int)ReflectionUtility.GetProperty("Length", derived);
            }

            if (length > 0)
            {
                writer.WriteStartElement("implements");
                foreach (object item in derived)
                {
                    WriteTypeReference(writer, item, true);
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes one reference element per type symbol, tested in order as an array, then a type
        /// parameter, then any other symbol. Recursion handles element types and generic arguments.
        /// For example, int[][] writes an arrayOf with rank 1 holding another arrayOf with rank 1,
        /// which holds a type element.
        /// </summary>
        public void WriteTypeReference(XmlWriter writer,
                object member, bool addReference)
        {
            // The rank attribute comes first, then the element type is written recursively with
            // the same addReference flag inside the arrayOf element.
            if (ArrayTypeSymbolReflection.ArrayTypeSymbolType.IsAssignableFrom(
                member.GetType()))
            {
                writer.WriteStartElement("arrayOf");
                writer.WriteAttributeString("rank",
                    ((int)ArrayTypeSymbolReflection.RankProperty
                        .GetValue(member, null))
                        .ToString());
                WriteTypeReference(writer,
                    ArrayTypeSymbolReflection.ElementTypeProperty
                        .GetValue(member, null), addReference);
                writer.WriteEndElement();
                return;
            }
            else if (TypeParameterReflection.TypeParameterType().IsAssignableFrom(
                member.GetType()))
            {
                // A type parameter is written by its name and its ordinal position, not as a full
                // type reference.
                writer.WriteStartElement("template");
                writer.WriteAttributeString("name", Convert.ToString(
                    SymbolReflection.NameProperty().GetValue(member, null)));
                writer.WriteAttributeString("index", Convert.ToString(
                    TypeParameterReflection.OrdinalProperty().GetValue(member, null)));

                // Kind 1 reads DeclaringMethod and uses the M: prefix. Any other kind takes the
                // containing type and writes it with T: only when it is a type symbol. When that
                // source is null, no api attribute is written.
                if ((int)TypeParameterReflection.TypeParameterKindProperty().GetValue(member, null) == 1)
                {
                    object api = TypeParameterReflection.DeclaringMethodProperty().GetValue(member, null);
                    if (api != null)
                    {
                        writer.WriteAttributeString("api", "M:" + BuildFullName(api));
                    }
                }
                else
                {
                    object api = SymbolReflection.ContainingTypeProperty().GetValue(member, null);
                    if (api != null)
                    {
                        if (TypeSymbolAccessor.TypeSymbolType().IsAssignableFrom(api.GetType()))
                        {
                            writer.WriteAttributeString("api",
                                "T:" + BuildFullName(api));
                        }
                    }
                }

                writer.WriteEndElement();
                return;
            }
            else if (member != null)
            {
                // A tuple type is replaced by its underlying named type before writing; if that is
                // null, nothing is written.
                if ((bool)TypeSymbolAccessor.IsTupleTypeProperty().GetValue(member, null))
                {
                    member = NamedTypeReflection.TupleUnderlyingTypeProperty()
                        .GetValue(member, null);
                }

                if (member != null)
                {
                    writer.WriteStartElement("type");
                    writer.WriteAttributeString("api", "T:" + BuildFullName(member));
                    // ref is false when IsNullableType reports true, and true otherwise.
                    if (IsNullableType(member))
                    {
                        writer.WriteAttributeString("ref", "false");
                    }
                    else
                    {
                        writer.WriteAttributeString("ref", "true");
                    }
                    // Generic arguments are written only when addReference is set and the symbol
                    // is a named type with a non-empty TypeArguments. Each argument recurses with
                    // the same flag, so a generic argument that is itself generic gets a nested
                    // specialization element.
                    if (addReference)
                    {
                        if (NamedTypeReflection.NamedTypeType().IsAssignableFrom(
                            member.GetType()))
                        {
                            IEnumerable specializations =
                                NamedTypeReflection.TypeArgumentsProperty()
                                .GetValue(member, null) as IEnumerable;
                            if (specializations != null)
                            {
                                if ((int)ReflectionUtility.GetProperty(
                                    "Length", specializations) > 0)
                                {
                                    writer.WriteStartElement("specialization");
                                    IEnumerator enumSpecialization
                                        = specializations.GetEnumerator();
                                    while (enumSpecialization.MoveNext())
                                    {
                                        object specialization = enumSpecialization.Current;
                                        WriteTypeReference(writer,
                                            specialization, addReference);
                                    }
                                    writer.WriteEndElement();
                                }
                            }
                        }
                    }
                    writer.WriteEndElement();
                }
            }
        }
    }
}
