// Stand-in for Visual Studio's text manager (IVsTextManager, SVsTextManager, supplied by the IDE): the ids of the
// marker types the packages register, one per marker GUID for the session, numbered after the editor's own types.
// Only the members the packages call; the rest throw.
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.TextManager.Interop;

namespace VisualStudio.StandIn
{
    public partial class StandInTextManager : IVsTextManager, SVsTextManager
    {
        private const int FirstCustomMarkerType = 100;
        private readonly Dictionary<Guid, int> markerTypes = new Dictionary<Guid, int>();

        int IVsTextManager.RegisterView(IVsTextView pView, IVsTextBuffer pBuffer) { throw new NotSupportedException(); }
        int IVsTextManager.UnregisterView(IVsTextView pView) { throw new NotSupportedException(); }
        int IVsTextManager.EnumViews(IVsTextBuffer pBuffer, out IVsEnumTextViews ppEnum) { throw new NotSupportedException(); }
        int IVsTextManager.CreateSelectionAction(IVsTextBuffer pBuffer, out IVsTextSelectionAction ppAction) { throw new NotSupportedException(); }
        int IVsTextManager.MapFilenameToLanguageSID(string pszFileName, out Guid pguidLangSID) { throw new NotSupportedException(); }
        int IVsTextManager.GetRegisteredMarkerTypeID(ref Guid pguidMarker, out int piMarkerTypeID)
        {
            if (!markerTypes.TryGetValue(pguidMarker, out piMarkerTypeID))
            {
                piMarkerTypeID = FirstCustomMarkerType + markerTypes.Count;
                markerTypes.Add(pguidMarker, piMarkerTypeID);
            }
            return 0;
        }
        int IVsTextManager.GetMarkerTypeInterface(int iMarkerTypeID, out IVsTextMarkerType ppMarkerType) { throw new NotSupportedException(); }
        int IVsTextManager.GetMarkerTypeCount(out int piMarkerTypeCount) { throw new NotSupportedException(); }
        int IVsTextManager.GetActiveView(int fMustHaveFocus, IVsTextBuffer pBuffer, out IVsTextView ppView) { throw new NotSupportedException(); }
        int IVsTextManager.GetUserPreferences(VIEWPREFERENCES[] pViewPrefs, FRAMEPREFERENCES[] pFramePrefs, LANGPREFERENCES[] pLangPrefs, FONTCOLORPREFERENCES[] pColorPrefs) { throw new NotSupportedException(); }
        int IVsTextManager.SetUserPreferences(VIEWPREFERENCES[] pViewPrefs, FRAMEPREFERENCES[] pFramePrefs, LANGPREFERENCES[] pLangPrefs, FONTCOLORPREFERENCES[] pColorPrefs) { throw new NotSupportedException(); }
        int IVsTextManager.SetFileChangeAdvise(string pszFileName, int fStart) { throw new NotSupportedException(); }
        int IVsTextManager.SuspendFileChangeAdvise(string pszFileName, int fSuspend) { throw new NotSupportedException(); }
        int IVsTextManager.NavigateToPosition(IVsTextBuffer pBuffer, ref Guid guidDocViewType, int iPos, int iLen) { throw new NotSupportedException(); }
        int IVsTextManager.NavigateToLineAndColumn(IVsTextBuffer pBuffer, ref Guid guidDocViewType, int iStartRow, int iStartIndex, int iEndRow, int iEndIndex) { throw new NotSupportedException(); }
        int IVsTextManager.GetBufferSccStatus(IVsUserData pBufData, out int pbNonEditable) { throw new NotSupportedException(); }
        int IVsTextManager.RegisterBuffer(IVsTextBuffer pBuffer) { throw new NotSupportedException(); }
        int IVsTextManager.UnregisterBuffer(IVsTextBuffer pBuffer) { throw new NotSupportedException(); }
        int IVsTextManager.EnumBuffers(out IVsEnumTextBuffers ppEnum) { throw new NotSupportedException(); }
        int IVsTextManager.GetPerLanguagePreferences(LANGPREFERENCES[] pLangPrefs) { throw new NotSupportedException(); }
        int IVsTextManager.SetPerLanguagePreferences(LANGPREFERENCES[] pLangPrefs) { throw new NotSupportedException(); }
        int IVsTextManager.AttemptToCheckOutBufferFromScc(IVsUserData pBufData, out int pfCheckoutSucceeded) { throw new NotSupportedException(); }
        int IVsTextManager.GetShortcutManager(out IVsShortcutManager ppShortcutMgr) { throw new NotSupportedException(); }
        int IVsTextManager.RegisterIndependentView(object pUnk, IVsTextBuffer pBuffer) { throw new NotSupportedException(); }
        int IVsTextManager.UnregisterIndependentView(object pUnk, IVsTextBuffer pBuffer) { throw new NotSupportedException(); }
        int IVsTextManager.IgnoreNextFileChange(IVsTextBuffer pBuffer) { throw new NotSupportedException(); }
        int IVsTextManager.AdjustFileChangeIgnoreCount(IVsTextBuffer pBuffer, int fIgnore) { throw new NotSupportedException(); }
        // Files here are under no source control: every buffer is editable.
        int IVsTextManager.GetBufferSccStatus2(string pszFileName, out int pbNonEditable, out int piStatusFlags) { pbNonEditable = 0; piStatusFlags = 0; return 0; }
        int IVsTextManager.AttemptToCheckOutBufferFromScc2(string pszFileName, out int pfCheckoutSucceeded, out int piStatusFlags) { throw new NotSupportedException(); }
        int IVsTextManager.EnumLanguageServices(out IVsEnumGUID ppEnum) { throw new NotSupportedException(); }
        int IVsTextManager.EnumIndependentViews(IVsTextBuffer pBuffer, out IVsEnumIndependentViews ppEnum) { throw new NotSupportedException(); }
    }
}
