// Stand-in for ActiproSoftware.Text.ICodeDocument (a code editor library; not served on NuGet for net48 here): a document with a language, its current text and
// the parse data its language's parser made of that text.
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Utility;

namespace ActiproSoftware.Text
{
    public interface ICodeDocument
    {
        ISyntaxLanguage Language { get; set; }

        ITextSnapshot CurrentSnapshot { get; }

        IParseData ParseData { get; }

        PropertyDictionary Properties { get; }
    }
}
