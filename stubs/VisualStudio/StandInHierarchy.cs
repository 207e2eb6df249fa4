// Stand-in for a project's hierarchy in Visual Studio (IVsHierarchy and IVsProject of a loaded project, supplied by the
// IDE through IVsSolution): the project's file, folder, type GUID (its kind) and project GUID, its files as the items. Only the members the packages
// call; the rest throw.
using System;
using EnvDTE;
using Microsoft.VisualStudio.Shell.Interop;

namespace VisualStudio.StandIn
{
    public class StandInHierarchy : IVsHierarchy, IVsProject
    {
        private const uint Root = 0xFFFFFFFE;
        private const int NotImplemented = -2147467263;
        private const int Nil = -1;
        private const string PhysicalFile = "6bb5f8ee-4483-11d3-8bcf-00c04f8ec28c";
        private readonly Project project;

        public StandInHierarchy(Project project)
        {
            this.project = project;
        }

        int IVsHierarchy.SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp) { throw new NotSupportedException(); }
        int IVsHierarchy.GetSite(out Microsoft.VisualStudio.OLE.Interop.IServiceProvider ppSP) { throw new NotSupportedException(); }
        int IVsHierarchy.QueryClose(out int pfCanClose) { throw new NotSupportedException(); }
        int IVsHierarchy.Close() { throw new NotSupportedException(); }
        int IVsHierarchy.GetGuidProperty(uint itemid, int propid, out Guid pguid)
        {
            pguid = Guid.Empty;
            if (itemid == Root && propid == (int)__VSHPROPID.VSHPROPID_TypeGuid)
            {
                pguid = new Guid(project.Kind);
            }
            else if (itemid != Root && propid == (int)__VSHPROPID.VSHPROPID_TypeGuid)
            {
                pguid = new Guid(PhysicalFile);
            }
            else if (itemid == Root && propid == (int)__VSHPROPID.VSHPROPID_ProjectIDGuid)
            {
                // A project without a GUID of its own gets one from its file name, the same for the session.
                pguid = new Guid(System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(project.FullName.ToUpperInvariant())));
            }
            return pguid == Guid.Empty ? NotImplemented : 0;
        }
        int IVsHierarchy.SetGuidProperty(uint itemid, int propid, ref Guid rguid) { throw new NotSupportedException(); }
        int IVsHierarchy.GetProperty(uint itemid, int propid, out object pvar)
        {
            pvar = null;
            int count = project.ProjectItems.Count;
            if (itemid == Root && propid == (int)__VSHPROPID.VSHPROPID_ProjectDir)
            {
                pvar = System.IO.Path.GetDirectoryName(project.FullName) + System.IO.Path.DirectorySeparatorChar;
            }
            else if (propid == (int)__VSHPROPID.VSHPROPID_FirstChild)
            {
                // The items are the project's files, ids 1 to their count, with no children of their own.
                pvar = itemid == Root && count > 0 ? 1 : Nil;
            }
            else if (propid == (int)__VSHPROPID.VSHPROPID_NextSibling && itemid >= 1 && itemid <= count)
            {
                pvar = itemid < count ? (int)itemid + 1 : Nil;
            }
            else if (propid == (int)__VSHPROPID.VSHPROPID_Name && itemid >= 1 && itemid <= count)
            {
                pvar = project.ProjectItems.Item((int)itemid).Name;
            }
            return pvar == null ? NotImplemented : 0;
        }
        int IVsHierarchy.SetProperty(uint itemid, int propid, object var) { throw new NotSupportedException(); }
        int IVsHierarchy.GetNestedHierarchy(uint itemid, ref Guid iidHierarchyNested, out IntPtr ppHierarchyNested, out uint pitemidNested) { throw new NotSupportedException(); }
        int IVsHierarchy.GetCanonicalName(uint itemid, out string pbstrName) { throw new NotSupportedException(); }
        int IVsHierarchy.ParseCanonicalName(string pszName, out uint pitemid) { throw new NotSupportedException(); }
        int IVsHierarchy.Unused0() { throw new NotSupportedException(); }
        int IVsHierarchy.AdviseHierarchyEvents(IVsHierarchyEvents pEventSink, out uint pdwCookie) { throw new NotSupportedException(); }
        int IVsHierarchy.UnadviseHierarchyEvents(uint dwCookie) { throw new NotSupportedException(); }
        int IVsHierarchy.Unused1() { throw new NotSupportedException(); }
        int IVsHierarchy.Unused2() { throw new NotSupportedException(); }
        int IVsHierarchy.Unused3() { throw new NotSupportedException(); }
        int IVsHierarchy.Unused4() { throw new NotSupportedException(); }
        int IVsProject.IsDocumentInProject(string pszMkDocument, out int pfFound, VSDOCUMENTPRIORITY[] pdwPriority, out uint pitemid) { throw new NotSupportedException(); }
        int IVsProject.GetMkDocument(uint itemid, out string pbstrMkDocument)
        {
            pbstrMkDocument = itemid == Root ? project.FullName : project.ProjectItems.Item((int)itemid).get_FileNames(1);
            return 0;
        }
        int IVsProject.OpenItem(uint itemid, ref Guid rguidLogicalView, IntPtr punkDocDataExisting, out IVsWindowFrame ppWindowFrame) { throw new NotSupportedException(); }
        int IVsProject.GetItemContext(uint itemid, out Microsoft.VisualStudio.OLE.Interop.IServiceProvider ppSP) { throw new NotSupportedException(); }
        int IVsProject.GenerateUniqueItemName(uint itemidLoc, string pszExt, string pszSuggestedRoot, out string pbstrItemName) { throw new NotSupportedException(); }
        int IVsProject.AddItem(uint itemidLoc, VSADDITEMOPERATION dwAddItemOperation, string pszItemName, uint cFilesToOpen, string[] rgpszFilesToOpen, IntPtr hwndDlgOwner, VSADDRESULT[] pResult) { throw new NotSupportedException(); }
    }
}
