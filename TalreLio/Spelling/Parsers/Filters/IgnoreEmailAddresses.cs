/*
 * A filter that drops words flagged as EmailAddress. Every other word passes through unchanged and
 * in source order, whatever other flags it has.
 */
using System;
using System.Collections.Generic;

namespace TalreLio.Spelling.Parsers.Filters
{
    public sealed class IgnoreEmailAddresses : FilteringWordStream
    {
        public IgnoreEmailAddresses()
        {
        }

        protected override IEnumerable<Word> Filter(Word fromSource)
        {
            if ((fromSource.Flags & ParsedWordFlags.EmailAddress) == 0)
                yield return fromSource;
        }
    }
}
