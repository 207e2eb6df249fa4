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
        internal static void WriteOverloadTopic(HelpFileNamingMethod namingMethod, XmlWriter writer, object parent, Collection<CodeElement> overloads, IProject project, CodeLanguage language, Hashtable topics)
        {
            // The first overload alone decides the name, ID, subgroup and operator flag for the
            // whole overload group.
            CodeElement first = CollectionItemAccessor.GetItem(overloads, 0);
            string memberName = InstanceHolder030.GetName(first);
            string subgroup = "method";
            string overloadId = GetReflectionName(first, language, null);
            if (overloadId != null)
            {
                // IDs longer than two characters are cut by two before use. A null ID, or one of
                // two characters or fewer, is kept as it is.
                if (LumenMarker.GetLength(overloadId) > 2)
                {
                    overloadId = SingletonHolder0873.Tail(overloadId, 2);
                }
            }
            // When this check is true, the group is written under the name ".ctor" with subgroup
            // "constructor".
            if (CodeDomHelper.IsOrdinaryFunction(first))
            {
                memberName = ".ctor";
                subgroup = "constructor";
            }
            // The id attribute is written before topicdata starts, so it lands on the element the
            // caller already has open.
            InstanceHolder0252.WriteAttribute(writer, "id", StringConcatenator.Concat("Overload:", overloadId));
            XmlElementStarter.Start(writer, "topicdata");
            InstanceHolder0252.WriteAttribute(writer, "name", memberName);
            InstanceHolder0252.WriteAttribute(writer, "group", "list");
            InstanceHolder0252.WriteAttribute(writer, "subgroup", "overload");
            InstanceHolder0252.WriteAttribute(writer, "memberSubgroup", subgroup);
            InstanceHolder0252.WriteAttribute(writer, "pseudo", "true");
            // Links the overload list to the AllMembers topic of the containing type.
            InstanceHolder0252.WriteAttribute(writer, "allMembersTopicId", StringConcatenator.Concat("AllMembers.", GetReflectionName(parent, language, null)));
            XmlEndElementWriter.WriteEnd(writer);
            XmlElementStarter.Start(writer, "apidata");
            InstanceHolder0252.WriteAttribute(writer, "name", memberName);
            InstanceHolder0252.WriteAttribute(writer, "group", "member");
            InstanceHolder0252.WriteAttribute(writer, "subgroup", subgroup);
            if (CodeDomHelper.IsSealedFunction(first))
            {
                InstanceHolder0252.WriteAttribute(writer, "subsubgroup", "operator");
            }
            XmlEndElementWriter.WriteEnd(writer);
            if (overloads != null)
            {
                if (SingletonHolder106.GetCount(overloads) > 0)
                {
                    if (SingletonHolder106.GetCount(overloads) > 0)
                    {
                        XmlElementStarter.Start(writer, "elements");
                        IEnumerator<CodeElement> enumerator = GlyphMarker115.GetEnumerator(overloads);
                        try
                        {
                            while (InstanceHolder081.MoveNext(enumerator))
                            {
                                CodeElement element = SelfHolder078.GetCurrent(enumerator);
                                // Null entries are skipped. An entry that is none of the four
                                // kinds below still gets an element, but with no api attribute.
                                if (element != null)
                                {
                                    XmlElementStarter.Start(writer, "element");
                                    if (element is CodeProperty2)
                                    {
                                        InstanceHolder0252.WriteAttribute(writer, "api", BuildPropertyName((CodeProperty) element, language));
                                    }
                                    else
                                    {
                                        if (element is CodeFunction)
                                        {
                                            InstanceHolder0252.WriteAttribute(writer, "api", BuildMethodName((CodeFunction) element, language));
                                        }
                                        else
                                        {
                                            if (element is CodeVariable2)
                                            {
                                                InstanceHolder0252.WriteAttribute(writer, "api", GetReflectionName((CodeVariable) element, language));
                                            }
                                            else
                                            {
                                                if (element is CodeEvent)
                                                {
                                                    InstanceHolder0252.WriteAttribute(writer, "api", BuildEventName((CodeEvent) element, language));
                                                }
                                            }
                                        }
                                    }
                                    XmlEndElementWriter.WriteEnd(writer);
                                }
                            }
                        }
                        finally
                        {
                            if (enumerator != null)
                            {
                                ObjectDisposer.Dispose(enumerator);
                            }
                        }
                        XmlEndElementWriter.WriteEnd(writer);
                    }
                }
            }
            // The containers use the same "Overload:" ID as the id attribute above, and the
            // project resolved from the first overload.
            WriteMemberContainers(topics, namingMethod, CodeDomHelper.GetContainingNamespace(parent), null, StringConcatenator.Concat("Overload:", overloadId), parent, writer, ResolveProject(first, project));
        }

        /// <summary>
        /// Writes one XML element for a type reference. Arrays, pointers and references recurse
        /// into their element type, so nested types such as an array of pointers become nested
        /// elements.
        /// </summary>
        private static void WriteTypeReference(XmlWriter writer, CodeTypeRef typeRef)
        {
            string typeName = TypeNameProvider.GetAsString(typeRef);
            if (InstanceHolder182.GetTypeKind(typeRef) == vsCMTypeRef.vsCMTypeRefArray)
            {
                XmlElementStarter.Start(writer, "arrayOf");
                try
                {
                    // If reading the rank throws, or gives zero or less, rank "1" is written. An
                    // array element always carries a rank attribute.
                    if (InstanceHolder0794.GetRank(typeRef) > 0)
                    {
                        int rank = InstanceHolder0794.GetRank(typeRef);
                        InstanceHolder0252.WriteAttribute(writer, "rank", InstanceHolder0653.ToText(ref rank));
                    }
                    else
                    {
                        InstanceHolder0252.WriteAttribute(writer, "rank", "1");
                    }
                }
                catch (Exception)
                {
                    InstanceHolder0252.WriteAttribute(writer, "rank", "1");
                }
                WriteTypeReference(writer, SingletonHolder1252.GetElementType(typeRef));
                XmlEndElementWriter.WriteEnd(writer);
            }
            else
            {
                if (InstanceHolder182.GetTypeKind(typeRef) == vsCMTypeRef.vsCMTypeRefPointer)
                {
                    XmlElementStarter.Start(writer, "pointerTo");
                    WriteTypeReference(writer, SingletonHolder1252.GetElementType(typeRef));
                    XmlEndElementWriter.WriteEnd(writer);
                }
                else
                {
                    // A reference is written only when an element type exists and the type kind
                    // has the 4, 1 and 0x10 bits set. Otherwise control falls through to the
                    // plain-type branch.
                    if ((((int) InstanceHolder182.GetTypeKind(typeRef)) & 4) == 4 && SingletonHolder1252.GetElementType(typeRef) != null && (((int) InstanceHolder182.GetTypeKind(typeRef)) & 1) == 1 && (((int) InstanceHolder182.GetTypeKind(typeRef)) & 0) == 0 && (((int) InstanceHolder182.GetTypeKind(typeRef)) & 0x10) == 0x10)
                    {
                        // A reference whose name is null, has one character or less, or lacks a
                        // trailing "&" produces no XML at all. The method returns here and the
                        // caller's element stays empty.
                        if (typeName == null || LumenMarker.GetLength(typeName) <= 1 || !SingletonHolder1205.EndsWith(typeName, "&"))
                        {
                            return;
                        }
                        // The referenced type goes inside referenceTo and is followed by an
                        // IsImplicitlyDereferenced modifier. The three WriteEnd calls close type,
                        // optionalModifier and referenceTo in that order.
                        XmlElementStarter.Start(writer, "referenceTo");
                        WriteTypeReference(writer, SingletonHolder1252.GetElementType(typeRef));
                        XmlElementStarter.Start(writer, "optionalModifier");
                        XmlElementStarter.Start(writer, "type");
                        InstanceHolder0252.WriteAttribute(writer, "api", "System.Runtime.CompilerServices.IsImplicitlyDereferenced");
                        InstanceHolder0252.WriteAttribute(writer, "ref", "true");
                        XmlEndElementWriter.WriteEnd(writer);
                        XmlEndElementWriter.WriteEnd(writer);
                        XmlEndElementWriter.WriteEnd(writer);
                        return;
                    }
                    if (typeName != null)
                    {
                        if (LumenMarker.GetLength(typeName) > 0)
                        {
                            bool isConst = false;
                            // The name must be longer than "const " itself, so cutting the prefix
                            // always leaves at least one character.
                            if (LumenMarker.GetLength(typeName) > LumenMarker.CountChars("const "))
                            {
                                if (InstanceHolder532.StartsWith(typeName, "const "))
                                {
                                    isConst = true;
                                    typeName = SingletonHolder0873.Tail(typeName, LumenMarker.CountChars("const "));
                                }
                            }
                            XmlElementStarter.Start(writer, "type");
                            // The api value comes from the type reference, not from typeName.
                            // typeName is used only to find the "const " prefix and the "^"
                            // suffix.
                            InstanceHolder0252.WriteAttribute(writer, "api", CodeDomHelper.GetDocIdTypeName(typeRef));
                            // A trailing "^" marks the type as a reference type (ref="true"). Any
                            // other ending is written as ref="false".
                            if (SingletonHolder1205.EndsWith(typeName, "^"))
                            {
                                InstanceHolder0252.WriteAttribute(writer, "ref", "true");
                            }
                            else
                            {
                                InstanceHolder0252.WriteAttribute(writer, "ref", "false");
                            }
                            XmlEndElementWriter.WriteEnd(writer);
                            // The const modifier is written after the type element closes, as its
                            // sibling rather than its child.
                            if (isConst)
                            {
                                XmlElementStarter.Start(writer, "optionalModifier");
                                XmlElementStarter.Start(writer, "type");
                                InstanceHolder0252.WriteAttribute(writer, "api", "System.Runtime.CompilerServices.IsConst");
                                InstanceHolder0252.WriteAttribute(writer, "ref", "true");
                                XmlEndElementWriter.WriteEnd(writer);
                                XmlEndElementWriter.WriteEnd(writer);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sorts the bases into ancestors and interfaces, keeping their order, then writes family
        /// and implements. Bases that cannot be resolved to either kind are left out.
        /// </summary>
        private static void WriteFamilyAndImplements(CodeElements bases, XmlWriter writer, IProject project, bool omitAncestors)
        {
            Collection<CodeElement> ancestors = SingletonHolder1084.Create();
            Collection<CodeElement> interfaces = SingletonHolder1084.Create();
            IParserService parserService = (IParserService) ServiceManager.Services.GetService(ArchiveStorageGateway.GetTypeFromHandle(typeof(IParserService).TypeHandle));
            IEnumerator enumerator = InstanceHolder0523.GetEnumerator(bases);
            try
            {
                while (InstanceHolder081.MoveNext(enumerator))
                {
                    CodeElement baseElement = (CodeElement) InstanceHolder482.GetCurrent(enumerator);
                    string fullName = string.Empty;
                    try
                    {
                        // "::" becomes "." so that C++ names match the dotted system class names.
                        // If the full name cannot be read, it stays empty and the system lookup is
                        // skipped.
                        fullName = StringReplacer.Replace(Holder133.GetFullName(baseElement), "::", ".");
                    }
                    catch (Exception)
                    {
                    }
                    IClassInterface systemClass = null;
                    if (fullName != null)
                    {
                        if (LumenMarker.GetLength(fullName) > 0)
                        {
                            // A system class found here is sorted by its class type alone:
                            // structures go with interfaces, everything else with ancestors. The
                            // code-model lookup below is then skipped.
                            if ((systemClass = parserService.GetSystemClass(fullName, true)) != null)
                            {
                                if (systemClass.ClassType == ClassType.Struct)
                                {
                                    GlyphMarker75.Add(interfaces, baseElement);
                                }
                                else
                                {
                                    GlyphMarker75.Add(ancestors, baseElement);
                                }
                                continue;
                            }
                        }
                    }
                    object codeType = null;
                    try
                    {
                        codeType = CodeDomHelper.FindCodeTypeByName(DeviceProfileStore.GetProjectItem(baseElement), Holder133.GetFullName(baseElement), false);
                    }
                    catch (Exception)
                    {
                    }
                    // If the code-model lookup fails or finds nothing, the base element itself is
                    // used, but only if it is a class or an interface.
                    if (codeType == null)
                    {
                        if ((baseElement is CodeClass) || (baseElement is CodeInterface))
                        {
                            codeType = baseElement;
                        }
                    }
                    if (codeType != null)
                    {
                        if (codeType is CodeInterface)
                        {
                            GlyphMarker75.Add(interfaces, baseElement);
                        }
                        else
                        {
                            if (codeType is CodeClass)
                            {
                                GlyphMarker75.Add(ancestors, baseElement);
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
                    ObjectDisposer.Dispose(disposable);
                }
            }
            // omitAncestors suppresses only the family block. Interfaces are still written.
            if (!omitAncestors)
            {
                if (SingletonHolder106.GetCount(ancestors) > 0)
                {
                    XmlElementStarter.Start(writer, "family");
                    XmlElementStarter.Start(writer, "ancestors");
                    int ancestorCount = SingletonHolder106.GetCount(ancestors);
                    for (int index = 0; index < ancestorCount; index++)
                    {
                        CodeElement ancestor = CollectionItemAccessor.GetItem(ancestors, index);
                        if (ancestor != null)
                        {
                            XmlElementStarter.Start(writer, "type");
                            // The api uses the short Name with a "T:" prefix, not the full name
                            // used for the lookup above.
                            InstanceHolder0252.WriteAttribute(writer, "api", StringConcatenator.Concat("T:", StringReplacer.Replace(InstanceHolder030.GetName(ancestor), "::", ".")));
                            InstanceHolder0252.WriteAttribute(writer, "ref", "true");
                            XmlEndElementWriter.WriteEnd(writer);
                        }
                    }
                    XmlEndElementWriter.WriteEnd(writer);
                    XmlEndElementWriter.WriteEnd(writer);
                }
            }
            if (SingletonHolder106.GetCount(interfaces) > 0)
            {
                XmlElementStarter.Start(writer, "implements");
                int interfaceCount = SingletonHolder106.GetCount(interfaces);
                for (int index = 0; index < interfaceCount; index++)
                {
                    CodeElement implemented = CollectionItemAccessor.GetItem(interfaces, index);
                    if (implemented != null)
                    {
                        XmlElementStarter.Start(writer, "type");
                        InstanceHolder0252.WriteAttribute(writer, "api", StringConcatenator.Concat("T:", StringReplacer.Replace(InstanceHolder030.GetName(implemented), "::", ".")));
                        InstanceHolder0252.WriteAttribute(writer, "ref", "true");
                        XmlEndElementWriter.WriteEnd(writer);
                    }
                }
                XmlEndElementWriter.WriteEnd(writer);
            }
        }

        /// <summary>
        /// Writes nothing when the collection is empty. Functions and variables get an api
        /// attribute; any other member is written as a bare element.
        /// </summary>
        private static void WriteElements(CodeElements elements, XmlWriter writer, IProject project, CodeLanguage language)
        {
            if (SingletonHolder0294.GetCount(elements) > 0)
            {
                XmlElementStarter.Start(writer, "elements");
                IEnumerator enumerator = InstanceHolder0523.GetEnumerator(elements);
                try
                {
                    while (InstanceHolder081.MoveNext(enumerator))
                    {
                        CodeElement element = (CodeElement) InstanceHolder482.GetCurrent(enumerator);
                        if (element != null)
                        {
                            XmlElementStarter.Start(writer, "element");
                            if (element is CodeFunction)
                            {
                                InstanceHolder0252.WriteAttribute(writer, "api", BuildMethodName((CodeFunction) element, language));
                            }
                            else
                            {
                                if (element is CodeVariable2)
                                {
                                    InstanceHolder0252.WriteAttribute(writer, "api", GetReflectionName((CodeVariable) element, language));
                                }
                            }
                            XmlEndElementWriter.WriteEnd(writer);
                        }
                    }
                }
                finally
                {
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null)
                    {
                        ObjectDisposer.Dispose(disposable);
                    }
                }
                XmlEndElementWriter.WriteEnd(writer);
            }
        }
    }
}
