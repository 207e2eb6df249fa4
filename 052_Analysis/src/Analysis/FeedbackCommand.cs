using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using System;
using System.Diagnostics;
using System.Globalization;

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
				// Keeps only the text before the first '.' when the string is non-empty, so the
				// page gets a short version rather than the full one.
				string text = SelfHolder134.Invoke(HeaderToken.Invoke(AssemblyNameHelper.Invoke(AssemblyAccessor.Invoke())));
				if (text != null)
				{
					if (SingletonHolder0913.Invoke(text) > 0)
					{
						text = StringSlicer.Invoke(text, 0, SharedInstanceHolder94.Invoke(text, '.'));
					}
				}
				// Starts as true and is cleared only when access succeeds and tracing is off; any
				// exception leaves it true, and it is sent as the eval value.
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
				TimeZone timeZone = SingletonHolder082.Invoke();
				TimeSpan utcOffset = InstanceHolder0872.Invoke(timeZone, SingletonHolder004.Invoke());
				int hours = SharedInstanceHolder99.Invoke(ref utcOffset);
				string offsetText = IntFormatter.FormatLineCount(ref hours);
				// Zero and positive hours get an explicit "+", so the zone reads GMT+0 or GMT+2,
				// while negatives keep their own sign, as in GMT-5.
				if (hours >= 0)
				{
					offsetText = SingletonHolder0832.Invoke("+", offsetText);
				}
				string product = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.ProductBlob);
				ProcessStartInfo processStartInfo = DuneHolder.Invoke();
				InstanceHolder119.Invoke(processStartInfo, true);
				CultureInfo cultureInfo = UmbraSignal.Invoke();
				string text2 = "http://vendor.example/support/feedback/?product={0}&version={1}&eval={2}&timezone=GMT{3}";
				object[] array = new object[4];
				array[0] = product;
				array[1] = text;
				array[2] = flag;
				array[3] = offsetText;
				StaticHolder043.Invoke(processStartInfo, SelfHolder103.Invoke(cultureInfo, text2, array));
				SingletonHolder1213.Invoke(processStartInfo, ProcessWindowStyle.Normal);
				Process process = InstanceHolder0764.Invoke(processStartInfo);
			}
			catch (Exception ex)
			{
				// Any failure is logged and swallowed, so the command never throws back into the
				// environment.
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}
	}
}
