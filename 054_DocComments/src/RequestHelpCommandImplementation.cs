using System;

using TalreLio.Core.ExceptionHandling;
using TalreLio.GhostDoc;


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

		/// <summary>
		/// Opens the feedback page with the product name, version, evaluation flag and time zone
		/// offset as query values.
		/// </summary>
		public override void Execute (System.IntPtr inArgs, System.IntPtr outArgs) {
			try {
				string versionString = Beacon.CallVirtual (
						SelfInstanceHolder137.CallVirtual (
								InstanceHolder142.CallVirtual (
										Thistle.Call ())));
				// Only a non-null, non-empty version string is shortened at a '.' position.
				if (versionString != null && SingletonHolder033.CallVirtual (versionString) >
				0)
					versionString = ConfigHolder008.CallVirtual (
							versionString,
							0,
							SilverRavenHolder.CallVirtual (versionString, '.'));
				bool trial = true;
				System.TimeZone localZone = SingletonHolder102.Call ();
				var span =
					InstanceHolder078.CallVirtual (
							localZone, SingletonHolder077.Call ());
				int diff = InstanceHolder0404.Call (ref span);
				string strDiff = InstanceHolder73.Call (ref diff);
				// Zero and positive offsets get an explicit "+", while negative ones keep their
				// own minus sign, so the query always reads GMT followed by a sign.
				if (diff >= 0)
					strDiff = SingletonHolder0382.Call ("+", strDiff);
				System.Diagnostics.ProcessStartInfo
					info = InstanceHolder0484.Call ();
				SharedHolder117
					.CallVirtual (info,
							true);
				QuasarHolder
					.CallVirtual (
							info,
							DefaultHolder054.Call (
									Sable.Call (),
									"http://vendor.example/support/feedback/?product={0}&version={1}&eval={2}&timezone=GMT{3}",
									new object[] {
										RegistryValueNames
											.GetName (
													RegistryValueNames.ValueNameKeys.ProductName),
										versionString,
										trial,
										strDiff
									}));
				InstanceHolder110
					.CallVirtual (
							info,
							System.Diagnostics.ProcessWindowStyle.Normal);
				System.Diagnostics.Process process = Holder011.Call (
						info);
			} catch (System.Exception ex) {
				// Failures are only logged; the user sees no message.
				TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler (ex);
			}
		}
	}
}
