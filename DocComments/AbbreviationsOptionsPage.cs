using System.Collections.Generic;
using System.Collections.Specialized;
using TalreLio.GhostDoc;
using TalreLio.LorvoLor;

namespace DocComments
{
    /// <summary>
    /// The Abbreviations page of the options: one "abbreviation=expansion" a line.
    /// </summary>
    internal class AbbreviationsOptionsPage : WordListPage
    {
        private readonly Abbreviations abbreviations;

        public AbbreviationsOptionsPage(OptionsForm parent, RuleConfiguration configuration)
            : base(parent, "Abbreviations", "One abbreviation a line: abbreviation=expansion", () => Lines(configuration.Abbreviations.GetIncluded()))
        {
            abbreviations = configuration.Abbreviations;
        }

        private static IEnumerable<string> Lines(NameValueCollection included)
        {
            foreach (string name in included.AllKeys)
            {
                yield return name + "=" + included[name];
            }
        }

        protected override void Apply(List<string> lines)
        {
            abbreviations.Clear();
            foreach (string line in lines)
            {
                int separator = line.IndexOf('=');
                if (separator > 0)
                {
                    abbreviations.Include(line.Substring(0, separator).Trim(), line.Substring(separator + 1).Trim());
                }
            }
        }
    }
}
