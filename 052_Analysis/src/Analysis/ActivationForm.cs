/*
 * Collects a registration name and key, stores them in the registry and activates the licence
 * through a web service. Clicking Activate runs three one-shot timers in turn: save, verify and
 * activate. Between steps it busy-waits on the shared stepDone flag with Application.DoEvents, so
 * each Tick runs on the UI thread before the next step begins. The verify step fills the shared
 * checks array. The click handler and the activate step read that array to decide whether to keep,
 * clear or restore the stored name and key. The form also opens the options dialog and the
 * purchase page.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using System.Reflection;

using Infragistics.Win.Misc;

using TalreLio.CodeItRight.RulesEngine;
using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.References;
using TalreLio.CodeItRight.WS.LicenseActivation;


using Constants = TalreLio.Core.Constants;
using ServiceManager = TalreLio.Core.Services.ServiceManager;
using FileUtilityService = TalreLio.Core.Services.FileUtilityService;
using IAmbienceAddInService = TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService;
using IHandledExceptionService = TalreLio.CodeObjectModel.Reflection.IHandledExceptionService;
using OptionType = TalreLio.CodeObjectModel.Reflection.OptionType;
using UnhandledExceptionManager =
    TalreLio.Core.ExceptionHandling.UnhandledExceptionManager;
using GuiHelper = TalreLio.Core.Win32.GuiHelper;
using OptionsDialog = TalreLio.CodeItRight.Gui.Dialogs.OptionsDialog;
using WinWrapper = TalreLio.Core.Utils.WinWrapper;
using RegistryAccess = TalreLio.Core.Utils.RegistryAccess;
using ProxyHelper = TalreLio.Core.Utils.ProxyHelper;
using IPropertyService = TalreLio.CodeObjectModel.Reflection.IPropertyService;
using RefactorDialogUtility =
    TalreLio.CodeItRight.Gui.Utils.RefactorDialogUtility;
using FlatTextBox = TalreLio.CodeItRight.Gui.FlatTextBox;
using CustomMessageBox2 = TalreLio.GhostDoc.Gui.CustomMessageBox;

namespace Analysis
{
	/// <summary>
	///		Dialog that stores the registration name and key and activates the
	///		licence through the activation web service.
	/// </summary>
	internal sealed class ActivationForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Set to true by each timer's Tick when its step ends. ActivateButton_Click spins on it
		/// and must reset it to false before arming the next timer, or the next wait would end at
		/// once.
		/// </summary>
		private bool stepDone;
		/// <summary>
		/// Filled by VerifyTimer_Tick with 25 alternating values: even indices hold the add-in
		/// availability and odd indices hold its negation. ActivateTimer_Tick rewrites the array in
		/// the same pattern with false when activation fails. It is null until the verify step has
		/// run.
		/// </summary>
		private bool[] checks;
		private System.Windows.Forms.Label productNameLabel;
		private System.Windows.Forms.Label versionLabel;
		private System.Windows.Forms.Label copyrightLabel;
		private System.Windows.Forms.Label separatorLabel;
		private System.Windows.Forms.PictureBox logoPictureBox;
		private System.Windows.Forms.Label keyLabel;
		private System.Windows.Forms.Label nameLabel;
		private FlatTextBox nameTextBox;
		private FlatTextBox keyTextBox;
		private UltraButton closeButton;
		private System.Windows.Forms.ToolTip toolTip;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.LinkLabel purchaseLinkLabel;
		private UltraButton activateButton;
		/// <summary>
		/// The three timers are disabled at creation and each fires once, because every Tick
		/// handler disables its own timer first.
		/// </summary>
		private System.Windows.Forms.Timer saveTimer;
		private System.Windows.Forms.Timer verifyTimer;
		private System.Windows.Forms.Timer activateTimer;
		private System.Windows.Forms.Label hintLabel;
		private System.Windows.Forms.LinkLabel optionsLinkLabel;
		private System.Windows.Forms.Label statusLabel;

		/// <summary>
		/// On screens above 96 DPI the client area grows from the designed 460x220 to 515x226.
		/// </summary>
		public ActivationForm()
		{
			InitializeComponent();
			productNameLabel.Text = RefactorDialogUtility.GetOfficialName();
			string version = VersionInfo.BuildVersionString();
			versionLabel.Text = string.Format(
				VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.VersionFormat), version);
			int dpi = GuiHelper.GetDPI();
			if (dpi > 96) {
				ClientSize = new Size(515, 226);
			}
		}

		private void InitializeComponent()
		{
			components = new Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ActivationForm));
			activateButton = new UltraButton();
			productNameLabel = new System.Windows.Forms.Label();
			versionLabel = new System.Windows.Forms.Label();
			copyrightLabel = new System.Windows.Forms.Label();
			separatorLabel = new System.Windows.Forms.Label();
			logoPictureBox = new System.Windows.Forms.PictureBox();
			keyLabel = new System.Windows.Forms.Label();
			nameLabel = new System.Windows.Forms.Label();
			nameTextBox = new FlatTextBox();
			keyTextBox = new FlatTextBox();
			closeButton = new UltraButton();
			toolTip = new System.Windows.Forms.ToolTip(components);
			purchaseLinkLabel = new System.Windows.Forms.LinkLabel();
			saveTimer = new System.Windows.Forms.Timer();
			verifyTimer = new System.Windows.Forms.Timer();
			activateTimer = new System.Windows.Forms.Timer();
			hintLabel = new System.Windows.Forms.Label();
			optionsLinkLabel = new System.Windows.Forms.LinkLabel();
			statusLabel = new System.Windows.Forms.Label();
			SuspendLayout();
			// 
			// activateButton
			// 
			activateButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			int dpi = GuiHelper.GetDPI();
			if (dpi > 96) {
				activateButton.Location = new Point(269, 167);
			} else {
				activateButton.Location = new Point(274, 167);
			}
			activateButton.DialogResult = DialogResult.None;
			activateButton.Size = new Size(94, 25);
			activateButton.TabIndex = 13;
			activateButton.Text = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.ActivateButtonText);
			activateButton.Click += new EventHandler(ActivateButton_Click);
			// 
			// productNameLabel
			// 
			productNameLabel.AutoSize = true;
			productNameLabel.Location = new Point(108, 12);
			productNameLabel.Size = new Size(66, 14);
			productNameLabel.TabIndex = 1;
			// 
			// versionLabel
			// 
			versionLabel.AutoSize = true;
			versionLabel.Location = new Point(108, 29);
			versionLabel.Size = new Size(161, 14);
			versionLabel.TabIndex = 2;
			// 
			// copyrightLabel
			// 
			copyrightLabel.AutoSize = true;
			copyrightLabel.Location = new Point(108, 46);
			copyrightLabel.Size = new Size(334, 14);
			copyrightLabel.TabIndex = 3;
			object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
			copyrightLabel.Text = ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
			// 
			// separatorLabel
			// 
			separatorLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			separatorLabel.BorderStyle = BorderStyle.Fixed3D;
			separatorLabel.Location = new Point(6, 154);
			separatorLabel.Size = new Size(447, 2);
			separatorLabel.TabIndex = 18;
			// 
			// logoPictureBox
			// 
			logoPictureBox.Image = (Image)resources.GetObject("pictureBox1.Image");
			logoPictureBox.Location = new Point(6, 6);
			logoPictureBox.Size = new Size(95, 139);
			logoPictureBox.TabIndex = 5;
			logoPictureBox.TabStop = false;
			// 
			// keyLabel
			// 
			keyLabel.AutoSize = true;
			keyLabel.Location = new Point(108, 108);
			keyLabel.Size = new Size(78, 14);
			keyLabel.TabIndex = 6;
			keyLabel.Text = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.KeyLabelText);
			// 
			// nameLabel
			// 
			nameLabel.AutoSize = true;
			nameLabel.Location = new Point(108, 82);
			nameLabel.Size = new Size(65, 14);
			nameLabel.TabIndex = 4;
			nameLabel.Text = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.NameLabelText);
			// 
			// nameTextBox
			// 
			nameTextBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			nameTextBox.BackColor = SystemColors.Window;
			nameTextBox.Location = new Point(210, 75);
			nameTextBox.Size = new Size(240, 22);
			nameTextBox.TabIndex = 5;
			// 
			// keyTextBox
			// 
			keyTextBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			keyTextBox.BackColor = SystemColors.Window;
			keyTextBox.Location = new Point(210, 101);
			keyTextBox.Size = new Size(240, 22);
			keyTextBox.TabIndex = 7;
			// 
			// closeButton
			// 
			closeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			closeButton.DialogResult = DialogResult.Cancel;
			closeButton.Location = new Point(376, 167);
			closeButton.Size = new Size(74, 25);
			closeButton.TabIndex = 14;
			closeButton.Text = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.CloseButtonText);
			closeButton.Click += new EventHandler(CloseButton_Click);
			// 
			// saveTimer
			// 
			saveTimer.Enabled = false;
			saveTimer.Interval = 500;
			saveTimer.Tick += new EventHandler(SaveTimer_Tick);
			// 
			// verifyTimer
			// 
			verifyTimer.Enabled = false;
			verifyTimer.Interval = 500;
			verifyTimer.Tick += new EventHandler(VerifyTimer_Tick);
			// 
			// activateTimer
			// 
			activateTimer.Enabled = false;
			activateTimer.Interval = 500;
			activateTimer.Tick += new EventHandler(ActivateTimer_Tick);
			// 
			// hintLabel
			// 
			hintLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			hintLabel.AutoSize = true;
			if (dpi > 96) {
				hintLabel.Location = new Point(269, 196);
			} else {
				hintLabel.Location = new Point(274, 196);
			}
			hintLabel.Size = new Size(65, 21);
			hintLabel.TabIndex = 8;
			hintLabel.Text = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.HintLabelText);
			// 
			// statusLabel
			// 
			statusLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			statusLabel.Location = new Point(6, 176);
			statusLabel.Font = new Font(Font, FontStyle.Bold);
			statusLabel.Size = new Size(260, 21);
			statusLabel.TextAlign = ContentAlignment.TopRight;
			statusLabel.TabIndex = 10;
			statusLabel.Text = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.StatusLabelText);
			statusLabel.Visible = false;
			// 
			// optionsLinkLabel
			// 
			optionsLinkLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			optionsLinkLabel.AutoSize = true;
			optionsLinkLabel.Location = new Point(6, 196);
			optionsLinkLabel.Size = new Size(65, 21);
			optionsLinkLabel.TabIndex = 9;
			optionsLinkLabel.Text = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.OptionsLinkText);
			optionsLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(OptionsLinkLabel_LinkClicked);
			// 
			// purchaseLinkLabel
			// 
			purchaseLinkLabel.AutoSize = true;
			purchaseLinkLabel.Location = new Point(210, 131);
			purchaseLinkLabel.Size = new Size(158, 25);
			purchaseLinkLabel.TabIndex = 19;
			purchaseLinkLabel.Text = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.PurchaseLinkText);
			toolTip.SetToolTip(purchaseLinkLabel, VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.PurchaseUrl));
			purchaseLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(PurchaseLinkLabel_LinkClicked);
			// 
			// ActivationForm
			// 
			AcceptButton = activateButton;
			CancelButton = closeButton;
			ClientSize = new Size(460, 220);
			ControlBox = true;
			Controls.AddRange(new Control[] {
				purchaseLinkLabel,
				closeButton,
				keyLabel,
				nameLabel,
				copyrightLabel,
				versionLabel,
				productNameLabel,
				keyTextBox,
				nameTextBox,
				separatorLabel,
				logoPictureBox,
				hintLabel,
				optionsLinkLabel,
				statusLabel,
				activateButton});
			Font = new Font("Tahoma", 8.25f);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.FormTitle);
			ResumeLayout(false);
		}

		#region Event handlers
		/// <summary>
		/// Opens the options dialog owned by the host application window. If the readiness or trace
		/// check throws, rule updates are turned off and the Visual Studio flag stays false. On OK
		/// the solution violation view is refreshed when the grid service and its view exist.
		/// </summary>
		private void OptionsLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			try {
				Icon icon = IconResources.App;
				bool installedFromVS = false;
				bool sudoRuleUpdate = true;
				try {
					OptionStore.CheckReady();
					installedFromVS = !HostBridge.IsTraceOn();
				} catch (System.IO.FileNotFoundException) {
					sudoRuleUpdate = false;
				} catch (Exception) {
					sudoRuleUpdate = false;
				}
				IProfileService ps = (IProfileService)ServiceManager.Services.GetService(typeof(IProfileService));

				using (OptionsDialog form = new OptionsDialog(
						   icon, OptionType.Manager, installedFromVS, sudoRuleUpdate, ps.GetProfileNames())) {
					WinWrapper win32window = new WinWrapper();
					IAmbienceAddInService ambienceService =
						(IAmbienceAddInService)ServiceManager.Services.GetService(
						typeof(IAmbienceAddInService));
					win32window.applicationObject = ambienceService.ApplicationObject;
					if (form.ShowDialog(win32window) == DialogResult.OK) {
						ViolationViewGridService gridService = (ViolationViewGridService)
							ServiceManager.Services.GetService(typeof(ViolationViewGridService));
						if (gridService != null) {
							if (gridService.SolutionView() != null) {
								gridService.SolutionView().RefreshView();
							}
						}
					}
				}
			} catch (InsufficientMemoryException) {
				// Memory exhaustion is rethrown rather than passed to the handled-exception
				// service like other failures.
				throw;
			} catch (OutOfMemoryException) {
				throw;
			} catch (Exception ex) {
				IHandledExceptionService service = (IHandledExceptionService)
					ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				service.HandledExceptionHandler(ex);
			}
		}

		private void SaveTimer_Tick(object sender, EventArgs e)
		{
			// Disabling first makes this a single-shot step even though the timer would otherwise
			// keep ticking every 500 ms.
			saveTimer.Enabled = false;
			// save registration name + key
			RegistryAccess.SetStringRegistryValue(
				VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.RegistrationNameKey), nameTextBox.TextBox.Text);
			// Stores the key in its dashed form from GetFormattedKey, so
			// SendRegistrationDataToServer later reads the formatted value.
			RegistryAccess.SetStringRegistryValue(
				VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.RegistrationCodeKey), GetFormattedKey());
			stepDone = true;
		}

		private void VerifyTimer_Tick(object sender, EventArgs e)
		{
			verifyTimer.Enabled = false;
			// A new array is made on each verification, so values left by an earlier failed
			// activation do not carry over.
			checks = new bool[25];
			bool available = CheckAddInAvailability();
			for (int i = 0; i < checks.Length; i++) {
				if ((i % 2) == 0) {
					checks[i] = available;
				} else {
					checks[i] = !available;
				}
			}
			stepDone = true;
		}

		private void ActivateTimer_Tick(object sender, EventArgs e)
		{
			activateTimer.Enabled = false;
			// checks[3] is odd-indexed, so the server is contacted only when the add-in was found
			// available.
			if (!checks[3]) {
				bool activated = SendRegistrationDataToServer();
				// On failure every even index becomes false. The click handler then sees checks[4]
				// as false and restores the previous name and key.
				if (!activated) {
					bool value = false;
					for (int i = 0; i < checks.Length; i++) {
						if ((i % 2) == 0) {
							checks[i] = value;
						} else {
							checks[i] = !value;
						}
					}
				} else {
					MessageBox.Show(this,
						VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.ActivationSucceededMessage),
						Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				}
			}
			stepDone = true;
		}

		private void ActivateButton_Click(object sender, EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			try {
				// Reads the values stored before this attempt so they can be written back if the
				// add-in is missing or activation fails.
				Thread.Sleep(500);
				string previousName = RegistryAccess.GetStringRegistryValue(
					VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.RegistrationNameKey), String.Empty);
				string previousKey = RegistryAccess.GetStringRegistryValue(
					VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.RegistrationCodeKey), String.Empty);

				saveTimer.Enabled = true;
				// Pumps messages until SaveTimer_Tick sets the flag. The timer's Tick can only
				// fire through this message loop.
				while (!stepDone) {
					Application.DoEvents();
				}
				stepDone = false;

				verifyTimer.Enabled = true;
				while (!stepDone) {
					Application.DoEvents();
				}
				// checks[2], checks[4] and checks[10] are even-indexed and are all false when the
				// add-in is unavailable. In that case the stored values are cleared, the message
				// is shown, the previous values are written back and the form closes.
				if (!checks[2]) {
					RegistryAccess.SetStringRegistryValue(
						VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.RegistrationNameKey), String.Empty);
					RegistryAccess.SetStringRegistryValue(
						VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.RegistrationCodeKey), String.Empty);
					MessageBox.Show(this,
						VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.AddInUnavailableMessage),
						Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
				if (!checks[4]) {
					RegistryAccess.SetStringRegistryValue(
						VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.RegistrationNameKey), previousName);
					RegistryAccess.SetStringRegistryValue(
						VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.RegistrationCodeKey), previousKey);
				}
				if (!checks[10]) {
					Close();
					return;
				}
				// checks[1] is odd-indexed, so it is false when the add-in is available. The newly
				// saved name and key are then copied into the property service.
				if (!checks[1]) {
					IPropertyService propertyService = (IPropertyService)
						ServiceManager.Services.GetService(typeof(IPropertyService));
					propertyService.SetProperty(
						VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.RegistrationNameKey),
						RegistryAccess.GetStringRegistryValue(
							VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.RegistrationNameKey), String.Empty));
					propertyService.SetProperty(
						VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.RegistrationCodeKey),
						RegistryAccess.GetStringRegistryValue(
							VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.RegistrationCodeKey), String.Empty));
				}
				// The reset is here rather than right after the verify wait, because stepDone
				// stayed true from that step.
				stepDone = false;

				activateTimer.Enabled = true;
				while (!stepDone) {
					Application.DoEvents();
				}
				// After a failed activation checks[4] is false, so the registry returns to the
				// name and key held before the click. After success it stays true and the new
				// values remain.
				if (!checks[4]) {
					RegistryAccess.SetStringRegistryValue(
						VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.RegistrationNameKey), previousName);
					RegistryAccess.SetStringRegistryValue(
						VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.RegistrationCodeKey), previousKey);
				}
			} finally {
				Cursor.Current = Cursors.Default;
				// The form closes however the steps end, including after an exception.
				Close();
			}
		}

		private void PurchaseLinkLabel_LinkClicked(object sender, EventArgs e)
		{
			try {
				ProcessStartInfo startInfo = new ProcessStartInfo();
				startInfo.UseShellExecute = true;
				startInfo.FileName = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.PurchaseUrl);
				startInfo.WindowStyle = ProcessWindowStyle.Normal;
				// The URL opens through the shell in the default handler. Any failure is only
				// logged.
				Process.Start(startInfo);
			} catch (Exception ex) {
				IHandledExceptionService service = (IHandledExceptionService)
					ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				service.LogExceptionHandler(ex);
			}
		}

		private void CloseButton_Click(object sender, EventArgs e)
		{
			Close();
		}
		#endregion

		#region Private methods
        /// <summary>
        /// Treats the add-in as available when HostBridge.HasAccess returns without throwing. A
        /// missing file gives false silently, while other exceptions are reported before returning
        /// false.
        /// </summary>
        private static bool CheckAddInAvailability()
        {
            try {
                HostBridge.HasAccess();
                return true;
            } catch (System.IO.FileNotFoundException) {
                return false;
            } catch (Exception ex) {
                IHandledExceptionService service = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                service.HandledExceptionHandler(ex);
                return false;
            }
        }
		/// <summary>
		/// Returns the entered registration key in its dashed form.
		/// </summary>
		/// <returns>
		/// The formatted registration key.
		/// </returns>
		private string GetFormattedKey()
		{
			string key = keyTextBox.TextBox.Text.Trim();
			// A trimmed key containing a dash past position 0 is returned unchanged unless it is
			// 29 characters long. A dash-free key is returned unchanged unless it is 25 characters
			// long. An empty key is therefore returned as empty.
			if (key.IndexOf("-") > 0 && key.Length != 29) {
				return key;
			} else if (key.IndexOf("-") == -1 && key.Length != 25) {
				return key;
			}
			
			// Splits 25 characters into five groups of five with dashes between them, giving 29
			// characters, e.g. ABCDEFGHIJKLMNOPQRSTUVWXY becomes ABCDE-FGHIJ-KLMNO-PQRST-UVWXY.
			if (key.Length == 25) {
				System.Text.StringBuilder stringbuilder1 = new System.Text.StringBuilder(key);
				System.Text.StringBuilder sb = new System.Text.StringBuilder(29);
				for (int a = 0; a < 5; a++) {
					sb.Append(stringbuilder1[a]);
				}
				sb.Append("-");
				for (int a = 5; a < 10; a++) {
					sb.Append(stringbuilder1[a]);
				}
				sb.Append("-");
				for (int a = 10; a < 15; a++) {
					sb.Append(stringbuilder1[a]);
				}
				sb.Append("-");
				for (int a = 15; a < 20; a++) {
					sb.Append(stringbuilder1[a]);
				}
				sb.Append("-");
				for (int a = 20; a < 25; a++) {
					sb.Append(stringbuilder1[a]);
				}
				return sb.ToString();
			}
			return key;
		}

		private bool SendRegistrationDataToServer()
		{
			// wait cursor
			Cursor.Current = Cursors.WaitCursor;
			// form label
			statusLabel.Visible = true;
            // The button stays disabled after success and after errors with an empty message. It
            // is re-enabled only when a non-empty error is shown.
            activateButton.Enabled = false;
			// do background processing
			Application.DoEvents();
			string error = null;
            IHandledExceptionService service =
				(IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
			try {
				// These are the values SaveTimer_Tick wrote, or those restored for the property
				// service, not the live text boxes.
				string regName = 
					RegistryAccess.GetStringRegistryValue(
					VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.RegistrationNameKey), String.Empty);
				string regKey =
					RegistryAccess.GetStringRegistryValue(
					VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.RegistrationCodeKey), String.Empty);
                string regLic = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.LicenseType);
                if (regLic != null) {
                    // A 7-character licence type is cut to its first 3 characters. Other lengths
                    // are sent as they are.
                    if (regLic.Length == 7) {
                        regLic = regLic.Substring(0, 3);
                    }
                }
				// get version
				RemoteLoader remoteLoader = new RemoteLoader();

				string instVersion = remoteLoader.GetAssemblyVersion(
					FileUtilityService.InstalledAppPath +
					"TalreLio.CodeItRight.dll",
					UnhandledExceptionManager.LogFileName);
				if (instVersion != null) {
					// 5.1.1.0
					if (instVersion.Length > 2) {
						if (instVersion.EndsWith(".0")) {
							instVersion = instVersion.Substring(
								0, instVersion.Length - 2);		// 5.1.1
						}
					}
				}
				string machineId = MachineIdentity.GetMachineId();
				string cirVersion = Constants.Version;

				// Six fields are joined with "|". A seventh field, computed from the joined text
				// itself, is then appended before the payload is passed through GetLicenseKey to
				// the service.
				string strRegData = regName + "|" + regKey.Trim() + "|" + regLic + "|" +
                                    instVersion + "|" + machineId + "|" + cirVersion;
				strRegData = strRegData + "|" + NativeMethods.GetNativeLastMessage(strRegData);
				Application.DoEvents();

				// create Web Service proxy
				CirLicenseActivation licActiv = new CirLicenseActivation();
				licActiv.Proxy = ProxyHelper.GetProxy();
				// pass all reg info to method
				ActivationInfo ai = licActiv.ActivateEx(new RuleAddinConfiguration().GetLicenseKey(strRegData));
				if (ai == null) {
					service.LogHandler("Activation information is null.");
					error = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.ActivationServiceError);
				} else {
					// Only an exact match with the expected status string counts as success. Any
					// other status takes the server's message as the error text.
					if (ai.Status == VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.SuccessStatus)) {
						return true;
					} else {
						service.LogHandler(
							"Activation failed: \"" + (ai.Message ?? String.Empty) + "\"");
						error = ai.Message;
					}
				}
			} catch (Exception ex) {
				service.LogExceptionHandler(ex);
				// A thrown exception is logged and replaced by the generic service error, so the
				// user never sees the exception text.
				error = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.ActivationServiceError);
			} finally {
				// This runs on the success return as well, so the status label is always hidden
				// again.
				statusLabel.Visible = false;
				Application.DoEvents();
			}

			if (error != null) {
				// A null or empty server message shows no dialog, and the method still returns
				// false.
				if (error.Length > 0) {
					WinWrapper win32window = new WinWrapper();
					IAmbienceAddInService ambienceService =
						(IAmbienceAddInService)ServiceManager.Services.GetService(
						typeof(IAmbienceAddInService));
					win32window.applicationObject = ambienceService.ApplicationObject;
					using (CustomMessageBox2 dlg = new CustomMessageBox2(
						VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.ActivationFailedTitle), error)) {
						dlg.ShowDialog(win32window);
					}
                    activateButton.Enabled = true;
				}
			}
			return false;
		}
		#endregion
	}
}
