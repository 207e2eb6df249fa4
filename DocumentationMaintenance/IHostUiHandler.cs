namespace DocumentationMaintenance
{
    using System;
    using DocumentationMaintenance.NativeTypes;
    using DocumentationMaintenance.OleInterfaces;

    /// <summary>
    /// The host UI handler (IDocHostUIHandler) the HTML document asks about menus, keys, drops
    /// and URLs. Each method returns S_OK (handled), S_FALSE (use the default) or E_NOTIMPL.
    /// </summary>
    internal interface IHostUiHandler
    {
        int ShowContextMenu(int dwID, NativePoint ppt, object pcmdtReserved, object pdispReserved);

        int GetHostInfo(NativeHeader pInfo);

        int ShowUI(int dwID, IOleInPlaceActiveObject pActiveObject, IItemEnumerator pCommandTarget, IOleInPlaceFrame pFrame, IOleInPlaceUIWindow pDoc);

        int HideUI();

        int UpdateUI();

        int EnableModeless(bool fEnable);

        int OnDocWindowActivate(bool fActivate);

        int OnFrameWindowActivate(bool fActivate);

        int ResizeBorder(NativeRectangle prcBorder, IOleInPlaceUIWindow pUIWindow, bool fFrameWindow);

        int TranslateAccelerator(ref MsHtmHstInterop.tagMSG lpmsg, ref Guid pguidCmdGroup, int nCmdID);

        int GetOptionKeyPath(string[] pchKey, int dw);

        int GetDropTarget(IOleDropTarget pDropTarget, out IOleDropTarget ppDropTarget);

        int GetExternal(out object ppDispatch);

        int TranslateUrl(int dwTranslate, string strURLIn, out string pstrURLOut);

        int FilterDataObject(System.Runtime.InteropServices.ComTypes.IDataObject pDO, out System.Runtime.InteropServices.ComTypes.IDataObject ppDORet);
    }
}
