// Stand-in for Microsoft.VisualStudio.Language.Intellisense.ISmartTagAction (the Visual Studio editor's smart-tag API, which the served Microsoft.VisualStudio.Language.Intellisense 17.14 no longer has): an entry of a smart tag's menu
// (its text, icon, nested sets), run by Invoke when the user picks it.
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace Microsoft.VisualStudio.Language.Intellisense
{
    public interface ISmartTagAction
    {
        string DisplayText { get; }

        ImageSource Icon { get; }

        bool IsEnabled { get; }

        ReadOnlyCollection<SmartTagActionSet> ActionSets { get; }

        void Invoke();
    }
}
