/*
 * Holder of a settable identifier collection; IAttribute implements it.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
    public interface IDeclarationIdentifiers
    {
        IdentifierCollection DeclarationIdentifiers { get; set; }
    }
}
