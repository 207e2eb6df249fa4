using System.IO;
using System.Xml;

namespace DocComments
{
    /// <summary>
    /// A reader over a Sandcastle file that can look ahead into one element
    /// (AssemblerService: the toc's api elements). PushCurrentElement takes the element the reader
    /// stands on and reads on inside a copy of it; PopCurrentElement skips the element,
    /// DiscardCurrentElement goes back to its start, so it is read (and copied) after all.
    /// </summary>
    internal sealed class ElementAwareXmlTextReader : XmlReader
    {
        private readonly XmlReader source;
        private string element;
        private XmlReader replay;
        private int depthOffset;
        private bool sourcePending;

        public ElementAwareXmlTextReader(XmlReader source)
        {
            this.source = source;
        }

        private XmlReader Current
        {
            get { return replay ?? source; }
        }

        public void PushCurrentElement(string name)
        {
            depthOffset = source.Depth;
            element = source.ReadOuterXml();
            sourcePending = true;
            StartReplay();
        }

        public void PopCurrentElement(string name)
        {
            replay = null;
        }

        public void DiscardCurrentElement(string name)
        {
            StartReplay();
        }

        private void StartReplay()
        {
            replay = XmlReader.Create(new StringReader(element), new XmlReaderSettings { XmlResolver = null });
            replay.MoveToContent();
        }

        public override bool Read()
        {
            if (replay != null)
            {
                if (replay.Read() && !replay.EOF)
                {
                    return true;
                }
                replay = null;
            }
            if (sourcePending)
            {
                sourcePending = false;
                return !source.EOF;
            }
            return source.Read();
        }

        public override int Depth
        {
            get { return replay != null ? replay.Depth + depthOffset : source.Depth; }
        }

        public override int AttributeCount { get { return Current.AttributeCount; } }
        public override string BaseURI { get { return Current.BaseURI; } }
        public override bool EOF { get { return replay == null && !sourcePending && source.EOF; } }
        public override bool IsEmptyElement { get { return Current.IsEmptyElement; } }
        public override string LocalName { get { return Current.LocalName; } }
        public override string NamespaceURI { get { return Current.NamespaceURI; } }
        public override XmlNameTable NameTable { get { return Current.NameTable; } }
        public override XmlNodeType NodeType { get { return Current.NodeType; } }
        public override string Prefix { get { return Current.Prefix; } }
        public override ReadState ReadState { get { return Current.ReadState; } }
        public override string Value { get { return Current.Value; } }
        public override string GetAttribute(int i) { return Current.GetAttribute(i); }
        public override string GetAttribute(string name) { return Current.GetAttribute(name); }
        public override string GetAttribute(string name, string namespaceURI) { return Current.GetAttribute(name, namespaceURI); }
        public override string LookupNamespace(string prefix) { return Current.LookupNamespace(prefix); }
        public override bool MoveToAttribute(string name) { return Current.MoveToAttribute(name); }
        public override bool MoveToAttribute(string name, string ns) { return Current.MoveToAttribute(name, ns); }
        public override void MoveToAttribute(int i) { Current.MoveToAttribute(i); }
        public override bool MoveToElement() { return Current.MoveToElement(); }
        public override bool MoveToFirstAttribute() { return Current.MoveToFirstAttribute(); }
        public override bool MoveToNextAttribute() { return Current.MoveToNextAttribute(); }
        public override bool ReadAttributeValue() { return Current.ReadAttributeValue(); }
        public override void ResolveEntity() { Current.ResolveEntity(); }

        public override void Close()
        {
            source.Close();
        }
    }
}
