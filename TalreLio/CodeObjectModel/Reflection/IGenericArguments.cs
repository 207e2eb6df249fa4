/*
 * Holder of a settable collection of generic argument types.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
    public interface IGenericArguments
    {
        ReturnTypeCollection GenericArguments { get; set; }
    }
}
