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
	/// EnforceTreatCompilerWarningsAsErrors
	/// </summary>
	/// <remarks>
	/// 04/23/2009 - Decoded to implement the new modified rule interface.
	/// </remarks>
	[Serializable]
	[ModificationDateAttribute("04/23/2009")]
	[CategoryAttribute("TalreLio.General")]
	public class EnforceTreatCompilerWarningsAsErrors : TalreLioGeneralRuleBase
	{
		private const string TITLE = @"Enable Treat Compiler Warnings As Errors option";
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
							@"Enable option ""Treat warnings as errors"" for project """ + projectFile.Name + @""""
						};
					}
				}
				return new string[0];
			}
		}
		#endregion //Properties

		/// <summary>
		/// Initializes a new instance of EnforceTreatCompilerWarningsAsErrors class.
		/// </summary>
		public EnforceTreatCompilerWarningsAsErrors()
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
		public override string ID { get { return "GE00009"; } }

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
			if (projectInfo != null)
			{
				// A project that does not expose this property at all returns null and is not
				// flagged.
				object treatWarningsAsErrors = projectInfo.GetProperty("TreatWarningsAsErrors");
				if (treatWarningsAsErrors != null)
				{
					try
					{
						// Only an explicit false is a violation; a value that is not a boxed bool
						// throws on unboxing and is silently ignored.
						if ((bool)treatWarningsAsErrors == false)
						{
							// Same pattern as the warning-level rule: auto-correct is turned off
							// whenever a violation is found.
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

		/// <summary>Corrective method (Enable option "Treat warnings as errors" for project "{0}")</summary>
		bool Correct_0(IElementInfo element)
		{
			IProjectInfo projectInfo = element as IProjectInfo;
			if (projectInfo != null)
			{
				try
				{
					// The property is set to a boxed bool, matching the type Check unboxes.
					projectInfo.SetProperty("TreatWarningsAsErrors", true);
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
