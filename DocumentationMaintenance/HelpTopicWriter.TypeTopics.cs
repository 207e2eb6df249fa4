/*
 * Writes the body of reflection-style XML help topics for a namespace and for class, interface,
 * struct, delegate and enum elements read from the Visual Studio code model, adding attributes and
 * child elements to an element the caller has already opened on the XmlWriter. Each method writes
 * its id attribute first, because XmlWriter rejects attributes once child content has been
 * written. It then writes topicdata, apidata and typedata elements, then kind-specific content.
 * The type writers share one pattern: id from GetReflectionName, visibility from the access
 * modifiers, fixed serializable, layout and format values, and a guarded read of Parent handed to
 * WriteContainers with the project from ResolveProject.
 */
namespace DocumentationMaintenance
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq.Expressions;
    using System.Windows.Forms;
    using System.Xml;
    using EnvDTE;
    using EnvDTE80;
    using TalreLio.CodeObjectModel;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.Utils;
    using TalreLio.GhostDoc;
    using TalreLio.Util;

    internal static partial class HelpTopicWriter
    {
        /// <summary>
        /// Emits the namespace id, lists each member of the namespace as a type reference, and
        /// picks the output file name according to the naming method.
        /// </summary>
        internal static void WriteNamespaceTopic(HelpFileNamingMethod namingMethod, CodeNamespace cn, XmlWriter writer, CodeLanguage language)
        {
            writer.WriteAttributeString("id", BuildNamespaceName(cn, language));

            writer.WriteStartElement("topicdata");
            writer.WriteAttributeString("group", "api");
            writer.WriteEndElement();

            writer.WriteStartElement("apidata");
            // Qualified names that use "::" are turned into dotted form, so "A::B" is written as
            // "A.B"; the same rewrite is applied to each member name below.
            writer.WriteAttributeString("name", cn.FullName.Replace("::", "."));
            writer.WriteAttributeString("group", "namespace");
            writer.WriteEndElement();

            writer.WriteStartElement("elements");
            foreach (CodeElement ce in cn.Members)
            {
                // One element is written per entry in cn.Members, in the order the code model
                // returns them; an empty member list leaves an empty elements node.
                writer.WriteStartElement("element");

                string name = ce.FullName.Replace("::", ".");
                // Only classes have generic arguments trimmed, so "N.List<T>" becomes "N.List";
                // the index test is greater than zero, so a name whose first character is '<' is
                // left unchanged.
                if (ce is CodeClass2)
                {
                    if (name.IndexOf('<') > 0)
                    {
                        name = name.Substring(0, name.IndexOf('<'));
                    }
                }

                // Every member is written with the "T:" type prefix, whatever kind of code element
                // it is.
                writer.WriteAttributeString("api", "T:" + name);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            writer.WriteStartElement("file");
            // With member-name naming, the file is named after the namespace unless the resulting
            // help page path under the temp folder would reach 260 characters, the usual Windows
            // path limit; in that case the same hash-based name as the other naming method is
            // used.
            if (namingMethod == HelpFileNamingMethod.MemberName)
            {
                if (Path.Combine(Path.GetTempPath(), string.Format(@"TalreLio.GhostDoc`XX\html\{0}.htm", ReflectionUtility.GetReflectionFileName(cn.FullName))).Length >= 260)
                {
                    // The fallback name is the absolute value of the full name's hash code,
                    // formatted with the invariant culture so the digits do not vary with the
                    // user's locale.
                    writer.WriteAttributeString("name", ReflectionUtility.GetReflectionFileName(Math.Abs(cn.FullName.GetHashCode()).ToString(CultureInfo.InvariantCulture)));
                }
                else
                {
                    writer.WriteAttributeString("name", ReflectionUtility.GetReflectionFileName(cn.FullName));
                }
            }
            else
            {
                writer.WriteAttributeString("name", ReflectionUtility.GetReflectionFileName(Math.Abs(cn.FullName.GetHashCode()).ToString(CultureInfo.InvariantCulture)));
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes a class topic: id, the all-members link, the display name without generic arity,
        /// class type data, base and implemented types, and container data.
        /// </summary>
        internal static void WriteClassTopic(HelpFileNamingMethod namingMethod, CodeClass2 cc, XmlWriter writer, IProject project, CodeLanguage language)
        {
            string id = GetReflectionName(cc, language);
            writer.WriteAttributeString("id", id);

            writer.WriteStartElement("topicdata");
            writer.WriteAttributeString("group", "api");
            // The all-members topic link is written only when the member list exists and is not
            // empty.
            if (cc.Members != null)
            {
                if (cc.Members.Count > 0)
                {
                    writer.WriteAttributeString("allMembersTopicId", "AllMembers." + id);
                }
            }
            writer.WriteEndElement();

            writer.WriteStartElement("apidata");
            // The display name drops the arity suffix after the backtick, so "List`1" is written
            // as "List"; a name without a backtick, or one beginning with it, is written whole.
            writer.WriteAttributeString("name", cc.Name.IndexOf('`') > 0 ? cc.Name.Substring(0, cc.Name.IndexOf('`')) : cc.Name);
            writer.WriteAttributeString("group", "type");
            writer.WriteAttributeString("subgroup", "class");
            writer.WriteEndElement();

            writer.WriteStartElement("typedata");
            writer.WriteAttributeString("visibility", GetVisibilityName(CodeDomHelper.ToMemberModifiers(cc.Access)));
            // A shared class gets both abstract and sealed, which is how a static class appears in
            // metadata; an ordinary abstract class gets only abstract.
            if (cc.IsAbstract || cc.IsShared)
            {
                writer.WriteAttributeString("abstract", "true");
            }
            if (cc.InheritanceKind == vsCMInheritanceKind.vsCMInheritanceKindSealed || cc.IsShared)
            {
                writer.WriteAttributeString("sealed", "true");
            }
            // These three values are written as constants for every type kind here rather than
            // read from the code element.
            writer.WriteAttributeString("serializable", "false");
            writer.WriteAttributeString("layout", "auto");
            writer.WriteAttributeString("format", "ansi");
            writer.WriteEndElement();

            // The final false tells WriteFamilyAndImplements the bases belong to a class rather
            // than an interface.
            WriteFamilyAndImplements(cc.Bases, writer, project, false);

            // A failing Parent leaves baseName null, so WriteContainers still runs and the topic
            // still gets its container data.
            object baseName = null;
            try
            {
                baseName = cc.Parent;
            }
            // ReSharper disable once EmptyGeneralCatchClause
            catch (Exception)
            {
            }

            // The containing namespace, the topic id and the possibly null parent go to
            // WriteContainers, with the project resolved from the class and the caller's project.
            WriteContainers(namingMethod, CodeDomHelper.GetContainingNamespace(cc), id, baseName, writer, ResolveProject(cc, project));
        }

        /// <summary>
        /// Writes an interface topic in the same shape as a class topic, with the interface
        /// subgroup.
        /// </summary>
        internal static void WriteInterfaceTopic(HelpFileNamingMethod namingMethod, CodeInterface2 ci, XmlWriter writer, IProject project, CodeLanguage language)
        {
            string id = GetReflectionName(ci, language);
            writer.WriteAttributeString("id", id);

            writer.WriteStartElement("topicdata");
            writer.WriteAttributeString("group", "api");
            if (ci.Members != null)
            {
                if (ci.Members.Count > 0)
                {
                    writer.WriteAttributeString("allMembersTopicId", "AllMembers." + id);
                }
            }
            writer.WriteEndElement();

            writer.WriteStartElement("apidata");
            writer.WriteAttributeString("name", ci.Name.IndexOf('`') > 0 ? ci.Name.Substring(0, ci.Name.IndexOf('`')) : ci.Name);
            writer.WriteAttributeString("group", "type");
            writer.WriteAttributeString("subgroup", "interface");
            writer.WriteEndElement();

            writer.WriteStartElement("typedata");
            writer.WriteAttributeString("visibility", GetVisibilityName(CodeDomHelper.ToMemberModifiers(ci.Access)));
            // Interfaces are always marked abstract and never sealed, so no code-model flags are
            // consulted here.
            writer.WriteAttributeString("abstract", "true");

            writer.WriteAttributeString("serializable", "false");
            writer.WriteAttributeString("layout", "auto");
            writer.WriteAttributeString("format", "ansi");
            writer.WriteEndElement();

            // True marks these bases as interface bases for WriteFamilyAndImplements, unlike the
            // class and struct writers.
            WriteFamilyAndImplements(ci.Bases, writer, project, true);

            // Same guarded Parent read as the class writer: if the code model throws, the
            // container data is still written with a null parent.
            object baseName = null;
            try
            {
                baseName = ci.Parent;
            }
            // ReSharper disable once EmptyGeneralCatchClause
            catch (Exception)
            {
            }

            WriteContainers(namingMethod, CodeDomHelper.GetContainingNamespace(ci), id, baseName, writer, ResolveProject(ci, project));
        }

        /// <summary>
        /// Writes a structure topic; it mirrors the class writer but has no abstract or shared
        /// checks.
        /// </summary>
        internal static void WriteStructTopic(HelpFileNamingMethod namingMethod, CodeStruct2 cs, XmlWriter writer, IProject project, CodeLanguage language)
        {
            string id = GetReflectionName(cs, language);
            writer.WriteAttributeString("id", id);

            writer.WriteStartElement("topicdata");
            writer.WriteAttributeString("group", "api");
            if (cs.Members != null)
            {
                if (cs.Members.Count > 0)
                {
                    writer.WriteAttributeString("allMembersTopicId", "AllMembers." + id);
                }
            }
            writer.WriteEndElement();

            writer.WriteStartElement("apidata");
            writer.WriteAttributeString("name", cs.Name.IndexOf('`') > 0 ? cs.Name.Substring(0, cs.Name.IndexOf('`')) : cs.Name);
            writer.WriteAttributeString("group", "type");
            writer.WriteAttributeString("subgroup", "structure");
            writer.WriteEndElement();

            writer.WriteStartElement("typedata");
            writer.WriteAttributeString("visibility", GetVisibilityName(CodeDomHelper.ToMemberModifiers(cs.Access)));
            // Structures are always written as sealed and never abstract.
            writer.WriteAttributeString("sealed", "true");
            writer.WriteAttributeString("serializable", "false");
            writer.WriteAttributeString("layout", "auto");
            writer.WriteAttributeString("format", "ansi");
            writer.WriteEndElement();

            WriteFamilyAndImplements(cs.Bases, writer, project, false);

            object baseName = null;
            try
            {
                baseName = cs.Parent;
            }
            // ReSharper disable once EmptyGeneralCatchClause
            catch (Exception)
            {
            }

            WriteContainers(namingMethod, CodeDomHelper.GetContainingNamespace(cs), id, baseName, writer, ResolveProject(cs, project));
        }

        /// <summary>
        /// Writes a delegate topic, which unlike the class, interface and struct writers has no
        /// all-members link and lists no bases.
        /// </summary>
        internal static void WriteDelegateTopic(HelpFileNamingMethod namingMethod, CodeDelegate2 cd, XmlWriter writer, IProject project, CodeLanguage language)
        {
            string id = GetReflectionName(cd, language);

            writer.WriteAttributeString("id", id);

            writer.WriteStartElement("topicdata");
            writer.WriteAttributeString("group", "api");
            writer.WriteEndElement();

            writer.WriteStartElement("apidata");
            // The name is written exactly as the code model gives it, with no backtick trimming.
            writer.WriteAttributeString("name", cd.Name);
            writer.WriteAttributeString("group", "type");
            writer.WriteAttributeString("subgroup", "delegate");
            writer.WriteEndElement();

            writer.WriteStartElement("typedata");
            writer.WriteAttributeString("visibility", GetVisibilityName(CodeDomHelper.ToMemberModifiers(cd.Access)));
            writer.WriteAttributeString("sealed", "true");
            writer.WriteAttributeString("serializable", "false");
            writer.WriteAttributeString("layout", "auto");
            writer.WriteAttributeString("format", "ansi");
            writer.WriteEndElement();

            // The returns element is written only when the delegate has a type; with a null type
            // the topic has no return information.
            if (cd.Type != null)
            {
                writer.WriteStartElement("returns");
                WriteTypeReference(writer, cd.Type);
                writer.WriteEndElement();
            }

            // Parent is read under the same empty catch used by the other type writers, so a
            // code-model failure yields a null parent.
            object baseName = null;
            try
            {
                baseName = cd.Parent;
            }
            // ReSharper disable once EmptyGeneralCatchClause
            catch (Exception)
            {
            }

            WriteContainers(namingMethod, CodeDomHelper.GetContainingNamespace(cd), id, baseName, writer, ResolveProject(cd, project));
        }

        /// <summary>
        /// Writes an enumeration topic: sealed type data, then the enum's own members, then
        /// container data.
        /// </summary>
        internal static void WriteEnumTopic(HelpFileNamingMethod namingMethod, CodeEnum ce, XmlWriter writer, IProject project, CodeLanguage language)
        {
            string id = GetReflectionName(ce, language);

            writer.WriteAttributeString("id", id);

            writer.WriteStartElement("topicdata");
            writer.WriteAttributeString("group", "api");
            writer.WriteEndElement();

            writer.WriteStartElement("apidata");
            writer.WriteAttributeString("name", ce.Name);
            writer.WriteAttributeString("group", "type");
            writer.WriteAttributeString("subgroup", "enumeration");
            writer.WriteEndElement();

            writer.WriteStartElement("typedata");
            writer.WriteAttributeString("visibility", GetVisibilityName(CodeDomHelper.ToMemberModifiers(ce.Access)));
            writer.WriteAttributeString("sealed", "true");
            writer.WriteAttributeString("serializable", "false");
            writer.WriteAttributeString("layout", "auto");
            writer.WriteAttributeString("format", "ansi");
            writer.WriteEndElement();

            // Instead of base types, the enum's members are listed through WriteElements, which
            // also receives the project and language.
            WriteElements(ce.Members, writer, project, language);

            object baseName = null;
            try
            {
                baseName = ce.Parent;
            }
            // ReSharper disable once EmptyGeneralCatchClause
            catch (Exception)
            {
            }

            // As in the other type writers, WriteContainers runs last so the container data
            // follows the member list.
            WriteContainers(namingMethod, CodeDomHelper.GetContainingNamespace(ce), id, baseName, writer, ResolveProject(ce, project));
        }
    }
}
