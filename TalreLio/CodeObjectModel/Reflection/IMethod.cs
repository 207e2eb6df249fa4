/*
 * Gathers a method's contracts on top of member, routine, parameter and type-parameter interfaces:
 * a body IBlock, a parameter region, constructor and destructor flags, comparison against another
 * IMethod, and a display name.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
  public interface IMethod: IMember, IRoutine, IInitExpression, IParameters, ISelectAdapter, IImplementsIdentifiers, IHandlesIdentifiers, ITypeParameters
  {
    IBlock Block { get; set; }
    bool IsConstructor { get; }
    bool IsDestructor { get; }
    IRegion ParameterRegion { get; set; }
    int CompareToInterfaceMember(IMethod method);
    bool CompareSignature(IMethod method);
    string GetMethodName(IProject project);
    string DisplayName { get; }
  }
}
