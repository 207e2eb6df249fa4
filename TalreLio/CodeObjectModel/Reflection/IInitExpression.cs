/*
 * Gives any implementer one settable IExpression, InitExpression, which callers can read and
 * replace.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
  public interface IInitExpression
  {
    IExpression InitExpression { get; set; }
  }
}
