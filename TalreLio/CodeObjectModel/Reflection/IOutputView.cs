/*
 * Declares AddRow, UpdateCache, and Save, which takes source and destination file paths.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
  public interface IOutputView
  {
    void Save(string sourceFilePath, string destFilePath);
    void AddRow(string row);
    void UpdateCache();
  }
}
