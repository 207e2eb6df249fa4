// Stand-in for Microsoft.VisualStudio.Language.Intellisense.SmartTagActionSet (the Visual Studio editor's smart-tag API, which the served Microsoft.VisualStudio.Language.Intellisense 17.14 no longer has): a group of actions of a smart tag's menu.
using System.Collections.ObjectModel;

namespace Microsoft.VisualStudio.Language.Intellisense
{
    public class SmartTagActionSet
    {
        public SmartTagActionSet(ReadOnlyCollection<ISmartTagAction> actions)
        {
            Actions = actions;
        }

        public ReadOnlyCollection<ISmartTagAction> Actions { get; private set; }
    }
}
