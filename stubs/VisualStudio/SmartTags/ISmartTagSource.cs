// Stand-in for Microsoft.VisualStudio.Language.Intellisense.ISmartTagSource (the Visual Studio editor's smart-tag API, which the served Microsoft.VisualStudio.Language.Intellisense 17.14 no longer has): what adds action sets to a smart tag
// session (the actions here keep one, never set).
namespace Microsoft.VisualStudio.Language.Intellisense
{
    public interface ISmartTagSource
    {
    }
}
