namespace TalreLio.Spelling.Parsers.Filters
{
    using System.Collections.Generic;

    /// <summary>
    /// Prevents XML comments from showing up in the stream.
    /// </summary>
    public sealed class IgnoreXmlComments : FilteringWordStream
    {
        /// <summary>
        /// Obtains an enumerator that filters XML comments.
        /// </summary>
        /// <param name="fromSource">The word obtained from our source word stream.</param>
        /// <returns>An enumerator that will filter any XML comments encountered.</returns>
        protected override IEnumerable<Word> Filter(Word fromSource)
        {
            // Only the InXmlComment bit is tested; any word carrying it yields nothing, regardless
            // of its other flags.
            if ((fromSource.Flags & ParsedWordFlags.InXmlComment) != 0)
                yield break;

            yield return fromSource;
        }
    }
}
