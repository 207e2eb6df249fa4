/*
 * Reads .NET assembly files as raw metadata through MetadataReader and answers questions about
 * them from a MarshalByRefObject, so calls can cross an application domain boundary. LoadAssembly
 * reads the public classes and interfaces of one assembly into m_reflectionClasses. Then, if
 * either output file is missing, it writes a data file of serialized type nodes and a cache file
 * that indexes those nodes by offset. FindUpdateRuleTypes matches rule types in old and new rule
 * assemblies by full name and modification-date attribute, and reports the new or newer ones with
 * their category. The other public methods read the identity, version, public key token or a text
 * resource from a single file; most of them first store their log path in a static field, and most
 * failures are logged instead of thrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Metadata;

namespace TalreLio.References
{
	#region Sub-types

	/// <summary>
	/// Calls are independent of each other, except that LoadAssembly sets four fields which
	/// LoadData and then WriteDataAndCacheFiles read within that same call.
	/// </summary>
	public sealed class RemoteLoader : MarshalByRefObject
	{
		#region Private fields

		/// <summary>
		/// Compared by ordinal match against full names read from metadata, both to find the rule
		/// interface in the SDK core list and, in HasParentInterface, to test whether a class
		/// implements it.
		/// </summary>
		private const string RuleInterfaceFullName
			= "TalreLio.CodeItRight.Sdk.Core.Rules.IRule";

		/// <summary>
		/// GetRuleModificationDate reads this attribute's value as a string in MM/dd/yyyy form.
		/// </summary>
		private const string ModDateAttrFullName
			= "TalreLio.CodeItRight.Sdk.Core.Rules.ModificationDateAttribute";

		/// <summary>
		/// GetRuleCategory reads this attribute's value as a string and removes a leading TalreLio.
		/// prefix.
		/// </summary>
		private const string CategoryAttrFullName
			= "TalreLio.CodeItRight.Sdk.Core.Rules.CategoryAttribute";

		/// <summary>
		/// Destination of the concatenated node data; set by LoadAssembly and written only by
		/// WriteDataAndCacheFiles.
		/// </summary>
		private string m_dataFileName;

		/// <summary>
		/// Destination of the offset index into the data file; it is rebuilt together with the data
		/// file.
		/// </summary>
		private string m_cacheFileName;

		/// <summary>
		/// Assembly read by LoadData; its last-write time is stored at the head of the cache file.
		/// </summary>
		private string m_assemblyFileName;

		/// <summary>
		/// Static, so one value is shared by every instance in the application domain; each entry
		/// point overwrites it with its own argument, and GetLogFilePath hands the latest value to
		/// other classes in this assembly.
		/// </summary>
		private static string m_logFilePath;

		/// <summary>
		/// Null until LoadData finds at least one section; after that it holds one TypeNode per
		/// public class or interface, each built with this catalog passed in.
		/// </summary>
		private ClassCatalog m_reflectionClasses;
		#endregion

		#region Constructor

		public RemoteLoader()
		{
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Returns whichever log path the most recent call stored, or null if no call has run yet.
		/// </summary>
		internal static string GetLogFilePath()
		{
			return m_logFilePath;
		}

		/// <summary>
		/// Returning null gives this remoted object no lease, so it lives as long as its
		/// application domain and does not expire between calls.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}

		/// <summary>
		/// The four fields are set before anything else because LoadData and WriteDataAndCacheFiles
		/// read them instead of taking parameters. Any exception from the two steps is logged with
		/// all three paths and swallowed, so the caller gets no failure signal beyond whether the
		/// output files exist.
		/// </summary>
		public void LoadAssembly(string assemblyFileName, string dataFileName
			, string cacheFileName, string logFilePath)
		{
			m_dataFileName = dataFileName;
			m_cacheFileName = cacheFileName;
			m_assemblyFileName = assemblyFileName;
			m_logFilePath = logFilePath;

			try
			{
                // Must run first: it fills m_reflectionClasses, which WriteDataAndCacheFiles
                // needs; if the catalog is left null or empty, nothing is written.
                LoadData();

                WriteDataAndCacheFiles();
			}
			catch (Exception ex)
			{
                Logger.WriteLine(m_logFilePath, "RemoteLoader->LoadAssembly: \"" 
                    + m_assemblyFileName + "\", \"" + dataFileName + "\", \"" + cacheFileName + "\"");

                Logger.WriteLine(m_logFilePath, ex);
			}
        }

		/// <summary>
		/// Returns the Identifier of the module read from the file, or an empty string when the
		/// file cannot be opened or loaded.
		/// </summary>
		public string GetAssemblyFullName(string assemblyFileName, string logFilePath)
		{
			m_logFilePath = logFilePath;

			AssemblyResources assembly
				= GetMetadataAssembly(assemblyFileName) as AssemblyResources;

			return assembly != null ? assembly.Identifier() : String.Empty;
		}
		
		/// <summary>
		/// Returns the version of the module's parent as text, or an empty string, and logs each
		/// attempt and each failure; CompareVersions relies on the empty string to detect an
		/// unreadable file.
		/// </summary>
		public string GetAssemblyVersion(string assemblyFileName, string logFilePath)
		{
			Logger.WriteLine(logFilePath, "GetAssemblyVersion: " + assemblyFileName);
			m_logFilePath = logFilePath;
			
			AssemblyResources assembly
				= GetMetadataAssembly(assemblyFileName) as AssemblyResources;

			if (assembly != null)
			{
				return assembly.Parent().Version().ToString();
			}
			Logger.WriteLine(logFilePath, "GetAssemblyVersion: assembly is null.");
			return string.Empty;
		}
		
		/// <summary>
		/// Returns null, not an empty array, when the file cannot be read, so callers must test for
		/// null.
		/// </summary>
		public byte[] GetAssemblyPublicKeyToken(string assemblyFileName, string logFilePath)
		{
			m_logFilePath = logFilePath;

			AssemblyResources assembly
				= GetMetadataAssembly(assemblyFileName) as AssemblyResources;

			if (assembly != null)
			{
				return assembly.Parent().GetPublicKeyToken();
			}
			return null;
		}

		/// <summary>
		/// Returns a table from rule full name to category for each rule in newRuleAssemblies that
		/// is absent from oldRuleAssemblies or has a later modification date than its old
		/// counterpart. A name that qualifies more than once goes into ruleDuplicates once and
		/// keeps the category of its first occurrence. The table comes back empty when the rule
		/// interface is not among the public types of the SDK core file.
		/// </summary>
		public Hashtable FindUpdateRuleTypes(string sdkAssemblyFileName,
			string sdkCoreAssemblyFileName, ArrayList oldRuleAssemblies
			, ArrayList newRuleAssemblies, string logFilePath
			, out ArrayList ruleDuplicates)
		{
            // Assigned before any early exit, so the out parameter is always a fresh list, which
            // may be empty.
            ruleDuplicates = new ArrayList();

			m_logFilePath = logFilePath;

			Hashtable updateRuleTypes = new Hashtable();
			
			ITypeInfo iRuleMetaData = null;
			ITypeInfo[] sdkMetadataInterfaces
				= GetInterfacesList(sdkAssemblyFileName);

			ITypeInfo[] sdkCoreMetadataInterfaces
				= GetInterfacesList(sdkCoreAssemblyFileName);

			// A null list means the core file could not be read; iRuleMetaData then stays null and
			// the empty table is returned.
			if (sdkCoreMetadataInterfaces != null)
			{
				for (int i1 = 0, j1 = sdkCoreMetadataInterfaces.Length; i1 < j1; i1++)
				{
					ITypeInfo metadataInterface
						= sdkCoreMetadataInterfaces[i1];

					if (metadataInterface.IsPublic())
					{
						// Only the first public type whose full name equals the rule interface
						// name is used.
						if (string.Equals(metadataInterface.FullName()
							, RuleInterfaceFullName, StringComparison.Ordinal))
						{
							iRuleMetaData = metadataInterface;
							break;
						}
					}
				}
			}

			// Rules are collected only when the rule interface was found.
			if (iRuleMetaData != null)
			{
                ArrayList loadRulesExceptions = new ArrayList();

				// The core list goes into the first parameter and the SDK list into the second.
				// GetRulesListFrom swaps them again, so HasParentInterface searches the SDK list
				// first and the core list second.
				ArrayList oldRuleTypes = GetRulesList(sdkCoreMetadataInterfaces,
					sdkMetadataInterfaces, iRuleMetaData, oldRuleAssemblies);

				ArrayList newRuleTypes = GetRulesList(sdkCoreMetadataInterfaces,
					sdkMetadataInterfaces, iRuleMetaData, newRuleAssemblies);

				// GetRulesList always returns a list, so this test always passes; an empty old
				// list makes every new rule count as new.
				if (oldRuleTypes != null && newRuleTypes != null)
				{
					int newRuleTypesCount = newRuleTypes.Count;
					int oldRuleTypesCount = oldRuleTypes.Count;
					
					// Each new rule is compared with the old rules in order until a name matches,
					// which makes the work proportional to the product of the two counts.
					for (int i1 = 0; i1 < newRuleTypesCount; i1++)
					{
						ITypeInfo ruleType
							= (ITypeInfo)newRuleTypes[i1];
						
						// A rule without the modification-date attribute gets DateTime.MinValue,
						// so it can never be newer than a matching old rule.
						DateTime ruleModificationDate 
							= GetRuleModificationDate(ruleType);
						
						int i2 = 0;
						
						for (; i2 < oldRuleTypesCount; i2++)
						{
							ITypeInfo oldRuleType
								= (ITypeInfo)oldRuleTypes[i2];
							
							// Case-sensitive comparison under the invariant culture. Only the
							// first old rule with the same name is considered, because every path
							// through this block breaks out.
							if (string.Compare(ruleType.FullName()
								, oldRuleType.FullName()
								, false, CultureInfo.InvariantCulture) == 0)
							{
								DateTime oldRuleModificationDate 
									= GetRuleModificationDate(oldRuleType);
								
								// An equal or earlier date means the rule is not an update.
								// Breaking here leaves i2 below oldRuleTypesCount, so the
								// not-found branch below is skipped as well. A new date one day
								// after the old one passes this test; two equal dates do not.
								if (DateTime.Compare(ruleModificationDate
									, oldRuleModificationDate) <= 0)
								{
									break;
								}

								string ruleCategory = GetRuleCategory(ruleType);

								// The first qualifying occurrence of a name is kept; a later one
								// with the same name only lands in ruleDuplicates, once per name.
								if (!updateRuleTypes.ContainsKey(ruleType.FullName()))
								{
									updateRuleTypes.Add(ruleType.FullName()
										, ruleCategory);

									break;
								}
								else
								{
                                    if (ruleDuplicates.Contains(ruleType.FullName()))
									{
										//rule with such FullName is alredy added
										break;
									}
									Logger.WriteLine(m_logFilePath, "FindUpdateRuleTypes-> duplicate rule name found: " 
                                        + ruleType.FullName());
								    int NewDuplicateIndex = ruleDuplicates.Add(ruleType.FullName());
								}

								break;
							}
						}

						// i2 reaches the count only when the inner loop ends without a name match,
						// so the rule has no old counterpart and is reported as new whatever its
						// date.
						if (i2 == oldRuleTypesCount)
						{
							string ruleCategory = GetRuleCategory(ruleType);

							if (!updateRuleTypes.ContainsKey(ruleType.FullName()))
							{
								updateRuleTypes.Add(ruleType.FullName(), ruleCategory);
							}
							else
							{
                                // Same duplicate handling as the matched case above: a repeated
                                // name is logged and recorded only the first time it repeats.
                                if (!ruleDuplicates.Contains(ruleType.FullName()))
								{
									Logger.WriteLine(m_logFilePath, "FindUpdateRuleTypes-> duplicate rule name found: " 
                                        + ruleType.FullName());
								    int NewDuplicateIndex = ruleDuplicates.Add(ruleType.FullName());
								}
							}
						}
					}
				}
			}

			return updateRuleTypes;
		}

		/// <summary>
		/// Returns the whole named manifest resource as a string, decoded by StreamReader's default
		/// UTF-8 reading with byte-order-mark detection, or an empty string when the assembly
		/// cannot be read.
		/// </summary>
		public string GetManifestResourceStream(string assemblyFileName
			, string resourceName, string logFilePath)
		{
			m_logFilePath = logFilePath;

			AssemblyResources assembly = GetMetadataAssembly(assemblyFileName)
				as AssemblyResources;

			if (assembly != null)
			{
				// Disposing the reader on return also closes the resource stream it wraps.
				using(StreamReader streamReader = 
                    new StreamReader(assembly.OpenStream(resourceName)))
                {
                    return streamReader.ReadToEnd();
                }
			}
			else
			{
				return String.Empty;
			}
		}

		public int CompareVersions(string assemblyFileName1
			, string assemblyFileName2, string logFilePath)
		{
            if (assemblyFileName1 != null 
                && assemblyFileName2 != null)
            {
                if (File.Exists(assemblyFileName1) 
                    && File.Exists(assemblyFileName2))
                {
                    string strVersion1 = GetAssemblyVersion(assemblyFileName1, logFilePath);
                    string strVersion2 = GetAssemblyVersion(assemblyFileName2, logFilePath);

                    if(strVersion1 != null)
                    {
                        if(strVersion1 != String.Empty)
                        {
                            if (strVersion2 != null)
                            {
                                if (strVersion2 != String.Empty)
                                {
                                    // Each version is split on dots, and its first four parts are
                                    // parsed as invariant-culture integers and compared from major
                                    // to revision.
                                    string[] versionParts1 = strVersion1.Split(new char[] { '.' });
                                    string[] versionParts2 = strVersion2.Split(new char[] { '.' });

                                    if (versionParts1 != null && versionParts2 != null)
                                    {
                                        int p11 = Int32.Parse(versionParts1[0], CultureInfo.InvariantCulture);
                                        int p21 = Int32.Parse(versionParts2[0], CultureInfo.InvariantCulture);
                                        if (p11 < p21)
                                        {
                                            return p11 - p21;
                                        }
                                        else if (p11 > p21)
                                        {
                                            return p11 - p21;
                                        }

                                        int p12 = Int32.Parse(versionParts1[1], CultureInfo.InvariantCulture);
                                        int p22 = Int32.Parse(versionParts2[1], CultureInfo.InvariantCulture);
                                        if (p12 < p22)
                                        {
                                            return p12 - p22;
                                        }
                                        else if (p12 > p22)
                                        {
                                            return p12 - p22;
                                        }

                                        int p13 = Int32.Parse(versionParts1[2], CultureInfo.InvariantCulture);
                                        int p23 = Int32.Parse(versionParts2[2], CultureInfo.InvariantCulture);
                                        if (p13 < p23)
                                        {
                                            return p13 - p23;
                                        }
                                        else if (p13 > p23)
                                        {
                                            return p13 - p23;
                                        }

                                        int p14 = Int32.Parse(versionParts1[3], CultureInfo.InvariantCulture);
                                        int p24 = Int32.Parse(versionParts2[3], CultureInfo.InvariantCulture);
                                        if (p14 < p24)
                                        {
                                            return p14 - p24;
                                        }
                                        else if (p14 > p24)
                                        {
                                            return p14 - p24;
                                        }

                                        // All four parts are equal.
                                        return 0;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Reached for null paths, missing files or empty version strings.
            return 1;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Loads m_assemblyFileName into the runtime with Assembly.LoadFrom. Returns null when the
        /// file does not exist or when loading throws FileLoadException; other load exceptions
        /// propagate.
        /// </summary>
        private Assembly LoadAssemblyAt()
		{
			Assembly assembly = null;

			if (File.Exists(m_assemblyFileName))
			{
				try
				{
					assembly = Assembly.LoadFrom(m_assemblyFileName);
				}
				catch (FileLoadException)
				{
					//ignore SDK.Core assemblies, because they may be already loaded
				}
			}
			else
			{
				return null;
			}

			return assembly;
		}

		/// <summary>
		/// Reflection-based counterpart of LoadData: builds the catalog from the public exported
		/// types of the loaded assembly, not from raw metadata.
		/// </summary>
		private void LoadAssemblyMetadata()
		{
			Assembly assembly = LoadAssemblyAt();

			if (assembly != null)
			{
				int count = 0;
				Type[] types = null;

				try
				{
					types = assembly.GetExportedTypes();
					count = types.Length;
                }
                catch (ReflectionTypeLoadException ex)
                {
                    // When some types fail to load, the exception's Types array still holds the
                    // ones that loaded, with null in the failed slots, which the loop below skips.
                    types = ex.Types;
					count = types.Length;
				}
                catch (Exception ex)
				{
                    // Any other failure is logged and leaves count at zero, so the loop below
                    // creates no catalog.
                    Logger.WriteLine(m_logFilePath, "RemoteLoader->Loading assembly '" + m_assemblyFileName + "'");
                    Logger.WriteLine(m_logFilePath, ex);
                }
				try
				{
					// The catalog is replaced only when there are types; with zero types it keeps
					// whatever value it already held.
					if(count > 0)
					{
						m_reflectionClasses = new ClassCatalog();
					}

					for (int i = 0; i < count; i++)
					{						
						Type type = types[i];
						if (type != null)
						{
							if (type.IsPublic)
							{
								TypeNode sourceClass 
									= new TypeNode(type
										, m_reflectionClasses);

                                m_reflectionClasses.Add(sourceClass);
							}
						}
					}
				}
				catch (Exception ex)
                {
                    Logger.WriteLine(m_logFilePath, "RemoteLoader->Loading assembly '" + m_assemblyFileName + "'");
                    Logger.WriteLine(m_logFilePath, ex);
				}

				int typesCount = m_reflectionClasses.Count;
				if (typesCount == 0)
                {
                    Logger.WriteLine(m_logFilePath, "Successfully loaded metadata, types count: 0");
                }
			}
		}

		/// <summary>
		/// Reads the assembly file as raw metadata and fills m_reflectionClasses from it. The
		/// catalog is reset to null first and stays null when Load returns non-zero or no sections
		/// come back; otherwise it holds the public classes and interfaces. A failure inside the
		/// loop keeps the nodes already added.
		/// </summary>
		private void LoadData()
		{
			m_reflectionClasses = null;
			BufferedByteStream data = null;
			FileStream fileStream = null;

            try
            {
                // Opened read-only with FileShare.Read, so other readers of the same file are not
                // blocked.
                fileStream = File.Open(m_assemblyFileName
                    , FileMode.Open, FileAccess.Read, FileShare.Read);

				data = new BufferedByteStream(fileStream);
				MetadataReader file
                    = new MetadataReader(data, m_assemblyFileName);

				// Sections are read only when Load returns zero; any other result leaves the
				// catalog null.
				int assembliesCount = file.Load();
				if (assembliesCount == 0)
				{
					int count = 0;

					ITypeInfo[] types = null;
					
					types = file.Sections();
					
					if(types != null)
					{
						count = types.Length;
						
						try
						{
							if(count > 0)
							{
								m_reflectionClasses = new ClassCatalog();
							}
							
							for (int i = 0; i < count; i++)
							{						
								ITypeInfo type = types[i];
								if (type != null)
								{
									// Only public classes and interfaces are kept.
									if (type.IsPublicClass || type.IsPublicInterface)
									{
										TypeNode sourceClass 
											= new TypeNode(type
												, m_reflectionClasses);
										
										m_reflectionClasses.Add(sourceClass);
									}
								}
							}
						}
						catch(Exception ex)
						{
							Logger.WriteLine(m_logFilePath, 
	                            "RemoteLoader->Loading assembly '" + m_assemblyFileName + "'");
							
							Logger.WriteLine(m_logFilePath, ex);
						}
					}
				}
            }
            catch (Exception ex)
            {
                Logger.WriteLine(m_logFilePath, "RemoteLoader->Loading assembly '" 
                    + m_assemblyFileName + "'");

                Logger.WriteLine(m_logFilePath, ex);
            }
            finally
            {
                // The wrapper and then the underlying stream are closed, whether or not reading
                // failed.
                if (data != null)
                {
                    data.Close();
                }

                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }

			// A null or empty result is logged but not treated as an error; WriteDataAndCacheFiles
			// then writes nothing.
			if (m_reflectionClasses == null)
			{
                Logger.WriteLine(m_logFilePath, "Successfully loaded metadata, ReflectionClasses == null");
            }
			else
			{
				int typesCount = m_reflectionClasses.Count;
				if (typesCount == 0)
                {
                    Logger.WriteLine(m_logFilePath, "Successfully loaded metadata, types count: 0");
                }
			}
		}

		/// <summary>
		/// Writes the catalog to two temporary files and moves them onto m_dataFileName and
		/// m_cacheFileName. This happens only when at least one target is missing and the catalog
		/// holds a node, so existing outputs are never rebuilt. The data file is each node's
		/// WriteTo output in turn, and the cache file indexes it. A write failure sets
		/// exceptionOccurred, which suppresses both moves, so a partial pair never replaces the
		/// targets.
		/// </summary>
		private void WriteDataAndCacheFiles()
		{
            bool exceptionOccurred = false;

            // GetTempFileName creates each file on disk, so the files exist even when nothing is
            // written; the final delete removes them.
            string tempDataFile = Path.GetTempFileName();
            string tempCacheFile = Path.GetTempFileName();

            // Missing either target is enough to rebuild both.
            if (!File.Exists(m_dataFileName)
                || !File.Exists(m_cacheFileName))
            {
                if (m_reflectionClasses != null)
                {
                    int typesCount = m_reflectionClasses.Count;

                    if (typesCount > 0)
                    {
                        BinaryWriter binaryWriterData = null;
                        BinaryWriter binaryWriterCache = null;

                        try
                        {
                            binaryWriterData = new BinaryWriter(new BufferedStream(
                                File.Open(tempDataFile, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None)));

                            binaryWriterCache = new BinaryWriter(new BufferedStream(
                                File.Open(tempCacheFile, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None)));

                            // This clones reflection classes. Clones do not
                            // reference anything (including parents) from
                            // the current AppDomain. This is required,
                            // so data and cache will be unloaded correctly from
                            // memory.
                            CacheIndex tempRefClasses = new CacheIndex();
                            // Groups the nodes by Title; each group becomes one entry in the
                            // cache.
                            ClonedMetadataSourceAdder(tempRefClasses);

                            BinaryWriter temp = binaryWriterCache;

                            // The cache starts with the assembly's last-write time, then the namespace
                            // count, then per namespace its name, class count and one header per
                            // class holding that class's offset in the data file.
                            DateTime modDate = File.GetLastWriteTime(m_assemblyFileName);
                            // Stored with DateTime.ToBinary, so it can be read back with
                            // DateTime.FromBinary.
                            temp.Write(modDate.ToBinary());

                            int classesCount = tempRefClasses.Count;

                            // Unsigned 32-bit group count, followed by the group entries.
                            binaryWriterCache.Write((uint)classesCount);

                            for (int i = 0; i < classesCount; i++)
                            {
                                ClassCatalog refClass = tempRefClasses[i];
                                if(refClass != null)
                                {
                                    int attribsCount = refClass.Count;
                                    if(attribsCount > 0)
                                    {
                                        // Groups are keyed by the Title of their nodes, so the
                                        // first node's Title names the whole group.
                                        string fullName = refClass[0].Title;
                                        binaryWriterCache.Write(fullName);
                                        
                                        // methodsCount equals attribsCount; both are the number of
                                        // nodes in the group.
                                        int methodsCount = refClass.Count;
                                        binaryWriterCache.Write((uint)methodsCount);

                                        for (int j = 0; j < methodsCount; j++)
                                        {
                                            IEntryWriter method = refClass[j];
                                            // The position is read before WriteTo, so each
                                            // header holds the start offset of its own node in the
                                            // data file.
                                            method.WriteHeader(binaryWriterCache
                                                , (uint)binaryWriterData.BaseStream.Position);

                                            method.WriteTo(binaryWriterData);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Set before the finally block runs, so no move follows a failure.
                            exceptionOccurred = true;
                            Logger.WriteLine(m_logFilePath, ex);
                        }
                        finally
                        {
                            // Closing the writers flushes each BufferedStream and releases the
                            // FileShare.None handles before the temporary files are moved.
                            if (binaryWriterData != null)
                            {
                                binaryWriterData.Close();
                                binaryWriterData = null;
                            }

                            if (binaryWriterCache != null)
                            {
                                binaryWriterCache.Close();
                                binaryWriterCache = null;
                            }

                            // Save data and cache files here so we prevent from
                            // redundant files (even in case of an exception).
                            if (!exceptionOccurred)
                            {
                                // File.Move fails when the destination exists, so any existing
                                // target is deleted first. A failed delete is ignored and then
                                // surfaces as an exception from Move.
                                try
                                {
                                    // move data to its place
                                    if (File.Exists(m_dataFileName))
                                    {
                                        try
                                        {
                                            File.Delete(m_dataFileName);
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }

                                    File.Move(tempDataFile, m_dataFileName);
                                }
                                catch (IOException ex)
                                {
                                    //because "copy and paste like operation" (which File.Move() does in that particular case)
                                    //could take quite long time on windows 98 - possibility to override already existed cache file by other instance (AppDomain)
                                    //of assembly checker.
                                    //We shouldn't show exception in that case
                                    Logger.WriteLine(m_logFilePath, 
                                        "Exception occurred during moving data file to: " 
                                        + m_dataFileName + "; " + ex.Message);
                                }
                                catch (Exception ex)
                                {
                                    Logger.WriteLine(m_logFilePath, 
                                        "Exception occurred during moving data file to: " 
                                        + m_dataFileName);

                                    Logger.WriteLine(m_logFilePath, ex);
                                }

                                try
                                {
                                    // move cache to its place
                                    if (File.Exists(m_cacheFileName))
                                    {
                                        try
                                        {
                                            File.Delete(m_cacheFileName);
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }

                                    // The cache is moved after the data file and independently of
                                    // it, so a failed data move can still leave a new cache beside
                                    // an old or missing data file.
                                    File.Move(tempCacheFile, m_cacheFileName);
                                }
                                catch (Exception ex)
                                {
                                    Logger.WriteLine(m_logFilePath, 
                                        "Exception occurred during moving cache file to: "
                                        + m_cacheFileName);

                                    Logger.WriteLine(m_logFilePath, ex);
                                }
                            }
                        }
                    }
                }
            }

            try
            {
                // A moved file is gone already; a failed delete only leaves a temporary file.
                File.Delete(tempDataFile);
                File.Delete(tempCacheFile);
            }
            catch (Exception)
            {
            }
        }

        // Clones reflection classes. Clones do not reference anything
        // (including parents) from the current AppDomain. This is required,
        // so data and cache will be unloaded correctly from memory.
		void ClonedMetadataSourceAdder(CacheIndex tempRefClasses)
		{
			// Example: nodes titled A, B, A give two groups, A holding the first and third nodes
			// and B the second. Nodes with a null Title are skipped.
			int classesCount = m_reflectionClasses.Count;

			for (int i = 0; i < classesCount; i++)
			{
				IEntryWriter refClass = m_reflectionClasses[i];
				string fullName = refClass.Title;

				if (fullName != null)
				{
					if (!tempRefClasses.Contains(fullName))
					{
						ClassCatalog tempRefClass = new ClassCatalog();
						tempRefClass.Add(refClass);

						tempRefClasses.Add(fullName, tempRefClass);
					}
					else
					{
						ClassCatalog tempRefClass = tempRefClasses[fullName];
						tempRefClass.Add(refClass);
					}
				}
			}
		}

		/// <summary>
		/// Concatenates the rule types of every listed assembly. An assembly that throws is logged
		/// and skipped, and a null list yields an empty result, never null.
		/// </summary>
		private ArrayList GetRulesList(ITypeInfo[] sdkInterfaces
			, ITypeInfo[] interfaces, ITypeInfo iRuleMetaData
            , ArrayList assemblyFileNames)
		{
			ArrayList rulesList = new ArrayList();
			
			if (assemblyFileNames != null)
			{
				int count = assemblyFileNames.Count;
				
				for (int i = 0; i < count; i++)
				{
					string assemblyFileName = (string)assemblyFileNames[i];
					
					try
					{
						rulesList.AddRange(GetRulesListFrom(sdkInterfaces, interfaces
							, iRuleMetaData, assemblyFileName));
					}
					catch (Exception ex)
					{
						Logger.WriteLine(m_logFilePath, 
                            "Loading rules from \"" + assemblyFileName + "\"");

						Logger.WriteLine(m_logFilePath, ex);
					}
				}
			}

            return rulesList;
        }

        /// <summary>
        /// Returns the public, non-abstract classes of one file whose inheritance chain reaches a
        /// type that implements the rule interface; an unreadable file gives an empty list.
        /// </summary>
        private ArrayList GetRulesListFrom(ITypeInfo[] interfaces, 
			ITypeInfo[] sdkInterfaces, ITypeInfo iRuleMetaData, 
            string assemblyFileName)
		{
            ArrayList rulesList = new ArrayList();

			ITypeInfo[] intfs 
				= GetInterfacesList(assemblyFileName);

			if (intfs != null)
			{
				int intfsCount = intfs.Length;
				
				if (intfsCount > 0)
				{
					for (int i = 0; i < intfsCount; i++)
					{
						ITypeInfo intf = intfs[i];
						if (intf.IsPublicClass)
						{
							if (!intf.IsAbstract())
							{
								if (HasParentInterface(interfaces
									, sdkInterfaces, intf))
								{
									rulesList.Add(intfs[i]);
								}
							}
						}
					}
				}
			}
			return rulesList;
		}

		/// <summary>
		/// Opens the file, loads it with Load(true) and returns all its sections. Returns null when
		/// Load returns non-zero or anything throws; the file is closed before returning in either
		/// case.
		/// </summary>
		private ITypeInfo[] GetInterfacesList(string assemblyFileName)
		{
			BufferedByteStream data = null;
			FileStream fileStream = null;

			try
			{
				fileStream = File.Open(assemblyFileName
					, FileMode.Open, FileAccess.Read, FileShare.Read);

				data = new BufferedByteStream(fileStream);
				MetadataReader file 
					= new MetadataReader(data, assemblyFileName);

				int assembliesCount = file.Load(true);

				if (assembliesCount == 0)
				{
					return file.Sections();
				}
			}
			catch (Exception ex)
			{
                Logger.WriteLine(m_logFilePath, "RemoteLoader->Loading assembly '" 
                    + assemblyFileName + "'");

                Logger.WriteLine(m_logFilePath, ex);
            }
            finally
            {
                if (data != null)
                {
                    data.Close();
                }

                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }

            return null;
        }

        /// <summary>
        /// Same steps as GetInterfacesList, but loads with Load(false) and returns the module node
        /// instead of the sections.
        /// </summary>
        private IArchiveNode GetMetadataAssembly(string assemblyFileName)
        {
            BufferedByteStream data = null;
            FileStream fileStream = null;

            try
            {
                fileStream = File.Open(assemblyFileName
                    , FileMode.Open, FileAccess.Read, FileShare.Read);

                data = new BufferedByteStream(fileStream);
                MetadataReader file = new MetadataReader(data, assemblyFileName);

                int assembliesCount = file.Load(false);

                if (assembliesCount == 0)
                {
                    return file.Module();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(m_logFilePath, "RemoteLoader->Loading assembly '" 
                    + assemblyFileName + "'");

                Logger.WriteLine(m_logFilePath, ex);
            }
            finally
            {
                if (data != null)
                {
                    data.Close();
                }

                if (fileStream != null)
				{
                    fileStream.Close();
                }
            }

            return null;
        }

		/// <summary>
		/// Returns the date from the first modification-date attribute whose value can be read, or
		/// DateTime.MinValue when none can. The value must match MM/dd/yyyy exactly under the
		/// invariant culture; any other text makes ParseExact throw FormatException, which neither
		/// this method nor FindUpdateRuleTypes catches.
		/// </summary>
		private static DateTime GetRuleModificationDate(ITypeInfo ruleType)
		{
			DateTime tempDateTime = DateTime.MinValue;

			CustomAttribute[] cAttributes = ruleType.GetValues();
			if (cAttributes != null)
			{
				int count = cAttributes.Length;

				for (int i = 0; i < count; i++)
				{
					CustomAttribute metadataCustomAttribute = cAttributes[i];

					if (string.Equals(metadataCustomAttribute.AttributeType().FullName()
						, ModDateAttrFullName, StringComparison.Ordinal))
					{
						// Only a RuntimeTypeInfo gives access to the module whose provider decodes
						// the attribute value; for any other implementation this attribute is
						// passed over and the search goes on.
						RuntimeTypeInfo metadataClass = ruleType as RuntimeTypeInfo;
						if (metadataClass != null)
						{
							string data = metadataClass.GetModule().Provider().ReadUtf8Name(
													metadataCustomAttribute.ValueData());
							if (data != null)
							{
								return DateTime.ParseExact(data, "MM/dd/yyyy"
								                           , CultureInfo.InvariantCulture);
							}
						}
					}
				}
			}

			return tempDateTime;
		}

		/// <summary>
		/// Example: TalreLio.Security gives Security, and a value without the prefix is returned as
		/// it is. A type with no readable, non-empty category attribute gets Other, and the first
		/// such attribute found is used.
		/// </summary>
		private static string GetRuleCategory(ITypeInfo ruleType)
		{
			CustomAttribute[] cAttributes = ruleType.GetValues();

			if (cAttributes != null)
			{
				int count = cAttributes.Length;
				for (int i = 0; i < count; i++)
				{
					CustomAttribute metadataCustomAttribute = cAttributes[i];

					if (string.Equals(metadataCustomAttribute.AttributeType().FullName()
						, CategoryAttrFullName, StringComparison.Ordinal))
					{
						RuntimeTypeInfo metadataClass = ruleType as RuntimeTypeInfo;
						if (metadataClass != null)
						{
							string data = metadataClass.GetModule().Provider().ReadUtf8Name(
													metadataCustomAttribute.ValueData());
							if (data != null)
							{
                                // The namespace prefix is stripped only when something follows it,
                                // so a value of exactly "TalreLio." is returned unchanged; an
                                // absent or empty value gives "Other".
                                if (data.Length > 0)
                                {
                                    int index = "TalreLio.".Length;
                                    if (data.Length > index)
                                    {
                                        if(data.StartsWith("TalreLio."))
                                        {
                                            data = data.Substring(index);
                                        }
                                    }
                                    return data;
                                }
							}
						}
                    }
                }
            }

            return "Other";
        }

		/// <summary>
		/// Walks up the base-type chain of intf and returns true at the first class that implements
		/// the rule interface by name. When a chain ends at a type with no base, the walk jumps to
		/// the type of the same full name in parentAssemblyInterfaces, and later in
		/// assemblyInterfaces, and climbs from there. It returns false when a lookup fails, a
		/// non-class is reached or the last chain ends.
		/// </summary>
		private bool HasParentInterface(ITypeInfo[] assemblyInterfaces
			, ITypeInfo[] parentAssemblyInterfaces
            , ITypeInfo intf)
		{
			// These flags record which of the two jumps have been used, so each list is searched
			// at most once per call.
			bool local = false;
			bool sdk = false;

			while (intf != null && intf.IsClass())
			{
				ITypeInfo metadataInterface 
                    = intf.GetInterface(RuleInterfaceFullName);

				if (metadataInterface != null)
				{
					return true;
				}

				if (!local)
				{
					if (intf.BaseType() == null)
					{
						local = true;
						intf = FindInterface(parentAssemblyInterfaces
							, intf.FullName());

						continue;
					}
				}
				else if (local && !sdk)
				{
					if (intf.BaseType() == null)
					{
						sdk = true;
						intf = FindInterface(assemblyInterfaces, intf.FullName());

						continue;
					}
				}

				intf = intf.BaseType();
			}

			return false;
		}

		/// <summary>
		/// Linear ordinal search that returns the first type with exactly this full name, or null
		/// for a null array or no match.
		/// </summary>
		private ITypeInfo FindInterface(ITypeInfo[] assemblyInterfaces
			, string fullName)
		{
			if (assemblyInterfaces != null)
			{
				int count = assemblyInterfaces.Length;

				for (int i = 0; i < count; i++)
				{
					ITypeInfo metadataInterface = assemblyInterfaces[i];

					if (string.Equals(metadataInterface.FullName()
						, fullName, StringComparison.Ordinal))
					{
						return metadataInterface;
					}
				}
			}

			return null;
		}
        #endregion
    }
    #endregion
}
