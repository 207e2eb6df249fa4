// Stand-in for ActiproSoftware.Text.Tagging.Implementation.TaggerProviderBase<T> (a code editor library; not served on NuGet for net48 here): the base of a language's tagger providers.
namespace ActiproSoftware.Text.Tagging.Implementation
{
    public abstract class TaggerProviderBase<TTagger>
    {
    }
}
