namespace TalreLio.Spelling.Parsers.Generators
{
    using System.Collections.Generic;

    /// <summary>
    /// Breaks a word into the runs of letters and digits between its punctuation. An apostrophe
    /// between two letters stays inside the word ("don't"). Words marked DoNotBreak pass whole.
    /// </summary>
    public sealed class BreakOnPunctuation : FilteringWordStream
    {
        protected override IEnumerable<Word> Filter(Word fromSource)
        {
            if ((fromSource.Flags & ParsedWordFlags.DoNotBreak) != 0)
            {
                yield return fromSource;
                yield break;
            }

            string value = fromSource.Value;
            int start = -1;
            for (int i = 0; i <= value.Length; i++)
            {
                bool inWord = i < value.Length && (char.IsLetterOrDigit(value[i])
                    || (value[i] == '\'' && start >= 0 && i + 1 < value.Length && char.IsLetter(value[i + 1])));
                if (inWord && start < 0)
                {
                    start = i;
                }
                else if (!inWord && start >= 0)
                {
                    yield return new Word(fromSource.Line, (uint)(fromSource.Column + start), value.Substring(start, i - start), fromSource.LineValue, fromSource.Flags);
                    start = -1;
                }
            }
        }
    }
}
