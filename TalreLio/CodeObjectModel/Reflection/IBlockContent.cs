/*
 * Holder of a settable statement list; IBlock builds on it.
 */
using TalreLio.CodeObjectModel.Reflection.CompilationUnit.StatementBody;

namespace TalreLio.CodeObjectModel.Reflection
{
    public interface IBlockContent
    {
        StatementCollection Statements { get; set; }
    }
}
