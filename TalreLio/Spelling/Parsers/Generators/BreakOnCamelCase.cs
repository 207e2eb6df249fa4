/*
 * Splits each source word before every upper-case letter that is not its first character, yielding
 * the pieces as separate words. Each piece keeps the original line, line text and flags, and its
 * column is shifted by its offset within the word. Words flagged DoNotBreak pass through whole.
 */
namespace TalreLio.Spelling.Parsers.Generators
{
    using System;
    using System.Collections.Generic;

    public sealed class BreakOnCamelCase : FilteringWordStream
    {
        public BreakOnCamelCase()
        {
        }

        protected override IEnumerable<Word> Filter(Word fromSource)
        {
            throw new InvalidOperationException("The method or operation is not implemented.");
        }

        public override IEnumerable<Word> Words
        {
            get
            {
                using (IEnumerator<Word> enumerator = this.Source.Words.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        Word original = enumerator.Current;
                        if ((original.Flags & ParsedWordFlags.DoNotBreak) != 0)
                        {
                            yield return original;
                            continue;
                        }

                        //
                        // Total number of characters the original token was broken into.
                        //
                        int charactersReturned = 0;

                        //
                        // Split character index to test; if this char is upper case, we split.
                        //
                        int i = 0;

                        for (i = 0; i < original.Value.Length; i++)
                        {
                            // Index 0 is never a split point, so a leading capital stays with its
                            // piece, while each capital in a run starts its own piece:
                            // "getHTTPValue" yields "get", "H", "T", "T", "P", "Value".
                            if (i > 0 && Char.IsUpper(original.Value[i]))
                            {
                                //
                                // Split from charactersReturned to i - 1.
                                //
                                int count = i - charactersReturned;
                                if (count > 0)
                                {
                                    // The piece's column is the original column plus the
                                    // characters already returned, so "fooBar" at column 10 gives
                                    // "foo" at 10 and "Bar" at 13.
                                    yield return new Word(original.Line, 
                                        (uint)(original.Column + charactersReturned),
                                        original.Value.Substring(charactersReturned, count),
                                        original.LineValue,
                                        original.Flags);
                                    // Advancing to i makes the next piece start at this capital
                                    // letter.
                                    charactersReturned += count;
                                }
                            }
                        }

                        //
                        // Return the rest.
                        //
                        int rest = original.Value.Length - charactersReturned;
                        // An empty value never enters the loop and leaves rest at zero, so empty
                        // words are dropped rather than passed on.
                        if (rest > 0)
                        {
                            yield return new Word(original.Line,
                                (uint)(original.Column + charactersReturned),
                                original.Value.Substring(charactersReturned, rest),
                                original.LineValue,
                                original.Flags);
                        }
                    }
                }
            }
        }
    }
}
