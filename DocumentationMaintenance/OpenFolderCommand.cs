/*
 * Opens the folder that contains the executing assembly in Windows Explorer. CommandFlags always
 * reports the command enabled, and HandleCommand passes that directory to a private helper that
 * starts explorer through the shell.
 */
using  TalreLio.CodeObjectModel.Reflection;
using  TalreLio.Core.Services;
using  TalreLio.GhostDoc.Platform;
using Microsoft.VisualStudio.OLE.Interop;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace DocumentationMaintenance
{
	internal class OpenFolderCommand :
		AddinAbstractCommand
	{

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the 
		/// <see cref="OpenFolderCommand" /> class.
		/// </summary>
		public OpenFolderCommand()
		{
			// AbstractCommand
			commandId = 8259U;
		}

		#endregion

		#region Public Methods


		/// <copydoc cref="AddinAbstractCommand.CommandFlags" />
		public override OLECMDF CommandFlags()
		{
			return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
		}

		/// <copydoc cref="AddinAbstractCommand.HandleCommand" />
		public override void HandleCommand(IntPtr variantIn, IntPtr variantOut)
		{
			// The directory comes from the executing assembly's Location, so it is the folder the
			// add-in assembly was loaded from.
			OpenFolderInExplorer(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Opens the specified folder in explorer.
		/// </summary>
		/// <param name="folder">The folder to be opened in explorer.</param>
		private void OpenFolderInExplorer(string folder)
		{
			try
			{
				ProcessStartInfo processStartInfo =
					new ProcessStartInfo();
				processStartInfo.FileName = "explorer";
				// Quoting the folder after /root keeps a path with spaces as one argument and
				// makes it explorer's root.
				processStartInfo.Arguments = string.Format("/root,\"{0}\"", folder);
				processStartInfo.UseShellExecute = true;

				Process process = new Process();
				process.StartInfo = processStartInfo;
				bool started = process.Start();
			}
			catch (Exception ex)
			{
				// Without a registered IMessageService a failure to start explorer goes
				// unreported.
				IMessageService messageService =
					(IMessageService)ServiceManager.Services
						.GetService(typeof(IMessageService));
				if (messageService != null)
				{
					messageService.ShowExclamation(
						ex.Message,
						GhostDoc.VersionIndependentName);
				}
			}
		}

		#endregion
	}
}
