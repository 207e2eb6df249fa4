using TalreLio.GhostDoc;

namespace DocumentationMaintenance
{
    /// <summary>
    /// The word lists of the "of the" reordering option in a configuration: the trigger words and their adjectives.
    /// </summary>
    internal static class Options_GhostDocReordering
    {
        public static StorableStringCollection GetOfTheWordsStrings(RuleConfiguration configuration)
        {
            return configuration.OfTheWords;
        }

        public static StorableStringCollection GetOfTheWordsAdjectivesStrings(RuleConfiguration configuration)
        {
            return configuration.OfTheWordAdjectives;
        }
    }
}
