/*
 * Adapts the host's COM package protocol to overridable managed methods. The host calls SetSite
 * with its service provider, which stores the site and then runs Initialize; a null site skips
 * Initialize. Closing, tool creation, resets and command queries and executions forward to
 * protected virtuals whose defaults report success or NotSupported, so a subclass overrides only
 * what it handles. Managed service lookups try the package's own container first and then the
 * stored site. Close disposes the package, and Dispose clears the site, so later lookups reach
 * only the own container.
 */
namespace TalreLio.CodeItRight
{
    using System;
    using System.Runtime.InteropServices;
    using Microsoft.VisualStudio.OLE.Interop;
    using Microsoft.VisualStudio.Shell.Interop;
    using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

    /// <summary>
    /// Base of the package: the host sites it through IVsPackage.SetSite, which runs Initialize;
    /// services are asked of that site, and menu commands reach QueryStatus/Exec through
    /// IOleCommandTarget.
    /// </summary>
    public abstract class Package : IVsPackage, IOleCommandTarget, IOleServiceProvider, IDisposable, System.ComponentModel.Design.IServiceContainer, TalreLio.CodeObjectModel.Reflection.ICustomServiceProvider
    {
        /// <summary>
        /// HRESULT returned for requests the package does not handle; the COM entry points and the
        /// default virtuals share it.
        /// </summary>
        private const int NotSupported = -2147221248;
        /// <summary>
        /// The host's service provider: null before SetSite and after Dispose, and both GetService
        /// and QueryService check for that.
        /// </summary>
        private IOleServiceProvider site;
        // The services the package itself offers (AddService); GetService asks them first.
        private readonly System.ComponentModel.Design.ServiceContainer services = new System.ComponentModel.Design.ServiceContainer();

        /// <summary>
        /// The site is stored before Initialize runs, so Initialize can already reach host services
        /// through GetService; passing null clears the site, skips Initialize and still returns 0.
        /// </summary>
        int IVsPackage.SetSite(IOleServiceProvider psp)
        {
            this.site = psp;
            if (psp != null)
            {
                this.Initialize();
            }
            return 0;
        }

        int IVsPackage.QueryClose(out int pfCanClose)
        {
            // Turns the managed bool into the 1 or 0 flag COM expects, while the call itself
            // reports success.
            pfCanClose = this.QueryClose() ? 1 : 0;
            return 0;
        }

        int IVsPackage.Close()
        {
            return this.Close();
        }

        int IVsPackage.GetAutomationObject(string pszPropName, out object ppDisp)
        {
            // No automation object is offered, so the out value is null alongside the NotSupported
            // result.
            ppDisp = null;
            return NotSupported;
        }

        int IVsPackage.CreateTool(ref Guid rguidPersistenceSlot)
        {
            return this.CreateTool(ref rguidPersistenceSlot);
        }

        int IVsPackage.ResetDefaults(uint grfFlags)
        {
            // ResetDefaults has no result of its own, so 0 is returned unless the override throws.
            this.ResetDefaults(grfFlags);
            return 0;
        }

        int IVsPackage.GetPropertyPage(ref Guid rguidPage, VSPROPSHEETPAGE[] ppage)
        {
            return NotSupported;
        }

        int IOleCommandTarget.QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
        {
            return this.QueryStatus(ref pguidCmdGroup, cCmds, prgCmds, pCmdText);
        }

        int IOleCommandTarget.Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            return this.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
        }

        int IOleServiceProvider.QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
        {
            // Zeroed first so the caller gets a null pointer when there is no site; otherwise the
            // site's own result and pointer pass through unchanged, and services added through
            // AddService are not consulted here.
            ppvObject = IntPtr.Zero;
            return (this.site == null) ? NotSupported : this.site.QueryService(ref guidService, ref riid, out ppvObject);
        }

        void System.ComponentModel.Design.IServiceContainer.AddService(Type serviceType, object serviceInstance)
        {
            // The AddService and RemoveService overloads go straight to the own container, so
            // added services are seen by GetService but not by the COM QueryService.
            this.services.AddService(serviceType, serviceInstance);
        }

        void System.ComponentModel.Design.IServiceContainer.AddService(Type serviceType, object serviceInstance, bool promote)
        {
            this.services.AddService(serviceType, serviceInstance, promote);
        }

        void System.ComponentModel.Design.IServiceContainer.AddService(Type serviceType, System.ComponentModel.Design.ServiceCreatorCallback callback)
        {
            this.services.AddService(serviceType, callback);
        }

        void System.ComponentModel.Design.IServiceContainer.AddService(Type serviceType, System.ComponentModel.Design.ServiceCreatorCallback callback, bool promote)
        {
            this.services.AddService(serviceType, callback, promote);
        }

        void System.ComponentModel.Design.IServiceContainer.RemoveService(Type serviceType)
        {
            this.services.RemoveService(serviceType);
        }

        void System.ComponentModel.Design.IServiceContainer.RemoveService(Type serviceType, bool promote)
        {
            this.services.RemoveService(serviceType, promote);
        }

        object System.IServiceProvider.GetService(Type serviceType)
        {
            // Both GetService interfaces share the protected lookup, so managed callers and the
            // code object model see the same services.
            return this.GetService(serviceType);
        }

        object TalreLio.CodeObjectModel.Reflection.ICustomServiceProvider.GetService(Type serviceType)
        {
            return this.GetService(serviceType);
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        protected virtual void Initialize()
        {
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only the site is dropped; the own service container keeps its entries.
            this.site = null;
        }

        protected virtual int Close()
        {
            this.Dispose(true);
            return 0;
        }

        protected virtual bool QueryClose()
        {
            // By default the package never blocks the host from closing.
            return true;
        }

        protected virtual void ResetDefaults(uint flags)
        {
        }

        protected virtual int CreateTool(ref Guid guidPersistenceSlot)
        {
            return NotSupported;
        }

        protected virtual int QueryStatus(ref Guid guidCmdGroup, uint cmds, OLECMD[] prgCmds, IntPtr pCmdText)
        {
            return NotSupported;
        }

        protected virtual int Exec(ref Guid guidCmdGroup, uint cmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            return NotSupported;
        }

        /// <summary>
        /// A managed site answers directly; a COM site through QueryService with the service
        /// type's GUID.
        /// </summary>
        protected object GetService(Type serviceType)
        {
            object own = this.services.GetService(serviceType);
            if (own != null)
            {
                return own;
            }
            if (this.site == null)
            {
                return null;
            }
            // A managed site can answer by Type directly, which avoids the GUID lookup and COM
            // marshaling below.
            System.IServiceProvider managed = this.site as System.IServiceProvider;
            if (managed != null)
            {
                return managed.GetService(serviceType);
            }
            // For a COM site the service is named by its Type's GUID, so
            // typeof(SVsRegisterEditors) is looked up by that type's GUID, and it is requested as
            // IUnknown, the interface GetObjectForIUnknown takes.
            Guid service = serviceType.GUID;
            Guid unknown = new Guid("00000000-0000-0000-C000-000000000046");
            IntPtr pointer;
            // A failing HRESULT and a null pointer both give null, so callers cast with as and
            // test for null, as RegisterEditorFactory does.
            if ((this.site.QueryService(ref service, ref unknown, out pointer) != 0) || (pointer == IntPtr.Zero))
            {
                return null;
            }
            try
            {
                return Marshal.GetObjectForIUnknown(pointer);
            }
            finally
            {
                // QueryService handed over a counted reference; the managed wrapper holds its own,
                // so this one is released in finally even if wrapping throws.
                Marshal.Release(pointer);
            }
        }

        protected void RegisterEditorFactory(IVsEditorFactory factory)
        {
            // Without an editor registration service from the host, the factory is simply not
            // registered.
            IVsRegisterEditors editors = this.GetService(typeof(SVsRegisterEditors)) as IVsRegisterEditors;
            if (editors != null)
            {
                uint cookie;
                // The factory is registered under the GUID of its runtime type.
                Guid editorGuid = factory.GetType().GUID;
                editors.RegisterEditor(ref editorGuid, factory, out cookie);
            }
        }
    }
}
