/*
 * Writes code members to XML as nested element/api entries, merging members that share a name into
 * one overload entry. WriteElements buckets members by name. It then writes each bucket as either
 * a plain entry or an Overload: entry that wraps one child per member. GetParentFullName, read
 * through reflection, supplies the overload id's prefix, while HasOverloads separately reports
 * whether a function's parent holds another member of that name.
 */
namespace DocComments
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Xml;
    using EnvDTE;
    using TalreLio.Core.Utils;
    using TalreLio.GhostDoc;

    internal static partial class TopicWriter
    {
        private static void WriteElements(XmlWriter writer, Collection<CodeElement> globalOverloads, CodeLanguage currentLanguage)
        {
            // Null or empty input writes nothing, not even an empty element.
            if (globalOverloads == null || globalOverloads.Count <= 0) return;

            Dictionary<string, Collection<CodeElement>> sortTable = new Dictionary<string, Collection<CodeElement>>();

            for (int i = 0; i < globalOverloads.Count; i++)
            {
                CodeElement currentMember = globalOverloads[i];

                // Null entries are skipped rather than grouped.
                if (currentMember == null) continue;

                string memberName = currentMember.Name;

                // Members this helper accepts all share the key "#ctor", so they form one group
                // whatever their own names.
                if (CodeModelHelper.IsOrdinaryFunction(currentMember))
                {
                    memberName = "#ctor";
                }

                // The first occurrence of a name creates its bucket and later ones append, keeping
                // input order within a bucket.
                if (sortTable.ContainsKey(memberName) == false)
                {
                    sortTable.Add(memberName, new Collection<CodeElement>());

                    sortTable[memberName].Add(currentMember);
                }
                else
                {
                    sortTable[memberName].Add(currentMember);
                }
            }

            foreach (string memberName in sortTable.Keys)
            {
                Collection<CodeElement> overloads = sortTable[memberName];

                // For example, two members named Foo under Ns.Type give an element holding api
                // Overload:Ns.Type.Foo plus one child element per Foo, while a lone Bar gives a
                // single element with its own api.
                if (overloads.Count > 1)
                {
                    writer.WriteStartElement("element");

                    // The first member's parent names the whole group; if it has no readable full
                    // name, the outer element is written empty, with no children.
                    string overloadNamespace = GetParentFullName(overloads[0]);

                    if (overloadNamespace != null)
                    {
                        writer.WriteElementString("api", "Overload:" + overloadNamespace + "." + memberName);

                        for (int j = 0, count = overloads.Count; j < count; j++)
                        {
                            CodeElement overload = overloads[j];

                            writer.WriteStartElement("element");

                            string overloadValue = GetReflectionName(overload, currentLanguage);

                            // A member without a reflection name still gets an empty child
                            // element.
                            if (overloadValue != null)
                            {
                                writer.WriteElementString("api", overloadValue);
                            }

                            writer.WriteEndElement();
                        }
                    }

                    writer.WriteEndElement();
                }
                else
                {
                    writer.WriteStartElement("element");

                    string overloadValue = GetReflectionName(overloads[0], currentLanguage);

                    if (overloadValue != null)
                    {
                        writer.WriteElementString("api", overloadValue);
                    }

                    writer.WriteEndElement();
                }
            }
        }

        private static string GetParentFullName(CodeElement codeElement)
        {
            // Parent and FullName are read by property name; a missing parent or a non-string
            // FullName yields null.
            object parent = ReflectionUtility.GetProperty("Parent", codeElement);

            if (parent != null)
            {
                return ReflectionUtility.GetProperty("FullName", parent) as string;
            }

            return null;
        }

        private static bool HasOverloads(object parent, CodeFunction caller)
        {
            if (parent != null)
            {
                // A parent without a Members collection of this type gives false.
                CodeElements members = ReflectionUtility.GetProperty("Members", parent) as CodeElements;

                if (members != null)
                {
                    string overloadName = caller.Name;

                    foreach (CodeElement currentCodeElement in members)
                    {
                        // Reference comparison skips the caller itself, so only a different member
                        // with the same name counts.
                        if ((object)currentCodeElement == (object)caller) continue;

                        if (currentCodeElement.Name == overloadName)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
    }
}
