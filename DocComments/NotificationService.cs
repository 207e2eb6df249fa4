/*
 * Shows popup balloons next to the caret or the active editor view. The parameterless
 * ShowProTeaser takes the active document's full name from the environment and passes it to the
 * overload. The overload uses that file's text view as the owner window if one is found, and the
 * main window otherwise. It then reads the caret position and places a fixed teaser balloon beside
 * it. The error, warning and info methods differ only in the icon they pass to one balloon
 * routine, which logs the message before showing it.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualStudio.TextManager.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.GhostDoc.Gui.Growls;
using EnvDTE;
using EnvDTE80;

namespace DocComments
{
	internal class NotificationService : MessageService
	{
		public NotificationService(DTE2 dte) : base(dte)
		{
		}

		public void ShowProTeaser()
		{
			try
			{
				DTE2 dte = null;
				// Both overloads get the environment from this service instead of the DTE2 given
				// to the constructor. With no service or no application object, they return
				// without showing anything.
				IAmbienceAddInService ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
				if (ambienceAddInService != null)
				{
					dte = ambienceAddInService.ApplicationObject;
				}
				if (dte == null)
				{
					return;
				}
				// Stays null when no document is active, and the overload then gets null as the
				// file name.
				string text = null;
				Document activeDocument = dte.ActiveDocument;
				if (activeDocument != null)
				{
					text = activeDocument.FullName;
				}
				ShowProTeaser(text);
			}
			catch (Exception ex)
			{
				// Exceptions from the lookup or the display are logged here instead of being
				// passed to the caller.
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}

		public void ShowProTeaser(string text)
		{
			DTE2 dte = null;
			IAmbienceAddInService ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
			if (ambienceAddInService != null)
			{
				dte = ambienceAddInService.ApplicationObject;
			}
			if (dte == null)
			{
				return;
			}
			IntPtr hwnd = IntPtr.Zero;
			// The main window handle is the fallback owner, and it is replaced below when a text
			// view for the file is found.
			hwnd = new IntPtr(dte.MainWindow.HWnd.ToInt64());
			IVsTextView textView = WindowHelper.FindTextView(text);
			if (textView != null)
			{
				hwnd = textView.GetWindowHandle();
			}
			HandleRef hWndOwner = new HandleRef(dte.MainWindow, hwnd);
			PopupPlacement.NativePoint caret;
			bool flag = PopupPlacement.GetCaretPosition(hWndOwner, out caret);
			TeaserBalloon balloon = new TeaserBalloon("<p>This feature is available in the Pro version.</p><p><a href=\"http://vendor.example/fwlink/gd-growl/product\">GhostDoc Pro</a> adds flexible and compliant comment templates, intelligent source code spell checker, effortless generation of help documentation, and improves productivity via batch actions as well as documentation quality and maintenance tools.</p>", "<p><a href=\"http://vendor.example/fwlink/gd-growl/benefits-pro\">Learn more about GhostDoc Pro</a></p>", 135, 0x14);
			// Puts the balloon's right edge at the caret: for example, a caret X of 800 and a
			// width of 300 give a left edge of 500.
			balloon.Location = new System.Drawing.Point(caret.X - balloon.Width, caret.Y);
			balloon.Show(true);
		}

		public void ShowErrorMessage(string text)
		{
			this.ShowGrowlMessageBox(text, MessageBoxIcon.Hand);
		}

		public void ShowWarningMessage(string text)
		{
			this.ShowGrowlMessageBox(text, MessageBoxIcon.Exclamation);
		}

		public void ShowInfoMessage(string text)
		{
			this.ShowGrowlMessageBox(text, MessageBoxIcon.Asterisk);
		}

		private void ShowGrowlMessageBox(string message, MessageBoxIcon icon)
		{
			// Every message is also written to the log with a fixed prefix.
			UnhandledExceptionManager.LogHandler(string.Concat("ShowGrowlMessageBox: ", message));
			PopupPlacement.Rect caret = WindowHelper.GetActiveViewHandle();
			MessageBoxBalloon balloon = new MessageBoxBalloon(message, icon);
			// Uses the same right alignment as the teaser, but anchors to the active view
			// rectangle instead of the caret.
			balloon.Location = new System.Drawing.Point(caret.X - balloon.Width, caret.Y);
			balloon.Show(false);
		}
	}
}
