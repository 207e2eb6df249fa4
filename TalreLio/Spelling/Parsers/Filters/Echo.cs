/*
 * A filter that yields every source word once, unchanged, so the stream reproduces its Source in
 * order.
 */
using System.Collections.Generic;

namespace TalreLio.Spelling.Parsers.Filters
{
    public sealed class Echo : FilteringWordStream
    {
        public Echo()
        {
        }

        protected override IEnumerable<Word> Filter(Word fromSource)
        {
            yield return fromSource;
        }
    }
}
