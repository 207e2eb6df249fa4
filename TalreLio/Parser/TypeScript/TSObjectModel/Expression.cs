namespace TalreLio.Parser.TypeScript.TSObjectModel
{
    /// <summary>
    /// An expression of a decorator or heritage clause; a plain name carries its text.
    /// </summary>
    public class Expression : Identifier
    {
    }
}
