/*
 * Writes one empty topic element with an id attribute into a StringBuilder, using writer settings
 * fixed at construction.
 */
using System.IO;
using System.Text;
using System.Xml;

namespace DocComments
{
    internal sealed class TopicWriter2
    {
        private readonly XmlWriterSettings settings;
        #region Constructors and Destructors

        public TopicWriter2() {
            this.settings=new XmlWriterSettings();
            // No XML declaration is written, so the output is a bare fragment such as <topic
            // id="T:Foo" />.
            settings.OmitXmlDeclaration=true;
            settings.Indent=true;
            // With character checking off, the writer does not reject characters in id that are
            // invalid in XML.
            settings.CheckCharacters=false;
        }

        #endregion
        #region Public Methods and Operators

        public void WriteTopic(string id, StringBuilder builder) {
            var writer=XmlWriter.Create(builder,settings);
            try {
                writer.WriteStartElement("topic");
                writer.WriteAttributeString("id",id);
                writer.WriteEndElement();
            } finally {
                if(writer!=null) {
                    // Disposing flushes the writer's buffered output into builder; skipping this
                    // could leave the builder empty.
                    writer.Dispose();
                }
            }
        }
        #endregion
    }
}
