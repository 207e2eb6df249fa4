/*
 * Forwards topic writing for project elements and for namespaces to a single ReflectionXmlWriter2
 * kept for the writer's life. For element topics, the element's reflection name is first resolved
 * through TopicWriter for the chosen language. For namespace topics, the given name and namespace
 * collection are passed on as they are. The caller supplies the cache, the topicI map and the
 * topic builder.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using EnvDTE;
using EnvDTE80;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.GhostDoc;

namespace DocComments
{
    /// <summary>
    /// Writes reflection topics for project elements and namespaces.
    /// </summary>
    internal sealed class ProjectTopicWriter
    {
        private readonly ReflectionXmlWriter2 converter;

        #region Constructors and Destructors

        public ProjectTopicWriter() {
            this.converter=new ReflectionXmlWriter2();
        }

        #endregion

        #region Public Methods and Operators

        public void WriteTopic(
            Hashtable cache, IDictionary<object,StringBuilder> topicI, object element, IProject project,
            StringBuilder topic, CodeLanguage language) {
            // The converter receives both the element and its computed reflection name.
            this.converter.WriteReflectionInfo2(cache,topicI,element,TopicWriter.GetReflectionName(element,language),project,topic,language);
        }

        public void WriteTopic(
            IDictionary<object,StringBuilder> topicI, string elementName, Collection<CodeNamespace> elements, IProject project,
            StringBuilder topic, CodeLanguage language) {
            // No name resolution happens here, and elementName is used as given for the whole
            // namespace collection.
            this.converter.WriteNamespaceReflectionInfo(topicI,elementName,elements,project,topic,language);
        }
        #endregion
    }
}
