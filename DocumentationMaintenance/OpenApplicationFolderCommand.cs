/*
 * Opens the application directory in Windows Explorer. CommandFlags always reports the command
 * enabled, and HandleCommand passes TalreLio.Core.Constants.ApplicationDirectory to a private
 * helper that starts explorer through the shell.
 */
using  TalreLio.CodeObjectModel.Reflection;
using  TalreLio.Core.Services;
using  TalreLio.GhostDoc.Platform;
using Microsoft.VisualStudio.OLE.Interop;
using System;
using System.Diagnostics;

namespace DocumentationMaintenance
{
	internal class OpenApplicationFolderCommand :
		AddinAbstractCommand
	{

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the 
		/// <see cref="OpenApplicationFolderCommand" /> class.
		/// </summary>
		public OpenApplicationFolderCommand()
		{
			// AbstractCommand
			commandId = 8260U;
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
			OpenFolderInExplorer(TalreLio.Core.Constants.ApplicationDirectory);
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
				// The folder is quoted after /root, so a path containing spaces reaches explorer
				// as one argument, rooted at that folder.
				processStartInfo.Arguments = string.Format("/root,\"{0}\"", folder);
				processStartInfo.UseShellExecute = true;

				Process process = new Process();
				process.StartInfo = processStartInfo;
				bool started = process.Start();
			}
			catch (Exception ex)
			{
				// A start failure is shown as an exclamation only when an IMessageService is
				// registered; without one the exception is swallowed.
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
