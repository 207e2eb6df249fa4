using System;
using System.Linq;

using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace Analysis
{
    /// <summary>
    /// Manages the broadcast message events.
    /// </summary>
    internal sealed class ThemeChangeListener : IVsBroadcastMessageEvents
    {
        #region Constants

        /// <summary>
        /// The system colour change message.
        /// </summary>
        private const uint WM_SYSCOLORCHANGE = 21u;

        /// <summary>
        /// The theme change message.
        /// </summary>
        private const uint WM_THEMECHANGED = 794u;
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public ThemeChangeListener()
        {
        }
        #endregion

        #region Variables
        //---------------------------------------------------------
        // Itself
        //---------------------------------------------------------
        private static ThemeChangeListener singleton = new ThemeChangeListener();

        /// <summary>
        /// The <see cref="Microsoft.VisualStudio.Shell.Interop.IVsShell.AdviseBroadcastMessages"/> cookie value.
        /// </summary>
        uint docTableCookie = VSConstants.VSCOOKIE_NIL;
        #endregion

        #region Methods

        #region GetInstance

        /// <summary>
        /// Gets the single instance of this class.
        /// </summary>
        /// <returns>The single instance.</returns>
        public static ThemeChangeListener GetInstance()
        {
            // The instance is created once in the static field initializer, so every caller shares
            // one cookie; subscribing through a second instance would leave this one's cookie
            // unset.
            return singleton;
        }
        #endregion
        #region Subscribe

        /// <summary>
        /// Registers we are interested in broadcast messages.
        /// </summary>
        public void Subscribe()
        {
            try
            {
                // Reset first so that, if the shell or package service is missing or advising
                // fails, Unsubscribe sees VSCOOKIE_NIL and skips the unadvise call.
                this.docTableCookie = VSConstants.VSCOOKIE_NIL;

                IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
                if (packageService != null)
                {
                    //attempt to get necessary services
                    //-----------------------------------------------
                    IVsShell vsShell = packageService.GetService(typeof(SVsShell)) as IVsShell;
                    //check which ones are ok and act accordingly
                    //-----------------------------------------------
                    if (vsShell != null)
                    {
                        // The shell calls OnBroadcastMessage on this object until the cookie is
                        // passed back to UnadviseBroadcastMessages.
                        ErrorHandler.ThrowOnFailure(vsShell.AdviseBroadcastMessages(this,
                            out this.docTableCookie));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is reported and swallowed, so the add-in keeps loading without theme
                // updates.
                UnhandledExceptionManager.GenericExceptionHandler(ex);
            }
        }
        #endregion
        #region Unsubscribe

        /// <summary>
        /// Unregisters from broadcast messages, if necessary.
        /// </summary>
        public void Unsubscribe()
        {
            try
            {
                // A cookie of VSCOOKIE_NIL means no advise succeeded, so there is nothing to undo;
                // a second call also does nothing.
                if (this.docTableCookie != VSConstants.VSCOOKIE_NIL)
                {
                    IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
                    if (packageService != null)
                    {
                        IVsShell vsShell = packageService.GetService(typeof(SVsShell)) as IVsShell;
                        if (vsShell != null)
                        {
                            ErrorHandler.ThrowOnFailure(vsShell.UnadviseBroadcastMessages(this.docTableCookie));
                        }
                    }

                    // The cookie is cleared even when the shell could not be reached, so a later
                    // call never tries to unadvise a stale cookie.
                    this.docTableCookie = VSConstants.VSCOOKIE_NIL;
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.GenericExceptionHandler(ex);
            }
        }
        #endregion
        #endregion
        /// <summary>
        /// Handles the broadcast messages.
        /// </summary>
        /// <param name="msg">The message code.</param>
        /// <param name="wParam">The win parameter.</param>
        /// <param name="lParam">The l parameter.</param>
        /// <returns>Zero. Other values are reserved for future use.</returns>
        int IVsBroadcastMessageEvents.OnBroadcastMessage(uint msg, IntPtr wParam, IntPtr lParam)
        {
            // Only the two colour-related window messages are handled; all other broadcasts fall
            // through and still return S_OK.
            switch (msg)
            {
                // WM_SYSCOLORCHANGE is sent when system colours change, which can alter the
                // palette without a full theme change.
                case WM_SYSCOLORCHANGE:
                    UnhandledExceptionManager.LogHandler("OnBroadcastMessage: WM_SYSCOLORCHANGE");
                    {
                        // The theme service is looked up on every message rather than cached, so a
                        // service registered after subscription is still found.
                        ThemeService themeService = (ThemeService)ServiceManager.Services
                            .GetService(typeof(ThemeService));

                        if (themeService != null)
                        {
                            themeService.OnThemeChanged();
                        }
                    }
                    break;

                // WM_THEMECHANGED triggers the same refresh as a colour change; both paths call
                // OnThemeChanged once per message.
                case WM_THEMECHANGED:
                    UnhandledExceptionManager.LogHandler("OnBroadcastMessage: WM_THEMECHANGED");
                    {
                        ThemeService themeService = (ThemeService)ServiceManager.Services
                            .GetService(typeof(ThemeService));

                        if (themeService != null)
                        {
                            themeService.OnThemeChanged();
                        }
                    }
                    break;
            }

            // The return value is always S_OK whether or not the message was handled or the
            // service was found.
            return VSConstants.S_OK;
        }
    }
}
