/*
 * Exposes a settable ParameterCollection for any type that has parameters.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
  public interface IParameters
  {
    ParameterCollection Parameters { get; set; }
  }
}
