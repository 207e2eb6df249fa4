/*
 * Describes a property-like member split into get and set halves, each with its own region, block
 * and modifiers, plus CanGet, CanSet and comparison with an interface member.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
  public interface IPropertyBase: IMember, IRoutine, IParameters, ISelectAdapter, IImplementsIdentifiers
  {
    bool CanGet { get; }
    bool CanSet { get; }
    IRegion GetterRegion { get; set; }
    IRegion SetterRegion { get; set; }
    IBlock GetBlock { get; set; }
    IBlock SetBlock { get; set; }
    MemberModifiers GetModifiers { get; set; }
    MemberModifiers SetModifiers { get; set; }
    int CompareToInterfaceMember(IPropertyBase property);
  }
}
