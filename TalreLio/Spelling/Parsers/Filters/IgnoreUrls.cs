namespace TalreLio.Spelling.Parsers.Filters
{
    using System.Collections.Generic;

    /// <summary>
    /// Prevents URLs from showing up in the stream.
    /// </summary>
    public sealed class IgnoreUrls : FilteringWordStream
    {
        /// <summary>
        /// Obtains an enumerator that filters URLs.
        /// </summary>
        /// <param name="fromSource">The word obtained from our source word stream.</param>
        /// <returns>An enumerator that will filter any URLs encountered in its input data.</returns>
        protected override IEnumerable<Word> Filter(Word fromSource)
        {
            // A word whose Flags include the Url bit yields nothing and so never reaches later
            // stages.
            if ((fromSource.Flags & ParsedWordFlags.Url) != 0)
                yield break;

            yield return fromSource;
        }
    }
}
