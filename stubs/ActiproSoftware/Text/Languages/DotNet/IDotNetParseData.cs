// Stand-in for ActiproSoftware.Text.Languages.DotNet.IDotNetParseData (a code editor library; not served on NuGet for net48 here): a .NET language's parse of a document.
using System.Collections.Generic;
using ActiproSoftware.Text.Languages.DotNet.Ast.Implementation;
using ActiproSoftware.Text.Parsing.LLParser;

namespace ActiproSoftware.Text.Languages.DotNet
{
    public interface IDotNetParseData : ILLParseData
    {
        IList<PreprocessorDirective> PreprocessorDirectives { get; }
    }
}
