namespace TalreLio.Spelling.Parsers.Filters
{
    using System.Collections.Generic;

    /// <summary>
    /// Prevents strings from showing up in the stream when they are contained within a string literal.
    /// </summary>
    public sealed class IgnoreStringLiterals : FilteringWordStream
    {
        /// <summary>
        /// Obtains an enumerator that filters words occurring within string literals.
        /// </summary>
        /// <param name="fromSource">The word obtained from our source word stream.</param>
        /// <returns>An enumerator that filters word strings that occur within <code>System.String</code> instances.</returns>
        protected override IEnumerable<Word> Filter(Word fromSource)
        {
            // Only the InStringLiteral bit is tested, so a word carrying it is dropped whatever
            // other flags it has.
            if ((fromSource.Flags & ParsedWordFlags.InStringLiteral) != 0)
                yield break;

            // Yielding once passes the word on unchanged.
            yield return fromSource;
        }
    }
}
