namespace TalreLio.Spelling.Parsers.Filters
{
    using System.Collections.Generic;

    /// <summary>
    /// Prevents content belonging to XML elements from showing up in the stream
    /// </summary>
    public sealed class IgnoreXmlContent : FilteringWordStream
    {
        /// <summary>
        /// Obtains an enumerator that filters XML element content.
        /// </summary>
        /// <param name="fromSource">The word obtained from our source word stream.</param>
        /// <returns>An enumertor that filters XML element content.</returns>
        protected override IEnumerable<Word> Filter(Word fromSource)
        {
            // Only the InXmlContent bit is tested; words inside element content yield nothing,
            // whatever other flags they carry.
            if ((fromSource.Flags & ParsedWordFlags.InXmlContent) != 0)
                yield break;

            yield return fromSource;
        }
    }
}
