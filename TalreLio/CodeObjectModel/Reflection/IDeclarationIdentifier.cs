/*
 * Holder of a single settable declaration identifier, the singular counterpart of
 * IDeclarationIdentifiers.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
    public interface IDeclarationIdentifier
    {
        IIdentifier DeclarationIdentifier { get; set; }
    }
}
