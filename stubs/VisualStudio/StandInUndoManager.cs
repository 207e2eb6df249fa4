// Stand-in for the undo manager of a document window in Visual Studio (IOleUndoManager with IVsLinkCapableUndoManager,
// supplied by the IDE): switched on and off, keeps the pane linked to it; no undo history. Only the members the packages
// call; the rest throw.
using System;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace VisualStudio.StandIn
{
    public class StandInUndoManager : IOleUndoManager, IVsLinkCapableUndoManager
    {
        /// <summary>Whether undo units are taken.</summary>
        public bool Enabled { get; private set; }

        /// <summary>The client linked to this manager's undo, or null.</summary>
        public IVsLinkedUndoClient LinkedClient { get; private set; }

        void IOleUndoManager.Open(IOleParentUndoUnit pPUU) { throw new NotSupportedException(); }
        int IOleUndoManager.Close(IOleParentUndoUnit pPUU, int fCommit) { throw new NotSupportedException(); }
        void IOleUndoManager.Add(IOleUndoUnit pUU) { throw new NotSupportedException(); }
        int IOleUndoManager.GetOpenParentState(out uint pdwState) { throw new NotSupportedException(); }
        void IOleUndoManager.DiscardFrom(IOleUndoUnit pUU) { throw new NotSupportedException(); }
        void IOleUndoManager.UndoTo(IOleUndoUnit pUU) { throw new NotSupportedException(); }
        void IOleUndoManager.RedoTo(IOleUndoUnit pUU) { throw new NotSupportedException(); }
        void IOleUndoManager.EnumUndoable(out IEnumOleUndoUnits ppEnum) { throw new NotSupportedException(); }
        void IOleUndoManager.EnumRedoable(out IEnumOleUndoUnits ppEnum) { throw new NotSupportedException(); }
        void IOleUndoManager.GetLastUndoDescription(out string pBstr) { throw new NotSupportedException(); }
        void IOleUndoManager.GetLastRedoDescription(out string pBstr) { throw new NotSupportedException(); }

        void IOleUndoManager.Enable(int fEnable)
        {
            Enabled = fEnable != 0;
        }

        int IVsLinkCapableUndoManager.AdviseLinkedUndoClient(IVsLinkedUndoClient pClient)
        {
            LinkedClient = pClient;
            return 0;
        }

        int IVsLinkCapableUndoManager.UnadviseLinkedUndoClient()
        {
            LinkedClient = null;
            return 0;
        }
    }
}
