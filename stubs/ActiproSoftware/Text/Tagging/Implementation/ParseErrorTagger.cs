// Stand-in for ActiproSoftware.Text.Tagging.Implementation.ParseErrorTagger (a code editor library; not served on NuGet for net48 here): tags the errors of a document's
// parse data (the editor underlines them).
namespace ActiproSoftware.Text.Tagging.Implementation
{
    public class ParseErrorTagger : ITagger<ITag>
    {
        public ParseErrorTagger(ICodeDocument document)
        {
            Document = document;
        }

        public ICodeDocument Document { get; private set; }
    }
}
