/*
 * Describes one file in a project: names and relative path, its project, line and empty-line
 * counts, a script and tags. Text can be returned or written into a caller's StringBuilder, and
 * Match tests a pattern.
 */
using System.Text;

namespace TalreLio.CodeObjectModel.Reflection
{
  public interface IProjectFile
  {
    string Name { get; }
    string FullName { get; set; }
    string Key { get; }
    string RelativeFilePath { get; }
    IProject Project { get; set; }
    int Lines { get; set; }
    int EmptyLines { get; set; }
    IScript Script { get; set; }
    TagCollection Tags { get; set; }

    void Clear();
    string GetText();
    void GetText(StringBuilder sb);
    bool Match(string pattern);
    bool IsIgnoredByPatterns();
  }
}
