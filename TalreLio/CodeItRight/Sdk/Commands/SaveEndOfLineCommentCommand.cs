/*
 * Appends a comment in the project's language to the end of one line of a document, refusing when
 * the line already contains that text. CommentLine reads the line's current text between two edit
 * points, gets the comment marker from the project file's ambience, inserts the marker and text
 * after the line's last character, and flags the document as changed. The COM points it creates
 * are released whether or not it succeeds.
 */
using System;
using EnvDTE;
using TalreLio.Core.Services;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Win32;

namespace TalreLio.CodeItRight.Sdk.Commands
{
  /// <summary>
  /// Command to save a comment at the end of a given line on the given document
  /// </summary>
  internal class SaveEndOfLineCommentCommand : SaveSingleFileAbstractCommand
  {
    #region Local Members

    /// <summary>
    /// Text placed after the comment marker, without the marker itself.
    /// </summary>
    private string _commentText;
    /// <summary>
    /// Line number as taken by EnvDTE's MoveToLineAndOffset, which counts lines from 1.
    /// </summary>
    private int _line;
    #endregion

    #region Constructor

    /// <summary>
    /// Constructor receives a comment to be added, and the line to be commented on.
    /// </summary>
    public SaveEndOfLineCommentCommand(string commentText, int line, IProjectFile projectFile)
    {
      _projectFile = projectFile;

      _commentText = commentText;
      _line = line;

      _startOutputMessage = "\n  ------ Commenting code operation started: ------\n\n";
      _succeedOutputMessage = "\n  ---------------------- Done ----------------------\n  Commenting code operation was done successfully.\n";
      _failedOutputMessage = "\n  ---------------------- Done ----------------------\n  Commenting code operation failed\n\n";
    }
    #endregion

    #region Public Methods

    protected internal override void ProcessCommand(TextDocument textDocument, ref bool documentWasChanged)
    {
      CommentLine(textDocument, ref documentWasChanged);
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Adds the comment start character and the comment at the end of the given line
    /// </summary>
    private void CommentLine(TextDocument textDocument, ref bool documentWasChanged)
    {
      TextPoint startPoint = null;
      EditPoint startEditPoint = null;
      EditPoint endEditPoint = null;
      try
      {
        startPoint = textDocument.StartPoint;
        startEditPoint = startPoint.CreateEditPoint();
        endEditPoint = startPoint.CreateEditPoint();
        // Offset 1 is the first character of the line; the end point is then pushed to the line
        // end, so GetText returns the whole line without its line break.
        startEditPoint.MoveToLineAndOffset(_line, 1);
        endEditPoint.MoveToPoint(startEditPoint);
        endEditPoint.EndOfLine();

        string oldCommentText = startEditPoint.GetText(endEditPoint);
        // The duplicate check needs the line to be strictly longer than the comment text and to
        // contain it, so a line holding code plus an earlier copy of the comment is treated as
        // already commented.
        if (oldCommentText != null && 
            oldCommentText.Length > _commentText.Length &&
            oldCommentText.IndexOf(_commentText) >= 0)
        {
          // Throwing stops before any insertion; the finally block still releases the points.
          throw new CirCorrectException("Already have this TODO item.");
        }

        string commentStartCharacter = AmbienceService.CurrentAmbience(_projectFile).ConvertToComment();

        SaveDocumentIDEHelperDecoratorProxy.InsertTextInRegion(textDocument, endEditPoint, " " + commentStartCharacter + " " + _commentText);
        documentWasChanged = true;
      }
      finally
      {
        // Released in the reverse order of creation, including the document's start point obtained
        // through COM.
        MemoryUtil.ReleaseComObject(ref endEditPoint);
        MemoryUtil.ReleaseComObject(ref startEditPoint);
        MemoryUtil.ReleaseComObject(ref startPoint);
      }
    }

    #endregion

    #region Dispose

    /// <summary>
    /// Free all allocated resources
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        base.Dispose(disposing);

        _commentText = null;
      }
    }
    #endregion
  }
}
