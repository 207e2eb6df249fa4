using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using System.Threading;
using Singletons;

namespace TalreLio.CodeItRight
{
    /// <summary>
    /// Editor factory that creates the editor instances of the add-in.
    /// </summary>
    [GuidAttribute(EditorFactory.GUID_OF_EDITOR_FACTORY)]
    public sealed class EditorFactory : IVsEditorFactory
    {
        /// <summary>
        /// The class's GuidAttribute uses this value, so changing it changes the COM identity of
        /// the factory.
        /// </summary>
        internal const string GUID_OF_EDITOR_FACTORY = "485fbbbe-edfa-4775-94f3-79ed9d5ce70e";
        private Microsoft.VisualStudio.OLE.Interop.IServiceProvider _psp;
        /// <summary>
        /// Set and cleared within a single CreateEditorInstance call. The finally block below
        /// always resets it to null.
        /// </summary>
        private Mutex _dllLoadingMutex;
        /// <summary>
        /// SetSite of service provider
        /// </summary>
        /// <param name="psp">setsite</param>
        /// <returns>result</returns>
        public int SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp)
        {
            _psp = psp;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Maps a logical view to a physical view.
        /// </summary>
        /// <param name="rguidLogicalView">A reference to a logical view identifier. </param>
        /// <param name="pbstrPhysicalView">[out] A reference to a  physical view identifier. </param>
        /// <returns>If the method succeeds, the return value is S_OK. If it fails, it returns an error code. </returns>
        public int MapLogicalView(ref Guid rguidLogicalView, out string pbstrPhysicalView)
        {
            // The out value must be assigned before any return, including the E_NOTIMPL path.
            pbstrPhysicalView = null;

            if (rguidLogicalView == VSConstants.LOGVIEWID_Primary ||
                                rguidLogicalView == VSConstants.LOGVIEWID_Designer)
            {
                pbstrPhysicalView = null; // use default view
                return VSConstants.S_OK;
            }
            else
            {
                return VSConstants.E_NOTIMPL; // you must return E_NOTIMPL for any unrecognized logical views
            }
        }

        /// <summary>
        /// Called by the environment when the program is closing
        /// so a chance to clean up is given
        /// </summary>
        /// <returns>Returns S_OK</returns>
        public int Close()
        {
            // Nothing is held between calls, since the mutex is released at the end of each
            // creation.
            return VSConstants.S_OK;
        }

        #region create editor instance
        /// <summary>
        /// Creates the editor views based on the creation flags.
        /// </summary>
        /// <param name="grfCreateDoc">CreateEditorFlags - CEF.CreateFileIfNotExist
        /// or CEF.CreateNewFile.</param>
        /// <param name="pszMkDocument">Path to file.</param>
        /// <param name="pszPhysicalView">Type of view. - see MapLogicalView above</param>
        /// <param name="pvHier">Hierarchy - currently a VSFILEHIERARCHY.</param>
        /// <param name="itemid">Item Id in hierarchy</param>
        /// <param name="punkDocDataExisting">Existing document data; must be empty.</param>
        /// <param name="ppunkDocView">[out] IUnknown value of the document view.</param>
        /// <param name="ppunkDocData">[out] IUnknown value of the document data.</param>
        /// <param name="pbstrEditorCaption">[out] Caption mentioned by editor.</param>
        /// <param name="pguidCmdUI">[out] Command UI Guid.</param>
        /// <param name="pgrfCDW">[out] Flags for CreateDocumentWindow.</param>
        /// <returns>S_OK if the method succeeds, otherwise an error code</returns>
        public int CreateEditorInstance(uint grfCreateDoc, string pszMkDocument, string pszPhysicalView,
            IVsHierarchy pvHier, uint itemid, IntPtr punkDocDataExisting,
            out IntPtr ppunkDocView, out IntPtr ppunkDocData, out string pbstrEditorCaption,
            out Guid pguidCmdUI, out int pgrfCDW)
        {
            // All outputs are set up front so that every early return hands back zero or null
            // values.
            ppunkDocView = IntPtr.Zero;
            ppunkDocData = IntPtr.Zero;
            pguidCmdUI = default(Guid);
            pgrfCDW = 0;
            pbstrEditorCaption = null;
            try
            {
                // begin thread handling
                bool success = false;
                // ToString is not overridden here, so the name is the type's full name, which
                // every instance of this factory shares.
                _dllLoadingMutex = ThreadHandling.StartSingleThreadBoolWait(true, ToString(), out success);
                if (!success)
                {
                    // If the single-thread wait fails, the call still reports success but returns
                    // no view or data.
                    return VSConstants.S_OK;
                }
                if (pszMkDocument != null && pszMkDocument.EndsWith(".cirdata"))
                {
                    // Paths ending in .cirdata are reported as handled, but no editor is created
                    // for them.
                    return VSConstants.S_OK;
                }

                // Validate inputs
                if ((grfCreateDoc & (VSConstants.CEF_OPENFILE | VSConstants.CEF_SILENT)) == 0)
                {
                    // At least one of CEF_OPENFILE or CEF_SILENT must be set.
                    return VSConstants.E_INVALIDARG;
                }
                if (punkDocDataExisting != IntPtr.Zero)
                {
                    // This editor never attaches to document data that already exists.
                    return VSConstants.VS_E_INCOMPATIBLEDOCDATA;
                }

                // make sure the owning package has finished loading
                try
                {
                    IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
                    if (packageService != null)
                    {
                        IVsShell shell = (IVsShell)packageService.GetService(typeof(IVsShell));
                        if (shell != null)
                        {
                            IVsPackage package = null;
                            Guid myGuid = ProductIdentity.ClassGuids.ClassGuid01;
                            // LoadPackage loads the package if it is not loaded yet. The "Loaded"
                            // property is then read to refuse creation until the package reports
                            // that it is ready.
                            if (shell.LoadPackage(ref myGuid, out package) == VSConstants.S_OK)
                            {
                                if (package != null)
                                {
                                    // If the property cannot be read, Invoke returns null and
                                    // unboxing it throws. That exception is logged below, and
                                    // creation then goes on.
                                    bool loaded = (bool)Invoke("Loaded", package, null);
                                    if (!loaded)
                                    {
                                        return VSConstants.VS_E_INCOMPATIBLEDOCDATA;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures in the package check are logged but do not stop the editor from
                    // being created.
                    UnhandledExceptionManager.LogExceptionHandler(ex);
                }
                // Create the Document (editor)
                CommandHost ctrl = new CommandHost();
                // Get Document View.
                ppunkDocView = Marshal.GetIUnknownForObject(ctrl);

                // Get Document Data.
                ppunkDocData = Marshal.GetIUnknownForObject(ctrl);

                // No caption is shown on the tab of the editor window.
                pbstrEditorCaption = string.Empty;
            }
            finally
            {
                // close loading mutex
                if (_dllLoadingMutex != null)
                {
                    // This runs on every return path after the mutex was obtained, including the
                    // early returns above.
                    ThreadHandling.CompleteSingleThread(_dllLoadingMutex);
                    _dllLoadingMutex.Close();
                    _dllLoadingMutex = null;
                }
            }
            return VSConstants.S_OK;
        }
        #endregion
        #region invoke
        /// <summary>
        /// Reads a property of the given object by name
        /// </summary>
        /// <param name="memberName"> Name of member</param>
        /// <param name="target">Object</param>
        /// <param name="args">Parameters</param>
        /// <returns>return value</returns>
        private static object Invoke(string memberName, object target, params object[] args)
        {
            // A null target, or a failed read of any kind, gives null rather than an exception.
            if (target != null)
            {
                Type t = target.GetType();
                if (t != null)
                {
                    try
                    {
                        return t.InvokeMember(memberName, BindingFlags.GetProperty, null, target, args);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return null;
        }
        #endregion
    }
}
