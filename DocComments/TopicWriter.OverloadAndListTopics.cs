/*
 * Writes topic entries of a reflection-style XML document from Visual Studio code model elements:
 * an overload list topic for a set of same-named members, and a list topic for a type. Both topic
 * writers expect the caller to have opened the topic element already, because they begin by adding
 * its id attribute. They then append topicdata, apidata, optional typedata and an elements list,
 * and pass the rest of the content to GenerateReflectionFileXML. WriteTypeRef turns a code model
 * type reference into nested arrayOf, pointerTo, referenceTo and type elements. WriteAncestors
 * sorts base elements into class ancestors and implemented interfaces.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Xml;
using EnvDTE;
using EnvDTE80;
using TalreLio.GhostDoc;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;

namespace DocComments
{
    internal static partial class TopicWriter
    {
        /// <summary>
        /// Writes one overload list topic into an already open element. overloads must hold at
        /// least one item, because its first item is read before any null or count check, and an
        /// empty collection throws there. The first item supplies the topic's name and id, and
        /// every non-null item becomes an element entry.
        /// </summary>
        internal static void WriteOverloadTopic(
            HelpFileNamingMethod namingMethod, XmlWriter writer, object element,
            Collection<CodeElement> overloads, IProject project, CodeLanguage language,
            Hashtable tablUrls) {

            // Use the first code element of the collection which contains all documentable
            // overloads of the current member
            CodeElement firstElement = overloads[0];

            string memberName = firstElement.Name;
            string memberType = "method";
            string memberId = GetReflectionName(firstElement, language);

            if (memberId != null)
            {
                // Drops the first two characters, such as a kind prefix: "M:Ns.Widget.Draw"
                // becomes "Ns.Widget.Draw". A null id, or one of two characters or fewer, is kept
                // as it is.
                if (memberId.Length > 2) {
                  memberId = memberId.Substring(2);
                }
            }

            // When IsOrdinaryFunction reports true for the first item, the name becomes ".ctor"
            // and the subgroup "constructor". Otherwise the code model name and "method" stand for
            // every kind of member in the set.
            if (CodeModelHelper.IsOrdinaryFunction(firstElement))
            {
                // Constructor members don't have a name
                memberName = ".ctor";
                memberType = "constructor";
            }

            // XmlWriter only accepts attributes before any child content, so this must be the
            // first write, and the caller must not have written anything into the open element
            // yet.
            writer.WriteAttributeString("id",  "Overload:" + memberId);
            writer.WriteStartElement("topicdata");
            writer.WriteAttributeString("name", memberName);
            writer.WriteAttributeString("group", "list");
            writer.WriteAttributeString("subgroup", "overload");
            writer.WriteAttributeString("memberSubgroup", memberType);
            writer.WriteAttributeString("pseudo", "true");
            // Unlike memberId, the owning element's reflection name is used here without its first
            // two characters removed.
            writer.WriteAttributeString("allMembersTopicId", "AllMembers." + GetReflectionName(element, language));

            // end of topicdata
            writer.WriteEndElement();

            writer.WriteStartElement("apidata");
            writer.WriteAttributeString("name", memberName);
            writer.WriteAttributeString("group", "member");
            writer.WriteAttributeString("subgroup", memberType);
            // Add a subsubgroup attribute to operators
            if (CodeModelHelper.IsConversionMethod(firstElement)) {
                writer.WriteAttributeString("subsubgroup","operator");
            }
            // end of apidata
            writer.WriteEndElement();

            if (overloads != null) {
                if (overloads.Count > 0) {
                    // Add elements to find the members with the same name
                    if (overloads.Count > 0) {
                      writer.WriteStartElement("elements");
                      // Null members are skipped. A member that matches none of the four kinds
                      // still gets an element entry, but with no api attribute.
                      foreach (CodeElement member in overloads) {
                          if (member != null) {
                              writer.WriteStartElement("element");
                              // Properties are matched only through CodeProperty2 and variables
                              // only through CodeVariable2, so objects exposing just the older
                              // interfaces get no api attribute.
                              if (member is CodeProperty2) {
                                  writer.WriteAttributeString( "api",BuildPropertyReflectionName((CodeProperty)member, language));
                              } else if (member is CodeFunction) {
                                  writer.WriteAttributeString("api", BuildFunctionReflectionName((CodeFunction)member, language));
                              } else if (member is CodeVariable2) {
                                  writer.WriteAttributeString("api", GetReflectionName((CodeVariable)member, language));
                              } else if (member is CodeEvent) {
                                  writer.WriteAttributeString("api", BuildEventReflectionName((CodeEvent)member, language));
                              }
                              writer.WriteEndElement();
                          }
                      }
                      writer.WriteEndElement();
                    }
                }
            }
            // The rest of the topic is generated under the same "Overload:" id, with the project
            // obtained through ResolveProject for the first overload.
            GenerateReflectionFileXML(tablUrls, namingMethod, CodeModelHelper.GetContainingNamespace(element), null, "Overload:" + memberId, element, writer, ResolveProject(firstElement, project));
        }

        /// <summary>
        /// Writes a type reference as nested XML, recursing through ElementType. For example, a
        /// jagged array of arrays produces arrayOf containing arrayOf containing type.
        /// </summary>
        private static void WriteTypeRef(XmlWriter writer, CodeTypeRef typeRef)
        {
            // Remember the name of the type (e.g. "const System.Int32&")
            string name = typeRef.AsString;

            if (typeRef.TypeKind == vsCMTypeRef.vsCMTypeRefArray)
            {
                writer.WriteStartElement("arrayOf");

                // If reading Rank throws, or Rank is zero or less, rank "1" is written, so arrayOf
                // always carries a rank before its child type.
                try
                {
                    // Fall back to a single dimension when the rank is not known
                    if (typeRef.Rank > 0) {
                        writer.WriteAttributeString("rank", typeRef.Rank.ToString());
                    } else {
                        writer.WriteAttributeString("rank" ,  "1");
                    }
                }
                catch (Exception) {
                    writer.WriteAttributeString("rank", "1");
                }

                // The element type is written inside the still-open arrayOf element.
                WriteTypeRef(writer, typeRef.ElementType);

                // end of arrayOf
                writer.WriteEndElement();
            }
            else if (typeRef.TypeKind == vsCMTypeRef.vsCMTypeRefPointer)
            {
                writer.WriteStartElement("pointerTo");

                WriteTypeRef(writer, typeRef.ElementType);

                // end of pointerTo
                writer.WriteEndElement();
            }
            else {
                // This tests whether all bits of the pointer kind are set, not equality, since the
                // exact pointer case was handled above. Together with the code type and variant
                // bits and a non-null element type, this selects the reference case.
                if ((typeRef.TypeKind & vsCMTypeRef.vsCMTypeRefPointer) == vsCMTypeRef.vsCMTypeRefPointer)
                {
                    if (typeRef.ElementType != null)
                    {
                        if ((typeRef.TypeKind & vsCMTypeRef.vsCMTypeRefCodeType) == vsCMTypeRef.vsCMTypeRefCodeType)
                        {
                            if ((typeRef.TypeKind & vsCMTypeRef.vsCMTypeRefVariant) == vsCMTypeRef.vsCMTypeRefVariant)
                            {
                                // Length > 1 requires something before the "&". referenceTo holds
                                // the element type first and then the IsImplicitlyDereferenced
                                // modifier, and the three end calls close type, optionalModifier
                                // and referenceTo in that order.
                                if (name != null && name.Length > 1 && name.EndsWith("&") == true)
                                {
                                    writer.WriteStartElement("referenceTo");
                                    WriteTypeRef(writer, typeRef.ElementType);
                                    writer.WriteStartElement("optionalModifier");
                                    writer.WriteStartElement("type");
                                    writer.WriteAttributeString("api", "System.Runtime.CompilerServices.IsImplicitlyDereferenced");
                                    writer.WriteAttributeString("ref", "true");
                                    writer.WriteEndElement();
                                    writer.WriteEndElement();
                                    writer.WriteEndElement();
                                }
                                // Returns whether or not the name ended in "&", so a matching kind
                                // without it writes nothing at all.
                                return;
                            }
                        }
                    }
                }

                // A null or empty name writes nothing.
                if (name != null)
                {
                    if (name.Length > 0)
                    {
                        bool bFindResult = false;

                        // A leading "const " is stripped only when something follows it: "const
                        // System.Int32" becomes "System.Int32" and sets the flag. The api value
                        // itself comes from GetDocCommentTypeName, not from this name.
                        if (name.Length > "const ".Length)
                        {
                            if (name.StartsWith("const "))
                            {
                                bFindResult = true;

                                name = name.Substring("const ".Length);
                            }
                        }

                        writer.WriteStartElement("type");
                        writer.WriteAttributeString("api", CodeModelHelper.GetDocCommentTypeName(typeRef));

                        // A stripped name ending in "^", such as "System.String^", is marked ref
                        // true, and every other type is marked ref false.
                        if (name.EndsWith("^")) {
                            writer.WriteAttributeString("ref", "true");
                        } else {
                            writer.WriteAttributeString("ref", "false");
                        }
                        // end of type
                        writer.WriteEndElement();

                        // The IsConst modifier is written after the type element, as its sibling
                        // rather than inside it.
                        if (bFindResult)
                        {
                            writer.WriteStartElement("optionalModifier");
                            writer.WriteStartElement("type");
                            writer.WriteAttributeString("api", "System.Runtime.CompilerServices.IsConst");
                            writer.WriteAttributeString("ref", "true");
                            // end of type
                            writer.WriteEndElement();
                            writer.WriteEndElement(); // const
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sorts base elements into classes and interfaces and writes them as family/ancestors and
        /// implements lists. With interfacesOnly set, only implements is written, and an element
        /// classified neither way is left out.
        /// </summary>
        private static void WriteAncestors(CodeElements members, XmlWriter writer, IProject project, bool interfacesOnly)
        {
            Collection<CodeElement> bases = new Collection<CodeElement>();
            Collection<CodeElement> interfaces = new Collection<CodeElement>();

            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

            foreach (CodeElement member in members)
            {
                string memberName = string.Empty;

                try
                {
                    // If FullName throws, the name stays empty and the system-class lookup is
                    // skipped. "::" separators are normalized, so "System::IDisposable" becomes
                    // "System.IDisposable".
                    memberName = member.FullName.Replace("::", ".");
                }
                catch (Exception ) {}

                IClassInterface memberElement = null;

                if (memberName != null)
                {
                    if (memberName.Length > 0)
                    {
                        // A type known to the parser service is classified by its ClassType alone,
                        // and the loop moves on without consulting the code model.
                        if ((memberElement = parserService.GetSystemClass(memberName, true)) != null)
                        {
                            if (memberElement.ClassType == ClassType.Interface)
                            {
                                interfaces.Add(member);
                            }
                            else
                            {
                                bases.Add(member);
                            }

                            continue;
                        }
                    }
                }

                object baseElement = null;

                try
                {
                    // Otherwise the type is looked up in the member's project item by its
                    // unnormalized FullName, and a throw counts as not found. If nothing is found,
                    // the member itself is used when it is a class or interface.
                    baseElement = CodeModelHelper.FindCodeTypeByName(member.ProjectItem, member.FullName, false);
                }
                catch (Exception ) {}

                if (baseElement == null)
                {
                    if (member is CodeClass || member is CodeInterface) {
                        baseElement = member;
                    }
                }

                // The lookup result decides the list, but the member itself is stored, so the
                // names written below come from the member.
                if (baseElement != null)
                {
                    if (baseElement is CodeInterface)
                    {
                        interfaces.Add(member);
                    }
                    else if (baseElement is CodeClass)
                    {
                        bases.Add(member);
                    }
                }
            }

            // Add interface inheritance information after class inheritance information
            if (!interfacesOnly)
            {
                // Ancestors are written in the order the members were enumerated.
                if (bases.Count > 0)
                {
                    writer.WriteStartElement("family");
                    // Add family ancestors
                    writer.WriteStartElement("ancestors");
                    int baseCount = bases.Count;

                    for (int baseIndex = 0; baseIndex < baseCount; baseIndex++)
                    {
                        CodeElement eachBase = bases[baseIndex];

                        if (eachBase != null)
                        {
                            writer.WriteStartElement("type");
                            // The api id uses Name rather than FullName, prefixed with "T:", so a
                            // base named "Control" yields "T:Control".
                            writer.WriteAttributeString("api", "T:" + eachBase.Name.Replace("::", "."));
                            writer.WriteAttributeString("ref", "true");
                            // end of type
                            writer.WriteEndElement();
                        }
                    }

                    // end of ancestors
                    writer.WriteEndElement();
                    // end of family
                    writer.WriteEndElement();
                }
            }

            // The implements list follows family when both are written.
            if (interfaces.Count > 0)
            {
                writer.WriteStartElement("implements");

                int interfaceCount = interfaces.Count;

                for (int interfaceIndex = 0; interfaceIndex < interfaceCount; interfaceIndex++)
                {
                    CodeElement eachInterface = interfaces[interfaceIndex];

                    if (eachInterface != null)
                    {
                        writer.WriteStartElement("type");
                        writer.WriteAttributeString("api", "T:" + eachInterface.Name.Replace("::", "."));
                        writer.WriteAttributeString("ref", "true");
                        // end of type
                        writer.WriteEndElement();
                    }
                }

                // end of implements
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes an elements list of function and variable ids. An empty collection writes
        /// nothing, and a member of any other kind gets an element with no api attribute.
        /// </summary>
        private static void WriteElements(CodeElements members, XmlWriter writer, IProject project, CodeLanguage language)
        {
            if (members.Count > 0)
            {
                writer.WriteStartElement("elements");

                foreach (CodeElement member in members)
                {
                    if (member != null)
                    {
                        writer.WriteStartElement("element");
                        if (member is CodeFunction) {
                            writer.WriteAttributeString("api", BuildFunctionReflectionName((CodeFunction)member, language));
                        } else if (member is CodeVariable2) {
                            writer.WriteAttributeString("api", GetReflectionName((CodeVariable)member, language));
                        }
                        writer.WriteEndElement();
                    }
                }

                // end of elements
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes a type's list topic into an already open element, with the same id-first rule as
        /// WriteOverloadTopic. idPrefix plus typeTopicId forms the topic id, while typeTopicId
        /// alone is recorded in topicdata.
        /// </summary>
        internal static void WriteTypeTopic(
            HelpFileNamingMethod namingMethod, XmlWriter writer, string idPrefix, string subgroup, object element,
            string typeTopicId, Collection<CodeElement> members, IProject project, CodeLanguage language)
        {
            writer.WriteAttributeString("id",idPrefix + typeTopicId);
            writer.WriteStartElement("topicdata");

            // Name is read through ReflectionUtility, so element only needs to expose a Name
            // property.
            string elementName = ReflectionUtility.GetProperty("Name", element) as string;

            // A generic arity suffix is cut: "Dictionary`2" becomes "Dictionary". A name with no
            // backtick, or one starting with a backtick, is kept whole.
            writer.WriteAttributeString("name",
                elementName.IndexOf('`') <= 0 ?
                elementName :
                elementName.Substring(0, elementName.IndexOf('`')));

            writer.WriteAttributeString("group", "list");
            writer.WriteAttributeString("subgroup",subgroup);
            writer.WriteAttributeString("typeTopicId",typeTopicId);

            // end of topicdata
            writer.WriteEndElement();

            writer.WriteStartElement("apidata");
            writer.WriteAttributeString("name",
                elementName.IndexOf('`') <= 0 ?
                elementName :
                elementName.Substring(0, elementName.IndexOf('`')));
            writer.WriteAttributeString("group","type");
            writer.WriteAttributeString("subgroup",subgroup);
            // end of apidata
            writer.WriteEndElement();

            writer.WriteStartElement("typedata");
            // Access is also read reflectively, then converted through ToMemberModifiers and
            // GetAccessModifier.
            writer.WriteAttributeString("visibility",
                GetAccessModifier(CodeModelHelper.ToMemberModifiers((vsCMAccess)ReflectionUtility.GetProperty("Access", element))));

            // Try to set the abstract attribute
            if (element is CodeClass2) {
                // A static class (IsShared) is written as both abstract and sealed, as such
                // classes appear in .NET metadata. Otherwise abstract follows IsAbstract and
                // sealed follows a sealed inheritance kind.
                if (((CodeClass)element).IsAbstract || ((CodeClass2)element).IsShared) {
                    writer.WriteAttributeString("abstract", "true");
                }

                if (((CodeClass2)element).InheritanceKind == vsCMInheritanceKind.vsCMInheritanceKindSealed
                    || ((CodeClass2)element).IsShared) {
                    writer.WriteAttributeString("sealed", "true");
                }
            } else if (element is CodeInterface) {
                // Interfaces are always abstract and structs always sealed. Any other kind,
                // including a class exposing only CodeClass, gets neither attribute.
                writer.WriteAttributeString("abstract","true");
            } else if (element is CodeStruct) {
                writer.WriteAttributeString("sealed","true");
            }

            // These three values are fixed for every type and are not read from the element.
            writer.WriteAttributeString("serializable","false");
            writer.WriteAttributeString("layout","auto");
            writer.WriteAttributeString("format","ansi");

            // end of typedata
            writer.WriteEndElement();

            // members may be null, and nothing is written for null or empty.
            if (members != null) {
                if (members.Count > 0) {
                    writer.WriteStartElement("elements");
                    WriteElements(writer, members, language);
                    writer.WriteEndElement();
                }
            }

            // The remaining content is generated with the full prefixed topic id against the
            // element's Parent, which is read reflectively.
            GenerateReflectionFileXML(namingMethod, CodeModelHelper.GetContainingNamespace(element), idPrefix + typeTopicId, ReflectionUtility.GetProperty("Parent", element), writer, ResolveProject(element, project));
        }
    }
}
