/*
 * Appends one indented member element with a name attribute to a StringBuilder, with no XML
 * declaration, using settings built once per instance.
 */
using System.Text;
using System.Xml;

namespace DocumentationMaintenance
{
    internal sealed class MemberWriter
    {
        private readonly XmlWriterSettings settings;

        public MemberWriter()
        {
            this.settings = new XmlWriterSettings();
            this.settings.Indent = true;
            this.settings.OmitXmlDeclaration = true;
            this.settings.NewLineOnAttributes = false;
        }

        public void WriteMember(string name, StringBuilder output, string memberValue)
        {
            var writer = XmlWriter.Create(output, this.settings);

            try
            {
                writer.WriteStartElement("member");
                writer.WriteAttributeString("name", name);
                // The value is written raw, not escaped, so it must already be well-formed XML
                // content; it becomes the element's inner markup unchanged.
                writer.WriteRaw(memberValue);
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
