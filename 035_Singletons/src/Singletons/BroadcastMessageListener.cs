/*
 * Keeps one shared listener that registers with the IVsShell for broadcast window messages and, on
 * a system color or theme change, asks the registered IThemeService2 to update its back color.
 * Subscribe gets the shell through the IPackageService from ServiceManager and stores the cookie
 * the shell returns. Unsubscribe hands that cookie back and resets it to the nil value. Neither
 * method lets an exception escape; failures go to the generic exception handler.
 */
using System;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;

namespace Singletons
{
    /// <summary>
    /// IVsBroadcastMessageEvents implementation.
    /// </summary>
    internal sealed class BroadcastMessageListener : IVsBroadcastMessageEvents
    {
        /// <summary>
        /// Zero marks "not subscribed"; Unsubscribe skips the shell call while the cookie equals
        /// this value.
        /// </summary>
        private const uint NilCookie = 0;

        // Message definitions for advise on broadcast messages.
        private const uint WM_SYSCOLORCHANGE = 0x0015;

        private const uint WM_THEMECHANGED = 0x031A;

        // The cookie for the BroadcastMessageEvents event handler
        private uint broadcastCookie;

        /// <summary>
        /// Constructor of the BroadcastMessageListener class.
        /// </summary>
        public BroadcastMessageListener()
        {
        }

        /// <summary>
        /// Created eagerly by the static initializer, so Instance never returns null; the public
        /// constructor still allows separate instances, each with its own cookie.
        /// </summary>
        private static BroadcastMessageListener instance = new BroadcastMessageListener();

        /// <summary>
        /// Singleton pattern for the broadcast message events.
        /// </summary>
        public static BroadcastMessageListener Instance
        {
            get { return instance; }
        }

        public void Subscribe()
        {
            try
            {
                // Reset first, so if the package service or shell is missing the cookie stays nil
                // and a later Unsubscribe does nothing.
                this.broadcastCookie = NilCookie;

                // The services are looked up again on every call; a null at either step ends the
                // method without advising.
                IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
                if (packageService != null)
                {
                    IVsShell shell = packageService.GetService(typeof(SVsShell)) as IVsShell;
                    if (shell != null)
                    {
                        int hr = shell.AdviseBroadcastMessages(this, out this.broadcastCookie);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reported and swallowed, so callers of Subscribe never see an exception.
                UnhandledExceptionManager.GenericExceptionHandler(ex);
            }
        }

        public void Unsubscribe()
        {
            try
            {
                // Skips everything when never subscribed or already unsubscribed, so repeated
                // calls are harmless.
                if (this.broadcastCookie != NilCookie)
                {
                    IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
                    if (packageService != null)
                    {
                        IVsShell shell = packageService.GetService(typeof(SVsShell)) as IVsShell;
                        if (shell != null)
                        {
                            int hr = shell.UnadviseBroadcastMessages(this.broadcastCookie);
                        }
                    }
                    // Cleared even when the shell could not be found; if UnadviseBroadcastMessages
                    // throws, this line is skipped and the cookie keeps its value.
                    this.broadcastCookie = NilCookie;
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.GenericExceptionHandler(ex);
            }
        }

        /// <summary>
        /// IVsBroadcastMessageEvents implementation to listen for Windows system messages to detect color 
        /// or theme change events.
        /// </summary>
        /// <param name="msg">Specifies the window message.</param>
        /// <param name="wParam">Specifies the w-parameter.</param>
        /// <param name="lParam">Specifies the l-parameter</param>
        int IVsBroadcastMessageEvents.OnBroadcastMessage(uint msg, IntPtr wParam, IntPtr lParam)
        {
            // Any other message is ignored, and the method returns 0 in every case.
            switch (msg)
            {
                case WM_SYSCOLORCHANGE:
                    UnhandledExceptionManager.LogHandler("OnBroadcastMessage: WM_SYSCOLORCHANGE");

                    // Looked up on each message; if no IThemeService2 is registered, the message
                    // is only logged.
                    IThemeService2 page = (IThemeService2)ServiceManager.Services.GetService(typeof(IThemeService2));
                    if (page != null)
                    {
                        page.UpdateBackColor();
                    }
                    break;
                case WM_THEMECHANGED:
                    UnhandledExceptionManager.LogHandler("OnBroadcastMessage: WM_THEMECHANGED");

                    IThemeService2 page2 = (IThemeService2)ServiceManager.Services.GetService(typeof(IThemeService2));
                    if (page2 != null)
                    {
                        page2.UpdateBackColor();
                    }
                    break;
            }

            return 0;
        }
    }
}
