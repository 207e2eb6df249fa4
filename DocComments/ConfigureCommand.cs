/*
 * Opens the rule configuration options dialog and holds a mutex named after the command's type, so
 * only one dialog is open at a time. The dialog edits a copy of the configuration built from its
 * XML text. Only an OK result copies the XML back and saves the file. Automatic refresh of the
 * file is switched off while the dialog is shown.
 */
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.GhostDoc;
using System;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.VisualStudio.OLE.Interop;
using EnvDTE80;
using EnvDTE;

namespace DocComments {

	internal class ConfigureCommand : CommandHandler {
		/// <summary>
		/// Set at the start of ShowConfiguration and closed and nulled in its finally block, so it
		/// is null between calls.
		/// </summary>
		private Mutex _configurationMutex;
		private bool _ownsMutex;

		public ConfigureCommand() {
			CommandId = 8193u;
		}

		public override OLECMDF CommandFlags() {
			return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
		}

		public override void Execute(nint variantIn, nint variantOut) {
			ShowConfiguration(GetDte(), OptionType.None);
		}

		public void ShowConfiguration(_DTE dte, OptionType optionType) {
			// initiallyOwned is true: if the named mutex already exists, for example held by
			// another Visual Studio instance, _ownsMutex comes back false and the dialog is
			// refused.
			_configurationMutex = new Mutex(true, GetType().FullName, out _ownsMutex);

			if (!_ownsMutex) {
				_configurationMutex.Close();
				_configurationMutex = null;

				NotificationService notificationService = (NotificationService)ServiceManager.Services.GetService(typeof(NotificationService));
				notificationService.ShowWarningMessage(string.Concat("The configuration dialog is already open for", Environment.NewLine, "a different instance of Visual Studio"));
				return;
			}

			try {
				IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));

				if (packageService != null) {
					if (packageService.ServiceProvider != null) {
						RuleConfigurationFile configurationFile = ((VsPackage)packageService.ServiceProvider).RuleConfigurationFile;

						if (configurationFile != null) {
							configurationFile.AutomaticRefreshEnabled = false;

							RuleConfiguration configuration = new RuleConfiguration();
							// Round-tripping through XML gives the form a separate copy, so
							// cancelling discards the edits without touching the live
							// configuration.
							configuration.SetXmlText(configurationFile.Configuration.GetXmlText());

							OptionsForm form = new(configurationFile, configuration, optionType);

							try {
								if (form.ShowDialog(GetOwnerWindow()) == DialogResult.OK) {
									configurationFile.Configuration.SetXmlText(configuration.GetXmlText());

									configurationFile.Save();
								}
							} finally {
								if (form != null) {
									form.Dispose();
								}
							}

							configurationFile.AutomaticRefreshEnabled = true;
						}
					}
				}
			} finally {
				// ReleaseMutex must run on the owning thread before Close, and the flag is cleared
				// so the next call starts unowned.
				if (_ownsMutex) {
					_configurationMutex.ReleaseMutex();
					_ownsMutex = false;
				}

				_configurationMutex.Close();
				_configurationMutex = null;
			}
		}
	}
}
