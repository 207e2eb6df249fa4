/*
 * Keeps user settings as child elements under one root element in an XML file beside the executing
 * assembly, with registry and solution-level values layered over it. GetSettingsDocument loads
 * that file once into a cached document, shared by every read and write. Reads go through
 * GetPropertyValue, which tries the SolutionPropertyService first, then the registry, then the
 * XML, then the caller's default; the typed GetProperty overloads convert its string result.
 * SetProperty changes the cached document, rewrites the whole file, and mirrors some keys to the
 * solution service and the user registry. A static flag and a named mutex coordinate loading.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using TalreLio.Core.ExceptionHandling;
namespace DocumentationMaintenance {
class XmlUserSettingsService : TalreLio.Core.Services.PropertyService
{
    /// <summary>
    /// Static, so one load in progress holds back every instance's GetSettingsDocument, not just
    /// this one's; it is reset in a finally so a failed load cannot leave waiters spinning.
    /// </summary>
    static bool isLoading;
    /// <summary>
    /// Static handle for the named mutex used while loading; it is closed and nulled in the load's
    /// finally on every path, so it is never kept between loads.
    /// </summary>
    private static System.Threading.Mutex settingsMutex;
    /// <summary>
    /// When true, GetPropertyValue keeps the stored value for the special key even if
    /// LookupTables.IsNameValid rejects it, instead of substituting the global registry value.
    /// </summary>
    bool skipGlobalStringRegistryValue;
    private const string RootElementName = "GhostDocProSettings";
    /// <summary>
    /// Cached settings; null until the first GetSettingsDocument call, and set back to null by
    /// Dispose so the next access reloads from disk.
    /// </summary>
    System.Xml.XmlDocument settingsDocument;
    
    public XmlUserSettingsService()
    {
    }
    
    internal bool SkipGlobalStringRegistryValue
    {
        get
        {
            return this.skipGlobalStringRegistryValue;
        }
        set
        {
            this.skipGlobalStringRegistryValue = value;
        }
    }
    
    string GetApplicationName()
    {
        return TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentNameShort;
    }
    
    string GetSettingsFolder()
    {
        // The folder is the directory of the executing assembly, not a per-user location;
        // Path.GetDirectoryName gives null for a root path, which the check below lets through
        // unchanged.
        string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        if ((folder != null))
        {
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
        }
        return folder;
    }
    
    internal string GetSettingsFilePath()
    {
        // Returns only a file name (application name plus ".settings"); every caller combines it
        // with GetSettingsFolder to get the full path.
        return StringConcatenator.Concat(this.GetApplicationName(), ".settings");
    }
    
    System.Xml.XmlDocument GetSettingsDocument()
    {
        bool createdNew = default(bool);
        // Waits while another call is loading, pumping UI messages every half second so the
        // message loop keeps running during the wait.
        while (isLoading)
        {
            Application.DoEvents();
            Thread.Sleep(500);
        }
        if ((this.settingsDocument == null))
        {
            // Set before any file access so concurrent callers wait above instead of starting a
            // second load of the same file.
            isLoading = true;
            try
            {
                System.Xml.XmlDocument document = new XmlDocument();
                string settingsFile = Path.Combine(this.GetSettingsFolder(), this.GetSettingsFilePath());
                // With attempt starting at 1 and the loop running while attempt < 3, at most two
                // mutex checks are made, with a one-second sleep after each that finds the mutex
                // already present.
                int attempt = 1;
                try
                {
                    while ((attempt < 3))
                    {
                        // The mutex is created unowned; createdNew only tells whether this call
                        // made it, i.e. whether any other handle with this name is currently open.
                        settingsMutex = new Mutex(false, StringConcatenator.Concat("210965DC-D421-4b5d-9AE7-092FEA1BB035_", TalreLio.Core.Constants.ApplicationShortName), out createdNew);
                        // Another handle exists: close ours and retry. Trace: attempt 1 finds it,
                        // becomes 2, sleeps; attempt 2 finds it, becomes 3 and the loop ends,
                        // falling to the final read below.
                        if ((createdNew == false))
                        {
                            attempt++;
                            Thread.Sleep(1000);
                            if ((settingsMutex != null))
                            {
                                settingsMutex.Close();
                                settingsMutex = null;
                            }
                        }
                        else
                        {
                            // The return from inside the try still runs both finally blocks, so
                            // the mutex is closed and isLoading cleared before the loaded document
                            // is handed back.
                            if (this.TryLoadSettingsFile(settingsFile))
                            {
                                return this.settingsDocument;
                            }
                            // No file exists: leave the loop; the second TryLoadSettingsFile below
                            // then also returns false and an empty document is built.
                            break;
                        }
                    }
                    // Last read after the waits or after finding no file; after the waits it is done
                    // without owning the mutex.
                    if (this.TryLoadSettingsFile(settingsFile))
                    {
                        return this.settingsDocument;
                    }
                }
                catch (System.Exception ex)
                {
                    System.DateTime now = DateTime.Now;
                    // The backup name uses a fixed prefix plus a fourteen-digit local timestamp
                    // (year through second), so two resets within the same second would produce
                    // the same name.
                    string backupFileName = StringFormatter.Format(CultureInfo.CurrentCulture, "GhostDoc Pro.settings.{0}.bak", new object[] {
                                now.ToString("yyyyMMddHHmmss")});
                    // Backup and delete failures are swallowed; the user is still told the file
                    // was reset, and the empty document below replaces it in memory.
                    try
                    {
                        if (File.Exists(settingsFile))
                        {
                            // File.Copy without overwrite throws if the backup name already
                            // exists, which the empty catch absorbs; the delete below is then
                            // skipped as well.
                            File.Copy(settingsFile, Path.Combine(this.GetSettingsFolder(), backupFileName));
                        }
                        if (File.Exists(settingsFile))
                        {
                            File.Delete(settingsFile);
                        }
                    }
                    catch (System.Exception )
                    {
                    }
                    MessageBox.Show(StringFormatter.Format(CultureInfo.CurrentCulture, "GhostDoc settings file is corrupted and has been reset.\n\nThe corrupted settings file has been saved as:\n\n{0}\n\nError: {1}", new object[] {
                                    backupFileName,
                                    ex.Message}), TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                }
                finally
                {
                    if ((settingsMutex != null))
                    {
                        settingsMutex.Close();
                        settingsMutex = null;
                    }
                }
                // Reached when no file was found or loading failed: build a document with just an
                // XML declaration and the empty root element, so later SelectSingleNode calls on
                // the root path work.
                System.Xml.XmlDeclaration declaration = document.CreateXmlDeclaration("1.0", "utf-8", string.Empty);
                document.AppendChild(declaration);
                System.Xml.XmlNode root = document.CreateNode(System.Xml.XmlNodeType.Element, RootElementName, "");
                document.AppendChild(root);
                // The fresh document is cached but not written to disk here; the file is recreated
                // on the next SetProperty.
                this.settingsDocument = document;
            }
            finally
            {
                isLoading = false;
            }
        }
        return this.settingsDocument;
    }
    
    internal string ReadStoredStringValue()
    {
        // The key is a hex digest computed from an embedded blob; the same key is special-cased in
        // GetPropertyValue, SetProperty and SaveSerialNumberForKey.
        string key = BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob036);
        // Lookup order is registry, then XML settings, then the global registry value; an empty
        // result at each step falls to the next.
        string value = this.GetRegistryValue(key);
        if (string.IsNullOrEmpty(value))
        {
            value = this.GetPropertyFromUserSettings(key);
        }
        if (string.IsNullOrEmpty(value))
        {
            value = TalreLio.Core.Utils.RegistryAccess.GetGlobalStringRegistryValue(key, ((string)(null)));
        }
        if (string.IsNullOrEmpty(value))
        {
            // Guarantees the caller never gets null, unlike GetPropertyValue, which can return
            // null.
            value = string.Empty;
        }
        return value;
    }
    
    public override object GetProperty(string key, object defaultvalue)
    {
        // Every untyped and typed GetProperty overload funnels here with solution properties
        // included.
        return GetPropertyValue(key, defaultvalue, false);
    }

    public object GetPropertyValue(string key, object defaultValue, bool skipSolutionProperties)
    {
        string value;
        TalreLio.Spelling.Services.SolutionPropertyService solutionService;
        object solutionValue = default(object);
        bool boolValue = default(bool);
        if ((skipSolutionProperties == false))
        {
            // Solution-level values win over every other source; any exception from the service or
            // from a null value's ToString is swallowed and the lookup falls through to the
            // registry and the XML.
            try
            {
                solutionService = ((TalreLio.Spelling.Services.SolutionPropertyService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.Spelling.Services.SolutionPropertyService))));
                if ((solutionService != null))
                {
                    if (solutionService.TryGetGeneralProperty(key, out solutionValue))
                    {
                        // Solution values that parse as "true" or "false" (case-insensitive) come
                        // back as a boxed bool; anything else is returned as the raw object, so
                        // this path may return a non-string.
                        if (bool.TryParse(solutionValue.ToString(), out boolValue))
                        {
                            return ((object)(boolValue));
                        }
                        else
                        {
                            return solutionValue;
                        }
                    }
                }
            }
            catch (System.Exception )
            {
            }
        }
        // A non-empty registry value takes priority over the XML file; only null or empty falls
        // through to GetPropertyFromUserSettings.
        value = this.GetRegistryValue(key);
        if (((value == null) 
            || (value.Length == 0)))
        {
            value = this.GetPropertyFromUserSettings(key);
        }
        // For the special key, a stored value that LookupTables.IsNameValid rejects is replaced by
        // a non-empty global registry value, unless SkipGlobalStringRegistryValue is set.
        if (string.Equals(key, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob036)))
        {
            if ((string.IsNullOrEmpty(value) == false))
            {
                if ((this.SkipGlobalStringRegistryValue == false))
                {
                    string globalValue = TalreLio.Core.Utils.RegistryAccess.GetGlobalStringRegistryValue(key, ((string)(null)));
                    if ((string.IsNullOrEmpty(globalValue) == false))
                    {
                        if ((LookupTables.IsNameValid(value) == false))
                        {
                            return globalValue;
                        }
                    }
                }
            }
        }
        // Three special keys fall back to the global registry value when neither the registry nor
        // the XML had one; other keys go straight to the default.
        if (((value == null) 
            || (value.Length == 0)))
        {
            if ((string.Equals(key, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob036)) 
                        || ((string.Equals(key, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob031)) 
                        || (string.Equals(key, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob049)))))))
            {
                value = TalreLio.Core.Utils.RegistryAccess.GetGlobalStringRegistryValue(key, ((string)(null)));
            }
        }
        // For the special key, a 35-character value beginning with the WindowHelper2 prefix
        // (compared case-insensitively in the current culture) has its first five characters
        // removed, then one leading '-' if present; e.g. 35 characters with '-' at index 5 leave
        // 29.
        if (string.Equals(key, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob036)))
        {
            if ((value != null))
            {
                if ((value.Length == 35))
                {
                    string prefix = WindowHelper2.GetPrefix();
                    if ((string.IsNullOrEmpty(prefix) == false))
                    {
                        if (value.StartsWith(prefix, System.StringComparison.CurrentCultureIgnoreCase))
                        {
                            value = value.Substring(5);
                            if ((value[0] == '-'))
                            {
                                value = value.Substring(1);
                            }
                        }
                    }
                }
            }
        }
        // Empty is treated like missing: the default's string form is returned, or null when no
        // default was given, so the result is a string on every path below the solution lookup.
        if (((value == null) 
            || (value.Length == 0)))
        {
            if ((defaultValue != null))
            {
                value = defaultValue.ToString();
            }
            else
            {
                return null;
            }
        }
        return value;
    }

    public object GetTypedProperty(string key, object defaultValue)
    {
        // Reads only the XML file, skipping the solution service and both registry lookups that
        // GetPropertyValue uses.
        string value = this.GetPropertyFromUserSettings(key);
        if (string.IsNullOrEmpty(value))
        {
            return defaultValue;
        }
        // The target type is taken from the runtime type of defaultValue; conversion errors are
        // not caught and reach the caller. A default of any other type returns the raw string.
        if ((defaultValue is bool))
        {
            return Convert.ToBoolean(value);
        }
        else
        {
            if ((defaultValue is string))
            {
                return value.ToString();
            }
            else
            {
                if ((defaultValue is int))
                {
                    return Convert.ToInt32(value);
                }
                else
                {
                    if ((defaultValue is long))
                    {
                        return long.Parse(value);
                    }
                    else
                    {
                        if ((defaultValue is short))
                        {
                            return Convert.ToInt16(value);
                        }
                        else
                        {
                            if ((defaultValue is byte))
                            {
                                return Convert.ToByte(value);
                            }
                            else
                            {
                                if ((defaultValue is System.Enum))
                                {
                                    // Enum.Parse takes a member name or a numeric string; the
                                    // default only supplies the enum type.
                                    return ((System.Enum)(Enum.Parse(defaultValue.GetType(), value)));
                                }
                            }
                        }
                    }
                }
            }
        }
        return value;
    }

    public string GetInstanceStringProperty(string key, string defaultValue)
    {
        // Instance keys combine the host application's name with the key; when no name can be
        // built, reads return the default and the setters below write nothing.
        string instanceKey = this.GetInstancePropertyName(key);
        if ((string.IsNullOrEmpty(instanceKey) == false))
        {
            // The value is read through GetDecryptedProperty, pairing with
            // SetInstanceCryptedProperty, which writes through SetCryptedProperty.
            return this.GetDecryptedProperty(instanceKey, defaultValue);
        }
        else
        {
            return defaultValue;
        }
    }

    public void SetInstanceCryptedProperty(string key, string value)
    {
        string instanceKey = this.GetInstancePropertyName(key);
        if ((string.IsNullOrEmpty(instanceKey) == false))
        {
            this.SetCryptedProperty(instanceKey, value);
        }
    }

    public string GetInstancePropertyValue(string key, string defaultValue)
    {
        string instanceKey = this.GetInstancePropertyName(key);
        if ((string.IsNullOrEmpty(instanceKey) == false))
        {
            return this.GetProperty(instanceKey, defaultValue);
        }
        else
        {
            return defaultValue;
        }
    }

    public void SetInstancePropertyValue(string key, string value)
    {
        string instanceKey = this.GetInstancePropertyName(key);
        if ((string.IsNullOrEmpty(instanceKey) == false))
        {
            this.SetProperty(instanceKey, value);
        }
    }
    
    public override object GetProperty(string key)
    {
        // A null default makes GetPropertyValue return null when nothing is found anywhere.
        return this.GetProperty(key, ((object)(null)));
    }
    
    public override int GetProperty(string key, int defaultvalue)
    {
        try
        {
            // Any failure, including a non-numeric string or an out-of-range value, returns the
            // given default; the current culture governs parsing.
            return Convert.ToInt32(this.GetProperty(key, ((object)(defaultvalue))).ToString(), CultureInfo.CurrentCulture);
        }
        catch (System.Exception )
        {
            return defaultvalue;
        }
    }

    public bool GetPropertyValue(string key, bool defaultValue, bool skipSolutionProperties)
    {
        try
        {
            // Same lookup as the bool GetProperty overload but lets the caller skip solution
            // properties; Convert.ToBoolean accepts only "True" or "False" text, in any case, and
            // anything else returns the default.
            return Convert.ToBoolean(this.GetPropertyValue(key, ((object)(defaultValue)), skipSolutionProperties).ToString());
        }
        catch (System.Exception )
        {
            return defaultValue;
        }
    }

    public override bool GetProperty(string key, bool defaultvalue)
    {
        try
        {
            return Convert.ToBoolean(this.GetProperty(key, ((object)(defaultvalue))).ToString());
        }
        catch (System.Exception )
        {
            return defaultvalue;
        }
    }
    
    public override short GetProperty(string key, short defaultvalue)
    {
        try
        {
            return Convert.ToInt16(this.GetProperty(key, ((object)(defaultvalue))).ToString(), CultureInfo.CurrentCulture);
        }
        catch (System.Exception )
        {
            return defaultvalue;
        }
    }

    public override byte GetProperty(string key, byte defaultvalue)
    {
        try
        {
            return Convert.ToByte(this.GetProperty(key, ((object)(defaultvalue))).ToString(), CultureInfo.CurrentCulture);
        }
        catch (System.Exception )
        {
            return defaultvalue;
        }
    }

    public override string GetProperty(string key, string defaultvalue)
    {
        object value = this.GetProperty(key, ((object)(defaultvalue)));
        if ((value != null))
        {
            return value.ToString();
        }
        // Null only when the given default is null and no source had a value; otherwise the
        // default's text is returned.
        return default(string);
    }

    public override System.Enum GetProperty(string key, System.Enum defaultvalue)
    {
        System.Enum value;
        // A null default gives no enum type to parse into, so null is returned without any lookup.
        if ((defaultvalue != null))
        {
            try
            {
                value = ((System.Enum)(Enum.Parse(defaultvalue.GetType(), this.GetProperty(key, ((object)(defaultvalue))).ToString())));
            }
            catch (System.Exception )
            {
                value = defaultvalue;
            }
        }
        else
        {
            return default(System.Enum);
        }
        return value;
    }
    
    public override void SetProperty(string key, string val)
    {
        System.Xml.XmlDocument document = this.GetSettingsDocument();
        System.Xml.XmlElement element = null;
        try
        {
            if ((document != null))
            {
                // The key is used as an XPath step under the root element; a key that is not a
                // valid path makes SelectSingleNode throw, which is logged and treated as no
                // element.
                element = ((System.Xml.XmlElement)(document.SelectSingleNode(StringConcatenator.Concat("GhostDocProSettings/", key))));
            }
        }
        catch (System.Exception ex)
        {
            TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("SetProperty1: ", ex);
            element = null;
        }
        TalreLio.Spelling.Services.SolutionPropertyService solutionService;
        object solutionValue = default(object);
        TalreLio.CodeObjectModel.Reflection.GeneralProperty generalProperty = default(TalreLio.CodeObjectModel.Reflection.GeneralProperty);
        // The solution-level property is only updated when the element already exists in the XML,
        // and only when its value actually differs.
        if ((element != null))
        {
            solutionService = ((TalreLio.Spelling.Services.SolutionPropertyService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.Spelling.Services.SolutionPropertyService))));
            if ((solutionService != null))
            {
                if ((solutionService.TryGetGeneralPropertyAndObject(key, out solutionValue, out generalProperty) && ((object)(generalProperty) != null)))
                {
                    if (generalProperty.Value != val)
                    {
                        generalProperty.Value = val;
                        solutionService.SetGeneralProperty(key, generalProperty);
                    }
                }
            }
        }
        if ((element != null))
        {
            element.InnerText = val;
        }
        else
        {
            if ((document != null))
            {
                // A new key gets a new element appended under the root; the key must also be a
                // valid XML element name for CreateElement.
                element = document.CreateElement(key);
                element.InnerText = val.ToString();
                document.SelectSingleNode(RootElementName).AppendChild(element);
            }
        }
        try
        {
            // The whole document is serialized to an indented string first, then written out, so
            // every save rewrites the entire file.
            System.IO.StringWriter stringWriter = new StringWriter(new StringBuilder());
            try
            {
                System.Xml.XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter);
                try
                {
                    xmlWriter.Formatting = System.Xml.Formatting.Indented;
                    if ((document != null))
                    {
                        document.Save(xmlWriter);
                    }
                    // OpenOrCreate with SetLength(0) below truncates an existing file; without the
                    // truncation, a shorter document would leave old trailing bytes.
                    System.IO.FileStream fileStream = new FileStream(Path.Combine(this.GetSettingsFolder(), this.GetSettingsFilePath()), System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write, System.IO.FileShare.Write);
                    try
                    {
                        fileStream.SetLength(((long)(0)));
                        System.IO.StreamWriter streamWriter = new StreamWriter(fileStream);
                        try
                        {
                            streamWriter.Write(stringWriter.ToString());
                            streamWriter.Flush();
                        }
                        finally
                        {
                            if ((streamWriter != null))
                            {
                                ((IDisposable)streamWriter).Dispose();
                            }
                        }
                    }
                    finally
                    {
                        if ((fileStream != null))
                        {
                            ((IDisposable)fileStream).Dispose();
                        }
                    }
                }
                finally
                {
                    if ((xmlWriter != null))
                    {
                        ((IDisposable)xmlWriter).Dispose();
                    }
                }
            }
            finally
            {
                if ((stringWriter != null))
                {
                    ((IDisposable)stringWriter).Dispose();
                }
            }
        }
        catch (System.Exception ex)
        {
            TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("SetProperty2: ", ex);
        }
        // The special keys are also written to the user registry, but only when the user registry
        // key already exists; it is not created here.
        if ((string.Equals(key, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob036)) == true))
        {
            if ((MachineRegistry.GetInstance().HasUserRegistryKey() == true))
            {
                MachineRegistry.GetInstance().SetUserStringValue(key, val);
            }
        }
        if (((string.Equals(key, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob031)) == true) 
                    || (string.Equals(key, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob049)) == true)))
        {
            if ((MachineRegistry.GetInstance().HasUserRegistryKey() == true))
            {
                MachineRegistry.GetInstance().SetUserStringValue(key, val);
            }
        }
    }
    
    public override TalreLio.CodeObjectModel.Reflection.GlobalProperty[] GetGlobalProperties()
    {
        // Prefers the base class's array; when that is null, its serialized JSON string is
        // deserialized instead, with parse errors logged and the array left null.
        TalreLio.CodeObjectModel.Reflection.GlobalProperty[] properties = base.GetGlobalProperties();
        string serialized;
        if ((properties == null))
        {
            serialized = base.GetGlobalPropertiesAsString();
            if ((string.IsNullOrEmpty(serialized) == false))
            {
                try
                {
                    properties = JsonDeserializer.Deserialize(JsonSerializerFactory.Create(), serialized, typeof(TalreLio.CodeObjectModel.Reflection.GlobalProperty[])) as TalreLio.CodeObjectModel.Reflection.GlobalProperty[];
                }
                catch (System.Exception ex)
                {
                    TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("PropertyService.GetGlobalProperties2: ", ex);
                }
            }
        }
        // Guarantees a DefaultBlankRemarksText entry exists, so the result is non-null even when
        // nothing was stored.
        properties = this.EnsureGlobalProperty(properties, "DefaultBlankRemarksText", string.Empty);
        TalreLio.Spelling.Services.SolutionPropertyService solutionService;
        object solutionValue = default(object);
        try
        {
            solutionService = ((TalreLio.Spelling.Services.SolutionPropertyService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.Spelling.Services.SolutionPropertyService))));
            if (((properties != null) 
                        && (((object)(solutionService)) != null)))
            {
                // Each property with a matching solution-level value gets that value's string
                // form, overriding the stored one; the overwrite is done on the array's own
                // elements.
                for (int c = 0; (c < properties.Length); c++)
                {
                    if (solutionService.TryGetGeneralProperty(properties[c].Name, out solutionValue))
                    {
                        properties[c].Value = solutionValue.ToString();
                    }
                }
            }
        }
        catch (System.Exception )
        {
        }
        return properties;
    }
    
    public override void SetGlobalProperties(TalreLio.CodeObjectModel.Reflection.GlobalProperty[] properties)
    {
        // Null or empty arrays are ignored, so this method never clears a stored list.
        if ((properties != null))
        {
            if ((properties.Length != 0))
            {
                try
                {
                    System.Web.Script.Serialization.JavaScriptSerializer serializer = JsonSerializerFactory.Create();
                    // Stored as JSON under the GlobalProperties key through SetProperty, so it
                    // goes to the XML file and is saved right away.
                    this.SetProperty("GlobalProperties", JsonSerializer.Serialize(serializer, properties));
                }
                catch (System.Exception ex)
                {
                    TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("PropertyService.SetGlobalProperties: ", ex);
                }
            }
        }
    }
    
    internal void SaveSerialNumber(string serialNumber)
    {
        try
        {
            // Writes only the global registry value, not the XML file; failures are logged and not
            // rethrown.
            MachineRegistry.GetInstance().SetGlobalStringValue(BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob036), serialNumber);
        }
        catch (System.Exception ex)
        {
            UnhandledExceptionManager.LogExceptionHandler("SaveApplicationSettingsSerialNumber2", ex);
        }
    }
    
    internal void SaveSerialNumberForKey(string key, string value)
    {
        // Only the special key is forwarded; any other key is silently ignored.
        if ((string.Equals(key, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob036)) == true))
        {
            this.SaveSerialNumber(value);
        }
    }
    
    public override void InitializeService()
    {
        // LogDetails is checked only when Optimization is already set, so a first initialization
        // sets Optimization alone and LogDetails waits for a later initialization.
        if ((string.Equals(this.GetProperty("Optimization", string.Empty), string.Empty) == true))
        {
            this.SetProperty("Optimization", "Performance");
        }
        else
        {
            if ((string.Equals(this.GetProperty("LogDetails", string.Empty), string.Empty) == true))
            {
                this.SetProperty("LogDetails", "basic");
            }
        }
    }
    
    public override void UnloadService()
    {
    }

    string GetRegistryValue(string key)
    {
        // Non-global registry read; a null default means a missing value comes back as null, which
        // callers treat the same as empty.
        return TalreLio.Core.Utils.RegistryAccess.GetStringRegistryValue(key, ((string)(null)));
    }

    string GetPropertyFromUserSettings(string key)
    {
        System.Xml.XmlNode node = null;
        try
        {
            if ((this.GetSettingsDocument() != null))
            {
                // Each call after the first returns the cached document, so the repeated
                // GetSettingsDocument calls here only read the cache.
                node = this.GetSettingsDocument().SelectSingleNode(StringConcatenator.Concat("GhostDocProSettings/", key));
                if ((node != null))
                {
                    return node.InnerText;
                }
            }
            // Missing values are logged only for one special key, recording whether the document
            // was available.
            if ((string.Equals(key, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob031)) == true))
            {
                if ((this.GetSettingsDocument() != null))
                {
                    TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler(string.Concat("GetPropertyFromUserSettings: node == null, key: \"GhostDocProSettings/", key, "\" xml: loaded"));
                }
                else
                {
                    TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler(string.Concat("GetPropertyFromUserSettings: node == null, key: \"GhostDocProSettings/", key, "\" xml: NULL/exception"));
                }
            }
        }
        catch (System.Exception ex)
        {
            TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("GetPropertyFromUserSettings: ", ex);
        }
        // Null for a missing element or any exception, which every caller treats as "not set".
        return ((string)(null));
    }

    TalreLio.CodeObjectModel.Reflection.GlobalProperty[] EnsureGlobalProperty(TalreLio.CodeObjectModel.Reflection.GlobalProperty[] properties, string name, string value)
    {
        bool found = false;
        if ((properties != null))
        {
            for (int index = 0; (index < properties.Length); index++)
            {
                // Ordinal, case-sensitive match on Name; the first match ends the search.
                if (string.Equals(properties[index].Name, name))
                {
                    found = true;
                    break;
                }
            }
        }
        if ((found == false))
        {
            // Appends at the end of a copy one longer: three properties become four with the new
            // one at index 3; a null array becomes a one-element array.
            int count = (properties != null) ? properties.Length : 0;
            TalreLio.CodeObjectModel.Reflection.GlobalProperty[] result = new TalreLio.CodeObjectModel.Reflection.GlobalProperty[(count + 1)];
            if ((properties != null))
            {
                Array.Copy(properties, result, count);
            }
            result[(result.Length - 1)] = new TalreLio.CodeObjectModel.Reflection.GlobalProperty(name, value);
            properties = result;
        }
        return properties;
    }

    bool TryLoadSettingsFile(string path)
    {
        if (File.Exists(path))
        {
            string content = string.Empty;
            System.IO.FileStream fileStream;
            // FileShare.None makes this an exclusive read; the file is fully read and closed
            // before parsing, and exceptions from either step go to the caller.
            using (fileStream = new FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None))
            {
                System.IO.StreamReader reader;
                using (reader = new StreamReader(fileStream))
                {
                    content = reader.ReadToEnd();
                }
            }
            System.Xml.XmlDocument document;
            document = new XmlDocument();
            document.LoadXml(content);
            // The cache is assigned only after LoadXml succeeds, so a malformed file never leaves
            // a partial document cached.
            this.settingsDocument = document;
            return true;
        }
        return false;
    }

    string GetInstancePropertyName(string key)
    {
        try
        {
            TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService addInService = ((TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService))));
            if (((addInService != null) 
                        && (addInService.ApplicationObject != null)))
            {
                string fullName = addInService.ApplicationObject.FullName;
                if ((string.IsNullOrEmpty(fullName) == false))
                {
                    // Requires a backslash after the first character; only the text after the
                    // first backslash is kept. Example: "Dir\9App" with key "Color" gives
                    // "9App_Color", then "ca_9App_Color".
                    if ((fullName.IndexOf('\\') > 0))
                    {
                        string name = string.Concat(fullName.Substring((fullName.IndexOf('\\') + 1)), "_", key);
                        if ((string.IsNullOrEmpty(name) == false))
                        {
                            // XML element names cannot begin with a digit, and SetProperty uses
                            // the key as an element name, hence the letter prefix.
                            if ((char.IsDigit(name[0]) == true))
                            {
                                name = StringConcatenator.Concat("ca_", name);
                            }
                        }
                        return name;
                    }
                }
            }
        }
        catch (System.Exception ex)
        {
            TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("Constants.GetInstancePropertyName: ", ex);
        }
        // Null when the service, its application object or a usable name is missing, or when an
        // exception was logged.
        return ((string)(null));
    }
    
    protected override void Dispose(bool disposing)
    {
        if ((disposing == true))
        {
            // Clearing the cache makes the next GetSettingsDocument call on this instance reload
            // from disk.
            this.settingsDocument = null;
            GC.SuppressFinalize(this);
        }
    }
}
}
