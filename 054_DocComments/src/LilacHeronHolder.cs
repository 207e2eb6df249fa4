using System;
using Microsoft.VisualStudio.Shell.Interop;

namespace DocComments
{
    /// <summary>
    /// Stands for table.GetDocumentInfo(...).
    /// </summary>
    internal static class LilacHeronHolder
    {
        public static int Invoke(IVsRunningDocumentTable table, uint docCookie, out uint flags, out uint readLocks, out uint editLocks, out string path, out IVsHierarchy hierarchy, out uint itemId, out IntPtr docData)
        {
            return table.GetDocumentInfo(docCookie, out flags, out readLocks, out editLocks, out path, out hierarchy, out itemId, out docData);
        }
    }
}
