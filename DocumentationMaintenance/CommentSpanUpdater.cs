/*
 * Deletes a documentation comment's text from the editor buffer of an open project file and can
 * reparse the file afterward. The caller supplies the comment as a SnapshotSpan. UpdateDocument
 * carries on only when the file has an open TextDocument. It then moves the span onto the view's
 * current snapshot, widens it over the line's leading indentation and line break when the comment
 * stands alone, and deletes it. Other private helpers work through EnvDTE EditPoints from the
 * ambience service to shift a line/column position, measure a region's indentation and extent, and
 * pick a language-specific tab size, releasing each COM edit point in a finally block.
 */
using System;
using System.Windows.Forms;
using Microsoft.VisualStudio.Text.Editor;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Win32;
using TalreLio.Refactoring.Utils;
using EnvDTE;
using TalreLio.Core.Services;
using Microsoft.VisualStudio.Text.Formatting;
using Microsoft.VisualStudio.Text;
using System.Globalization;
using System.IO;
using Constants = TalreLio.Core.Constants;

namespace DocumentationMaintenance
{
    internal class CommentSpanUpdater : IDisposable
    {
        #region Fields

        /// <summary>
        /// Tab width returned when the ambience service is unavailable, and passed to that service
        /// as its fallback.
        /// </summary>
        private const int DefaultTabSize = 4;

        private object _codeElement;

        private IProjectFile _projectFile;

        /// <summary>
        /// Reassigned during an update as it is translated to newer snapshots and widened to whole
        /// lines, so after UpdateDocument it no longer holds the span given to the constructor.
        /// </summary>
        private SnapshotSpan _commentSpan;

        #endregion Fields

        #region Constructors

        public CommentSpanUpdater(object codeElement, IProjectFile projectFile, SnapshotSpan commentSpan)
        {
            _projectFile = projectFile;
            _codeElement = codeElement;
            _commentSpan = commentSpan;
        }

        #endregion Constructors

        #region Public methods

        /// <summary>
        /// Starts with handled set to false and does not read its final value.
        /// </summary>
        public void UpdateDocument(bool reparse)
        {
            bool handled = false;
            UpdateTextDocument(reparse, ref handled);
        }

        #endregion Public methods

        #region Private methods

        private void UpdateTextDocument(bool reparse, ref bool handled)
        {
            // When this yields null, nothing is deleted and no reparse happens.
            TextDocument textDocument = SaveDocumentIDEHelperDecorator.GetOpenedTextDocument(_projectFile);
            if (textDocument != null)
            {
                UpdateTextDocument(reparse, textDocument, ref handled);
                // The reparse runs after the delete, so the parser reads the text without the
                // comment.
                if (reparse)
                {
                    ReparseFile(_projectFile);
                }
            }
        }

        private void UpdateTextDocument(bool reparse, TextDocument textDocument, ref bool handled)
        {
            // The deletion goes through this view's buffer, not through textDocument, so the span
            // must refer to the view's snapshot.
            IWpfTextView textView = TextViewUtilities.GetTextView(
                _projectFile);
            // A span captured on an older snapshot is mapped forward; EdgeInclusive makes text
            // inserted at either edge since then part of the span.
            if (_commentSpan.Snapshot != textView.TextSnapshot)
            {
                _commentSpan
                  = _commentSpan.TranslateTo(
                        textView.TextSnapshot, SpanTrackingMode.EdgeInclusive);
            }
            if (textView.TextSnapshot == _commentSpan.Snapshot)
            {
                // When only whitespace precedes the comment on its line, the start moves back to
                // the line start so the indentation goes too; for "    /// x" the start moves from
                // column 4 to column 0.
                if (!TextViewUtilities.HasNonWhitespaceBefore(_commentSpan.Start))
                {
                    _commentSpan
                      = new SnapshotSpan(TextViewUtilities.GetContainingLineStart(_commentSpan.Start), _commentSpan.End);
                }
                // When only whitespace follows, the end extends to the next line's start, so the
                // line break is removed and no blank line remains.
                if (!TextViewUtilities.HasNonWhitespaceAfter(_commentSpan.End))
                {
                    _commentSpan
                      = new SnapshotSpan(_commentSpan.Start, TextViewUtilities.GetNextLineStart(_commentSpan.End));
                }
                textView.TextBuffer.Delete(_commentSpan.Span);
            }
        }

        /// <summary>
        /// Works on 1-based DTE positions passed by ref. When the text between the two points trims
        /// to empty and the line is above the document's last line, the position becomes column 1
        /// of the next line, for example (12, 30) becomes (13, 1). On the last line it is left
        /// unchanged.
        /// </summary>
        private void UpdateEndLineColumn(ref int line, ref int column)
        {
            IAmbienceAddInService ambienceService
              = (IAmbienceAddInService)
                ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
            if (ambienceService != null)
            {
                TextDocument textDocument = ambienceService.GetTextDocument(_projectFile);
                if (textDocument != null)
                {
                    EditPoint startPoint = null;
                    EditPoint endPoint = null;
                    EditPoint referencePoint = null;
                    try
                    {
                        startPoint = textDocument.CreateEditPoint(null);
                        endPoint = textDocument.CreateEditPoint(null);
                        referencePoint = textDocument.CreateEditPoint(null);
                        // A point at the end of the document supplies the last line number that
                        // bounds the move.
                        referencePoint.EndOfDocument();
                        startPoint.MoveToLineAndOffset(line, column);
                        endPoint.MoveToLineAndOffset(line, column);
                        if (string.IsNullOrEmpty(startPoint.GetText(endPoint).Trim()))
                        {
                            if (endPoint.Line < referencePoint.Line)
                            {
                                line += 1;
                                column = 1;
                            }
                        }
                    }
                    catch (Exception exceptionX)
                    {
                        // On failure the error is logged and line and column keep whatever values
                        // they held at that point.
                        UnhandledExceptionManager.LogExceptionHandler("UpdateEndLineColumn", exceptionX);
                        return;
                    }
                    finally
                    {
                        // The finally block runs even on the early return from the catch, so all
                        // three edit points are released on every path.
                        MemoryUtil.ReleaseComObject<EditPoint>(ref referencePoint);
                        MemoryUtil.ReleaseComObject<EditPoint>(ref startPoint);
                        MemoryUtil.ReleaseComObject<EditPoint>(ref endPoint);
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites the region's columns and offsets from the document text. StartColumn is the
        /// count of leading whitespace characters on StartLine, and StartOffset is that line's
        /// absolute start plus this count. EndColumn and EndOffset mark the end of EndLine. For a
        /// start line "    // a", StartColumn becomes 4.
        /// </summary>
        private void UpdateExistingCommentsRegion(IRegion region)
        {
            IAmbienceAddInService ambienceService
              = (IAmbienceAddInService)
                ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
            if (ambienceService != null)
            {
                TextDocument textDocument = ambienceService.GetTextDocument(_projectFile);
                if (textDocument != null)
                {
                    EditPoint startPoint = null;
                    EditPoint endPoint = null;
                    try
                    {
                        startPoint = textDocument.CreateEditPoint(null);
                        endPoint = textDocument.CreateEditPoint(null);
                        startPoint.MoveToLineAndOffset(region.StartLine, 1);
                        endPoint.MoveToPoint(startPoint);
                        endPoint.EndOfLine();
                        string lineText = startPoint.GetText(endPoint);
                        // Counted in characters, so a tab adds one here whatever the tab size.
                        int startColumn = GetLeadingWhitespace(lineText).Length;
                        region.StartColumn = startColumn;
                        region.StartOffset = startPoint.AbsoluteCharOffset
                          + startColumn;
                        endPoint.MoveToLineAndOffset(region.EndLine, 1);
                        endPoint.EndOfLine();
                        // The end point sits after EndOfLine, so this is the column just past the
                        // last character of EndLine.
                        region.EndColumn = endPoint.LineCharOffset;
                        region.EndOffset = endPoint.AbsoluteCharOffset;
                    }
                    catch (Exception exceptionX)
                    {
                        UnhandledExceptionManager.LogExceptionHandler("UpdateExistingCommentsRegion", exceptionX);
                        return;
                    }
                    finally
                    {
                        MemoryUtil.ReleaseComObject<EditPoint>(ref startPoint);
                        MemoryUtil.ReleaseComObject<EditPoint>(ref endPoint);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the prefix made of characters that IsWhitespace accepts: "" when the text is
        /// empty or starts with another character, and the whole text when it is all whitespace.
        /// For "\t  x" it returns "\t  ".
        /// </summary>
        private string GetLeadingWhitespace(string text)
        {
            int index = 0;
            while (index < text.Length && IsWhitespace(
                text[index]))
            {
                index++;
            }
            return text.Substring(0, index);
        }

        /// <summary>
        /// Maps the file extension to a language key for the ambience service. ".js" picks one of
        /// three keys by comparing Constants.Version with "9.0" and "10.0". The listed markup
        /// extensions map to "HTML", and every other extension keeps "AllLanguages". Without the
        /// service the result is DefaultTabSize.
        /// </summary>
        private int GetTabSize()
        {
            int tabSize = DefaultTabSize;
            string language = "AllLanguages";
            // GetExtension includes the leading dot, and lower-casing lets ".JS" or ".Aspx" match
            // the cases below.
            string extension = Path.GetExtension(_projectFile.FullName).ToLower(CultureInfo.CurrentCulture);
            switch (extension)
            {
                case ".js":
                    if (string.Equals(Constants.Version, "9.0"))
                    {
                        language = "HTML";
                    }
                    else if (string.Equals(Constants.Version, "10.0"))
                    {
                        language = "JScript";
                    }
                    else
                    {
                        language = "JavaScript";
                    }
                    break;
                case ".asp":
                case ".aspx":
                case ".ascx":
                case ".asax":
                case ".asmx":
                case ".ashx":
                case ".cshtml":
                case ".htm":
                case ".html":
                    language = "HTML";
                    break;
            }
            IAmbienceAddInService ambienceService
              = (IAmbienceAddInService)
                ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
            if (ambienceService != null)
            {
                tabSize = ambienceService.GetTabSize(DefaultTabSize, language);
            }
            return tabSize;
        }

        /// <summary>
        /// Only these four characters count; other Unicode spaces end the leading-whitespace
        /// prefix.
        /// </summary>
        private static bool IsWhitespace(char character)
        {
            switch (character)
            {
                case ' ':
                case '\t':
                case '\n':
                case '\r':
                    return true;
                default: return false;
            }
        }

        /// <summary>
        /// Turns on logging to the output window before parsing, and the flag stays set afterward.
        /// A ParserException goes to the handled-exception service, and any other exception
        /// propagates to UpdateDocument's caller.
        /// </summary>
        private void ReparseFile(IProjectFile projectFile)
        {
            try
            {
                IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                UnhandledExceptionManager.IsLogToOutputWindow = true;
                parserService.ParseFile(projectFile);
            }
            catch (ParserException parserException)
            {
                IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                handledExceptionService.HandledExceptionHandler(parserException);
            }
        }

        #endregion Private methods

        #region IDisposable Members

        /// <summary>
        /// Only the reference fields are cleared; _commentSpan is a struct and keeps its value.
        /// </summary>
        public void Dispose()
        {
            _codeElement = null;
            _projectFile = null;
        }

        #endregion IDisposable Members
    }
}
