/*
 * Trims leading and trailing non-letter characters from each word, yielding exactly one word per
 * input and shifting its column by the number of characters cut from the front.
 */
namespace TalreLio.Spelling.Parsers.Filters
{
    /// <summary>Ignores non-letters at the beginning or end of words.</summary>
    public sealed class IgnoreNonLettersAtWordBoundaries : FilteringWordStream
    {
        public IgnoreNonLettersAtWordBoundaries()
        {
        }
        protected override global::System.Collections.Generic.IEnumerable<Word> Filter(Word fromSource)
        {
            char[] characters = fromSource.Value.ToCharArray();
            int wordStart = 0;
            int wordEnd = characters.Length - 1;
            int index = characters.Length - 1;
            while (index >= 0)
            {
                if (char.IsLetter(characters[index]))
                {
                    wordEnd = index;
                    break;
                }
                index--;
            }
            // Example: "(word)," at column 10 gives wordEnd 4 and wordStart 1, yielding "word" at
            // column 11. If the value has no letters, wordStart stays 0 and wordEnd stays at the
            // last index, so the word passes through whole.
            index = 0;
            while (index < characters.Length)
            {
                if (char.IsLetter(characters[index]))
                {
                    wordStart = index;
                    break;
                }
                index++;
            }
            yield return new Word(fromSource.Line, (uint)(wordStart + (int)fromSource.Column), fromSource.Value.Substring(wordStart, wordEnd - wordStart + 1), fromSource.LineValue, fromSource.Flags);
        }
    }
}
