/*
 * Lets callers enumerate Word values from a source through one property.
 */
namespace TalreLio.Spelling.Parsers
{
    public interface IWordStream
    {
        System.Collections.Generic.IEnumerable<Word> Words { get; }
    }
}
