/*
 * Finishes a rule update as a command-line step. Main holds a named mutex so only one instance
 * runs, reads a switch and a version argument, and registers the exception and rule services. It
 * then either copies staged SDK, rule and help files into place, or installs rule assemblies
 * listed in a binary data file into the updates and IDE folders of several versions. The
 * parameterless path helpers read appVersion, so Main must set it before any of them run. Copy
 * decisions come from CompareAssemblies, and progress is written to a size-capped log.
 */
namespace RuleUpdater
{
	using System;
	using System.IO;
	using System.Runtime.Serialization;
	using System.Runtime.Serialization.Formatters.Binary;
	using System.Threading;
	using System.Reflection;
	using System.Security.Cryptography;
	using System.Collections;
	using System.Windows.Forms;
	using System.Globalization;
	
	using System.Xml;
	using TalreLio.CodeItRight.RulesEngine;
	using TalreLio.CodeItRight.RulesEngine.Services;
	using TalreLio.CodeItRight.Sdk.Core.UpdateCheck;
	using TalreLio.Core.ExceptionHandling;
	using TalreLio.Core.Services;
	using TalreLio.References;
	using Microsoft.Win32.SafeHandles;
		
	internal sealed class RuleUpdateInstaller
	{
		private const string LogFileName = "CodeIt.Right.RuleUpdate.log";
		/// <summary>
		/// Set by Main from the second argument. GetUpdatesPath() and GetIdePath() read it, so
		/// before Main assigns it they resolve paths for an empty version.
		/// </summary>
		private static string appVersion = string.Empty;
		/// <summary>
		/// LogMessage checks the log against this before each append, and deletes a larger log so
		/// that a new one starts.
		/// </summary>
		private const long MaxLogSize = 10485760; //Max log file size: 10MB
		
		[STAThread]
		static int Main(string[] args)
		{
			Bootstrapper.LoadApplicationData();
			int exitCode = -1;
			Mutex initMutex = null; //do not allow processs that finalize update rules to run concurrently
			try
			{
				bool createdNew = false;
				// The mutex is created without initial ownership. createdNew comes back false when
				// a mutex with this name already exists, and that is how a second instance is
				// detected.
				initMutex = new Mutex(false, "9B34CAA1-E33E-4ba7-ACCF-C35CBEA25772_" + TalreLio.Core.Constants.ApplicationName, out createdNew);
				if (!createdNew)
				{
					MessageBox.Show("Another instance of application that finalize updating rules is running.", "Software Update", MessageBoxButtons.OK, MessageBoxIcon.Stop);
					// A second instance exits with 0, not with the default -1.
					return 0;
				}
				
				// With fewer than two arguments nothing runs, and the exit code stays -1.
				if (args != null && args.Length >= 2)
				{
					string cmd = args[0];
					// The first character is dropped. An argument of one character gives an empty
					// version, and an empty argument throws.
					RuleUpdateInstaller.appVersion = args[1].Substring(1);
					int length = cmd.Length;
					// Only the character after '/' picks the action, so "/copy" and "/c" both
					// copy.
					if (cmd[0] == '/' && length > 1)
					{
						TalreLio.Core.Constants.Version = RuleUpdateInstaller.appVersion;
						RuleUpdateInstaller.LogMessage("UpdateInstall started...v" + RuleUpdateInstaller.appVersion);
						RuleUpdateInstaller.LogMessage("UpdateInstall cmd parameters: " + string.Join(", ", args));
						
						// Both services must be added before InitializeServices.
						// CopySDKAndRuleAssemblies later fetches IRuleService from this same
						// container.
						TalreLio.Core.Services.ServiceManager.Services.AddService(new TalreLio.Core.Services.HandledExceptionService());
						TalreLio.Core.Services.ServiceManager.Services.AddService(new TalreLio.CodeItRight.RulesEngine.Services.RuleService());
						TalreLio.Core.Services.ServiceManager.Services.InitializeServices();
						// Any other letter does nothing. The copy branch never sets exitCode, so
						// it also returns -1.
						switch (cmd[1])
						{
							case 'c': //copy files
								LogMessage("UpdateInstall - copyfiles");
								CopySDKAndRuleAssemblies();
							break;
							case 'u': //rule update.
								if(args.Length > 2)
									exitCode = Convert.ToInt32(UpdateRuleAssemblies(args[2]));
							break;
						}
						// An exception thrown by either branch skips this call; only the mutex
						// close sits in the finally block.
						TalreLio.Core.Services.ServiceManager.Services.UnloadAllServices();
					}
				}
			}
			finally
			{
				// The finally block runs on every exit, including the early return for a second
				// instance.
				if (initMutex != null)
					initMutex.Close();
			}
			return exitCode;
		}
		
		/// <summary>
		/// Update rule assemblies and SDK.
		/// </summary>
		private static void CopySDKAndRuleAssemblies()
		{
			// This first pass copies into PrivateAssemblies but keeps the staged files. The second
			// pass below copies the same files into the rules directory and deletes them.
			UpdateRuleAssembliesInDirectory(GetIdePrivateAssembliesPath(), false);
			string sdkAssembly = Path.Combine(GetUpdatesPath(), "TalreLio.CodeItRight.Sdk.dll");
			if(File.Exists(sdkAssembly))
			{
				try{
				
					string pathToSdk = Path.Combine(FileUtilityService.InstalledAppPath, "TalreLio.CodeItRight.Sdk.dll");
					// With compareHash false the result is never 0. A readable staged SDK gives -1
					// and is copied whatever the installed version. An unreadable one gives 1 and
					// is not copied, yet it is still deleted next.
					int comparision = CompareAssemblies(pathToSdk, sdkAssembly, false);
					if(comparision <= 0)
					{
						LogMessage("Copy " + sdkAssembly + " to " + pathToSdk);
						File.Copy(sdkAssembly, pathToSdk, true);
					}
					LogMessage("Delete " + sdkAssembly);
					File.Delete(sdkAssembly);
					// A stray SDK copy in the IDE folder for appVersion is removed as well.
					sdkAssembly = Path.Combine(GetIdePath(), "TalreLio.CodeItRight.Sdk.dll");
					if(File.Exists(sdkAssembly))
						File.Delete(sdkAssembly);
					
					LogMessage("Install new SDK in GAC...");
					// If anything above throws, the catch logs it and the GAC install is skipped,
					// but the rule and help copies below still run.
					TalreLio.Core.Utils.Fusion.InstallAssembliesToGAC(new string[]{"TalreLio.CodeItRight.Sdk.dll"}, 
					                          FileUtilityService.InstalledAppPath); //INSTALL SDK in GAC
				}
				catch(Exception exc)
				{
					LogException(exc);
				}
			}
			
			// This cast relies on Main having registered RuleService before calling this method.
			IRuleService ruleService = (IRuleService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IRuleService));
			string ruleAssembliesDir = ruleService.RulesDirectory;
			if (ruleAssembliesDir == null)
				LogMessage("UpdateRuleAssemblies-> rulesDirectory is Null");
			UpdateRuleAssembliesInDirectory(ruleAssembliesDir, true);
			UpdateCIRHelp();
		}
		
		/// <summary>
		/// Copies each staged DLL from the updates folder for appVersion into dirToVS. When delete
		/// is set, it also removes the staged file and the file of the same name in the IDE folder.
		/// Each file has its own try, so one failure does not stop the rest.
		/// </summary>
		private static void UpdateRuleAssembliesInDirectory(string dirToVS, bool delete)
		{
			DirectoryInfo dir = new DirectoryInfo(GetUpdatesPath());
			if(dir == null)
				LogMessage("UpdateRuleAssembliesInDirectory-> dir is Null");
			DirectoryInfo dir2 = new DirectoryInfo(GetIdePath());
			if(dir2 == null)
				LogMessage("UpdateRuleAssembliesInDirectory-> dir2 is Null");
			FileInfo[] files = dir.GetFiles("*.dll");
			int count = 0;
			if(files!=null)
			{
				count = files.Length;
				for (int i = 0; i < count; i++)
				{
					FileInfo info = files[i];
					string src = info.FullName;
					string destinationFileNameWoExt = info.Name;
					try
					{
						int comparison = CompareAssemblies(Path.Combine(dirToVS, destinationFileNameWoExt), src, true);
						
						// CompareAssemblies gives -1 when the versions differ, when the target is
						// missing, or when the hashes differ, and the file is copied. Matching
						// hashes give 0, and the file is copied only for a non-admin user. An
						// unreadable staged file gives 1, and it is never copied.
						if (comparison == -1 ||
						    (!TalreLio.Core.Constants.Property.IsAdmin() && comparison == 0)) 
						{
							LogMessage("Copy " + src + " to " + Path.Combine(dirToVS, destinationFileNameWoExt));
	                        File.Copy(src, Path.Combine(dirToVS, destinationFileNameWoExt), true);
						}
						if (delete)
	                    {
							LogMessage("Delete " + src);
	                        File.Delete(src);
							// dir2 is the IDE folder for appVersion, so a leftover copy of the
							// same file there is removed too.
							if(File.Exists(Path.Combine(dir2.FullName, destinationFileNameWoExt)))
	                            File.Delete(Path.Combine(dir2.FullName, destinationFileNameWoExt));
	                    }
	                }
					catch (Exception ex)
					{
						LogException(ex);
					}
				}
			}
		}
		
		/// <summary>
		/// Moves the main help file, and then every file matching the second pattern, from the
		/// updates folder into the Help folder under the install path.
		/// </summary>
		private static void UpdateCIRHelp()
		{
			DirectoryInfo dir = new DirectoryInfo(GetUpdatesPath());
			string helpDir = Path.Combine(FileUtilityService.InstalledAppPath, "Help");
			FileInfo[] files = dir.GetFiles("CodeIt.Right.chm");
			try
			{
				if(files != null)
				{
					System.Diagnostics.Debug.Assert(files.Length == 1); 
					// The file is moved only when exactly one file matches.
					if(files.Length == 1)
					{
						string fileName = files[0].FullName;
						File.Copy(fileName, Path.Combine(helpDir, files[0].Name), true);
						File.Delete(fileName);
					}
				}
			}
            catch (Exception ex)
			{
				LogException(ex);
			}
			
			// Each help file is copied and deleted in its own try, so one locked file does not
			// block the others.
			files = dir.GetFiles("TalreLio.CodeItRight.*.chm");
			if(files!=null)
			{
				int fc = files.Length;
				for (int i = 0; i < fc; i++)
				{
					FileInfo info = files[i];
					string src = info.FullName;
					string destinationFileNameWoExt = info.Name;
					try
					{
                        File.Copy(src, Path.Combine(helpDir, destinationFileNameWoExt), true);
                        File.Delete(src);
					}
                    catch (Exception ex)
					{
						LogException(ex);
					}
				}
			}
		}
		
		/// <summary>
		/// Opens the data file through a handle from FileUtilityService and deserializes it. It
		/// returns the install result, or false when the file is missing, when the root object is
		/// of another type, or when any exception occurs. Serialization errors and general
		/// exceptions are logged; invocation, null-argument and cast exceptions are dropped
		/// silently.
		/// </summary>
		private static bool UpdateRuleAssemblies(string xmlFile)
		{
			if (File.Exists(xmlFile))
			{
				FileStream input = null;
				try
				{
					#region Deserialize UpdateParameters
				 	SafeFileHandle fileHandle = FileUtilityService.GetFileHandle(xmlFile, FileMode.Open, FileAccess.Read, FileShare.Read);
				 	input = new FileStream(fileHandle, FileAccess.Read, 4096, false);
					IFormatter formatter = new BinaryFormatter();
					// The binder allows only four types. Any other type throws
					// SerializationException, which is caught and logged below.
					formatter.Binder = new InstallDataBinder();
					// If the root object is of another type, `as` gives null and the method falls
					// through to return false.
					InstallAssembliesData data = formatter.Deserialize(input) as InstallAssembliesData;
					if (data != null)
						return UpdateRuleAssemblies(data.Caption, data.Assemblies, data.IsHelpFilesOnly, data.WSParameters, data.NewRuleUpdate);
					#endregion
				}
				catch (TargetInvocationException){}
				catch (ArgumentNullException){}
				catch (SerializationException exc)
				{
					LogException(exc);
				}
				catch (InvalidCastException){}
				catch (Exception exc)
				{
					LogException(exc);
				}
				finally
				{
					if( input != null)
						input.Close();
				}
			}
			return false;
		}
		
		/// <summary>
		/// Installs each listed entry into the updates and IDE folders of seven versions. It
		/// returns false at the first failed install; otherwise it archives the entries and writes
		/// the update config, both only for an admin, and returns true.
		/// </summary>
		private static bool UpdateRuleAssemblies(string caption, ArrayList list, bool isHelpFilesOnly, string wsParameters, NewRuleUpdate newUpdate)
		{
			if (list != null)
	        {
				// The second '|' field becomes updateUrl, so "a|b|c" gives "b". With fewer than
				// two fields this throws, and the caller catches the exception.
				string[] thearr = wsParameters.Split(new char[]{'|'});
				string updateUrl = thearr[1];
	            int count = list.Count;
	            for (int i = 0; i < count; i++)
				{
					RuleAssemblyInformation info = (RuleAssemblyInformation)list[i];
					bool shouldUpdate = true;
					// In help-only mode an entry is skipped when its lowercased name ends in
					// ".dll", so "Rules.DLL" is skipped and "Rules.chm" is installed.
					if (isHelpFilesOnly)
					{
						if (info.File != null)
						{
							if (info.File.Length > 0)
							{
								string file = info.File.ToLower(CultureInfo.CurrentCulture);
								if (file.EndsWith(".dll"))
								{
									shouldUpdate = false;
								}
							}
						}
					}
					if (shouldUpdate)
					{
						// The && chain short-circuits, so the first failing install stops the
						// later versions. A path that is null, empty or missing counts as success.
						if (!(UpdateAssembly(info, GetUpdatesPath("8.0"), caption) &&
							  UpdateAssembly(info, GetIdePath("8.0"), caption) &&
		                      UpdateAssembly(info, GetUpdatesPath("9.0"), caption) &&
							  UpdateAssembly(info, GetIdePath("9.0"), caption) &&
		                      UpdateAssembly(info, GetUpdatesPath("10.0"), caption) &&
							  UpdateAssembly(info, GetIdePath("10.0"), caption) &&
		                      UpdateAssembly(info, GetUpdatesPath("11.0"), caption) &&
							  UpdateAssembly(info, GetIdePath("11.0"), caption) &&
		                      UpdateAssembly(info, GetUpdatesPath("12.0"), caption) &&
							  UpdateAssembly(info, GetIdePath("12.0"), caption) &&
		                      UpdateAssembly(info, GetUpdatesPath("14.0"), caption) &&
							  UpdateAssembly(info, GetIdePath("14.0"), caption) &&
		                      UpdateAssembly(info, GetUpdatesPath("15.0"), caption) &&
							  UpdateAssembly(info, GetIdePath("15.0"), caption)))
	                    {
							// On this early return the current and remaining entries are neither
							// disposed nor archived, and no config is written.
							return false;
						}
	                    if(TalreLio.Core.Constants.Property.IsAdmin())
	                        info.Archive(newUpdate.Date);
					}
					// Each entry is disposed after processing, whether or not it was installed.
					info.Dispose();
	            }
	            // This runs once, after every entry has succeeded.
	            if (TalreLio.Core.Constants.Property.IsAdmin())
                    WriteFinalizeVirtualStorageData(updateUrl, newUpdate);
			}
			return true;
		}
		
		/// <summary>
		/// Returns false only when the directory exists and Install fails. The message box appears
		/// only when a caption was supplied.
		/// </summary>
		private static bool UpdateAssembly(RuleAssemblyInformation info, string assembliesPath, string caption)
		{
			if(assembliesPath != null)
            {
				if(assembliesPath.Length > 0)
				{
	            	if (Directory.Exists(assembliesPath))
	            	{
	                    if (!info.Install(assembliesPath))
	                    {
							LogMessage("Unable to install the assembly: " + info.Name + ", rule update process failed.");
							if(caption != null)
								MessageBox.Show(null, "Unable to install the assembly: " + info.File + ".\n\nRule update process failed.", caption, MessageBoxButtons.OK, MessageBoxIcon.Stop);
	                        return false;
	                    }
	                }
				}
			}
			return true;
		}
		
		/// <summary>
		/// Writes a single UpdateConfig.xml under Updates/&lt;update date&gt; inside the install
		/// path, creating both folders when they are missing.
		/// </summary>
		private static void WriteFinalizeVirtualStorageData(string updateUrl, NewRuleUpdate newUpdate)
		{
			string ideDir = FileUtilityService.InstalledAppPath;
			if(Directory.Exists(ideDir))
			{
				string rootPath = Path.Combine(ideDir, "Updates");
				if(!Directory.Exists(rootPath))
					Directory.CreateDirectory(rootPath);
				
				string updatesDir = Path.Combine(rootPath, newUpdate.Date);
				if(!Directory.Exists(updatesDir))
					Directory.CreateDirectory(updatesDir);
					
				if(Directory.Exists(updatesDir))
				{
					try
					{
						string pathToSave = Path.Combine(updatesDir, "UpdateConfig.xml");
						
						// FileMode.CreateNew throws when the file already exists. The catch below
						// logs that, so a repeated run writes nothing.
						using(FileStream stream = File.Open(pathToSave, FileMode.CreateNew, FileAccess.Write, FileShare.Write)) //update should execute only one time so if file exists, there is a problem
						using(StreamWriter textWriter = new StreamWriter(stream))
						using(XmlTextWriter xmlTextWriter = new XmlTextWriter(textWriter))
						{
							xmlTextWriter.WriteStartElement("CirRuleUpdate");
							// The value written here is the second wsParameters field passed in as
							// updateUrl.
							xmlTextWriter.WriteAttributeString("sdkVersion", updateUrl);
							xmlTextWriter.WriteAttributeString("url", newUpdate.UpdateUrl);
							xmlTextWriter.WriteAttributeString("description", newUpdate.Description);
							xmlTextWriter.WriteAttributeString("date", newUpdate.Date);
							xmlTextWriter.WriteEndElement();
						}
					}
					catch (Exception ex)
					{
						LogException(ex);
					}
				}
			}
		}

		#region Update paths
		internal static string GetUpdatesPath(string version)
		{
            return FileUtilityService.GetCodeItRightUpdatesPath(version);
		}
		
		/// <summary>
		/// These overloads use appVersion, so they depend on Main having set it.
		/// </summary>
		internal static string GetUpdatesPath()
		{
			return GetUpdatesPath(appVersion);
		}
		
		internal static string GetIdePath()
		{
			return GetIdePath(appVersion);
		}
		
		internal static string GetIdePath(string version)
		{
			return FileUtilityService.GetIdePathByVersion(version);
		}
		#endregion
		
		
		internal static string GetIdePrivateAssembliesPath()
		{
				// The result always ends with a separator, for example "C:\IDE" gives
				// "C:\IDE\PrivateAssemblies\".
				string idePrivateAssembliesPath = Path.Combine(GetIdePath(), "PrivateAssemblies");
				if(idePrivateAssembliesPath != null)
				{
					if(idePrivateAssembliesPath.Length > 0)
						if(idePrivateAssembliesPath[idePrivateAssembliesPath.Length-1] != Path.DirectorySeparatorChar)
							idePrivateAssembliesPath = idePrivateAssembliesPath + Path.DirectorySeparatorChar;
				}
				LogMessage("idePrivateAssembliesPath : " + idePrivateAssembliesPath);
			return idePrivateAssembliesPath;
		}
		    

        /// <summary>
        /// Returns 0 if the versions are equal, -1 when the new version is greater and 1 when it is lower.
        /// </summary>
        /// <param name="existingVersion"></param>
        /// <param name="newVersion"></param>
        /// <returns></returns>
        internal static int CompareVersions(string existingVersion, string newVersion)
        {
            LogMessage("CompareVersions new: " + newVersion + ", existing: " + existingVersion);

            // version1 holds the new version and version2 the existing one. Parts compare
            // numerically, so existing "1.2.3" against new "1.2.10" gives -1. Fewer than three
            // parts, or a non-numeric part, throws.
            string[] version1 = newVersion.Split('.');
            string[] version2 = existingVersion.Split('.');

            if (version2 != null)
            {
                if (version1 != null)
                {
                    int major2 = int.Parse(version2[0]);
                    int major1 = int.Parse(version1[0]);

                    if (major2 < major1)
                        return -1;
                    if (major2 > major1)
                        return 1;

                    int minor2 = int.Parse(version2[1]);
                    int minor1 = int.Parse(version1[1]);

                    if (minor2 < minor1)
                        return -1;
                    if (minor2 > minor1)
                        return 1;

                    int build2 = int.Parse(version2[2]);
                    int build1 = int.Parse(version1[2]);

                    if (build2 < build1)
                        return -1;
                    if (build2 > build1)
                        return 1;

                    if (version2.Length > 3 && version1.Length > 3)
                    {
                        int revision2 = int.Parse(version2[3]);
                        int revision1 = int.Parse(version1[3]);

                        if (revision2 < revision1)
                            return -1;
                        if (revision2 > revision1)
                            return 1;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Returns 1 if the new assembly cannot be read, 0 if both assemblies are equal and -1 otherwise.
        /// </summary>
        /// <param name="assembly1"></param>
        /// <param name="assembly2"></param>
        /// <param name="compareHash"></param>
        /// <returns></returns>
        internal static int CompareAssemblies(string assembly1, string assembly2, bool compareHash)
        {
			// Tracing the branches: a missing staged file or an empty version gives 1. A missing
			// or unreadable installed file gives -1. Versions that differ in either direction give
			// -1. Equal versions give the hash result when compareHash is set, and -1 otherwise.
			RemoteLoader service = new RemoteLoader();
			if(assembly2 != null) 
			{
				if(File.Exists(assembly2))
				{
					string version2 = service.GetAssemblyVersion(assembly2, UnhandledExceptionManager.LogFileName);
					if(version2 != null)
					{
						if(version2.Length > 0)
						{					
							if(assembly1 != null)
							{
								if(File.Exists(assembly1))
								{
									string version1 = service.GetAssemblyVersion(assembly1, UnhandledExceptionManager.LogFileName);
									if(version1 != null)
									{
										if(version1.Length>0)
										{
											int versionResult = CompareVersions(version1, version2);
											if(versionResult == 0)
											{
							                    if(compareHash)
								                	return Compare(assembly1, assembly2);
											}
											else
												return -1;
						                }
									}
								}
							}
			                return -1;
			            }
					}
				}
			}
            return 1;
        }      

		/// <summary>
		/// Keeps the first three fields of a five-field value, so "a|b|c|d|e" becomes "a|b|c".
		/// Values with any other field count come back unchanged.
		/// </summary>
		internal static string TrimProfileFields(string v)
		{
			if (v != null && v.Length > 0)
			{
				string[] args = v.Split(new char[] { '|' });
				if (args != null && args.Length == 5)
					return string.Join("|", args, 0, 3);
			}
			return v;
		}

	    /// <summary>
	    /// Hashes both files with MD5 and renders each hash as dash-separated hex. It drops the
	    /// last two characters before comparing, so "AB-CD" becomes "AB-". Returns 0 when the
	    /// shortened strings match, ignoring case, and -1 otherwise.
	    /// </summary>
	    private static int Compare(string file1, string file2)
        {
            // One instance serves both files, because ComputeHash starts a new hash on each call.
            HashAlgorithm algorithm = MD5.Create();
            string one = null;
            string two = null;

			using(FileStream st1 = File.OpenRead(file1))
            {
                byte[] bytes = algorithm.ComputeHash(st1);
				string strHash1 = BitConverter.ToString(bytes);
				one = strHash1.Substring(0, strHash1.Length - 2);
	        }
			using(FileStream st1 = File.OpenRead(file2))
            {
                byte[] bytes = algorithm.ComputeHash(st1);
				string strHash2 = BitConverter.ToString(bytes);
				two = strHash2.Substring(0, strHash2.Length - 2);
	        }

			LogMessage("CompareAssembies by hash: fileName: " + Path.GetFileName(file1) + ", " + one + " vs " + two);
			if(String.Compare(one, two, true, CultureInfo.CurrentCulture) == 0)
				return 0;
			return -1;
        }
		
		// Copies the published profiles to the profiles directory.
		private static void CopyPublishedProfiles(ArrayList profiles)
		{
			// Profiles are copied only when the shared folder and its Updates subfolder exist.
			// Built-in profiles are skipped, and a failed copy is ignored, so the loop moves on to
			// the next profile.
			if(profiles != null)
			{
				string appDataFolder = TalreLio.Core.Constants.Folder.SharedFolder;
				if(appDataFolder != null)
				{
					if(appDataFolder.Length > 0)
					{
				    	if (FileUtilityService.DirectoryExists(appDataFolder))
				    	{
							string updatesFolder = Path.Combine(appDataFolder, "Updates");
							if (FileUtilityService.DirectoryExists(updatesFolder))
							{
								DirectoryInfo updatesDir = new DirectoryInfo(updatesFolder);
								FileInfo[] files = updatesDir.GetFiles("*.profile.xml");
								
								int pcount = profiles.Count;
				                for (int i = 0; i < pcount; i++)
				                {
									RulesProfile profile = (RulesProfile)profiles[i];
									try
									{
										if(!profile.IsBuiltInProfile)
										{
											LogMessage(string.Format(CultureInfo.CurrentCulture, "CopyPublishedProfiles->copy profile \"{0}\" to \"{1}\"",
											                  profile.FileName, 
											                  Path.Combine(ProfileService.ProfilesDirectory, Path.GetFileName(profile.FileName))));
											File.Copy(profile.FileName, Path.Combine(ProfileService.ProfilesDirectory, Path.GetFileName(profile.FileName)), true);
										}
									} 
									catch(Exception){}
								}
							}	
						}
					}
				}
			}
		}
		
		// Copy Shared.dic to virtual store if necessary.
		private static void UpdateVirtualSpellingDictionary()
		{
			string appDataFolder = TalreLio.Core.Constants.Folder.SharedFolder;
			if(appDataFolder != null)
			{
				if(appDataFolder.Length > 0)
				{
			    	if (FileUtilityService.DirectoryExists(appDataFolder))
			    	{
						string sourceFileName = Path.Combine(appDataFolder, "Shared.dic");
						if (File.Exists(sourceFileName))
						{
							// The copy happens only when UpdateSpellingDictionary reports that the
							// new file differs.
							if(UpdateSpellingDictionary())
							{
								try
								{
									File.Copy(sourceFileName, TalreLio.CodeItRight.Sdk.Core.Constants.SharedDictionary, true);
								}
								catch (Exception ex)
								{
									UnhandledExceptionManager.LogExceptionHandler(ex);
								}
							}
						}
					}
				}
			}
		}
		
		//compare current dictionary with the new one to see if a new update should be copied
		private static bool UpdateSpellingDictionary()
		{
			string appDataFolder = TalreLio.Core.Constants.Folder.SharedFolder;
			if(appDataFolder != null)
			{
				if(appDataFolder.Length > 0)
				{
			    	if (FileUtilityService.DirectoryExists(appDataFolder))
			    	{
			    		string newName = Path.Combine(appDataFolder, "Shared.dic");
			    		FileInfo newdic = new FileInfo(newName);
						if(newdic.Exists)
						{
							// The dictionary counts as changed when the old file is missing, or
							// when its length or last write time differs from the new one.
							FileInfo olddic = new FileInfo(Path.Combine(TalreLio.CodeItRight.Sdk.Core.Constants.SharedDictionary, "Shared.dic"));
							if(!olddic.Exists)
								return true;
							if(newdic.Length != olddic.Length)
								return true;
							if(olddic.LastWriteTime != newdic.LastWriteTime)
								return true;
						}
					}
				}
			}
			return false;
		}

        internal static void LogException(Exception exc)
        {
			UnhandledExceptionManager.LogExceptionHandler(exc);
        }
		
        /// <summary>
        /// Appends a message to the rule update log, deleting the log first when it exceeds the maximum size.
        /// </summary>
        /// <param name="summaryItem"></param>
        internal static void LogMessage(string summaryItem)
        {
			// The update log is kept in the same folder as the exception log.
			string logPath = Path.Combine(Path.GetDirectoryName(UnhandledExceptionManager.LogFileName), LogFileName);
            try
            {
	            if (File.Exists(logPath))
	            {
					// XOR clears the read-only flag, so the delete below and the later append can
					// succeed.
					if ((File.GetAttributes(logPath) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
	                    File.SetAttributes(logPath, File.GetAttributes(logPath) ^ FileAttributes.ReadOnly);

					FileInfo info = new FileInfo(logPath);
					// A log larger than 10,485,760 bytes is deleted before the append. Errors in
					// these checks are ignored, and the message is still written.
					if (info.Length > MaxLogSize)
						File.Delete(logPath);
				}
            }
            catch (Exception){}
			UnhandledExceptionManager.LogHandler(summaryItem, logPath);
        }

		/// <summary>
		/// Lets through only the types the update data file holds; any other type ends the read.
		/// </summary>
		private sealed class InstallDataBinder : SerializationBinder
		{
			/// <summary>
			/// A type matches on its full name and its simple assembly name only. Version, culture
			/// and key are ignored, so ArrayList binds from any mscorlib version.
			/// </summary>
			public override Type BindToType(string assemblyName, string typeName)
			{
				foreach (Type type in new Type[] { typeof(InstallAssembliesData), typeof(ArrayList), typeof(RuleAssemblyInformation), typeof(NewRuleUpdate) })
					if (type.FullName == typeName && type.Assembly.GetName().Name == new AssemblyName(assemblyName).Name)
						return type;
				throw new SerializationException("Type is not allowed in the update data: " + typeName);
			}
		}
	}
}
