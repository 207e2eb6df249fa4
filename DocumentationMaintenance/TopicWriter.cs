/*
 * Appends an empty topic element with an id attribute to a StringBuilder, indented and with no XML
 * declaration, using settings built once in the constructor.
 */
using System.Text;
using System.Xml;

namespace DocumentationMaintenance
{
    internal sealed class TopicWriter
    {
        private readonly XmlWriterSettings settings;

        public TopicWriter()
        {
            this.settings = new XmlWriterSettings();
            this.settings.Indent = true;
            this.settings.OmitXmlDeclaration = true;
            this.settings.NewLineOnAttributes = false;
        }

        public void WriteTopic(string id, StringBuilder output)
        {
            // A new writer is made on each call; closing it in finally flushes the element into
            // the output, so the output holds it once this method returns.
            var writer = XmlWriter.Create(output, this.settings);

            try
            {
                writer.WriteStartElement("topic");
                writer.WriteAttributeString("id", id);
                writer.WriteEndElement();
            }
            finally
            {
                if (writer != null)
                    writer.Close();
            }
        }
    }
}
