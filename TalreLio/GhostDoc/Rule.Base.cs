using TalreLio.LorvoLor;
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Xml;
using System.Text;
using System.Reflection;
using System.IO;
using System.Collections.Specialized;
using TalreLio.GhostDoc.MetaInfo;

namespace TalreLio.GhostDoc {
	/// <summary>
	/// Provides the base for rule implementations.
	/// </summary>
	public abstract class Rule {
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="Rule"/> class.
		/// </summary>
		protected Rule() {
			// Category, display text, ID and icon come from metadata on the concrete rule type, so
			// every instance of one type starts with the same ID until Read or the ID setter
			// replaces it.
			RuleMetaInfo metaInfo = new RuleMetaInfo(GetType());
			this.m_eCategory = metaInfo.Category;
			this.m_strRuleDisplayText = metaInfo.DisplayText;
			this.m_objID = metaInfo.GetID();
			this.m_strIcon = metaInfo.Icon;
		}
		#endregion

		#region GetResourceString
		/// <summary>
		/// Retrieves a resource string from the rule's resource table.
		/// </summary>
		/// <param name="resourceName">The name of the string resource.</param>
		protected string GetResourceString(string resourceName) {
			// Any failure, including a missing resource, yields an empty string, so callers cannot
			// tell a missing resource from an empty one.
			try {
				Stream manifestResourceStream = this.GetType().Assembly.GetManifestResourceStream(resourceName);
				if (manifestResourceStream != null) {
					using (StreamReader sr = new StreamReader(manifestResourceStream)) {
						return sr.ReadToEnd();
					}
				}
			} catch (Exception) {
			}

			return string.Empty;
		}
		#endregion

		#region Constants
		/// <summary>
		/// Marks the end of the generated documentation.
		/// </summary>
		public const string EndMarkerText = "{CC2D43FA-BBC4-448A-9D0B-7B57ADF2655C}";
		/// <summary>
		/// These marker strings are removed from inner XML before TypeScript output, so they must
		/// never be valid content of a documentation tag.
		/// </summary>
		public const string InnerEndMarkerText = "{35A90EBF-F421-44A3-BE3A-47C72AFE47FE}";
		public const string TabMarkerText = "{D255958A-8513-4226-94B9-080D98F904A1}";
		internal const string DisplayTextPropertyName = "RuleDisplayText";
		#endregion

		#region Members
		/// <summary>
		/// Rules from this assembly are written without an "assembly" attribute; Write compares
		/// against this name.
		/// </summary>
		private static readonly string _DefaultAssemblyName = typeof(Rule).Assembly.GetName().Name;

		/// <summary>
		/// Digits only, so an indexer key such as "[3]" is passed as an int and anything else as a
		/// string.
		/// </summary>
		private static Regex s_rgxNumber = new Regex("^[0-9]+$");

		/// <summary>
		/// Shared by all rules; consulted only after a creation failure that sets handled, to retry
		/// with a mapped assembly or type name.
		/// </summary>
		private static StringDictionary s_dicAssemblyTranslations = new StringDictionary();

		// translations of type names
		private static StringDictionary s_dicTypeTranslations = new StringDictionary();

		private RuleConfiguration m_objConfiguration;

		private string m_strRuleDisplayText;

		private Guid m_objID;

		private long m_nTimestamp;

		private string m_strIcon;

		private StringCollection m_colGeneratedTags = new StringCollection();
		#endregion

		#region Translations
		/// <summary>
		/// Gets the translations of assembly names.
		/// </summary>
		protected static StringDictionary AssemblyTranslations {
			get {
				return s_dicAssemblyTranslations;
			}
		}

		/// <summary>
		/// Gets the translations of type names.
		/// </summary>
		protected static StringDictionary TypeTranslations {
			get {
				return s_dicTypeTranslations;
			}
		}
		#endregion

		#region ReportCreationError
		/// <summary>
		/// Reports an error on instance creation.
		/// </summary>
		/// <param name="assemblyName">The name of the assembly.</param>
		/// <param name="typeName">The full name of the rule type.</param>
		/// <param name="ex">The exception that occured.</param>
		private static void ReportCreationError(string assemblyName, string typeName, Exception ex) {
			Logging.WriteError("Cannot create rule instance of type \"{0}\" in assembly \"{1}\":{2}{3}",
				typeName, assemblyName, Environment.NewLine, ex.Message);
		}
		#endregion

		#region CreateInstance
		/// <summary>
		/// Creates a rule instance.
		/// </summary>
		/// <param name="assemblyName">The name of the assembly.</param>
		/// <param name="typeName">The type of the rule to create.</param>
		/// <returns>The created rule, or <b>null</b> if it could not be created.</returns>
		/// <exception cref="System.Reflection.TargetInvocationException">The
		///    called constructor or method throws an exception. </exception>
		/// <exception cref="System.ArgumentException">The type of the property
		///    is com+ primitive. </exception>
		/// <exception cref="System.ArgumentNullException">The type is null. </exception>
		/// <exception cref="System.MissingMethodException">No matching constructor
		///    could be found. </exception>
		/// <exception cref="System.TypeLoadException">The type could not be loaded.
		///    </exception>
		/// <exception cref="System.IO.FileNotFoundException">The assembly was not
		///    found. </exception>
		/// <exception cref="System.MethodAccessException">The caller does not have
		///    permission to call this constructor; for example, the constructor
		///    is private, assembly internal, or protected and the caller is not
		///    in a type that derives from the constructor's declaring type and
		///    is not in the same assembly.</exception>
		/// <exception cref="System.MemberAccessException">
		///    Cannot create an instance of an abstract class, or this member was
		///    invoked with a late-binding mechanism.
		/// </exception>
		/// <exception cref="System.NotSupportedException">This method is currently
		///    not supported on the Compact .NET Framework.</exception>
		private static Rule CreateInstance(string assemblyName, string typeName) {
			Type type;
			if (assemblyName == null) {
				type = Type.GetType(typeName);
				if (type == null) {
					// The length check means the bare prefix "Cyteno." alone is not rewritten;
					// only names with something after the prefix are mapped to the "TalreLio."
					// namespace.
					if (typeName != null && typeName.Length > "Cyteno.".Length && typeName.StartsWith("Cyteno.")) {
						// old rule type name that has been refactored into my namespace
						// attempt the conversion:
						typeName = typeName.Replace("Cyteno.", "TalreLio.");
						type = Type.GetType(typeName);
						if (type == null) {
							return null;
						}
					} else {
						return null;
					}
				}
				// Without an assembly name, type resolution follows Type.GetType, which looks in
				// the calling assembly and mscorlib unless the name is assembly-qualified.
				return (Rule)Activator.CreateInstance(type);
			}

			// attempt to search for the assembly in the GhostDoc directory
			Uri uri = new Uri(Assembly.GetExecutingAssembly().CodeBase);
			string assemblyFileName
				= Path.Combine(Path.GetDirectoryName(uri.LocalPath), assemblyName + ".dll");

			bool handled = false;
			Rule res = null;

			// Every failure is logged and leaves res null, but only load and access failures set
			// handled and allow a retry through the translation tables.
			try {
				res = (Rule)Activator.CreateInstanceFrom(assemblyFileName,
					typeName).Unwrap();
			} catch (MissingMethodException exc) {
				ReportCreationError(assemblyName, typeName, exc);
				handled = true;
			} catch (TypeLoadException exc) {
				ReportCreationError(assemblyName, typeName, exc);
				handled = true;
			} catch (FileNotFoundException exc) {
				ReportCreationError(assemblyName, typeName, exc);
				handled = true;
			} catch (MethodAccessException exc) {
				ReportCreationError(assemblyName, typeName, exc);
				handled = true;
			} catch (MemberAccessException exc) {
				ReportCreationError(assemblyName, typeName, exc);
				handled = true;
			} catch (TargetInvocationException exc) {
				ReportCreationError(assemblyName, typeName, exc);
			} catch (Exception exc) {
				ReportCreationError(assemblyName, typeName, exc);
			}

			if (handled) {
				string translatedTypeName = TypeTranslations[typeName];
				string translatedAssemblyName
					= AssemblyTranslations[assemblyName];
				// Retries only when one of the names has a translation; the other name is kept as
				// is. The recursion stops only if the translation tables hold no cycle that keeps
				// failing.
				if (translatedAssemblyName != null || translatedTypeName != null) {
					if (translatedTypeName == null) {
						translatedTypeName = typeName;
					}
					if (translatedAssemblyName == null) {
						translatedAssemblyName = assemblyName;
					}
					res = Rule.CreateInstance(translatedAssemblyName, translatedTypeName);
				}
			}

			return res;
		}
		#endregion

		#region GetPropertyValue
		/// <summary>
		/// Returns a specified property value of a type instance.
		/// </summary>
		/// <param name="instance">The instance.</param>
		/// <param name="propertyName">Name of the property.</param>
		private static object GetPropertyValue(object instance, string propertyName) {
			// Indexed form "name[key]": the part before "[" is resolved first, then its "Item"
			// indexer is called with the key, e.g. "Items[2]" calls Items[2] with an int and
			// "Map[a]" calls Map["a"].
			if (propertyName.EndsWith("]")) {
				int index = propertyName.IndexOf("[");
				if (index == -1) {
					return null;
				}

				string itemRef = propertyName.Substring(0, index);
				object item = GetPropertyValue(instance, itemRef);
				if (item == null) {
					return null;
				}

				PropertyInfo getter = item.GetType().GetProperty("Item",
					 BindingFlags.Instance | BindingFlags.Public | BindingFlags
						  .NonPublic | BindingFlags.GetProperty);
				if (getter == null) {
					return null;
				}

				// The length minus the "[" position minus 2 drops both brackets; for "Items[2]"
				// the index is 5, so it takes 1 character starting at 6, which is "2".
				string key = propertyName.Substring(index + 1, propertyName.Length - index - 2);
				object[] arg = new object[1];

				if (s_rgxNumber.IsMatch(key)) {
					arg[0] = int.Parse(key);
					return getter.GetValue(item, arg);
				}

				arg[0] = key;
				return getter.GetValue(item, arg);
			} else {
				// Non-public properties are found too, so macros can reach internal members of the
				// arguments object.
				PropertyInfo getter = instance.GetType().GetProperty(propertyName,
					 BindingFlags.Instance | BindingFlags.Public | BindingFlags
						  .NonPublic | BindingFlags.GetProperty);
				if (getter == null) {
					return null;
				}

				return getter.GetValue(instance, null);
			}
		}
		#endregion

		#region GetExpressionText
		/// <summary>
		/// Returns a text configured via a template expression.
		/// </summary>
		/// <param name="instance">An instance of <see cref="Rule"/> for a call-back.</param>
		/// <param name="args">The rule arguments.</param>
		/// <param name="expression">The expression.</param>
		private static string GetExpressionText(Rule instance, RuleArgs args, string
			 expression) {
			return GetRawExpressionText(instance, args, expression);
		}
		#endregion

		#region GetRawExpressionText
		/// <summary>
		/// Contains the chars that are trimmed when testing an expression item.
		/// </summary>
		private static readonly char[] _ExpressionTrimChars = new char[] { '$', '(', ')', ' ', '\t', '\r', '\n' };

		/// <summary>
		/// Returns a text configured via a template expression.
		/// </summary>
		/// <param name="instance">An instance of <see cref="Rule"/> for a call-back.</param>
		/// <param name="args">The <b>RuleArgs</b>.</param>
		/// <param name="expression">The expression.</param>
		private static string GetRawExpressionText(Rule instance, RuleArgs args, string expression) {
			// The trim drops "$", parentheses and whitespace, and the match ignores case, so
			// "$(End)" and "end" both give the end marker.
			switch (expression.Trim(_ExpressionTrimChars).ToLower()) {
				case "end": {
						return EndMarkerText;
					}
				case "true": {
						return args.Configuration.Options.TrueAsText;
					}
				case "false": {
						return args.Configuration.Options.FalseAsText;
					}
				case "null": {
						return args.Configuration.Options.NullAsText;
					}
				case "rule": {
						if (instance != null) {
							return instance.RuleDisplayText;
						}
						return string.Empty;
					}
			}

			string exp = expression.Trim(_ExpressionTrimChars);
			// A length above 2 means "%%" is not treated as an empty variable name; "%USERNAME%"
			// reads the variable USERNAME, and an unset variable gives an empty string.
			if (exp.Length > 2 && exp.StartsWith("%") && exp.EndsWith("%")) {
				// environment variable
				string strVarName = exp.Substring(1, exp.Length - 2);
				try {
					string strVarVal = Environment.GetEnvironmentVariable(strVarName);
					return strVarVal ?? string.Empty;
				} catch {
					return "[ERROR: no permission to access environment variable \""
						 + strVarName + "\"]";
				}
			}

			// else fall through
			string[] parts = exp.Split('.');
			object val = args;
			foreach (string part in parts) {
				val = GetPropertyValue(val, part);
				if (val == null) {
					break;
				}
			}
			if (val == null) {
				return string.Format("[ERROR: invalid expression {0}]", exp);
			}
			// Values that are not strings are reported instead of converted, so macros must point
			// to string properties.
			string strRes = val as string;
			if (strRes == null) {
				return
					 string.Format("[ERROR: expression {0} does not return a string]",
					 exp);
			}
			return strRes;
		}
		#endregion

		#region ScanForSettings
		/// <summary>
		/// Returns a settings collection which contains the settings defined in this rule type.
		/// </summary>
		/// <remarks>
		/// <para>This method uses reflection to find public properties that have
		/// a <see cref="SettingAttribute"/>; these properties are then added
		/// as settings to the returned collection.</para>
		/// </remarks>
		private SettingDictionary ScanForSettings() {
			SettingDictionary dic = new SettingDictionary();

			PropertyInfo[] properties = this.GetType().GetProperties(
				 BindingFlags.Instance | BindingFlags.Public);

			// Inherited attributes count, so a setting declared on a base property is picked up in
			// derived rules too.
			foreach (PropertyInfo info in properties) {
				SettingAttribute[] attrs
					= (SettingAttribute[])info.GetCustomAttributes(typeof(SettingAttribute), true);
				if (attrs.Length > 0) {
					SettingAttribute attr = attrs[0];

					Setting setting = new Setting(info.Name, this, info);
					setting.DisplayText = attr.DisplayText;
					setting.Index = attr.Index;
					setting.IsTrigger = attr.IsTrigger;

					dic.Add(setting);

					DescriptionAttribute[] descs
						= (DescriptionAttribute[])info.GetCustomAttributes(
						typeof(DescriptionAttribute), true);
					if (descs.Length > 0) {
						setting.Description = descs[0].Description;
					}

					CategoryAttribute[] cats
						= (CategoryAttribute[])info.GetCustomAttributes(
						typeof(CategoryAttribute), true);
					if (cats.Length > 0) {
						setting.Category = cats[0].Category;
					} else {
						setting.Category = "Settings";
					}

					EditorAttribute[] edits
						= (EditorAttribute[])info.GetCustomAttributes(
						typeof(EditorAttribute), true);
					// A trigger setting must name an editor; this check runs the first time
					// Settings is read, so a bad rule type fails there rather than when it is
					// created.
					if (edits.Length > 0) {
						setting.EditorTypeName = edits[0].EditorTypeName;
					} else if (setting.IsTrigger) {
						throw new RuleDefinitionException(this.GetType(),
						  "Trigger setting " + setting.Name + " has no specified Editor.");
					}

					ValidatorAttribute[] valis
						= (ValidatorAttribute[])info.GetCustomAttributes(
						typeof(ValidatorAttribute), true);
					if (valis.Length > 0) {
						setting.ValidatorTypeName = valis[0].ValidatorTypeName;
					}
				}
			}
			return dic;
		}
		#endregion

		#region Instance Members
		/// <summary>
		/// Returns a text using the rule's text options.
		/// </summary>
		/// <param name="instance">An instance of <see cref="Rule"/> for a call-back.</param>
		/// <param name="args">The rule arguments.</param>
		/// <param name="templateText">The template text with macros.</param>
		public static string GetText(Rule instance, RuleArgs args, string
			 templateText) {
			StringBuilder sb = new StringBuilder();
			int currentIndex = 0;
			int matchStartIndex;

			// Macros do not nest: the first ")" after "$(" ends the macro, and an unclosed "$("
			// together with all text after it is copied through unchanged.
			while ((matchStartIndex = templateText.IndexOf("$(", currentIndex)) != -1) {
				int matchEndIndex = templateText.IndexOf(")", matchStartIndex + 2);

				if (matchEndIndex == -1) {
					break;
				}

				sb.Append(templateText.Substring(currentIndex, matchStartIndex - currentIndex));
				currentIndex = matchEndIndex + 1;

				// The length removes "$(" and ")"; for "$(end)" at index 0 the end is 6, so the
				// length is 6 - 0 - 3 = 3, which gives "end".
				string innerText = templateText.Substring(matchStartIndex + 2, currentIndex
					 - matchStartIndex - 3);
				// "newLine" and "blankLine" are matched exactly and with case, before any
				// trimming; every other macro goes through expression evaluation.
				if (innerText == "newLine") {
					sb.Append(Environment.NewLine);
				} else if (innerText == "blankLine") {
					sb.Append(Environment.NewLine + Environment.NewLine);
				} else {
					sb.Append(GetExpressionText(instance, args, innerText));
				}
			}

			sb.Append(templateText.Substring(currentIndex));

			return sb.ToString();
		}

		/// <summary>
		/// Called when a rule reads its serialized data.
		/// </summary>
		/// <remarks>
		/// <para>Inheriting types that do serialization themselves
		/// must handle this method and clear their serialized members.</para>
		/// </remarks>
		/// <seealso cref="Read">Read</seealso>
		protected virtual void OnClear() {
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the type of the arguments this rule works with.
		/// </summary>
		public abstract Type RuleArgsType {
			get;
		}

		/// <summary>
		/// Gets the tags generated or changed by execution of the rule.
		/// </summary>
		protected StringCollection GeneratedTags {
			get {
				return this.m_colGeneratedTags;
			}
		}

		/// <summary>
		/// The configuration to which this rule belongs.
		/// </summary>
		protected internal RuleConfiguration Configuration {
			get {
				return this.m_objConfiguration;
			}
			set {
				this.m_objConfiguration = value;
			}
		}

		/// <summary>
		/// Gets a new rule instance created from an <see cref="XmlReader"/> positioned on a Rule element.
		/// </summary>
		public static Rule CreateInstance(XmlReader xmlReader) {
			// The reader must be on a Rule start tag. If no rule is created, the element is
			// skipped so the caller's reader stays in step.
			if (!xmlReader.IsStartElement("Rule")) {
				throw new InvalidTagException("Rule", xmlReader.Name);
			}

			string assemblyName = xmlReader.GetAttribute("assembly");

			if (assemblyName != null && assemblyName.Length == 0) {
				assemblyName = null;
			}

			// treat the standard rules assembly as default
			if (assemblyName == "TalreLio.GhostDoc.Rules") {
				assemblyName = null;
			}

			string typeName = xmlReader.GetAttribute("type");
			if (typeName == null || typeName.Length == 0) {
				throw new MissingAttributeException("type", "Rule");
			}

			Rule res = CreateInstance(assemblyName, typeName);

			if (res != null) {
				res.Read(xmlReader);
			} else {
				xmlReader.Skip();
			}
			return res;
		}

		/// <summary>
		/// Returns the settings of this rule.
		/// </summary>
		/// <remarks>
		/// <para>The settings are lazily retrieved via <see cref="ScanForSettings"/>.</para>
		/// </remarks>
		public SettingDictionary Settings {
			get {
				// The scan runs once per instance; settings added to the type later are not seen
				// by an instance that has already scanned.
				if (this.p_dicSettings == null) {
					this.p_dicSettings = this.ScanForSettings();
				}
				return this.p_dicSettings;
			}
		}

		private SettingDictionary p_dicSettings;

		/// <summary>
		/// Gets or sets whether the rule is checked in the rule tree; a new rule is.
		/// </summary>
		public bool Enabled { get; set; } = true;

		/// <summary>
		/// The T4 template set for this rule; null when none was set.
		/// </summary>
		protected string m_strT4Template;

		/// <summary>
		/// Gets or sets the T4 template that generates the text of this rule; while none was set,
		/// the rule's default template.
		/// </summary>
		public virtual string T4Template {
			get {
				return this.m_strT4Template ?? this.DefaultT4Template;
			}
			set {
				this.m_strT4Template = value;
			}
		}

		/// <summary>
		/// Gets the T4 template the rule uses when none was set.
		/// </summary>
		public virtual string DefaultT4Template {
			get {
				// The template shipped for the rule's category, e.g. "TalreLio.GhostDoc.T4.Method.tt";
				// an empty string when the rule's assembly has none.
				return GetResourceString(string.Format("TalreLio.GhostDoc.T4.{0}.tt", this.Category));
			}
		}

		/// <summary>
		/// Returns the name of the rule, which is the name of its type.
		/// </summary>
		public string Name {
			get {
				return this.ToString();
			}
		}

		/// <summary>
		/// Returns the name of the rule icon.
		/// </summary>
		public string IconName {
			get {
				return this.m_strIcon;
			}
		}

		/// <summary>
		/// The unique identifier of this rule type.
		/// </summary>
		public Guid ID {
			get {
				return this.m_objID;
			}
			protected set {
				this.m_objID = value;
			}
		}

		/// <summary>
		/// Gets or sets the timestamp that is used to detect changes in the rule configuration.
		/// </summary>
		/// <remarks>
		/// The timestamp is automatically and transparently updated by the <see cref="Rule"/> class.
		/// Clients can safely inspect the value or use it for synchronization operations.
		/// </remarks>
		public long Timestamp {
			get {
				return this.m_nTimestamp;
			}
			set {
				this.m_nTimestamp = value;
			}
		}

		/// <summary>
		/// Returns the category of this <see cref="Rule"/>.
		/// </summary>
		public RuleCategory Category {
			get {
				return this.m_eCategory;
			}
		}

		private RuleCategory m_eCategory;

		/// <summary>
		/// The name of the rule as it is shown in dialogs.
		/// </summary>
		[Setting(DisplayText = "Rule Display Name")]
		[Description("The name of the rule as it is shown in dialogs.")]
		[Validator("TalreLio.GhostDoc.NonEmptyStringSettingValidator")]
		public string RuleDisplayText {
			get {
				return this.m_strRuleDisplayText;
			}
			set {
				this.m_strRuleDisplayText = value;
			}
		}
		#endregion

		#region Clear
		/// <summary>
		/// Clears the serialized data of this rule.
		/// </summary>
		public void Clear() {
			this.OnClear();
		}
		#endregion

		#region Write
		/// <summary>
		/// Writes the rule into a specified XML writer.
		/// </summary>
		/// <param name="xmlWriter">The XML writer.</param>
		public void Write(XmlWriter xmlWriter) {
			bool anyModified = false;

			// Modified settings drop their original checksum, so once written they compare as
			// unmodified from then on.
			foreach (Setting setting in this.Settings.Values) {
				if (setting.IsModified) {
					anyModified = true;
					setting.ClearOriginalChecksum();
				}
			}

			// A rule that was never stamped, or has changed, gets the current local time in ticks;
			// a rule that has not changed keeps its stamp.
			if (this.Timestamp == 0 || anyModified) {
				this.Timestamp = DateTime.Now.Ticks;
			}

			xmlWriter.WriteStartElement("Rule");

			// attributes
			string assemblyName = this.GetType().Assembly.GetName().Name;
			if (assemblyName != _DefaultAssemblyName) {
				xmlWriter.WriteAttributeString("assembly", assemblyName);
			}
			xmlWriter.WriteAttributeString("type", this.GetType().FullName);
			xmlWriter.WriteAttributeString("id", this.m_objID.ToString());
			xmlWriter.WriteAttributeString("timestamp", this.m_nTimestamp.ToString());

			// settings
			this.Settings.Write(xmlWriter);

			xmlWriter.WriteEndElement();
		}
		#endregion

		#region Read
		/// <summary>
		/// Reads a <b>GhostDocRule</b> from the reader.
		/// </summary>
		public void Read(XmlReader xmlReader) {
			// clear rule (might be overridden in child classes)
			this.Clear();

			// An empty element is consumed and the rule is left cleared, keeping the ID and
			// timestamp it already had.
			if (xmlReader.IsEmptyElement) {
				xmlReader.Read();
				return;
			}

			if (!xmlReader.IsStartElement("Rule")) {
				throw new InvalidTagException("Rule", xmlReader.Name);
			}

			// we need access to the attributes during read, so delay
			// set assigniment to the member that stores the value
			string idValue = null;
			// A bad "id" or "timestamp" is reported as an invalid attribute value. A missing id
			// keeps the ID from the type, while a missing timestamp resets it to 0.
			try {
				idValue = xmlReader.GetAttribute("id");
				if (idValue != null && idValue.Length != 0) {
					this.m_objID = new Guid(idValue);
				}
			} catch
			{
				throw new InvalidAttributeValueException("id", idValue);
			}

			string timeStampValue = null;
			try {
				timeStampValue = xmlReader.GetAttribute("timestamp");
				if (timeStampValue != null && timeStampValue.Length != 0) {
					this.m_nTimestamp = long.Parse(timeStampValue);
				} else {
					this.m_nTimestamp = 0;
				}
			} catch
			{
				throw new InvalidAttributeValueException("timestamp", timeStampValue);
			}

			// read children
			bool bReadContents = xmlReader.Read();
			while (bReadContents) {
				// The loop stops on the first node named "Rule", which should be this element's
				// end tag; a nested Rule element would end the loop too soon.
				switch (xmlReader.Name) {
					case "Settings": {
							this.Settings.Read(xmlReader);
							break;
						}
					case "Rule": {
							// reached end tag
							bReadContents = false;
							xmlReader.ReadEndElement();
							break;
						}
					default: {
							bReadContents &= xmlReader.Read();
							break;
						}
				}
			}
		}
		#endregion

		#region CopySettingsFrom
		/// <summary>
		/// Copies the settings from another rule.
		/// </summary>
		/// <param name="rule">The <see cref="Rule"/> from which the settings are copied.</param>
		public void CopySettingsFrom(Rule rule) {
			this.Settings.CopyFrom(rule.Settings);
			// The timestamp is copied too, so the copy does not count as changed when it is next
			// written.
			this.Timestamp = rule.Timestamp;
		}
		#endregion

		#region Overrides
		/// <summary>
		/// Returns the value of <see cref="Name"/>.
		/// </summary>
		public override string ToString() {
			return this.GetType().Name;
		}

		public override bool Equals(object obj) {
			if (obj == null) {
				return false;
			}

			// Rules are equal only when they have the same concrete type, the same ID and equal
			// values for each of this rule's settings.
			if (!this.GetType().Equals(obj.GetType())) {
				return false;
			}

			Rule rule = (Rule)obj;
			if (!rule.ID.Equals(this.ID)) {
				return false;
			}

			foreach (Setting setting in this.Settings.Values) {
				if (!setting.Equals(rule.Settings[setting.Name])) {
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Shifting left by one and then XORing depends on setting order, and older hashes move out
		/// past bit 31 as settings are added.
		/// </summary>
		public override int GetHashCode() {
			int res = 0;
			foreach (Setting setting in this.Settings.Values) {
				// rotate left by one
				res <<= 1;
				// XOR with new hash code
				res ^= setting.GetHashCode();
			}
			return res;
		}
		#endregion

		public string GetNonGeneratedTags(RuleArgs args) {
			string result = GetNonGeneratedTags(args.ExistingDocumentation);
			// Existing documentation wins; inherited documentation is used only when nothing is
			// left of the existing one after generated tags are removed.
			if (result.Length > 0) {
				if (!string.IsNullOrEmpty(result) && args.GetCodeLanguage() == CodeLanguage.TypeScript) {
					try {
						// when typescript format the output
						StringBuilder sb = new StringBuilder();
						XmlDocument doc = new XmlDocument();
						// The result is wrapped in one root element so that several sibling tags
						// parse. If parsing fails, the unformatted XML is returned.
						doc.LoadXml(string.Format("<doc>{0}</doc>", result));
						foreach (XmlNode child in doc.DocumentElement.ChildNodes) {
							if (!string.IsNullOrEmpty(child.Name) && child.Name != "#text") {
								string ic = child.InnerXml ?? string.Empty;
								ic = ic.Replace(EndMarkerText, string.Empty);
								ic = ic.Replace(InnerEndMarkerText, string.Empty);
								ic = ic.Replace(TabMarkerText, string.Empty);
								// Each top-level element becomes one " * @tag content" line, and
								// text between elements is dropped.
								sb.AppendLine(string.Format(" * @{0} {1}", child.Name, ic));
							}
						}
						result = sb.ToString();
						if (!string.IsNullOrEmpty(result) && result.EndsWith(Environment.NewLine)) {
							// remove last new line
							result = result.Substring(0, result.Length - Environment.NewLine.Length);
						}
					} catch (Exception) {
					}
				}
				return result;
			} else {
				result = GetNonGeneratedTags(args.InheritedDocumentation);
				if (result.Length > 0) {
					if (args.GetCodeLanguage() == CodeLanguage.TypeScript) {
						try {
							// when typescript format the output
							StringBuilder sb = new StringBuilder();
							XmlDocument doc = new XmlDocument();
							doc.LoadXml(string.Format("<doc>{0}</doc>", result));
							foreach (XmlNode child in doc.DocumentElement.ChildNodes) {
								if (!string.IsNullOrEmpty(child.Name) && child.Name != "#text") {
									sb.AppendLine(string.Format(" * @{0} {1}", child.Name, child.InnerXml ?? string.Empty));
								}
							}
							result = sb.ToString();
							if (!string.IsNullOrEmpty(result) && result.EndsWith(Environment.NewLine)) {
								// remove last new line
								result = result.Substring(0, result.Length - Environment.NewLine.Length);
							}
						} catch (Exception) {
						}
					}
					return result;
				}
			}
			return string.Empty;
		}

		private string GetNonGeneratedTags(XmlDocument xml) {
			string res = String.Empty;
			if (xml != null) {
				// remove XML from the source that has been generated by this Rule
				// and get the rest
				XmlDocument documentCopy = new XmlDocument();
				documentCopy.PreserveWhitespace = true;
				// The work is done on a copy so that removing nodes does not change the caller's
				// document; whitespace is kept so the inner XML keeps its layout.
				documentCopy.LoadXml(xml.OuterXml);

				XmlNode nodeToRemove;

				foreach (string tag in m_colGeneratedTags) {
					// SelectSingleNode is called again after each removal, because removing nodes
					// while enumerating a node list would be unsafe.
					while ((nodeToRemove
						= documentCopy.DocumentElement.SelectSingleNode(tag)) != null) {
						documentCopy.DocumentElement.RemoveChild(nodeToRemove);
					}
				}

				while ((nodeToRemove
					= documentCopy.DocumentElement.SelectSingleNode("filterpriority")) != null) {
					documentCopy.DocumentElement.RemoveChild(nodeToRemove);
				}

				foreach (XmlElement tag in documentCopy.DocumentElement.SelectNodes("*")) {
					XmlNodeList paras = tag.SelectNodes("para");
					// A single para that is the only content of its tag is unwrapped, so that
					// "<summary><para>x</para></summary>" becomes "<summary>x</summary>".
					if (paras.Count == 1) {
						string outerTag = tag.InnerXml;
						XmlElement para = (XmlElement)paras[0];
						string paraText = para.OuterXml;
						int paraPos = outerTag.IndexOf(paraText);
						if (paraPos != -1) {
							// remove excess whitespace before and after para
							string beforeText = TextHelper.RemoveExcessWhitespace(outerTag.Substring(0, paraPos));
							string afterText = TextHelper.RemoveExcessWhitespace(outerTag.Substring(paraPos + paraText.Length));

							if (beforeText.Length == 0 && afterText.Length == 0) {
								// remove para tag
								string innerTag = TextHelper.RemoveExcessWhitespace(para.InnerXml);
								tag.InnerXml = TextHelper.SurroundWithLinefeedsForLongTexts(innerTag);
							}
						}
					}
				}

				res = TextHelper.RemoveExcessWhitespace(documentCopy.DocumentElement.InnerXml);
			}
			return res;
		}
	}

	/// <summary>
	/// Defines the category of a rule.
	/// </summary>
	/// <seealso cref="Rule.Category"/>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public sealed class RuleCategoryAttribute : Attribute {
		private readonly RuleCategory m_eRuleCategory;

		/// <summary>
		/// Gets the <see cref="RuleCategory"/>.
		/// </summary>
		public RuleCategory RuleCategory {
			get {
				return this.m_eRuleCategory;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RuleCategoryAttribute"/> class.
		/// </summary>
		/// <param name="ruleCategory">The rule category.</param>
		public RuleCategoryAttribute(RuleCategory ruleCategory) {
			this.m_eRuleCategory = ruleCategory;
		}
	}
}
