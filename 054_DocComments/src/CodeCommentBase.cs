using EnvDTE;
using TalreLio.CodeObjectModel.Reflection;

namespace DocComments
{
    /// <summary>
    /// Base of the comment generators CommentContext.GetCommandProcessor hands out, for types and
    /// for members: each builds its comment, inserts it or the bare template, or writes it at a
    /// selection.
    /// </summary>
    internal abstract class CodeCommentBase
    {
        /// <summary>
        /// The bare comment inserted where no rule is consulted.
        /// </summary>
        public const string Template = "<summary></summary>";

        public abstract string BuildComment();

        public abstract string InsertComment(bool standaloneTag);

        public abstract string InsertTemplate(bool standaloneTag);

        public abstract void WriteCommentTo(TextSelection selection);

        /// <summary>
        /// The member modifier standing for a code-model access level.
        /// </summary>
        public static MemberModifiers PrepareMemberModifiers(vsCMAccess access)
        {
            switch (access)
            {
                case vsCMAccess.vsCMAccessPublic:
                    return MemberModifiers.Public;
                case vsCMAccess.vsCMAccessProtected:
                    return MemberModifiers.Protected;
                case vsCMAccess.vsCMAccessPrivate:
                    return MemberModifiers.Private;
                case vsCMAccess.vsCMAccessProject:
                    return MemberModifiers.Internal;
                case vsCMAccess.vsCMAccessProjectOrProtected:
                    return MemberModifiers.ProtectedInternal;
                default:
                    return MemberModifiers.None;
            }
        }
    }
}
