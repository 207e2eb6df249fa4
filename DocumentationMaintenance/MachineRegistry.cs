/*
 * Reads and writes string settings in the Windows registry under a per-company key, in both HKLM
 * and HKCU. Reads try SOFTWARE\WOW6432node\<company> first and then fall back to
 * SOFTWARE\<company>. Writes go further through a chain of fallbacks that can create missing keys.
 * Almost every registry error is caught and passed to
 * UnhandledExceptionManager.LogExceptionHandler with a label, then becomes a default return value
 * or a write that does nothing, so callers mostly see no exceptions. The methods share only the
 * cached root path, Constants.CompanyShortName and the versioned subkey name
 * VersionIndependentNameShort, and a single shared instance is handed out by GetInstance.
 */
using System;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using System.Globalization;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core;

namespace DocumentationMaintenance
{
	internal partial class MachineRegistry
	{
		/// <summary>
		/// Cached root path, filled on first use by GetSoftwareKeyPath; null means it has not been
		/// set yet.
		/// </summary>
		private static string softwareKeyPath;

		public MachineRegistry()
		{
		}

		/// <summary>
		/// The root the company keys hang under, in both hives.
		/// </summary>
		private static string GetSoftwareKeyPath()
		{
			// Filled lazily without a lock; if two threads race, both only assign the same
			// constant, so the result does not change.
			if (softwareKeyPath == null)
			{
				softwareKeyPath = "SOFTWARE";
			}
			return softwareKeyPath;
		}

		/// <summary>
		/// One shared instance, created when the type is first initialized; the constructor has no
		/// state to set up.
		/// </summary>
		private static MachineRegistry instance = new MachineRegistry();

		[System.Runtime.CompilerServices.SpecialName]
		public static MachineRegistry GetInstance()
		{
			return instance;
		}

		/// <summary>
		/// Reads the HKLM value "CID" through ReadLocalMachineValue, so it returns an empty string
		/// when neither company key opens, the value is absent, or the read fails.
		/// </summary>
		public string GetCompanyId()
		{
			return ReadLocalMachineValue("CID", string.Empty);
		}

		public void EnsureCompanyId()
		{
			// Writes only when the read gives an empty string, so an existing id is kept. Because
			// SetLocalMachineValue only logs failures, a call that cannot write to HKLM leaves the
			// value empty, and the next call tries again with a new GUID. Guid.ToString() gives
			// the 36-character hyphenated form.
			if (ReadLocalMachineValue("CID", string.Empty).Length == 0)
			{
				SetLocalMachineValue("CID", Guid.NewGuid()
				                                 .ToString());
			}
		}

		/// <summary>
		/// Only the first key that opens is read, WOW6432node path first. For example, if both
		/// company keys exist but the value is only in the plain SOFTWARE\&lt;company&gt; key, the
		/// WOW6432node key is opened, the value is not found there, and defaultValue is returned.
		/// </summary>
		public static string ReadLocalMachineValue(string name, string defaultValue)
		{
			RegistryKey key = null;
			try
			{
				// Opened read-only. An exception here is logged and treated like a missing key, so
				// the plain-path fallback below still runs.
				key = Registry.LocalMachine.OpenSubKey(StringFormatter.Format(CultureInfo.CurrentCulture,
				                                                           "{0}\\WOW6432node\\{1}",
				                                                           new object[]
				                                                           {
				                                                           	GetSoftwareKeyPath(),
				                                                           	Constants.CompanyShortName
				                                                           }), false);
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler("GetLocalMachineCompanyValue", ex);
			}
			if (key == null)
			{
				try
				{
					key = Registry.LocalMachine.OpenSubKey(StringFormatter.Format(CultureInfo.CurrentCulture,
					                                                           "{0}\\{1}",
					                                                           new object[]
					                                                           {
					                                                           	GetSoftwareKeyPath(),
					                                                           	Constants.CompanyShortName
					                                                           }), false);
				}
				catch (Exception ex)
				{
					UnhandledExceptionManager.LogExceptionHandler("GetLocalMachineCompanyValue", ex);
				}
			}
			if (key != null)
			{
				object value = null;
				try
				{
					// GetValue returns null for a missing value. Casting a non-string value, such
					// as a DWORD, throws InvalidCastException; the catch below logs it and the
					// method returns defaultValue.
					value = key.GetValue(name);
					if (value != null)
					{
						return (string)value;
					}
				}
				catch (Exception ex)
				{
					UnhandledExceptionManager.LogExceptionHandler("GetLocalMachineCompanyValue", ex);
				}
			}
			return defaultValue;
		}

		/// <summary>
		/// Looks for a writable key in four steps and stops at the first that yields a key: open
		/// the WOW6432node company key, open the plain company key, create the company key under
		/// WOW6432node, then create it under SOFTWARE. Each failing step is logged with its label
		/// (1 to 4) plus the name and value, with a null value shown as empty. The write itself is
		/// logged under label 5, and nothing is thrown to the caller.
		/// </summary>
		public static void SetLocalMachineValue(string name, string value)
		{
			RegistryKey key = null;
			try
			{
				key = Registry.LocalMachine.OpenSubKey(StringFormatter.Format(CultureInfo.CurrentCulture,
				                                                           "{0}\\WOW6432node\\{1}",
				                                                           new object[]
				                                                           {
				                                                           	GetSoftwareKeyPath(),
				                                                           	Constants.CompanyShortName
				                                                           }), true);
			}
			catch (Exception ex)
			{
				string format = "SetLocalMachineCompanyValue1->({0},{1}) ";
				string arg = name;
				string text = value;
				if (value == null)
				{
					text = string.Empty;
				}
				UnhandledExceptionManager.LogExceptionHandler(string.Format(format, arg, text), ex);
			}
			if (key == null)
			{
				try
				{
					key = Registry.LocalMachine.OpenSubKey(StringFormatter.Format(CultureInfo.CurrentCulture,
					                                                           "{0}\\{1}",
					                                                           new object[]
					                                                           {
					                                                           	GetSoftwareKeyPath(),
					                                                           	Constants.CompanyShortName
					                                                           }), true);
				}
				catch (Exception ex)
				{
					string arg2 = "SetLocalMachineCompanyValue2->({0},{1}) ";
					string arg3 = name;
					string text2 = value;
					if (value == null)
					{
						text2 = string.Empty;
					}
					UnhandledExceptionManager.LogExceptionHandler(string.Format(arg2, arg3, text2), ex);
				}
			}
			if (key == null)
			{
				try
				{
					// Opens WOW6432node itself as writable. CreateSubKey then opens or creates the
					// company key, so this step only adds a company key where the WOW6432node
					// subtree already exists.
					key = Registry.LocalMachine.OpenSubKey(StringFormatter.Format(CultureInfo.CurrentCulture,
					                                                           "{0}\\WOW6432node",
					                                                           new object[]
					                                                           {
					                                                           	GetSoftwareKeyPath()
					                                                           }), true);
					if (key != null)
					{
						key = key.CreateSubKey(Constants.CompanyShortName);
					}
				}
				catch (Exception ex)
				{
					string arg4 = "SetLocalMachineCompanyValue3->({0},{1}) ";
					string arg5 = name;
					string text3 = value;
					if (value == null)
					{
						text3 = string.Empty;
					}
					UnhandledExceptionManager.LogExceptionHandler(string.Format(arg4, arg5, text3), ex);
				}
			}
			if (key == null)
			{
				try
				{
					// Last resort: the "{0}" format yields just the root path, and the company key
					// is created directly under it.
					key = Registry.LocalMachine.OpenSubKey(StringFormatter.Format(CultureInfo.CurrentCulture,
					                                                           "{0}",
					                                                           new object[]
					                                                           {
					                                                           	GetSoftwareKeyPath()
					                                                           }), true);
					if (key != null)
					{
						key = key.CreateSubKey(Constants.CompanyShortName);
					}
				}
				catch (Exception ex)
				{
					string arg6 = "SetLocalMachineCompanyValue4->({0},{1}) ";
					string arg7 = name;
					string text4 = value;
					if (value == null)
					{
						text4 = string.Empty;
					}
					UnhandledExceptionManager.LogExceptionHandler(string.Format(arg6, arg7, text4), ex);
				}
			}
			if (key != null)
			{
				try
				{
					// A string value is stored as REG_SZ. A failure here, including one caused by
					// a null value, is logged under label 5.
					key.SetValue(name, value);
				}
				catch (Exception ex)
				{
					string arg8 = "SetLocalMachineCompanyValue5->({0},{1}) ";
					string arg9 = name;
					string text5 = value;
					if (value == null)
					{
						text5 = string.Empty;
					}
					UnhandledExceptionManager.LogExceptionHandler(string.Format(arg8, arg9, text5), ex);
				}
			}
		}

		/// <summary>
		/// Reads from HKLM SOFTWARE\&lt;company&gt;\&lt;VersionIndependentNameShort&gt;, on the
		/// plain path only, with no WOW6432node lookup. Returns defaultValue when the company name
		/// is null or empty, the key or value is missing, the value is not a string, or the open
		/// fails.
		/// </summary>
		public static string GetGlobalStringValue(string name, string defaultValue)
		{
			if (Constants.CompanyShortName != null)
			{
				if (
					Constants.CompanyShortName.Length > 0)
				{
					RegistryKey key = null;
					if (key == null)
					{
						try
						{
							key = Registry.LocalMachine.OpenSubKey(StringFormatter.Format(
							                                    	CultureInfo.CurrentCulture,
							                                    	"{0}\\{1}\\{2}",
							                                    	new object[]
							                                    	{
							                                    		GetSoftwareKeyPath(),
							                                    		Constants.CompanyShortName,
							                                    		TalreLio.GhostDoc.Platform.GhostDoc
							                                    		.VersionIndependentNameShort
							                                    	}), false);
						}
						catch (Exception ex)
						{
							UnhandledExceptionManager.LogExceptionHandler("GetGlobalStringRegistryValue1", ex);
						}
					}
					if (key != null)
					{
						object value = null;
						try
						{
							value = key.GetValue(name);
							if (value != null)
							{
								return (string)value;
							}
						}
						catch (Exception ex)
						{
							UnhandledExceptionManager.LogExceptionHandler("GetGlobalStringRegistryValue2", ex);
						}
					}
				}
			}
			return defaultValue;
		}

		/// <summary>
		/// Writes to the same HKLM key that GetGlobalStringValue reads. If the versioned key will
		/// not open, it opens the company key and creates the versioned subkey. If the company key
		/// is also missing, it creates both under SOFTWARE. Each stage logs under its own label.
		/// </summary>
		public void SetGlobalStringValue(string name, string value)
		{
			if (Constants.CompanyShortName != null)
			{
				if (
					Constants.CompanyShortName.Length > 0)
				{
					RegistryKey key = null;
					if (key == null)
					{
						try
						{
							key = Registry.LocalMachine.OpenSubKey(StringFormatter.Format(
							                                    	CultureInfo.CurrentCulture,
							                                    	"{0}\\{1}\\{2}",
							                                    	new object[]
							                                    	{
							                                    		GetSoftwareKeyPath(),
							                                    		Constants.CompanyShortName,
							                                    		TalreLio.GhostDoc.Platform.GhostDoc
							                                    		.VersionIndependentNameShort
							                                    	}), true);
						}
						catch (Exception ex)
						{
							UnhandledExceptionManager.LogExceptionHandler("SetGlobalStringRegistryValue2", ex);
						}
					}
					if (key == null)
					{
						try
						{
							key = Registry.LocalMachine.OpenSubKey(StringFormatter.Format(
							                                    	CultureInfo.CurrentCulture,
							                                    	"{0}\\{1}",
							                                    	new object[]
							                                    	{
							                                    		GetSoftwareKeyPath(),
							                                    		Constants.CompanyShortName
							                                    	}), true);
							if (key != null)
							{
								// CreateSubKey opens the subkey if it already exists, or creates
								// it; either way it returns a writable key.
								key = key.CreateSubKey(TalreLio.GhostDoc.Platform.
								                                	GhostDoc.
								                                	VersionIndependentNameShort);
							}
							else
							{
								// Both CreateSubKey calls share one try block. If the first
								// throws, the second never runs and the error is logged under
								// label 4.
								RegistryKey rk = Registry.LocalMachine.OpenSubKey(GetSoftwareKeyPath(), true);
								if (rk != null)
								{
									key = rk.CreateSubKey(Constants.CompanyShortName);
									key = key.CreateSubKey(TalreLio.GhostDoc.Platform.
									                                	GhostDoc.
									                                	VersionIndependentNameShort);
								}
							}
						}
						catch (Exception ex)
						{
							UnhandledExceptionManager.LogExceptionHandler("SetGlobalStringRegistryValue4", ex);
						}
					}
					if (key != null)
					{
						try
						{
							key.SetValue(name, value);
						}
						catch (Exception ex)
						{
							UnhandledExceptionManager.LogExceptionHandler("SetGlobalStringRegistryValue5", ex);
						}
					}
				}
			}
		}

		/// <summary>
		/// HKCU counterpart of SetGlobalStringValue. It only creates the versioned subkey under an
		/// existing company key. When the company key itself is absent, OpenSubKey returns null
		/// without throwing, key stays null, and nothing is written or logged.
		/// </summary>
		public void SetUserStringValue(string name, string value)
		{
			if (Constants.CompanyShortName != null)
			{
				if (
					Constants.CompanyShortName.Length > 0)
				{
					RegistryKey key = null;
					if (key == null)
					{
						try
						{
							key = Registry.CurrentUser.OpenSubKey(StringFormatter.Format(
							                                    	CultureInfo.CurrentCulture,
							                                    	"{0}\\{1}\\{2}",
							                                    	new object[]
							                                    	{
							                                    		GetSoftwareKeyPath(),
							                                    		Constants.CompanyShortName,
							                                    		TalreLio.GhostDoc.Platform.GhostDoc
							                                    		.VersionIndependentNameShort
							                                    	}), true);
						}
						catch (Exception ex)
						{
							UnhandledExceptionManager.LogExceptionHandler("SetStringRegistryValue2", ex);
						}
					}
					if (key == null)
					{
						try
						{
							key = Registry.CurrentUser.OpenSubKey(StringFormatter.Format(
							                                    	CultureInfo.CurrentCulture,
							                                    	"{0}\\{1}",
							                                    	new object[]
							                                    	{
							                                    		GetSoftwareKeyPath(),
							                                    		Constants.CompanyShortName
							                                    	}), true);
							if (key != null)
							{
								key = key.CreateSubKey(TalreLio.GhostDoc.Platform.
								                                	GhostDoc.
								                                	VersionIndependentNameShort);
							}
						}
						catch (Exception ex)
						{
							UnhandledExceptionManager.LogExceptionHandler("SetStringRegistryValue4", ex);
						}
					}
					if (key != null)
					{
						try
						{
							key.SetValue(name, value);
						}
						catch (Exception ex)
						{
							UnhandledExceptionManager.LogExceptionHandler("SetStringRegistryValue5", ex);
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the integer before the first dot of a version string stored in the versioned
		/// HKLM key, trying the WOW6432node path first. For example, "5.2.1" gives 5. It returns -1
		/// when the company name is empty, neither key opens, or the text has no usable leading
		/// number.
		/// </summary>
		internal int GetMajorVersion()
		{
			if (Constants.CompanyShortName != null)
			{
				if (
					Constants.CompanyShortName.Length > 0)
				{
					RegistryKey rk = null;
					try
					{
						rk = Registry.LocalMachine.OpenSubKey(StringFormatter.Format(
						                                   	CultureInfo.CurrentCulture,
						                                   	"{0}\\WOW6432node\\{1}\\{2}",
						                                   	new object[]
						                                   	{
						                                   		GetSoftwareKeyPath(),
						                                   		Constants.CompanyShortName,
						                                   		TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentNameShort
						                                   	}), false);
					}
					catch (Exception ex)
					{
						UnhandledExceptionManager.LogExceptionHandler("GetVersion", ex);
					}
					if (rk == null)
					{
						try
						{
							rk = Registry.LocalMachine.OpenSubKey(StringFormatter.Format(
							                                   	CultureInfo.CurrentCulture,
							                                   	"{0}\\{1}\\{2}",
							                                   	new object[]
							                                   	{
							                                   		GetSoftwareKeyPath(),
							                                   		Constants.CompanyShortName,
							                                   		TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentNameShort
							                                   	}), false);
						}
						catch (Exception ex)
						{
							UnhandledExceptionManager.LogExceptionHandler("GetVersion", ex);
						}
					}
					if (rk != null)
					{
						// The value name is computed through BinaryDataUtility, and an empty
						// string is the default for a missing value. This read sits outside any
						// try block, so an exception from it, such as a cast of a non-string
						// value, reaches the caller.
						string text = (string)rk.GetValue(BinaryDataUtility
						                                                	.ToHexDigest(
						                                                	BinaryDataUtility
						                                                		.EncodedBlobs
						                                                		.ResourceBlob063), string.Empty);
						if (text != null)
						{
							if (text.Length > 0)
							{
								// Requires at least one character before the dot. ".5" gives
								// IndexOf 0 and "5" gives -1, so both fall through to -1. "ab.1"
								// reaches TryParse, which fails, and also returns -1.
								if (text.IndexOf('.') > 0)
								{
									int result;
									if (int.TryParse(text.Substring(0, text.IndexOf('.')), out result))
									{
										return result;
									}
								}
							}
						}
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Opens SOFTWARE, then the company key, then the versioned key in HKCU, one level at a
		/// time and read-only. It returns true only when all three exist. There is no try block, so
		/// registry exceptions reach the caller, and there is no check on the company name.
		/// </summary>
		public bool HasUserRegistryKey()
		{
			RegistryKey rk =
				Registry.CurrentUser.OpenSubKey(GetSoftwareKeyPath(), false);
			if (rk != null)
			{
				RegistryKey rk2 =
					rk.OpenSubKey(Constants.CompanyShortName, false);
				if (rk2 != null)
				{
					if (rk2.OpenSubKey(TalreLio.GhostDoc.Platform.GhostDoc.
					                                  	VersionIndependentNameShort, false) != null)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Returns true if the versioned HKLM key opens under either the WOW6432node path or the
		/// plain path. It returns false when the company name is null or empty or neither key
		/// opens. Open errors are logged and counted as the key not existing.
		/// </summary>
		public bool HasGlobalRegistryKey()
		{
			if (Constants.CompanyShortName != null)
			{
				if (
					Constants.CompanyShortName.Length > 0)
				{
					RegistryKey rk = null;
					try
					{
						rk = Registry.LocalMachine.OpenSubKey(StringFormatter.Format(
						                                   	CultureInfo.CurrentCulture,
						                                   	"{0}\\WOW6432node\\{1}\\{2}",
						                                   	new object[]
						                                   	{
						                                   		GetSoftwareKeyPath(),
						                                   		Constants.CompanyShortName,
						                                   		TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentNameShort
						                                   	}), false);
					}
					catch (Exception ex)
					{
						UnhandledExceptionManager.LogExceptionHandler("IsGlobalRegistryKeyExist", ex);
					}
					if (rk != null)
					{
						return true;
					}
					if (rk == null)
					{
						try
						{
							rk = Registry.LocalMachine.OpenSubKey(StringFormatter.Format(
							                                   	CultureInfo.CurrentCulture,
							                                   	"{0}\\{1}\\{2}",
							                                   	new object[]
							                                   	{
							                                   		GetSoftwareKeyPath(),
							                                   		Constants.CompanyShortName,
							                                   		TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentNameShort
							                                   	}), false);
						}
						catch (Exception ex)
						{
							UnhandledExceptionManager.LogExceptionHandler("IsGlobalRegistryKeyExist", ex);
						}
					}
					if (rk != null)
					{
						return true;
					}
				}
			}
			return false;
		}
	}
}
