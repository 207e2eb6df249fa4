/*
 * Holds a list of file-name patterns that can be exchanged either as XML or as one '|'-separated
 * string. Save serializes the object into a namespace-free XML fragment and writes it as a line,
 * and Read rebuilds it from an XmlNode. UpdatePatterns parses the pipe string and ToString joins
 * it back. CreateDefault and IsDefault both use the same two patterns.
 */
using System;
using System.Xml.Serialization;

namespace TalreLio.Spelling.Services
{
    /// <summary>
    /// Produces an IgnoreFilePatterns element with one IgnoreFilePattern child for each array
    /// entry.
    /// </summary>
    [XmlType("IgnoreFilePatterns", IncludeInSchema = false)]
    public class IgnoreFilePatterns
    {
        [XmlElement("IgnoreFilePattern")]
        public string[] _ignoreFilePattern;

        public IgnoreFilePatterns()
        {
        }

        public void Save(System.IO.StreamWriter writer)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            System.Xml.XmlWriterSettings xmlWriterSettings = new System.Xml.XmlWriterSettings();
            // Closing the XmlWriter in the finally block is what flushes its output into sb before
            // sb is read below.
            xmlWriterSettings.CloseOutput = true;
            xmlWriterSettings.OmitXmlDeclaration = true;
            xmlWriterSettings.IndentChars = "  ";
            System.Xml.XmlWriter xmlWriter = System.Xml.XmlWriter.Create(sb, xmlWriterSettings);
            try
            {
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(IgnoreFilePatterns), string.Empty);
                System.Xml.Serialization.XmlSerializerNamespaces namespaces = new System.Xml.Serialization.XmlSerializerNamespaces();
                // Mapping the empty prefix to the empty namespace stops the serializer from adding
                // xmlns:xsi and xmlns:xsd attributes.
                namespaces.Add(string.Empty, string.Empty);
                serializer.Serialize(xmlWriter, this, namespaces);
            }
            finally
            {
                if (xmlWriter != null)
                {
                    xmlWriter.Close();
                }
            }
            // The caller's writer stays open, and the fragment is followed by a newline.
            writer.WriteLine(sb.ToString());
        }

        public static IgnoreFilePatterns Read(System.Xml.XmlNode node)
        {
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(IgnoreFilePatterns), string.Empty);
            System.Xml.XmlNodeReader reader = new System.Xml.XmlNodeReader(node);
            return serializer.Deserialize(reader) as IgnoreFilePatterns;
        }

        public void UpdatePatterns(string value)
        {
            // The array is reset first so that null, empty or all-separator input clears the old
            // patterns instead of keeping them.
            _ignoreFilePattern = new string[0];
            if (string.IsNullOrEmpty(value))
            {
                return;
            }
            // Only zero-length entries are dropped: " *.min.js | |jquery*.js" gives three pieces,
            // and after trimming the middle one becomes an empty pattern.
            string[] lines = value.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            if (lines == null || lines.Length == 0)
            {
                return;
            }
            _ignoreFilePattern = new string[lines.Length];
            for (int i = 0; i < lines.Length; i++)
            {
                _ignoreFilePattern[i] = lines[i].Trim();
            }
        }

        public static IgnoreFilePatterns CreateDefault()
        {
            IgnoreFilePatterns result = new IgnoreFilePatterns();
            result._ignoreFilePattern = new string[]
            {
                "*.min.js",
                "jquery*.js"
            };
            return result;
        }

        /// <summary>
        /// The comparison is ordinal and depends on order, so the same two patterns in reverse
        /// order, with different case, or with an extra entry do not count as default.
        /// </summary>
        public bool IsDefault()
        {
            return _ignoreFilePattern != null &&
            	_ignoreFilePattern.Length == 2 &&
            	string.Equals(_ignoreFilePattern[0], "*.min.js") &&
            	string.Equals(_ignoreFilePattern[1], "jquery*.js");
        }

        public override string ToString()
        {
            // Null and empty arrays both give an empty string, which UpdatePatterns turns back
            // into an empty array.
            if (_ignoreFilePattern != null && _ignoreFilePattern.Length > 0)
            {
            	return string.Join("|", _ignoreFilePattern);
            }
            return string.Empty;
        }
    }
}
