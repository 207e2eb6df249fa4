/*
 * Keeps string settings in memory and saves them as an XML dataset file, either a caller-given
 * file or a fixed file under the application directory. ReloadService builds an empty hashtable
 * and dataset, loads the file into the dataset and copies its rows into the hashtable, which then
 * serves all reads and writes. UnloadService copies hashtable values back into the dataset rows
 * and writes the file. Typed getters parse the stored text and fall back to the caller's default,
 * "unified" settings look in the current user's registry first, and global properties travel as
 * Base64 binary-serialized arrays limited by a type binder.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Reflection;
using System.Data;
using System.Security.Cryptography;
using Microsoft.Win32;

using TalreLio.Core;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services.Schema;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Utils;
using ErrorReporting;


namespace TalreLio.Core.Services {
	public class PropertyService: IPropertyService, IService, IDisposable
	{
		/// <summary>
		/// Name of the default property file, kept inside the PropertiesPath subfolder of the
		/// application directory.
		/// </summary>
		readonly static string xmlFileName                    = Constants.ApplicationShortName + ".Properties.xml";
		const  string PropertiesPath                          = "Properties";
		/// <summary>
		/// Key material for the Rijndael transforms in Encrypt and Decrypt; text saved by Encrypt
		/// can only be read back while this stays the same.
		/// </summary>
		static byte[]  initKey                                = Encoding.ASCII.GetBytes("KEY_HERE");
		
		/// <summary>
		/// Static, so the path given to the second constructor applies to every instance; null or
		/// empty means the default file is used.
		/// </summary>
		static string userPropertyFileName                    = null;
		
		/// <summary>
		/// Set by ReloadService; LoadPropertyFile and UnloadService rely on it, so ReloadService
		/// must run before either.
		/// </summary>
		static string propertyPath                            = null;
		
		/// <summary>
		/// Live values keyed by property name; getters and setters use only this table until
		/// UnloadService copies it back.
		/// </summary>
		Hashtable properties;
		/// <summary>
		/// Typed dataset that mirrors the file; its Property rows hold the names that
		/// RepopulateDataSet writes back.
		/// </summary>
		Schema.Properties propertyControl;
		
		public PropertyService()
		{
		}
		
		public PropertyService(string userPropertyFilePath) : this()
		{
			userPropertyFileName = userPropertyFilePath;
		}
		
		void WritePropertiesToFile(string fileName)
		{
			try
			{
				using (FileStream stream = File.Open(fileName, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Write)){
					// Clear stream
					stream.SetLength(0);
					if (propertyControl != null)
						propertyControl.WriteXml(stream, XmlWriteMode.WriteSchema);
					else
						UnhandledExceptionManager.LogHandler("WritePropertiesToFile -> is empty!");
				}
			} 
			catch (IOException e) 
			{
				UnhandledExceptionManager.LogExceptionHandler(e);
			} 
			catch (Exception e) 
			{
				UnhandledExceptionManager.LogExceptionHandler(e);
			}
		}
		
		bool ReadPropertiesFromFile(string fileName)
		{
			// A missing file leaves the dataset and hashtable empty. Any read or parse error is
			// dropped, and rows copied before the failure stay in the hashtable.
			if (File.Exists(fileName)) {
				try {
						using (FileStream stream = File.Open(fileName, 
						                                     FileMode.OpenOrCreate, 
						                                     FileAccess.Read, 
						                                     FileShare.Read)){
							propertyControl.ReadXml(stream, XmlReadMode.ReadSchema);
						}
					PopulateHashtable();
				} catch (Exception) {
				}
			}
			
			// needed, otherwise an empty property file would kill the app.
			return true;
		}
		
		void LoadPropertyFile()
		{
			// The user file is used only when it already exists; otherwise loading falls through
			// to the default file, creating its folder first.
			if (userPropertyFileName != null && userPropertyFileName.Length > 0 && File.Exists(userPropertyFileName)) 
			{
				UnhandledExceptionManager.LogHandler("Loading property file from: \"" + userPropertyFileName + "\"");
				if (ReadPropertiesFromFile(userPropertyFileName) || ReadPropertiesFromFile(userPropertyFileName)) 
				{ 
					return; 
				}
				else throw new PropertyFileException();
			} 

			
			// Creating the folder here lets UnloadService later write the default file without a
			// missing-directory error.
			if (!Directory.Exists(propertyPath)){
				DirectoryInfo di = Directory.CreateDirectory(propertyPath);
			}
			
			if (!ReadPropertiesFromFile(Path.Combine(propertyPath, xmlFileName)))
			{	
				if (!ReadPropertiesFromFile(Path.Combine(propertyPath, xmlFileName))){
					throw new PropertyFileException();
				}
			}
		}
		
		void PopulateHashtable()
		{
			// Row values overwrite earlier entries for the same name. A row with a null value
			// throws, which ReadPropertiesFromFile swallows, stopping the copy at that row.
			foreach (Schema.Properties.PropertyRow row in propertyControl.Property) {
				if (!row.IsValueNull()) {
					properties[row.GetName()] = row.GetValue();
				} else {
					throw new UnknownPropertyNodeException(row.GetName());
				}
			}
		}
		
		void RepopulateDataSet()
		{
			if (propertyControl != null)
			{
				// Only names that already have a row are saved; SetProperty adds a row for each
				// new key so it is included. A hashtable value of null becomes "" through the
				// string concatenation.
				foreach (Schema.Properties.PropertyRow row in propertyControl.Property) {
					row.SetValue("" + properties[row.GetName()]);
				}
			}
		}
		
		#region IService
		public void ReloadService()
		{
			if (!Directory.Exists(Constants.ApplicationDirectory))
			{
				DirectoryInfo di = Directory.CreateDirectory(Constants.ApplicationDirectory);
			}
		
			// Must be set before LoadPropertyFile, which reads and creates this folder.
			propertyPath         = Path.Combine(Constants.ApplicationDirectory, PropertiesPath);
		
			// Fresh objects drop any values set since the last load that were not saved by
			// UnloadService.
			properties           = new Hashtable();
			propertyControl      = new Schema.Properties();
		
			try {
				LoadPropertyFile();
			} catch (PropertyFileException e) {
				((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).HandledExceptionHandler(e);
			}
			InitializeProperties();
		}
		
		public virtual void InitializeService()
		{
			ReloadService();	
		}
		#endregion
		
		#region IService and IPropertyService interface implementation
		public virtual void UnloadService()
		{
			// Runs first so the dataset holds current hashtable values before it is written.
			RepopulateDataSet();
			// The user file is written only if it still exists; otherwise values go to the default
			// file under propertyPath.
			if (userPropertyFileName != null && userPropertyFileName.Length > 0 && File.Exists(userPropertyFileName)) 
			{ 
				UnhandledExceptionManager.LogHandler("Writing property file to: \"" + userPropertyFileName + "\"");
				WritePropertiesToFile(userPropertyFileName); return; 
			}
		
			WritePropertiesToFile(Path.Combine(propertyPath, xmlFileName));
		}
		
		public virtual object GetProperty(string key, object defaultvalue)
		{
			// Before ReloadService has run, or after Dispose, every lookup returns the default.
			if (properties != null) {
				if (properties.ContainsKey(key)) {
					return properties[key];
				}
			}
			return defaultvalue;
		}
		
		/// <summary>
		/// The stored text converted to T; defaultvalue when the key is missing or does not
		/// convert.
		/// </summary>
		public virtual T GetProperty<T>(string key, T defaultvalue)
		{
			try {
				return (T)Convert.ChangeType(GetProperty(key, (object)defaultvalue), typeof(T));
			} catch (Exception) {
				return defaultvalue;
			}
		}
		
		public virtual object GetProperty(string key)
		{
			return GetProperty(key, (object)null);
		}
		
		public virtual int GetProperty(string key, int defaultvalue)
		{
			try {
				// The value is formatted and reparsed: stored "42" gives 42, "abc" throws and
				// gives the default, and a missing key turns the default 5 into "5" and back to 5.
				return Int32.Parse(Convert.ToString(GetProperty(key, (object)defaultvalue)));
			} catch (Exception) {
				return defaultvalue;
			}
		}
		
		public virtual bool GetProperty(string key, bool defaultvalue)
		{
			try {
				return Boolean.Parse(Convert.ToString(GetProperty(key, (object)defaultvalue)));
			} catch (Exception) {
				return defaultvalue;
			}
		}
		
		public virtual short GetProperty(string key, short defaultvalue)
		{
			try {
				return Int16.Parse(Convert.ToString(GetProperty(key, (object)defaultvalue)));
			} catch (Exception) {
				return defaultvalue;
			}
		}
		
		public virtual byte GetProperty(string key, byte defaultvalue)
		{
			try {
				return Byte.Parse(Convert.ToString(GetProperty(key, (object)defaultvalue)));
			} catch (Exception) {
				return defaultvalue;
			}
		}
		
		public virtual string GetProperty(string key, string defaultvalue)
		{
			return Convert.ToString(GetProperty(key, (object)defaultvalue));
		}
		
		public virtual string GetDecryptedProperty(string key, string defaultvalue)
		{
			// Decrypt returns its input unchanged when it is not valid Base64 cipher text, so
			// values saved without SetCryptedProperty still come back readable.
			return Decrypt(GetProperty(key, defaultvalue));
		}

		public virtual System.Enum GetProperty(string key, System.Enum defaultvalue)
		{
			// Without a default there is no enum type to parse into, so null is returned before
			// any lookup.
			if(defaultvalue == null)
			{
				return null;
			}
			try {
				// Parses the stored name or numeric text into the default's enum type; text that
				// matches no member gives the default.
				return (System.Enum)System.Enum.Parse(
				                                      defaultvalue.GetType(),
				                                      Convert.ToString(GetProperty(key, (object)defaultvalue))
				                                      );
			} catch (Exception) {
				return defaultvalue;
			}
		}
		
		public string GetUnifiedProperty(string key, string defaultvalue)
		{
			return GetUnifiedProperty(key, defaultvalue, false);
		}
		
		public int GetUnifiedProperty(string key, int defaultvalue)
		{
			try {
				return Int32.Parse(GetUnifiedProperty(key, Convert.ToString(defaultvalue)));
			} catch (Exception) {
				return defaultvalue;
			}
		}
		
		public bool GetUnifiedProperty(string key, bool defaultvalue)
		{
			try {
				return Boolean.Parse(GetUnifiedProperty(key, Convert.ToString(defaultvalue)));
			} catch (Exception) {
				return defaultvalue;
			}
		}
		
		public string GetUnifiedProperty(string key, string defaultvalue, bool decrypt)
		{
			// A fresh GUID in "N" form (32 hex digits) is a default no stored value can equal, so
			// a match means the registry has no entry, and null or empty registry values still
			// count as found.
			Guid invalid = Guid.NewGuid();
			string comp = invalid.ToString("N");
			
			string val = RegistryAccess.GetCurrentUserCompanyValue(key, comp);
			if(val == comp)
			{
				// Falls back to the file-based property, then to the caller's default.
				val = GetProperty(key, defaultvalue);
			}
			if(decrypt)
			{
				// After the fallback val is never comp, so this test always passes and the chosen
				// value is decrypted.
				if(val != comp)
				{
					val = Decrypt(val);
				}
			}
			return val;
		}
		
		public void SetUnifiedProperty(string key, string val)
		{
			SetUnifiedProperty(key, val, false);
		}
		
		public void SetUnifiedProperty(string key, string val, bool crypt)
		{
			if(crypt)
			{
				val = Encrypt(val);
			}
			// Unified settings are written only to the registry, never to the property file.
			RegistryAccess.SetCurrentUserCompanyValue(key, val);
		}
		
		public virtual void SetCryptedProperty(string key, string val)
		{
			SetProperty(key, Encrypt(val));
		}
		
		public virtual void SetProperty(string key, string val)
		{
			// Writes are ignored until ReloadService has created the hashtable.
			if (properties != null) {
				if (!properties.ContainsKey(key)) {
					// A new key also gets a dataset row so RepopulateDataSet will save it on
					// unload.
					DataRow row = propertyControl.Property.NewRow();
					row["Name"] = key;
					row["Value"] = val;
					propertyControl.Property.Rows.Add(row);
				}
				object curVal = properties[key];
				// A null value never replaces an existing entry; only a non-null value that
				// differs is stored.
				if (val != null && !val.Equals(curVal)) {
					properties[key] = val;
				}
			}
		}
		#endregion
		
		
		#region GlobalProperties
		[System.Diagnostics.DebuggerStepThrough]
		public virtual TalreLio.CodeObjectModel.Reflection.GlobalProperty[] GetGlobalProperties()
		{
			try {
				// When nothing is stored, the default is the serialized UserName/CompanyName pair,
				// so callers get that pair back.
				string s = GetProperty("GlobalProperties", 
				                       ToBase64(GenerateGlobalPropertiesArray())); 
				if (s != null) {
					// Text that is not a serialized GlobalProperty array gives null, and a failed
					// decode also ends in null.
					return ToObject(s) as TalreLio.CodeObjectModel.Reflection.GlobalProperty[];
				}
			} catch (Exception) {
				
			}
			return null;
		}
		
		public virtual string GetGlobalPropertiesAsString()
		{
			string val = GetProperty("GlobalProperties", (string)null);
			TalreLio.CodeObjectModel.Reflection.GlobalProperty[] props = null;
			if(val != null)
			{
				try {
					props = ToObject(val) as TalreLio.CodeObjectModel.Reflection.GlobalProperty[];
				} catch (Exception) {
				}
				// Stored text that does not decode as an array, such as a string saved by
				// SetGlobalPropertiesAsString, is returned unchanged.
				if(props == null)
				{
					return val;
				}
			}
			else
			{
				props = GenerateGlobalPropertiesArray();
			}
			StringBuilder b = new StringBuilder(500);
			if(props != null)
			{
				b.Append("[");
				for(int i = 0; i < props.Length; i++)
				{
					TalreLio.CodeObjectModel.Reflection.GlobalProperty prop = props[i];
					if(i > 0)
						b.Append(",");
					// Each entry becomes {"name":"UserName","value":"..."}, joined by commas
					// inside square brackets.
					b.AppendFormat("{{\"name\":\"{0}\",\"value\":\"{1}\"}}", 
					               prop.Name, 
					               prop.Value);
				}
				b.Append("]");
			}
			return b.ToString();
		}
		
		public virtual void SetGlobalPropertiesAsString(string properties)
		{
			// Stores the text as given with no conversion, in the same key that
			// GetGlobalProperties decodes.
			if(!this.properties.ContainsKey("GlobalProperties")) {
				DataRow row = propertyControl.Property.NewRow();
				row["Name"] = "GlobalProperties";
				row["Value"] = properties;
				propertyControl.Property.Rows.Add(row);
			}
			object curVal = this.properties["GlobalProperties"];
			if (properties != null && !properties.Equals(curVal)) {
				this.properties["GlobalProperties"] = properties;
			}
		}
		
		public virtual void SetGlobalProperties(TalreLio.CodeObjectModel.Reflection.GlobalProperty[] properties)
		{
			// Serialized with the same binder as ToObject, so GetGlobalProperties can read it
			// back.
			string s = ToBase64(properties);
			if (!this.properties.ContainsKey("GlobalProperties")) {
				DataRow row = propertyControl.Property.NewRow();
				row["Name"] = "GlobalProperties";
				row["Value"] = s;
				propertyControl.Property.Rows.Add(row);
			}
			object curVal = this.properties["GlobalProperties"];
			if (s != null && !s.Equals(curVal)) {
				this.properties["GlobalProperties"] = s;
			}
		}
		#endregion
		
		#region Private Utility Methods
		static string Encrypt(string toEncrypt)
		{
			if (toEncrypt != null) {
				if (toEncrypt.Length > 0) {
					try {
						// Builds a Rijndael encryptor from initKey.
						ICryptoTransform encryptTransform = new RijndaelManaged().CreateEncryptor(initKey, 
						                                                                           initKey);
						
						using(MemoryStream memStream = new MemoryStream())
						{
							using(CryptoStream cryptStream = new CryptoStream(memStream, 
							                                                  encryptTransform, 
							                                                  CryptoStreamMode.Write))
							{
								using(StreamWriter sWriter = new StreamWriter(cryptStream))
								{
									sWriter.Write(toEncrypt);
									sWriter.Flush();
									// FlushFinalBlock writes the padded last block into memStream
									// before its contents are read.
									cryptStream.FlushFinalBlock();
									sWriter.Flush();
									// GetBuffer can be longer than the data, so only
									// memStream.Length bytes are encoded.
									byte[] bb = memStream.GetBuffer();
									return Convert.ToBase64String(bb, 0, (int)memStream.Length);
								}
							}
						}
					}	catch (Exception ex) {
						UnhandledExceptionManager.LogExceptionHandler(ex);
						// On failure the plain text is returned, and it is then stored as it is.
						return toEncrypt;
					}
				}
			}
			// Both null and empty input give an empty string.
			return string.Empty;
		}
		
		public static string Decrypt(string cryptedString)
		{
			if (cryptedString != null) {
				if (cryptedString.Length > 0) {
					try {
						ICryptoTransform decryptTransform = new RijndaelManaged().CreateDecryptor(initKey, 
						                                                                           initKey);
						// Expects the Base64 text produced by Encrypt; FromBase64String throws on
						// other text, which sends control to the catch.
						using(MemoryStream decryptStream = new MemoryStream(Convert.FromBase64String(cryptedString))){	
							using(CryptoStream cryptStream = new CryptoStream(decryptStream, 
							                                                  decryptTransform, 
							                                                  CryptoStreamMode.Read))
							{
								using(StreamReader sReader = new StreamReader(cryptStream))
								{
									return sReader.ReadToEnd();
								}
							}
						}
					} catch (Exception ex) {
						UnhandledExceptionManager.LogExceptionHandler(ex);
						return cryptedString;
					}
				}
			}
			return string.Empty;
		}
		
		private GlobalProperty[] GenerateGlobalPropertiesArray()
		{
			GlobalProperty[] p = new GlobalProperty[2];
			p[0] = new GlobalProperty("UserName", Environment.UserName);
			string comp = string.Empty;
			Microsoft.Win32.RegistryKey k = null;
			try
			{
				// The WOW6432Node path is tried first, then the native path if that key cannot be
				// opened.
				k = Microsoft.Win32.Registry.LocalMachine
					.OpenSubKey(@"SOFTWARE\WOW6432node\Microsoft\Windows NT\CurrentVersion", 
					           false);
			}
			catch(Exception)
			{}
			if(k == null)
			{
				k = Microsoft.Win32.Registry.LocalMachine
					.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", false);
			}
			if(k != null)
			{
				object comItem = k.GetValue("RegisteredOrganization");
				if(comItem != null)
				{
					comp = Convert.ToString(comItem);
				}
			}
			// CompanyName is empty when neither key or the RegisteredOrganization value exists.
			p[1] = new GlobalProperty("CompanyName", comp);
			return p;
		}
		
		protected string ToBase64(object properties)
		{
			Byte[] bytes = null;
			using(MemoryStream memStream = new MemoryStream())
			{
				BinaryFormatter binFormatter = new BinaryFormatter();
				// The binder is checked when the serialized stream is written and again by
				// ToObject when it is read.
				binFormatter.Binder = new AssemblyTypeBinder();
				binFormatter.AssemblyFormat = FormatterAssemblyStyle.Simple;
				binFormatter.Serialize(memStream, properties);
				bytes = memStream.ToArray();
			}
			return Convert.ToBase64String(bytes);
		}
		
		/// <summary>
		/// Produces the same Base64 text of binary-serialized data as ToBase64.
		/// </summary>
		protected string ToJson(object properties)
		{
			Byte[] bytes = null;
			using(MemoryStream memStream = new MemoryStream())
			{
				BinaryFormatter binFormatter = new BinaryFormatter();
				binFormatter.Binder = new AssemblyTypeBinder();
				binFormatter.AssemblyFormat = FormatterAssemblyStyle.Simple;
				binFormatter.Serialize(memStream, properties);
				bytes = memStream.ToArray();
			}
			return Convert.ToBase64String(bytes);
		}
		
		[System.Diagnostics.DebuggerStepThrough]
		private object ToObject(string properties)
		{
			object prop = null;
			// Throws on text that is not Base64, or on a type the binder rejects; callers catch
			// this.
			using (MemoryStream memStream = new MemoryStream(Convert.FromBase64String(properties)))
			{
				BinaryFormatter binFormatter = new BinaryFormatter();
				binFormatter.AssemblyFormat = FormatterAssemblyStyle.Simple;
				binFormatter.Binder = new AssemblyTypeBinder();
				prop = binFormatter.Deserialize(memStream);
			}
			return prop;
		}
		
		private void InitializeProperties()
		{
		}
		#endregion
		
		#region private sealed class AssemblyTypeBinder : SerializationBinder
		/// <summary>
		/// Maps serialized assembly and type names onto loaded types and lets only a limited set of
		/// types through.
		/// </summary>
		sealed class AssemblyTypeBinder : SerializationBinder {
			Hashtable cache = new Hashtable();
			
	        public override Type BindToType( string assemblyName, string typeName) {
	        	Type t = ResolveType(assemblyName, typeName);
	        	// Unresolved types come back as null and are rejected by IsPermittedType.
	        	if(!IsPermittedType(t))
	        	{
	        		throw new SerializationException("Type is not permitted: " + typeName);
	        	}
	        	return t;
	        }
	        
	        /// <summary>
	        /// Arrays are unwrapped to their element type, so GlobalProperty[] or string[][] pass;
	        /// allowed are types from the GlobalProperty assembly, primitives and string.
	        /// </summary>
	        static bool IsPermittedType(Type t) {
	        	while(t != null && t.IsArray)
	        	{
	        		t = t.GetElementType();
	        	}
	        	if(t == null)
	        	{
	        		return false;
	        	}
	        	return t.Assembly == typeof(GlobalProperty).Assembly
	        		|| t.IsPrimitive
	        		|| t == typeof(string);
	        }
	        
	        Type ResolveType( string assemblyName, string typeName) {
	        	if(assemblyName != null)
	        	{
		        	if(assemblyName.IndexOf(',') > 0)
		        	{
	        			assemblyName = assemblyName.Substring(0, assemblyName.IndexOf(','));
		        	}
	        	}
	        	Assembly[] ass = AppDomain.CurrentDomain.GetAssemblies();
	        	if(ass != null)
	        	{
	        		for(int i = 0, n = ass.Length; i < n; i++)
	        		{
	        			Assembly a = ass[i];
	        			string aName = a.FullName;
	        			if(aName != null)
	        			{
				        	if(aName.IndexOf(',') > 0)
				        	{
			        			aName = aName.Substring(0, aName.IndexOf(','));
				        	}
	        			}
	        			
	        			if(assemblyName != null && aName != null)
        				{
	        				if(a.FullName != null)
	        				{
	        					// The length check is a quick filter before the case-insensitive
	        					// comparison.
	        					if(assemblyName.Length == aName.Length)
	        					{
	        						if(string.Compare(assemblyName, 
	        						                  aName, 
	        						                  StringComparison.OrdinalIgnoreCase) == 0)
	        						{
	        							try
	        							{
				                			// Returns the first loaded assembly with a matching
				                			// name, even when GetType gives null there.
				                			return a.GetType(typeName);
	        							}
			                			catch(Exception e)
			                			{
											((IHandledExceptionService)ServiceManager.Services
												.GetService(typeof(IHandledExceptionService)))
												.LogExceptionHandler(e);
			                			}		        							
	        						}
	        					}
	        				}
        				}
	        		}
	        	}
	        	Assembly ass2 = null;
	        	try
	        	{
	        		// Reached only when no loaded assembly matches by name; load failures are
	        		// reported and lead to a null result.
	        		ass2 = Assembly.LoadWithPartialName(assemblyName);
	        	}
	        	catch(System.IO.FileLoadException e)
	        	{
				((IHandledExceptionService)ServiceManager.Services
					.GetService(typeof(IHandledExceptionService)))
					.LogHandler(e.Message);
	        	}
	        	catch(Exception e)
	        	{
					((IHandledExceptionService)ServiceManager.Services
						.GetService(typeof(IHandledExceptionService)))
						.HandledExceptionHandler(e);
	        	}
	        	if(ass2 != null)
	        	{
		        	try
		        	{
	                	return ass2.GetType(typeName);	        		
		        	}
		        	catch(Exception e)
		        	{
						((IHandledExceptionService)ServiceManager.Services
							.GetService(typeof(IHandledExceptionService)))
							.LogExceptionHandler(e);
	        			return null;
		        	}
	        	}
	        	return null;
	        }
		}
		#endregion
		
		public void Dispose()
		{
			Dispose(true);
		}
		
		protected virtual void Dispose(bool disposing)
		{
			if(disposing)
			{
				// The null test makes a second Dispose a no-op; ReloadService sets both fields
				// together, so propertyControl is also set here.
				if(properties != null)
				{
					properties.Clear();
					properties = null;
					propertyControl.Clear();
					propertyControl = null;
				}
				GC.SuppressFinalize(this);
			}
		}
	}
}
