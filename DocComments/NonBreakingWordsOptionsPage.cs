using System.Collections.Generic;
using TalreLio.GhostDoc;

namespace DocComments
{
    /// <summary>
    /// The Non-Breaking Words page of the options: the configuration's NonBreakingWords, one a line.
    /// </summary>
    internal class NonBreakingWordsOptionsPage : WordListPage
    {
        private readonly StorableStringCollection words;

        public NonBreakingWordsOptionsPage(OptionsForm parent, RuleConfiguration configuration)
            : base(parent, "Non-Breaking Words", "One word a line that is not split", () => Strings(configuration.NonBreakingWords))
        {
            words = configuration.NonBreakingWords;
        }

        protected override void Apply(List<string> lines)
        {
            words.Clear();
            words.AddRange(lines.ToArray());
        }
    }
}
