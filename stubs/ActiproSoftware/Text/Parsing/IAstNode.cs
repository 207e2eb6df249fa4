// Stand-in for ActiproSoftware.Text.Parsing.IAstNode (a code editor library; not served on NuGet for net48 here): a node of a syntax tree a parser made.
namespace ActiproSoftware.Text.Parsing
{
    public interface IAstNode
    {
    }
}
