// Stand-in for ActiproSoftware.Text.Implementation.CodeDocument (a code editor library; not served on NuGet for net48 here): a document's text and language.
// Without a parse request dispatcher (the stand-in has none) the language's parser parses the text at once, on each
// change of the text or the language, and its result is the document's ParseData.
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Utility;

namespace ActiproSoftware.Text.Implementation
{
    public class CodeDocument : ICodeDocument
    {
        private readonly PropertyDictionary properties = new PropertyDictionary();
        private ISyntaxLanguage language;
        private ITextSnapshot snapshot;

        public CodeDocument()
        {
            snapshot = new TextSnapshot(this, string.Empty);
        }

        public ISyntaxLanguage Language
        {
            get
            {
                return language;
            }

            set
            {
                language = value;
                Parse();
            }
        }

        public ITextSnapshot CurrentSnapshot
        {
            get { return snapshot; }
        }

        public IParseData ParseData { get; set; }

        public PropertyDictionary Properties
        {
            get { return properties; }
        }

        public void SetText(string text)
        {
            snapshot = new TextSnapshot(this, text);
            Parse();
        }

        private void Parse()
        {
            IParser parser = language == null ? null : language.GetParser();
            ParseData = parser == null ? null : parser.Parse(new ParseRequest(snapshot));
        }

        private class ParseRequest : IParseRequest
        {
            public ParseRequest(ITextSnapshot snapshot)
            {
                Snapshot = snapshot;
            }

            public ITextSnapshot Snapshot { get; private set; }
        }
    }
}
