/*
 * Writes reflection-style XML for help topics from the Visual Studio code model (EnvDTE). An
 * overload topic is written as an id attribute, a topicdata and an apidata element, an elements
 * list naming each overload, and then its member containers. Type references are written
 * recursively, wrapping arrays, pointers and references around the innermost type and adding
 * modifier elements for const and reference types. Base types are sorted into ancestors and
 * implemented interfaces, trying the parser service's system classes before the code model. The
 * caller must already have an element open on the writer, because attributes are written before
 * any child element.
 */
namespace DocumentationMaintenance
{
    using EnvDTE;
    using EnvDTE80;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.Services;
    using TalreLio.GhostDoc;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Xml;

    internal static partial class HelpTopicWriter
    {
        /// <summary>
        /// Requires a non-empty overloads collection, because the first overload is read before any
        /// count check. That first overload supplies the topic's name, id, subgroup and project.
        /// The other overloads only appear in the elements list.
        /// </summary>
        internal static void WriteOverloadTopic(HelpFileNamingMethod namingMethod, XmlWriter writer, object parent, Collection<CodeElement> overloads, IProject project, CodeLanguage language, Hashtable topics)
        {
            CodeElement first = overloads[0];
            string memberName = first.Name;
            string subgroup = "method";
            string overloadId = GetReflectionName(first, language, null);
            if (overloadId != null)
            {
                // Drops the first two characters of the reflection name so the id can take its own
                // "Overload:" prefix. For example, a name of "M:Ns.Widget.Run" becomes
                // "Ns.Widget.Run" and the id becomes "Overload:Ns.Widget.Run". Names of two
                // characters or fewer are kept whole.
                if (overloadId.Length > 2)
                {
                    overloadId = overloadId.Substring(2);
                }
            }
            // When CodeDomHelper.IsOrdinaryFunction is true for the first overload, the whole
            // group is named ".ctor" and filed under the constructor subgroup instead of method.
            if (CodeDomHelper.IsOrdinaryFunction(first))
            {
                memberName = ".ctor";
                subgroup = "constructor";
            }
            // This attribute lands on the element the caller left open, so it must come before the
            // child elements written below.
            writer.WriteAttributeString("id", StringConcatenator.Concat("Overload:", overloadId));
            writer.WriteStartElement("topicdata");
            writer.WriteAttributeString("name", memberName);
            writer.WriteAttributeString("group", "list");
            writer.WriteAttributeString("subgroup", "overload");
            writer.WriteAttributeString("memberSubgroup", subgroup);
            writer.WriteAttributeString("pseudo", "true");
            // Uses the parent's full reflection name, with nothing stripped, so it points at the
            // parent's all-members topic.
            writer.WriteAttributeString("allMembersTopicId", StringConcatenator.Concat("AllMembers.", GetReflectionName(parent, language, null)));
            writer.WriteEndElement();
            writer.WriteStartElement("apidata");
            writer.WriteAttributeString("name", memberName);
            writer.WriteAttributeString("group", "member");
            writer.WriteAttributeString("subgroup", subgroup);
            // Only an overload for which CodeDomHelper.IsSealedFunction is true gets the operator
            // subsubgroup. Otherwise apidata carries just name, group and subgroup.
            if (CodeDomHelper.IsSealedFunction(first))
            {
                writer.WriteAttributeString("subsubgroup", "operator");
            }
            writer.WriteEndElement();
            if (overloads != null)
            {
                if (overloads.Count > 0)
                {
                    if (overloads.Count > 0)
                    {
                        // Each non-null overload gets one element entry. The kind tests run in
                        // this order: property, function, variable, event. An element that matches
                        // none of them is still written, but with no api attribute.
                        writer.WriteStartElement("elements");
                        // The generic enumerator is disposed in the finally block, so it is
                        // released even if writing an entry throws.
                        IEnumerator<CodeElement> enumerator = overloads.GetEnumerator();
                        try
                        {
                            while (enumerator.MoveNext())
                            {
                                CodeElement element = enumerator.Current;
                                if (element != null)
                                {
                                    writer.WriteStartElement("element");
                                    if (element is CodeProperty2)
                                    {
                                        writer.WriteAttributeString("api", BuildPropertyName((CodeProperty) element, language));
                                    }
                                    else
                                    {
                                        if (element is CodeFunction)
                                        {
                                            writer.WriteAttributeString("api", BuildMethodName((CodeFunction) element, language));
                                        }
                                        else
                                        {
                                            if (element is CodeVariable2)
                                            {
                                                writer.WriteAttributeString("api", GetReflectionName((CodeVariable) element, language));
                                            }
                                            else
                                            {
                                                if (element is CodeEvent)
                                                {
                                                    writer.WriteAttributeString("api", BuildEventName((CodeEvent) element, language));
                                                }
                                            }
                                        }
                                    }
                                    writer.WriteEndElement();
                                }
                            }
                        }
                        finally
                        {
                            if (enumerator != null)
                            {
                                enumerator.Dispose();
                            }
                        }
                        writer.WriteEndElement();
                    }
                }
            }
            // Member containers are written with the same "Overload:" id as above, the parent's
            // containing namespace, and the project resolved from the first overload.
            WriteMemberContainers(topics, namingMethod, CodeDomHelper.GetContainingNamespace(parent), null, StringConcatenator.Concat("Overload:", overloadId), parent, writer, ResolveProject(first, project));
        }

        /// <summary>
        /// Recurses through ElementType until it reaches a named type. For example, a
        /// two-dimensional array of a pointer type is written as arrayOf rank="2", then pointerTo,
        /// then the inner type element.
        /// </summary>
        private static void WriteTypeReference(XmlWriter writer, CodeTypeRef typeRef)
        {
            string typeName = typeRef.AsString;
            if (typeRef.TypeKind == vsCMTypeRef.vsCMTypeRefArray)
            {
                writer.WriteStartElement("arrayOf");
                // Reading Rank goes through the code model and may throw. When it throws, or when
                // it reports zero or less, the rank is written as 1, so arrayOf always carries a
                // rank attribute.
                try
                {
                    if (typeRef.Rank > 0)
                    {
                        int rank = typeRef.Rank;
                        writer.WriteAttributeString("rank", rank.ToString());
                    }
                    else
                    {
                        writer.WriteAttributeString("rank", "1");
                    }
                }
                catch (Exception)
                {
                    writer.WriteAttributeString("rank", "1");
                }
                WriteTypeReference(writer, typeRef.ElementType);
                writer.WriteEndElement();
            }
            else
            {
                if (typeRef.TypeKind == vsCMTypeRef.vsCMTypeRefPointer)
                {
                    writer.WriteStartElement("pointerTo");
                    WriteTypeReference(writer, typeRef.ElementType);
                    writer.WriteEndElement();
                }
                else
                {
                    // Treats the type as a reference only when its TypeKind value has the 1, 4 and
                    // 0x10 bits all set and an element type is present.
                    if ((((int) typeRef.TypeKind) & 4) == 4 && typeRef.ElementType != null && (((int) typeRef.TypeKind) & 1) == 1 && (((int) typeRef.TypeKind) & 0) == 0 && (((int) typeRef.TypeKind) & 0x10) == 0x10)
                    {
                        // A type that passes the bit test but whose name does not end in "&" (or
                        // is null or one character long) writes nothing at all and ends the
                        // method.
                        if (typeName == null || typeName.Length <= 1 || !typeName.EndsWith("&"))
                        {
                            return;
                        }
                        // The reference is written as referenceTo around the element type. The
                        // IsImplicitlyDereferenced modifier is placed inside referenceTo, after
                        // that element type.
                        writer.WriteStartElement("referenceTo");
                        WriteTypeReference(writer, typeRef.ElementType);
                        writer.WriteStartElement("optionalModifier");
                        writer.WriteStartElement("type");
                        writer.WriteAttributeString("api", "System.Runtime.CompilerServices.IsImplicitlyDereferenced");
                        writer.WriteAttributeString("ref", "true");
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                        return;
                    }
                    // A plain type with a null or empty name produces no output.
                    if (typeName != null)
                    {
                        if (typeName.Length > 0)
                        {
                            bool isConst = false;
                            // The "const " prefix is stripped only when something follows it. For
                            // example, "const int" sets isConst and leaves "int", while a bare
                            // "const " is left unchanged.
                            if (typeName.Length > "const ".Length)
                            {
                                if (typeName.StartsWith("const "))
                                {
                                    isConst = true;
                                    typeName = typeName.Substring("const ".Length);
                                }
                            }
                            writer.WriteStartElement("type");
                            // The api value comes from the type reference itself, not from
                            // typeName. The stripped name is only used for the "^" test below.
                            writer.WriteAttributeString("api", CodeDomHelper.GetDocIdTypeName(typeRef));
                            // A name ending in "^", such as "String^", is marked ref="true". Any
                            // other name is marked ref="false".
                            if (typeName.EndsWith("^"))
                            {
                                writer.WriteAttributeString("ref", "true");
                            }
                            else
                            {
                                writer.WriteAttributeString("ref", "false");
                            }
                            writer.WriteEndElement();
                            // The IsConst modifier is written as a sibling after the type element,
                            // not nested inside it.
                            if (isConst)
                            {
                                writer.WriteStartElement("optionalModifier");
                                writer.WriteStartElement("type");
                                writer.WriteAttributeString("api", "System.Runtime.CompilerServices.IsConst");
                                writer.WriteAttributeString("ref", "true");
                                writer.WriteEndElement();
                                writer.WriteEndElement();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sorts each base element into ancestors or interfaces in a first pass, then writes them.
        /// omitAncestors suppresses the family element, but interfaces are written either way.
        /// </summary>
        private static void WriteFamilyAndImplements(CodeElements bases, XmlWriter writer, IProject project, bool omitAncestors)
        {
            Collection<CodeElement> ancestors = new Collection<CodeElement>();
            Collection<CodeElement> interfaces = new Collection<CodeElement>();
            IParserService parserService = (IParserService) ServiceManager.Services.GetService(typeof(IParserService));
            IEnumerator enumerator = bases.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    CodeElement baseElement = (CodeElement) enumerator.Current;
                    // If reading FullName throws, the name stays empty and the system-class lookup
                    // is skipped, so the element falls through to the code-model lookup.
                    string fullName = string.Empty;
                    try
                    {
                        fullName = baseElement.FullName.Replace("::", ".");
                    }
                    catch (Exception)
                    {
                    }
                    IClassInterface systemClass = null;
                    if (fullName != null)
                    {
                        if (fullName.Length > 0)
                        {
                            // A system class found here is sorted by its class type alone:
                            // interfaces go with interfaces, everything else with ancestors. The
                            // code-model lookup below is then skipped.
                            if ((systemClass = parserService.GetSystemClass(fullName, true)) != null)
                            {
                                if (systemClass.ClassType == ClassType.Interface)
                                {
                                    interfaces.Add(baseElement);
                                }
                                else
                                {
                                    ancestors.Add(baseElement);
                                }
                                continue;
                            }
                        }
                    }
                    object codeType = null;
                    try
                    {
                        // This lookup uses the unmodified FullName, with "::" intact, and the
                        // element's own project item. Any exception is swallowed and leaves
                        // codeType null.
                        codeType = CodeDomHelper.FindCodeTypeByName(baseElement.ProjectItem, baseElement.FullName, false);
                    }
                    catch (Exception)
                    {
                    }
                    // When the lookup finds nothing, a base element that is itself a CodeClass or
                    // CodeInterface stands in for the found type.
                    if (codeType == null)
                    {
                        if ((baseElement is CodeClass) || (baseElement is CodeInterface))
                        {
                            codeType = baseElement;
                        }
                    }
                    // A base whose resolved type is neither interface nor class is left out of
                    // both lists.
                    if (codeType != null)
                    {
                        if (codeType is CodeInterface)
                        {
                            interfaces.Add(baseElement);
                        }
                        else
                        {
                            if (codeType is CodeClass)
                            {
                                ancestors.Add(baseElement);
                            }
                        }
                    }
                }
            }
            finally
            {
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            if (!omitAncestors)
            {
                if (ancestors.Count > 0)
                {
                    // Ancestors are written as family/ancestors, in the order the bases were
                    // enumerated.
                    writer.WriteStartElement("family");
                    writer.WriteStartElement("ancestors");
                    int ancestorCount = ancestors.Count;
                    for (int index = 0; index < ancestorCount; index++)
                    {
                        CodeElement ancestor = ancestors[index];
                        if (ancestor != null)
                        {
                            writer.WriteStartElement("type");
                            // The api is built from the short Name, not FullName, with "::" turned
                            // into ".". For example, a Name of "Core::Shape" gives "T:Core.Shape".
                            writer.WriteAttributeString("api", StringConcatenator.Concat("T:", ancestor.Name.Replace("::", ".")));
                            writer.WriteAttributeString("ref", "true");
                            writer.WriteEndElement();
                        }
                    }
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
            }
            if (interfaces.Count > 0)
            {
                // Interfaces are written after the family element, using the same Name-based api
                // form.
                writer.WriteStartElement("implements");
                int interfaceCount = interfaces.Count;
                for (int index = 0; index < interfaceCount; index++)
                {
                    CodeElement implemented = interfaces[index];
                    if (implemented != null)
                    {
                        writer.WriteStartElement("type");
                        writer.WriteAttributeString("api", StringConcatenator.Concat("T:", implemented.Name.Replace("::", ".")));
                        writer.WriteAttributeString("ref", "true");
                        writer.WriteEndElement();
                    }
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Unlike the overload list, only functions and CodeVariable2 members get an api attribute
        /// here. Any other non-null element produces an empty element entry. An empty collection
        /// writes no elements wrapper at all.
        /// </summary>
        private static void WriteElements(CodeElements elements, XmlWriter writer, IProject project, CodeLanguage language)
        {
            if (elements.Count > 0)
            {
                writer.WriteStartElement("elements");
                IEnumerator enumerator = elements.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        CodeElement element = (CodeElement) enumerator.Current;
                        if (element != null)
                        {
                            writer.WriteStartElement("element");
                            if (element is CodeFunction)
                            {
                                writer.WriteAttributeString("api", BuildMethodName((CodeFunction) element, language));
                            }
                            else
                            {
                                if (element is CodeVariable2)
                                {
                                    writer.WriteAttributeString("api", GetReflectionName((CodeVariable) element, language));
                                }
                            }
                            writer.WriteEndElement();
                        }
                    }
                }
                finally
                {
                    // The non-generic enumerator is disposed only if it implements IDisposable.
                    // The check runs in the finally block, so it happens even if writing fails.
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
                writer.WriteEndElement();
            }
        }
    }
}
