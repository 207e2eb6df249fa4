/*
 * Opens the help file through the shell when this menu command runs, placing a bare or relative
 * file name in the entry assembly's folder and logging any failure.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.Util;

namespace Singletons
{
	internal class HelpCommand : MenuCommandBase
	{
		public HelpCommand()
		{
			base.CmdID = 8196U;
		}

		public override OLECMDF Status
		{
			get
			{
				return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
			}
		}

		public override void Execute(IntPtr pIn, IntPtr pOut)
		{
			try
			{
				ProcessStartInfo processStartInfo = Sentinel141.CreateStartInfo();
				// Shell execution lets the file path alone, passed as the arguments, open in
				// whatever program is registered for its type.
				processStartInfo.UseShellExecute = true;
				string text = "";
				string text2 = "GhostDoc.chm";
				string directoryName = Path.GetDirectoryName(text2);
				// The name has no directory part, so GetDirectoryName returns an empty string and
				// this branch joins it to the executable's folder.
				if (directoryName.Length == 0 || directoryName.StartsWith("."))
				{
					text = Path.Combine(Path.GetDirectoryName(new Uri(Assembly.GetEntryAssembly().CodeBase).LocalPath), Path.GetFileName(text2));
				}
				else
				{
					text = Path.GetFullPath(text2);
				}
				processStartInfo.Arguments = text;
				processStartInfo.WindowStyle = ProcessWindowStyle.Normal;
				Process.Start(processStartInfo);
			}
			catch (Exception ex)
			{
				LogBox.Instance.WriteError("HelpCommandImplementation -> Execute exception", ex);
			}
		}
	}
}
