/*
 * Reads .NET assembly metadata with a MetadataReader over a read-only file stream and answers
 * questions about assemblies from an object that can be marshalled across app domains and whose
 * lease never expires. LoadAssembly keeps the sealed and value types of one assembly in a shared
 * list. It then writes them to a data file and to a cache index of per-group offsets, replacing
 * both files only when either one is missing. The other public methods reopen the file on each
 * call to read its version, public key token or a text resource, to compare two versions, or to
 * compare two sets of rule assemblies by a modification-date attribute. Most public methods store
 * their log path in a static field that the error handlers and GetLogFilePath read.
 */
namespace TalreLio.References
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.IO;
  using Catalog;

  public sealed class RemoteLoader : MarshalByRefObject
  {
    /// <summary>
    /// Matched against the Namespace property of the public types in the core SDK assembly, and
    /// passed to GetNestedType when walking a candidate rule type's chain.
    /// </summary>
    private const string RULE_INTERFACE_NAME = "TalreLio.CodeItRight.Sdk.Core.Rules.IRule";
    /// <summary>
    /// Attribute type name whose string value GetModificationDate parses as a month/day/year date.
    /// </summary>
    private const string ATTR_MODIFICATION_DATE = "TalreLio.CodeItRight.Sdk.Core.Rules.ModificationDateAttribute";
    /// <summary>
    /// Attribute type name whose string value GetRuleCategory returns as a rule's category.
    /// </summary>
    private const string ATTR_CATEGORY = "TalreLio.CodeItRight.Sdk.Core.Rules.CategoryAttribute";

    /// <summary>
    /// Target paths that LoadAssembly sets before SaveReflectionData runs; SaveReflectionData
    /// writes temp files and moves them onto these paths.
    /// </summary>
    private string _dataFileName;
    private string _cacheFileName;
    /// <summary>
    /// Read by LoadMetadataMetadataReader to open the assembly, and by SaveReflectionData for the
    /// file time stamp stored at the head of the cache.
    /// </summary>
    private string _assemblyFileName;
    /// <summary>
    /// Static, so every instance shares it, and each call that sets it overwrites the value an
    /// earlier call left for the error logging.
    /// </summary>
    private static string _logFilePath;
    /// <summary>
    /// Filled by LoadMetadataMetadataReader and read by SaveReflectionData; it stays null when
    /// loading fails or the assembly has no root types.
    /// </summary>
    private ReflectionClassList _reflectionClasses;

    public RemoteLoader()
            : base()
    {
    }

    internal static string GetLogFilePath
    {
      get
      {
        return _logFilePath;
      }
    }

    /// <summary>
    /// Returning null gives this remoting object no lease, so it is not collected after an idle
    /// timeout while its app domain lives.
    /// </summary>
    public override object InitializeLifetimeService()
    {
      return null;
    }

    /// <summary>
    /// Control must go load first and then save, because SaveReflectionData writes whatever
    /// _reflectionClasses holds after the load. A failure is logged with all three paths and is not
    /// rethrown, so the caller sees a normal return either way.
    /// </summary>
    public void LoadAssembly(string assemblyFileName, string dataFileName, string cacheFileName, string logFilePath)
    {
      _dataFileName = dataFileName;
      _cacheFileName = cacheFileName;
      _assemblyFileName = assemblyFileName;
      _logFilePath = logFilePath;
      try
      {
        LoadMetadataMetadataReader();

        SaveReflectionData();
      }
      catch (Exception ex)
      {
        Logger.WriteLine(_logFilePath, String.Concat("RemoteLoader->LoadAssembly: \"", _assemblyFileName, "\", \"", dataFileName, "\", \"", cacheFileName, "\""));
        Logger.LogException(_logFilePath, ex);
      }
    }

    /// <summary>
    /// Returns the ProviderVersion of the record read from the assembly, or an empty string when
    /// the file can't be opened or its metadata fails to load.
    /// </summary>
    public string GetAssemblyFullName(string assemblyFileName, string logFilePath)
    {
      _logFilePath = logFilePath;

      LoadedAssembly assemblyName = AssemblyName(assemblyFileName) as LoadedAssembly;
      if (assemblyName != null)
      {
        return assemblyName.ProviderVersion;
      }

      return String.Empty;
    }

    /// <summary>
    /// Returns the owner's Version as text; CompareVersions splits this text on dots and compares
    /// the parts as numbers.
    /// </summary>
    public string GetAssemblyVersion(string assemblyFileName, string logFilePath)
    {
      Logger.WriteLine(logFilePath, String.Concat("GetAssemblyVersion: ", assemblyFileName));

      _logFilePath = logFilePath;

      LoadedAssembly assemblyName = AssemblyName(assemblyFileName) as LoadedAssembly;
      if (assemblyName != null)
      {
        return assemblyName.Owner.Version.ToString();
      }

      Logger.WriteLine(logFilePath, "GetAssemblyVersion: assembly is null.");

      return String.Empty;
    }

    /// <summary>
    /// Returns null, not an empty array, when the assembly can't be read, so callers must check for
    /// null before using the token.
    /// </summary>
    public byte[] GetAssemblyPublicKeyToken(string assemblyFileName, string logFilePath)
    {
      _logFilePath = logFilePath;

      LoadedAssembly assemblyName = AssemblyName(assemblyFileName) as LoadedAssembly;
      if (assemblyName != null)
      {
        return assemblyName.Owner.GetPublicKeyToken();
      }

      return null;
    }

    /// <summary>
    /// Builds a table that maps a rule type's name to its category for every rule in the new
    /// assemblies that is absent from the old ones or has a later modification date there. For
    /// example, a new rule X with a later date than old X is added, a new rule Y with no old Y is
    /// added, and a rule whose two dates are equal is left out.
    /// </summary>
    public Hashtable FindUpdateRuleTypes(string sdkAssemblyFileName, string sdkCoreAssemblyFileName, ArrayList oldRuleAssemblies, ArrayList newRuleAssemblies, string logFilePath, out ArrayList ruleDuplicates)
    {
      // Assigned first so that the out parameter holds an empty list on every return path,
      // including when no rule interface is found.
      ruleDuplicates = new ArrayList();

      _logFilePath = logFilePath;

      Hashtable updatedRules = new Hashtable();

      IMetaType iRuleInterface = null;

      // Both arrays can be null when loading fails; a null core array leaves iRuleInterface null
      // and the method returns an empty table.
      IMetaType[] sdkClassInfos = ClassInfos(sdkAssemblyFileName);
      IMetaType[] sdkCoreClassInfos = ClassInfos(sdkCoreAssemblyFileName);
      if (sdkCoreClassInfos != null)
      {
        for (int i = 0, count = sdkCoreClassInfos.Length; i < count; i++)
        {
          IMetaType classInfo = sdkCoreClassInfos[i];
          if (classInfo.IsPublic)
          {
            // The search stops at the first public core type whose Namespace equals the interface
            // name; if there is none, no rules are compared at all.
            if (String.Equals(classInfo.Namespace, RULE_INTERFACE_NAME))
            {
              iRuleInterface = classInfo;

              break;
            }
          }
        }
      }

      if (iRuleInterface != null)
      {
        ArrayList oldRules = FindMatchingTypes(sdkCoreClassInfos, sdkClassInfos, iRuleInterface, oldRuleAssemblies);
        ArrayList newRules = FindMatchingTypes(sdkCoreClassInfos, sdkClassInfos, iRuleInterface, newRuleAssemblies);

        if (oldRules != null && newRules != null)
        {
          int newRulesCount = newRules.Count;
          int oldRulesCount = oldRules.Count;

          // Each new rule is compared with every old rule until the first old rule with an equal
          // name is found, so the work grows with the product of the two counts.
          for (int i = 0; i < newRulesCount; i++)
          {
            IMetaType newRule = (IMetaType)newRules[i];
            // A rule without the date attribute gets DateTime.MinValue, so a dated new rule counts
            // as newer than an undated old one, while two undated rules compare equal and are
            // skipped.
            DateTime newRuleDate = GetModificationDate(newRule);

            int j = 0;

            for (; j < oldRulesCount; j++)
            {
              IMetaType oldRule = (IMetaType)oldRules[j];

              // The comparison is case-sensitive and uses the current thread's culture, so names
              // that differ only in case count as different rules.
              if (String.Compare(newRule.Namespace, oldRule.Namespace, false, System.Threading.Thread.CurrentThread.CurrentCulture) == 0)
              {
                DateTime oldRuleDate = GetModificationDate(oldRule);
                if (DateTime.Compare(newRuleDate, oldRuleDate) > 0)
                {
                  string category = GetRuleCategory(newRule);
                  // The first qualifying rule of a name keeps its category in the table; a later
                  // rule with the same name is only logged and added once to ruleDuplicates.
                  if (!updatedRules.Contains(newRule.Namespace))
                  {
                    updatedRules.Add(newRule.Namespace, category);
                  }
                  else if (!ruleDuplicates.Contains(newRule.Namespace))
                  {
                    Logger.WriteLine(_logFilePath, String.Concat("FindUpdateRuleTypes-> duplicate rule name found: ", newRule.Namespace));
                    int index = ruleDuplicates.Add(newRule.Namespace);
                  }
                }

                // Stopping at the first old rule with the same name leaves j below oldRulesCount,
                // which keeps the branch below from also treating the rule as brand new.
                break;
              }
            }

            // j reaches oldRulesCount only when no old rule had the same name, so the rule is new
            // and is recorded without any date check.
            if (j == oldRulesCount)
            {
              string category = GetRuleCategory(newRule);
              if (!updatedRules.Contains(newRule.Namespace))
              {
                updatedRules.Add(newRule.Namespace, category);
              }
              else if (!ruleDuplicates.Contains(newRule.Namespace))
              {
                Logger.WriteLine(_logFilePath, String.Concat("FindUpdateRuleTypes-> duplicate rule name found: ", newRule.Namespace));
                int index = ruleDuplicates.Add(newRule.Namespace);
              }
            }
          }
        }
      }

      return updatedRules;
    }

    /// <summary>
    /// Reads the named resource to its end as text and disposes the reader when done; an empty
    /// string means the assembly itself couldn't be read.
    /// </summary>
    public string GetManifestResourceStream(string assemblyFileName, string resourceName, string logFilePath)
    {
      _logFilePath = logFilePath;

      LoadedAssembly assemblyName = AssemblyName(assemblyFileName) as LoadedAssembly;
      if (assemblyName != null)
      {
        using (StreamReader reader = new StreamReader(assemblyName.OpenStream(resourceName)))
        {
          return reader.ReadToEnd();
        }
      }

      return String.Empty;
    }

    public int CompareVersions(string assemblyFileName1, string assemblyFileName2, string logFilePath)
    {
      if (assemblyFileName1 != null && File.Exists(assemblyFileName1))
      {
        if (assemblyFileName2 != null && File.Exists(assemblyFileName2))
        {
          string newVersion = GetAssemblyVersion(assemblyFileName1, logFilePath);
          string oldVersion = GetAssemblyVersion(assemblyFileName2, logFilePath);

          if (newVersion != null && newVersion.Length > 0)
          {
            if (oldVersion != null && oldVersion.Length > 0)
            {
              string[] newVersionStrings = newVersion.Split('.');
              string[] oldVersionStrings = oldVersion.Split('.');

              if (newVersionStrings != null && oldVersionStrings != null)
              {
                // Parts are compared in order major, minor, build and revision, and a later part
                // is read only when all the earlier parts are equal.
                int major = Int32.Parse(newVersionStrings[0], System.Threading.Thread.CurrentThread.CurrentCulture);
                int major_oldVersion = Int32.Parse(oldVersionStrings[0], System.Threading.Thread.CurrentThread.CurrentCulture);
                if (major < major_oldVersion)
                {
                  return (major - major_oldVersion);
                }
                else if (major > major_oldVersion)
                {
                  return (major - major_oldVersion);
                }
                else
                {
                  int minor = Int32.Parse(newVersionStrings[1], System.Threading.Thread.CurrentThread.CurrentCulture);
                  int minor_oldVersion = Int32.Parse(oldVersionStrings[1], System.Threading.Thread.CurrentThread.CurrentCulture);
                  if (minor < minor_oldVersion)
                  {
                    return (minor - minor_oldVersion);
                  }
                  else if (minor > minor_oldVersion)
                  {
                    return (minor - minor_oldVersion);
                  }
                  else
                  {
                    int buildNo = Int32.Parse(newVersionStrings[2], System.Threading.Thread.CurrentThread.CurrentCulture);
                    int buildNo_oldVersion = Int32.Parse(oldVersionStrings[2], System.Threading.Thread.CurrentThread.CurrentCulture);
                    if (buildNo < buildNo_oldVersion)
                    {
                      return (buildNo - buildNo_oldVersion);
                    }
                    else if (buildNo > buildNo_oldVersion)
                    {
                      return (buildNo - buildNo_oldVersion);
                    }
                    else
                    {
                      int revisionNo = Int32.Parse(newVersionStrings[3], System.Threading.Thread.CurrentThread.CurrentCulture);
                      int revisionNo_oldVersion = Int32.Parse(oldVersionStrings[3], System.Threading.Thread.CurrentThread.CurrentCulture);
                      if (revisionNo < revisionNo_oldVersion)
                      {
                        return (revisionNo - revisionNo_oldVersion);
                      }
                      else if (revisionNo > revisionNo_oldVersion)
                      {
                        return (revisionNo - revisionNo_oldVersion);
                      }

                      return 0;
                    }
                  }
                }
              }
            }
          }
        }
      }

      return 1;
    }

    /// <summary>
    /// Reads every root type and keeps only the sealed types and the value types as TypeDescriptor
    /// entries that share the one list.
    /// </summary>
    private void LoadMetadataMetadataReader()
    {
      // Cleared first so that a failed load on a reused instance can't leave the types of an
      // earlier assembly in place for SaveReflectionData.
      _reflectionClasses = null;
      ByteSource peFileReader = null;
      FileStream fileStream = null;

      try
      {
        fileStream = new FileStream(_assemblyFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
        peFileReader = new ByteSource(fileStream);

        MetadataReader peFile = new MetadataReader(peFileReader, _assemblyFileName);

        // A return value of zero from Load is the only case treated as success; any other value
        // leaves the list null.
        if ((peFile.Load() == 0))
        {
          uint count = 0;
          IMetaType[] classInfos = null;

          classInfos = peFile.RootTypes;
          if (classInfos != null)
          {
            count = (uint)classInfos.Length;

            try
            {
              // The list is created only when there are root types, so an empty assembly gives
              // null rather than an empty list.
              if (count > 0)
              {
                _reflectionClasses = new ReflectionClassList();
              }

              for (int i = 0; i < count; i++)
              {
                IMetaType classInfo = classInfos[i];
                if ((classInfo != null))
                {
                  if (classInfo.IsSealed || classInfo.IsValueType)
                  {
                    // Each descriptor gets the list it joins, so it is built knowing the other
                    // types of the same assembly.
                    TypeDescriptor reflectionClass = new TypeDescriptor(classInfo, _reflectionClasses);
                    _reflectionClasses.Add(reflectionClass);
                  }
                }
              }
            }
            catch (Exception ex)
            {
              Logger.WriteLine(_logFilePath, "RemoteLoader->Loading assembly '" + _assemblyFileName + "'");
              Logger.LogException(_logFilePath, ex);
            }
          }
        }
      }
      catch (Exception ex)
      {
        Logger.WriteLine(_logFilePath, "RemoteLoader->Loading assembly '" + _assemblyFileName + "'");
        Logger.LogException(_logFilePath, ex);
      }
      finally
      {
        // The reader and the file stream are closed here whether or not loading threw, so the
        // assembly file is not left open.
        if (peFileReader != null)
        {
          peFileReader.Close();
        }

        if (fileStream != null)
        {
          fileStream.Close();
        }
      }

      // The messages below are logged even when loading failed, because the earlier catch has
      // already logged the exception itself.
      if (_reflectionClasses == null)
      {
        Logger.WriteLine(_logFilePath, "Successfully loaded metadata, ReflectionClasses == null");
        return;
      }

      if (_reflectionClasses.Count == 0)
      {
        Logger.WriteLine(_logFilePath, "Successfully loaded metadata, types count: 0");
      }
    }

    /// <summary>
    /// Writes the type list to two temp files and moves them onto the data and cache paths, but
    /// only when at least one target is missing and at least one type was loaded.
    /// </summary>
    private void SaveReflectionData()
    {
      bool exceptionOccurred = false;

      // GetTempFileName creates empty files at once, which is why both temp files are deleted on
      // every path, including when nothing is written.
      string dataFileNameTemp = Path.GetTempFileName();
      string cacheFileNameTemp = Path.GetTempFileName();

      if ((!File.Exists(_dataFileName) || !File.Exists(_cacheFileName)))
      {
        if ((_reflectionClasses != null))
        {
          if ((_reflectionClasses.Count > 0))
          {
            BinaryWriter sw = null;
            BinaryWriter swCache = null;
            try
            {
              sw = new BinaryWriter(new BufferedStream(File.Open(dataFileNameTemp, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None)));
              swCache = new BinaryWriter(new BufferedStream(File.Open(cacheFileNameTemp, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None)));

              // Groups the types by label so the cache can list each label once, followed by the
              // entries that belong to it.
              ClassIndex reflectionClasses = new ClassIndex();
              AddClassInfosToNamespaces(reflectionClasses);

              // The cache starts with the assembly's last write time as a 64-bit value, followed
              // by the group count.
              swCache.Write(System.IO.File.GetLastWriteTime(_assemblyFileName).ToBinary());
              uint namespacesCount = (uint)reflectionClasses.Count;
              swCache.Write(namespacesCount);

              for (int i = 0; i < namespacesCount; i++)
              {
                ReflectionClassList classInfosOfNamespace = (ReflectionClassList)reflectionClasses[i];
                if (classInfosOfNamespace != null)
                {
                  if (classInfosOfNamespace.Count > 0)
                  {
                    // The first entry's label names the whole group, since
                    // AddClassInfosToNamespaces puts only entries with the same label in a list.
                    IPersistable reflectionClass = classInfosOfNamespace[0];
                    string theNamespace = reflectionClass.Label;
                    swCache.Write(theNamespace);

                    uint classCount = (uint)classInfosOfNamespace.Count;
                    swCache.Write(classCount);

                    for (int j = 0; j < classCount; j++)
                    {
                      IPersistable reflectionClass2 = classInfosOfNamespace[j];
                      // The cache entry is written before the data record, so the position passed
                      // in is the data file offset where this record will begin.
                      reflectionClass2.WriteTo(swCache, (uint)sw.BaseStream.Position);
                      reflectionClass2.WriteTo(sw);

                    }

                  }
                }
              }

              // Returning from inside try still runs the finally block, which closes both writers
              // and then moves the files into place.
              return;
            }
            catch (Exception ex)
            {
              // The flag stops the move below, so after a failure the old data and cache files, if
              // any, stay untouched and the partial temp files are deleted.
              exceptionOccurred = true;
              Logger.LogException(_logFilePath, ex);
              return;
            }
            finally
            {
              // Both writers are disposed before the move, which flushes their buffered streams
              // and releases the temp files so they can be moved.
              if (sw != null)
              {
                ((IDisposable)sw).Dispose();
                sw = null;
              }

              if (swCache != null)
              {
                ((IDisposable)swCache).Dispose();
                swCache = null;
              }

              if ((!exceptionOccurred))
              {
                try
                {
                  // A failed delete is ignored here; File.Move then throws because the target
                  // still exists, and that error is logged below.
                  if ((File.Exists(_dataFileName)))
                  {
                    try
                    {
                      File.Delete(_dataFileName);
                    }
                    catch (Exception)
                    {
                    }
                  }

                  // move the temp data file to the data file
                  File.Move(dataFileNameTemp, _dataFileName);
                }
                catch (IOException ex)
                {
                  Logger.WriteLine(_logFilePath, ("Exception occurred during moving data file to: " + (_dataFileName + ("; " + ex.GetBaseException()))));
                }
                catch (Exception ex)
                {
                  Logger.WriteLine(_logFilePath, ("Exception occurred during moving data file to: " + _dataFileName));
                  Logger.LogException(_logFilePath, ex);
                }

                try
                {
                  if ((File.Exists(_cacheFileName)))
                  {
                    try
                    {
                      File.Delete(_cacheFileName);
                    }
                    catch (Exception)
                    {
                    }
                  }

                  // The cache is moved independently of the data file, so a failed data move can
                  // still leave a new cache next to the old data file.
                  File.Move(cacheFileNameTemp, _cacheFileName);
                }
                catch (Exception ex)
                {
                  Logger.WriteLine(_logFilePath, ("Exception occurred during moving cache file to: " + _cacheFileName));
                  Logger.LogException(_logFilePath, ex);
                }
              }

              // Removes any temp file the moves did not consume, such as both files after a write
              // error.
              DeleteTempFile(dataFileNameTemp);
              DeleteTempFile(cacheFileNameTemp);
            }
          }
        }
      }

      // Reached only when nothing was written, for example when both target files already exist or
      // no types were loaded.
      DeleteTempFile(dataFileNameTemp);
      DeleteTempFile(cacheFileNameTemp);
    }

    /// <summary>
    /// Errors are swallowed because a leftover temp file isn't worth failing the load for.
    /// </summary>
    private static void DeleteTempFile(string path)
    {
      try
      {
        if (File.Exists(path))
        {
          File.Delete(path);
        }
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Labels A, B, A give two groups: A holding the first and third entries in that order, and B
    /// holding the second. Entries with a null label are left out.
    /// </summary>
    private void AddClassInfosToNamespaces(ClassIndex classes)
    {
      int typeCount = _reflectionClasses.Count;
      for (int i = 0; i < typeCount; i++)
      {
        IPersistable current = _reflectionClasses[i];
        string currentName = current.Label;

        if ((currentName != null))
        {
          if (!classes.ContainsKey(currentName))
          {
            ReflectionClassList classInfosWithThisNamespace = new ReflectionClassList();
            classInfosWithThisNamespace.Add(current);

            classes.Add(currentName, classInfosWithThisNamespace);
          }
          else
          {
            classes[currentName].Add(current);
          }
        }
      }

    }

    /// <summary>
    /// Gathers the rule types of all the listed assemblies into one list, logging and skipping any
    /// assembly whose scan throws so the rest are still read.
    /// </summary>
    private ArrayList FindMatchingTypes(IMetaType[] sdkCoreClassInfos, IMetaType[] sdkClassInfos, IMetaType iRuleInterface, ArrayList ruleAssemblies)
    {
      ArrayList updateRules = new ArrayList();

      if (ruleAssemblies != null)
      {
        int ruleAssembliesCount = ruleAssemblies.Count;
        {
          for (int i = 0; i < ruleAssembliesCount; i++)
          {
            string assemblyName = (string)ruleAssemblies[i];
            ArrayList list;
            try
            {
              list = FindUpdateRuleTypes(sdkCoreClassInfos, sdkClassInfos, iRuleInterface, assemblyName);
              updateRules.AddRange(list);
            }
            catch (Exception ex)
            {
              Logger.WriteLine(_logFilePath, "Loading rules from \"" + assemblyName + "\"");
              Logger.LogException(_logFilePath, ex);
            }
          }
        }
      }

      return updateRules;
    }

    /// <summary>
    /// Keeps the types that are sealed, not protected and accepted by ClassImplementsInterface; an
    /// assembly that can't be read yields an empty list.
    /// </summary>
    private ArrayList FindUpdateRuleTypes(IMetaType[] coreClassInfos, IMetaType[] ClassesClassInfos, IMetaType iRuleInterface, string assemblyName)
    {
      ArrayList foundRuleTypes = new ArrayList();

      IMetaType[] classInfos = ClassInfos(assemblyName);

      if (classInfos != null)
      {
        int count = classInfos.Length;
        if (count > 0)
        {
          for (int i = 0; (i < count); i++)
          {
            IMetaType classInfo = classInfos[i];

            if ((classInfo.IsSealed))
            {
              if ((!classInfo.IsProtected))
              {
                if (ClassImplementsInterface(coreClassInfos, ClassesClassInfos, classInfo))
                {
                  int addedIndex = foundRuleTypes.Add(classInfos[i]);
                }
              }
            }
          }
        }
      }

      return foundRuleTypes;
    }

    /// <summary>
    /// Opens the file, loads metadata with the flag set, and returns the root types, or null when
    /// the load fails or throws. The streams are closed in every case.
    /// </summary>
    private IMetaType[] ClassInfos(string assemblyFileName)
    {
      ByteSource peFileReader = null;
      FileStream fileStream = null;
      try
      {
        fileStream = new FileStream(assemblyFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
        peFileReader = new ByteSource(fileStream);

        MetadataReader peFile = new MetadataReader(peFileReader, assemblyFileName);

        if ((peFile.Load(true) == 0))
        {
          return peFile.RootTypes;
        }
      }
      catch (Exception ex)
      {
        Logger.WriteLine(_logFilePath, "RemoteLoader->Loading assembly '" + assemblyFileName + "'");
        Logger.LogException(_logFilePath, ex);
      }
      finally
      {
        if (peFileReader != null)
        {
          peFileReader.Close();
        }

        if (fileStream != null)
        {
          fileStream.Close();
        }
      }

      return null;
    }

    /// <summary>
    /// Like ClassInfos but loads with the flag cleared and returns the file's record instead of its
    /// types.
    /// </summary>
    private IRecordProvider AssemblyName(string assemblyFileName)
    {
      ByteSource peFileReader = null;
      FileStream fileStream = null;
      try
      {
        fileStream = new FileStream(assemblyFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
        peFileReader = new ByteSource(fileStream);

        MetadataReader peFile = new MetadataReader(peFileReader, assemblyFileName);

        if ((peFile.Load(false) == 0))
        {
          return peFile.MetadataFileProperty;
        }
      }
      catch (Exception ex)
      {
        Logger.WriteLine(_logFilePath, "RemoteLoader->Loading assembly '" + assemblyFileName + "'");
        Logger.LogException(_logFilePath, ex);
      }
      finally
      {
        if (peFileReader != null)
        {
          peFileReader.Close();
        }

        if (fileStream != null)
        {
          fileStream.Close();
        }
      }

      return null;
    }

    /// <summary>
    /// Parses the first date attribute that yields a string, using an exact month/day/year pattern
    /// with the invariant culture. A string that doesn't match throws FormatException to the
    /// caller. It returns DateTime.MinValue when no such attribute can be read.
    /// </summary>
    private static DateTime GetModificationDate(IMetaType ruleClassInfo)
    {
      DateTime DateModified = DateTime.MinValue;

      CustomAttribute[] classAttributes = ruleClassInfo.Attributes;
      if (classAttributes != null)
      {
        int classAttCount = classAttributes.Length;

        for (int i = 0; i < classAttCount; i++)
        {
          CustomAttribute customAttribute = classAttributes[i];
          if (String.Equals(customAttribute.TypeValue.Namespace, ATTR_MODIFICATION_DATE))
          {
            ReflectedType peClasses = ruleClassInfo as ReflectedType;
            if (peClasses != null)
            {
              string dateString = peClasses.Module.StringsProvider.ReadCustomAttributeString(customAttribute.ValuesHeapOffset);
              if (dateString != null)
              {
                return DateTime.ParseExact(dateString, "MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
              }
            }
          }
        }
      }

      return DateModified;
    }

    /// <summary>
    /// Returns the category attribute text with a leading "TalreLio." removed, for example
    /// "TalreLio.Security" becomes "Security". The prefix is kept when the text is exactly
    /// "TalreLio.", and "Other" is returned when the attribute is missing or empty.
    /// </summary>
    private static string GetRuleCategory(IMetaType ruleClassInfo)
    {
      CustomAttribute[] classAttributes = ruleClassInfo.Attributes;
      if (classAttributes != null)
      {
        int classAttCount = classAttributes.Length;

        for (int i = 0; i < classAttCount; i++)
        {
          CustomAttribute customAttribute = classAttributes[i];
          if (String.Equals(customAttribute.TypeValue.Namespace, ATTR_CATEGORY))
          {
            ReflectedType peClasses = (ruleClassInfo as ReflectedType);
            if (peClasses != null)
            {
              string dateString = peClasses.Module.StringsProvider.ReadCustomAttributeString(customAttribute.ValuesHeapOffset);
              if (dateString != null)
              {
                if (dateString.Length > 0)
                {
                  int talrelioDotLength = "TalreLio.".Length;
                  if (dateString.Length > talrelioDotLength)
                  {
                    if (dateString.StartsWith("TalreLio."))
                    {
                      dateString = dateString.Substring(talrelioDotLength);
                    }
                  }

                  // A null or empty value doesn't end the search, so a later attribute of the same
                  // type can still supply the category.
                  return dateString;
                }
              }
            }
          }
        }
      }

      return "Other";
    }

    /// <summary>
    /// Returns the first type whose Namespace equals the name in an ordinal, case-sensitive match,
    /// or null when the array is null or nothing matches.
    /// </summary>
    private IMetaType FindClassInfo(IMetaType[] classInfos, string classInfoName)
    {
      if (classInfos != null)
      {
        for (int i = 0, count = classInfos.Length; i < count; i++)
        {
          IMetaType classInfo = classInfos[i];
          if (String.Equals(classInfo.Namespace, classInfoName))
          {
            return classInfo;
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Walks from the type through DeclaringType while IsByRef holds, and returns true as soon as a
    /// step has a nested type under the rule interface name. When the chain first ends, the walk
    /// continues from the same-named type in the SDK types. When it ends again, it continues from
    /// the same-named type in the core types. After that, the end of the chain stops the loop with
    /// false.
    /// </summary>
    private bool ClassImplementsInterface(IMetaType[] sdkCoreClassInfos, IMetaType[] sdkClassInfos, IMetaType classInfo)
    {
      bool foundFirstBase = false;
      bool foundSecondBase = false;

      while (classInfo != null && classInfo.IsByRef)
      {
        // does the interface list of this class contain the interface we're looking for?
        if (classInfo.GetNestedType(RULE_INTERFACE_NAME) != null)
        {
          return true;
        }

        if (!foundFirstBase)
        {
          if (classInfo.DeclaringType == null)
          {
            foundFirstBase = true;
            // A null result from the lookup ends the while loop, so a name that is absent from the
            // SDK types gives false.
            classInfo = FindClassInfo(sdkClassInfos, classInfo.Namespace);
            continue;
          }
        }
        else
        {
          if (foundFirstBase && !foundSecondBase)
          {
            if (classInfo.DeclaringType == null)
            {
              foundSecondBase = true;
              classInfo = FindClassInfo(sdkCoreClassInfos, classInfo.Namespace);
              continue;
            }
          }
        }

        classInfo = classInfo.DeclaringType;
      }

      return false;
    }
  }
}
