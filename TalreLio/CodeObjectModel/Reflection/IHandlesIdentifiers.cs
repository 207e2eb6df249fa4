/*
 * Exposes a read-only IdentifierCollectionList through the HandlesIdentifiers property.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
  public interface IHandlesIdentifiers
  {
    IdentifierCollectionList HandlesIdentifiers { get; }
  }
}
