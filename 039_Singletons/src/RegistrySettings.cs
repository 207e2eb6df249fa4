/*
 * Reads and writes string settings under a root registry path built from GetRootKeyPath, the value
 * of SingletonHolder50.Execute and a version-independent short name, and exposes them through one
 * shared instance. Machine-wide reads try the WOW6432node path first and then the plain path.
 * Writes work down through further fallback paths until a key is obtained. Every registry step is
 * wrapped so that failures go to SingletonHolder0382 with a labelled context instead of
 * propagating, and callers get a default, -1 or false.
 */
using System;
using Microsoft.Win32;
namespace Singletons
{
	internal partial class RegistrySettings
	{
		private static string rootKeyPath;
		public RegistrySettings()
		{
		}
		/// <summary>
		/// Created eagerly by the static initializer, so every call to Instance returns this same
		/// object.
		/// </summary>
		private static RegistrySettings instance = new RegistrySettings();
        [System.Runtime.CompilerServices.SpecialName]
        public static RegistrySettings Instance()
		{
			return instance;
		}
		public string GetClientId()
		{
			return ReadLocalMachineValue("CID", string.Empty);
		}
		/// <summary>
		/// Stores a new IdGenerator value only when the stored CID, read with an empty default,
		/// gives 0 from StringHelper.Invoke. A present value is never overwritten.
		/// </summary>
		public void EnsureClientId()
		{
			if (StringHelper.Invoke(ReadLocalMachineValue("CID", string.Empty)) == 0)
			{
				WriteLocalMachineValue("CID", IdGenerator.Execute().ToString());
			}
		}
		/// <summary>
		/// Returns d when neither key path yields a key, the value is absent, or the value is not a
		/// string. For example, a numeric value makes the cast throw, the catch reports it and d is
		/// returned.
		/// </summary>
		public static string ReadLocalMachineValue(string a, string d)
		{
			RegistryKey registryKey = null;
			try
			{
				registryKey = RegistryAccess.Invoke(Registry.LocalMachine, PathFormatter.Execute(InstanceHolder152.Execute(), "{0}\\WOW6432node\\{1}", GetRootKeyPath(), SingletonHolder50.Execute()), false);
			}
			catch (Exception ex)
			{
				SingletonHolder0382.Execute("GetLocalMachineCompanyValue", ex);
			}
			// Reached only when the WOW6432node attempt gave no key or threw, so the plain path is
			// the second choice.
			if (registryKey == null)
			{
				try
				{
					registryKey = RegistryAccess.Invoke(Registry.LocalMachine, PathFormatter.Execute(InstanceHolder152.Execute(), "{0}\\{1}", GetRootKeyPath(), SingletonHolder50.Execute()), false);
				}
				catch (Exception ex)
				{
					SingletonHolder0382.Execute("GetLocalMachineCompanyValue", ex);
				}
			}
			if (registryKey != null)
			{
				object obj = null;
				try
				{
					obj = RegistryValueReader.Invoke(registryKey, a);
					if (obj != null)
					{
						return (string)obj;
					}
				}
				catch (Exception ex)
				{
					SingletonHolder0382.Execute("GetLocalMachineCompanyValue", ex);
				}
			}
			return d;
		}
		/// <summary>
		/// Tries four ways to get a writable key and stops at the first that yields one: the full
		/// WOW6432node path, the full plain path, then the WOW6432node parent and the bare root,
		/// each followed by InstanceHolder13.Invoke with the final segment. If all four fail,
		/// nothing is written and no error reaches the caller.
		/// </summary>
		public static void WriteLocalMachineValue(string a, string d)
		{
			RegistryKey registryKey = null;
			try
			{
				registryKey = RegistryAccess.Invoke(Registry.LocalMachine, PathFormatter.Execute(InstanceHolder152.Execute(), "{0}\\WOW6432node\\{1}", GetRootKeyPath(), SingletonHolder50.Execute()), true);
			}
			catch (Exception ex)
			{
				// The numbered labels 1 to 5 record which stage failed, and d is replaced by an
				// empty string so the message can still be formatted when d is null.
				SingletonHolder0382.Execute(SingletonHolder0482.Execute("SetLocalMachineCompanyValue1->({0},{1}) ", a, d ?? string.Empty), ex);
			}
			if (registryKey == null)
			{
				try
				{
					registryKey = RegistryAccess.Invoke(Registry.LocalMachine, PathFormatter.Execute(InstanceHolder152.Execute(), "{0}\\{1}", GetRootKeyPath(), SingletonHolder50.Execute()), true);
				}
				catch (Exception ex)
				{
					SingletonHolder0382.Execute(SingletonHolder0482.Execute("SetLocalMachineCompanyValue2->({0},{1}) ", a, d ?? string.Empty), ex);
				}
			}
			if (registryKey == null)
			{
				try
				{
					registryKey = RegistryAccess.Invoke(Registry.LocalMachine, SubKeyPathFormatter.Execute(InstanceHolder152.Execute(), "{0}\\WOW6432node", GetRootKeyPath()), true);
					if (registryKey != null)
					{
						registryKey = InstanceHolder13.Invoke(registryKey, SingletonHolder50.Execute());
					}
				}
				catch (Exception ex)
				{
					SingletonHolder0382.Execute(SingletonHolder0482.Execute("SetLocalMachineCompanyValue3->({0},{1}) ", a, d ?? string.Empty), ex);
				}
			}
			if (registryKey == null)
			{
				try
				{
					registryKey = RegistryAccess.Invoke(Registry.LocalMachine, SubKeyPathFormatter.Execute(InstanceHolder152.Execute(), "{0}", GetRootKeyPath()), true);
					if (registryKey != null)
					{
						registryKey = InstanceHolder13.Invoke(registryKey, SingletonHolder50.Execute());
					}
				}
				catch (Exception ex)
				{
					SingletonHolder0382.Execute(SingletonHolder0482.Execute("SetLocalMachineCompanyValue4->({0},{1}) ", a, d ?? string.Empty), ex);
				}
			}
			// The value is written with SingletonHolder0032.Invoke only after one of the stages
			// above produced a key.
			if (registryKey != null)
			{
				try
				{
					SingletonHolder0032.Invoke(registryKey, a, d);
				}
				catch (Exception ex)
				{
					SingletonHolder0382.Execute(SingletonHolder0482.Execute("SetLocalMachineCompanyValue5->({0},{1}) ", a, d ?? string.Empty), ex);
				}
			}
		}
		/// <summary>
		/// Unlike ReadLocalMachineValue, this reads one path only, the plain root\name\version
		/// path, and has no WOW6432node fallback. The guard returns d at once when
		/// SingletonHolder50.Execute is null or gives no positive StringHelper result.
		/// </summary>
		public static string ReadGlobalStringValue(string a, string d)
		{
			if (SingletonHolder50.Execute() != null && StringHelper.Invoke(SingletonHolder50.Execute()) > 0)
			{
				RegistryKey registryKey = null;
				if (registryKey == null)
				{
					try
					{
						registryKey = RegistryAccess.Invoke(Registry.LocalMachine, DefaultHolder66.Execute(InstanceHolder152.Execute(), "{0}\\{1}\\{2}", GetRootKeyPath(), SingletonHolder50.Execute(), TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentNameShort), false);
					}
					catch (Exception ex)
					{
						SingletonHolder0382.Execute("GetGlobalStringRegistryValue1", ex);
					}
				}
				if (registryKey != null)
				{
					object obj = null;
					try
					{
						obj = RegistryValueReader.Invoke(registryKey, a);
						if (obj != null)
						{
							return (string)obj;
						}
					}
					catch (Exception ex)
					{
						SingletonHolder0382.Execute("GetGlobalStringRegistryValue2", ex);
					}
				}
			}
			return d;
		}
		/// <summary>
		/// Falls back in two steps when the three-level path gives no writable key. First it takes
		/// the two-level path and applies InstanceHolder13.Invoke with the version segment. If that
		/// also fails, it takes the root alone and applies InstanceHolder13.Invoke twice.
		/// </summary>
		public void WriteGlobalStringValue(string a, string d)
		{
			if (SingletonHolder50.Execute() != null && StringHelper.Invoke(SingletonHolder50.Execute()) > 0)
			{
				RegistryKey registryKey = null;
				if (registryKey == null)
				{
					try
					{
						registryKey = RegistryAccess.Invoke(Registry.LocalMachine, DefaultHolder66.Execute(InstanceHolder152.Execute(), "{0}\\{1}\\{2}", GetRootKeyPath(), SingletonHolder50.Execute(), TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentNameShort), true);
					}
					catch (Exception ex)
					{
						SingletonHolder0382.Execute("SetGlobalStringRegistryValue2", ex);
					}
				}
				if (registryKey == null)
				{
					try
					{
						registryKey = RegistryAccess.Invoke(Registry.LocalMachine, PathFormatter.Execute(InstanceHolder152.Execute(), "{0}\\{1}", GetRootKeyPath(), SingletonHolder50.Execute()), true);
						if (registryKey != null)
						{
							registryKey = InstanceHolder13.Invoke(registryKey, TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentNameShort);
						}
						else
						{
							// Only reached when the two-level path also gave no key, so both
							// missing segments are handled from the root.
							RegistryKey registryKey2 = RegistryAccess.Invoke(Registry.LocalMachine, GetRootKeyPath(), true);
							if (registryKey2 != null)
							{
								registryKey = InstanceHolder13.Invoke(registryKey2, SingletonHolder50.Execute());
								registryKey = InstanceHolder13.Invoke(registryKey, TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentNameShort);
							}
						}
					}
					catch (Exception ex)
					{
						SingletonHolder0382.Execute("SetGlobalStringRegistryValue4", ex);
					}
				}
				if (registryKey != null)
				{
					try
					{
						SingletonHolder0032.Invoke(registryKey, a, d);
					}
					catch (Exception ex)
					{
						SingletonHolder0382.Execute("SetGlobalStringRegistryValue5", ex);
					}
				}
			}
		}
		/// <summary>
		/// Mirrors WriteGlobalStringValue under the current user, but it has no root-only fallback.
		/// If root\name is missing, nothing is written.
		/// </summary>
		public void WriteUserStringValue(string a, string d)
		{
			if (SingletonHolder50.Execute() != null && StringHelper.Invoke(SingletonHolder50.Execute()) > 0)
			{
				RegistryKey registryKey = null;
				if (registryKey == null)
				{
					try
					{
						registryKey = RegistryAccess.Invoke(Registry.CurrentUser, DefaultHolder66.Execute(InstanceHolder152.Execute(), "{0}\\{1}\\{2}", GetRootKeyPath(), SingletonHolder50.Execute(), TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentNameShort), true);
					}
					catch (Exception ex)
					{
						SingletonHolder0382.Execute("SetStringRegistryValue2", ex);
					}
				}
				if (registryKey == null)
				{
					try
					{
						registryKey = RegistryAccess.Invoke(Registry.CurrentUser, PathFormatter.Execute(InstanceHolder152.Execute(), "{0}\\{1}", GetRootKeyPath(), SingletonHolder50.Execute()), true);
						if (registryKey != null)
						{
							registryKey = InstanceHolder13.Invoke(registryKey, TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentNameShort);
						}
					}
					catch (Exception ex)
					{
						SingletonHolder0382.Execute("SetStringRegistryValue4", ex);
					}
				}
				if (registryKey != null)
				{
					try
					{
						SingletonHolder0032.Invoke(registryKey, a, d);
					}
					catch (Exception ex)
					{
						SingletonHolder0382.Execute("SetStringRegistryValue5", ex);
					}
				}
			}
		}
		/// <summary>
		/// Returns -1 for every failure: no name, no key, an empty version value, no usable '.'
		/// position, or a non-numeric prefix.
		/// </summary>
		internal int GetMajorVersion()
		{
			if (SingletonHolder50.Execute() != null && StringHelper.Invoke(SingletonHolder50.Execute()) > 0)
			{
				RegistryKey registryKey = null;
				try
				{
					registryKey = RegistryAccess.Invoke(Registry.LocalMachine, DefaultHolder66.Execute(InstanceHolder152.Execute(), "{0}\\WOW6432node\\{1}\\{2}", GetRootKeyPath(), SingletonHolder50.Execute(), TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentNameShort), false);
				}
				catch (Exception ex)
				{
					SingletonHolder0382.Execute("GetVersion", ex);
				}
				if (registryKey == null)
				{
					try
					{
						registryKey = RegistryAccess.Invoke(Registry.LocalMachine, DefaultHolder66.Execute(InstanceHolder152.Execute(), "{0}\\{1}\\{2}", GetRootKeyPath(), SingletonHolder50.Execute(), TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentNameShort), false);
					}
					catch (Exception ex)
					{
						SingletonHolder0382.Execute("GetVersion", ex);
					}
				}
				if (registryKey != null)
				{
					string text = (string)RegistryDefaultValueReader.Invoke(registryKey, RegistryValueNames.GetName(RegistryValueNames.ValueKind.Version), string.Empty);
					if (text != null)
					{
						if (StringHelper.Invoke(text) > 0)
						{
							// Requires a '.' position greater than zero, so the prefix handed to
							// IntParser is never empty. With "12.3" the position is 2, Holder192
							// yields "12" and the method returns 12.
							if (Holder0623.Invoke(text, '.') > 0)
							{
								int result = 0;
								if (IntParser.Execute(Holder192.Invoke(text, 0, Holder0623.Invoke(text, '.')), ref result))
								{
									return result;
								}
							}
						}
					}
				}
			}
			return -1;
		}
		/// <summary>
		/// Walks root, name and version-name one level at a time under the current user and returns
		/// false at the first missing level. These calls have no try/catch, so any exception they
		/// raise reaches the caller.
		/// </summary>
		public bool IsInstalledForUser()
		{
			RegistryKey registryKey = RegistryAccess.Invoke(Registry.CurrentUser, GetRootKeyPath(), false);
			if (registryKey == null)
			{
				return false;
			}
			RegistryKey registryKey2 = RegistryAccess.Invoke(registryKey, SingletonHolder50.Execute(), false);
			return registryKey2 != null && RegistryAccess.Invoke(registryKey2, TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentNameShort, false) != null;
		}
		/// <summary>
		/// Returns true if either the WOW6432node or the plain three-level key exists. The key is
		/// checked for presence only and none of its values are read.
		/// </summary>
		public bool HasGlobalRegistryKey()
		{
			if (SingletonHolder50.Execute() != null && StringHelper.Invoke(SingletonHolder50.Execute()) > 0)
			{
				RegistryKey registryKey = null;
				try
				{
					registryKey = RegistryAccess.Invoke(Registry.LocalMachine, DefaultHolder66.Execute(InstanceHolder152.Execute(), "{0}\\WOW6432node\\{1}\\{2}", GetRootKeyPath(), SingletonHolder50.Execute(), TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentNameShort), false);
				}
				catch (Exception ex)
				{
					SingletonHolder0382.Execute("IsGlobalRegistryKeyExist", ex);
				}
				if (registryKey != null)
				{
					return true;
				}
				// At this point the WOW6432node lookup has already failed, so this condition
				// always holds.
				if (registryKey == null)
				{
					try
					{
						registryKey = RegistryAccess.Invoke(Registry.LocalMachine, DefaultHolder66.Execute(InstanceHolder152.Execute(), "{0}\\{1}\\{2}", GetRootKeyPath(), SingletonHolder50.Execute(), TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentNameShort), false);
					}
					catch (Exception ex)
					{
						SingletonHolder0382.Execute("IsGlobalRegistryKeyExist", ex);
					}
				}
				if (registryKey != null)
				{
					return true;
				}
			}
			return false;
		}
	}
}
