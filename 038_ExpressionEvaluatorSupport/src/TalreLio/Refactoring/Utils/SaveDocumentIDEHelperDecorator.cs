/*
 * Edits text in IDE text documents by inserting, replacing or deleting at line/column positions,
 * absolute offsets or edit points, and follows most edits with region formatting. The line/column
 * overloads let SaveDocumentIDEHelper make the edit and return the end point. The string-based
 * FormatDocument then narrows the range past leading and trailing newlines of the new text, and
 * the six-argument FormatDocument gets the narrowed range. Services are fetched from
 * ServiceManager.Services on each call, and no state is kept between calls. GetOpenedTextDocument
 * supplies the document to edit: it opens the file if needed and throws SaveCanceledException when
 * a source-control check refuses the edit.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using EnvDTE;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Win32;
using TalreLio.Core.Wrappers;

namespace TalreLio.Refactoring.Utils
{
    public sealed partial class SaveDocumentIDEHelperDecorator
    {
        /// <summary>
        /// The private constructor blocks instantiation, so every member is used statically.
        /// </summary>
        private SaveDocumentIDEHelperDecorator()
        {
        }

        public static void InsertTextInRegion(
            TextDocument textDocument,
            EditPoint startPoint,
            string insertedText)
        {
            // Captures the position before insertion, with X as the column and Y as the line.
            Point point = new Point(startPoint.LineCharOffset, startPoint.Line);
            IAmbienceAddInService ambience =
                ServiceManager.Services.GetService(typeof(IAmbienceAddInService)) as IAmbienceAddInService;

            ambience.InsertTextInTextDocument(startPoint, insertedText);

            // Reads the same edit point again after the insert, so the formatted range runs from
            // the old position to wherever the point now stands.
            Point point2 = new Point(startPoint.LineCharOffset, startPoint.Line);

            // The last argument compares columns only. For example, inserting at column 5 and
            // ending at column 9 gives 2, while ending at column 1 on a later line gives 1.
            SaveDocumentIDEHelperDecorator.FormatDocument(
                textDocument,
                point.X,
                point.Y,
                point2.X,
                point2.Y,
                point2.X <= point.X ? 1 : 2);
        }

        public static void InsertTextInRegion(
            TextDocument textDocument,
            string newText,
            int beginLine,
            int beginColumn,
            ref bool documentWasChanged)
        {
            // Delegates with format false, so only the range normalisation and FormatDocument pass
            // run.
            InsertTextInRegion(
                textDocument,
                newText,
                beginLine,
                beginColumn,
                false,
                ref documentWasChanged);
        }

        public static void InsertTextInRegion(
            TextDocument textDocument,
            string newText,
            int beginLine,
            int beginColumn,
            bool format,
            ref bool documentWasChanged)
        {
            Point endPoint = SaveDocumentIDEHelper.InsertTextInRegion(
                textDocument,
                newText,
                beginLine,
                beginColumn,
                ref documentWasChanged);

            // The begin point is passed by ref next, so it may move down past leading newlines
            // before the formatting calls use it.
            Point beginPoint = new Point(beginColumn, beginLine);

            // Narrows beginPoint and endPoint in place; the two calls after this use the narrowed
            // values.
            SaveDocumentIDEHelperDecorator.FormatDocument(
                textDocument,
                newText,
                ref beginPoint,
                ref endPoint);

            SaveDocumentIDEHelperDecorator.FormatDocument(
                textDocument,
                beginPoint.X,
                beginPoint.Y,
                endPoint.X,
                endPoint.Y,
                endPoint.X <= beginPoint.X ? 1 : 2);

            if (format)
            {
                IAmbienceAddInService ambience =
                    ServiceManager.Services.GetService(typeof(IAmbienceAddInService)) as IAmbienceAddInService;

                // Formats from the caller's original begin line and column, not the narrowed begin
                // point, up to the narrowed end point.
                ambience.FormatTextDocumentRegion(textDocument, beginLine, beginColumn, endPoint.X, endPoint.Y);
            }
        }

        public static void InsertTextInRegion(
            TextDocument textDocument,
            string newText,
            int offset,
            bool format,
            ref bool documentWasChanged)
        {
            Point endPoint = new Point();
            TextPoint textPoint = null;
            EditPoint editPoint = null;

            try
            {
                textPoint = textDocument.StartPoint as TextPoint;
                editPoint = textPoint.CreateEditPoint();
                // The edit point starts at the document start and jumps to the absolute offset, so
                // the offset counts from the beginning of the document.
                editPoint.MoveToAbsoluteOffset(offset);

                IAmbienceAddInService ambience =
                    ServiceManager.Services.GetService(typeof(IAmbienceAddInService)) as IAmbienceAddInService;

                ambience.InsertTextInTextDocument(editPoint, newText);
                // Set only after the insert returns, so an exception during insertion leaves the
                // caller's flag unchanged.
                documentWasChanged = true;
                endPoint = new Point(editPoint.LineCharOffset, editPoint.Line);

                if (format)
                {
                    // Formats by absolute offsets, from the insertion offset to the edit point's
                    // offset after insertion.
                    ambience.FormatTextDocumentRegion(textDocument, offset, editPoint.AbsoluteCharOffset);
                }
            }
            finally
            {
                // Edit point and text point are released in finally so the COM references are
                // freed even when insertion or formatting throws.
                MemoryUtil.ReleaseComObject(ref editPoint);
                MemoryUtil.ReleaseComObject(ref textPoint);
            }
        }

        public static void ReplaceTextInRegion(
            TextDocument textDocument,
            string newText,
            int beginLine,
            int beginColumn,
            int endLine,
            int endColumn,
            bool format,
            ref bool documentWasChanged)
        {
            // The helper performs the replacement and returns the end of the new text as a
            // column/line point.
            Point point = SaveDocumentIDEHelper.ReplaceTextInRegion(textDocument, newText, beginLine, beginColumn,
                                                                    endLine, endColumn, ref documentWasChanged);

            Point point2 = new Point(beginColumn, beginLine);

            SaveDocumentIDEHelperDecorator.FormatDocument(
                textDocument,
                newText,
                ref point2,
                ref point);

            // Same mode rule as the inserts: 1 when the end column is not right of the begin
            // column, otherwise 2.
            SaveDocumentIDEHelperDecorator.FormatDocument(
                textDocument,
                point2.X,
                point2.Y,
                point.X,
                point.Y,
                point.X <= point2.X ? 1 : 2);

            if (format)
            {
                IAmbienceAddInService ambience =
                    ServiceManager.Services.GetService(typeof(IAmbienceAddInService)) as IAmbienceAddInService;

                // As in the insert overload, formatting starts at the original begin position and
                // ends at the narrowed end.
                ambience.FormatTextDocumentRegion(textDocument, beginLine, beginColumn, point.X, point.Y);
            }
        }

        public static void ReplaceTextInRegion(
            TextDocument textDocument,
            string newText,
            int beginLine,
            int beginColumn,
            int endLine,
            int endColumn,
            ref bool documentWasChanged)
        {
            // Same flow as the overload above without the optional ambience formatting step.
            Point endPoint = SaveDocumentIDEHelper.ReplaceTextInRegion(textDocument, newText, beginLine, beginColumn,
                                                                       endLine, endColumn, ref documentWasChanged);

            Point beginPoint = new Point(beginColumn, beginLine);

            SaveDocumentIDEHelperDecorator.FormatDocument(
                textDocument,
                newText,
                ref beginPoint,
                ref endPoint);

            SaveDocumentIDEHelperDecorator.FormatDocument(
                textDocument,
                beginPoint.X,
                beginPoint.Y,
                endPoint.X,
                endPoint.Y,
                endPoint.X <= beginPoint.X ? 1 : 2);
        }

        public static void DeleteTextInRegion(
            TextDocument textDocument,
            int beginLine,
            int beginColumn,
            int endLine,
            int endColumn,
            ref bool documentWasChanged)
        {
            SaveDocumentIDEHelper.DeleteTextInRegion(textDocument, beginLine, beginColumn,
                                                                       endLine, endColumn, ref documentWasChanged);

            // After a delete nothing remains to span, so an empty range at the begin position is
            // formatted with mode 2.
            SaveDocumentIDEHelperDecorator.FormatDocument(
                textDocument,
                beginLine,
                beginColumn,
                beginLine,
                beginColumn,
                2);
        }

        public static void DeleteTextInRegion(
            TextDocument textDocument,
            EditPoint startPoint,
            EditPoint endPoint)
        {
            // The line is read before the delete and the column is fixed at 1, so formatting
            // targets the start of the line where the deleted region began.
            int beginLine = startPoint.Line;
            int beginColumn = 1;

            IAmbienceAddInService ambience =
                ServiceManager.Services.GetService(typeof(IAmbienceAddInService)) as IAmbienceAddInService;

            ambience.DeleteRegionInTextDocument(startPoint, endPoint);

            SaveDocumentIDEHelperDecorator.FormatDocument(
                textDocument,
                beginLine,
                beginColumn,
                beginLine,
                beginColumn,
                2);
        }

        private static void FormatDocument(
            TextDocument textDocument,
            string insertedText,
            ref Point beginPoint,
            ref Point endPoint)
        {
            // Trailing spaces are trimmed first and again after each stripped newline, so a
            // pattern such as newline, spaces, newline is consumed fully.
            insertedText = insertedText.TrimEnd(new char[] { ' ' });

            for (; insertedText.EndsWith(Environment.NewLine); insertedText = insertedText.TrimEnd(new char[] { ' ' }))
            {
                TextPoint textPoint = null;
                EditPoint editPoint = null;

                try
                {
                    textPoint = textDocument.StartPoint as TextPoint;
                    editPoint = textPoint.CreateEditPoint();
                    // Each trailing newline moves the end one line up, to the end of that line.
                    editPoint.MoveToLineAndOffset(endPoint.Y, endPoint.X);
                    editPoint.LineUp(1);
                    editPoint.EndOfLine();
                    endPoint.X = editPoint.LineCharOffset;
                    endPoint.Y = editPoint.Line;
                }
                finally
                {
                    MemoryUtil.ReleaseComObject(ref editPoint);
                    MemoryUtil.ReleaseComObject(ref textPoint);
                }

                // Removes exactly one Environment.NewLine, matching the single line step just
                // taken.
                insertedText = insertedText.Substring(
                    0,
                    insertedText.Length - Environment.NewLine.Length);
            }

            for (; insertedText.StartsWith(Environment.NewLine); insertedText = insertedText.TrimStart(new char[] { ' ' }))
            {
                TextPoint textPoint = null;
                EditPoint editPoint = null;

                try
                {
                    textPoint = textDocument.StartPoint as TextPoint;
                    editPoint = textPoint.CreateEditPoint();
                    // Each leading newline moves the begin one line down, to the start of that
                    // line.
                    editPoint.MoveToLineAndOffset(beginPoint.Y, beginPoint.X);
                    editPoint.LineDown(1);
                    editPoint.StartOfLine();
                    beginPoint.X = editPoint.LineCharOffset;
                    beginPoint.Y = editPoint.Line;
                }
                finally
                {
                    MemoryUtil.ReleaseComObject(ref editPoint);
                    MemoryUtil.ReleaseComObject(ref textPoint);
                }

                int startIndex = Environment.NewLine.Length;
                // Cuts one leading newline; the loop update then trims leading spaces before the
                // next StartsWith test.
                insertedText = insertedText.Substring(startIndex, insertedText.Length - startIndex);
            }
        }

        public static TextDocument GetOpenedTextDocument(IProjectFile projectFile)
        {
            IAmbienceAddInService ambience =
                ServiceManager.Services.GetService(typeof(IAmbienceAddInService)) as IAmbienceAddInService;

            // The first lookup avoids opening the file when the document is already available.
            TextDocument textDocument = ambience.GetTextDocument(projectFile);

            if (textDocument == null)
            {
                Document document = ActivateDocumentFromFileName(projectFile.FullName);
                // Asks again after the file has been opened; the returned Document itself is not
                // used.
                textDocument = ambience.GetTextDocument(projectFile);
            }

            // The edit check runs even when the document was found at once, so every caller can
            // see SaveCanceledException.
            if (!CanSaveDocument(projectFile.FullName))
            {
                throw new SaveCanceledException(projectFile.FullName);
            }

            return textDocument;
        }

        private static Document ActivateDocumentFromFileName(string fileName)
        {
            IAmbienceAddInService ambience =
                ServiceManager.Services.GetService(typeof(IAmbienceAddInService)) as IAmbienceAddInService;

            Document txtDocument = null;

            try
            {
                // Failure to read the active document is ignored and only skips the window lock
                // and reactivation.
                txtDocument = DTEWrapper.GetActiveDocument(ambience.ApplicationObject as _DTE);
            }
            catch
            {
            }

            if (txtDocument != null)
            {
                try
                {
                    // Window updates on the main IDE window are locked only when there is an
                    // active document to return to. The unlock below uses the same condition, so
                    // lock and unlock stay paired.
                    bool lockSucceeded = LockWindowUpdate(WindowWrapper.GetHWnd(ambience.ApplicationObject.MainWindow));
                }
                catch (Exception)
                {
                }
            }

            Window window = null;

            try
            {
                // Opens the file with a fixed view-kind identifier string and returns the opened
                // window's document.
                window = ambience.ApplicationObject.ItemOperations.OpenFile(fileName, "{7651A703-06E5-11D1-8EBD-00A0C90F26EA}");
                return window.Document;
            }
            catch (Exception ex)
            {
                ((IHandledExceptionService)ServiceManager.Services.GetService(
                    typeof(IHandledExceptionService))).LogExceptionHandler(ex);
            }
            finally
            {
                try
                {
                    if (txtDocument != null)
                    {
                        // Reactivates the previously active document, so opening the file does not
                        // leave the new one in front.
                        txtDocument.Activate();
                    }
                }
                catch (COMException)
                {
                }

                if (txtDocument != null)
                {
                    try
                    {
                        // Passing IntPtr.Zero to LockWindowUpdate releases the lock taken above.
                        bool lockSucceeded = SaveDocumentIDEHelperDecorator.LockWindowUpdate(IntPtr.Zero);
                    }
                    catch (Exception)
                    {
                    }
                }

                // Releases the window and the remembered document in every path, including after
                // the return from the try block.
                MemoryUtil.ReleaseComObject(ref window);
                MemoryUtil.ReleaseComObject(ref txtDocument);
            }

            return null;
        }

        private static bool CanSaveDocument(string fileName)
        {
            IPackageService packageService =
                ServiceManager.Services.GetService(typeof(IPackageService)) as IPackageService;

            IAmbienceAddInService ambNervice =
                ServiceManager.Services.GetService(typeof(IAmbienceAddInService)) as IAmbienceAddInService;

            IVsTextManager vsTextManager =
                packageService.GetService(typeof(SVsTextManager)) as IVsTextManager;

            // Without a text manager service, the source-control check is skipped and the edit is
            // allowed.
            if (vsTextManager != null)
            {
                int nonEditable;
                int statusFlags;
                // The query goes further only when the call returns zero, the buffer is reported
                // non-editable and bit 256 of the status flags is set; otherwise the method ends
                // with true.
                if (vsTextManager.GetBufferSccStatus2(fileName, out nonEditable, out statusFlags) == 0
                    && nonEditable != 0 && (statusFlags & 256) == 256)
                {
                    IVsQueryEditQuerySave2 queryEditSaveService =
                        (IVsQueryEditQuerySave2)packageService.GetService(typeof(SVsQueryEditQuerySave));

                    string[] files = new string[] { fileName };
                    uint verdict;
                    uint moreInfo;
                    // Runs a query-edit for this single file with flag 64. A zero result together
                    // with a zero verdict permits the edit.
                    if (queryEditSaveService.QueryEditFiles(
                        64u, 1, files, null, null, out verdict, out moreInfo) == 0 && verdict == 0)
                    {
                        return true;
                    }

                    // When bit 0x20 of the extra info is set, the file's read-only attribute on
                    // disk decides. A read-only file blocks the edit, and a writable one falls
                    // through to true.
                    if ((moreInfo & 0x20) == 0x20)
                    {
                        if ((File.GetAttributes(fileName) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Win32 LockWindowUpdate stops drawing in the given window until it is called again with a
        /// zero handle.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "LockWindowUpdate")]
        public static extern bool LockWindowUpdate(IntPtr hWndLock);
    }
}
