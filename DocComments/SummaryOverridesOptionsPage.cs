using System.Collections.Generic;
using TalreLio.GhostDoc;

namespace DocComments
{
    /// <summary>
    /// The Summary Override page of the options: one "name=summary" a line.
    /// </summary>
    internal class SummaryOverridesOptionsPage : WordListPage
    {
        private readonly SummaryOverrides overrides;

        public SummaryOverridesOptionsPage(OptionsForm parent, RuleConfiguration configuration)
            : base(parent, "Summary Override", "One override a line: name=summary", () => Lines(configuration.SummaryOverrides))
        {
            overrides = configuration.SummaryOverrides;
        }

        private static IEnumerable<string> Lines(SummaryOverrides overrides)
        {
            foreach (string name in overrides.Keys)
            {
                yield return name + "=" + overrides[name];
            }
        }

        protected override void Apply(List<string> lines)
        {
            overrides.Clear();
            foreach (string line in lines)
            {
                int separator = line.IndexOf('=');
                if (separator > 0)
                {
                    overrides.Include(line.Substring(0, separator).Trim(), line.Substring(separator + 1).Trim());
                }
            }
        }
    }
}
