// Stand-in for Visual Studio's UI shell (IVsUIShell, SVsUIShell, supplied by the IDE), as a document window's pane finds
// it: the wait cursor. Only the members the packages call; the rest throw.
using System;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell.Interop;

namespace VisualStudio.StandIn
{
    public class StandInUIShell : IVsUIShell
    {
        int IVsUIShell.GetToolWindowEnum(out IEnumWindowFrames ppenum) { throw new NotSupportedException(); }
        int IVsUIShell.GetDocumentWindowEnum(out IEnumWindowFrames ppenum) { throw new NotSupportedException(); }
        int IVsUIShell.FindToolWindow(uint grfFTW, ref Guid rguidPersistenceSlot, out IVsWindowFrame ppWindowFrame) { throw new NotSupportedException(); }
        int IVsUIShell.CreateToolWindow(uint grfCTW, uint dwToolWindowId, object punkTool, ref Guid rclsidTool, ref Guid rguidPersistenceSlot, ref Guid rguidAutoActivate, Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp, string pszCaption, int[] pfDefaultPosition, out IVsWindowFrame ppWindowFrame) { throw new NotSupportedException(); }
        int IVsUIShell.CreateDocumentWindow(uint grfCDW, string pszMkDocument, IVsUIHierarchy pUIH, uint itemid, IntPtr punkDocView, IntPtr punkDocData, ref Guid rguidEditorType, string pszPhysicalView, ref Guid rguidCmdUI, Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp, string pszOwnerCaption, string pszEditorCaption, int[] pfDefaultPosition, out IVsWindowFrame ppWindowFrame) { throw new NotSupportedException(); }
        int IVsUIShell.SetErrorInfo(int hr, string pszDescription, uint dwReserved, string pszHelpKeyword, string pszSource) { throw new NotSupportedException(); }
        int IVsUIShell.ReportErrorInfo(int hr) { throw new NotSupportedException(); }
        int IVsUIShell.GetDialogOwnerHwnd(out IntPtr phwnd) { throw new NotSupportedException(); }
        int IVsUIShell.EnableModeless(int fEnable) { throw new NotSupportedException(); }
        int IVsUIShell.SaveDocDataToFile(VSSAVEFLAGS grfSave, object pPersistFile, string pszUntitledPath, out string pbstrDocumentNew, out int pfCanceled) { throw new NotSupportedException(); }
        int IVsUIShell.SetupToolbar(IntPtr hwnd, IVsToolWindowToolbar ptwt, out IVsToolWindowToolbarHost pptwth) { throw new NotSupportedException(); }
        int IVsUIShell.SetForegroundWindow() { throw new NotSupportedException(); }
        int IVsUIShell.TranslateAcceleratorAsACmd(Microsoft.VisualStudio.OLE.Interop.MSG[] pMsg) { throw new NotSupportedException(); }
        int IVsUIShell.UpdateCommandUI(int fImmediateUpdate) { throw new NotSupportedException(); }
        int IVsUIShell.UpdateDocDataIsDirtyFeedback(uint docCookie, int fDirty) { throw new NotSupportedException(); }
        int IVsUIShell.RefreshPropertyBrowser(int dispid) { throw new NotSupportedException(); }
        int IVsUIShell.SetWaitCursor()
        {
            Cursor.Current = Cursors.WaitCursor;
            return 0;
        }
        int IVsUIShell.PostExecCommand(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, ref object pvaIn) { throw new NotSupportedException(); }
        int IVsUIShell.ShowContextMenu(uint dwCompRole, ref Guid rclsidActive, int nMenuId, POINTS[] pos, Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget pCmdTrgtActive) { throw new NotSupportedException(); }
        int IVsUIShell.ShowMessageBox(uint dwCompRole, ref Guid rclsidComp, string pszTitle, string pszText, string pszHelpFile, uint dwHelpContextID, OLEMSGBUTTON msgbtn, OLEMSGDEFBUTTON msgdefbtn, OLEMSGICON msgicon, int fSysAlert, out int pnResult) { throw new NotSupportedException(); }
        int IVsUIShell.SetMRUComboText(ref Guid pguidCmdGroup, uint dwCmdID, string lpszText, int fAddToList) { throw new NotSupportedException(); }
        int IVsUIShell.SetToolbarVisibleInFullScreen(Guid[] pguidCmdGroup, uint dwToolbarId, int fVisibleInFullScreen) { throw new NotSupportedException(); }
        int IVsUIShell.FindToolWindowEx(uint grfFTW, ref Guid rguidPersistenceSlot, uint dwToolWinId, out IVsWindowFrame ppWindowFrame) { throw new NotSupportedException(); }
        int IVsUIShell.GetAppName(out string pbstrAppName) { throw new NotSupportedException(); }
        int IVsUIShell.GetVSSysColor(VSSYSCOLOR dwSysColIndex, out uint pdwRGBval) { throw new NotSupportedException(); }
        int IVsUIShell.SetMRUComboTextW(Guid[] pguidCmdGroup, uint dwCmdID, string pwszText, int fAddToList) { throw new NotSupportedException(); }
        int IVsUIShell.PostSetFocusMenuCommand(ref Guid pguidCmdGroup, uint nCmdID) { throw new NotSupportedException(); }
        int IVsUIShell.GetCurrentBFNavigationItem(out IVsWindowFrame ppWindowFrame, out string pbstrData, out object ppunk) { throw new NotSupportedException(); }
        int IVsUIShell.AddNewBFNavigationItem(IVsWindowFrame pWindowFrame, string bstrData, object punk, int fReplaceCurrent) { throw new NotSupportedException(); }
        int IVsUIShell.OnModeChange(DBGMODE dbgmodeNew) { throw new NotSupportedException(); }
        int IVsUIShell.GetErrorInfo(out string pbstrErrText) { throw new NotSupportedException(); }
        int IVsUIShell.GetOpenFileNameViaDlg(VSOPENFILENAMEW[] pOpenFileName) { throw new NotSupportedException(); }
        int IVsUIShell.GetSaveFileNameViaDlg(VSSAVEFILENAMEW[] pSaveFileName) { throw new NotSupportedException(); }
        int IVsUIShell.GetDirectoryViaBrowseDlg(VSBROWSEINFOW[] pBrowse) { throw new NotSupportedException(); }
        int IVsUIShell.CenterDialogOnWindow(IntPtr hwndDialog, IntPtr hwndParent) { throw new NotSupportedException(); }
        int IVsUIShell.GetPreviousBFNavigationItem(out IVsWindowFrame ppWindowFrame, out string pbstrData, out object ppunk) { throw new NotSupportedException(); }
        int IVsUIShell.GetNextBFNavigationItem(out IVsWindowFrame ppWindowFrame, out string pbstrData, out object ppunk) { throw new NotSupportedException(); }
        int IVsUIShell.GetURLViaDlg(string pszDlgTitle, string pszStaticLabel, string pszHelpTopic, out string pbstrURL) { throw new NotSupportedException(); }
        int IVsUIShell.RemoveAdjacentBFNavigationItem(RemoveBFDirection rdDir) { throw new NotSupportedException(); }
        int IVsUIShell.RemoveCurrentNavigationDupes(RemoveBFDirection rdDir) { throw new NotSupportedException(); }
    }
}
