/*
 * Replaces the source text of a sequence of expressions, such as an attribute's argument list,
 * with new text in the open document. The constructor takes the project file from the first
 * expression and builds one region from the first expression's start to the last expression's end.
 * ProcessCommand deletes that span and inserts the replacement at its start. With a null or empty
 * array, or missing regions, no region is set and ProcessCommand does nothing.
 */
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using EnvDTE;

namespace TalreLio.CodeItRight.Sdk.Commands
{
  internal class SaveChangeAttributeArgumentsCommand : SaveSingleFileAbstractCommand
  {
    public SaveChangeAttributeArgumentsCommand(IExpression[] expressions, string newExpressionText)
    {
      _expressions = expressions;
      _textToInsert = newExpressionText;

      if (expressions != null)
      {
        int count = expressions.Length;
        if (count > 0)
        {
          _projectFile = expressions[0].ProjectFile;

          // Update _regionToInsert
          IRegion startRegion = expressions[0].Region;
          IRegion endRegion = expressions[count - 1].Region;

          if (startRegion != null && endRegion != null)
          {
            _regionToInsert = startRegion.Clone();
            _regionToInsert.EndLine = endRegion.EndLine;
            _regionToInsert.EndColumn = endRegion.EndColumn;
            _regionToInsert.EndOffset = endRegion.EndOffset;
          }
        }
      }

      _startOutputMessage = @"
  ------ Change attribute arguments operation started: ------

";
      _succeedOutputMessage = @"
  ---------------------- Done ----------------------
  Change attribute arguments operation was done successfully.
";
      _failedOutputMessage = @"
  ---------------------- Done ----------------------
  Change attribute arguments operation failed

";
    }

    protected internal override void ProcessCommand(TextDocument textDocument, ref bool documentWasChanged)
    {
      // Empty replacement text is not applied, so this command never deletes the arguments without
      // putting something back.
      if (_textToInsert != null && _textToInsert.Length > 0)
      {
        IRegion region = _regionToInsert;
        if (region != null)
        {
          int startLine = region.StartLine;
          int startColumn = region.StartColumn;
          int endLine = region.EndLine;
          int endColumn = region.EndColumn;

          EditPoint startRegionPoint = textDocument.StartPoint.CreateEditPoint();
          startRegionPoint.MoveToLineAndOffset(region.StartLine, region.StartColumn);
          EditPoint endRegionPoint = textDocument.StartPoint.CreateEditPoint();
          endRegionPoint.MoveToLineAndOffset(region.EndLine, region.EndColumn);

          try
          {
            // Delete runs before insert and both use the original start, so the new text lands
            // where the old span began; the edit points are released in finally even if either
            // edit throws.
            SaveDocumentIDEHelperDecoratorProxy.DeleteTextInRegion(textDocument, startLine, startColumn,
              endLine, endColumn, ref documentWasChanged);
            SaveDocumentIDEHelperDecoratorProxy.InsertTextInRegion(textDocument, _textToInsert, startLine, startColumn, ref documentWasChanged);
          }
          finally
          {
            MemoryUtilProxy.ReleaseComObject(ref startRegionPoint);
            MemoryUtilProxy.ReleaseComObject(ref endRegionPoint);
          }

          // Add command to output log
          _outputStrings.Add(OutputViewService.PrepareOutputText(
            "  Changing attribute arguments ...\n", _projectFile.FullName, startLine, startColumn));
        }
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        base.Dispose(disposing);
        _expressions = null;
        _textToInsert = null;
      }
    }

    #region Fields

    private IExpression[] _expressions;
    private string _textToInsert;
    private IRegion _regionToInsert;

    #endregion
  }
}
