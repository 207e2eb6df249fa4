using System;
using System.ComponentModel;
using System.Globalization;
using System.Collections;
using System.IO;
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Rules;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.General
{
	/// <summary>
	/// SourceFileNameShouldBePascalCased
	/// </summary>
	/// <remarks>
	/// 04/23/2009 - Decoded to implement the new modified rule interface.
	/// </remarks>
	[Serializable]
	[ModificationDateAttribute("12/02/2015")]
	[TalreLio.CodeItRight.Sdk.Core.Rules.CategoryAttribute("TalreLio.General")]
	public class SourceFileNameShouldBePascalCased : TalreLioGeneralRuleBase
	{
		private const string TITLE = @"Source file name should be pascal cased";
		private CaseOption _fileNameCase;
		private string _exceptionList;
		/// <summary>
		/// Extensions are compared case-insensitively, so ".CS" in the list also excludes ".cs".
		/// </summary>
		private Hashtable _excludedHash = new Hashtable(StringComparer.CurrentCultureIgnoreCase);
		private const SeverityLevel SEVERITY = SeverityLevel.Information;
		private const RuleScopes SCOPES =
			RuleScopes.ProjectItemCSharpCode |
			RuleScopes.ProjectItemVisualBasicCode |
			RuleScopes.ProjectItemCSharpDesigner |
			RuleScopes.ProjectItemVisualBasicDesigner |
			RuleScopes.ProjectItemCSharpForm |
			RuleScopes.ProjectItemVisualBasicForm |
			RuleScopes.ProjectItemXmlSchema;
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.ProjectFiles;

		#region Properties

		/// <summary>
		/// Gets or sets the index that defines the case to invistigate the file names - a property displayed by the Code rule explorer.
		/// </summary>
		[Description("Case to check")]
		[ConfigurableProperty()]
		public CaseOption FileNameCase
		{
			get { return _fileNameCase; }
			set { _fileNameCase = value; }
		}

		/// <summary>
		/// Gets or sets the list of extensions names that should not be checked - a property displayed by the Code rule explorer.
		/// </summary>
		[Description("A comma-separated list of the extensions excluded from analysis")]
		[ConfigurableProperty()]
		public string ExceptionList
		{
			get { return _exceptionList; }
			set
			{
				_exceptionList = value;
				// Setting null or an empty string leaves the previously excluded extensions in
				// place; only a non-empty list replaces them.
				if (_exceptionList != null && _exceptionList.Length > 0)
				{
					_excludedHash.Clear();
					// Both commas and semicolons separate entries; entries must include the
					// leading dot, because they are compared with Path.GetExtension output such as
					// ".cs".
					string[] words = _exceptionList.Split(',', ';');
					if (words != null)
					{
						for (int i = 0, cnt = words.Length; i < cnt; i++)
						{
							string word = words[i].Trim();
							// Duplicate entries are skipped, since Hashtable.Add would throw on a
							// repeated key.
							if (!_excludedHash.ContainsKey(word))
							{
								_excludedHash.Add(word, null);
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Get the list of available auto correction options
		/// </summary>
		public override string[] AutoCorrectionOptions
		{
			get
			{
				if (this.Element != null)
				{
					IProjectFileInfo projectFile = this.Element as IProjectFileInfo;
					if (projectFile != null)
					{
						string concreteName = this.GetCorrect0Name();
						string fullName = projectFile.FullName;
						string fileName = System.IO.Path.GetFileName(fullName);
						return new string[] { String.Format(CultureInfo.InvariantCulture,
							@"Rename file ""{0}"" to ""{1}""", fileName, concreteName
							) };
					}
				}
				return new string[0];
			}
		}
		#endregion //Properties

		/// <summary>
		/// Initializes a new instance of SourceFileNameShouldBePascalCased class.
		/// </summary>
		public SourceFileNameShouldBePascalCased()
		{
			Title = TITLE;
			Severity = SEVERITY;
			Targets = AvailableTargets;
			Scopes = SCOPES;
		}

		#region TalreLioRuleBase overrides
		/// <summary>
		/// Initializes the unique rule ID string of this rule
		/// </summary>
		public override string ID { get { return "GE00008"; } }

		/// <summary>
		/// Gets the availabe targets that this rule should be applied to. Applied when Element is not set.
		/// </summary>
		public override RuleTargets AvailableTargets { get { return AVAILABLE_TARGETS; } }

		/// <summary>
		/// Gets the description of the rule  when the rule is violated. Returns an empty string if Element is not set.
		/// </summary>
		public override string ViolationDescription
		{
			get
			{
				if (this.Element != null)
				{
					IProjectFileInfo projectFile = this.Element as IProjectFileInfo;
					if (projectFile != null)
					{
						string caseToken = String.Empty;
						switch (_fileNameCase)
						{
							case CaseOption.Camel: caseToken = "camel"; break;
							case CaseOption.Pascal: caseToken = "pascal"; break;
							case CaseOption.Upper: caseToken = "upper"; break;
						}
						return GetGeneralRulesViolationDescription(this.ItemName, caseToken);
					}
				}
				return String.Empty;
			}
		}

		/// <summary>
		/// Gets the description of fixed description
		/// </summary>
		public override string CorrectDescription
		{
			get
			{
				if (this.Element != null)
				{
					IProjectFileInfo projectFile = this.Element as IProjectFileInfo;
					if (projectFile != null)
					{
						string concreteName = this.GetCorrect0Name();
						string fullName = projectFile.FullName;
						string fileName = System.IO.Path.GetFileName(fullName);
						return GetGeneralRulesFixDescription(fileName, concreteName);
					}
				}
				return String.Empty;
			}
		}

		/// <summary>
		/// This method will automatically implement analysis of the element. 
		/// </summary>
		/// <param name="element">Element to check</param>
		/// <returns>True if the specified element is violated; otherwise, false.</returns>
		/// <remarks>
		/// File names that contain a dot after their first character are not checked.
		/// </remarks>
		public override bool Check(IElementInfo element)
		{
			IProjectFileInfo projectFile = element as IProjectFileInfo;
			if (projectFile != null)
			{
				string fileName = Path.GetFileNameWithoutExtension(projectFile.FullName);
				// Names with a dot after the first character, e.g. "Form1.Designer" from
				// "Form1.Designer.cs", are never checked; a leading dot alone does not skip the
				// file.
				if (fileName != null && fileName.Length > 0 && fileName.IndexOf('.') > 0)
				{
					return false;
				}

                string extension = Path.GetExtension(projectFile.FullName);
				if (!String.IsNullOrEmpty(extension) && _excludedHash != null
					&& _excludedHash.ContainsKey(extension))
				{
					return false;
				}

				// A case option outside these three leaves the file unflagged.
				switch (_fileNameCase)
				{
					case CaseOption.Camel: return !NamingRuleUtilities.IsCamelCased(fileName);
					case CaseOption.Pascal: return !NamingRuleUtilities.IsPascalCased(fileName);
					case CaseOption.Upper: return !NamingRuleUtilities.IsUpperCased(fileName);
				}
			}
			return false;
		}

		#region internal correction method implementations

		/// <summary>Corrective method (Rename file "{0}" to "{1}")</summary>
		bool Correct_0(IElementInfo element)
		{
			IProjectFileInfo projectFile = element as IProjectFileInfo;
			if (projectFile != null)
			{
				string concreteName = this.GetCorrect0Name();
				return projectFile.Rename(concreteName);
			}
			return false;
		}
		#endregion

		/// <summary>
		/// This method performs an automatic correction for the type of violation detected and
		/// returns a flag indicating whether the violation has been corrected or not.
		/// </summary>
		/// <param name="correctionOptionIndex">Specifies which correctio option index to perform</param>
		/// <returns>True if the violation has been corrected; otherwise, false.</returns>
		public override bool Correct(int correctionOptionIndex)
		{
			base.Correct(correctionOptionIndex); // to log info

			switch (correctionOptionIndex)
			{
				case 0:
					return Correct_0(this.Element);
			}
			return false;
		}
		#endregion

		private string GetCorrect0Name()
		{
			string concreteName = String.Empty;
			if (this.Element != null)
			{
				IProjectFileInfo projectFile = this.Element as IProjectFileInfo;
				if (projectFile != null)
				{
					// Unlike Check, this keeps the extension, so the extension is converted too;
					// e.g. in Upper mode "myFile.cs" becomes "MYFILE.CS".
					string fileName = System.IO.Path.GetFileName(projectFile.FullName);
					switch (_fileNameCase)
					{
						case CaseOption.Camel:
							concreteName = NamingRuleUtilities.GetCamelCased(null, fileName);
							break;
						case CaseOption.Pascal:
							concreteName = NamingRuleUtilities.GetPascalCased(null, fileName);
							break;
						case CaseOption.Upper:
							// Invariant culture keeps the upper-cased name independent of the
							// user's locale.
							concreteName = fileName.ToUpper(CultureInfo.InvariantCulture);
							break;
					}
				}
			}
			// Empty when there is no file element or the case option is not recognised, so
			// Correct_0 would then pass an empty name to Rename.
			return concreteName;
		}
	}
}
