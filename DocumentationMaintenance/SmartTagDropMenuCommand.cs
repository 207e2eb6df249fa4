/*
 * Shows a context menu at the screen position where the word of the active spelling entry ends, in
 * the document that DocumentLocator finds. HandleCommand asks TryGetPoint for a position and calls
 * the shell's ShowContextMenu only when one is found. TryGetPoint goes from the document path to
 * its text view, then to the spelling adornment and its active entry. It turns that word's line
 * and column into a point relative to the view window, then into screen coordinates. When any step
 * finds nothing, no menu is shown, and exceptions in HandleCommand are logged.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using EnvDTE;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using TalreLio.Core.Wrappers;
using TalreLio.Spelling;
using TalreLio.Util;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;

namespace DocumentationMaintenance
{
    internal class SmartTagDropMenuCommand : AddinAbstractCommand
	{
		[DllImport("user32.dll")]
		private static extern int ClientToScreen(IntPtr hWnd, ref POINT point);

		public SmartTagDropMenuCommand()
		{
			commandId = 8222u;
		}

		public override OLECMDF CommandFlags()
		{
			{
				// The command reports itself enabled at all times, whatever the editor state, so
				// HandleCommand must cope with having no document or word.
				return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
			}
		}

		public override void HandleCommand(IntPtr inArg, IntPtr outArg)
		{
			try
			{
				PackageService packageService = (PackageService)ServiceManager.Services.GetService(typeof(PackageService));

				IVsUIShell shell = (IVsUIShell)packageService.GetService(typeof(IVsUIShell));

				POINTS[] pts = new POINTS[1];

				Point pt;

                // When TryGetPoint returns false, for example because no spelling entry is active,
                // the command does nothing.
                if (TryGetPoint(ApplicationObject, out pt))
				{
					// POINTS stores shorts, so the int screen coordinates are narrowed by the
					// cast.
					pts[0].x = (short)pt.X;
					pts[0].y = (short)pt.Y;

					Guid guid = ComponentIdentifiers.GuidValue2;

					// The package's service provider is passed as the command target that receives
					// whatever command is picked from the menu.
					int result = shell.ShowContextMenu(
						0u,
						ref guid,
						320,
						pts,
						(IOleCommandTarget)packageService.ServiceProvider
					);
				}
			}
			catch(Exception ex)
			{
				// Failures are logged and swallowed, so an error never leaves the command handler.
				UnhandledExceptionManager.LogExceptionHandler("SmartTagDropMenuCommandImplementation -> Execute exception", ex);
			}
		}

		private bool TryGetPoint(EnvDTE._DTE application, out Point pt)
		{
			pt = new Point();

			// If the document lookup throws or finds nothing, filePath stays empty, the Length
			// check below fails, word stays null and the method returns false.
			string filePath = string.Empty;

			try
			{
				EnvDTE.Document doc = DocumentLocator.FindPeekDocument(application);

				if (doc != null)
				{
					filePath = doc.FullName;
				}
			}
			catch (Exception)
			{

			}

			IVsTextView view = DocumentLocator.FindTextViewByPath(filePath);

			if (view != null)
			{
				WordElement word = null;

				if (filePath != null && filePath.Length > 0)
				{
					// Only files that have an entry in the adornment manager's FileAdornments map
					// can supply a word.
					if (SpellingAdornmentManager.Instance().FileAdornments.ContainsKey(filePath))
					{
						SpellingFileAdornment adornment = SpellingAdornmentManager.Instance().FileAdornments[filePath];

                        if (adornment != null)
                        {
                            if (adornment.GetActiveEntry() != null)
                            {
                                word = adornment.GetActiveEntry().WordElement;
                            }
                        }
					}
				}

				if (word != null)
				{
					POINT[] pointOfView = new POINT[1];

					int hresult = view.GetPointOfLineColumn(
						(int)word.SourceLine.LineNumber + 1,
						(int)word.EndPosition.Column + 1,
						pointOfView
					);

					POINT screenPoint = default(POINT);

					screenPoint.x = pointOfView[0].x;
					screenPoint.y = pointOfView[0].y;

					// GetPointOfLineColumn gives coordinates relative to the view window, and
					// ClientToScreen converts them to the screen coordinates that ShowContextMenu
					// is given.
					int converted = ClientToScreen(view.GetWindowHandle(), ref screenPoint);

					pt.X = screenPoint.x;
					pt.Y = screenPoint.y;

					return true;
				}
			}

			return false;
		}
    }
}
