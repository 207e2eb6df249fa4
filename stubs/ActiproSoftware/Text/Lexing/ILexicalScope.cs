// Stand-in for ActiproSoftware.Text.Lexing.ILexicalScope (a code editor library; not served on NuGet for net48 here): the start and end patterns of a state's text.
namespace ActiproSoftware.Text.Lexing
{
    public interface ILexicalScope
    {
    }
}
