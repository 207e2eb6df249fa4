/*
 * Keeps application settings as name/value rows in a typed Properties DataSet saved as XML, with a
 * Hashtable cache that every read and write goes through. InitializeService or ReloadService must
 * run first: it sets the default folder, creates a fresh DataSet and cache, loads the user file or
 * the default file, and adds defaults for keys still missing. Setters change only the cache,
 * adding a row for new names. UnloadService copies cached values into the rows and rewrites the
 * XML. Unified accessors read the current user's registry first, and global properties are
 * serialized to Base64 under one key.
 */
using System;
using System.Data;
using System.Text;
using System.Collections;
using System.Globalization;
using System.Security.Cryptography;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services.Schema;
using TalreLio.CodeObjectModel.Reflection;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using Microsoft.Win32;
using TalreLio.Core.Utils;
using App.PropertyFiles;

namespace TalreLio.Core.Services
{
    /// <summary>
    /// Instance fields stay null until ReloadService runs, so until then getters return their
    /// defaults and SetProperty does nothing.
    /// </summary>
    public sealed class PropertyService : IPropertyService, IDisposable
    {
        #region Constants

        private const string PROPERTIES_DIRECTORY_NAME = "Properties";

        #endregion

        #region Static Fields

        // Properties file paths
        private static readonly string PROPERTIES_FILE_NAME = Constants.ApplicationShortName + ".Properties.xml";
        /// <summary>
        /// Used as both DES key and initialization vector by Encrypt and Decrypt, so stored
        /// ciphertext can only be read back with these same bytes.
        /// </summary>
        private static readonly byte[] CRYPT_BYTES = ASCIIEncoding.ASCII.GetBytes("KEY_HERE");

        // User defined properties file
        private static string userPropertyFilePath = null;
        //Properties file path
        private static string propertyFilePath = null;
        #endregion

        #region Fields

        // Hash hashtable for faster access to data
        private Hashtable hashProperties = null;

        // Actual properties
        private Properties properties = null;
        #endregion

        #region (De-)Constructors

        public PropertyService()
        {
        }

        public PropertyService(string userPropertyFilePath)
            : this()
        {
            // The path is static, so it applies to every instance and stays set even for instances
            // later built with the parameterless constructor.
            PropertyService.userPropertyFilePath = userPropertyFilePath;
        }

        #endregion

        #region Methods

        private void WritePropertiesToFile(string fileName)
        {
            try
            {
                using (FileStream fstream = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Write))
                {
                    // OpenOrCreate does not truncate an existing file, so without this a shorter
                    // new document would leave trailing bytes of the old one.
                    fstream.SetLength(0);

                    if (properties != null)
                    {
                        properties.WriteXml(fstream, XmlWriteMode.WriteSchema);
                    }
                    else
                    {
                        // The stream has already been cut to zero length, so when the DataSet is
                        // gone (after Dispose) the file is left empty and only this log line
                        // records it.
                        UnhandledExceptionManager.LogHandler("WritePropertiesToFile -> is empty!");
                    }
                }
            }
            catch (IOException ioe)
            {
                // Write failures are logged and swallowed, so UnloadService never reports that
                // saving failed.
                UnhandledExceptionManager.LogExceptionHandler(ioe);
            }
            catch (Exception e)
            {
                UnhandledExceptionManager.LogExceptionHandler(e);
            }
        }

        private bool LoadPropertiesFromFile(string fileName)
        {
            if (System.IO.File.Exists(fileName))
            {
                try
                {
                    using (FileStream fstream = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.Read, FileShare.Read))
                    {
                        // ReadSchema expects the schema that WritePropertiesToFile embeds with
                        // WriteSchema; rows are merged into the DataSet created by ReloadService.
                        properties.ReadXml(fstream, XmlReadMode.ReadSchema);
                    }
                    // The cache is filled only after the whole read succeeds; if a row has a null
                    // value the exception lands in the empty catch, so rows before it are cached
                    // and the rest are not.
                    ConstructPropertyXMLCache();
                }
                catch (Exception)
                {
                }
            }
            // Returns true whether the file was absent, read fully, or failed partway.
            return true;
        }

        private void LoadConfigFromUserData()
        {
            // A user path given to the constructor wins only when that file exists; otherwise
            // loading falls through to the default file under the application directory.
            if (PropertyService.userPropertyFilePath != null && PropertyService.userPropertyFilePath.Length > 0)
            {
                if (File.Exists(PropertyService.userPropertyFilePath))
                {
                    UnhandledExceptionManager.LogHandler("Loading property file from: \"" + PropertyService.userPropertyFilePath + "\"");
                    if (LoadPropertiesFromFile(PropertyService.userPropertyFilePath) || LoadPropertiesFromFile(PropertyService.userPropertyFilePath))
                    {
                        return;
                    }
                    else
                    {
                        throw new PropertyFileLoadException();
                    }
                }
            }

            // Relies on ReloadService having set propertyFilePath; creating the folder here also
            // gives UnloadService a place to write later.
            if (!Directory.Exists(propertyFilePath))
                Directory.CreateDirectory(propertyFilePath);

            // For example, with ApplicationShortName "X" this reads
            // <ApplicationDirectory>\Properties\X.Properties.xml.
            if (!LoadPropertiesFromFile(Path.Combine(propertyFilePath, PROPERTIES_FILE_NAME)))
            {
                if (!LoadPropertiesFromFile(Path.Combine(propertyFilePath, PROPERTIES_FILE_NAME)))
                {
                    throw new PropertyFileLoadException();
                }
            }
        }

        /// <summary>
        /// Rows are copied in order, so a name that appears twice keeps the value of its last row;
        /// a null value throws and stops the copy at that row.
        /// </summary>
        private void ConstructPropertyXMLCache()
        {
            foreach (Properties.PropertyRow PropertyRow in properties.Property)
            {
                if (!PropertyRow.IsValueNull())
                {
                    hashProperties[PropertyRow.Name] = PropertyRow.Value;
                }
                else
                {
                    throw new UnknownPropertyNodeException(PropertyRow.Name);
                }
            }
        }

        /// <summary>
        /// Despite the name, values flow from the cache into the DataSet rows, so the XML written
        /// next holds the current values. A row whose name is not in the cache gets an empty
        /// string, because Convert.ToString of null returns String.Empty.
        /// </summary>
        private void PutPropertiesToCache()
        {
            if (properties != null)
            {
                foreach (Properties.PropertyRow PropertyRow in properties.Property)
                {
                    PropertyRow.Value = Convert.ToString(hashProperties[PropertyRow.Name], CultureInfo.CurrentCulture);
                }
            }
        }
        #endregion

        #region IService Members

        /// <summary>
        /// Replacing the cache and DataSet discards any unsaved changes. Defaults are added after
        /// loading so that loaded values are never overwritten.
        /// </summary>
        public void ReloadService()
        {
            string AppDir = Constants.ApplicationDirectory;
            if (!Directory.Exists(AppDir))
                Directory.CreateDirectory(AppDir);
            propertyFilePath = Path.Combine(AppDir, PROPERTIES_DIRECTORY_NAME);
            hashProperties = new Hashtable();
            properties = new Properties();
            try
            {
                LoadConfigFromUserData();
            }
            catch (PropertyFileLoadException loadEx)
            {
                // A load failure is reported through the handled-exception service and startup
                // goes on with whatever was loaded, plus defaults.
                IHandledExceptionService Log = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                Log.HandledExceptionHandler(loadEx);
            }

            // add default values if they aren't available
            AddDefaultPropertyValues();
        }

        public void InitializeService() 
        {
            ReloadService();
        }

        /// <summary>
        /// Must follow ReloadService: the fallback path below uses propertyFilePath, and cached
        /// changes reach the rows only through PutPropertiesToCache.
        /// </summary>
        public void UnloadService()
        {
            PutPropertiesToCache();
            if (userPropertyFilePath != null && userPropertyFilePath.Length > 0)
            {
                // The user file is written back only if it still exists; otherwise settings go to
                // the default file.
                if (File.Exists(userPropertyFilePath))
                {
                    UnhandledExceptionManager.LogHandler("Writing property file to: \"" + userPropertyFilePath + "\"");
                    WritePropertiesToFile(userPropertyFilePath);
                    return;
                }
            }
            WritePropertiesToFile(Path.Combine(propertyFilePath, PROPERTIES_FILE_NAME));
        }

        #endregion

        #region IPropertyService Members

        // string based
        public object GetProperty(string key, object defaultvalue)
        {
            // Returns the default when the cache has not been built or has no such key; otherwise
            // it returns the stored object unchanged, normally a string.
            if (!(hashProperties != null && hashProperties.ContainsKey(key)))
            {
                return defaultvalue;
            }
            return hashProperties[key];
        }

        public object GetProperty(string key)
        {
            return GetProperty(key, (object)null);
        }

        public int GetProperty(string key, int defaultvalue)
        {
            try
            {
                // Goes through ToString, so a stored "25" gives 25, while "abc" or "3000000000"
                // throws and the default is returned.
                return Int32.Parse(GetProperty(key, (object)defaultvalue).ToString(), CultureInfo.CurrentCulture);
            }
            catch (Exception)
            {
                return defaultvalue;
            }
        }

        public bool GetProperty(string key, bool defaultvalue)
        {
            try
            {
                // Boolean.Parse accepts "true" or "false" in any letter case; any other text falls
                // back to the default.
                return Boolean.Parse(GetProperty(key, (object)defaultvalue).ToString());
            }
            catch (Exception)
            {
                return defaultvalue;
            }
        }

        public short GetProperty(string key, short defaultvalue)
        {
            try
            {
                return short.Parse(GetProperty(key, (object)defaultvalue).ToString(), CultureInfo.CurrentCulture);
            }
            catch (Exception)
            {
                return defaultvalue;
            }
        }

        public byte GetProperty(string key, byte defaultvalue)
        {
            try
            {
                // A stored "300" is outside the byte range, so the OverflowException is caught and
                // the default returned.
                return byte.Parse(GetProperty(key, (object)defaultvalue).ToString(), CultureInfo.CurrentCulture);
            }
            catch (Exception)
            {
                return defaultvalue;
            }
        }

        public string GetProperty(string key, string defaultvalue)
        {
            // With a null default and a missing key, ToString is called on null and throws
            // NullReferenceException.
            return GetProperty(key, (object)defaultvalue).ToString();
        }

        public string GetDecryptedProperty(string key, string defaultvalue)
        {
            // Decrypt returns its input unchanged when it is not valid Base64 ciphertext, and an
            // empty default yields String.Empty.
            return Decrypt(GetProperty(key, defaultvalue));
        }

        // enum based
        public Enum GetProperty(string key, Enum defaultvalue)
        {
            // The enum type to parse into comes from the default's runtime type, so a null default
            // returns null without looking up the key.
            if (defaultvalue == null)
                return null;
            try
            {
                // Enum.Parse here is case-sensitive and accepts numeric text, so a stored "2"
                // gives the value 2 even if no member has it.
                return (Enum)Enum.Parse(defaultvalue.GetType(), GetProperty(key, (object)defaultvalue).ToString());
            }
            catch (Exception)
            {
            }
            return defaultvalue;
        }

        public string GetUnifiedProperty(string key, string defaultvalue)
        {
            return GetUnifiedProperty(key, defaultvalue, false);
        }

        public int GetUnifiedProperty(string key, int defaultvalue)
        {
            try
            {
                // The default travels as text, so it is parsed back when the key is absent; a
                // value that will not parse yields the default.
                return Int32.Parse(GetUnifiedProperty(key, defaultvalue.ToString()));
            }
            catch (Exception)
            {
                return defaultvalue;
            }
        }

        public bool GetUnifiedProperty(string key, bool defaultvalue)
        {
            try
            {
                return Boolean.Parse(GetUnifiedProperty(key, defaultvalue.ToString()));
            }
            catch (Exception)
            {
                return defaultvalue;
            }
        }

        public string GetUnifiedProperty(string key, string defaultvalue, bool decrypt)
        {
            string ret;
            // A fresh GUID serves as the lookup default. A result equal to it therefore means the
            // registry had no value, as distinct from any stored string, including an empty one.
            Guid guid = Guid.NewGuid();
            string strGuidString = guid.ToString("N");

            ret = RegistryAccess.GetCurrentUserCompanyValue(key, strGuidString);

            if (ret == strGuidString)
            {
                // The fallback is the file-backed cache, and then the caller's default.
                ret = GetProperty(key, defaultvalue);
            }

            if (decrypt)
            {
                // The value is decrypted whether it came from the registry or the cache; since
                // Decrypt passes invalid input through, a plain value comes back as is.
                if (ret != strGuidString)
                {
                    ret = Decrypt(ret);
                }
            }

            return ret;
        }

        public void SetUnifiedProperty(string key, string val)
        {
            SetUnifiedProperty(key, val, false);
        }

        public void SetUnifiedProperty(string key, string val, bool crypt)
        {
            if (crypt)
            {
                val = Encrypt(val);
            }

            // Unified values go only to the registry, never to the cache or file;
            // GetUnifiedProperty checks the registry first, so it sees them.
            RegistryAccess.SetCurrentUserCompanyValue(key, val);
        }

        public void SetCryptedProperty(string key, string val)
        {
            // A null or empty value encrypts to String.Empty, so the key is stored with an empty
            // value.
            SetProperty(key, Encrypt(val));
        }

        public void SetProperty(string key, string val)
        {
            if (hashProperties != null)
            {
                if (!hashProperties.ContainsKey(key))
                {
                    // A new key also gets a DataSet row, since PutPropertiesToCache copies only
                    // names that already have rows and a missing row would never be saved.
                    DataRow row = properties.Property.NewRow();
                    row["Name"] = key;
                    row["Value"] = val;
                    properties.Property.Rows.Add(row);
                }

                // The Hashtable indexer returns null for a missing key, so a first write always
                // differs from oldProperty.
                object oldProperty = hashProperties[key];

                // A null val never changes the cache, so it cannot clear an existing value.
                if (val != null && !val.Equals(oldProperty))
                {
                    hashProperties[key] = val;
                }
            }
        }

        public GlobalProperty[] GetGlobalProperties()
        {
            // The default is a freshly serialized user/company pair, computed on each call and
            // never stored, so a missing key always reflects the current machine.
            string strBase64 = GetProperty("GlobalProperties", ToBase64(GetDefaultGlobalProperties()));

            if (strBase64 != null)
            {
                return FromBase64(strBase64) as GlobalProperty[];
            }

            return null;
        }

        public void SetGlobalProperties(GlobalProperty[] properties)
        {
            string strBase64 = ToBase64(properties);

            if (!hashProperties.ContainsKey("GlobalProperties"))
            {
                // The parameter hides the field, so this.properties is needed here to reach the
                // DataSet.
                DataRow row = this.properties.Property.NewRow();
                row["Name"] = "GlobalProperties";
                row["Value"] = strBase64;
                this.properties.Property.Rows.Add(row);
            }

            object oldGlobalProperty = hashProperties["GlobalProperties"];
            if (strBase64 != null && !strBase64.Equals(oldGlobalProperty))
            {
                hashProperties["GlobalProperties"] = strBase64;
            }
        }

        #endregion

        #region Helper

        /// <summary>
        /// StreamWriter encodes the text as UTF-8 and DES uses CBC with PKCS7 padding. The first
        /// Flush pushes buffered characters into the cipher and FlushFinalBlock pads the last
        /// block. Any failure is logged and the input is returned unchanged.
        /// </summary>
        private static string Encrypt(string str)
        {
            if (str != null && str.Length > 0)
            {
                try
                {
                    DESCryptoServiceProvider provider = new DESCryptoServiceProvider();
                    using (MemoryStream memStream = new MemoryStream())
                    using (CryptoStream cryptStream = new CryptoStream(memStream, provider.CreateEncryptor(CRYPT_BYTES, CRYPT_BYTES), CryptoStreamMode.Write))
                    using (StreamWriter streamWriter = new StreamWriter(cryptStream))
                    {
                        streamWriter.Write(str);
                        streamWriter.Flush();
                        cryptStream.FlushFinalBlock();
                        streamWriter.Flush();

                        // GetBuffer can be longer than the data written, so the length bounds the
                        // encoding; for example, 5 text bytes pad to 8 cipher bytes, which give 12
                        // Base64 characters.
                        return Convert.ToBase64String(memStream.GetBuffer(), 0, (int)memStream.Length);
                    }
                }
                catch (Exception e)
                {
                    UnhandledExceptionManager.LogExceptionHandler(e);
                    return str;
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Reverses Encrypt step by step; it is static and public, so values can be decrypted
        /// without a loaded service.
        /// </summary>
        public static string Decrypt(string cryptedString)
        {
            if (cryptedString != null && cryptedString.Length > 0)
            {
                try
                {
                    DESCryptoServiceProvider provider = new DESCryptoServiceProvider();
                    using (MemoryStream memStream = new MemoryStream(Convert.FromBase64String(cryptedString)))
                    using (CryptoStream cryptStream = new CryptoStream(memStream, provider.CreateDecryptor(CRYPT_BYTES, CRYPT_BYTES), CryptoStreamMode.Read))
                    using (StreamReader streamReader = new StreamReader(cryptStream))
                    {
                        return streamReader.ReadToEnd();
                    }
                }
                catch (Exception e)
                {
                    UnhandledExceptionManager.LogExceptionHandler(e);
                    return cryptedString;
                }
            }
            return String.Empty;
        }

        private GlobalProperty[] GetDefaultGlobalProperties()
        {
            GlobalProperty[] globalProperties = new GlobalProperty[2];

            globalProperties[0] = new GlobalProperty("UserName", System.Windows.Forms.SystemInformation.UserName);
            string company = String.Empty;

            RegistryKey regWindowsNT = null;
            try
            {
                // The WOW6432node path is tried first and a failure is ignored; OpenSubKey returns
                // null for a missing key, which triggers the native path below.
                regWindowsNT = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432node\\Microsoft\\Windows NT\\CurrentVersion", false);
            }
            catch (Exception)
            {

            }

            if (regWindowsNT == null)
                regWindowsNT = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion", false);

            if (regWindowsNT != null)
            {
                object objCompany = regWindowsNT.GetValue("RegisteredOrganization");
                if (objCompany != null)
                {
                    company = objCompany.ToString();
                }
            }

            // CompanyName stays empty when neither key or the RegisteredOrganization value exists.
            globalProperties[1] = new GlobalProperty("CompanyName", company);

            return globalProperties;
        }

        protected string ToBase64(object properties)
        {
            byte[] dump;
            using (MemoryStream memStream = new MemoryStream())
            {
                BinaryFormatter bFormatter = new BinaryFormatter();
                // Binder and Simple assembly format are set the same way in FromBase64; Simple
                // writes assembly names without version, so stored data still binds after the
                // assembly version changes.
                bFormatter.Binder = new PropertyTypeBinder();
                bFormatter.AssemblyFormat = FormatterAssemblyStyle.Simple;

                bFormatter.Serialize(memStream, properties);
                dump = memStream.ToArray();
            }

            return Convert.ToBase64String(dump);
        }

        private object FromBase64(string properties)
        {
            object obj = null;

            using (MemoryStream memStream = new MemoryStream(Convert.FromBase64String(properties)))
            {
                BinaryFormatter bFormatter = new BinaryFormatter();

                bFormatter.AssemblyFormat = FormatterAssemblyStyle.Simple;
                bFormatter.Binder = new PropertyTypeBinder();

                obj = bFormatter.Deserialize(memStream);
            }
            return obj;
        }

        private void AddDefaultPropertyValues()
        {
            // Each default applies only when loading left the key absent, so saved values always
            // win.
            AddDefaultPropertyValue("Optimization", "Performance");
            AddDefaultPropertyValue("LogDetails", "basic");
            AddDefaultPropertyValue("SmtpServer", "mail.server.com");
            AddDefaultPropertyValue("SmtpPort", "25");
            AddDefaultPropertyValue("SmtpEnableSsl", "false");
            AddDefaultPropertyValue("SmtpUserName", string.Empty);
            AddDefaultPropertyValue("SmtpPassword", string.Empty);
            AddDefaultPropertyValue("MailSubjectPrefix", string.Empty);
            AddDefaultPropertyValue("MailFrom", "user@server.com");
        }

        private void AddDefaultPropertyValue(string key, string value)
        {
            if (!(hashProperties != null && hashProperties.ContainsKey(key)))
            {
                DataRow row = properties.Property.NewRow();
                row["Name"] = key;
                // The row itself gets an empty value; the real default lives only in the cache
                // until UnloadService copies it into the row.
                row["Value"] = String.Empty;
                properties.Property.Rows.Add(row);

                if (value != null)
                {
                    hashProperties[key] = value;
                }
            }
        }
        #endregion

        #region PropertyTypeBinder Class

        /// <summary>
        /// Resolves the types named in serialized global properties, allowing only the assembly
        /// that defines GlobalProperty.
        /// </summary>
        private sealed class PropertyTypeBinder : SerializationBinder
        {
            private Hashtable hashInfo = new Hashtable();

            public PropertyTypeBinder() : base()
            {
            }

            /// <summary>
            ///  We need a custom binder to find property schema implementation in
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (assemblyName != null)
                {
                    if (assemblyName.IndexOf(',') > 0)
                    {
                        assemblyName = assemblyName.Substring(0, assemblyName.IndexOf(','));
                    }
                }

                // Only types from the assembly of the global properties may be read
                if (assemblyName != null && !String.Equals(assemblyName, typeof(GlobalProperty).Assembly.GetName().Name, StringComparison.OrdinalIgnoreCase))
                {
                    throw new SerializationException("Type is not allowed: " + typeName);
                }

                // Try known assemblies first, to prevent exception loading process
                Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
                for (int i = 0, c = assemblies.Length; i < c; i++)
                {
                    Assembly assembly = assemblies[i];
                    string asse = assembly.FullName;
                    // Strip off the Version and Culture info
                    if (asse != null)
                    {
                        if (asse.IndexOf(',') > 0)
                        {
                            asse = asse.Substring(0, asse.IndexOf(','));
                        }
                    }
                    // The equal lengths together with a match at index 0 amount to a
                    // case-insensitive equality between the simple names.
                    if (assemblyName != null && (asse != null && (assembly.FullName != null) && asse.Length == assemblyName.Length && asse.IndexOf(assemblyName, StringComparison.OrdinalIgnoreCase) == 0))
                    {
                        try
                        {
                            // Returns from the first loaded assembly whose name matches, even when
                            // GetType gives null because that assembly lacks the type.
                            return assembly.GetType(typeName);
                        }
                        catch (Exception ex)
                        {
                            IHandledExceptionService Log = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                            Log.LogExceptionHandler(ex);
                        }
                    }
                }

                Assembly ass = null;

                try
                {
                    // Runs only when no loaded assembly matched; load failures are logged and
                    // leave ass null.
                    ass = Assembly.LoadWithPartialName(assemblyName);
                }
                catch (System.IO.FileLoadException fLoadEx)
                {
                    IHandledExceptionService Log = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                    Log.LogHandler(fLoadEx.Message);
                }
                catch (Exception loadEx)
                {
                    IHandledExceptionService Log = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                    Log.HandledExceptionHandler(loadEx);
                }

                if (ass != null)
                {
                    try
                    {
                        return ass.GetType(typeName);
                    }
                    catch (Exception ex)
                    {
                        IHandledExceptionService Log = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                        Log.LogExceptionHandler(ex);
                    }
                }

                // Null leaves the formatter to resolve the type by its own default rules.
                return null;
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Call UnloadService before this: afterwards the cache and DataSet are null, getters
        /// return defaults, SetProperty does nothing, and a later save writes an empty file.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (hashProperties != null)
                {
                    hashProperties.Clear();
                    hashProperties = null;
                    // The DataSet is released only inside this check, since ReloadService always
                    // creates the cache and the DataSet together.
                    properties.Dispose();
                    properties = null;
                }
                GC.SuppressFinalize(this);
            }
        }
        #endregion
    }
}
