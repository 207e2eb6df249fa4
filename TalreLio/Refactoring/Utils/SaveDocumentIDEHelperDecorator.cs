/*
 * Applies text inserts, replaces and deletes to a Visual Studio TextDocument and then highlights
 * the affected span in the document's open text view with an Inserted or Deleted marker. Most
 * edits are handed to SaveDocumentIDEHelper or the ambience service; the returned or re-read end
 * position and the start position are then narrowed by CorrectMarkedTextRegion and passed to
 * AddTextMarker. Some overloads can also reformat the edited region afterwards.
 * GetOpenedTextDocument is the entry point for getting a document to edit: it opens the file if
 * needed and throws when the save query refuses the change.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using EnvDTE;

using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Win32;
using TalreLio.Refactoring;

namespace TalreLio.Refactoring.Utils
{
  /// <summary>
  /// Holds only static members; the private constructor below keeps it from being instantiated.
  /// </summary>
  public sealed class SaveDocumentIDEHelperDecorator
  {
    /// <summary>
    /// Used by OpenDocument to stop the main IDE window from redrawing while a file is opened, and
    /// to undo that lock by passing IntPtr.Zero.
    /// </summary>
    [DllImport("User32.dll")]
    public static extern bool LockWindowUpdate(IntPtr hWndLock);
    
    #region Constructors
    private SaveDocumentIDEHelperDecorator()
    {
    }
    #endregion
    
    #region Methods

    /// <summary>
    ///   Inserts a text at a certain place in the specified <paramref name="textDocument" />.
    /// </summary>
    public static void InsertTextInRegion(TextDocument textDocument, EditPoint startPoint, string insertedText)
    {
      // Point holds the column in X and the line in Y, here and in every Point this class builds.
      Point oldEndPoint = new Point(startPoint.LineCharOffset, startPoint.Line);
      IAmbienceAddInService ambienceService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));

      ambienceService.InsertTextInTextDocument(startPoint, insertedText);

      
      // The same edit point is read again after the insert, so the marker runs from the old
      // position to wherever the point now sits.
      Point newEndPoint = new Point(startPoint.LineCharOffset, startPoint.Line);

      AddTextMarker(textDocument, oldEndPoint.Y, oldEndPoint.X, newEndPoint.Y, newEndPoint.X, (newEndPoint.Y <= oldEndPoint.Y) ? MarkerType.Inserted : MarkerType.Deleted);
    }
    
    /// <summary>
    ///   Inserts <paramref name="newText" /> at the position <paramref name="beginLine" />
    ///   and <paramref name="beginColumn" />.
    /// </summary>
    public static void InsertTextInRegion(TextDocument textDocument, string newText, Int32 beginLine, Int32 beginColumn, ref bool documentWasChanged)
    {
      // Same as the overload below with formatting turned off.
      InsertTextInRegion(textDocument, newText, beginLine, beginColumn, false, ref documentWasChanged);
    }
        
    /// <summary>
    ///   Inserts <paramref name="newText" /> at the position <paramref name="beginLine" />
    ///   and <paramref name="beginColumn" />.
    /// </summary>
    public static void InsertTextInRegion(TextDocument textDocument, string newText, Int32 beginLine, Int32 beginColumn, Boolean format, ref bool documentWasChanged)
    {
      // The returned point is used as the end of the marked span, and the begin arguments are used
      // as its start.
      Point newPoint = SaveDocumentIDEHelper.InsertTextInRegion(textDocument, newText, beginLine, beginColumn, ref documentWasChanged);
      Point oldPoint = new Point(beginColumn, beginLine);

      // Shrinks the span so leading and trailing line breaks in newText are left out of the
      // marker.
      CorrectMarkedTextRegion(textDocument, newText, ref oldPoint, ref newPoint);
      

      AddTextMarker(textDocument, oldPoint.Y, oldPoint.X, newPoint.Y, newPoint.X, (newPoint.Y <= oldPoint.Y) ? MarkerType.Inserted : MarkerType.Deleted);
  
      if (format)
      {
        // Formatting starts at the uncorrected begin position but ends at the corrected end point.
        IAmbienceAddInService ambienceService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
        ambienceService.FormatTextDocumentRegion(textDocument, beginLine, beginColumn, newPoint.Y, newPoint.X);
      }
    }
    
    /// <summary>
    ///   Replaces a text from <paramref name="beginLine" />, <paramref name="beginColumn" />
    ///   to <paramref name="endLine" />, <paramref name="endColumn" /> with
    ///   <paramref name="newText" />.
    /// </summary>
    public static void ReplaceTextInRegion(TextDocument textDocument, string newText, Int32 beginLine, Int32 beginColumn, Int32 endLine, Int32 endColumn, Boolean format, ref bool documentWasChanged)
    {
      // Works like the insert overload above; only the helper call differs.
      Point newPoint = SaveDocumentIDEHelper.ReplaceTextInRegion(textDocument, newText, beginLine, beginColumn, endLine, endColumn, ref documentWasChanged);
      Point oldPoint = new Point(beginColumn, beginLine);

      CorrectMarkedTextRegion(textDocument, newText, ref oldPoint, ref newPoint);
      
      AddTextMarker(textDocument, oldPoint.Y, oldPoint.X, newPoint.Y, newPoint.X, (newPoint.Y <= oldPoint.Y) ? MarkerType.Inserted : MarkerType.Deleted);

      if (format)
      {
        IAmbienceAddInService ambienceService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
        ambienceService.FormatTextDocumentRegion(textDocument, beginLine, beginColumn, newPoint.Y, newPoint.X);
      }
    }

    /// <summary>
    ///   Replaces a text from <paramref name="beginLine" />, <paramref name="beginColumn" />
    ///   to <paramref name="endLine" />, <paramref name="endColumn" /> with
    ///   <paramref name="newText" />.
    /// </summary>
    public static void ReplaceTextInRegion(TextDocument textDocument, string newText, Int32 beginLine, Int32 beginColumn, Int32 endLine, Int32 endColumn, ref bool documentWasChanged)
    {
      // This is the replace path without formatting, so no ambience service is needed.
      Point newPoint = SaveDocumentIDEHelper.ReplaceTextInRegion(textDocument, newText, beginLine, beginColumn, endLine, endColumn, ref documentWasChanged);
      Point oldPoint = new Point(beginColumn, beginLine);

      CorrectMarkedTextRegion(textDocument, newText, ref oldPoint, ref newPoint);

      AddTextMarker(textDocument, oldPoint.Y, oldPoint.X, newPoint.Y, newPoint.X, (newPoint.Y <= oldPoint.Y) ? MarkerType.Inserted : MarkerType.Deleted);
    }

    /// <summary>
    ///   Deletes a text from <paramref name="beginLine" />, <paramref name="beginColumn" />
    ///   to <paramref name="endLine" />, <paramref name="endColumn" />.
    /// </summary>
    public static void DeleteTextInRegion(TextDocument textDocument, Int32 beginLine, Int32 beginColumn, Int32 endLine, Int32 endColumn, ref bool documentWasChanged)
    {
      SaveDocumentIDEHelper.DeleteTextInRegion(textDocument, beginLine, beginColumn, endLine, endColumn, ref documentWasChanged);
      // A deletion leaves no text to highlight, so a zero-length Deleted marker is placed at the
      // begin position.
      AddTextMarker(textDocument, beginLine, beginColumn, beginLine, beginColumn, MarkerType.Deleted);
    }

    /// <summary>
    ///   Deletes the text from <paramref name="startPoint" /> to <paramref name="endPoint" />.
    /// </summary>
    public static void DeleteTextInRegion(TextDocument textDocument, EditPoint startPoint, EditPoint endPoint)
    {
      // The line is read before the delete moves or invalidates the edit points, and the column is
      // fixed at 1, so the marker sits at the start of that line.
      Int32 line = startPoint.Line;
      Int32 column = 1;
      IAmbienceAddInService ambienceService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));

      ambienceService.DeleteRegionInTextDocument(startPoint, endPoint);

      AddTextMarker(textDocument, line, column, line, column, MarkerType.Deleted);
    }
    
    /// <summary>
    /// Returns the document's TextDocument, opening the file first when the ambience service has
    /// none. It throws SaveCanceledException when PrepareSavingDocument refuses, so callers never
    /// edit a document whose save query failed.
    /// </summary>
    public static TextDocument GetOpenedTextDocument(IProjectFile projectFile)
    {
      IAmbienceAddInService ambience = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
      TextDocument textDocument = ambience.GetTextDocument(projectFile);
      if (textDocument == null)
      {
        Document document = OpenDocument(projectFile.FullName);
        // The lookup is repeated after opening because the open call itself returns a Document,
        // not the TextDocument.
        textDocument = ambience.GetTextDocument(projectFile);
      }
      if (!PrepareSavingDocument(projectFile.FullName))
      {
        throw new SaveCanceledException(projectFile.FullName);
      }

      return textDocument;
    }
    
    /// <summary>
    /// Finds the document in the running document table by full path and adds a marker through its
    /// text view's window frame. It silently does nothing when the item id is 0, when there is no
    /// frame or view, or when no TextMarkerService is registered.
    /// </summary>
    private static void AddTextMarker(TextDocument textDocument, int oldBeginLine, int oldBeginColumn, int oldEndLine, int oldEndColumn, MarkerType markerType)
    {
      string documentFile = textDocument.Parent.FullName;
      IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
      IVsRunningDocumentTable rdt = (IVsRunningDocumentTable)packageService.GetService(typeof(SVsRunningDocumentTable));

      IVsHierarchy hierarchy;
      uint itemId;
      IntPtr ptr;
      uint cookie;

      rdt.FindAndLockDocument(0, documentFile, out hierarchy, out itemId, out ptr, out cookie);

      if (itemId > 0)
      {
        IVsWindowFrame windowFrame = DocumentWindowHelper.GetWindowFrameFromDocCookie(cookie);
        if (windowFrame != null)
        {
          IVsTextView textView = DocumentWindowHelper.GetTextViewFromWindowFrame(windowFrame);
          if (textView != null)
          {
            TextSpan spn = new TextSpan();
            spn.iStartLine = oldBeginLine - 1;
            spn.iStartIndex = oldBeginColumn - 1;
            spn.iEndLine = oldEndLine - 1;
            spn.iEndIndex = oldEndColumn - 1;

            TextMarkerService marker = (TextMarkerService)ServiceManager.Services.GetService(typeof(TextMarkerService));
            if (marker != null)
            {
              marker.AddTextMarker(documentFile, textView, spn, (int)markerType);
            }
          }
        }
      }
    }
    
    /// <summary>
    /// Adjusts both points in place and leaves the document text unchanged.
    /// </summary>
    private static void CorrectMarkedTextRegion(TextDocument textDocument, string newText, ref Point oldPoint, ref Point newPoint)
    {
      // Only spaces are trimmed, so a tab next to a line break stops either loop.
      string text = newText.TrimEnd(' ');
      // Each trailing line break pulls newPoint up one line to its end. With newText "foo" plus
      // two line breaks, the end moves up two lines and finishes at the end of the "foo" line.
      while (text.EndsWith(Environment.NewLine))
      {
        TextPoint startPoint = null;
        EditPoint editPoint = null;

        try
        {
          // A fresh edit point is taken from the document start on every pass and released in
          // finally, so no COM reference survives the loop.
          startPoint = textDocument.StartPoint;
          editPoint = startPoint.CreateEditPoint();

          editPoint.MoveToLineAndOffset(newPoint.Y, newPoint.X);
          editPoint.LineUp(1);
          editPoint.EndOfLine();

          newPoint.Y = editPoint.Line;
          newPoint.X = editPoint.LineCharOffset;   
        }
        finally
        {
          MemoryUtil.ReleaseComObject(ref editPoint);
          MemoryUtil.ReleaseComObject(ref startPoint);
        }

        // Text made only of line breaks and spaces is consumed entirely here, so the leading loop
        // below does not run for it.
        text = text.Substring(0, text.Length - Environment.NewLine.Length).TrimEnd(' ');
      }

      // Each leading line break pushes oldPoint down one line to its first column, so the marker
      // starts on the first line that holds text.
      while (text.StartsWith(Environment.NewLine))
      {
        TextPoint startPoint = null;
        EditPoint editPoint = null;

        try
        {
          startPoint = textDocument.StartPoint;
          editPoint = startPoint.CreateEditPoint();
          
          editPoint.MoveToLineAndOffset(oldPoint.Y, oldPoint.X);
          editPoint.LineDown(1);
          editPoint.StartOfLine();

          oldPoint.Y = editPoint.Line;
          oldPoint.X = editPoint.LineCharOffset;   
        }
        finally
        {
          MemoryUtil.ReleaseComObject(ref editPoint);
          MemoryUtil.ReleaseComObject(ref startPoint);
        }

        int tobeCutted = Environment.NewLine.Length;
        text = text.Substring(tobeCutted, text.Length - tobeCutted);
        text = text.TrimStart(' ');
      }
    }
    
    /// <summary>
    /// Opens the file while keeping the previously active document in front. It returns the opened
    /// Document, or null after logging any failure from OpenFile.
    /// </summary>
    private static Document OpenDocument(string path)
    {
      IAmbienceAddInService ambienceService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
      Document doc = null;

      try
      {
      	// ActiveDocument can throw when no document is open; doc then stays null, and the redraw
      	// lock and reactivation are skipped.
      	doc = ambienceService.ApplicationObject.ActiveDocument;
      }
      catch
      {
      } // an doc is not open
      
      // Redraw is locked only when an active document exists, because the unlock and reactivation
      // in finally depend on the same condition.
      if (doc != null)
      {
        try
        {
          Boolean retValue = LockWindowUpdate(ambienceService.ApplicationObject.MainWindow.HWnd);
        }
        catch (Exception ex)
        {
          
        }
      }
      
      Window window = null;
      try
      {
        // The second argument selects the view kind in which the file is opened.
        window = ambienceService.ApplicationObject.ItemOperations.OpenFile(path, "{7651A703-06E5-11D1-8EBD-00A0C90F26EA}");

        return window.Document;
      }
      catch (Exception ex)
      {
        IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
        handledExceptionService.LogExceptionHandler(ex);
      }
      finally
      {
        // Runs on success and failure alike: brings the old document back in front, then releases
        // the redraw lock in that order.
        try
        {
          if (doc != null)
            doc.Activate();
        }
        catch (System.Runtime.InteropServices.COMException)
        {
        }
        
        
        if (doc != null)
        {
          try
          {
  	        Boolean retValue = LockWindowUpdate(IntPtr.Zero);
          }
          catch (Exception ex)
          {
            
          } 
        }

        // Both references are released here, including the previously active document fetched at
        // the start.
        MemoryUtil.ReleaseComObject(ref window);
        MemoryUtil.ReleaseComObject(ref doc);
      }

      return null;
    }
   
    /// <summary>
    /// Returns false only when the query-edit service refuses and the file on disk carries the
    /// read-only attribute. A missing text manager, a clean buffer or a failed status call all
    /// return true.
    /// </summary>
    private static bool PrepareSavingDocument(string fileName)
    {
      IPackageService packageService = ((IPackageService)ServiceManager.Services.GetService(typeof(IPackageService)));
      IAmbienceAddInService ambience = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));

      IVsTextManager textManager = packageService.GetService(typeof(SVsTextManager)) as IVsTextManager;
      if (textManager != null)
      {
        int isDirty, isReadOnly;
        int result = textManager.GetBufferSccStatus2(fileName, out isDirty, out isReadOnly);

        // Only a dirty document whose read-only state has the 0x100 bit set goes through the save
        // query; every other case, including a failed GetBufferSccStatus2 call, falls through and
        // allows the edit.
        if (result == 0 && isDirty != 0 && (isReadOnly & 0x100) == 0x100)
        {
          // A file reaches this point only when its buffer is dirty and the flag bit checked above
          // is set.
          IVsQueryEditQuerySave2 queryEditQuerySave = (IVsQueryEditQuerySave2)packageService.GetService(typeof(SVsQueryEditQuerySave));
          string[] files = new string[] { fileName };

          uint verdict;
          uint moreInfo;

          // 64u is passed as the QueryEditFiles flags for the single file in the array; a zero
          // result with a zero verdict means saving may go ahead.
          result = queryEditQuerySave.QueryEditFiles(64u, 1, files, null, null, out verdict, out moreInfo);
          if (result == 0 && verdict == 0u)
          {
            return true;
          }

          // A refusal with the 32 bit set in moreInfo is only fatal when the file itself is
          // read-only on disk. Otherwise control falls through to the final return true.
          if ((moreInfo & 32u) == 32u)
          {
            if((File.GetAttributes(fileName) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
              return false;
            }
          }
        }
      }

      return true;
    }
    #endregion
  }
}
