// Stand-in for Visual Studio's running document table (IVsRunningDocumentTable, SVsRunningDocumentTable, supplied by the
// IDE): keeps the packages' event sinks; the stand-in editor registers no documents and raises no document events. Only the members the packages call;
// the rest throw.
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Shell.Interop;

namespace VisualStudio.StandIn
{
    public class StandInRunningDocumentTable : IVsRunningDocumentTable, SVsRunningDocumentTable
    {
        private readonly Dictionary<uint, IVsRunningDocTableEvents> sinks = new Dictionary<uint, IVsRunningDocTableEvents>();
        private uint lastCookie;

        public int AdviseRunningDocTableEvents(IVsRunningDocTableEvents pSink, out uint pdwCookie)
        {
            pdwCookie = ++lastCookie;
            sinks[pdwCookie] = pSink;
            return 0;
        }

        /// <summary>The stand-in editor registers no documents: none is found (item id 0).</summary>
        public int FindAndLockDocument(uint dwRDTLockType, string pszMkDocument, out IVsHierarchy ppHier, out uint pitemid, out IntPtr ppunkDocData, out uint pdwCookie)
        {
            ppHier = null;
            pitemid = 0;
            ppunkDocData = IntPtr.Zero;
            pdwCookie = 0;
            return 1;
        }

        public int GetDocumentInfo(uint docCookie, out uint pgrfRDTFlags, out uint pdwReadLocks, out uint pdwEditLocks, out string pbstrMkDocument, out IVsHierarchy ppHier, out uint pitemid, out IntPtr ppunkDocData)
        {
            throw new NotImplementedException();
        }

        public int GetRunningDocumentsEnum(out IEnumRunningDocuments ppenum)
        {
            throw new NotImplementedException();
        }

        public int LockDocument(uint grfRDTLockType, uint dwCookie)
        {
            throw new NotImplementedException();
        }

        public int ModifyDocumentFlags(uint docCookie, uint grfFlags, int fSet)
        {
            throw new NotImplementedException();
        }

        /// <summary>No document is registered: no cookie names one (E_INVALIDARG).</summary>
        public int NotifyDocumentChanged(uint dwCookie, uint grfDocChanged)
        {
            return unchecked((int)0x80070057);
        }

        public int NotifyOnAfterSave(uint dwCookie)
        {
            throw new NotImplementedException();
        }

        public int NotifyOnBeforeSave(uint dwCookie)
        {
            throw new NotImplementedException();
        }

        public int RegisterAndLockDocument(uint grfRDTLockType, string pszMkDocument, IVsHierarchy pHier, uint itemid, IntPtr punkDocData, out uint pdwCookie)
        {
            throw new NotImplementedException();
        }

        public int RegisterDocumentLockHolder(uint grfRDLH, uint dwCookie, IVsDocumentLockHolder pLockHolder, out uint pdwLHCookie)
        {
            throw new NotImplementedException();
        }

        public int RenameDocument(string pszMkDocumentOld, string pszMkDocumentNew, IntPtr pHier, uint itemidNew)
        {
            throw new NotImplementedException();
        }

        public int SaveDocuments(uint grfSaveOpts, IVsHierarchy pHier, uint itemid, uint docCookie)
        {
            throw new NotImplementedException();
        }

        public int UnadviseRunningDocTableEvents(uint dwCookie)
        {
            sinks.Remove(dwCookie);
            return 0;
        }

        /// <summary>No document is registered: no cookie names one (E_INVALIDARG).</summary>
        public int UnlockDocument(uint grfRDTLockType, uint dwCookie)
        {
            return unchecked((int)0x80070057);
        }

        public int UnregisterDocumentLockHolder(uint dwLHCookie)
        {
            throw new NotImplementedException();
        }
    }
}
