// Stand-in for Visual Studio's document opening and editor registry (IVsUIShellOpenDocument, SVsUIShellOpenDocument, and
// IVsRegisterEditors, SVsRegisterEditors, supplied by the IDE): keeps the editor factories the packages register; a
// document is opened with the first factory that makes a view for it, in a window frame sited with the IDE's services
// and an undo manager of its own, and its data loaded from the file; an open document's frame is found again, and a
// document open through the DTE counts as open (without a frame). Only the members the packages call; the rest throw.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;

namespace VisualStudio.StandIn
{
    public class StandInUIShellOpenDocument : IVsUIShellOpenDocument, SVsUIShellOpenDocument, IVsRegisterEditors, SVsRegisterEditors
    {
        private const uint OpenFile = 2; // CEF_OPENFILE
        private readonly Dictionary<uint, IVsEditorFactory> factories = new Dictionary<uint, IVsEditorFactory>();
        private readonly List<StandInWindowFrame> frames = new List<StandInWindowFrame>();
        private readonly System.IServiceProvider ide;
        private readonly IVsUIShell uiShell = new StandInUIShell();
        private readonly IVsFileChangeEx fileChange = new StandInFileChange();
        private uint lastCookie;

        /// <param name="ide">The IDE's services the packages were offered (the running document table among them).</param>
        public StandInUIShellOpenDocument(System.IServiceProvider ide)
        {
            this.ide = ide;
        }

        /// <summary>The document windows open.</summary>
        public IList<StandInWindowFrame> Frames
        {
            get { return frames; }
        }

        public int RegisterEditor(ref Guid rguidEditor, IVsEditorFactory pVsPF, out uint pdwCookie)
        {
            pdwCookie = ++lastCookie;
            factories[pdwCookie] = pVsPF;
            return 0;
        }

        public int UnregisterEditor(uint dwCookie)
        {
            factories.Remove(dwCookie);
            return 0;
        }

        public int IsDocumentOpen(IVsUIHierarchy pHierCaller, uint itemidCaller, string pszMkDocument, ref Guid rguidLogicalView, uint grfIDO, out IVsUIHierarchy ppHierOpen, uint[] pitemidOpen, out IVsWindowFrame ppWindowFrame, out int pfOpen)
        {
            ppHierOpen = null;
            if (string.IsNullOrEmpty(pszMkDocument))
            {
                // No document has an empty name: the IDE finds none open.
                ppWindowFrame = null;
                pfOpen = 0;
                return 0;
            }

            StandInWindowFrame frame = frames.Find(f => string.Equals(Path.GetFullPath(f.Document), Path.GetFullPath(pszMkDocument), StringComparison.OrdinalIgnoreCase));
            ppWindowFrame = frame;
            // A document open through the DTE is open in the IDE too (its text view has no frame of the stand-in's).
            var dte = ide.GetService(typeof(SDTE)) as EnvDTE._DTE;
            bool inDte = frame == null && dte != null && dte.Documents.Cast<EnvDTE.Document>().Any(d => string.Equals(Path.GetFullPath(d.FullName), Path.GetFullPath(pszMkDocument), StringComparison.OrdinalIgnoreCase));
            pfOpen = frame != null || inDte ? 1 : 0;
            return 0;
        }

        /// <summary>Opens the document with the first registered editor that makes a view of it; fails when none does.</summary>
        public int OpenDocumentViaProject(string pszMkDocument, ref Guid rguidLogicalView, out Microsoft.VisualStudio.OLE.Interop.IServiceProvider ppSP, out IVsUIHierarchy ppHier, out uint pitemid, out IVsWindowFrame ppWindowFrame)
        {
            ppHier = null;
            pitemid = 0;
            foreach (IVsEditorFactory factory in factories.Values)
            {
                IntPtr view, data;
                string caption;
                Guid commandUi;
                int flags;
                if (factory.CreateEditorInstance(OpenFile, pszMkDocument, null, null, 0, IntPtr.Zero, out view, out data, out caption, out commandUi, out flags) != 0 || view == IntPtr.Zero)
                {
                    continue;
                }
                object pane = Unwrap(view);
                object docData = data == IntPtr.Zero ? pane : Unwrap(data);
                var site = new StandInServiceProvider();
                site.Add(typeof(SVsUIShell), uiShell);
                site.Add(typeof(SVsFileChangeEx), fileChange);
                site.Add(typeof(SVsRunningDocumentTable), ide.GetService(typeof(SVsRunningDocumentTable)));
                site.Add(typeof(IOleUndoManager), new StandInUndoManager());
                var frame = new StandInWindowFrame(pszMkDocument, (IVsWindowPane)pane, docData, site);
                ((IVsPersistDocData)docData).LoadDocData(pszMkDocument);
                frames.Add(frame);
                ppSP = site;
                ppWindowFrame = frame;
                return 0;
            }
            ppSP = null;
            ppWindowFrame = null;
            return unchecked((int)0x80004005);
        }

        private static object Unwrap(IntPtr unknown)
        {
            try
            {
                return Marshal.GetObjectForIUnknown(unknown);
            }
            finally
            {
                Marshal.Release(unknown);
            }
        }

        int IVsUIShellOpenDocument.IsDocumentInAProject(string pszMkDocument, out IVsUIHierarchy ppUIH, out uint pitemid, out Microsoft.VisualStudio.OLE.Interop.IServiceProvider ppSP, out int pDocInProj) { throw new NotSupportedException(); }
        int IVsUIShellOpenDocument.OpenStandardEditor(uint grfOpenStandard, string pszMkDocument, ref Guid rguidLogicalView, string pszOwnerCaption, IVsUIHierarchy pHier, uint itemid, IntPtr punkDocDataExisting, Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp, out IVsWindowFrame ppWindowFrame) { throw new NotSupportedException(); }
        int IVsUIShellOpenDocument.OpenStandardPreviewer(uint ospOpenDocPreviewer, string pszURL, VSPREVIEWRESOLUTION resolution, uint dwReserved) { throw new NotSupportedException(); }
        int IVsUIShellOpenDocument.GetStandardEditorFactory(uint dwReserved, ref Guid pguidEditorType, string pszMkDocument, ref Guid rguidLogicalView, out string pbstrPhysicalView, out IVsEditorFactory ppEF) { throw new NotSupportedException(); }
        int IVsUIShellOpenDocument.MapLogicalView(ref Guid rguidEditorType, ref Guid rguidLogicalView, out string pbstrPhysicalView) { throw new NotSupportedException(); }
        int IVsUIShellOpenDocument.OpenSpecificEditor(uint grfOpenSpecific, string pszMkDocument, ref Guid rguidEditorType, string pszPhysicalView, ref Guid rguidLogicalView, string pszOwnerCaption, IVsUIHierarchy pHier, uint itemid, IntPtr punkDocDataExisting, Microsoft.VisualStudio.OLE.Interop.IServiceProvider pSPHierContext, out IVsWindowFrame ppWindowFrame) { throw new NotSupportedException(); }
        int IVsUIShellOpenDocument.InitializeEditorInstance(uint grfIEI, IntPtr punkDocView, IntPtr punkDocData, string pszMkDocument, ref Guid rguidEditorType, string pszPhysicalView, ref Guid rguidLogicalView, string pszOwnerCaption, string pszEditorCaption, IVsUIHierarchy pHier, uint itemid, IntPtr punkDocDataExisting, Microsoft.VisualStudio.OLE.Interop.IServiceProvider pSPHierContext, ref Guid rguidCmdUI, out IVsWindowFrame ppWindowFrame) { throw new NotSupportedException(); }
        int IVsUIShellOpenDocument.IsSpecificDocumentViewOpen(IVsUIHierarchy pHierCaller, uint itemidCaller, string pszMkDocument, ref Guid rguidEditorType, string pszPhysicalView, uint grfIDO, out IVsUIHierarchy ppHierOpen, out uint pitemidOpen, out IVsWindowFrame ppWindowFrame, out int pfOpen) { throw new NotSupportedException(); }
        int IVsUIShellOpenDocument.OpenDocumentViaProjectWithSpecific(string pszMkDocument, uint grfEditorFlags, ref Guid rguidEditorType, string pszPhysicalView, ref Guid rguidLogicalView, out Microsoft.VisualStudio.OLE.Interop.IServiceProvider ppSP, out IVsUIHierarchy ppHier, out uint pitemid, out IVsWindowFrame ppWindowFrame) { throw new NotSupportedException(); }
        int IVsUIShellOpenDocument.OpenCopyOfStandardEditor(IVsWindowFrame pWindowFrame, ref Guid rguidLogicalView, out IVsWindowFrame ppNewWindowFrame) { throw new NotSupportedException(); }
        int IVsUIShellOpenDocument.GetFirstDefaultPreviewer(out string pbstrDefBrowserPath, out int pfIsInternalBrowser, out int pfIsSystemBrowser) { throw new NotSupportedException(); }
        int IVsUIShellOpenDocument.SearchProjectsForRelativePath(uint grfRPS, string pszRelPath, string[] pbstrAbsPath) { throw new NotSupportedException(); }
        int IVsUIShellOpenDocument.AddStandardPreviewer(string pszExePath, string pszDisplayName, int fUseDDE, string pszDDEService, string pszDDETopicOpenURL, string pszDDEItemOpenURL, string pszDDETopicActivate, string pszDDEItemActivate, uint aspAddPreviewerFlags) { throw new NotSupportedException(); }
    }
}
