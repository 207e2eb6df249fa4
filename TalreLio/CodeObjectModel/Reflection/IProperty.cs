/*
 * Extends IPropertyBase with declaration parameters, a settable IsAssigned flag and a read-only
 * IsDefault.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
  public interface IProperty: IPropertyBase, IInitExpression, IImplementsIdentifiers
  {
    ParameterCollection DeclarationParameters { get; set; }
    bool IsAssigned { get; set; }
    bool IsDefault { get; }
  }
}
