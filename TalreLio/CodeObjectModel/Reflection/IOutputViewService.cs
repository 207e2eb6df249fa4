/*
 * Exposes an IOutputView Control, accepts rows and extra views, and offers SaveOutput with a file
 * path alongside CommitSaving.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
  public interface IOutputViewService
  {
    IOutputView Control { get; }
    void AddRow(string row);
    void AddOutputView(IOutputView outputView);
    void SaveOutput(string filePath);
    void CommitSaving();
  }
}
