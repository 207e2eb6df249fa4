/*
 * Exposes a read-only IdentifierCollection through the ImplementsIdentifiers property.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
  public interface IImplementsIdentifiers
  {
    IdentifierCollection ImplementsIdentifiers { get; }
  }
}
