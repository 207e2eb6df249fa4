using System.Collections.Generic;
using TalreLio.GhostDoc;

namespace DocComments
{
    /// <summary>
    /// The No The Words page of the options: the configuration's NoTheWords, one a line.
    /// </summary>
    internal class NoTheWordsOptionsPage : WordListPage
    {
        private readonly StorableStringCollection words;

        public NoTheWordsOptionsPage(OptionsForm parent, RuleConfiguration configuration)
            : base(parent, "No The Words", "One word a line that takes no \"the\"", () => Strings(configuration.NoTheWords))
        {
            words = configuration.NoTheWords;
        }

        protected override void Apply(List<string> lines)
        {
            words.Clear();
            words.AddRange(lines.ToArray());
        }
    }
}
