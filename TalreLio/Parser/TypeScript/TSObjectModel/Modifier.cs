namespace TalreLio.Parser.TypeScript.TSObjectModel
{
    /// <summary>
    /// A modifier keyword (public, private, protected, static ...); kind tells which.
    /// </summary>
    public class Modifier : TSNode
    {
    }
}
