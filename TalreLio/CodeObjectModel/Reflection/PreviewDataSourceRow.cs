/*
 * Describes one row of a preview list: a project file, a line of text and an attached object, with
 * a check flag that starts true.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
  public sealed class PreviewDataSourceRow
  {
    private IProjectFile _projectFile;
    private string _line = string.Empty;
    private object _item;
    private bool _checked = true;

    public PreviewDataSourceRow(
      IProjectFile projectFile, 
      string line, 
      object item)
    {
      _projectFile = projectFile;
      _line = line;
      _item = item;
    }

    public bool Checked
    {
      get
      {
        return _checked;
      }
      set
      {
        _checked = value;
      }
    }

    public IProjectFile ProjectFile
    {
      get
      {
        return _projectFile;
      }
    }

    /// <summary>
    /// Reads through the project file, so it throws if the row was built with a null file.
    /// </summary>
    public string ProjectFileName
    {
      get
      {
        return _projectFile.Name;
      }
    }

    public string Line
    {
      get
      {
        return _line;
      }
    }

    public object UserData
    {
      get
      {
        return _item;
      }
    }
  }
}
