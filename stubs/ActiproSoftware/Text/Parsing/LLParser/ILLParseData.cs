// Stand-in for ActiproSoftware.Text.Parsing.LLParser.ILLParseData (a code editor library; not served on NuGet for net48 here): what an LL parser made of a snapshot
// (its syntax tree and its errors).
using System.Collections.Generic;

namespace ActiproSoftware.Text.Parsing.LLParser
{
    public interface ILLParseData : IParseData
    {
        IAstNode Ast { get; }

        IEnumerable<IParseError> Errors { get; }

        ITextSnapshot Snapshot { get; }
    }
}
