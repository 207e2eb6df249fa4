using System;
using Microsoft.VisualStudio.Shell.Interop;

namespace DocComments
{
    /// <summary>
    /// Stands for table.FindAndLockDocument(...).
    /// </summary>
    internal static class InstanceHolder0234
    {
        public static int Invoke(IVsRunningDocumentTable table, uint lockType, string path, out IVsHierarchy hierarchy, out uint itemId, out IntPtr docData, out uint docCookie)
        {
            return table.FindAndLockDocument(lockType, path, out hierarchy, out itemId, out docData, out docCookie);
        }
    }
}
