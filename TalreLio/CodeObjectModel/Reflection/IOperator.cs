/*
 * Extends IMethod with a read-only OperatorConversion Cast and an OperatorName string.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
  public interface IOperator: IMethod
  {
    OperatorConversion Cast { get; }
    string OperatorName { get; }
  }
}
