// Stand-in for ActiproSoftware.Text.Tagging.Implementation.TokenTaggerProvider<T> (a code editor library; not served on NuGet for net48 here): the service giving a document
// the token tagger of its language.
namespace ActiproSoftware.Text.Tagging.Implementation
{
    public class TokenTaggerProvider<TTagger> : TaggerProviderBase<TTagger>
        where TTagger : TokenTagger
    {
    }
}
