// Stand-in for Microsoft.VisualStudio.Language.Intellisense.SmartTagType (the Visual Studio editor's smart-tag API, which the served Microsoft.VisualStudio.Language.Intellisense 17.14 no longer has): how a smart tag shows.
namespace Microsoft.VisualStudio.Language.Intellisense
{
    public enum SmartTagType
    {
        Factoid = 0,
        Ephemeral = 1,
    }
}
