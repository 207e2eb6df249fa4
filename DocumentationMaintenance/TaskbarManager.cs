/*
 * Hooks two Visual Studio shell event sources and reacts to them. SystemThemeListener subscribes
 * to broadcast window messages and asks the theme service to re-check the theme on colour or theme
 * changes. DebuggerModeListener tracks the debugger mode: while debugging it stops and clears the
 * documentation work, and on return to design mode it restarts that work. Each listener is reached
 * through a static shared instance and must be registered before it gets events. Each keeps the
 * subscription cookie it needs to unregister.
 */
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using System;

namespace DocumentationMaintenance
{
	internal class SystemThemeListener : IVsBroadcastMessageEvents
	{
		/// <summary>
		/// Zero marks "not subscribed"; Unregister only calls the shell when the cookie differs
		/// from it.
		/// </summary>
		private const uint UninitializedCookie = 0u;

		private const uint WM_SYSCOLORCHANGE = 21u;

		private const uint WM_THEMECHANGED = 794u;

		private uint vsShellCookie;

		private static SystemThemeListener instance = new SystemThemeListener();

		public SystemThemeListener()
		{
		}

		public static SystemThemeListener GetInstance()
		{
			return instance;
		}

		public void Register()
		{
			try
			{
				// Reset before advising so that a failed service lookup leaves the cookie at zero
				// and a later Unregister does nothing.
				this.vsShellCookie = UninitializedCookie;
				IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
				if (packageService != null)
				{
					IVsShell vsService = packageService.GetService(typeof(SVsShell)) as IVsShell;
					if (vsService != null)
					{
						int result = vsService.AdviseBroadcastMessages(this, out this.vsShellCookie);
					}
				}
			}
			catch (Exception ex)
			{
				// Any exception is handed to the shared handler rather than thrown, so a failed
				// registration does not stop the caller.
				UnhandledExceptionManager.GenericExceptionHandler(ex);
			}
		}

		public void Unregister()
		{
			try
			{
				if (this.vsShellCookie != UninitializedCookie)
				{
					IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
					if (packageService != null)
					{
						IVsShell vsService = packageService.GetService(typeof(SVsShell)) as IVsShell;
						if (vsService != null)
						{
							int result = vsService.UnadviseBroadcastMessages(this.vsShellCookie);
						}
					}
					// Cleared even when the shell service could not be found, so a second
					// Unregister is a no-op.
					this.vsShellCookie = UninitializedCookie;
				}
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.GenericExceptionHandler(ex);
			}
		}

		int IVsBroadcastMessageEvents.OnBroadcastMessage(uint msg, IntPtr wParam, IntPtr lParam)
		{
			// Only these two messages are acted on; every other broadcast is ignored.
			switch (msg)
			{
			case WM_SYSCOLORCHANGE:
			{
				UnhandledExceptionManager.LogHandler("OnBroadcastMessage: WM_SYSCOLORCHANGE");
				ThemeService themeService = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));
				if (themeService != null)
				{
					themeService.RaiseThemeChangedIfChanged();
				}
				break;
			}
			case WM_THEMECHANGED:
			{
				UnhandledExceptionManager.LogHandler("OnBroadcastMessage: WM_THEMECHANGED");
				ThemeService themeService = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));
				if (themeService != null)
				{
					themeService.RaiseThemeChangedIfChanged();
				}
				break;
			}
			}
			// Always reports 0 (success) to the shell, whether or not the message was handled.
			return 0;
		}
	}

	internal class DebuggerModeListener : IVsDebuggerEvents
	{
		private const uint UninitializedCookie = 0u;

		private uint adviseCookie;

		private DBGMODE debugMode;

		private static DebuggerModeListener instance = new DebuggerModeListener();

		public DebuggerModeListener()
		{
			// The listener starts out assuming design mode, so IsDebugging is false until the
			// first mode change arrives.
			this.debugMode = DBGMODE.DBGMODE_Design;
		}

		public static DebuggerModeListener GetInstance()
		{
			return instance;
		}

		public bool IsDebugging()
		{
			return this.debugMode != DBGMODE.DBGMODE_Design;
		}

		public void Register()
		{
			try
			{
				this.adviseCookie = UninitializedCookie;
				IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
				if (packageService != null)
				{
					IVsDebugger vsService = packageService.GetService(typeof(IVsDebugger)) as IVsDebugger;
					if (vsService != null)
					{
						// ThrowOnFailure turns a failing status into an exception, which the catch
						// below passes to the shared handler.
						int result = ErrorHandler.ThrowOnFailure(vsService.AdviseDebuggerEvents(this, out this.adviseCookie));
					}
				}
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.GenericExceptionHandler(ex);
			}
		}

		public void Unregister()
		{
			try
			{
				if (this.adviseCookie != UninitializedCookie)
				{
					IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
					if (packageService != null)
					{
						IVsDebugger vsService = packageService.GetService(typeof(IVsDebugger)) as IVsDebugger;
						if (vsService != null)
						{
							int result = ErrorHandler.ThrowOnFailure(vsService.UnadviseDebuggerEvents(this.adviseCookie));
						}
					}
					this.adviseCookie = UninitializedCookie;
				}
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.GenericExceptionHandler(ex);
			}
		}

		public int OnModeChange(DBGMODE dbgmodeNew)
		{
			this.debugMode = dbgmodeNew;
			// The mode is stored before acting, so IsDebugging already reflects it while the work
			// below runs.
			switch (dbgmodeNew)
			{
			case DBGMODE.DBGMODE_Break:
			case DBGMODE.DBGMODE_Run:
			case DBGMODE.DBGMODE_Enc:
			case DBGMODE.DBGMODE_EncMask:
				// Any running, break or edit-and-continue mode stops the document timer, cancels
				// pending maintenance, resets the worker pool and removes all editor adornments.
				RunningDocumentTablesEventHandler.Instance.DisposeTimer();
				((DocumentationMaintenanceService)ServiceManager.Services.GetService(typeof(DocumentationMaintenanceService))).Cancel();
				DocumentationMaintenanceWorkersPool.Instance().Reset();
				AdornmentManager.Instance().ClearAll();
				break;
			case DBGMODE.DBGMODE_Design:
				// Back in design mode, open documents are refreshed only when the editor hints
				// setting is on (false if unset), and the document handler is started in either
				// case.
				if (((IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService))).GetProperty("ShowDocumentationHintsInEditor", false))
				{
					RunningDocumentTablesEventHandler.Instance.RefreshOpenDocuments(true, false);
				}
				RunningDocumentTablesEventHandler.Instance.Start();
				break;
			}
			return 0;
		}
	}
}
