/*
 * Forwards project reflection output to a ReflectionInfoWriter. WriteMember first computes the
 * member's reflection name through HelpTopicWriter. It then passes that name along with the shared
 * strings table, the per-object StringBuilder map, the project and the output.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.GhostDoc;

namespace DocumentationMaintenance
{
    internal sealed class ProjectDocWriter
    {
        private readonly ReflectionInfoWriter reflectionInfoWriter;

        public ProjectDocWriter()
        {
            this.reflectionInfoWriter = new ReflectionInfoWriter();
        }

        public void WriteMember(Hashtable strings, IDictionary<object, StringBuilder> files, object member, IProject project, StringBuilder output, CodeLanguage language, ApiTopicWriter.MemberSource source)
        {
            this.reflectionInfoWriter.WriteObjectReflectionInfo(strings, files, member, HelpTopicWriter.GetReflectionName(member, language, source), project, output, language, source);
        }

        /// <summary>
        /// Unlike WriteMember, the reflection name is supplied by the caller and passed through as
        /// given, together with the namespace's CodeNamespace parts.
        /// </summary>
        public void WriteNamespace(IDictionary<object, StringBuilder> files, string reflectionName, Collection<EnvDTE.CodeNamespace> namespaces, IProject project, StringBuilder output, CodeLanguage language)
        {
            this.reflectionInfoWriter.WriteNamespaceReflectionInfo(files, reflectionName, namespaces, project, output, language);
        }
    }
}
