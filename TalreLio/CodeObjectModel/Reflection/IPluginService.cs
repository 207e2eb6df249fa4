/*
 * Exposes plugin paths and availability flags, BeforeAnalyze and AfterAnalyze hooks, and Validate,
 * which takes a project file with start and end lines and returns an object.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
  public interface IPluginService
  {
    string StyleCopPath { get; }
    string PluginsDirectory { get; }
    bool IsStyleCopAvailable { get; }
    bool IsStyleCopPathAvailable { get; }
    bool HasPlugins { get; }

    void BeforeAnalyze();
    void AfterAnalyze();
    object Validate(IProjectFile projectFile, int startLine, int endLine);

    void Clear();
  }
}
