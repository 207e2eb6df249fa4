/*
 * Watches the Visual Studio text manager and adds a command filter to each text view it registers.
 * The filter picks out typed '/' and apostrophe characters and passes them to ProcessKeyStroke.
 * That method checks whether the caret follows a line holding only the language's comment marker,
 * with no comment line below it. If so, and if the TripleSlashShortcut property allows it, it runs
 * the DocumentThisCommand rule from CommentRuleService inside one undo context. AdviseEvents must
 * run before views are registered, and UnadviseEvents disconnects using the cookie AdviseEvents
 * stored.
 */
using System;
using System.Runtime.InteropServices;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Win32;

namespace DocComments
{
    /// <summary>
    /// This class handles events related to the text manager.
    /// </summary>
    internal class TripleSlashCommentListener : IVsTextManagerEvents
    {
        private const uint NoCookie = 0;

        /// <summary>
        /// Connection-point cookie from Advise. Zero means not connected, and UnadviseEvents only
        /// disconnects when it is nonzero.
        /// </summary>
        private uint cookie;

        /// <summary>
        /// Shared instance returned by GetInstance. The public constructor still allows other
        /// instances, each with its own cookie.
        /// </summary>
        private static TripleSlashCommentListener instance =
        new TripleSlashCommentListener();

        #region Constructors

        public TripleSlashCommentListener()
        {
        }

        #endregion

        #region Methods

        public static TripleSlashCommentListener GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// Gets the text manager through IPackageService, finds its IVsTextManagerEvents connection
        /// point and advises this object. If any service, the container or the point is missing, it
        /// returns with the cookie left at zero. Exceptions go to the generic handler instead of
        /// reaching the caller. A second call replaces the stored cookie.
        /// </summary>
        public void AdviseEvents()
        {
            try
            {
                cookie = 0;
                IPackageService packageService = 
                ServiceManager.Services.GetService(typeof(IPackageService)) 
                as IPackageService;

                if (packageService != null)
                {
                    IVsTextManager textManager = 
                    packageService.GetService(typeof(SVsTextManager)) 
                    as IVsTextManager;

                    if (textManager != null)
                    {
                        cookie = 0;
                        IConnectionPointContainer connectionPointContainer =
                            textManager as IConnectionPointContainer;

                        if (connectionPointContainer == null)
                        {
                            return;
                        }

                        // The event interface's GUID selects which connection point the container
                        // returns.
                        Guid riid = typeof(IVsTextManagerEvents).GUID;
                        IConnectionPoint connectionPoint = null;
                        connectionPointContainer.FindConnectionPoint(
                            ref riid, out connectionPoint);

                        if (connectionPoint != null)
                        {
                            connectionPoint.Advise(this, out cookie);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.GenericExceptionHandler(ex);
            }
        }
        /// <summary>
        /// Repeats the lookup from AdviseEvents and disconnects with the stored cookie. Nothing
        /// happens while the cookie is zero, so a second call after a successful one does nothing.
        /// </summary>
        public void UnadviseEvents()
        {
            try
            {
                if (cookie != 0)
                {
                    IPackageService packageService =
                    ServiceManager.Services.GetService(typeof(IPackageService))
                    as IPackageService;

                    if (packageService != null)
                    {
                        IVsTextManager textManager =
                        packageService.GetService(typeof(SVsTextManager)) as
                        IVsTextManager;

                        if (textManager != null)
                        {
                            IConnectionPointContainer connectionPointContainer =
                                textManager as IConnectionPointContainer;

                            if (connectionPointContainer == null)
                            {
                                return;
                            }

                            Guid riid = typeof(IVsTextManagerEvents).GUID;
                            IConnectionPoint connectionPoint = null;
                            connectionPointContainer.FindConnectionPoint(
                            ref riid, out connectionPoint);

                             if (connectionPoint != null)
                             {
                                 connectionPoint.Unadvise(cookie);
                             }
                         }
                     }

                    // Reset even when the package service or text manager could not be found. The
                    // early return for a missing container skips this, so the cookie stays set in
                    // that case.
                    cookie = 0;
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.GenericExceptionHandler(ex);
            }
        }

        #endregion

        #region IVsTextManagerEvents Members

        /// <summary>
        /// The listener only acts on view registration; this handler and the other empty ones only
        /// satisfy the interface.
        /// </summary>
        void IVsTextManagerEvents.OnRegisterMarkerType(int iMarkerType)
        {

        }
        /// <summary>
        /// AddCommandFilter puts the new filter at the head of the view's command chain and returns
        /// the previous head. The filter forwards to that target, so unhandled commands still reach
        /// the editor.
        /// </summary>
        void IVsTextManagerEvents.OnRegisterView(
        IVsTextView textView)
        {
            CommandFilter commandFilter = 
            new CommandFilter();

            IOleCommandTarget nextCommandTarget;
            Int32 result = textView.AddCommandFilter(commandFilter, 
            out nextCommandTarget);

            commandFilter.NextCommandTarget = 
            nextCommandTarget;
        }
        void IVsTextManagerEvents.OnUnregisterView(
        IVsTextView textView)
        {

        }
        void IVsTextManagerEvents.OnUserPreferencesChanged(
        VIEWPREFERENCES[] viewPreferences,
        FRAMEPREFERENCES[] framePreferences,
        LANGPREFERENCES[] languagePreferences,
        FONTCOLORPREFERENCES[] colorPreferences)
        {

        }
        /// <summary>
        /// Reads the typed character from the command's VARIANT argument.
        /// </summary>
        private static char GetCharFromPointer(IntPtr pointer)
        {
            // The VARIANT carries the character as an unsigned 16-bit value. An unboxing cast must
            // match the boxed type exactly, so it is unboxed as ushort and then converted to char.
            return (char)(ushort)Marshal.GetObjectForNativeVariant(pointer);
        }
        /// <summary>
        /// Returns true only when documentation was generated, which makes the filter swallow the
        /// keystroke; false lets the character be typed. In C#, with the caret after a line "
        /// //" that has code below it, typing '/' passes every check: the text before the caret is
        /// "//", the next line is not a comment, and the key matches the marker.
        /// </summary>
        private static bool ProcessKeyStroke(char key)
        {
            AmbienceAddInService settings = 
            ServiceManager.Services.GetService(
            typeof(AmbienceAddInService)) as AmbienceAddInService;

            DTE2 application = settings.ApplicationObject;            
            if (application != null)
            {
                TextSelection selection = GetTextSelection();

                if (selection != null)
                {                    
                    EditPoint startPoint = selection.TopPoint.CreateEditPoint();
                    EditPoint endPoint =
                    selection.BottomPoint.CreateEditPoint();

                    // At the start of a line there is nothing before the caret that could form a
                    // marker.
                    if (!startPoint.AtStartOfLine)
                    {
                        EditPoint lineStart = startPoint.CreateEditPoint();
                        lineStart.StartOfLine();
                        string textBeforeCursor = 
                        lineStart.GetText(startPoint).Trim();
                        
                        // A blank prefix or a lone '/' means the marker is not complete yet. So
                        // the first and second slash of "//" are typed normally, and only the
                        // third can trigger.
                        if (string.IsNullOrEmpty(textBeforeCursor) ||
                        textBeforeCursor == "/")
                        {
                            return false;
                        }

                        // GetLines(n, n + 1) returns only line n, the caret's line.
                        string line = startPoint.GetLines(
                        startPoint.Line, startPoint.Line + 1);

                        string lineTrimmed = line.Trim();                        
                        if (!string.IsNullOrEmpty(lineTrimmed))
                        {
                            // Any language other than C#, C/C++ and Basic leaves the marker empty.
                            // A nonempty trimmed line can never equal it, so those documents fall
                            // through to return false.
                            string commentStart = string.Empty;                            
                            switch (application.ActiveDocument.Language)
                            {
                                case "CSharp":
                                case "C/C++":
                                    commentStart = "//";
                                    break;
                                case "Basic":
                                    commentStart = "''";
                                    break;
                            }

                            // A marker on the first line of the document is never handled.
                            if (startPoint.Line > 1)
                            {
                                if (lineTrimmed == commentStart)
                                {
                                    // If the line below already starts with the marker, a comment
                                    // continues there and nothing is generated.
                                    if (!GetNextLine(startPoint).Trim().StartsWith(
                                    commentStart))
                                    {
                                        // C# and C/C++ react only to '/', and Basic only to an
                                        // apostrophe. Exec already lets only these two keys
                                        // through, so this rejects the mismatched one, such as an
                                        // apostrophe after "//".
                                        if (commentStart == "//")
                                        {
                                            if (key != '/')
                                            {
                                                return false;
                                            }
                                        }
                                        else if (commentStart == "''")
                                        {
                                            if (key != '\'')
                                            {
                                                return false;
                                            }
                                        }

                                        IPropertyService propertyService 
                                        = ServiceManager.Services.GetService(
                                        typeof(IPropertyService)) as 
                                        IPropertyService;

                                        // With no property service registered, the check is
                                        // skipped and the shortcut stays on.
                                        if (propertyService != null)
                                        {
                                            if (!propertyService.GetProperty(
                                            "TripleSlashShortcut", true))
                                            {
                                                return false;
                                            }
                                        }
                                        
                                        // Stays false when no rule service is registered, so the
                                        // key is then typed normally.
                                        bool handled = false;
                                        
                                        CommentRuleService commentRuleService = 
                                        ServiceManager.Services.GetService(
                                        typeof(CommentRuleService)) as CommentRuleService;

                                        if (commentRuleService != null)
                                        {
                                            // The caret is moved before CanDocument is checked.
                                            // That is why the else branch below moves the
                                            // selection back to startPoint when no documentation
                                            // can be made.
                                            CreateUndoActionOpenOnce(
                                            application, selection, startPoint);                                            

                                            DocumentThisCommand documentThisCommand =
                                            commentRuleService.FindRule(8194) 
                                            as DocumentThisCommand;

                                            if (documentThisCommand != null &&
                                            documentThisCommand.CanDocument())
                                            {
                                                // Placed at the end of the line above. ReplaceText
                                                // then replaces everything up to the caret with the
                                                // caret line's leading whitespace. That span holds
                                                // the line break, the indentation and the marker, so
                                                // the typed marker is removed.
                                                EditPoint lineAbove =
                                                startPoint.CreateEditPoint();

                                                lineAbove.LineUp(1);
                                                lineAbove.EndOfLine();

                                                string text = 
                                                GetCommentPrefix(line);
                                            
                                                // An undo context is opened and closed here only if
                                                // none is already open. A context opened by someone
                                                // else is never closed here, and the edit and the
                                                // generated comment undo as one step.
                                                bool openUndo = 
                                                application.UndoContext != null &&
                                                application.UndoContext.IsOpen;

                                                if (!openUndo)
                                                {
                                                    if (application.UndoContext
                                                    != null)
                                                    {
                                                        application.
                                                        UndoContext.Open(
                                                        "GhostDoc Action: " +
                                                        "Document This", 
                                                        false);
                                                    }
                                                }

                                                // A COM failure while removing the marker is ignored
                                                // so that the rule still runs.
                                                try
                                                {                                                
                                                    lineAbove.ReplaceText(
                                                    startPoint, text, 0);
                                                }
                                                catch (COMException)
                                                {
                                                }
                                                // The rule is executed without input or output
                                                // arguments.
                                                documentThisCommand.Execute(
                                                IntPtr.Zero, IntPtr.Zero);

                                                if (!openUndo)
                                                {
                                                    if (application.UndoContext 
                                                    != null)
                                                    {
                                                        if (application.
                                                        UndoContext.IsOpen)
                                                        {
                                                            application.
                                                            UndoContext.Close();
                                                        }
                                                    }
                                                }

                                                handled = true;
                                            }
                                            else
                                            {
                                                (application.ActiveDocument.Selection 
                                                as TextSelection).MoveToPoint(
                                                startPoint, false);
                                            }
                                        }

                                        // True makes Exec return S_OK without forwarding, so the
                                        // typed character is never inserted.
                                        return handled;                                        
                                    }
                                }
                            }                            
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Moves the caret down from startPoint, past blank lines, to the first non-blank line
        /// below. For example, with "    public void M()" below a blank line, the caret lands at
        /// offset 6, just after 'p'. For "    }" it stays at offset 5, before the brace, because
        /// the line is only one character longer than its indentation.
        /// </summary>
        private static void CreateUndoActionOpenOnce(
        _DTE application, TextSelection selection, 
        EditPoint startPoint)
        {
            EditPoint startPointNew = selection.TopPoint.CreateEditPoint();
            EditPoint endPointNew = selection.BottomPoint.CreateEditPoint();
            // Moved to the end of the document so that it bounds the loop.
            endPointNew.EndOfDocument();

            try
            {
                startPointNew.MoveToPoint(startPoint);
                string nextLine = null;

                while (startPointNew.Line <= endPointNew.Line)
                {
                    nextLine = GetNextLine(startPointNew);

                    if (!string.IsNullOrEmpty(nextLine.Trim()))
                    {
                        break;
                    }

                    int currentLine = startPointNew.Line;
                    startPointNew.LineDown(1);
                    // LineDown on the last line does not move the point, so an unchanged line
                    // number ends the loop.
                    if (startPointNew.Line == currentLine)
                    {
                        break;
                    }
                }

                string trimmedLine = GetCommentPrefix(nextLine);

                // Offsets are 1-based, so prefix length plus one is the first character after the
                // indentation.
                startPointNew.MoveToLineAndOffset(
                startPointNew.Line + 1,
                trimmedLine.Length + 1);

                // Any exception while moving is discarded. The selection is only moved at the end,
                // so on failure the caret stays where it was.
                if (startPointNew.LineLength > trimmedLine.Length + 1)
                {
                    startPointNew.CharRight(1);
                }

                 (application.ActiveDocument.Selection as TextSelection).
                 MoveToPoint(startPointNew, false);
            }
            catch (Exception)
            {

            }
            finally
            {
                // Both COM edit points are released whether or not the moves succeeded.
                MemoryUtil.ReleaseComObject<EditPoint>(
                ref startPointNew);

                MemoryUtil.ReleaseComObject<EditPoint>(
                ref endPointNew);
            }
        }

        /// <summary>
        /// Returns the leading run of spaces, tabs, CR and LF characters. For example, "\t  // x"
        /// gives "\t  ", and an empty line or one starting with text gives an empty string.
        /// </summary>
        private static string GetCommentPrefix(string line)
        {
            int i = 0;
            while (i < line.Length && CharIsSpaceOrTabOrNewline(line[i]))
            {
                i++;
            }
            return line.Substring(0, i);
        }

        private static bool CharIsSpaceOrTabOrNewline(char c)
        {
            if (c == ' ' || c == '\t' || c == '\r' || c == '\n')
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Returns an empty string for a null point or for the first line; otherwise it returns the
        /// text of the line above.
        /// </summary>
        private static string GetPreviousLine(EditPoint point)
        {
            if (point == null)
            {
                return string.Empty;
            }
            if (point.Line <= 1)
            {
                return string.Empty;
            }
            return point.GetLines(point.Line - 1, point.Line);
        }

        /// <summary>
        /// Returns the text of the line after the point. Any exception, such as reading past the
        /// last line, gives an empty string, which callers treat as blank.
        /// </summary>
        private static string GetNextLine(EditPoint point)
        {
            try
            {
                return point.GetLines(point.Line + 1, point.Line + 2);
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// One instance per registered view, sitting ahead of the view's earlier command targets.
        /// </summary>
        private sealed class CommandFilter : IOleCommandTarget
        {
            private IOleCommandTarget nextCommandTarget;

            #region Properties

            public IOleCommandTarget NextCommandTarget
            {
                get
                {
                    return nextCommandTarget;
                }
                set
                {
                    nextCommandTarget = value;
                }
            }

            #endregion

            #region IOleCommandTarget Members

            int IOleCommandTarget.QueryStatus(ref Guid pguidCmdGroup,
            uint commandCount, OLECMD[] commands, IntPtr pCmdText)
            {
                // Status queries pass through unchanged, so the filter never alters command
                // availability.
                return NextCommandTarget.QueryStatus(ref pguidCmdGroup,
                commandCount, commands, pCmdText);
            }

            /// <summary>
            /// Only TYPECHAR in the VSStd2K group with '/' or an apostrophe is examined. Any
            /// exception from that path is swallowed, so a failure falls back to forwarding the
            /// command and normal typing.
            /// </summary>
            int IOleCommandTarget.Exec(ref Guid pguidCmdGroup,
            uint commandId, uint executeInformation, IntPtr pInput,
            IntPtr pOutput)
            {
                bool handled = false;

                try
                {
                    if (pguidCmdGroup == VSConstants.VSStd2K)
                    {
                        switch (commandId)
                        { 
                            case (uint)VSConstants.VSStd2KCmdID.TYPECHAR:
                                char key = GetCharFromPointer(pInput);
                                if (key == '/' || key == '\'')
                                {
                                    if (TripleSlashCommentListener.ProcessKeyStroke(key))
                                    {
                                        handled = true;
                                    }
                                }                                
                                break;
                        }
                    }
                }
                catch
                { 
                }

                if (handled)
                {
                    return VSConstants.S_OK;
                }

                // Commands the filter did not handle go on to the rest of the chain.
                return NextCommandTarget.Exec(ref pguidCmdGroup, commandId,
                executeInformation, pInput, pOutput);
            }

            #endregion
        }

        /// <summary>
        /// Returns the active document's selection. It returns null when there is no active
        /// document, when reading ActiveDocument throws, or when the selection is not a
        /// TextSelection.
        /// </summary>
        private static TextSelection GetTextSelection()
        {
            Document doc = null;
            AmbienceAddInService settings = 
            ServiceManager.Services.GetService(typeof(AmbienceAddInService)) 
            as AmbienceAddInService;

            DTE2 application = settings.ApplicationObject;

            Window window = application.ActiveWindow;
            try
            {
                doc = application.ActiveDocument as Document;
            }
            catch
            { 
            }
            if (doc == null)
            {
                return null;
            }
            return doc.Selection as TextSelection;
        }
        #endregion
    }
}
