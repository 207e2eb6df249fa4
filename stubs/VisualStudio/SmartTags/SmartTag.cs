// Stand-in for Microsoft.VisualStudio.Language.Intellisense.SmartTag (the Visual Studio editor's smart-tag API, which the served Microsoft.VisualStudio.Language.Intellisense 17.14 no longer has): a tag on a span of text offering sets of
// actions in the smart tag's menu, of a type (a factoid under the text, or ephemeral).
using System.Collections.ObjectModel;
using Microsoft.VisualStudio.Text.Tagging;

namespace Microsoft.VisualStudio.Language.Intellisense
{
    public class SmartTag : ITag
    {
        public SmartTag(SmartTagType smartTagType, ReadOnlyCollection<SmartTagActionSet> actionSets)
        {
            SmartTagType = smartTagType;
            ActionSets = actionSets;
        }

        public SmartTagType SmartTagType { get; private set; }

        public ReadOnlyCollection<SmartTagActionSet> ActionSets { get; private set; }
    }
}
