/*
 * A filter that drops any word whose flags include InComment. All other words pass through in
 * order, whatever other flags they carry.
 */
using System;
using System.Collections.Generic;

namespace TalreLio.Spelling.Parsers.Filters
{
    public sealed class IgnoreComments : FilteringWordStream
    {
        public IgnoreComments()
        {
        }

        protected override IEnumerable<Word> Filter(Word fromSource)
        {
            if ((fromSource.Flags & ParsedWordFlags.InComment) == 0)
                yield return fromSource;
        }
    }
}
