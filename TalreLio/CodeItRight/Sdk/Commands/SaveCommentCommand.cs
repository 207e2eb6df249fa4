/*
 * Replaces the text of one parsed comment with a new line in the IDE document for its file, then
 * reparses the file. It receives no document, so ProcessCommand fetches the opened document itself
 * and does nothing when none is returned. The new text inherits the old comment's trailing line
 * break so the following line is not pulled up.
 */
using System;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using EnvDTE;

namespace TalreLio.CodeItRight.Sdk.Commands
{
  internal class SaveCommentCommand : SaveAbstractCommand
  {
    #region Constructors

    public SaveCommentCommand(IComment comment, IProjectFile projectFile, string newCommentLine)
    {
      _comment = comment;
      _projectFile = projectFile;
      _newCommentLine = newCommentLine;

      _startOutputMessage = @"
  ------ Rename comment operation started: ------

";
      _succeedOutputMessage = @"
  ---------------------- Done ----------------------
  Rename comment operation was done successfully.
";
      _failedOutputMessage = @"
  ---------------------- Done ----------------------
  Rename comment operation failed

";
    }

    #endregion

    #region ProcessCommand

    protected internal override void ProcessCommand(ref bool documentWasChanged)
    {
      // Get IDE document
      TextDocument textDocument = SaveDocumentIDEHelperDecoratorProxy.GetOpenedTextDocument(_projectFile);
      if (textDocument != null)
      {
        // Rename comment in currently opened document file in IDE (documentWasChanged flag is a reference to the central flag)
        RenameCommentInIDEDocument(_projectFile, textDocument, ref documentWasChanged);

        // Reparse the completed file
        ParseFile(_projectFile);
      }
    }

    /// <summary>
    /// Works from the comment's region; a comment without a region leaves both the document and the
    /// log untouched.
    /// </summary>
    private void RenameCommentInIDEDocument(IProjectFile projectFile, TextDocument textDocument, ref bool documentWasChanged)
    {
      IRegion region = _comment.Region;
      if (region != null)
      {
        string releasedCommentText = _comment.Text;
        // Only comments longer than one character are checked; Environment.NewLine is tested
        // before a bare LF or CR, so a comment ending in CRLF gets CRLF appended where that is the
        // platform newline. The ending is appended to the stored field itself.
        if (releasedCommentText != null && releasedCommentText.Length > 1)
        {
          if (releasedCommentText.EndsWith(Environment.NewLine))
          {
            _newCommentLine += Environment.NewLine;
          }
          else if (releasedCommentText.EndsWith("\n", StringComparison.Ordinal))
          {
            _newCommentLine += "\n";
          }
          else if (releasedCommentText.EndsWith("\r", StringComparison.Ordinal))
          {
            _newCommentLine += "\r";
          }
        }

        // Add command to output log
        _outputStrings.Add(OutputViewService.PrepareOutputText("  Renaming comment ...\n", projectFile.FullName,
          region.StartLine, region.StartColumn));

        // Replace comments in IDE document
        SaveDocumentIDEHelperDecoratorProxy.ReplaceTextInRegion(textDocument, _newCommentLine,
          region.StartLine, region.StartColumn, region.EndLine, region.EndColumn, ref documentWasChanged);
      }
    }
    #endregion

    /// <summary>
    /// Drops the comment and file references after base disposal; the new line text is kept.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        base.Dispose(disposing);
        _comment = null;
        _projectFile = null;
      }
    }

    #region Fields

    private IComment _comment;
    private IProjectFile _projectFile;
    private string _newCommentLine = string.Empty;
    #endregion
  }
}
