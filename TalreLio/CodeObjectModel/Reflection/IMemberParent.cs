/*
 * An IType whose Accessors method returns an integer for a given IPropertyBase.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
  public interface IMemberParent: IType, IClassContent
  {
    int Accessors(IPropertyBase member);
  }
}
