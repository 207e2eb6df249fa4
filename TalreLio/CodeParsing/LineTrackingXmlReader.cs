using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace CodeParsing
{
    /// <summary>
    /// Reads XAML node by node with the line and column of each node. Rewind sets a named mark at
    /// the current node; after a lookahead, Rewind_Reset goes back to the mark, so the next Read
    /// gives the node after the mark again.
    /// </summary>
    internal sealed class LineTrackingXmlReader : XmlReader
    {
        private readonly string text;
        private XmlTextReader reader;
        private int readCount;
        private readonly Dictionary<string, int> marks = new Dictionary<string, int>();

        public LineTrackingXmlReader(string fileName)
        {
            text = File.ReadAllText(fileName);
            reader = CreateReader();
        }

        public LineTrackingXmlReader(TextReader textReader)
        {
            text = textReader.ReadToEnd();
            reader = CreateReader();
        }

        public override XmlNodeType NodeType { get { return reader.NodeType; } }
        public override bool IsEmptyElement { get { return reader.IsEmptyElement; } }
        public override string Name { get { return reader.Name; } }
        public override string Value { get { return reader.Value; } }
        public override bool HasAttributes { get { return reader.HasAttributes; } }
        public override int Depth { get { return reader.Depth; } }
        public override bool EOF { get { return reader.EOF; } }
        public override int AttributeCount { get { return reader.AttributeCount; } }
        public override string BaseURI { get { return reader.BaseURI; } }
        public override string LocalName { get { return reader.LocalName; } }
        public override string NamespaceURI { get { return reader.NamespaceURI; } }
        public override XmlNameTable NameTable { get { return reader.NameTable; } }
        public override string Prefix { get { return reader.Prefix; } }
        public override ReadState ReadState { get { return reader.ReadState; } }
        public int LineNumber { get { return reader.LineNumber; } }
        public int ColumnNumber { get { return reader.LinePosition; } }

        public override bool Read()
        {
            readCount++;
            return reader.Read();
        }

        public override string GetAttribute(int i) { return reader.GetAttribute(i); }
        public override string GetAttribute(string name) { return reader.GetAttribute(name); }
        public override string GetAttribute(string name, string namespaceURI) { return reader.GetAttribute(name, namespaceURI); }
        public override string LookupNamespace(string prefix) { return reader.LookupNamespace(prefix); }
        public override bool MoveToAttribute(string name) { return reader.MoveToAttribute(name); }
        public override bool MoveToAttribute(string name, string ns) { return reader.MoveToAttribute(name, ns); }
        public override bool MoveToElement() { return reader.MoveToElement(); }
        public override bool MoveToFirstAttribute() { return reader.MoveToFirstAttribute(); }
        public override bool MoveToNextAttribute() { return reader.MoveToNextAttribute(); }
        public override bool ReadAttributeValue() { return reader.ReadAttributeValue(); }
        public override void ResolveEntity() { reader.ResolveEntity(); }

        public void Rewind(string mark)
        {
            marks[mark] = readCount;
        }

        public void Rewind_Reset(string mark)
        {
            int count;
            if (!marks.TryGetValue(mark, out count))
                return;
            marks.Remove(mark);
            reader.Close();
            reader = CreateReader();
            readCount = 0;
            while (readCount < count && Read())
            {
            }
        }

        public override void Close()
        {
            reader.Close();
        }

        private XmlTextReader CreateReader()
        {
            XmlTextReader result = new XmlTextReader(new StringReader(text));
            result.DtdProcessing = DtdProcessing.Ignore;
            return result;
        }
    }
}
