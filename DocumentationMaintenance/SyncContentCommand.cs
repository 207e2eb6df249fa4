/*
 * Adds a command that is enabled only while the active DTE document is open in a document window.
 * Running it creates a ViewGeneratedXmlCommand and calls its RunPreview, logging any exception.
 */
using System;
using System.Web;

using EnvDTE;
using EnvDTE80;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using System.Diagnostics.CodeAnalysis;
using TalreLio.Core.Wrappers;
using TalreLio.Core.ExceptionHandling;

namespace DocumentationMaintenance
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    internal class SyncContentCommand : ActiveCodeDocument
	{
		public SyncContentCommand()
		{
			commandId = 8223u;
		}

		public override OLECMDF CommandFlags()
		{
			{
				// Before the DTE application object is available, the command is reported as
				// supported but disabled.
				if (ApplicationObject == null)
				{
					return OLECMDF.OLECMDF_SUPPORTED;
				}

				try
				{
					EnvDTE.Document doc = DTEWrapper.GetActiveDocument(ApplicationObject);

					if (doc == null)
					{
						return OLECMDF.OLECMDF_SUPPORTED;
					}

					// A document with no window, or one shown in a window that is not a document
					// window, leaves the command disabled.
					if (DocumentWrapper.GetWindow(doc) == null || DocumentWrapper.GetWindow(doc).Type != vsWindowType.vsWindowTypeDocument)
					{
						return OLECMDF.OLECMDF_SUPPORTED;
					}
				}
				catch (Exception)
				{
					// Any exception while checking the document also leaves the command disabled
					// instead of failing the status query.
					return OLECMDF.OLECMDF_SUPPORTED;
				}

				return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
			}
		}

		public override void HandleCommand(IntPtr inArg, IntPtr outArg)
		{
			try
			{
				// A new preview command is built on every run, so nothing is kept between runs.
				ViewGeneratedXmlCommand previewCommand = new ViewGeneratedXmlCommand();

				previewCommand.RunPreview(
					ApplicationObject,
					false,
					true
				);
			}
			catch (Exception ex)
			{
				// Errors from the preview are logged here and not rethrown.
				UnhandledExceptionManager.LogExceptionHandler("SyncContentCommandImplementation -> Execute exception", ex);
			}
		}
    }
}
