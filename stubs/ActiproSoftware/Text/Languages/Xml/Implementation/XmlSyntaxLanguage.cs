// Stand-in for ActiproSoftware.Text.Languages.Xml.Implementation.XmlSyntaxLanguage (a code editor library; not served on
// NuGet for net48 here): the XML language, with its schema resolver, and a parser service until that is unregistered.
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Parsing;

namespace ActiproSoftware.Text.Languages.Xml.Implementation
{
    public class XmlSyntaxLanguage : SyntaxLanguage
    {
        public XmlSyntaxLanguage()
        {
            RegisterService<IParser>(new XmlParser());
        }

        public void RegisterXmlSchemaResolver(XmlSchemaResolver resolver)
        {
            RegisterService(resolver);
        }

        // The callers unregister it right after giving a document the language (its empty text is parsed then); the stand-in
        // has no XML grammar and makes no parse data.
        private class XmlParser : IParser
        {
            public IParseData Parse(IParseRequest request)
            {
                return null;
            }
        }
    }
}
