/*
 * Visual Studio editor factory that supplies a CrdataEditorPane for the documents it is asked to
 * open. The shell hands it a service provider through SetSite and asks MapLogicalView which views
 * it supports. CreateEditorInstance then holds a named mutex for the length of the call and turns
 * down certain requests. Before building the pane it tries to load a package through the shell and
 * reads that package's Loaded property by reflection. It returns COM pointers to one pane object,
 * which serves as both the document view and the document data.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

using it = Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.OLE.Interop;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core;

using Analysis;

namespace TalreLio.CodeItRight
{
    //---------------------------------------------------------------------------------------

    [Guid("485fbbbe-edfa-4775-94f3-79ed9d5ce70e")]
    public sealed class EditorFactory : IVsEditorFactory
    {
        #region fields ---------------------------------------------------------------------

        /// <summary>
        /// Service provider stored by SetSite.
        /// </summary>
        private it.IServiceProvider _site = null;

        /// <summary>
        /// Named mutex held only during CreateEditorInstance and cleared again in its finally
        /// block.
        /// </summary>
        private Mutex _editorActiveMutex = null;

        #endregion

        #region constructors ---------------------------------------------------------------

        public EditorFactory()
        {
        }

        #endregion

        #region methods --------------------------------------------------------------------

        public int SetSite(it.IServiceProvider psp)
        {
            _site = psp;
            return 0;
        }

        /// <summary>
        /// Only ClassGuid59 and the empty GUID are accepted, both mapped to a null physical view.
        /// Any other logical view gets E_NOTIMPL.
        /// </summary>
        public int MapLogicalView(ref Guid rguidLogicalView, out string pbstrPhysicalView)
        {
            pbstrPhysicalView = null;

            if (NativeMethods.ClassGuid59 == rguidLogicalView ||
                NativeMethods.EmptyGuid == rguidLogicalView)
            {
                pbstrPhysicalView = null;
                return VSConstants.S_OK;
            }
            else
            {
                return VSConstants.E_NOTIMPL;
            }
        }

        public int Close()
        {
            return 0;
        }

        /// <summary>
        /// Every out value is set first, so each early return leaves null pointers, an empty GUID
        /// and a null caption.
        /// </summary>
        public int CreateEditorInstance(uint grfCreateDoc, string pszMkDocument,
            string pszPhysicalView, IVsHierarchy pvHier, uint itemid, IntPtr punkDocDataExisting,
            out IntPtr ppunkDocView, out IntPtr ppunkDocData, out string pbstrEditorCaption,
            out Guid pguidCmdUI, out int pgrfCDW)
        {
            ppunkDocView = IntPtr.Zero;
            ppunkDocData = IntPtr.Zero;
            pguidCmdUI = Guid.Empty;
            pgrfCDW = 0;
            pbstrEditorCaption = null;

            try
            {
                bool created;
                // The mutex name is this type's full name. If another holder already owns that
                // name, created is false and the method returns S_OK without creating an editor.
                _editorActiveMutex = new Mutex(true, this.GetType().FullName, out created);
                if (!created)
                {
                    return VSConstants.S_OK;
                }

                // Paths whose lowercased form contains ".cirdata" anywhere end here with S_OK and
                // no editor.
                if (StringHelper.IsNotEmpty(pszMkDocument))
                {
                    if (StringHelper.LastIndexOf(StringHelper.ToLower(pszMkDocument), ".cirdata") != -1)
                    {
                        return VSConstants.S_OK;
                    }
                }

                // At least one of CEF_OPENFILE or CEF_SILENT must be set. For example, a request
                // carrying only CEF_CLONEFILE gets E_INVALIDARG.
                if ((grfCreateDoc & (VSConstants.CEF_OPENFILE | VSConstants.CEF_SILENT)) == 0)
                {
                    return VSConstants.E_INVALIDARG;
                }

                // The pane always provides its own document data, so any existing document data is
                // reported as incompatible.
                if (punkDocDataExisting != IntPtr.Zero)
                {
                    return VSConstants.VS_E_INCOMPATIBLEDOCDATA;
                }

                #region temporarily loads the package

                // Failures here are logged and swallowed, so editor creation continues. If the
                // Loaded property cannot be read, GetPropertyValue returns null, and unboxing that
                // null throws into this catch.
                try
                {
                    IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
                    if (packageService != null)
                    {
                        IVsShell shell = (IVsShell)packageService.GetService(typeof(IVsShell));
                        if (shell != null)
                        {
                            IVsPackage package = null;
                            Guid guid = VersionInfo.ComponentIds.ComGuidAddIn;
                            if (shell.LoadPackage(ref guid, out package) == VSConstants.S_OK && package != null)
                            {
                                // Only a package that loads successfully and reports Loaded as
                                // false stops creation.
                                bool loaded = (bool)GetPropertyValue("Loaded", package, null);
                                if (!loaded)
                                {
                                    return VSConstants.VS_E_INCOMPATIBLEDOCDATA;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    UnhandledExceptionManager.LogExceptionHandler(ex);
                }

                #endregion

                CrdataEditorPane editor = new CrdataEditorPane();

                // The same object is handed out as both view and document data.
                ppunkDocView = Marshal.GetIUnknownForObject(editor);
                ppunkDocData = Marshal.GetIUnknownForObject(editor);

                pbstrEditorCaption = string.Empty;
            }
            finally
            {
                if (_editorActiveMutex != null)
                {
                    _editorActiveMutex.ReleaseMutex();
                    _editorActiveMutex.Close();
                    _editorActiveMutex = null;
                }
            }

            return VSConstants.S_OK;
        }

        /// <summary>
        /// Reads a property by late-bound reflection. Returns null for a null target or when the
        /// invoke throws for any reason, such as a missing property.
        /// </summary>
        private static object GetPropertyValue(string propertyName, object target, params object[] args)
        {
            if (target != null)
            {
                Type type = target.GetType();
                if (type != null)
                {
                    try
                    {
                        return type.InvokeMember(propertyName, BindingFlags.GetProperty, null, target, args);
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

    //---------------------------------------------------------------------------------------
}
