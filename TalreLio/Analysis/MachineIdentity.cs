/*
 * Builds a per-machine identifier from three parts, concatenated in this order: the first
 * processor ID reported by WMI, the Windows MachineGuid registry value and the CID from
 * RegistryAccess. The result is passed through NativeMethods.ConvertToNativeText. GetMachineId
 * computes the identifier on its first call and returns the stored result afterwards. Each source
 * logs and swallows its own exceptions, so a failed lookup contributes a fallback text instead of
 * stopping the whole identifier.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Management;
using Microsoft.Win32;
using System.Text;
using System.Runtime.InteropServices;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Utils;

namespace Analysis
{
	internal static class MachineIdentity
	{
		public static string MachineId;

		public static string GetMachineId()
		{
			// The result is stored in a public field, so a value assigned there from outside
			// replaces the computed one.
			if (MachineId == null)
			{
				MachineId = ComputeMachineId();
			}

			return MachineId;
		}

		private static string ComputeMachineId()
		{
			string text = string.Concat(GetProcessorId(), GetMachineGuid(), RegistryAccess.GetCID());
			return NativeMethods.ConvertToNativeText(text);
		}

		private static string GetProcessorId()
		{
			string processorId = string.Empty;
			try
			{
				ManagementClass processorClass = new ManagementClass("Win32_Processor");
				ManagementObjectCollection instances = processorClass.GetInstances();
				if (instances != null)
				{
					using (ManagementObjectCollection.ManagementObjectEnumerator enumerator = instances.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							ManagementObject managementObject = (ManagementObject)enumerator.Current;
							// Skips processors without a ProcessorId. The processorId check and
							// the break mean that only the first match is kept on a machine with
							// several processors.
							if (managementObject == null || processorId != string.Empty || managementObject["ProcessorId"] == null)
							{
								continue;
							}

							processorId = managementObject["ProcessorId"].ToString();
							break;
						}
					}
				}
			}
			catch (Exception ex)
			{
				// The exception is logged and ignored, so a WMI failure leaves the empty string as
				// the processor part.
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}

			return processorId;
		}

		private static string GetMachineGuid()
		{
			Guid machineGuid = Guid.Empty;
			try
			{
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Cryptography", false))
				{
					object value = key?.GetValue("MachineGuid");
					if (value != null)
					{
						machineGuid = new Guid(value.ToString());
					}
				}

				// The native read with an explicit view flag is tried only when the managed read
				// found no value. If the managed read threw, the catch below skips this fallback
				// entirely.
				if (machineGuid == Guid.Empty)
				{
					object obj = MachineIdentity.RegistryNative.ReadRegistryString(
						"SOFTWARE\\Microsoft\\Cryptography", "MachineGuid", false,
						RegistryNative.RegistryViewFlags
							.Wow64_32Key);
					if (obj != null)
					{
						machineGuid = new Guid(obj.ToString());
					}
				}
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}

			// Returns the hyphenated upper-case form. When both reads fail or throw, this is the
			// text of Guid.Empty.
			return machineGuid.ToString("D").ToUpper(CultureInfo.InvariantCulture);
		}

		private static class RegistryNative
		{
			public enum RegistryAccessRights : int
			{
				Read = 131097,
				Query = 131078
			}

			public enum RegistryViewFlags : int
			{
				Default = 0x0000,
				Wow64_32Key = 0x0100,
				Wow64_64Key = 0x0200
			}

			private static UIntPtr HKeyLocalMachine = new UIntPtr(0x80000002u);

			[DllImport("advapi32.dll", EntryPoint = "RegOpenKeyEx", CharSet = CharSet.Auto)]
			private static extern int RegOpenKeyEx(UIntPtr rootKey, string subKey, int options, int samDesired, out int keyHandle);

			[DllImport("advapi32.dll", EntryPoint = "RegQueryValueEx")]
			private static extern int RegQueryValueEx(int keyHandle, string valueName, int reserved, ref uint valueType, StringBuilder data, ref uint dataLength);

			public static string ReadRegistryString(string subKeyName, string valueName, bool writeAccess, RegistryViewFlags view)
			{
				// The literals match RegistryAccessRights.Read and Query, chosen by writeAccess.
				int access = 131097;
				if (writeAccess)
				{
					access = 131078;
				}

				int keyHandle;
				// The view flag is combined into the access mask. A nonzero status raises an
				// exception that GetMachineGuid catches and logs.
				int result = RegOpenKeyEx(HKeyLocalMachine, subKeyName, 0, access | (int)view, out keyHandle);
				if (result != 0)
				{
					throw new Exception("Exception encountered opening registry key.", new Win32Exception(result));
				}

				uint valueType = 0u;
				uint dataLength = 1024u;
				// Reads up to 1024 characters into the builder. The returned string is never null,
				// so a value that is not a GUID surfaces as a parse exception in GetMachineGuid
				// rather than as null.
				StringBuilder stringBuilder = new StringBuilder(1024);
				RegQueryValueEx(keyHandle, valueName, 0, ref valueType, stringBuilder, ref dataLength);
				return stringBuilder.ToString();
			}
		}
	}
}
