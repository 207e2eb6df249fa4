// Stand-in for Visual Studio's file change service (IVsFileChangeEx, SVsFileChangeEx, supplied by the IDE): keeps the
// packages' sinks by file; the stand-in watches no files on disk and raises no change events. Only the members the
// packages call; the rest throw.
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Shell.Interop;

namespace VisualStudio.StandIn
{
    public class StandInFileChange : IVsFileChangeEx
    {
        private readonly Dictionary<uint, KeyValuePair<string, IVsFileChangeEvents>> sinks = new Dictionary<uint, KeyValuePair<string, IVsFileChangeEvents>>();
        private uint lastCookie;

        int IVsFileChangeEx.AdviseFileChange(string pszMkDocument, uint grfFilter, IVsFileChangeEvents pFCE, out uint pvsCookie)
        {
            pvsCookie = ++lastCookie;
            sinks[pvsCookie] = new KeyValuePair<string, IVsFileChangeEvents>(pszMkDocument, pFCE);
            return 0;
        }

        int IVsFileChangeEx.UnadviseFileChange(uint VSCOOKIE)
        {
            return sinks.Remove(VSCOOKIE) ? 0 : unchecked((int)0x80070057);
        }

        int IVsFileChangeEx.SyncFile(string pszMkDocument) { throw new NotSupportedException(); }
        int IVsFileChangeEx.IgnoreFile(uint VSCOOKIE, string pszMkDocument, int fIgnore) { throw new NotSupportedException(); }
        int IVsFileChangeEx.AdviseDirChange(string pszDir, int fWatchSubDir, IVsFileChangeEvents pFCE, out uint pvsCookie) { throw new NotSupportedException(); }
        int IVsFileChangeEx.UnadviseDirChange(uint VSCOOKIE) { throw new NotSupportedException(); }
    }
}
