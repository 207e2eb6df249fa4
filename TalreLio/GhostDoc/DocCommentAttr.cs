/*
 * Holds the attribute names used in documentation comment XML. The class cannot be instantiated.
 */
using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc
{
    internal sealed class DocCommentAttr
    {
        public const string Name = "name";
        public const string CRef = "cref";

        private DocCommentAttr()
        {
        }
    }
}
