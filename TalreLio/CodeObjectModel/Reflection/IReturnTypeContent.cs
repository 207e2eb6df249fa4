/*
 * Gives an implementer one settable IReturnType, ReturnType.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
  public interface IReturnTypeContent
  {
    IReturnType ReturnType { get; set; }
  }
}
