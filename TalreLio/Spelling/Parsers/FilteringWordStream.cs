/*
 * Wraps another word stream and runs each of its words through the subclass's Filter, which can
 * drop the word, keep it, or yield several words in its place.
 */
using System.Collections.Generic;

namespace TalreLio.Spelling.Parsers
{
    public abstract class FilteringWordStream : IWordStream
    {
        private IWordStream _source;
        protected abstract IEnumerable<Word> Filter(Word fromSource);

        protected FilteringWordStream()
        {
        }

        public IWordStream Source { get => _source; set => _source = value; }
        public virtual IEnumerable<Word> Words
        {
            get
            {
                // Source must be set before enumerating. Reading is lazy, so each source word is
                // filtered only as the caller pulls results.
                foreach (Word word in _source.Words)
                    foreach (Word filtered in Filter(word))
                        yield return filtered;
            }
        }
    }
}
