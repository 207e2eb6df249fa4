/*
 * Defines five analysis rules on TalreLioGeneralRuleBase: two inspect project source files (file
 * name against its single public type, and at most one public top-level class-like type per file),
 * and three compare a Visual Basic project's Option Compare, Explicit and Strict settings with a
 * configured value. Each rule follows one cycle: Check inspects an element and reports a
 * violation. AutoCorrectionOptions, ViolationDescription and CorrectDescription then read the base
 * Element together with fields Check filled. Correct(index) calls the base and then dispatches to
 * the matching Correct_N. The two file rules keep the offending type in _typeInfo, so Check must
 * flag an element before their descriptions or corrections return anything useful.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.ComponentModel;
using System.Globalization;
using TalreLio.CodeObjectModel ;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using CategoryAttribute = TalreLio.CodeItRight.Sdk.Core.Rules.CategoryAttribute;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.General
{
	#region SourceFileNameShouldMatchPublicTypeName
	
	[ModificationDateAttribute("12/14/2010"),CategoryAttribute("TalreLio.General")]
	[Serializable]
	public class SourceFileNameShouldMatchPublicTypeName : TalreLioGeneralRuleBase 
	{
		private const string TITLE = "Source file name should match public type name";
		private const SeverityLevel SEVERITY = SeverityLevel.Warning;
		private const RuleScopes SCOPES = RuleScopes.Assembly | RuleScopes.Code | RuleScopes.Design | RuleScopes.References | RuleScopes.Solution | RuleScopes.UI | RuleScopes.Files | RuleScopes.File;
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.ProjectFiles;

		/// <summary>
		/// Holds the single public type from the last Check that returned true. Other Check
		/// outcomes leave the earlier value in place.
		/// </summary>
		private ITypeInfo			_typeInfo;

		#region Auto Correction Options

		/// <summary>
		/// The order of the returned strings is the order Correct switches on: 0 renames the file
		/// and 1 renames the type. For example, "Foo.cs" holding public type "Bar" yields "Rename
		/// file "Foo.cs" to "Bar.cs"" and "Rename type "Bar" and its references to "Foo"".
		/// </summary>
		public override string[] AutoCorrectionOptions 
		{
			get 
			{
				if (Element != null)
				{
					IProjectFileInfo fileInfo = Element as IProjectFileInfo;

					if (fileInfo != null && _typeInfo != null)
					{
						string fullFileName = fileInfo.FullName;
						string fileName		= Path.GetFileName(fullFileName);
					    string fileExt		= Path.GetExtension(fullFileName);
						// This is the file's base name, which becomes the new type name in the
						// second option.
						string typeName		= Path.GetFileNameWithoutExtension(fullFileName);

						return new string[] {string.Format(CultureInfo.InvariantCulture, "Rename file \"{0}\" to \"{1}\"", fileName, _typeInfo.DisplayName + fileExt),
											 string.Format(CultureInfo.InvariantCulture, "Rename type \"{0}\" and its references to \"{1}\"", _typeInfo.DisplayName, typeName)};
					}	
				}	
			
				// An empty array means no fixes are offered when Check has not flagged a file.
				return new string[0];
			}
		}

		#endregion

		#region Check
		/// <summary>
		/// Reports a violation only when the file holds exactly one type, that type is public, and
		/// its DisplayName differs from the file's base name ignoring case.
		/// </summary>
		public override bool Check(IElementInfo element)
		{
			IProjectFileInfo fileInfo = element as IProjectFileInfo;

			if (fileInfo != null && fileInfo.Project != null && fileInfo.FullName != null)
			{
				string typeName = Path.GetFileNameWithoutExtension(fileInfo.FullName);

				// Base names with a dot after the first character are skipped. For example,
				// "Form1.Designer.cs" gives "Form1.Designer", where IndexOf('.') is 5, so Check
				// returns false. A dot at index 0 does not trigger this skip.
				if (typeName != null && typeName.Length > 0 && typeName.IndexOf('.') > 0)
				{
					return false;
				}

				// ASP and XAML files are never reported, whatever types they produce.
				if (ReservedKeywords.IsAspExtension(Path.GetExtension(fileInfo.FullName)))
				{
					return false;
				}

				if (ReservedKeywords.IsXamlExtension(Path.GetExtension(fileInfo.FullName)))
				{
					return false;
				}

				ITypeInfo[] types = fileInfo.GetTypes();

				// Files with no types or with more than one type are not reported by this rule.
				if (types != null && types.Length == 1)
				{
					ITypeInfo types0 = types[0];

					if (types0 != null && types0.IsPublic)
					{
						string typeInfoName = types0.DisplayName;

						// The comparison ignores case, so type "MyClass" in "myclass.cs" passes.
						// Type "Bar" in "Foo.cs" fails.
						if (string.Compare(typeInfoName, typeName, true, CultureInfo.InvariantCulture) != 0)
						{
							// Stored for the option text, the descriptions and both corrections,
							// which run later against the same Element.
							_typeInfo = types0;

							return true;
						}
					}
				}
			}

			return false;
		}
		#endregion
		
		#region Correct
		/// <summary>
		/// Renames the file to the type's DisplayName plus the original extension, for example
		/// "Foo.cs" to "Bar.cs", and returns whatever Rename reports.
		/// </summary>
		private bool Correct_0(IElementInfo @element)
		{
			IProjectFileInfo fileInfo = element as IProjectFileInfo;

			if (fileInfo != null && _typeInfo != null)
			{
				string fullFileName = fileInfo.FullName;
				string fileName		= Path.GetFileName(fullFileName);
				string fileExt		= Path.GetExtension(fullFileName);
				string newFileName	= _typeInfo.DisplayName + fileExt;

				return fileInfo.Rename(newFileName);
			}

			return false;
		}
		
		/// <summary>
		/// Renames the type to the file's base name, for example "Bar" to "Foo". It returns true
		/// once the guard passes.
		/// </summary>
		private bool Correct_1(IElementInfo @element)
		{
			IProjectFileInfo fileInfo = element as IProjectFileInfo;

			if (fileInfo != null && _typeInfo != null)
			{
				string fullFileName = fileInfo.FullName;
				string typeName		= Path.GetFileNameWithoutExtension(fullFileName);

				_typeInfo.Rename(typeName);

				return true;
			}

			return false;
		}
		#endregion

		#region Public

		public SourceFileNameShouldMatchPublicTypeName()
		{
			this.Title = TITLE;
			this.Severity = SEVERITY;
			// Targets comes from the AvailableTargets override, so this rule targets project files
			// only.
			this.Targets = AvailableTargets;
			this.Scopes = SCOPES;
		}

		public override string ID
		{
			get // GE00007
			{
				return "GE00007";
			}
		}

		public override RuleTargets AvailableTargets
		{
			get
			{
				return AVAILABLE_TARGETS;
			}
		}


		public override string ViolationDescription
		{
			get 
			{
				if (Element != null)
				{
					IProjectFileInfo fileInfo = Element as IProjectFileInfo;

					if (fileInfo != null && _typeInfo != null)
					{
						// Passes the file's name and the offending type's name to the base
						// formatter.
						return GetGeneralRulesViolationDescription(fileInfo.Name, _typeInfo.DisplayName);
					}
				}

				return string.Empty;
			}
		}

		public override string CorrectDescription
		{
			get 
			{
				// The four arguments mirror the two options: current file name, proposed file
				// name, current type name, proposed type name.
				if (Element != null && _typeInfo != null)
				{
					IProjectFileInfo fileInfo = Element as IProjectFileInfo;

					if (fileInfo != null && _typeInfo != null)
					{
						string fullFileName = fileInfo.FullName;
						string fileName		= Path.GetFileName(fullFileName);
						string fileExt		= Path.GetExtension(fullFileName);
						string typeName		= Path.GetFileNameWithoutExtension(fullFileName);
						
						return GetGeneralRulesFixDescription(fileName, _typeInfo.DisplayName + fileExt, _typeInfo.DisplayName, typeName);
					}
				}

				return string.Empty;
			}
		}

		/// <summary>
		/// base.Correct runs first for every index. Indices other than 0 and 1 return false without
		/// changing anything.
		/// </summary>
		public override bool Correct(int correctionOptionIndex) 
		{
			base.Correct(correctionOptionIndex);

			switch (correctionOptionIndex)
			{
				case 0: return Correct_0(Element);
				case 1: return Correct_1(Element);
				default: return false;
			}
		}
        #endregion
	}
    #endregion

	#region SourceFileShouldContainOnlyOnePublicType
	
	[ModificationDateAttribute("12/14/2010"),CategoryAttribute("TalreLio.General")]
	[Serializable]
	public class SourceFileShouldContainOnlyOnePublicType : TalreLioGeneralRuleBase 
	{
		private const string TITLE = "Source file should contain only one public type";
		private const SeverityLevel SEVERITY = SeverityLevel.Warning;
		private const RuleScopes SCOPES = RuleScopes.Assembly | RuleScopes.Code | RuleScopes.Design | RuleScopes.References | RuleScopes.Solution | RuleScopes.UI | RuleScopes.Files | RuleScopes.File;
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.ProjectFiles;

		/// <summary>
		/// The type this rule proposes to move into its own file. It is chosen in Check and read by
		/// the option text, the description and Correct_0.
		/// </summary>
		private ITypeInfo _typeInfo;
        /// <summary>
        /// Captured only when Check reports a violation. Until then GetFileExtension sees the
        /// field's default and returns an empty extension.
        /// </summary>
        private ProjectInfoLanguage	_language;

 		#region Auto Correction Options

		/// <summary>
		/// A single option, for example "Move type "Helper" to separate file "Helper.cs"". The
		/// first name comes from Name and the file name from DisplayName.
		/// </summary>
		public override string[] AutoCorrectionOptions 
		{
			get 
			{
				if (Element != null && _typeInfo != null)
				{
					return new string[] {string.Format(CultureInfo.InvariantCulture, 
						"Move type \"{0}\" to separate file \"{1}\"", _typeInfo.Name, 
						_typeInfo.DisplayName + GetFileExtension())};
				}	
			
				return new string[0];
			}
		}

		#endregion

		#region Check
		
		/// <summary>
		/// Counts the file's public types that are not delegates, interfaces or enums and have no
		/// Parent. The file is reported as soon as a second distinct DisplayName is counted.
		/// </summary>
		public override bool Check(IElementInfo element)
		{
			IProjectFileInfo fileInfo = element as IProjectFileInfo;

			if (fileInfo != null && fileInfo.Project != null && fileInfo.FullName != null)
			{
				if (ReservedKeywords.IsAspExtension(Path.GetExtension(fileInfo.FullName)))
				{
					return false;
				}

                if (ReservedKeywords.IsXamlExtension(Path.GetExtension(fileInfo.FullName)))
                {
                    return false;
                }

				ITypeInfo[] types = fileInfo.GetTypes();

				if (types != null)
				{
					int counter = 0;
					int length  = types.Length;

					// Records each counted type under its DisplayName, so a name already present
					// is not counted again. It also serves as the pool of candidates to move.
					CaseInsensitiveDictionary allowedTypes = new CaseInsensitiveDictionary();

					for (int i = 0; i < length; i++)
					{
						ITypeInfo type = types[i];

						if (type != null && type.DisplayName != null && 
							type.IsPublic && 
							!(type is IDelegateInfo) &&
							!(type is IInterfaceInfo) &&
                            !(type is IEnumInfo) &&
							type.Parent == null &&
							!allowedTypes.ContainsKey(type.DisplayName))
						{
							allowedTypes.Add(type.DisplayName, type);
							counter ++;
						}

						// The violation is raised during the loop, so later types are never
						// examined. Because counter only grows when a type is added, type here is
						// the one that was just counted second.
						if (counter > 1)
						{
							_language = fileInfo.Project.Language;
							
							string typeName = type.DisplayName;
							string fileName = Path.GetFileNameWithoutExtension(fileInfo.FullName);

							// If the second type carries the file's own name, another counted type
							// is chosen instead, so the type that matches the file stays put. For
							// example, "Widget.cs" with "Helper" then "Widget" selects "Helper".
							if (typeName != null && fileName != null && typeName.Length == fileName.Length  && string.Compare(typeName, fileName, true, CultureInfo.InvariantCulture) == 0)
							{   
								// try find a type that has a different name from file name
								foreach (ITypeInfo typeInfo in allowedTypes.Values)
								{
									// At this point _typeInfo still holds the value left by an
									// earlier Check (null on first use), so that type is skipped.
									// If no candidate differs from the file name, _typeInfo keeps
									// that earlier value.
									if (typeInfo != _typeInfo)
									{
										typeName = typeInfo.DisplayName;

										if (typeName == null || fileName == null || typeName.Length != fileName.Length 
											|| string.Compare(typeName, fileName, true, CultureInfo.InvariantCulture) != 0)
										{
											_typeInfo = typeInfo;
											break;
										}
									}
								}
							}
							else
							{
                                _typeInfo = type;
							}

							// Set on every reported violation. The Strict rule does the same,
							// while the other three rules never touch this flag.
							_canCorrect = false;

							return true;  // GE00006
						}
					}
				}
			}

			return false;
		}

		#endregion
		
		#region Correct

		/// <summary>
		/// Builds the target path next to the source file, for example "C:\src\Widget.cs" with type
		/// "Helper" gives "C:\src\Helper.cs". It then moves the type there under its current
		/// namespace. Despite its name, newFolder holds a file path. A type without a Namespace is
		/// not moved.
		/// </summary>
		private bool Correct_0(IElementInfo @element)
		{
			IProjectFileInfo fileInfo = element as IProjectFileInfo;

			if (fileInfo != null && _typeInfo != null && _typeInfo.Namespace != null)
			{
				string newFolder = Path.Combine(Path.GetDirectoryName(fileInfo.FullName), _typeInfo.DisplayName + GetFileExtension());
				
				_typeInfo.Move(newFolder, _typeInfo.Namespace.FullyQualifiedName);

				return true;
			}

			return false;
		}

		#endregion

		#region Public

		public SourceFileShouldContainOnlyOnePublicType()
		{
			this.Title	= TITLE;
			this.Severity = SEVERITY;
			this.Targets = AvailableTargets;
			this.Scopes = SCOPES;
		}

		public override string ID
		{
			get // GE00006
			{
				return "GE00006";
			}
		}
		
		public override RuleTargets AvailableTargets
		{
			get
			{
				return AVAILABLE_TARGETS;
			}
		}


		public override string ViolationDescription
		{
			get 
			{
				if (Element != null)
				{
					IProjectFileInfo fileInfo = Element as IProjectFileInfo;

					if (fileInfo != null)
					{
						return GetGeneralRulesViolationDescription(fileInfo.Name);
					}
				}

				return string.Empty;
			}
		}

		public override string CorrectDescription
		{
			get 
			{
				if (Element != null && _typeInfo != null)
				{
					// Passes the type's name and the proposed file name, matching the single
					// option text.
					return GetGeneralRulesFixDescription(_typeInfo.DisplayName, _typeInfo.DisplayName + GetFileExtension());
				}

				return string.Empty;
			}
		}

		/// <summary>
		/// Only index 0 exists, in line with the one-entry AutoCorrectionOptions.
		/// </summary>
		public override bool Correct(int correctionOptionIndex) 
		{
			base.Correct(correctionOptionIndex);

			switch (correctionOptionIndex)
			{
                case 0: return Correct_0(Element);
				default: return false;
			}
		}

		/// <summary>
		/// Maps the captured project language to ".cs" or ".vb". Any other language yields an empty
		/// string, so the proposed file name then has no extension.
		/// </summary>
		private string GetFileExtension()
		{
			string fileExt = string.Empty;

			if (_language == ProjectInfoLanguage.CSharp)
			{
				fileExt = ".cs";
			}
			else if (_language == ProjectInfoLanguage.VBNet)
			{
				fileExt = ".vb";
			}

			return fileExt;
		}
        #endregion
	}
    #endregion

	#region EnforceOptionCompare
	
	[ModificationDateAttribute("05/10/2007"),CategoryAttribute("TalreLio.General")]
	[Serializable]
	public class EnforceOptionCompare : TalreLioGeneralRuleBase 
	{
		private const string TITLE = "Enforce Option Compare";
		private const SeverityLevel SEVERITY = SeverityLevel.Information;
		private const RuleScopes SCOPES = RuleScopes.Assembly | RuleScopes.Code | RuleScopes.Design | RuleScopes.References | RuleScopes.Solution | RuleScopes.UI | RuleScopes.Files | RuleScopes.File;
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Project;

		#region Parameters
		/// <summary>
		/// Set Option Compare
		/// </summary>
		private CompareAction _optionUsage;

		/// <summary>
		/// The backing field has no initializer, so until configured it holds CompareAction's
		/// default value. The Explicit and Strict rules start at On instead.
		/// </summary>
		[Description("Set desired value for this compiler option.")]
		[ConfigurableProperty]
		public CompareAction OptionUsage
		{
			get
			{
				return _optionUsage;
			}
			set
			{
				_optionUsage = value;
			}
		}
		#endregion
 
		#region Auto Correction Options

		public override string[] AutoCorrectionOptions 
		{
			get 
			{
				if (Element != null)
				{
					IProjectInfo projectInfo = Element as IProjectInfo;

					if (projectInfo != null)
					{
						// Enum.GetName turns the configured value into its member name, for
						// example "Set Option Compare Text for the current "App" Visual Basic
						// project".
						return new string[] {"Set Option Compare " + Enum.GetName(typeof(CompareAction), _optionUsage) + " for the current \"" + 
							projectInfo.Name + "\" Visual Basic project"};
					}	
				}	
			
				return new string[0];
			}
		}

		#endregion

		#region Check
		/// <summary>
		/// Only Visual Basic projects are checked. A missing property or a value that fails to
		/// parse counts as no violation, because the exception is swallowed.
		/// </summary>
		public override bool Check(IElementInfo element)
		{
			IProjectInfo projectInfo = element as IProjectInfo;

			if (projectInfo != null)
			{
				if (projectInfo.Language.Equals(ProjectInfoLanguage.VBNet))
				{
					object optionCompare = projectInfo.GetProperty("OptionCompare");

					if (optionCompare != null)
					{
						try
						{
							// The parse is case-sensitive because ignoreCase is false. A numeric
							// string such as "1" also parses, to the member with that value.
							CompareAction currentCompare = (CompareAction) Enum.Parse(typeof(CompareAction), optionCompare.ToString(), false);
	
							if (currentCompare != _optionUsage)
							{
								return true;
							}
						}
						catch (Exception)
						{
						}
					}
				}
			}

			return false;
		}
		#endregion
		
		#region Correct
		private bool Correct_0(IElementInfo @element)
		{
			IProjectInfo projectInfo = element as IProjectInfo;

			if (projectInfo != null)
			{
				// Writes the enum's integer value, not its name, into the project property.
				projectInfo.SetProperty("OptionCompare", (int) _optionUsage);

				return true;
			}

			return false;
		}
		#endregion

		#region Public

		public EnforceOptionCompare()
		{
			this.Title	= TITLE;
			this.Severity = SEVERITY;
			this.Targets = AvailableTargets;
			this.Scopes = SCOPES;
		}

		public override string ID
		{
			get // GE00001
			{
				return "GE00001";
			}
		}

		public override RuleTargets AvailableTargets
		{
			get
			{
				return AVAILABLE_TARGETS;
			}
		}


		public override string ViolationDescription
		{
			get 
			{
				if (Element != null)
				{
					IProjectInfo projectInfo = Element as IProjectInfo;

					if (projectInfo != null)
					{
						// The reported current setting is derived, not read from the project. A
						// configured Text is reported as Binary, and any other configured value is
						// reported as Text.
						CompareAction otherOption = CompareAction.Text;

						if (_optionUsage == CompareAction.Text)
						{
							otherOption = CompareAction.Binary;
						}

						return GetGeneralRulesViolationDescription(projectInfo.Name, otherOption);
					}
				}

				return string.Empty;
			}
		}
		public override string CorrectDescription
		{
			get 
			{
				if (Element != null)
				{
					IProjectInfo projectInfo = Element as IProjectInfo;

					if (projectInfo != null)
					{
						// Passes the configured value and the project name to the base formatter.
						return GetGeneralRulesFixDescription(_optionUsage, projectInfo.Name);
					}
				}

				return string.Empty;
			}
		}

		/// <summary>
		/// base.Correct runs first. Only index 0, the single option, applies the setting.
		/// </summary>
		public override bool Correct(int correctionOptionIndex) 
		{
			base.Correct(correctionOptionIndex);

			switch (correctionOptionIndex)
			{
				case 0: return Correct_0(Element);
				default: return false;
			}
		}
        #endregion
	}
    #endregion

	#region EnforceOptionExplicit
	
	[ModificationDateAttribute("05/10/2007"),CategoryAttribute("TalreLio.General")]
	[Serializable]
	public class EnforceOptionExplicit : TalreLioGeneralRuleBase 
	{
		private const string TITLE = "Enforce Option Explicit";
		private const SeverityLevel SEVERITY = SeverityLevel.Information;
		private const RuleScopes SCOPES = RuleScopes.Assembly | RuleScopes.Code | RuleScopes.Design | RuleScopes.References | RuleScopes.Solution | RuleScopes.UI | RuleScopes.Files | RuleScopes.File;
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Project;
		#region Parameters
		/// <summary>
		/// Set Option Explicit
		/// </summary>
		private SwitchAction _optionUsage	= SwitchAction.On;

		[ConfigurableProperty, Description("Set desired value for this compiler option.")]
		public SwitchAction OptionUsage
		{
			get 
			{
				return _optionUsage;
			}
			set 
			{
				_optionUsage = value;
			}
		}
		#endregion
 
		#region Auto Correction Options

		public override string[] AutoCorrectionOptions 
		{
			get 
			{
				if (Element != null)
				{
					IProjectInfo projectInfo = Element as IProjectInfo;

					if (projectInfo != null)
					{
						// For example, with the default On this reads "Set Option Explicit On for
						// the current "App" Visual Basic project".
						return new string[] {"Set Option Explicit " + Enum.GetName(typeof(SwitchAction), _optionUsage) + " for the current \"" + 
							projectInfo.Name + "\" Visual Basic project"};
					}	
				}	
			
				return new string[0];
			}
		}

		#endregion

		#region Check
		/// <summary>
		/// The flow is the same as the Option Compare check, but it reads "OptionExplicit" and
		/// parses it as a SwitchAction.
		/// </summary>
		public override bool Check(IElementInfo element)
		{
			IProjectInfo projectInfo = element as IProjectInfo;

			if (projectInfo != null)
			{
				if (projectInfo.Language.Equals(ProjectInfoLanguage.VBNet))
				{
					object optionExplicit = projectInfo.GetProperty("OptionExplicit");

					if (optionExplicit != null)
					{
						try
						{
							// An unparsable value throws here and is caught below, so the project
							// is treated as compliant.
							SwitchAction currentExplicit = (SwitchAction) Enum.Parse(typeof(SwitchAction), optionExplicit.ToString(), false);
	
							if (currentExplicit != _optionUsage)
							{
								return true;
							}
						}
						catch (Exception)
						{
						}
					}
				}
			}

			return false;
		}
		#endregion
		
		#region Correct
		private bool Correct_0(IElementInfo @element)
		{
			IProjectInfo projectInfo = element as IProjectInfo;

			if (projectInfo != null)
			{
				// Stores the SwitchAction's integer value under "OptionExplicit".
				projectInfo.SetProperty("OptionExplicit", (int) _optionUsage);

				return true;
			}

			return false;
		}
		#endregion

		#region Public

		public EnforceOptionExplicit()
		{
			this.Title	= TITLE;
			this.Severity = SEVERITY;
			this.Targets = AvailableTargets;
			this.Scopes = SCOPES;
		}

		public override string ID
		{
			get // GE00002
			{
				return "GE00002";
			}
		}

		public override RuleTargets AvailableTargets
		{
			get
			{
				return AVAILABLE_TARGETS;
			}
		}


		public override string ViolationDescription
		{
			get 
			{
				if (Element != null)
				{
					IProjectInfo projectInfo = Element as IProjectInfo;

					if (projectInfo != null)
					{
						// Reports the opposite of the configured value as the project's current
						// state: configured Off gives On, and anything else gives Off.
						SwitchAction otherOption = SwitchAction.Off;

						if (_optionUsage == SwitchAction.Off)
						{
							otherOption = SwitchAction.On;
						}

						return GetGeneralRulesViolationDescription(projectInfo.Name, otherOption);
					}
				}

				return string.Empty;
			}
		}
		public override string CorrectDescription
		{
			get 
			{
				if (Element != null)
				{
					IProjectInfo projectInfo = Element as IProjectInfo;

					if (projectInfo != null)
					{
						// Passes the desired switch value and the project name to the fix text.
						return GetGeneralRulesFixDescription(_optionUsage, projectInfo.Name);
					}
				}

				return string.Empty;
			}
		}

		/// <summary>
		/// base.Correct runs for every index. Unknown indices return false.
		/// </summary>
		public override bool Correct(int correctionOptionIndex) 
		{
			base.Correct(correctionOptionIndex);

			switch (correctionOptionIndex)
			{
				case 0: return Correct_0(Element);
				default: return false;
			}
		}
        #endregion
	}
    #endregion

	#region EnforceOptionStrict
	
	[ModificationDateAttribute("05/10/2007"),CategoryAttribute("TalreLio.General")]
	[Serializable]
	public class EnforceOptionStrict : TalreLioGeneralRuleBase 
	{
		private const string TITLE = "Enforce Option Strict";
		private const SeverityLevel SEVERITY = SeverityLevel.Information;
		private const RuleScopes SCOPES = RuleScopes.Assembly | RuleScopes.Code | RuleScopes.Design | RuleScopes.References | RuleScopes.Solution | RuleScopes.UI | RuleScopes.Files | RuleScopes.File;
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Project;
		
		#region Parameters
		/// <summary>
		/// Set Option Strict
		/// </summary>
		private SwitchAction _optionUsage	= SwitchAction.On;
		
		[ConfigurableProperty, Description("Set desired value for this compiler option.")]
		public SwitchAction OptionUsage
		{
			get 
			{
				return _optionUsage;
			}
			set 
			{
				_optionUsage = value;
			}
		}
		#endregion
 
		#region Auto Correction Options

		public override string[] AutoCorrectionOptions 
		{
			get 
			{
				if (Element != null)
				{
					IProjectInfo projectInfo = Element as IProjectInfo;

					if (projectInfo != null)
					{
						// The option text names the configured switch, for example "Set Option
						// Strict On for the current "App" Visual Basic project".
						return new string[] {"Set Option Strict " + Enum.GetName(typeof(SwitchAction), _optionUsage) + " for the current \"" + 
											projectInfo.Name + "\" Visual Basic project"};
					}	
				}	
			
				return new string[0];
			}
		}

		#endregion

		#region Check
		/// <summary>
		/// Reads "OptionStrict" from Visual Basic projects only and flags any parsed value that
		/// differs from the configured one.
		/// </summary>
		public override bool Check(IElementInfo element)
		{
			IProjectInfo projectInfo = element as IProjectInfo;

			if (projectInfo != null)
			{
				if (projectInfo.Language.Equals(ProjectInfoLanguage.VBNet))
				{
					object optionStrict = projectInfo.GetProperty("OptionStrict");

					if (optionStrict != null)
					{
						try
						{
							SwitchAction currentStrict = (SwitchAction) Enum.Parse(typeof(SwitchAction), optionStrict.ToString(), false);
	
							if (currentStrict != _optionUsage)
							{
								// Unlike the Compare and Explicit rules, a mismatch here also sets
								// the base's _canCorrect flag to false before reporting.
								_canCorrect = false;
								return true;
							}
						}
						catch (Exception)
						{
						}
					}
				}
			}

			return false;
		}
		#endregion
		
		#region Correct
		private bool Correct_0(IElementInfo @element)
		{
			IProjectInfo projectInfo = element as IProjectInfo;

			if (projectInfo != null)
			{
				// Writes the integer form of the configured switch under "OptionStrict".
				projectInfo.SetProperty("OptionStrict", (int) _optionUsage);

				return true;
			}

			return false;
		}
		#endregion

		#region Public

		public EnforceOptionStrict()
		{
			this.Title	= TITLE;
			this.Severity = SEVERITY;
			this.Targets = AvailableTargets;
			this.Scopes = SCOPES;
		}

		public override string ID
		{
			get // GE00003
			{
				return "GE00003";
			}
		}

		public override RuleTargets AvailableTargets
		{
			get
			{
				return AVAILABLE_TARGETS;
			}
		}


		public override string ViolationDescription
		{
			get 
			{
				if (Element != null)
				{
					IProjectInfo projectInfo = Element as IProjectInfo;

					if (projectInfo != null)
					{
						// The derived current value follows the same rule as Option Explicit:
						// configured Off gives On, and anything else gives Off.
						SwitchAction otherOption = SwitchAction.Off;

						if (_optionUsage == SwitchAction.Off)
						{
							otherOption = SwitchAction.On;
						}

						return GetGeneralRulesViolationDescription(projectInfo.Name, otherOption);
					}
				}

				return string.Empty;
			}
		}

		public override string CorrectDescription
		{
			get 
			{
				if (Element != null)
				{
					IProjectInfo projectInfo = Element as IProjectInfo;

					if (projectInfo != null)
					{
						return GetGeneralRulesFixDescription(_optionUsage, projectInfo.Name);
					}
				}

				return string.Empty;
			}
		}

		/// <summary>
		/// Dispatches index 0 to Correct_0 after base.Correct. Any other index returns false.
		/// </summary>
		public override bool Correct(int correctionOptionIndex) 
		{
			base.Correct(correctionOptionIndex);

			switch (correctionOptionIndex)
			{
				case 0: return Correct_0(Element);
				default: return false;
			}
		}
        #endregion
	}
	#endregion

}
