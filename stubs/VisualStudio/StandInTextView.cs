// Stand-in for Visual Studio's text view (IVsTextView, supplied by the IDE) of the stand-in DTE's active document: the chain
// of command filters the packages add in front of the editor, and the editor at its end, which types a character
// (TYPECHAR of the standard editor commands, its VARIANT argument holding the character) at the caret.
// Only the members the packages call; the rest throw.
using System;
using System.Runtime.InteropServices;
using EnvDTE;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace VisualStudio.StandIn
{
    public class StandInTextView : IVsTextView, IOleCommandTarget
    {
        private static readonly Guid StandardEditorCommands = new Guid("1496A755-94DE-11D0-8C3F-00C04FC2AAE2");
        private const uint TypeCharCommand = 1;
        private const int NotSupported = -2147221248;
        private readonly StandInDte dte;
        private IOleCommandTarget first;

        public StandInTextView(StandInDte dte)
        {
            this.dte = dte;
            first = this;
        }

        /// <summary>Types the text at the caret, a character at a time, as keystrokes through the view's command chain.</summary>
        public void Type(string text)
        {
            Guid group = StandardEditorCommands;
            IntPtr variant = Marshal.AllocHGlobal(16);
            try
            {
                foreach (char key in text)
                {
                    Marshal.GetNativeVariantForObject((ushort)key, variant);
                    first.Exec(ref group, TypeCharCommand, 0, variant, IntPtr.Zero);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(variant);
            }
        }

        int IVsTextView.AddCommandFilter(IOleCommandTarget pNewCmdTarg, out IOleCommandTarget ppNextCmdTarg)
        {
            ppNextCmdTarg = first;
            first = pNewCmdTarg;
            return 0;
        }

        // The editor: a typed character goes in at the caret.
        int IOleCommandTarget.Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            if (pguidCmdGroup != StandardEditorCommands || nCmdID != TypeCharCommand)
            {
                return NotSupported;
            }
            ((TextSelection)dte.ActiveDocument.Selection).Insert(((char)(ushort)Marshal.GetObjectForNativeVariant(pvaIn)).ToString(), (int)vsInsertFlags.vsInsertFlagsCollapseToEnd);
            return 0;
        }

        int IOleCommandTarget.QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText) { return NotSupported; }
        int IVsTextView.RemoveCommandFilter(IOleCommandTarget pCmdTarg) { throw new NotSupportedException(); }
        int IVsTextView.Initialize(IVsTextLines pBuffer, IntPtr hwndParent, uint InitFlags, INITVIEW[] pInitView) { throw new NotSupportedException(); }
        int IVsTextView.CloseView() { throw new NotSupportedException(); }
        int IVsTextView.GetCaretPos(out int piLine, out int piColumn) { throw new NotSupportedException(); }
        int IVsTextView.SetCaretPos(int iLine, int iColumn) { throw new NotSupportedException(); }
        int IVsTextView.GetSelectionSpan(TextSpan[] pSpan) { throw new NotSupportedException(); }
        int IVsTextView.GetSelection(out int piAnchorLine, out int piAnchorCol, out int piEndLine, out int piEndCol) { throw new NotSupportedException(); }
        int IVsTextView.SetSelection(int iAnchorLine, int iAnchorCol, int iEndLine, int iEndCol) { throw new NotSupportedException(); }
        TextSelMode IVsTextView.GetSelectionMode() { throw new NotSupportedException(); }
        int IVsTextView.SetSelectionMode(TextSelMode iSelMode) { throw new NotSupportedException(); }
        int IVsTextView.ClearSelection(int fMoveToAnchor) { throw new NotSupportedException(); }
        int IVsTextView.CenterLines(int iTopLine, int iCount) { throw new NotSupportedException(); }
        int IVsTextView.GetSelectedText(out string pbstrText) { throw new NotSupportedException(); }
        int IVsTextView.GetSelectionDataObject(out Microsoft.VisualStudio.OLE.Interop.IDataObject ppIDataObject) { throw new NotSupportedException(); }
        int IVsTextView.GetTextStream(int iTopLine, int iTopCol, int iBottomLine, int iBottomCol, out string pbstrText) { throw new NotSupportedException(); }
        int IVsTextView.GetBuffer(out IVsTextLines ppBuffer) { throw new NotSupportedException(); }
        int IVsTextView.SetBuffer(IVsTextLines pBuffer) { throw new NotSupportedException(); }
        IntPtr IVsTextView.GetWindowHandle() { throw new NotSupportedException(); }
        int IVsTextView.GetScrollInfo(int iBar, out int piMinUnit, out int piMaxUnit, out int piVisibleUnits, out int piFirstVisibleUnit) { throw new NotSupportedException(); }
        int IVsTextView.SetScrollPosition(int iBar, int iFirstVisibleUnit) { throw new NotSupportedException(); }
        int IVsTextView.UpdateCompletionStatus(IVsCompletionSet pCompSet, uint dwFlags) { throw new NotSupportedException(); }
        int IVsTextView.UpdateTipWindow(IVsTipWindow pTipWindow, uint dwFlags) { throw new NotSupportedException(); }
        int IVsTextView.GetWordExtent(int iLine, int iCol, uint dwFlags, TextSpan[] pSpan) { throw new NotSupportedException(); }
        int IVsTextView.RestrictViewRange(int iMinLine, int iMaxLine, IVsViewRangeClient pClient) { throw new NotSupportedException(); }
        int IVsTextView.ReplaceTextOnLine(int iLine, int iStartCol, int iCharsToReplace, string pszNewText, int iNewLen) { throw new NotSupportedException(); }
        int IVsTextView.GetLineAndColumn(int iPos, out int piLine, out int piIndex) { throw new NotSupportedException(); }
        int IVsTextView.GetNearestPosition(int iLine, int iCol, out int piPos, out int piVirtualSpaces) { throw new NotSupportedException(); }
        int IVsTextView.UpdateViewFrameCaption() { throw new NotSupportedException(); }
        int IVsTextView.CenterColumns(int iLine, int iLeftCol, int iColCount) { throw new NotSupportedException(); }
        int IVsTextView.EnsureSpanVisible(TextSpan span) { throw new NotSupportedException(); }
        int IVsTextView.PositionCaretForEditing(int iLine, int cIndentLevels) { throw new NotSupportedException(); }
        int IVsTextView.GetPointOfLineColumn(int iLine, int iCol, POINT[] ppt) { throw new NotSupportedException(); }
        int IVsTextView.GetLineHeight(out int piLineHeight) { throw new NotSupportedException(); }
        int IVsTextView.HighlightMatchingBrace(uint dwFlags, uint cSpans, TextSpan[] rgBaseSpans) { throw new NotSupportedException(); }
        int IVsTextView.SendExplicitFocus() { throw new NotSupportedException(); }
        int IVsTextView.SetTopLine(int iBaseLine) { throw new NotSupportedException(); }
    }
}
