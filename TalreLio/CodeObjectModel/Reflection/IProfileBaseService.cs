/*
 * Declares a single ReloadService method for services that can be reloaded.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
  public interface IProfileBaseService
  {
    void ReloadService();
  }
}
