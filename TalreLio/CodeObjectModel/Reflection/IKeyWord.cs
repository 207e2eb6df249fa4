/*
 * Checks words, maps a word to an integer code, tests such codes, and offers Clear.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
  public interface IKeyWord
  {
    bool IsKeyWord(string word);
    int GetKeyWord(string word);
    bool IsType(int word);
    void Clear();
  }
}
