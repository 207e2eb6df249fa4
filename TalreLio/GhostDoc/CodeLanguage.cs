/*
 * Enumeration of source languages; Unknown has value zero, so it is the default.
 */
using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc {
    public enum CodeLanguage
    {
        Unknown,
        CSharp,
        Basic,
        CPlusPlus,
        Javascript,
        TypeScript,
        FSharp,
        CSS,
        GeneralMarkup
    }
}
