/*
 * Drops every word whose flags mark it as inside an XML tag and passes every other word through
 * unchanged.
 */
namespace TalreLio.Spelling.Parsers.Filters
{
    using System.Collections.Generic;

    public sealed class IgnoreXmlTags : FilteringWordStream
    {
        public IgnoreXmlTags()
        {
        }


        protected override IEnumerable<Word> Filter(Word fromSource)
        {
            if ((fromSource.Flags & ParsedWordFlags.InXmlTag) == 0)
            {
                yield return fromSource;
            }
        }
    }
}
