using System;
using Microsoft.VisualStudio.Shell.Interop;

namespace DocComments
{
    /// <summary>
    /// Stands for openDocument.IsDocumentOpen(...).
    /// </summary>
    internal static class InstanceHolder16
    {
        public static int Invoke(IVsUIShellOpenDocument openDocument, IVsUIHierarchy hierarchy, uint itemId, string path, ref Guid logicalView, uint flags, out IVsUIHierarchy openHierarchy, uint[] openItemIds, out IVsWindowFrame frame, out int isOpen)
        {
            return openDocument.IsDocumentOpen(hierarchy, itemId, path, ref logicalView, flags, out openHierarchy, openItemIds, out frame, out isOpen);
        }
    }
}
