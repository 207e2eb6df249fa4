/*
 * Reads characters with GetNext, Peek and UnGet over a settable Offset, with Eos and Bos end
 * checks and a region-edge update.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
  public interface IReader
  {
    char GetNext();
    int Offset { get; set; }
    int Length { get; }
    void UpdateLeftEndOfRegion(IRegion region, int curLine, int curCol);
    bool IsLettersBeforeExists(int diff);
    char Peek();
    void UnGet();
    bool Eos();
    bool Bos();
    void Clear();
  }
}
