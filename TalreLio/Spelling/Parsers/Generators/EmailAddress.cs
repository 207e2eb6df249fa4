namespace TalreLio.Spelling.Parsers.Generators
{
    using System.Collections.Generic;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Marks words holding an e-mail address, so later stages neither break nor check them.
    /// </summary>
    public sealed class EmailAddress : FilteringWordStream
    {
        private static readonly Regex Pattern = new Regex(@"[\w.+-]+@[\w-]+(\.[\w-]+)+", RegexOptions.Compiled);

        protected override IEnumerable<Word> Filter(Word fromSource)
        {
            if (Pattern.IsMatch(fromSource.Value))
            {
                yield return new Word(fromSource.Line, fromSource.Column, fromSource.Value, fromSource.LineValue,
                    fromSource.Flags | ParsedWordFlags.EmailAddress | ParsedWordFlags.DoNotBreak);
                yield break;
            }

            yield return fromSource;
        }
    }
}
