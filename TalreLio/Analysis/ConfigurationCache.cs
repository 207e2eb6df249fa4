/*
 * Holds a set of static values and exposes parameterless accessors, each returning whatever its
 * holder method yields. The static constructor runs once before first use. It derives every text
 * field from VersionInfo.HashWithMachineKey, so those texts depend on the machine the code runs
 * on. checkIndexByName and checkNames are built from the same six blobs in the same order, so a
 * name found through the array can be mapped to a number through the dictionary.
 */
using System.Collections;
using System.Collections.Generic;

namespace Analysis
{
	internal sealed class ConfigurationCache
	{
		private static string primaryText;
		private static string secondaryText;
		private static bool primaryFlag;
		private static bool cachedFlag;
		private static int cachedInterval;
		private static bool validatedFlag;
		private static string keyText;
		private static string secondaryKeyText;
		private static int counter;

		private static readonly Dictionary<string, int> checkIndexByName;

		private static readonly string[] checkNames;

		static ConfigurationCache()
		{
			// -1 marks the interval as not yet set, while the other int and bool fields keep their
			// defaults of 0 and false.
			cachedInterval = -1;
			keyText = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.KeyBlob);
			secondaryKeyText = string.Empty;
			// Each name maps to its array position minus one: checkNames[0] gives -1 and
			// checkNames[5] gives 4. Add throws on a repeated key, so two blobs hashing to the
			// same text would make the type initializer fail and the class unusable.
			Dictionary<string, int> dictionary = new Dictionary<string, int>();
			dictionary.Add(VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.CheckName0), -1);
			dictionary.Add(VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.CheckName1), 0);
			dictionary.Add(VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.CheckName2), 1);
			dictionary.Add(VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.CheckName3), 2);
			dictionary.Add(VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.CheckName4), 3);
			dictionary.Add(VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.CheckName5), 4);
			checkIndexByName = dictionary;
			// The names are hashed in the same order as the dictionary keys. An index into this
			// array and the dictionary value for the same name therefore always differ by exactly
			// one.
			checkNames = new string[6]
			{
				VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.CheckName0),
				VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.CheckName1),
				VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.CheckName2),
				VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.CheckName3),
				VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.CheckName4),
				VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.CheckName5)
			};
		}

		private static string GetPrimaryText()
		{
			return RhoHolder.Default();
		}

		private static string GetSecondaryText()
		{
			return TauHolder.Default();
		}

		internal static bool IsLicensed()
		{
			return InstanceHolder0403.PrimaryInstance();
		}

		public static bool IsTrialExpired()
		{
			return ServiceHolder03.Shared();
		}

		internal static bool IsFeatureEnabled()
		{
			return MuHolder.Default();
		}

		public static string GetBaseUrl()
		{
			return InstanceHolder0033.PrimaryInstance();
		}

		public static int GetRetryCount()
		{
			return KestrelHolder.FallbackInstance();
		}

		public static string GetUserName()
		{
			return SharedInstanceHolder82.Default();
		}

		internal static int GetSelectedIndex()
		{
			return SelfHolder017.Instance();
		}

		public static string GetServerAddress()
		{
			return InstanceHolder0503.Default();
		}

		internal static bool CanConnect()
		{
			return StaticHolder127.Shared();
		}

		internal static bool IsOfflineMode()
		{
			return SingletonHolder1093.PrimaryInstance109();
		}

		private static bool HasCurrentValue()
		{
			return CurrentHolder104.Current();
		}

		private static ArrayList GetEntries()
		{
			return InstanceHolder025.AlternateInstance();
		}

		private static string GetEntryName(int index)
		{
			return InstanceHolder033.AlternateInstance(index);
		}
	}
}
