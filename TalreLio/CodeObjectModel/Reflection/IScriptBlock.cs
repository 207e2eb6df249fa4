/*
 * A scoped list of script statements with a statement type and links to a parent function and
 * statement.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
  public interface IScriptBlock: IScope
  {
    ScriptStatementCollection Statements { get; }
    ScriptStatementType StatementType { get; }
    IScriptFunction ParentFunction { get; }
    IScriptStatement ParentStatement { get; }
  }
}
