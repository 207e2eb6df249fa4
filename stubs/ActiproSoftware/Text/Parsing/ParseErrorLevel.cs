// Stand-in for ActiproSoftware.Text.Parsing.ParseErrorLevel (a code editor library; not served on NuGet for net48 here): how grave a parse error is.
namespace ActiproSoftware.Text.Parsing
{
    public enum ParseErrorLevel
    {
        Information = 0,
        Warning = 1,
        Error = 2,
    }
}
