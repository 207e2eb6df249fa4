/*
 * Passes through at most a fixed number of words from its source stream, then ends the
 * enumeration.
 */
namespace TalreLio.Spelling.Parsers.Filters
{
    using System;
    using System.Collections.Generic;

    public sealed class LimitNumber : FilteringWordStream
    {
        /// <summary>
        /// Upper bound on the words yielded; a limit of zero yields none.
        /// </summary>
        private readonly uint numberOfWordsToLimitTo;


        public LimitNumber(uint maximumNumberOfWords)
        {
            this.numberOfWordsToLimitTo = maximumNumberOfWords;
        }


        protected override IEnumerable<Word> Filter(Word fromSource)
        {
            throw new InvalidOperationException("The method or operation is not implemented.");
        }

        public override IEnumerable<Word> Words
        {
            get
            {
                uint current = 0;
                using (IEnumerator<Word> enumerator = this.Source.Words.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        Word word = enumerator.Current;

                        // The count is tested before it is incremented, so with a limit of 2 the
                        // first two words pass and the third is pulled from the source but not
                        // yielded, ending the loop.
                        if (current++ >= this.numberOfWordsToLimitTo)
                        {
                            yield break;
                        }

                        yield return word;
                    }
                }
            }
        }
    }
}
