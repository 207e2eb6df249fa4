// Stand-in for ActiproSoftware.Text.Tagging.Implementation.TokenTagger (a code editor library; not served on NuGet for net48 here): tags a document's tokens with the
// classification types ClassifyToken gives (the base classifies none).
using ActiproSoftware.Text.Lexing;

namespace ActiproSoftware.Text.Tagging.Implementation
{
    public class TokenTagger : ITagger<ITokenTag>
    {
        public TokenTagger(ICodeDocument document)
        {
            Document = document;
        }

        public ICodeDocument Document { get; private set; }

        public virtual IClassificationType ClassifyToken(IToken token)
        {
            return null;
        }
    }
}
