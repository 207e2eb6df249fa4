/*
 * Loads an XML doc comments file that is validated against a schema from resources, and returns
 * member doc text by reflection name. The caller owns a dictionary of parsed documents keyed by
 * file name, so later readers for the same file reuse it.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Xml.Schema;

namespace DocumentationMaintenance
{
    internal sealed class XmlDocCommentReader
    {
        private static readonly XmlReaderSettings validatingSettings;

        private readonly XmlDocument xmlDoc;

        internal XmlDocCommentReader(Dictionary<string, XmlDocument> caches, string fn)
        {
            if (!caches.ContainsKey(fn))
            {
                // With no validation event handler set, schema errors make Load throw, so an
                // invalid file never reaches the cache.
                XmlReader xr = XmlReader.Create(fn, validatingSettings);
                try
                {
                    this.xmlDoc = new XmlDocument();
                    this.xmlDoc.Load(xr);
                    caches[fn] = this.xmlDoc;
                }
                finally
                {
                    if (xr != null)
                        xr.Close();
                }
            }
            else
            {
                this.xmlDoc = caches[fn];
            }
        }

        /// <summary>
        /// Runs once before the first reader is built, so every load validates against the same
        /// schema set.
        /// </summary>
        static XmlDocCommentReader()
        {
            validatingSettings = new XmlReaderSettings();
            validatingSettings.ValidationType = ValidationType.Schema;

            Stream schemaStream = new MemoryStream(UiResources.Schema);
            try
            {
                XmlSchema schema = XmlSchema.Read(schemaStream, null);
                validatingSettings.Schemas.Add(schema);
            }
            finally
            {
                if (schemaStream != null)
                    schemaStream.Close();
            }
        }

        public string ReadMember(string name)
        {
            Debug.WriteLine("ReadMember: \"" + name + "\"");

            // The name is placed directly inside the XPath quotes: M:Ns.T.Run(System.String)
            // selects doc/members/member[@name='M:Ns.T.Run(System.String)'], and the match's
            // InnerXml is returned.
            XmlNode memberNode = xmlDoc.SelectSingleNode("doc/members/member[@name='" + name + "']");

            if (memberNode != null)
                return memberNode.InnerXml;

            return null;
        }
    }
}
