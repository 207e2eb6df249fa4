/*
 * Groups a project file's script variables, functions and comments, and adds a Clear method.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
  public interface IScript
  {
    IProjectFile ProjectFile { get; }
    ScriptVariableCollection Variables { get; }
    ScriptFunctionCollection Functions { get; }
    CommentCollection ScriptComments { get; }

    void Clear();
  }
}
