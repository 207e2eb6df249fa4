using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace DocComments
{
    /// <summary>
    /// Listens to the running document table for the package (VsPackage.LoadPackage advises it);
    /// the documentation package acts on none of its events.
    /// </summary>
    internal sealed class RunningDocumentTableListener : IVsRunningDocTableEvents
    {
        private static readonly RunningDocumentTableListener instance = new RunningDocumentTableListener();

        private uint cookie;

        public static RunningDocumentTableListener GetInstance()
        {
            return instance;
        }

        public void AdviseEvents(IVsRunningDocumentTable table)
        {
            cookie = 0;
            ErrorHandler.ThrowOnFailure(table.AdviseRunningDocTableEvents(this, out cookie));
        }

        public int OnAfterSave(uint docCookie) { return VSConstants.S_OK; }
        public int OnAfterFirstDocumentLock(uint docCookie, uint dwRDTLockType, uint dwReadLocksRemaining, uint dwEditLocksRemaining) { return VSConstants.S_OK; }
        public int OnBeforeLastDocumentUnlock(uint docCookie, uint dwRDTLockType, uint dwReadLocksRemaining, uint dwEditLocksRemaining) { return VSConstants.S_OK; }
        public int OnAfterAttributeChange(uint docCookie, uint grfAttribs) { return VSConstants.S_OK; }
        public int OnBeforeDocumentWindowShow(uint docCookie, int fFirstShow, IVsWindowFrame pFrame) { return VSConstants.S_OK; }
        public int OnAfterDocumentWindowHide(uint docCookie, IVsWindowFrame pFrame) { return VSConstants.S_OK; }
    }
}
