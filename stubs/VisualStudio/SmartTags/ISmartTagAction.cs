// Stand-in for Microsoft.VisualStudio.Language.Intellisense.ISmartTagAction (the Visual Studio editor's smart-tag API, which the served Microsoft.VisualStudio.Language.Intellisense 17.14 no longer has): an entry of a smart tag's menu
// (its text, nested sets), run by Invoke when the user picks it. The real one also has the entry's Icon, which only the IDE
// reads: a WPF image, and Mono has no WPF (PresentationCore), so an action type implementing it could not load there.
using System.Collections.ObjectModel;

namespace Microsoft.VisualStudio.Language.Intellisense
{
    public interface ISmartTagAction
    {
        string DisplayText { get; }

        bool IsEnabled { get; }

        ReadOnlyCollection<SmartTagActionSet> ActionSets { get; }

        void Invoke();
    }
}
