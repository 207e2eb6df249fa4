using System.Security;
using System.Text;

namespace DocComments
{
    /// <summary>
    /// Writes one member entry of an XML documentation file: the member's reflection name and its
    /// documentation comment (XmlDocumentationTools.GenerateXmlDocumentation, through
    /// ObjectTopicWriter).
    /// </summary>
    internal sealed class DocTopicWriter
    {
        public void Convert(string reflectionName, StringBuilder builder, string comment)
        {
            builder.Append("<member name=\"").Append(SecurityElement.Escape(reflectionName)).Append("\">")
                .Append(comment)
                .Append("</member>");
        }
    }
}
