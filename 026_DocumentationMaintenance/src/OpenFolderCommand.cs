using  TalreLio.CodeObjectModel.Reflection;
using  TalreLio.Core.Services;
using  TalreLio.GhostDoc.Platform;
using Microsoft.VisualStudio.OLE.Interop;
using System;
using System.Diagnostics;

namespace DocumentationMaintenance
{
	/// <summary>
	/// Command that opens the folder holding the configuration file in Windows Explorer. It is
	/// always enabled.
	/// </summary>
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
			// The folder is the directory part of the configuration file path, not the file
			// itself.
			OpenFolderInExplorer(DirectoryNameGetter.GetDirectoryName(
				GlyphMarker106.GetFilePath(StaticHolder119.Get())));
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
					Marker021.Create();
				SingletonHolder57.SetFileName(
					processStartInfo, "explorer");
				GlyphMarker63.SetArguments(
					processStartInfo, SingletonHolder0343.Format("/root,\"{0}\"", folder));
				ProcessShellExecuteSetter.Set(processStartInfo, true);

				Process process = GossipPeerList.Create();
				SelfInstanceHolder008.SetStartInfo(process, processStartInfo);
				bool started = SingletonHolder0774.Start(process);
			}
			catch (Exception ex)
			{
				// A failure to start Explorer is shown as an exclamation message. If no message
				// service is registered, the failure is silently dropped.
				IMessageService messageService =
					(IMessageService)ServiceManager.Services
						.GetService(ArchiveStorageGateway.GetTypeFromHandle(
						typeof(IMessageService).TypeHandle));
				if (messageService != null)
				{
					messageService.ShowExclamation(
						SingletonHolder0653.GetMessage(ex),
						GhostDoc.VersionIndependentName);
				}
			}
		}

		#endregion
	}
}
