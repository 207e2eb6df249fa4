using System.Collections.Generic;
using TalreLio.GhostDoc;

namespace DocComments
{
    /// <summary>
    /// The Of The Reordering page of the options: the configuration's OfTheWords, one a line.
    /// </summary>
    internal class OfTheWordsOptionsPage : WordListPage
    {
        private readonly StorableStringCollection words;

        public OfTheWordsOptionsPage(OptionsForm parent, RuleConfiguration configuration)
            : base(parent, "Of The Reordering", "One word a line that takes \"of the\" reordering", () => Strings(configuration.OfTheWords))
        {
            words = configuration.OfTheWords;
        }

        protected override void Apply(List<string> lines)
        {
            words.Clear();
            words.AddRange(lines.ToArray());
        }
    }
}
