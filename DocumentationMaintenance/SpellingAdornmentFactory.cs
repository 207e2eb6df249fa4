/*
 * Registers this object as a listener for text-view creation on the text manager's COM connection
 * point, and later removes that registration. Connect gets a package service from the shared
 * service registry, asks it for the text manager, finds the connection point keyed by the listener
 * interface's GUID, and calls Advise, keeping the returned cookie. Disconnect repeats the same
 * lookup and passes that cookie to Unadvise, then resets it to zero. Both methods send exceptions
 * to a general handler rather than throwing them. GetInstance hands out one shared object, so a
 * Connect and a later Disconnect made through it use the same cookie.
 */
using System.ComponentModel.Composition;
using System.Runtime.InteropServices;

using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Text.Classification;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Utilities;

using TalreLio.Core.Services;
using TalreLio.Core.ExceptionHandling;

using TalreLio.CodeObjectModel.Reflection;

namespace DocumentationMaintenance
{
    internal class SpellingAdornmentFactory: IWpfTextViewCreationListener
    {
        private const uint NoCookie = 0;
        /// <summary>
        /// Holds the registration handle written by Advise; zero means nothing is registered, which
        /// is the value Disconnect checks before unregistering.
        /// </summary>
        private uint cookie;


        #region Sigleton

        /// <summary>
        /// Created once, when the type is initialized; GetInstance returns this same object on
        /// every call.
        /// </summary>
        private static SpellingAdornmentFactory instance =
            new SpellingAdornmentFactory();

        public SpellingAdornmentFactory()
        { }

        public static SpellingAdornmentFactory GetInstance()
        {
            return instance;
        }
        #endregion

        public void Connect()
        {
            try
            {
                // Subscribe to Text View Creation
                cookie = 0;

                // If no package service is registered, the lookup gives null and Connect leaves
                // cookie at zero.
                TalreLio.CodeObjectModel.Reflection.IPackageService packageService = (TalreLio.CodeObjectModel.Reflection.IPackageService)
                    TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IPackageService));

                if (packageService != null)
                {
                    Microsoft.VisualStudio.TextManager.Interop.IVsTextManager textManager =
                        packageService.GetService(typeof(Microsoft.VisualStudio.TextManager.Interop.SVsTextManager)) as Microsoft.VisualStudio.TextManager.Interop.IVsTextManager;

                    if (textManager != null)
                    {
                        cookie = 0;

                        // The text manager is used as a COM connection point container; if it does
                        // not expose one, Connect returns without registering.
                        IConnectionPointContainer container = textManager as IConnectionPointContainer;
                        if (container == null)
                        {
                            return;
                        }
                        // The listener interface's GUID selects the connection point, and
                        // Disconnect uses the same key to find it again.
                        System.Guid listenerGuid = typeof(IWpfTextViewCreationListener).GUID;
                        IConnectionPoint connectionPoint;
                        container.FindConnectionPoint(ref listenerGuid, out connectionPoint);
                        if (connectionPoint != null)
                        {
                            // Advise writes the handle into cookie, and Disconnect must pass this
                            // exact value to Unadvise.
                            connectionPoint.Advise(this,
                                    out cookie);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The error is reported here and not rethrown, so a caller cannot tell from
                // Connect whether registration took place.
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.GenericExceptionHandler(ex);
            }
        }

        public void Disconnect()
        {
            try
            {
                // Skipped when nothing was registered, for example if Connect never ran or found
                // no connection point.
                if (cookie != 0)
                {
                    TalreLio.CodeObjectModel.Reflection.IPackageService packageService = (TalreLio.CodeObjectModel.Reflection.IPackageService)
                        TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IPackageService));

                    if (packageService != null)
                    {
                        Microsoft.VisualStudio.TextManager.Interop.IVsTextManager textManager =
                            packageService.GetService(typeof(Microsoft.VisualStudio.TextManager.Interop.SVsTextManager)) as Microsoft.VisualStudio.TextManager.Interop.IVsTextManager;

                        if (textManager != null)
                        {
                            IConnectionPointContainer container = textManager as IConnectionPointContainer;
                            if (container == null)
                            {
                                return;
                            }
                            System.Guid listenerGuid = typeof(IWpfTextViewCreationListener).GUID;
                            IConnectionPoint connectionPoint;
                            container.FindConnectionPoint(ref listenerGuid, out connectionPoint);
                            if (connectionPoint != null)
                            {
                                connectionPoint.Unadvise(cookie);
                            }
                        }
                    }
                    // Reached only when no exception occurred and the container check passed, so
                    // the earlier return leaves cookie unchanged.
                    cookie = 0;
                }
            }
            catch (System.Exception ex)
            {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.GenericExceptionHandler(ex);
            }
        }

        public void TextViewCreated(IWpfTextView textView)
        {
            try
            {
            }
            catch (System.Exception ex)
            {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("SpellingAdornmentFactory->TextViewCreated", ex);
            }
        }
    }
}
