/*
 * Smart tag that shows the spelling actions as a Factoid tag, adding nothing beyond passing the
 * given action sets to the base SmartTag.
 */
using System.Collections.ObjectModel;
using Microsoft.VisualStudio.Language.Intellisense;

namespace DocumentationMaintenance
{
    internal class SpellingSmartTag : Microsoft.VisualStudio.Language.Intellisense.SmartTag
    {
        public SpellingSmartTag(ReadOnlyCollection<SmartTagActionSet> actionSets)
            : base(SmartTagType.Factoid, actionSets)
        {
        }
    }
}
