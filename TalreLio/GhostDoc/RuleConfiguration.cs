using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;
	using System.Xml;
	using System.Linq;

	using CoreServices = TalreLio.Core.Services;
	using CoreConstants = TalreLio.Core.Constants;
	using UnhandledExceptionManager = TalreLio.Core.ExceptionHandling.UnhandledExceptionManager;


	/// <summary>
	/// This class represents GhostDoc configuration. 
	/// </summary>
	public class RuleConfiguration
	{
		#region constants

		/// <summary>
		/// A first configuration format version.
		/// </summary>
		private static readonly System.Version FirstVersion = new System.Version(1, 0);

		/// <summary>
		/// A latest configuration format version.
		/// </summary>
		private static readonly System.Version NativeVersion = new System.Version(1, 9);

		/// <summary>
		/// Invalid tag message
		/// </summary>
		private const string InvalidTagMessage =
			"You are attempting to import GhostDoc configuration into GhostDoc Pro.\n" +
			"Please note that only settings will be imported but not the rule customizations.\n\n" +
			"Do you want to proceed?";

		#endregion

		#region private fields

		/// <summary>
		/// Rule configuration format version model.
		/// </summary>
		private System.Version m_objFormatVersion;

		/// <summary>
		/// Custom acronyms model.
		/// </summary>
		private Acronyms m_objAcronyms;

		/// <summary>
		/// Custom abbreviations model.
		/// </summary>
		private Abbreviations m_objAbbreviations;

		/// <summary>
		/// Summary overrides model.
		/// </summary>
		private SummaryOverrides m_objSummaryOverrides;

		/// <summary>
		/// Options model.
		/// </summary>
		private Options m_objOptions;

		/// <summary>
		/// Namespace rules node model.
		/// </summary>
		private NamespaceRuleCollection m_colNamespaceRules;

		/// <summary>
		/// Class rules node model.
		/// </summary>
		private ClassRuleCollection m_colClassRules;

		/// <summary>
		/// Constructor rules node model.
		/// </summary>
		private ConstructorRuleCollection m_colConstructorRules;

		/// <summary>
		/// Field rules node model.
		/// </summary>
		private FieldRuleCollection m_colFieldRules;

		/// <summary>
		/// Event rules node model.
		/// </summary>
		private EventRuleCollection m_colEventRules;

		/// <summary>
		/// Indexer rules node model.
		/// </summary>
		private IndexerRuleCollection m_colIndexerRules;

		/// <summary>
		/// Interface rules node model.
		/// </summary>
		private InterfaceRuleCollection m_colInterfaceRules;

		/// <summary>
		/// Method rules node model.
		/// </summary>
		private MethodRuleCollection m_colMethodRules;

		/// <summary>
		/// Parameter rules node model.
		/// </summary>
		private ParameterRuleCollection m_colParameterRules;

		/// <summary>
		/// Property rules node model.
		/// </summary>
		private PropertyRuleCollection m_colPropertyRules;

		/// <summary>
		/// Struct rules node model.
		/// </summary>
		private StructRuleCollection m_colStructRules;

		/// <summary>
		/// Enum rules node model.
		/// </summary>
		private EnumRuleCollection m_colEnumRules;

		/// <summary>
		/// Delegate rules node model.
		/// </summary>
		private DelegateRuleCollection m_colDelegateRules;

		/// <summary>
		/// JavaScript variable rules node model.
		/// </summary>
		private JavaScriptVariableRuleCollection m_colJavascriptVarialbeRules;

		/// <summary>
		/// JavaScript function rules node model.
		/// </summary>
		private JavaScriptFunctionRuleCollection m_colJavascriptFunctionRules;

		/// <summary>
		/// TypeScript class rules node model.
		/// </summary>
		private TypeScriptClassRuleCollection m_colTypeScriptClassRules;

		/// <summary>
		/// TypeScript interface rules node model.
		/// </summary>
		private TypeScriptInterfaceRuleCollection m_colTypeScriptInterfaceRules;

		/// <summary>
		/// TypeScript enum rules node model.
		/// </summary>
		private TypeScriptEnumRuleCollection m_colTypeScriptEnumRules;

		/// <summary>
		/// TypeScript constructor rules node model.
		/// </summary>
		private TypeScriptConstructorRuleCollection m_colTypeScriptConstructorRules;

		/// <summary>
		/// TypeScript property rules node model.
		/// </summary>
		private TypeScriptPropertyRuleCollection m_colTypeScriptPropertyRules;

		/// <summary>
		/// TypeScript indexer rules node model.
		/// </summary>
		private TypeScriptIndexerRuleCollection m_colTypeScriptIndexerRules;

		/// <summary>
		/// TypeScript method rules node model.
		/// </summary>
		private TypeScriptMethodRuleCollection m_colTypeScriptMethodRules;

		/// <summary>
		/// TypeScript class member variable rules node model.
		/// </summary>
		private TypeScriptMemberVariableRuleCollection m_colTypeScriptMemberVariableRules;

		/// <summary>
		/// TypeScript variable rules node model.
		/// </summary>
		private TypeScriptVariableRuleCollection m_colTypeScriptVariableRules;

		/// <summary>
		/// File rules node model.
		/// </summary>
		private FileRuleCollection m_colFileRules;

		/// <summary>
		/// 'Of the' words node model.
		/// </summary>
		private StorableStringCollection m_colOfTheWords;

		/// <summary>
		/// 'Of the' word adjectives node model.
		/// </summary>
		private StorableStringCollection m_colOfTheWordAdjectives;

		/// <summary>
		/// Words to remove from parameter description node model.
		/// </summary>
		private StorableStringCollection m_colNoTheWords;

		/// <summary>
		/// Non breaking words node model.
		/// </summary>
		private StorableStringCollection m_colNonBreakingWords;
		#endregion

		#region private methods

		/// <summary>
		/// Reads an XML configuration file.
		/// </summary>
		/// <param name="xmlReader">Xml reader.</param>
		private void Read(XmlReader xmlReader)
		{
			// Every section is parsed into fresh temporary objects first. If the document throws
			// partway through (bad tag, bad version, malformed XML), the live configuration has
			// not been touched yet.
			var temp_objAcronyms = new Acronyms();
			var temp_objAbbreviations = new Abbreviations();
			var temp_objSummaryOverrides = new SummaryOverrides();
			var temp_objOptions = new Options();
			var temp_colNamespaceRules = new NamespaceRuleCollection(this);
			var temp_colClassRules = new ClassRuleCollection(this);
			var temp_colConstructorRules = new ConstructorRuleCollection(this);
			var temp_colFieldRules = new FieldRuleCollection(this);
			var temp_colEventRules = new EventRuleCollection(this);
			var temp_colIndexerRules = new IndexerRuleCollection(this);
			var temp_colInterfaceRules = new InterfaceRuleCollection(this);
			var temp_colMethodRules = new MethodRuleCollection(this);
			var temp_colParameterRules = new ParameterRuleCollection(this);
			var temp_colPropertyRules = new PropertyRuleCollection(this);
			var temp_colStructRules = new StructRuleCollection(this);
			var temp_colEnumRules = new EnumRuleCollection(this);
			var temp_colDelegateRules = new DelegateRuleCollection(this);
			var temp_colJavaScriptVarialbeRules = new JavaScriptVariableRuleCollection(this);
			var temp_colJavaScriptFunctionRules = new JavaScriptFunctionRuleCollection(this);
			var temp_colTypeScriptClassRules = new TypeScriptClassRuleCollection(this);
			var temp_colTypeScriptInterfaceRules = new TypeScriptInterfaceRuleCollection(this);
			var temp_colTypeScriptEnumRules = new TypeScriptEnumRuleCollection(this);
			var temp_colTypeScriptConstructorRules = new TypeScriptConstructorRuleCollection(this);
			var temp_colTypeScriptPropertyRules = new TypeScriptPropertyRuleCollection(this);
			var temp_colTypeScriptIndexerRules = new TypeScriptIndexerRuleCollection(this);
			var temp_colTypeScriptMethodRules = new TypeScriptMethodRuleCollection(this);
			var temp_colTypeScriptMemberVariableRules = new TypeScriptMemberVariableRuleCollection(this);
			var temp_colTypeScriptVariableRules = new TypeScriptVariableRuleCollection(this);
			var temp_colFileRules = new FileRuleCollection(this);
			var temp_colOfTheWords = new StorableStringCollection("OfTheWords", "Word");
			var temp_colOfTheWordAdjectives = new StorableStringCollection("OfTheWordAdjectives", "Word");
			var temp_colNoTheWords = new StorableStringCollection("NoTheWords", "Word");
			var temp_colNonBreakingWords = new StorableStringCollection("NonBreakingWords", "Word");

			// Skips the XML declaration, comments and whitespace until the reader sits on the
			// first start element. The name and attribute checks below rely on this.
			while (xmlReader.Read() && !xmlReader.IsStartElement())
			{
				// move to root element node
			}

			// check the root element tag
			var isImportIntoProAfterEE = false;
			// "GhostDoc" is the native root and is read with no question asked. Only the two other
			// edition roots trigger the prompt below.
			if (xmlReader.Name != "GhostDoc")
			{
				if (xmlReader.Name == "GhostDocPro" || xmlReader.Name == "GhostDocEE")
				{
					// The message service must be registered with the service manager before a
					// configuration from another edition is read. The cast result is used
					// directly.
					var messageService = (CoreServices.MessageService)CoreServices.ServiceManager.Services.GetService(
						typeof(CoreServices.MessageService));
					// A "yes" means only the settings sections are copied, not the rule
					// collections.
					if (messageService.AskQuestion(InvalidTagMessage, CoreConstants.ApplicationShortName))
					{
						isImportIntoProAfterEE = true;
					}
					else
					{
						// Declining aborts the whole read before any state changes, because
						// nothing has been copied yet.
						throw new InvalidTagException("GhostDoc", xmlReader.Name);
					}
				}
				else
				{
					throw new InvalidTagException("GhostDoc", xmlReader.Name);
				}
			}

			// check format version
			var formatVersionString = xmlReader.GetAttribute("formatVersion");
			// A missing or empty formatVersion attribute is treated as format 1.0, so files
			// written before versioning still load.
			if (formatVersionString == null || formatVersionString.Length == 0)
			{
				m_objFormatVersion = FirstVersion;
			}
			else
			{
				// System.Version throws on malformed text such as "abc" or "1". That aborts the
				// read with the current configuration intact.
				m_objFormatVersion = new System.Version(formatVersionString);
			}

			// Files newer than this build understands are rejected. For example, "2.0" throws,
			// while "1.9" and "1.0" are accepted.
			if (m_objFormatVersion > NativeVersion)
				throw new InvalidVersionException(m_objFormatVersion, NativeVersion);

			// read nodes
			if (!xmlReader.IsEmptyElement)
			{
				// The loop never advances the reader itself for known sections. Each section's
				// Read must consume its own element and leave the reader after it, or the loop
				// would revisit the same node forever.
				bool read = xmlReader.Read();
				while (read)
				{
					// Sections are matched by element name, so their order in the file does not
					// matter. A section that appears twice is passed to the same temporary object
					// again.
					switch (xmlReader.Name)
					{
						case "Acronyms":
							temp_objAcronyms.Read(xmlReader);
							break;

						case "Abbreviations":
							temp_objAbbreviations.Read(xmlReader);
							break;

						case "SummaryOverrides":
							temp_objSummaryOverrides.Read(xmlReader);
							break;

						case "Options":
							temp_objOptions.Read(xmlReader);
							break;

						case "Namespaces":
							temp_colNamespaceRules.Read(xmlReader);
							break;

						case "Classes":
							temp_colClassRules.Read(xmlReader);
							break;

						case "Constructors":
							temp_colConstructorRules.Read(xmlReader);
							break;

						case "Fields":
							temp_colFieldRules.Read(xmlReader);
							break;

						case "Events":
							temp_colEventRules.Read(xmlReader);
							break;

						case "Indexers":
							temp_colIndexerRules.Read(xmlReader);
							break;

						case "Interfaces":
							temp_colInterfaceRules.Read(xmlReader);
							break;

						case "Methods":
							temp_colMethodRules.Read(xmlReader);
							break;

						case "Parameters":
							temp_colParameterRules.Read(xmlReader);
							break;

						case "Properties":
							temp_colPropertyRules.Read(xmlReader);
							break;

						case "Structs":
							temp_colStructRules.Read(xmlReader);
							break;

						case "Enums":
							temp_colEnumRules.Read(xmlReader);
							break;

						case "Delegates":
							temp_colDelegateRules.Read(xmlReader);
							break;

						case "JavaScriptVariables":
							temp_colJavaScriptVarialbeRules.Read(xmlReader);
							break;

						case "JavaScriptFunctions":
							temp_colJavaScriptFunctionRules.Read(xmlReader);
							break;

						// These three TypeScript section names are the exact spellings the reader
						// expects. They must match whatever the corresponding collections write.
						case "TypScriptClasses":
							temp_colTypeScriptClassRules.Read(xmlReader);
							break;

						case "TypScriptInterfaces":
							temp_colTypeScriptInterfaceRules.Read(xmlReader);
							break;

						case "TypScriptEnums":
							temp_colTypeScriptEnumRules.Read(xmlReader);
							break;

						case "TypeScriptConstructors":
							temp_colTypeScriptConstructorRules.Read(xmlReader);
							break;

						case "TypeScriptProperties":
							temp_colTypeScriptPropertyRules.Read(xmlReader);
							break;

						case "TypeScriptIndexers":
							temp_colTypeScriptIndexerRules.Read(xmlReader);
							break;

						case "TypeScriptMethods":
							temp_colTypeScriptMethodRules.Read(xmlReader);
							break;

						case "TypeScriptMemberVariables":
							temp_colTypeScriptMemberVariableRules.Read(xmlReader);
							break;

						case "TypeScriptVariables":
							temp_colTypeScriptVariableRules.Read(xmlReader);
							break;

						case "Files":
							temp_colFileRules.Read(xmlReader);
							break;

						case "OfTheWords":
							temp_colOfTheWords.Read(xmlReader);
							break;

						case "OfTheWordAdjectives":
							temp_colOfTheWordAdjectives.Read(xmlReader);
							break;

						case "NoTheWords":
							temp_colNoTheWords.Read(xmlReader);
							break;

						case "NonBreakingWords":
							temp_colNonBreakingWords.Read(xmlReader);
							break;

						default:
							// Reaching the root's end tag, under any of the three accepted root
							// names, ends the loop. ReadEndElement consumes it.
							if (xmlReader.Name == "GhostDocEE" || xmlReader.Name == "GhostDocPro" || xmlReader.Name == "GhostDoc")
							{
								read = false;
								xmlReader.ReadEndElement();
							}
							else
							{
								// Unknown elements, text and whitespace are stepped over one node
								// at a time. Content of an unrecognised section is therefore
								// walked through node by node rather than parsed.
								read &= xmlReader.Read();
							}
							break;
					}
				}
			}

			// copy props
			Clear();
			// Settings sections are always copied, including when importing from another edition.
			temp_objAcronyms.CopyTo(m_objAcronyms);
			temp_objAbbreviations.CopyTo(m_objAbbreviations);
			temp_objSummaryOverrides.CopyTo(m_objSummaryOverrides);
			temp_objOptions.CopyTo(m_objOptions);
			temp_colOfTheWords.CopyTo(m_colOfTheWords);
			temp_colOfTheWordAdjectives.CopyTo(m_colOfTheWordAdjectives);
			temp_colNoTheWords.CopyTo(m_colNoTheWords);
			temp_colNonBreakingWords.CopyTo(m_colNonBreakingWords);

			// When the user accepted an import from another edition, the rule collections were
			// already emptied by Clear above and stay empty.
			if (!isImportIntoProAfterEE)
			{
				temp_colNamespaceRules.CopyTo(m_colNamespaceRules);
				temp_colClassRules.CopyTo(m_colClassRules);
				temp_colInterfaceRules.CopyTo(m_colInterfaceRules);
				temp_colStructRules.CopyTo(m_colStructRules);
				temp_colEnumRules.CopyTo(m_colEnumRules);
				temp_colDelegateRules.CopyTo(m_colDelegateRules);
				temp_colConstructorRules.CopyTo(m_colConstructorRules);
				temp_colFieldRules.CopyTo(m_colFieldRules);
				temp_colEventRules.CopyTo(m_colEventRules);
				temp_colIndexerRules.CopyTo(m_colIndexerRules);
				temp_colMethodRules.CopyTo(m_colMethodRules);
				temp_colParameterRules.CopyTo(m_colParameterRules);
				temp_colPropertyRules.CopyTo(m_colPropertyRules);
				temp_colJavaScriptVarialbeRules.CopyTo(m_colJavascriptVarialbeRules);
				temp_colJavaScriptFunctionRules.CopyTo(m_colJavascriptFunctionRules);
				temp_colTypeScriptClassRules.CopyTo(m_colTypeScriptClassRules);
				temp_colTypeScriptInterfaceRules.CopyTo(m_colTypeScriptInterfaceRules);
				temp_colTypeScriptEnumRules.CopyTo(m_colTypeScriptEnumRules);
				temp_colTypeScriptConstructorRules.CopyTo(m_colTypeScriptConstructorRules);
				temp_colTypeScriptPropertyRules.CopyTo(m_colTypeScriptPropertyRules);
				temp_colTypeScriptIndexerRules.CopyTo(m_colTypeScriptIndexerRules);
				temp_colTypeScriptMethodRules.CopyTo(m_colTypeScriptMethodRules);
				temp_colTypeScriptMemberVariableRules.CopyTo(m_colTypeScriptMemberVariableRules);
				temp_colTypeScriptVariableRules.CopyTo(m_colTypeScriptVariableRules);
				temp_colFileRules.CopyTo(m_colFileRules);
			}
		}

		/// <summary>
		/// Writes XML configuration file.
		/// </summary>
		/// <param name="xmlWriter">Xml writer.</param>
		private void Write(XmlTextWriter xmlWriter)
		{
			// Tab indentation, one per level, gives a stable layout for the saved file and for
			// text comparisons.
			xmlWriter.IndentChar = '\t';
			xmlWriter.Formatting = Formatting.Indented;
			xmlWriter.Indentation = 1;

			// write xml declaration
			xmlWriter.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-16\"");

			// start root element
			xmlWriter.WriteStartElement("GhostDoc");

			// write native format version
			xmlWriter.WriteAttributeString("formatVersion", NativeVersion.ToString());
			// Whatever version was loaded, the output is written in the native format, so the
			// in-memory version is updated to match.
			m_objFormatVersion = NativeVersion;

			// write configuraiton nodes
			m_objAcronyms.Write(xmlWriter);
			m_objAbbreviations.Write(xmlWriter);
			m_objSummaryOverrides.Write(xmlWriter);
			m_objOptions.Write(xmlWriter);
			m_colNamespaceRules.Write(xmlWriter);
			m_colClassRules.Write(xmlWriter);
			m_colInterfaceRules.Write(xmlWriter);
			m_colStructRules.Write(xmlWriter);
			m_colEnumRules.Write(xmlWriter);
			m_colDelegateRules.Write(xmlWriter);
			m_colConstructorRules.Write(xmlWriter);
			m_colFieldRules.Write(xmlWriter);
			m_colEventRules.Write(xmlWriter);
			m_colIndexerRules.Write(xmlWriter);
			m_colMethodRules.Write(xmlWriter);
			m_colPropertyRules.Write(xmlWriter);
			m_colParameterRules.Write(xmlWriter);
			m_colJavascriptVarialbeRules.Write(xmlWriter);
			m_colJavascriptFunctionRules.Write(xmlWriter);
			m_colTypeScriptClassRules.Write(xmlWriter);
			m_colTypeScriptInterfaceRules.Write(xmlWriter);
			m_colTypeScriptEnumRules.Write(xmlWriter);
			m_colTypeScriptConstructorRules.Write(xmlWriter);
			m_colTypeScriptPropertyRules.Write(xmlWriter);
			m_colTypeScriptIndexerRules.Write(xmlWriter);
			m_colTypeScriptMethodRules.Write(xmlWriter);
			m_colTypeScriptMemberVariableRules.Write(xmlWriter);
			m_colTypeScriptVariableRules.Write(xmlWriter);
			m_colFileRules.Write(xmlWriter);
			m_colOfTheWords.Write(xmlWriter);
			m_colOfTheWordAdjectives.Write(xmlWriter);
			m_colNoTheWords.Write(xmlWriter);
			m_colNonBreakingWords.Write(xmlWriter);

			// end root element
			xmlWriter.WriteEndElement();
		}

		#endregion

		#region public properties

		/// <summary>
		/// Stamps the configuration with the format version this build writes (as Save does).
		/// </summary>
		public void ApplyCurrentFileContentVersion()
		{
			m_objFormatVersion = NativeVersion;
		}

		/// <summary>
		/// Gets rule configuration format version.
		/// </summary>
		public System.Version FormatVersion
		{
			get { return m_objFormatVersion; }
		}

		/// <summary>
		/// Gets acronyms node model.
		/// </summary>
		public Acronyms Acronyms
		{
			get { return m_objAcronyms; }
		}

		/// <summary>
		/// Gets abbreviations node model.
		/// </summary>
		public Abbreviations Abbreviations
		{
			get { return m_objAbbreviations; }
		}

		/// <summary>
		/// Gets summary overrides node model.
		/// </summary>
		public SummaryOverrides SummaryOverrides
		{
			get { return m_objSummaryOverrides; }
		}

		/// <summary>
		/// Gets options node model.
		/// </summary>
		public Options Options
		{
			get { return m_objOptions; }
		}

		/// <summary>
		/// Gets namespace rules node model.
		/// </summary>
		public NamespaceRuleCollection NamespaceRules
		{
			get { return m_colNamespaceRules; }
		}

		/// <summary>
		/// Gets class rules node model.
		/// </summary>
		public ClassRuleCollection ClassRules
		{
			get { return m_colClassRules; }
		}

		/// <summary>
		/// Gets constructor rules node model.
		/// </summary>
		public ConstructorRuleCollection ConstructorRules
		{
			get { return m_colConstructorRules; }
		}

		/// <summary>
		/// Gets field rules node model.
		/// </summary>
		public FieldRuleCollection FieldRules
		{
			get { return m_colFieldRules; }
		}

		/// <summary>
		/// Gets JavaScript variable rules node model.
		/// </summary>
		public JavaScriptVariableRuleCollection JavaScriptVarialbeRules
		{
			get { return m_colJavascriptVarialbeRules; }
		}

		/// <summary>
		/// Gets JavaScript function rules node model.
		/// </summary>
		public JavaScriptFunctionRuleCollection JavaScriptFunctionRules
		{
			get { return m_colJavascriptFunctionRules; }
		}

		/// <summary>
		/// Gets TypeScript class rules node model.
		/// </summary>
		public TypeScriptClassRuleCollection TypeScriptClassRules
		{
			get { return m_colTypeScriptClassRules; }
		}

		/// <summary>
		/// Gets TypeScript interface rules node model.
		/// </summary>
		public TypeScriptInterfaceRuleCollection TypeScriptInterfaceRules
		{
			get { return m_colTypeScriptInterfaceRules; }
		}

		/// <summary>
		/// Gets TypeScript enum rules node model.
		/// </summary>
		public TypeScriptEnumRuleCollection TypeScriptEnumRules
		{
			get { return m_colTypeScriptEnumRules; }
		}

		/// <summary>
		/// Gets TypeScript constructor rules node model.
		/// </summary>
		public TypeScriptConstructorRuleCollection TypeScriptConstructorRules
		{
			get { return m_colTypeScriptConstructorRules; }
		}

		/// <summary>
		/// Gets TypeScript property rules node model.
		/// </summary>
		public TypeScriptPropertyRuleCollection TypeScriptPropertyRules
		{
			get { return m_colTypeScriptPropertyRules; }
		}

		/// <summary>
		/// Gets TypeScript indexer rules node model.
		/// </summary>
		public TypeScriptIndexerRuleCollection TypeScriptIndexerRules
		{
			get { return m_colTypeScriptIndexerRules; }
		}

		/// <summary>
		/// Gets TypeScript method rules node model.
		/// </summary>
		public TypeScriptMethodRuleCollection TypeScriptMethodRules
		{
			get { return m_colTypeScriptMethodRules; }
		}

		/// <summary>
		/// Gets TypeScript class member variable rules node model.
		/// </summary>
		public TypeScriptMemberVariableRuleCollection TypeScriptMemberVariableRules
		{
			get { return m_colTypeScriptMemberVariableRules; }
		}

		/// <summary>
		/// Gets TypeScript variable rules node model.
		/// </summary>
		public TypeScriptVariableRuleCollection TypeScriptVariableRules
		{
			get { return m_colTypeScriptVariableRules; }
		}

		/// <summary>
		/// Gets file rules node model.
		/// </summary>
		public FileRuleCollection FileRules
		{
			get { return m_colFileRules; }
		}

		/// <summary>
		/// Gets event rules node model.
		/// </summary>
		public EventRuleCollection EventRules
		{
			get { return m_colEventRules; }
		}

		/// <summary>
		/// Gets indexer rules node model.
		/// </summary>
		public IndexerRuleCollection IndexerRules
		{
			get { return m_colIndexerRules; }
		}

		/// <summary>
		/// Gets interface rules node model.
		/// </summary>
		public InterfaceRuleCollection InterfaceRules
		{
			get { return m_colInterfaceRules; }
		}

		/// <summary>
		/// Gets method rules node model.
		/// </summary>
		public MethodRuleCollection MethodRules
		{
			get { return m_colMethodRules; }
		}

		/// <summary>
		/// Gets parameter rules node model.
		/// </summary>
		public ParameterRuleCollection ParameterRules
		{
			get { return m_colParameterRules; }
		}

		/// <summary>
		/// Gets property rules node model.
		/// </summary>
		public PropertyRuleCollection PropertyRules
		{
			get { return m_colPropertyRules; }
		}

		/// <summary>
		/// Gets struct rules node model.
		/// </summary>
		public StructRuleCollection StructRules
		{
			get { return m_colStructRules; }
		}

		/// <summary>
		/// Gets delegate rules node model.
		/// </summary>
		public DelegateRuleCollection DelegateRules
		{
			get { return m_colDelegateRules; }
		}

		/// <summary>
		/// Gets enum rules node model.
		/// </summary>
		public EnumRuleCollection EnumRules
		{
			get { return m_colEnumRules; }
		}

		/// <summary>
		/// Gets 'of the' words node model.
		/// </summary>
		public StorableStringCollection OfTheWords
		{
			get { return m_colOfTheWords; }
		}

		/// <summary>
		/// Gets 'of the' word adjectives node model.
		/// </summary>
		public StorableStringCollection OfTheWordAdjectives
		{
			get { return m_colOfTheWordAdjectives; }
		}

		/// <summary>
		/// Gets words to remove from parameter description node model.
		/// </summary>
		public StorableStringCollection NoTheWords
		{
			get { return m_colNoTheWords; }
		}

		/// <summary>
		/// Gets non breaking words node model.
		/// </summary>
		public StorableStringCollection NonBreakingWords
		{
			get { return m_colNonBreakingWords; }
		}

		#endregion

		#region public methods

		/// <summary>
		/// Loads configuration from a XML file.
		/// </summary>
		/// <param name="filename">Configuration filename.</param>
		public void Load(string filename)
		{
			// Logs the path before opening it. A missing file makes the FileStream throw to the
			// caller.
			Logging.WriteWarning("RuleConfiguration-> loading configuration from \"" + filename + "\"");

			var rdrCommentConfiguration = string.Empty;
			using (var fsCommentConfiguration = 
				new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				// The file is decoded as UTF-16, the same encoding Save uses.
				using (var stmrCommentConfiguration = new StreamReader(fsCommentConfiguration, Encoding.Unicode))
				{
					rdrCommentConfiguration = stmrCommentConfiguration.ReadToEnd();
				}
			}

			// An empty file leaves the current configuration unchanged instead of failing.
			if (!string.IsNullOrEmpty(rdrCommentConfiguration))
			{
				using (var strngRdrCommentConfiguration = new StringReader(rdrCommentConfiguration))
				{
					using (var xmlCommentConfiguration = new XmlTextReader(strngRdrCommentConfiguration))
					{
						// A null resolver stops the reader from fetching external DTDs or entities
						// referenced by the document.
						xmlCommentConfiguration.XmlResolver = null;
						Read(xmlCommentConfiguration);
					}
				}
			}
		}

		/// <summary>
		/// Loads configuration from a XmlText.
		/// </summary>
		/// <param name="xmlText">xmlText.</param>
		public void SetXmlText(string xmlText)
		{
			// Unlike Load, there is no empty check here. An empty string reaches Read, and the XML
			// reader throws on it.
			using (var strngRdrCommentConfiguration = new StringReader(xmlText))
			{
				using (var xmlCommentConfiguration = new XmlTextReader(strngRdrCommentConfiguration))
				{
					// A null resolver stops the reader from fetching external DTDs or entities
					// referenced by the document.
					xmlCommentConfiguration.XmlResolver = null;
					Read(xmlCommentConfiguration);
				}
			}
		}

		/// <summary>
		/// Saves configuration to a XML file.
		/// </summary>
		/// <param name="filename">Configuration filename.</param>
		public void Save(string filename)
		{
			// Errors during save are shown to the user in a message box and are not rethrown.
			// Callers cannot tell from the return whether the save succeeded.
			try
			{
				// The XML is built fully in memory first. If Write throws, the file on disk has
				// not been opened or truncated.
				var resultcCommentConfiguration = new StringBuilder(1024);

				// The writer reports UTF-16 as its encoding, consistent with the declaration that
				// Write emits.
				using (var stringWriterWithEncoding = new StringWriterWithEncoding(resultcCommentConfiguration, Encoding.Unicode))
				{
					using (var xmlWriter = new XmlTextWriter(stringWriterWithEncoding))
					{
						Write(xmlWriter);
					}
				}

				// OpenOrCreate keeps existing bytes, so the next line truncates. Without it, a
				// shorter new file would leave the tail of the old one behind.
				using (var fs = new FileStream(filename, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Write))
				{
					fs.SetLength(0);
					// Written as UTF-16 so that Load, which decodes with Encoding.Unicode, reads
					// it back.
					using (var textWriter = new StreamWriter(fs, Encoding.Unicode))
					{
						textWriter.Write(resultcCommentConfiguration.ToString());
					}
				}
			}
			catch (UnauthorizedAccessException e)
			{
				// The prompt offers Yes, No and Cancel, and the dialog's result is not used here.
				System.Windows.Forms.MessageBox.Show(
					String.Format("There was an error when trying to save GhostDoc configuration file to '{0}': {1}." + 
					"\n\nWould you like to specify alternative folder location?",
					filename, e.Message), 
					CoreConstants.ApplicationShortName,
					System.Windows.Forms.MessageBoxButtons.YesNoCancel,
					System.Windows.Forms.MessageBoxIcon.Error);
			}
			catch (Exception exc)
			{
				System.Windows.Forms.MessageBox.Show(
					String.Format("There was an error when trying to save GhostDoc configuration file to '{0}': {1}", filename, exc.Message),
					CoreConstants.ApplicationShortName,
					System.Windows.Forms.MessageBoxButtons.OK,
					System.Windows.Forms.MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Resturn configutation as XmlText.
		/// </summary>
		public string GetXmlText()
		{
			// A StringWriter reports UTF-16, which matches the utf-16 declaration written by
			// Write.
			using (var strngRdrCommentConfiguration = new StringWriter())
			{
				using (var xmlTextWriter = new XmlTextWriter(strngRdrCommentConfiguration))
				{
					Write(xmlTextWriter);
					// Taken after Write has emitted the closing root tag, so the text is a
					// complete document.
					return strngRdrCommentConfiguration.ToString();
				}
			}
		}

		/// <summary>
		/// Makes this configuration a copy of the given one (through its Xml text).
		/// </summary>
		public void CopyFrom(RuleConfiguration source)
		{
			SetXmlText(source.GetXmlText());
		}

		/// <summary>
		/// Determines if the rule configuration is built into the add-in.
		/// </summary>
		/// <param name="fileName">File name.</param>
		public static bool IsBuiltIn(string fileName)
		{
			// Returns true unless a difference is actually found. A missing, unreadable or invalid
			// file, or any other exception, is logged and reported as built-in.
			UnhandledExceptionManager.LogHandler("RuleConfiguration.IsBuiltIn for \"" + fileName + "\" started...");
			try
			{
				// load testing rules from fileName
				var sourceConfig = new RuleConfiguration();
				// Load can throw or leave the configuration empty for an empty file. In both cases
				// the comparison below decides, or the catch does.
				sourceConfig.Load(fileName);

				// get default rules
				var defaultRuleConfig = new RuleConfiguration();
				// A fresh instance is filled with the shipped defaults to serve as the reference.
				ConfigurationInitializer.CreateDefault(defaultRuleConfig);

				// compare
				var cfgComparer = new Import.ConfigurationComparer();
				// The loaded file is compared against the defaults. Any difference means the file
				// was edited.
				cfgComparer.Compare(sourceConfig, defaultRuleConfig);

				// if there are differences, configuration file has been ammended
				if (cfgComparer.DifferencesFound)
				{
					UnhandledExceptionManager.LogHandler("RuleConfiguration.IsBuiltIn for \"" + fileName + "\" = false");
					return false;
				}
			}
			catch (Exception exc)
			{
				Logging.WriteError("RuleConfiguration-> IsBuiltIn", exc);
			}
			UnhandledExceptionManager.LogHandler("RuleConfiguration.IsBuiltIn for \"" + fileName + "\" = true");
			return true;
		}

		/// <summary>
		/// Clears all rules and removes their handlers.
		/// </summary>
		public void Clear()
		{
			// Every section is emptied, settings and rules alike. Read calls this only after a
			// successful parse, just before copying the new content in.
			m_objAcronyms.Clear();
			m_objAbbreviations.Clear();
			m_objOptions.Clear();
			m_colOfTheWords.Clear();
			m_colOfTheWordAdjectives.Clear();
			m_colNoTheWords.Clear();
			m_colNonBreakingWords.Clear();
			m_objSummaryOverrides.Clear();
			m_colNamespaceRules.Clear();
			m_colClassRules.Clear();
			m_colInterfaceRules.Clear();
			m_colStructRules.Clear();
			m_colEnumRules.Clear();
			m_colDelegateRules.Clear();
			m_colConstructorRules.Clear();
			m_colFieldRules.Clear();
			m_colEventRules.Clear();
			m_colIndexerRules.Clear();
			m_colMethodRules.Clear();
			m_colParameterRules.Clear();
			m_colPropertyRules.Clear();
			m_colJavascriptVarialbeRules.Clear();
			m_colJavascriptFunctionRules.Clear();
			m_colTypeScriptClassRules.Clear();
			m_colTypeScriptInterfaceRules.Clear();
			m_colTypeScriptEnumRules.Clear();
			m_colTypeScriptConstructorRules.Clear();
			m_colTypeScriptPropertyRules.Clear();
			m_colTypeScriptIndexerRules.Clear();
			m_colTypeScriptMethodRules.Clear();
			m_colTypeScriptMemberVariableRules.Clear();
			m_colTypeScriptVariableRules.Clear();
			m_colFileRules.Clear();
		}
		#endregion

		/// <summary>
		/// Maps a category to its collection, which is the same instance the matching property
		/// returns. Categories with no collection here throw InvalidOperationException.
		/// </summary>
		public RuleCollection GetRules(RuleCategory ruleCategory)
		{
			switch (ruleCategory)
			{
				case RuleCategory.Namespace:
					return m_colNamespaceRules;
				case RuleCategory.Class:
					return m_colClassRules;
				case RuleCategory.Constructor:
					return m_colConstructorRules;
				case RuleCategory.Field:
					return m_colFieldRules;
				case RuleCategory.Event:
					return m_colEventRules;
				case RuleCategory.Indexer:
					return m_colIndexerRules;
				case RuleCategory.Interface:
					return m_colInterfaceRules;
				case RuleCategory.Method:
					return m_colMethodRules;
				case RuleCategory.Parameter:
					return m_colParameterRules;
				case RuleCategory.Property:
					return m_colPropertyRules;
				case RuleCategory.Struct:
					return m_colStructRules;
				case RuleCategory.Enum:
					return m_colEnumRules;
				case RuleCategory.Delegate:
					return m_colDelegateRules;

				case RuleCategory.JavaScriptVariable:
					return m_colJavascriptVarialbeRules;
				case RuleCategory.JavaScriptFunction:
					return m_colJavascriptFunctionRules;

				case RuleCategory.TypeScriptClass:
					return m_colTypeScriptClassRules;
				case RuleCategory.TypeScriptInterface:
					return m_colTypeScriptInterfaceRules;
				case RuleCategory.TypeScriptEnum:
					return m_colTypeScriptEnumRules;
				case RuleCategory.TypeScriptConstructor:
					return m_colTypeScriptConstructorRules;
				case RuleCategory.TypeScriptProperty:
					return m_colTypeScriptPropertyRules;
				case RuleCategory.TypeScriptIndexer:
					return m_colTypeScriptIndexerRules;
				case RuleCategory.TypeScriptMethod:
					return m_colTypeScriptMethodRules;
				case RuleCategory.TypeScriptMemberVariable:
					return m_colTypeScriptMemberVariableRules;
				case RuleCategory.TypeScriptVariable:
					return m_colTypeScriptVariableRules;
				case RuleCategory.File:
					return m_colFileRules;
				default:
					throw new InvalidOperationException(string.Format("Unsupported rule category {0}", ruleCategory));
			}
		}

		#region constructor
		/// <summary>
		/// Initializes a new instance of the RuleConfiguration class.
		/// </summary>
		public RuleConfiguration()
		{
			// Every section exists from construction on, so the properties, Clear and Write never
			// meet a null section.
			m_objAcronyms = new Acronyms();
			m_objAbbreviations = new Abbreviations();
			m_objOptions = new Options();
			m_colOfTheWords = new StorableStringCollection("OfTheWords", "Word");
			m_colOfTheWordAdjectives = new StorableStringCollection("OfTheWordAdjectives", "Word");
			m_colNoTheWords = new StorableStringCollection("NoTheWords", "Word");
			m_colNonBreakingWords = new StorableStringCollection("NonBreakingWords", "Word");
			m_objSummaryOverrides = new SummaryOverrides();
			// Each rule collection receives this configuration as its owner.
			m_colNamespaceRules = new NamespaceRuleCollection(this);
			m_colClassRules = new ClassRuleCollection(this);
			m_colConstructorRules = new ConstructorRuleCollection(this);
			m_colFieldRules = new FieldRuleCollection(this);
			m_colEventRules = new EventRuleCollection(this);
			m_colIndexerRules = new IndexerRuleCollection(this);
			m_colInterfaceRules = new InterfaceRuleCollection(this);
			m_colMethodRules = new MethodRuleCollection(this);
			m_colParameterRules = new ParameterRuleCollection(this);
			m_colPropertyRules = new PropertyRuleCollection(this);
			m_colStructRules = new StructRuleCollection(this);
			m_colEnumRules = new EnumRuleCollection(this);
			m_colDelegateRules = new DelegateRuleCollection(this);
			m_colJavascriptVarialbeRules = new JavaScriptVariableRuleCollection(this);
			m_colJavascriptFunctionRules = new JavaScriptFunctionRuleCollection(this);
			m_colTypeScriptClassRules = new TypeScriptClassRuleCollection(this);
			m_colTypeScriptInterfaceRules = new TypeScriptInterfaceRuleCollection(this);
			m_colTypeScriptEnumRules = new TypeScriptEnumRuleCollection(this);
			m_colTypeScriptConstructorRules = new TypeScriptConstructorRuleCollection(this);
			m_colTypeScriptPropertyRules = new TypeScriptPropertyRuleCollection(this);
			m_colTypeScriptIndexerRules = new TypeScriptIndexerRuleCollection(this);
			m_colTypeScriptMethodRules = new TypeScriptMethodRuleCollection(this);
			m_colTypeScriptMemberVariableRules = new TypeScriptMemberVariableRuleCollection(this);
			m_colTypeScriptVariableRules = new TypeScriptVariableRuleCollection(this);
			m_colFileRules = new FileRuleCollection(this);

			// init with native version
			m_objFormatVersion = NativeVersion;
		}
		#endregion

		#region StringWriterWithEncoding class

		/// <summary>
		/// Allows you to create an instance of a StringWriter with custom encoding.
		/// </summary>
		private class StringWriterWithEncoding : StringWriter
		{
			/// <summary>
			/// The encoding in which the output is written.
			/// </summary>
			private Encoding _encoding;

			/// <summary>
			/// Gets the Encoding in which the output is written.
			/// </summary>
			public override Encoding Encoding
			{
				get
				{
					// Reports the encoding given at construction instead of StringWriter's
					// default.
					return _encoding;
				}
			}

			/// <summary>
			/// Initializes a new instance of the StringWriterWithEncoding class.
			/// </summary>
			/// <param name="builder">A StringBuilder with which the StringWriterWithEncoding is associated.</param>
			/// <param name="encoding">Encoding.</param>
			public StringWriterWithEncoding(StringBuilder builder, Encoding encoding)
				: base(builder) { _encoding = encoding; }
		}
		#endregion
	}

	/// <summary>
	/// A class which represents refresh error event data.
	/// </summary>
	public class RefreshErrorEventArgs : EventArgs
	{
		/// <summary>
		/// Gets the message that describes the error.
		/// </summary>
		public string Message
		{
			get
			{
				return m_strMessage;
			}
		}

		private string m_strMessage;

		/// <summary>
		/// Initializes a new instance of the RefreshErrorEventArgs class.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public RefreshErrorEventArgs(string message)
			: base()
		{
			// The message is stored as given, including null.
			m_strMessage = message;
		}
	}
}
