namespace TalreLio.Spelling.Parsers.Generators
{
    using System.Collections.Generic;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Marks words holding a URL, so later stages neither break nor check them.
    /// </summary>
    public sealed class Url : FilteringWordStream
    {
        private static readonly Regex Pattern = new Regex(@"\b([a-zA-Z][a-zA-Z0-9+.-]*://|www\.)\S+", RegexOptions.Compiled);

        protected override IEnumerable<Word> Filter(Word fromSource)
        {
            if (Pattern.IsMatch(fromSource.Value))
            {
                yield return new Word(fromSource.Line, fromSource.Column, fromSource.Value, fromSource.LineValue,
                    fromSource.Flags | ParsedWordFlags.Url | ParsedWordFlags.DoNotBreak);
                yield break;
            }

            yield return fromSource;
        }
    }
}
