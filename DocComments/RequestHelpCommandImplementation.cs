/*
 * Opens a feedback web page through the shell, passing the product name, version, evaluation flag
 * and local UTC offset as query parameters. Errors are logged, not rethrown.
 */
using System;

using TalreLio.Core.ExceptionHandling;
using TalreLio.GhostDoc;
using System.Globalization;
using System.Reflection;
using System.Diagnostics;


namespace DocComments {
	///<summary>
	///  RequestHelp
	///</summary>
	internal class
		FeedbackCommand
		:
			CommandHandler {
		#region Constructors
		public FeedbackCommand () => commandId = 0x2023;

		#endregion
		[System.Runtime.CompilerServices.SpecialName]
		public override Microsoft.VisualStudio.OLE.Interop.OLECMDF CommandFlags() =>
			Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED |
			Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_ENABLED;

		public override void Execute (System.IntPtr inArgs, System.IntPtr outArgs) {
			try {
				string versionString = Assembly.GetExecutingAssembly().GetName().Version.ToString();
				if (versionString != null && versionString.Length >
				0)
					versionString = versionString.Substring(0, versionString.LastIndexOf('.'));
				// This flag is always true here, so the eval parameter is formatted as True.
				bool trial = true;
				System.TimeZone localZone = TimeZone.CurrentTimeZone;
				var span =
					localZone.GetUtcOffset(DateTime.Now);
				// Only whole hours are used, so a +5:30 offset gives 5. Non-negative values get a
				// plus sign, so UTC+0 yields +0 and UTC-5 yields -5.
				int diff = span.Hours;
				string strDiff = diff.ToString(CultureInfo.InvariantCulture);
				if (diff >= 0)
					strDiff = string.Concat("+", strDiff);
				System.Diagnostics.ProcessStartInfo
					info = new ProcessStartInfo();
				info.UseShellExecute = true;
				// The invariant culture keeps the formatted values independent of the user's
				// locale. The resulting address is opened by shell execution.
				info.FileName = string.Format(CultureInfo.InvariantCulture, "http://vendor.example/support/feedback/?product={0}&version={1}&eval={2}&timezone=GMT{3}", new object[] {
										RegistryValueNames
											.GetName (
													RegistryValueNames.ValueNameKeys.ProductName),
										versionString,
										trial,
										strDiff
									});
				info.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
				System.Diagnostics.Process process = Process.Start(info);
			} catch (System.Exception ex) {
				TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler (ex);
			}
		}
	}
}
