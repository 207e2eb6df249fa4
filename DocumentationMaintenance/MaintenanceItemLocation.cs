/*
 * Holds a documentation maintenance item together with the file and the start and end line and
 * column of the text it applies to; all properties stay settable after construction.
 */
using TalreLio.GhostDoc.DocumentationMaintenance;

namespace DocumentationMaintenance
{
  class MaintenanceItemLocation
  {
    /// <summary>
    /// Arguments are stored as given, with no check for null or that the end comes after the start.
    /// </summary>
    public MaintenanceItemLocation(DocumentationMaintenanceItem item, string fileName, int startLine, int startColumn, int endLine, int endColumn)
    {
      Item = item;
      FileName = fileName;
      StartLine = startLine;
      StartColumn = startColumn;
      EndLine = endLine;
      EndColumn = endColumn;
    }

    public DocumentationMaintenanceItem Item { get; set; }

    public string FileName { get; set; }

    public int StartLine { get; set; }

    public int StartColumn { get; set; }

    public int EndLine { get; set; }

    public int EndColumn { get; set; }
  }
}
