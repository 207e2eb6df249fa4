/*
 * Declares managed COM interop types for the SHDocVw browser library: an enum of command-state
 * codes, a dispatch event interface for the shell namespace control, and delegate types for
 * browser event handlers. The Guid, InterfaceType and DispId attributes let the runtime bind these
 * managed types to the registered COM type library, so their values must match that library
 * exactly. None of these types holds state. Event sources call the AxSHDocVw delegates with a
 * sender and an argument object that carries each event's data.
 */
using System;
using System.Runtime.InteropServices;

namespace SHDocVw
{
	/// <summary>
	/// The Guid ties this enum to its type library entry; changing it breaks the match with the COM
	/// definition.
	/// </summary>
	[Guid("34A226E0-DF30-11CF-89A9-00A0C9054129")]
	[TypeLibType((short) 0)]
	public enum CommandStateChangeConstants
	{
		/// <summary>
		/// COM passes these as raw integers, so the numbers must stay as they are. The value -1 is
		/// kept apart from the positive codes, which name single commands.
		/// </summary>
		CSC_UPDATECOMMANDS = -1,
		CSC_NAVIGATEFORWARD = 1,
		CSC_NAVIGATEBACK = 2
	}
	
	/// <summary>
	/// As an IDispatch interface, callers invoke its members by DispId through late binding rather
	/// than by vtable slot, so the order of the declarations below does not matter.
	/// </summary>
	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("55136806-B2DE-11D1-B9F2-00A0C98BC547"), TypeLibType(0x1000)]
	public interface DShellNameSpaceEvents
	{
		/// <summary>
		/// DispId 4 is declared first although it has the highest id, which is harmless because
		/// binding goes by id, not position.
		/// </summary>
		[DispId(4)]
		void Initialized();
		/// <summary>
		/// The strings are marshaled as BSTR, the COM string type, and every other argument arrives
		/// as a 32-bit integer.
		/// </summary>
		[DispId(1)]
		void FavoritesSelectionChange(int cItems, int hItem, [MarshalAs(UnmanagedType.BStr)] string strName, [MarshalAs(UnmanagedType.BStr)] string strUrl, int cVisits, [MarshalAs(UnmanagedType.BStr)] string strDate, int fAvailableOffline);
		[DispId(2)]
		void SelectionChange();
		[DispId(3)]
		void DoubleClick();
	}
	
	/// <summary>
	/// Takes no arguments, which matches DoubleClick above, so a handler learns nothing beyond the
	/// fact that the event fired.
	/// </summary>
	public delegate void DShellNameSpaceEvents_DoubleClickEventHandler();
}

namespace AxSHDocVw
{
	/// <summary>
	/// Every delegate in this namespace takes the sender and one event object, which holds the data
	/// for that single event.
	/// </summary>
	public delegate void DWebBrowserEvents2_BeforeNavigate2EventHandler(object sender, DWebBrowserEvents2_BeforeNavigate2Event e);
	public delegate void DWebBrowserEvents2_ClientToHostWindowEventHandler(object sender, DWebBrowserEvents2_ClientToHostWindowEvent e);
	public delegate void DWebBrowserEvents2_CommandStateChangeEventHandler(object sender, DWebBrowserEvents2_CommandStateChangeEvent e);
	public delegate void DWebBrowserEvents2_DocumentCompleteEventHandler(object sender, DWebBrowserEvents2_DocumentCompleteEvent e);
	public delegate void DWebBrowserEvents2_FileDownloadEventHandler(object sender, DWebBrowserEvents2_FileDownloadEvent e);
	public delegate void DWebBrowserEvents2_NavigateComplete2EventHandler(object sender, DWebBrowserEvents2_NavigateComplete2Event e);
	public delegate void DWebBrowserEvents2_NavigateErrorEventHandler(object sender, DWebBrowserEvents2_NavigateErrorEvent e);
	public delegate void DWebBrowserEvents2_NewWindow2EventHandler(object sender, DWebBrowserEvents2_NewWindow2Event e);
	public delegate void DWebBrowserEvents2_NewWindow3EventHandler(object sender, DWebBrowserEvents2_NewWindow3Event e);
	public delegate void DWebBrowserEvents2_OnFullScreenEventHandler(object sender, DWebBrowserEvents2_OnFullScreenEvent e);
	public delegate void DWebBrowserEvents2_OnMenuBarEventHandler(object sender, DWebBrowserEvents2_OnMenuBarEvent e);
	public delegate void DWebBrowserEvents2_OnStatusBarEventHandler(object sender, DWebBrowserEvents2_OnStatusBarEvent e);
	public delegate void DWebBrowserEvents2_OnTheaterModeEventHandler(object sender, DWebBrowserEvents2_OnTheaterModeEvent e);
	public delegate void DWebBrowserEvents2_OnToolBarEventHandler(object sender, DWebBrowserEvents2_OnToolBarEvent e);
	public delegate void DWebBrowserEvents2_OnVisibleEventHandler(object sender, DWebBrowserEvents2_OnVisibleEvent e);
	public delegate void DWebBrowserEvents2_PrintTemplateInstantiationEventHandler(object sender, DWebBrowserEvents2_PrintTemplateInstantiationEvent e);
	public delegate void DWebBrowserEvents2_PrintTemplateTeardownEventHandler(object sender, DWebBrowserEvents2_PrintTemplateTeardownEvent e);
	public delegate void DWebBrowserEvents2_PrivacyImpactedStateChangeEventHandler(object sender, DWebBrowserEvents2_PrivacyImpactedStateChangeEvent e);
	public delegate void DWebBrowserEvents2_ProgressChangeEventHandler(object sender, DWebBrowserEvents2_ProgressChangeEvent e);
	public delegate void DWebBrowserEvents2_PropertyChangeEventHandler(object sender, DWebBrowserEvents2_PropertyChangeEvent e);
	public delegate void DWebBrowserEvents2_SetSecureLockIconEventHandler(object sender, DWebBrowserEvents2_SetSecureLockIconEvent e);
	public delegate void DWebBrowserEvents2_StatusTextChangeEventHandler(object sender, DWebBrowserEvents2_StatusTextChangeEvent e);
	public delegate void DWebBrowserEvents2_TitleChangeEventHandler(object sender, DWebBrowserEvents2_TitleChangeEvent e);
	public delegate void DWebBrowserEvents2_UpdatePageStatusEventHandler(object sender, DWebBrowserEvents2_UpdatePageStatusEvent e);
	public delegate void DWebBrowserEvents2_WindowClosingEventHandler(object sender, DWebBrowserEvents2_WindowClosingEvent e);
	public delegate void DWebBrowserEvents2_WindowSetHeightEventHandler(object sender, DWebBrowserEvents2_WindowSetHeightEvent e);
	public delegate void DWebBrowserEvents2_WindowSetLeftEventHandler(object sender, DWebBrowserEvents2_WindowSetLeftEvent e);
	public delegate void DWebBrowserEvents2_WindowSetResizableEventHandler(object sender, DWebBrowserEvents2_WindowSetResizableEvent e);
	public delegate void DWebBrowserEvents2_WindowSetTopEventHandler(object sender, DWebBrowserEvents2_WindowSetTopEvent e);
	public delegate void DWebBrowserEvents2_WindowSetWidthEventHandler(object sender, DWebBrowserEvents2_WindowSetWidthEvent e);
}
