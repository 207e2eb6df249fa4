/*
 * Reads string values, with a default, from the per-user or the machine-wide registry. For one
 * protected value name it strips a machine-specific prefix. Both methods apply the same rule: when
 * the name equals the hashed protected name, the value is exactly 35 characters and it starts with
 * the machine's unique name (ignoring case), the first five characters and one following dash are
 * removed.
 */
using System;
using TalreLio.Core.Utils;

namespace Analysis
{
	internal sealed class RegistryValueReader
	{
		public RegistryValueReader()
		{
		}

		public static string ReadUserRegistryString(string valueName, string defaultValue)
		{
			string value = RegistryAccess.GetStringRegistryValue(valueName, defaultValue);
			if (value != null
				&& string.Equals(valueName, VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.ProtectedValueName))
				&& value.Length == 35)
			{
				string machinePrefix = NativeMethods.GenerateUniqueName();
				if (!string.IsNullOrEmpty(machinePrefix) && value.StartsWith(machinePrefix, StringComparison.CurrentCultureIgnoreCase))
				{
					// Example: a 35-character value becomes 30 characters, then 29 if the sixth
					// original character was a dash. The cut is five characters whatever the
					// length of machinePrefix.
					value = value.Substring(5);
					if (value[0] == '-')
					{
						value = value.Substring(1);
					}
				}
			}
			return value;
		}

		public static string ReadGlobalRegistryString(string valueName, string defaultValue)
		{
			string value = RegistryAccess.GetGlobalStringRegistryValue(valueName, defaultValue);
			if (value != null
				&& string.Equals(valueName, VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.ProtectedValueName))
				&& value.Length == 35)
			{
				string machinePrefix = NativeMethods.GenerateUniqueName();
				if (!string.IsNullOrEmpty(machinePrefix) && value.StartsWith(machinePrefix, StringComparison.CurrentCultureIgnoreCase))
				{
					value = value.Substring(5);
					if (value[0] == '-')
					{
						value = value.Substring(1);
					}
				}
			}
			return value;
		}
	} //RegistryValueReader
}
