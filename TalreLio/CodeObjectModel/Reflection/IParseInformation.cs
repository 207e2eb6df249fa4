/*
 * Holds a compilation unit, offers Clear, and checks a long hash against a Languages value,
 * returning a bool.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
  public interface IParseInformation
  {
    ICompilationUnit CompilationUnit { get; }

    void Clear();

    bool CheckHash(long hash, Languages languages);
  }
}
