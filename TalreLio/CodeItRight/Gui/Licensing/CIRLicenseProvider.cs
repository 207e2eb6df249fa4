/*
 * Decides at runtime whether a license is granted by checking a serial number stored in the
 * registry. GetLicense delegates to ValidateSerialNumber, which trims the serial, may strip a
 * machine-derived prefix, and then chooses a mode by the remaining length. The outcome is kept in
 * static fields exposed by the static properties, so those hold their defaults until GetLicense
 * has run in runtime mode.
 */
using System;
using System.Collections;
using System.Text;
using System.ComponentModel;

using TalreLio.Core.Utils;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using Support;

namespace TalreLio.CodeItRight.Gui.Licensing
{
	public sealed class CIRLicenseProvider : LicenseProvider
	{
		/// <summary>
		/// Each ElementText holds display markup; the {0} in the multi-user editions takes a user
		/// count.
		/// </summary>
		private enum LicenseEdition
		{
			[ElementText("Unregistered")]
			Unregistered = -1,
			[ElementText("<font color='navy' face='tahoma' size='3'>Personal, 1 user</font>")]
			Personal = 0,
			[ElementText("<font color='black' face='tahoma' size='3'>Professional, 1-{0} users</font>")]
			Professional = 0x1,
			[ElementText("<font color='black' face='tahoma' size='3'>Team,  1-{0} users</font>")]
			Team = 0x2,
			[ElementText("<font color='black' face='tahoma' size='3'>Enterprise, 1-{0} users</font>")]
			Enterprise = 0x3,
			[ElementText("<font color='black' face='tahoma' size='3'>Solo, 1 user</font>")]
			Solo = 0x4
		}

		/// <summary>
		/// Stays -1 until validation runs; becomes 0 for a 29-character serial or EVAL_PERIOD for
		/// an evaluation.
		/// </summary>
		private static int _evalPeriod = -1;
		private static string _registeredTo = "unknown";
		private static string _expirationDate = string.Empty;
		private static bool _isEval = false;

		private const int EVAL_PERIOD = 30;
		private const string MSG_INVALID_LICENSE = "Your license is invalid.";
		private const string PATTERN_ERROR_TEXT = "<html><body>{0}</body></html>";

		private static string EMAIL_MD5_UPDATES;
		private static string EVAL_CODE_MD5;

		public CIRLicenseProvider()
		{
		}

		public static bool IsEval
		{
			get { return _isEval; }
		}

		public static string NumberCopiesRegistered
		{
			get { return _registeredTo; }
		}

		public static int RestEvalPeriod
		{
			get { return _evalPeriod; }
		}

		public static string ExpirationDate
		{
			get { return _expirationDate; }
		}

		public static string EvalCodeTemp
		{
			get { return "0xAC8503"; }
		}

		#region Public Methods

		/// <summary>
		/// Design-time requests always get null whatever the serial; at runtime a failed check
		/// throws only when allowExceptions is true.
		/// </summary>
		public override License GetLicense(LicenseContext context, System.Type type, object instance, bool 
			allowExceptions)
		{
			if (context == null)
				return null;

			if (context.UsageMode == LicenseUsageMode.Runtime)
			{
				if (ValidateSerialNumber())
				{
					return new CIRLicense(type);
				}
				if (allowExceptions)
				{
					throw new LicenseException(type, instance, MSG_INVALID_LICENSE);
				}
				return null;
			}
			return null;
		}

		#endregion

		#region Private Methods
		
		/// <summary>
		/// A missing, null or blank registry value skips every branch and returns false.
		/// </summary>
		private static bool ValidateSerialNumber()
		{
			ArrayList emailMD5Collection = MD5;
			try
			{
				if (RegistryAccess.IsRegistryKeyValueExist("SerialNumber"))
				{
					string userSerial = RegistryAccess.GetStringRegistryValue("SerialNumber", string.Empty);
					if (userSerial != null)
					{
						if (userSerial.Trim().Length > 0)
						{
							userSerial = userSerial.Trim();
							// A matching prefix drops five characters and then a leading hyphen,
							// so a 35-character serial becomes 30 and then 29.
							if (userSerial.Length == 35)
							{
								string EmailAdress = GetRegEmailAdress();
								if (!string.IsNullOrEmpty(EmailAdress) && userSerial.StartsWith(EmailAdress, StringComparison.CurrentCultureIgnoreCase))
								{									
									userSerial = userSerial.Substring(5);
									if (userSerial[0] == '-')
									{										
										userSerial = userSerial.Substring(1);
									}
								}
							}
							// Length after optional stripping picks the mode; a 35-character
							// serial without the prefix stays 35 and is treated as evaluation.
							if (userSerial.Length == 29)
							{
								_isEval = false;
								_evalPeriod = 0;
							}
							else
							{
								_isEval = true;
								_evalPeriod = EVAL_PERIOD;
								// EVAL_PERIOD is 30, so this comparison is true and an evaluation
								// always reports success.
								return (_evalPeriod >= 0);
							}
							if (_evalPeriod == EVAL_PERIOD)
							{
								for (int i = 0, j = emailMD5Collection.Count; i < j; i++)
								{
									if (string.Compare(userSerial, (string)emailMD5Collection[i], true, System.Globalization.CultureInfo.CurrentCulture) == 0)
									{
										_isEval = false;
										_evalPeriod = -1;
										return false;
									}
								}
								_registeredTo = "1";
								return true;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Any exception goes to the handled-exception service, and the method then returns
				// false.
				IHandledExceptionService exceptionDlg = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				exceptionDlg.HandledExceptionHandler(ex);
			}
			return false;
		}

		/// <summary>
		/// A new collection is fetched on every access.
		/// </summary>
		private static ArrayList MD5
		{
			get { return Cryptograph.GetMD5CollectionArray(); }
		}

		/// <summary>
		/// Returns "CEE" plus the first character of the uppercased, dot-free hash of the
		/// lowercased MAC, so the four-character result differs by machine.
		/// </summary>
		private static string GetRegEmailAdress()
		{
			StringBuilder sbEmail = new StringBuilder("C");
			sbEmail.Append("EE");
			string originalEmailAdress = Cryptograph.HashString(Cryptograph.GetMAC().ToLower());
			originalEmailAdress = originalEmailAdress.Replace(".", string.Empty).ToUpper();
			sbEmail.Append(originalEmailAdress[0]);
			return sbEmail.ToString();
		}

		#endregion
	}
}
