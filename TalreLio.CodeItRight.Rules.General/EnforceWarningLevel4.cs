using System;
using System.Reflection;
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Rules;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.General
{
	/// <summary>
	/// EnforceWarningLevel4
	/// </summary>
	/// <remarks>
	/// 04/23/2009 - Decoded to implement the new modified rule interface.
	/// </remarks>
	[Serializable]
	[ModificationDateAttribute("04/03/2009")]
	[CategoryAttribute("TalreLio.General")]
	public class EnforceWarningLevel4 : TalreLioGeneralRuleBase
	{
		private const string TITLE = @"Enforce Warning Level 4";
		private const SeverityLevel SEVERITY = SeverityLevel.Warning;
		private const RuleScopes SCOPES =
			RuleScopes.ProjectItemCSharpCode |
			RuleScopes.ProjectItemVisualBasicCode |
			RuleScopes.ProjectItemCSharpDesigner |
			RuleScopes.ProjectItemVisualBasicDesigner |
			RuleScopes.ProjectItemCSharpForm |
			RuleScopes.ProjectItemVisualBasicForm |
			RuleScopes.ProjectItemXmlSchema;
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Project;

		#region Properties

		/// <summary>
		/// Get the list of available auto correction options
		/// </summary>
		public override string[] AutoCorrectionOptions
		{
			get
			{
				if (this.Element != null)
				{
					IProjectInfo projectFile = this.Element as IProjectInfo;
					if (projectFile != null)
					{
						return new string[]
						{
							@"Project """ + projectFile.Name + @""" has ""Warning level"" value less than 4."
						};
					}
				}
				return new string[0];
			}
		}
		#endregion //Properties

		/// <summary>
		/// Initializes a new instance of EnforceWarningLevel4 class.
		/// </summary>
		public EnforceWarningLevel4()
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
		public override string ID { get { return "GE00010"; } }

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
					IProjectInfo projectFile = this.Element as IProjectInfo;
					if (projectFile != null)
					{
						return GetGeneralRulesViolationDescription(projectFile.Name);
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
					IProjectInfo projectFile = this.Element as IProjectInfo;
					if (projectFile != null)
					{
						return GetGeneralRulesFixDescription(projectFile.Name);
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
			IProjectInfo projectInfo = element as IProjectInfo;
			// Only C# projects are inspected; Visual Basic projects are never flagged by this
			// rule.
			if (projectInfo != null && projectInfo.Language.Equals(ProjectInfoLanguage.CSharp))
			{
				object warningLevel = projectInfo.GetProperty("WarningLevel");
				if (warningLevel != null)
				{
					try
					{
						// An unboxing cast: a value stored as anything other than a boxed int
						// throws and is swallowed, so the project is not flagged.
						if ((int)warningLevel != 4)
						{
							// Clears the auto-correct flag on every violation; whether Correct can
							// still run depends on how the base class reads this flag.
							this._canCorrect = false;
							return true;
						}
					}
					catch (Exception) { }
				}
			}
			return false;
		}

		#region internal correction method implementations

		/// <summary>Corrective method (Project "{0}" has "Warning level" value less than 4.)</summary>
		bool Correct_0(IElementInfo element)
		{
			IProjectInfo projectInfo = element as IProjectInfo;
			if (projectInfo != null)
			{
				try
				{
					// Any failure while writing the property is swallowed and reported as not
					// corrected.
					projectInfo.SetProperty("WarningLevel", 4);
					return true;
				}
				catch (Exception) { }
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
	}
}
