/*
 * Opens a feedback page through the shell, passing a machine-keyed product hash, the assembly's
 * major version, a flag from HostBridge and the local UTC hour offset as query values. The command
 * is always reported enabled and supported. Any failure while building or launching the address is
 * logged rather than thrown.
 */
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;

namespace Analysis
{
	internal sealed class FeedbackCommand : GridRuleHandlerBase
	{
		public FeedbackCommand()
		{
			windowHandleValue = 8800;
		}

		public override OLECMDF CommandStatus()
		{
			return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
		}

		public override void ProcessMessage(IntPtr pvaIn, IntPtr pvaOut)
		{
			try
			{
				string text = Assembly.GetExecutingAssembly().GetName().Version.ToString();
				if (text != null)
				{
					if (text.Length > 0)
					{
						text = text.Substring(0, text.IndexOf('.'));
					}
				}
				// Stays true unless HostBridge reports trace off. If either HostBridge call
				// throws, the exception is swallowed and the flag stays true.
				bool flag = true;
				try
				{
					HostBridge.HasAccess();
					if (!HostBridge.IsTraceOn())
					{
						flag = false;
					}
				}
				catch (System.IO.FileNotFoundException)
				{
				}
				catch (Exception)
				{
				}
				TimeZone timeZone = TimeZone.CurrentTimeZone;
				TimeSpan utcOffset = timeZone.GetUtcOffset(DateTime.Now);
				// Only whole hours are used, so +5:30 yields +5 and -8:00 yields -8. Negative
				// values already carry their sign, so only non-negative ones get a plus prefix.
				int hours = utcOffset.Hours;
				string offsetText = hours.ToString();
				if (hours >= 0)
				{
					offsetText = string.Concat("+", offsetText);
				}
				string product = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.ProductBlob);
				ProcessStartInfo processStartInfo = new ProcessStartInfo();
				// UseShellExecute lets Process.Start open the formatted address with the system's
				// default handler. The invariant-culture format writes the bool as True or False.
				processStartInfo.UseShellExecute = true;
				CultureInfo cultureInfo = CultureInfo.InvariantCulture;
				string text2 = "http://vendor.example/support/feedback/?product={0}&version={1}&eval={2}&timezone=GMT{3}";
				object[] array = new object[4];
				array[0] = product;
				array[1] = text;
				array[2] = flag;
				array[3] = offsetText;
				processStartInfo.FileName = string.Format(cultureInfo, text2, array);
				processStartInfo.WindowStyle = ProcessWindowStyle.Normal;
				Process process = Process.Start(processStartInfo);
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}
	}
}
