/*
 * Builds a registration dialog that fills in a mail address, a serial and a machine code, plus a
 * small dialog that shows three strings it is given. Only the registration constructor has visible
 * logic: it takes each value from its argument when one is supplied, and otherwise reads the
 * per-user registry value under a machine-hashed key, falling back to the global one. Event
 * handling, value combining, disposal and layout all pass the form instance to an Invoke call on a
 * static holder object.
 */
using Infragistics.Win.UltraWinEditors;
using Microsoft.Win32.SafeHandles;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Data.OleDb;
using System.Windows.Forms;
using System.IO;
using TalreLio.CodeItRight.Gui;
using TalreLio.Core;
using TalreLio.Core.Utils;
using System.Management;
using TalreLio.Core.ExceptionHandling;
using Analysis;

namespace TalreLio.CodeItRight
{
	public sealed class RegistrationForm : Form
	{
		private bool firstFlag;
		private bool secondFlag;
		private IContainer components;
		private Button btnOk;
		private Button btnCancel;
		private Label lblMail;
		private FlatTextBox txtMail;
		private FlatTextBox txtSerial;
		private Label lblSerial;
		private FlatTextBox txtCode;
		private Label lblCode;
		private FlatTextBox txtActivation;
		private Label lblActivation;
		private ErrorProvider errorProvider;
		private Button btnActivate;
		private Label lblNote;
		private Button btnOnline;
		private Timer firstTimer;
		private Timer secondTimer;

		/// <summary>
		/// Chains with two nulls, so both the mail and the serial come from the registry, then
		/// applies ControlFlagSetter and centers the form on screen.
		/// </summary>
		public RegistrationForm() : this(null, null)
		{
			ControlFlagSetter.Set(this, true);
			DualHolder016.Set(this, FormStartPosition.CenterScreen);
		}

		public RegistrationForm(string userName, string serial)
		{
			// Runs before any text box is touched, because the controls are only set up by this
			// call.
			InitializeComponent();

			if (userName != null &&
				userName.Length > 0) {
				txtMail.TextBox.Text = userName;
			} else {
				// If the per-user value is null or StringTrimmer leaves it empty, the global value
				// is used instead, even when that one is empty too.
				var regValue = RegistryAccess.GetStringRegistryValue(VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.UserMail), string.Empty);
				if (regValue == null || StringTrimmer.Invoke(regValue).Length == 0) {
					txtMail.TextBox.Text = RegistryAccess.GetGlobalStringRegistryValue(VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.UserMail), string.Empty);
				} else {
					txtMail.TextBox.Text = regValue;
				}
			}

			// A supplied serial skips both registry reads, but the trial check below can still
			// clear it.
			if (serial == null || serial.Length == 0) {
				serial = RegistryAccess.GetStringRegistryValue(VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.UniqueSerial), string.Empty);
				if (serial == null || StringTrimmer.Invoke(serial).Length == 0) {
					serial = RegistryAccess.GetGlobalStringRegistryValue(VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.UniqueSerial), string.Empty);
				}
			}

			try {
				// Its result is ignored; if it throws, the expiry check below is skipped.
				ConfigurationCache.IsOfflineMode();
				if (ConfigurationCache.IsTrialExpired()) {
					// An expired trial shows an empty serial field instead of the stored one.
					serial = string.Empty;
				}
			} catch (FileNotFoundException) {
			} catch (Exception ex) {
				UnhandledExceptionManager.GenericExceptionHandler(ex);
			}

			txtSerial.TextBox.Text = serial;
			// The machine code is always recomputed and never read from the registry.
			txtCode.TextBox.Text = MachineIdentity.GetMachineId();
		}

		/// <summary>
		/// Each handler passes the form, sender and args on unchanged, so the handling logic sits
		/// in the holder objects.
		/// </summary>
		private void HandleEvent1(object sender, EventArgs e)
		{
			ChannelHolder.Default.Invoke(this, sender, e);
		}

		private void HandleEvent2(object sender, EventArgs e)
		{
			EventHolder02.Default.Invoke(this, sender, e);
		}

		private void HandleEvent3(object sender, EventArgs e)
		{
			EventHolder03.Default.Invoke(this, sender, e);
		}

		private void HandleEvent4(object sender, EventArgs e)
		{
			GraniteHolder.FallbackInstance.Invoke(this, sender, e);
		}

		private void HandleEvent5(object sender, EventArgs e)
		{
			Capstan.Default.Invoke(this, sender, e);
		}

		private void HandleEvent6(object sender, EventArgs e)
		{
			ConfigTag.Empty.Invoke(this, sender, e);
		}

		private void HandleEvent7(object sender, EventArgs e)
		{
			EventHolder07.Default.Invoke(this, sender, e);
		}

		/// <summary>
		/// Passes all six strings along in order and returns the holder's result as is.
		/// </summary>
		private string CombineValues(string first, string second, string third, string fourth, string fifth, string sixth)
		{
			return CombineHolder.Default.Invoke(this, first, second, third, fourth, fifth, sixth);
		}

		private string ReadValue()
		{
			return CurrentHolder109.Current.Invoke(this);
		}

		protected override void Dispose(bool disposing)
		{
			SharedInstanceHolder83.Default.Invoke(this, disposing);
		}

		private void InitializeComponent()
		{
			SelfHolder092.Instance.Invoke(this);
		}
	}
}

namespace Analysis
{
	#region Using Directives

	using TalreLio.CodeItRight.Gui;
	using System.ComponentModel;
	using System.Data.OleDb;
	using System.Windows.Forms;

	#endregion

	internal sealed class DetailsDialog : Form
	{
		private IContainer components;
		private Label lblFirst;
		private FlatTextBox txtFirst;
		private FlatTextBox txtSecond;
		private Label lblSecond;
		private FlatTextBox txtThird;
		private Label lblThird;
		private Label lblHeader;
		private Button btnFirst;
		private Button btnSecond;

		/// <summary>
		/// The three strings are copied into the text boxes after the controls exist.
		/// </summary>
		public DetailsDialog(string first, string second, string third)
		{
			InitializeComponent();
			
			txtFirst.TextBox.Text = first;
			txtSecond.TextBox.Text = second;
			txtThird.TextBox.Text = third;
		}

		private void HandleEvent(object sender, EventArgs e)
		{
			DialogEventHolder.Default.Invoke(this, sender, e);
		}

		protected override void Dispose(bool disposing)
		{
			InstanceHolder0463.Default.Invoke(this, disposing);
		}

		private void InitializeComponent()
		{
			CurrentHolder096.Current.Invoke(this);
		}
	}
}
