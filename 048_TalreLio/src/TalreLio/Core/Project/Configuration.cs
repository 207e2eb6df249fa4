/*
 * Builds a snapshot of one build configuration of a project: its name, platform, output path and a
 * case-insensitive table of conditional compilation constants. Each constructor fills these fields
 * from a different source: an IDE configuration object read through reflection, an MSBuild
 * property group XML node, or an MsBuildProjectHelper. Fields start as empty strings and an empty
 * table, so any value a source lacks or fails to supply stays at that default. For Visual Basic,
 * the Debug and Trace entries also come from separate boolean properties. A private helper can add
 * the Visual Basic My-extension entries from the project's MyType.
 */
using System;
using System.Collections;
using System.Xml;
using System.Reflection;
using App.PropertyFiles;
using TalreLio.Core;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.Core.Project
{
  #region Configuration
  
  [Serializable]
  internal sealed class Configuration : IConfiguration
  {
    private string _platformName = String.Empty;
    private string _name = String.Empty;
    private string _outputPath = String.Empty;
    /// <summary>
    /// Keys compare without regard to case, so "DEBUG" from a constant list and the "Debug" key
    /// used for the Visual Basic boolean share one entry. Values are true for listed constants, a
    /// parsed boolean for Debug and Trace, and strings or booleans for the My-extension entries.
    /// </summary>
    private Hashtable _defineConstants = new Hashtable(new CaseInsensitiveHashCodeProvider(), new CaseInsensitiveComparer());
    
  	#region Configuration(ProjectLanguage language, object projectIDEObject, object configIDEObject, bool useVCBlindLaunching)

  	/// <summary>
  	/// Reads the IDE object's ConfigName object for the configuration and platform names, and its
  	/// ConfigurationProperties object for OutputPath. A null intermediate object skips the fields
  	/// it would have supplied. A null configIDEObject leaves every field at its default.
  	/// </summary>
  	public Configuration(ProjectLanguage language, object projectIDEObject, object configIDEObject, bool useVCBlindLaunching)
    {
      if (configIDEObject != null)
      {
        object oCfgName = ReflectionUtility.GetProperty("ConfigName", configIDEObject);
        
        if (oCfgName != null)
        {
          _name = ReflectionUtility.GetProperty("ConfigName", oCfgName) as string;
          _platformName = ReflectionUtility.GetProperty("Platform", oCfgName) as string;
        }
        
        object oCfgProps = ReflectionUtility.GetProperty("ConfigurationProperties", configIDEObject);
        
        if (oCfgProps != null)
        {
          _outputPath = ReflectionUtility.GetProperty("OutputPath", oCfgProps) as string;
        }
        
        if (!_defineConstants.Contains("Debug") || !_defineConstants.Contains("Trace"))
        {
          Type vcCfgType = configIDEObject.GetType();
          Type dbPropValType = vcCfgType.Assembly.GetType("Microsoft.VisualStudio.Data.Tools.Package.Project.DatabaseProjectPropertyValueType");
          
          // The non-public GetConfigurationProperty overload is found by its exact parameter list.
          // Its third parameter type is an enum loaded by name from the same assembly as the
          // configuration object's type.
          MethodInfo miGetConfigurationPropertyOfProject = vcCfgType.GetMethod("GetConfigurationProperty", BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] {typeof(string), typeof(bool), dbPropValType}, null);
          
          if (!_defineConstants.Contains("Debug"))
          {
            object oCfgPropVal = miGetConfigurationPropertyOfProject.Invoke(configIDEObject, new object[] {"DefineDebug", false, 0});
            
            if (oCfgPropVal != null)
            {
              bool defineDebug = false;
          
              // Boolean.TryParse accepts "True" or "False" in any case. Any other text leaves
              // Debug out of the table rather than storing false.
              if (Boolean.TryParse(oCfgPropVal.ToString(), out defineDebug))
              {
                _defineConstants["Debug"] = defineDebug;
              }
            }
          }
          
          if (!_defineConstants.Contains("Trace"))
          {
            object oCfgPropVal = miGetConfigurationPropertyOfProject.Invoke(configIDEObject, new object[] {"DefineTrace", false, 0});
            
            if (oCfgPropVal != null)
            {
              bool defineTrace = false;
          
              if (Boolean.TryParse(oCfgPropVal.ToString(), out defineTrace))
              {
                _defineConstants["Trace"] = defineTrace;
              }
            }
          }
        }
      }
    }
    
    #endregion
    
    #region Configuration(ProjectLanguage language, XmlNode configurationPropertyGroupNode)

    public Configuration(ProjectLanguage language, XmlNode configurationPropertyGroupNode)
    {
      XmlDocument currentDocument = configurationPropertyGroupNode.OwnerDocument;

      // MSBuild project files put their elements in a default namespace, and XPath matches
      // namespaced elements only through a prefix. The root's xmlns is therefore bound to "ns" for
      // the queries below.
      string xmlns = currentDocument.DocumentElement.GetAttribute("xmlns");
      XmlNamespaceManager nsmgr = new XmlNamespaceManager(currentDocument.NameTable);
      nsmgr.AddNamespace("ns", xmlns);
      
      XmlAttribute condAttr = configurationPropertyGroupNode.Attributes["Condition"];
      
      if (condAttr != null)
      {
        string cond = condAttr.Value;
      
        // Example: the condition " '$(Configuration)|$(Platform)' == 'Debug|AnyCPU' " splits on
        // "==" into two parts. The right part " 'Debug|AnyCPU' " splits on "|" into " 'Debug" and
        // "AnyCPU' ". Removing the quotes and trimming gives name "Debug" and platform "AnyCPU".
        if ((cond != null) && ((cond.Length > 0) && cond.IndexOf("==", StringComparison.Ordinal) >= 0))
        {          
          string[] condParts = cond.Split(new string[] {"=="}, StringSplitOptions.RemoveEmptyEntries);
        
          // Any other part count, such as no right-hand side or several "==", leaves name and
          // platform empty.
          if ((condParts != null) && (condParts.Length == 2))
          {
            cond = condParts[1];

            if ((cond != null) && ((cond.Length > 0) && cond.IndexOf("|", StringComparison.Ordinal) >= 0))
            {
              condParts = cond.Split(new string[] {"|"}, StringSplitOptions.RemoveEmptyEntries);
            
              if ((condParts != null) && (condParts.Length == 2))
              {
                _name = condParts[0];
                _name = _name.Replace("'", String.Empty);
                _name = _name.Trim();
                
                _platformName = condParts[1];
                _platformName = _platformName.Replace("'", String.Empty);
                _platformName = _platformName.Trim();
              }
            }
          }
        }
      }
      
      // The element's raw text is stored. Without the element the path stays empty.
      XmlNode outputPathNode = configurationPropertyGroupNode.SelectSingleNode("ns:OutputPath", nsmgr);
          
      if (outputPathNode != null)      
      {
        _outputPath = outputPathNode.InnerText;
      }
      
      XmlNode defineConstantsNode = configurationPropertyGroupNode.SelectSingleNode("ns:DefineConstants", nsmgr);
        
      if (defineConstantsNode != null)      
      {
        string defineConstants = defineConstantsNode.InnerText;
        
        if ((defineConstants != null) && (defineConstants.Length > 0))
        {
          // "DEBUG;TRACE" stores DEBUG and TRACE, each mapped to true.
          string[] defineConstantsParts = defineConstants.Split(new char[] {';'});
        
          for (int x = 0; x < defineConstantsParts.Length; x++)
          {
            _defineConstants[defineConstantsParts[x]] = true;
          }
        }
      }
      
      // Debug or Trace is read only when the constant list did not already name it. With
      // "DEBUG;TRACE" above, both lookups are skipped because the table ignores case.
      if (language == ProjectLanguage.VisualBasic)
      {
        if (!_defineConstants.Contains("Debug"))
        {
          defineConstantsNode = configurationPropertyGroupNode.SelectSingleNode("ns:DefineDebug", nsmgr);
          
          if (defineConstantsNode != null)
          {
            string defineDebug = defineConstantsNode.InnerText;
            
            if ((defineDebug != null) && (defineDebug.Length > 0))
            {
              // Convert.ToBoolean accepts "true" or "false" in any case. Other text throws a
              // FormatException, which is swallowed so the entry stays absent.
              try
              {
                _defineConstants["Debug"] = Convert.ToBoolean(defineDebug);
              }
              
              catch (FormatException)
              {
              }
            }
          }
        }
      
        if (!_defineConstants.Contains("Trace"))
        {
          defineConstantsNode = configurationPropertyGroupNode.SelectSingleNode("ns:DefineTrace", nsmgr);
          
          if (defineConstantsNode != null)
          {
            string defineTrace = defineConstantsNode.InnerText;
            
            if ((defineTrace != null) && (defineTrace.Length > 0))
            {
              try
              {
                _defineConstants["Trace"] = Convert.ToBoolean(defineTrace);
              }
              
              catch (FormatException)
              {
              }
            }
          }
        }
      }
    }

    #endregion

    #region Configuration(ProjectLanguage language, MsBuildProjectHelper configurationPropertyGroupNode, bool useVCSolutionFile)

    /// <summary>
    /// Each property is read through the helper: the cached value when useVCSolutionFile is set,
    /// the final evaluated value otherwise. Each read has its own catch-all, so one failing
    /// property leaves only its own field at the default. This path sets no platform name.
    /// </summary>
    public Configuration(ProjectLanguage language, MsBuildProjectHelper configurationPropertyGroupNode, bool useVCSolutionFile)
    {
      try
      {
        _name = useVCSolutionFile ? configurationPropertyGroupNode.GetCachedProperty("Configuration") : configurationPropertyGroupNode.GetFinalPropertyValue("Configuration");
      }
      
      catch
      {
      }
      
      try
      {
        _outputPath = useVCSolutionFile ? configurationPropertyGroupNode.GetCachedProperty("OutputPath") : configurationPropertyGroupNode.GetFinalPropertyValue("OutputPath");
      }
      
      catch
      {
      }
      
      try
      {
        string defineConstants = useVCSolutionFile ? configurationPropertyGroupNode.GetCachedProperty("DefineConstants") : configurationPropertyGroupNode.GetFinalPropertyValue("DefineConstants");
        
        if ((defineConstants != null) && (defineConstants.Length > 0))
        {
          string[] defineConstantsParts = defineConstants.Split(new char[] {';'});
        
          for (int x = 0; x < defineConstantsParts.Length; x++)
          {
            _defineConstants[defineConstantsParts[x]] = true;
          }
        }
      }
      
      catch
      {
      }
      
      // Unlike the XML constructor, these reads run even when the constant list already supplied
      // Debug or Trace. A successfully converted value overwrites that entry.
      if (language == ProjectLanguage.VisualBasic)
      {
        try
        {
          string defineDebug = useVCSolutionFile ? configurationPropertyGroupNode.GetCachedProperty("DefineDebug") : configurationPropertyGroupNode.GetFinalPropertyValue("DefineDebug");
          _defineConstants["Debug"] = Convert.ToBoolean(defineDebug);
        }
        
        catch
        {
        }
      
        try
        {
          string defineTrace = useVCSolutionFile ? configurationPropertyGroupNode.GetCachedProperty("DefineTrace") : configurationPropertyGroupNode.GetFinalPropertyValue("DefineTrace");
          _defineConstants["Trace"] = Convert.ToBoolean(defineTrace);
        }
        
        catch
        {
        }
      }
    }

    #endregion
    
    #region OutputType
    
    public ProjectOutputType OutputType
    {
      get;
      set;
    }
    
    #endregion
    
    #region DefineConstants
    
    public Hashtable DefineConstants
    {
      get
      {
        return _defineConstants;
      }
    }
    
    #endregion
    
    #region Name

    public string Name
    {
      get
      {
        return _name;
      }
    }
    
    #endregion
    
    #region PlatformName

    public string PlatformName
    {
      get
      {
        return _platformName;
      }
    }
    
    #endregion
    
    #region OutputPath

    /// <summary>
    /// Returns the path with a trailing backslash so callers can append a file name. For example,
    /// "bin\Debug" becomes "bin\Debug\", while "bin\Debug\" is returned unchanged. The appended
    /// form is not stored in the field.
    /// </summary>
    public string OutputPath
    {
      get
      {
        if (!StringUtility.EndsWith(_outputPath, @"\"))
        {
          return _outputPath + @"\";
        }
      
        return _outputPath;
      }
    }
    
    #endregion
    
  	#region AppendMyExtensionConstants(EnvDTE.Project projectDTE, ProjectLanguage language)

    /// <summary>
    /// Adds the Visual Basic My-extension constants derived from the project's MyType property.
    /// Nothing is added when MyType is missing or empty.
    /// </summary>
    private void AppendMyExtensionConstants(EnvDTE.Project projectDTE, ProjectLanguage language)
    {
      try
      {
        string myType = AbstractBaseProject.GetPropertyFromProjectDTE(projectDTE, "MyType") as string;

        if (myType != null)
        {
          if (myType.Length > 0)
          {
            // Placeholders are added only when absent, so entries already in the table survive
            // this step. The branch below for a recognised MyType then overwrites selected entries
            // regardless.
            if (!_defineConstants.Contains("_MYTYPE"))
            {
              _defineConstants["_MYTYPE"] = myType;
            }
            
            if (!_defineConstants.Contains("_MYAPPLICATIONTYPE"))
            {
              _defineConstants["_MYAPPLICATIONTYPE"] = String.Empty;
            }
            
            if (!_defineConstants.Contains("_MYCOMPUTERTYPE"))
            {
              _defineConstants["_MYCOMPUTERTYPE"] = String.Empty;
            }
            
            if (!_defineConstants.Contains("_MYFORMS"))
            {
              _defineConstants["_MYFORMS"] = String.Empty;
            }
            
            if (!_defineConstants.Contains("_MYUSERTYPE"))
            {
              _defineConstants["_MYUSERTYPE"] = String.Empty;
            }
            
            if (!_defineConstants.Contains("_MYWEBSERVICES"))
            {
              _defineConstants["_MYWEBSERVICES"] = String.Empty;
            }
            
            // MyType is matched without regard to case. For "WindowsForms", _MYAPPLICATIONTYPE
            // becomes "WindowsForms", _MYCOMPUTERTYPE and _MYUSERTYPE become "Windows", and
            // _MYFORMS and _MYWEBSERVICES become true. An unrecognised MyType keeps the
            // empty-string placeholders.
            if (String.Compare(myType, "Console", StringComparison.OrdinalIgnoreCase) == 0)
            {
              _defineConstants["_MYAPPLICATIONTYPE"] = "Console";
              _defineConstants["_MYCOMPUTERTYPE"] = "Windows";
              _defineConstants["_MYUSERTYPE"] = "Windows";
              _defineConstants["_MYWEBSERVICES"] = true;
            }
            
            else if (String.Compare(myType, "Web", StringComparison.OrdinalIgnoreCase) == 0)
            {
              _defineConstants["_MYCOMPUTERTYPE"] = "Web";
              _defineConstants["_MYFORMS"] = false;
              _defineConstants["_MYUSERTYPE"] = "Web";
              _defineConstants["_MYWEBSERVICES"] = false;
            }
            
            else if (String.Compare(myType, "WebControl", StringComparison.OrdinalIgnoreCase) == 0)
            {
              _defineConstants["_MYCOMPUTERTYPE"] = "Web";
              _defineConstants["_MYFORMS"] = false;
              _defineConstants["_MYUSERTYPE"] = "Web";
              _defineConstants["_MYWEBSERVICES"] = true;
            }
            
            else if (String.Compare(myType, "Windows", StringComparison.OrdinalIgnoreCase) == 0)
            {
              _defineConstants["_MYAPPLICATIONTYPE"] = "Windows";
              _defineConstants["_MYCOMPUTERTYPE"] = "Windows";
              _defineConstants["_MYUSERTYPE"] = "Windows";
              _defineConstants["_MYWEBSERVICES"] = true;
            }
            
            else if (String.Compare(myType, "WindowsForms", StringComparison.OrdinalIgnoreCase) == 0)
            {
              _defineConstants["_MYAPPLICATIONTYPE"] = "WindowsForms";
              _defineConstants["_MYCOMPUTERTYPE"] = "Windows";
              _defineConstants["_MYFORMS"] = true;
              _defineConstants["_MYUSERTYPE"] = "Windows";
              _defineConstants["_MYWEBSERVICES"] = true;
            }
            
            else if (String.Compare(myType, "WindowsFormsWithCustomTalreLio", StringComparison.OrdinalIgnoreCase) == 0)
            {
              _defineConstants["_MYAPPLICATIONTYPE"] = "Console";
              _defineConstants["_MYCOMPUTERTYPE"] = "Windows";
              _defineConstants["_MYFORMS"] = true;
              _defineConstants["_MYUSERTYPE"] = "Windows";
              _defineConstants["_MYWEBSERVICES"] = true;
            }
          }
        }
      }

      catch (Exception ex)
      {
        // Any failure while reading MyType or filling the table is logged through the
        // handled-exception service instead of propagating. Entries written before the failure
        // stay in the table.
        IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
        handledExceptionService.LogExceptionHandler(ex);
      }
    }
    
    #endregion
  }
  
  #endregion
}
