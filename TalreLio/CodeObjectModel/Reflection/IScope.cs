/*
 * Gives an implementer one settable IRegion, Region.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
  public interface IScope
  {
    IRegion Region { get; set; }
  }
}
