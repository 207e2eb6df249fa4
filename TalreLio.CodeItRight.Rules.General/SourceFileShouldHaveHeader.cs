using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Reflection;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Rules;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeItRight.Sdk.T4.Editors;

namespace TalreLio.CodeItRight.Rules.General
{
	/// <summary>
	/// SourceFileShouldHaveHeader
	/// </summary>
	/// <remarks>
	/// 12/14/2010 - Decoded to implement the new modified rule interface.
	/// 03/14/2012 - If file extension is .ASPX or .ASCX or .XAML then do not check the file since
	/// a .NET compiler cannot arrange those files header block.
	/// </remarks>
	[Serializable]
	[ModificationDateAttribute("12/14/2010")]
	[TalreLio.CodeItRight.Sdk.Core.Rules.CategoryAttribute("TalreLio.General")]
	public class SourceFileShouldHaveHeader : TalreLioGeneralRuleBase
	{
		/// <summary>
		/// Default for MinimumHeaderLinesCount; a header with fewer non-empty lines than this
		/// counts as missing.
		/// </summary>
		private const int MinHeaderLines = 3;
		private const string TITLE = @"Source file should have a header";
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

		private int _minHeaderLinesCount = MinHeaderLines;
		private string _template;

		#region Properties
		/// <summary>
		/// Gets or sets the name to define the minimum header lines count- property displayed by the Code rule explorer
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[ConfigurableProperty()]
		[Description(@"Minimum comment lines at the top of the file to be considered as a valid file header and skip the rule validation")]
		public int MinimumHeaderLinesCount
		{
			get { return _minHeaderLinesCount; }
			set { _minHeaderLinesCount = value; }
		}

		/// <summary>
		/// Gets or sets the name to define the T4 template to use - property displayed by the Code rule explorer
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[ConfigurableProperty()]
		[Description(@"T4 template for the file header")]
		[Editor(typeof(T4TemplateTypeEditor), typeof(UITypeEditor))]
		[DisplayName("Template")]
		public string Template
		{
			get { return _template; }
			set { _template = value; }
		}

		/// <summary>
		/// Gets the default value of Template property.
		/// </summary>
		public string GetDefaultTemplate(string propertyName)
		{
			// The property name is ignored; the default template is always the embedded resource
			// named after this type plus ".tt".
			return this.GetGeneralRulesViolationResource(this.GetType().Name + ".tt");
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
					IProjectFileInfo fileInfo = this.Element as IProjectFileInfo;
					if (fileInfo != null)
					{
						return new string[]
						{
							@"Add header to the file """ + this.ItemName + @""""
						};
					}
				}
				return new string[0];
			}
		}
		#endregion //Properties

		/// <summary>
		/// Initializes a new instance of SourceFileShouldHaveHeader class.
		/// </summary>
		public SourceFileShouldHaveHeader()
		{
			Title = TITLE;
			Severity = SEVERITY;
			Targets = AvailableTargets;
			Scopes = SCOPES;
			// Loaded once at construction, so a missing template resource leaves the template
			// empty rather than null.
			this._template = GetDefaultTemplate(null);
		}

		#region TalreLioRuleBase overrides
		/// <summary>
		/// Initializes the unique rule ID string of this rule
		/// </summary>
		public override string ID { get { return "GE00011"; } }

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
					IProjectFileInfo fileInfo = this.Element as IProjectFileInfo;
					if (fileInfo != null)
					{
						return GetGeneralRulesViolationDescription(this.ItemName);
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
					IProjectFileInfo fileInfo = this.Element as IProjectFileInfo;
					if (fileInfo != null)
					{
						return GetGeneralRulesFixDescription(this.ItemName);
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
		public override bool Check(IElementInfo element)
		{
			IProjectFileInfo projectFile = element as IProjectFileInfo;
			if (projectFile != null)
			{
				// ASP.NET and XAML files are skipped because their header block cannot be arranged
				// by the compiler.
				if (ReservedKeywords.IsAspExtension(Path.GetExtension(projectFile.FullName)))
				{
					return false;
				}
				if (ReservedKeywords.IsXamlExtension(Path.GetExtension(projectFile.FullName)))
				{
					return false;
				}
				// Files that declare no types are never flagged, whatever their header.
				ITypeInfo[] types = projectFile.GetTypes();
				if (types != null && types.Length > 0)
				{
					string header = projectFile.HeaderText;
					// A null header text means no violation; only an empty or whitespace-only
					// header, or one that is too short, is flagged.
					if (header != null)
					{
						if (header.Trim().Length == 0)
						{
							return true;
						}
						// Blank lines are dropped before counting, so "// a\r\n\r\n// b" counts as
						// 2 lines and fails the default minimum of 3.
						string[] lines = header.Split(new string[] { Environment.NewLine, "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries);
						if (lines != null && lines.Length < this._minHeaderLinesCount)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		#region internal correction method implementations

		/// <summary>Corrective method (Add header to the file "{0}")</summary>
		bool Correct_0(IElementInfo element)
		{
			IProjectFileInfo projectInfo = element as IProjectFileInfo;
			if (projectInfo != null)
			{
				// Inserts the configured template as given; nothing here checks whether the file
				// already has a shorter header.
				projectInfo.AddHeaderText(this._template);
				return true;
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
			// The base call comes first so the attempt is logged even when the option index is
			// unknown.
			base.Correct(correctionOptionIndex); // to log info

			switch (correctionOptionIndex)
			{
				case 0:
					return Correct_0(this.Element);
			}
			return false;
		}
		#endregion
	}
}
