// Stand-in for ActiproSoftware.Text.Tagging.ICodeDocumentTaggerProvider (a code editor library; not served on NuGet for net48 here): a language service giving a document its taggers.
namespace ActiproSoftware.Text.Tagging
{
    public interface ICodeDocumentTaggerProvider
    {
        ITagger<T> GetTagger<T>(ICodeDocument document)
            where T : ITag;
    }
}
