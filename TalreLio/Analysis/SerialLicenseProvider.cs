using System;
using System.Collections;
using System.ComponentModel;

using TalreLio.Core;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.CodeObjectModel.Reflection;

namespace Analysis
{
	/// <summary>
	/// Licence provider that grants a component licence from the registered serial number. The
	/// result of the last check is kept in static fields, which the accessor methods return.
	/// </summary>
	internal sealed class SerialLicenseProvider : LicenseProvider
	{
		private const int maxUsers = 30;
		private const string exception = "Your license is invalid.";
		const string htmlBody = "<html><body>{0}</body></html>";
		private static string licensee;
		private static string licenseStatus;
		private static bool limited = false;

		/// <summary>
		/// Stays -1 until a check changes it, and GetRemainingDays returns it unchanged.
		/// </summary>
		private static Int32 users = -1;
		private static string isValidString = "unknown";
		private static string verifyCode = String.Empty;

		/// <summary>
		/// Returns the limited flag as set by the last check, which is false before any check has
		/// run.
		/// </summary>
		public static bool IsLicensed()
		{
			return limited;
		}

		public static string GetEdition()
		{
			return isValidString;
		}

		public static Int32 GetRemainingDays()
		{
			return users;
		}

		public static string GetLicenseName()
		{
			return verifyCode;
		}

		/// <summary>
		/// Gets the product identifier.
		/// </summary>
		/// <returns></returns>
		public static string GetProductId()
		{
			return "0xAC8503";
		}

		/// <summary>
		/// Gets the license for the specified type.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="type">The type.</param>
		/// <param name="instance">The instance.</param>
		/// <param name="allowExceptions">if set to <c>true</c> [allow exceptions].</param>
		/// <returns></returns>
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			// Only runtime usage is checked. With a null context or at design time, null is
			// returned and no exception is thrown.
			if (context != null && context.UsageMode == LicenseUsageMode.Runtime)
			{
				if (IsValid())
				{
					return new TalreLio.CodeItRight.Gui.Licensing.CIRLicense(type);
				}
				else
				{
					// When exceptions are not allowed, an invalid serial yields null instead of a
					// licence.
					if (allowExceptions)
						throw new LicenseException(type, instance, exception);
				}
			}
			return null;
		}

		/// <summary>
		/// Determines whether the registered serial number is valid.
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if the registered serial number is valid; otherwise, <c>false</c>.
		/// </returns>
		private static bool IsValid()
		{
			// The rejected list is rebuilt on every call, before the registry is read.
			ArrayList mac = GetMAC();
			try
			{
				// The per-user value is read first. The machine-wide value is used only when that
				// one is null or blank.
				string registeredNumbers = RegistryAccess.GetStringRegistryValue("SerialNumber", String.Empty);
				if (registeredNumbers == null || registeredNumbers.Trim().Length == 0)
				{
					registeredNumbers = RegistryAccess.GetGlobalStringRegistryValue("SerialNumber", String.Empty);
				}
				if (registeredNumbers != null && registeredNumbers.Trim().Length > 0)
				{
					registeredNumbers = registeredNumbers.Trim();
					// A 35-character value can start with the generated name, followed by a dash.
					// Five characters are removed, then the dash. Example: 35 - 5 - 1 leaves 29,
					// the length checked next.
					if (registeredNumbers.Length == 35)
					{
						string defaultCode = NativeMethods.GenerateUniqueName();
                        if (!StringUtility.IsNullOrWhiteSpace(defaultCode))
                        {
                            if (registeredNumbers.StartsWith(defaultCode, StringComparison.CurrentCultureIgnoreCase))
                            {
                                registeredNumbers = registeredNumbers.Substring(5);
                                // After removing five of 35 characters, 30 remain, so index 0
                                // always exists here.
                                if (registeredNumbers[0] == '-')
                                    registeredNumbers = registeredNumbers.Substring(1);
                            }
                        }
					}

					// Any length other than 29 sets limited, sets users to maxUsers and returns
					// true, because 30 is not negative.
					if (registeredNumbers.Length == 29)
					{
						limited = false;
						users = 0;
					}
					else
					{
						limited = true;
						users = maxUsers;
						return users >= 0;
					}

					if (users == maxUsers)
					{
						for (int i = 0, total = mac.Count; i < total; i++)
						{
							if (String.Compare(registeredNumbers, (string)mac[i], StringComparison.OrdinalIgnoreCase) == 0)
							{
								limited = false;
                                users = -1;
								return false;
							}
						}
						isValidString = "1";
						return true;
					}
				}
			}
			catch (Exception ex)
			{
				// Any exception during the check goes to the handled-exception service, and the
				// method then returns false.
				IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				handledExceptionService.HandledExceptionHandler(ex);
			}

			return false;
		}

		/// <summary>
		/// Gets the serial numbers that are rejected.
		/// </summary>
		/// <returns></returns>
		private static ArrayList GetMAC()
		{
			// Six entries, each a machine-key hash of a stored blob, added in a fixed order.
			ArrayList macAddresses = new ArrayList();
			macAddresses.Add(VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.BlockedSerial1));
			macAddresses.Add(VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.BlockedSerial2));
			macAddresses.Add(VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.BlockedSerial3));
			macAddresses.Add(VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.BlockedSerial4));
			macAddresses.Add(VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.BlockedSerial5));
			macAddresses.Add(VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.BlockedSerial6));

			return macAddresses;
		}

		/// <summary>
		/// Asks the user whether to run the licensing command.
		/// </summary>
		private static void AskForLicenseEmail()
		{
			// The registration command runs only on a Yes answer. It is disposed after processing
			// a message with zero handles.
			IMessageService messageService = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
			if (messageService.AskExclamation(VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.LicensePrompt), Constants.ApplicationShortName, System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
			{
				CommandRegistryService commandRegistry = (CommandRegistryService)ServiceManager.Services.GetService(typeof(CommandRegistryService));
				uint command = 8742;
				using (GridRuleHandlerBase oleCommand = commandRegistry.FindCommand(command))
				{
					oleCommand.ProcessMessage(IntPtr.Zero, IntPtr.Zero);
				}
			}
		}

		/// <summary>
		/// Display texts are HTML fragments. Where {0} appears, it takes a user count.
		/// </summary>
		private enum LicenseEdition
		{
			[ElementText("Unregistered")]
			Unregistered = -1,
			[ElementText("<font color='navy' face='tahoma' size='3'>Personal, 1 user</font>")]
			Personal = 0,
			[ElementText("<font color='black' face='tahoma' size='3'>Professional, 1-{0} users</font>")]
			Professional = 1,
			[ElementText("<font color='black' face='tahoma' size='3'>Team,  1-{0} users</font>")]
			Team = 2,
			[ElementText("<font color='black' face='tahoma' size='3'>Enterprise, 1-{0} users</font>")]
			Enterprise = 3,
			[ElementText("<font color='black' face='tahoma' size='3'>Solo, 1 user</font>")]
			Solo = 4,
		}
	}
}
