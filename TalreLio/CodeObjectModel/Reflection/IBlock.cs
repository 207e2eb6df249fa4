/*
 * A statement block with its statement kind, owning member and parent statement. It computes
 * cyclomatic complexity, with anonymous methods counted separately, and lines of code.
 */
using System.IO;
using TalreLio.CodeObjectModel.Reflection.CompilationUnit.StatementBody;

namespace TalreLio.CodeObjectModel.Reflection
{
    public interface IBlock : IBlockContent, IScope
    {
        StatementType StatementType { get; set; }

        IMember Member { get; }

        IStatement Parent { get; }

        void Cleanup();

        void Serialize(BinaryWriter writer);

        int CalculateCC();

        int CalculateCCInAnonymousMethods();

        int CalculateLinesOfCode();
    }
}
