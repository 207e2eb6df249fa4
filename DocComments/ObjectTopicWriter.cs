/*
 * Resolves a code element's reflection name through TopicWriter for the given language, then hands
 * that name, the builder and the newline string to a DocTopicWriter to write the topic.
 */
using System.Text;
using EnvDTE;
using EnvDTE80;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.GhostDoc;

namespace DocComments
{
    /// <summary>
    /// Writes a topic for a code element.
    /// </summary>
    internal sealed class ObjectTopicWriter
    {
        /// <summary>
        /// Created once with the writer and reused by every WriteTopic call.
        /// </summary>
        private readonly DocTopicWriter converter;

        #region Constructors and Destructors

        public ObjectTopicWriter() {
            this.converter=new DocTopicWriter();
        }

        #endregion

        #region Public Methods and Operators

        public void WriteTopic(object element, StringBuilder builder, string newLine, CodeLanguage language) {
            this.converter.Convert(TopicWriter.GetReflectionName(element,language),builder,newLine);
        }
        #endregion
    }
}
