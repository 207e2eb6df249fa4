using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc
{
    /// <summary>
    /// A file rule finds fitting attributes for the file
    /// </summary>
    [RuleCategory(RuleCategory.File)]
    [Icon("File.gif")]
    public abstract class FileRule: Rule<FileRuleArgs>
    {
    }
}
