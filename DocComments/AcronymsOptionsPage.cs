using System.Collections.Generic;
using TalreLio.GhostDoc;
using TalreLio.LorvoLor;

namespace DocComments
{
    /// <summary>
    /// The Acronyms page of the options: one acronym a line.
    /// </summary>
    internal class AcronymsOptionsPage : WordListPage
    {
        private readonly Acronyms acronyms;

        public AcronymsOptionsPage(OptionsForm parent, RuleConfiguration configuration)
            : base(parent, "Acronyms", "One acronym a line", () => Strings(configuration.Acronyms.Keys))
        {
            acronyms = configuration.Acronyms;
        }

        protected override void Apply(List<string> lines)
        {
            acronyms.Clear();
            acronyms.Include(lines.ToArray());
        }
    }
}
