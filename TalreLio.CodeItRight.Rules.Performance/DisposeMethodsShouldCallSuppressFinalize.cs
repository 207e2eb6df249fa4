using System;
using System.Text;
using System.Reflection;
using System.Diagnostics.CodeAnalysis;
using System.Resources;

using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Performance
{
	/// <summary>
	/// Rule for object performance:
	/// - dispose methods should call suppress finalize
	/// </summary>
	[Serializable]
	[Category("TalreLio.Performance")]
	[FxCopMapping("Microsoft.Performance", new string[] { "CA1816:DisposeMethodsShouldCallSuppressFinalize" })]
	[ModificationDate("03/13/2008")]
	public class DisposeMethodsShouldCallSuppressFinalize : TalreLioPerformanceRuleBase
	{
		#region Constants

		private const string TITLE              = "Dispose methods should call SuppressFinalize";
		private const SeverityLevel SEVERITY    = SeverityLevel.Warning;
		// Check inspects the class's members (its Dispose method and finalizer).
		private const RuleScopes SCOPES         = RuleScopes.TypeInternals | RuleScopes.Namespaces;
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Class;

		#endregion

		#region Fields

		// The Dispose method found by the last successful Check. Correct_0 and the description
		// properties rely on it still matching the current Element.
		private IMethodInfo _disposeMethodInfo;

		#endregion

		#region Properties

		/// <summary>
		/// Update IRule.AutoCorrectionOptions: initialize if already initialized
		/// </summary>
		public override string[] AutoCorrectionOptions
		{
			get
			{
				if (Element != null)
				{
					return new string[] {"Add a call to \"SuppressFinalize(System.Object)\" to the \"Dispose\" method"};
				}
				return new string[0];
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// See if the object meets this rule. 
		/// </summary>
		/// <param name="element">Object that is checked.</param>
		/// <returns><b>true</b> if the object meets the requirements, or <b>false</b> otherwise.</returns>
		public override bool Check(IElementInfo element)
		{
			// Need here the Dispose and the Finalize methods.

			ITypeMembersInfo typeMembersInfo = element as ITypeMembersInfo;
			if (typeMembersInfo != null)
			{
				// Only types assignable to IDisposable are considered; the others are never
				// reported.
				if (typeMembersInfo.IsAssignableFrom("System.IDisposable"))
				{
					IMethodInfo disposeMethodInfo = UsageRuleUtilities.FindDisposeMethod(typeMembersInfo);
					if (disposeMethodInfo != null)
					{
						// The project language decides how a finalizer is looked up, so a missing
						// project file or project means no violation.
						if (disposeMethodInfo.ProjectFile != null && disposeMethodInfo.ProjectFile.Project != null)
						{
							IMethodInfo finalizeMethodInfo = null;

							// if here, the Dispose method was found and the language bit set
							ProjectInfoLanguage projectLanguage = disposeMethodInfo.ProjectFile.Project.Language;
							// In C# the finalizer is a destructor, and in VB it is a Finalize
							// override. For other languages finalizeMethodInfo stays null and
							// nothing is reported.
							if (projectLanguage.Equals(ProjectInfoLanguage.CSharp))
							{
								// c# language
								finalizeMethodInfo = UsageRuleUtilities.FindDestructor(typeMembersInfo);
							}
							else if (projectLanguage.Equals(ProjectInfoLanguage.VisualBasic))
							{
								// VB language
								finalizeMethodInfo = UsageRuleUtilities.FindFinalizeMethod(typeMembersInfo);
							}

							// A type without a finalizer is not reported, even if Dispose lacks
							// the call.
							if (finalizeMethodInfo != null)
							{
								// now we analyze the Dispose method body, looking specifically for the call to the SuppressFinalize method
								if (UsageRuleUtilities.MethodContainsMethodInvocation(disposeMethodInfo, "SuppressFinalize") == false)
								{
									_disposeMethodInfo = disposeMethodInfo;
									// The violation is shown on the Dispose method rather than on
									// the type that was checked.
									SetDisplayedElement(disposeMethodInfo);
									return true;
								}
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Adds the SuppressFinalize call to the end of the Dispose method body.
		/// </summary>
		private bool Correct_0(IElementInfo elementInfo)
		{
			IMethodInfo disposeMethodInfo = _disposeMethodInfo;
			if (disposeMethodInfo == null)
			{
				// This is reached only if Correct runs without a prior successful Check on this
				// instance.
				throw new CirCorrectException("Internal error - Dispose method not specified.");
			}

			string codeToInsert = GetCodeToInsert(disposeMethodInfo);
			// Nothing is changed for an unsupported language (empty code) or a Dispose method
			// without a body.
			if (!string.IsNullOrEmpty(codeToInsert) && disposeMethodInfo.Block != null)
			{
				// The using for System is added to the declaring type's file before the call is
				// appended.
				SaveCommandUtilities.InsertUsings("System", disposeMethodInfo.Parent, disposeMethodInfo.ProjectFile);
				disposeMethodInfo.InsertCodeBlockAtEnd(codeToInsert, null);
				return true;
			}
			return false;
		}

		#endregion

		#region Constructor

		public DisposeMethodsShouldCallSuppressFinalize()
			: base()
		{
			Title = TITLE;
			Severity = SEVERITY;
			Targets = AvailableTargets;
			Scopes = SCOPES;
		}

		#endregion

		#region TalreLioRuleBase Implementation

		/// <summary>
		/// Gets a value indicating the unique ID of the rule.
		/// </summary>
		public override string ID
		{
			get
			{
				return "PE00001";
			}
		}

		/// <summary>
		/// Gets a value indicating the <see cref="TalreLio.CodeItRight.Sdk.Core.Rules.RuleTargets"/> that this rule handles.
		/// </summary>
		public override RuleTargets AvailableTargets
		{
			get
			{
				return AVAILABLE_TARGETS;
			}
		}

		/// <summary>
		/// Allows the user to get a short description specifying the object that violates a rule.
		/// For example, for the ClassNaming rule it will write: "Bad class name 'GClass'"
		/// </summary>
		public override string ViolationDescription
		{
			get
			{
				if ((Element != null) && (_disposeMethodInfo != null))
				{
					// Parent is dereferenced without a null check; this relies on the Dispose
					// method always having a declaring type.
					return GetPerformanceRulesViolationDescription(_disposeMethodInfo.Parent.FullyQualifiedName);
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Gets a short description telling the end-user about how the object is corrected.
		/// </summary>
		public override string CorrectDescription
		{
			get
			{
				if ((Element != null) && (_disposeMethodInfo != null))
				{
					// Description index 0 is for C# and index 1 is for VB. Other languages get an
					// empty string.
					ProjectInfoLanguage projectLanguage = _disposeMethodInfo.Parent.Project.Language;
					if (projectLanguage.Equals(ProjectInfoLanguage.CSharp))
					{
						// c# language
						return GetPerformanceRulesFixDescription(0);
					}
					else if (projectLanguage.Equals(ProjectInfoLanguage.VisualBasic))
					{
						// VB language
						return GetPerformanceRulesFixDescription(1);
					}
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Performs the actual object code correction.
		/// </summary>
		/// <param name="correctionOptionIndex">Indicates the number of the user selected option via IRule.AutoCorrectionOptions.</param>
		/// <returns><b>true</b> if the object was corrected, or <b>false</b> if no correction was needed.</returns>
		public override bool Correct(int correctionOptionIndex)
		{
			base.Correct(correctionOptionIndex);
			switch (correctionOptionIndex)
			{
				// Adds the call line of code to the end of the Dispose method body.
				case 0: return Correct_0(Element);
			}
			return false;
		}

		/// <summary>
		/// Gets the language dependent code which must be inserted into the Dispose method body.
		/// </summary>
		/// <param name="methodInfo">The Dispose method.</param>
		/// <returns>The code to insert, or an empty string if the language is not supported.</returns>
		private string GetCodeToInsert(IMethodInfo methodInfo)
		{
			if (methodInfo.ProjectFile != null && methodInfo.ProjectFile.Project != null)
			{
				ProjectInfoLanguage projectLanguage = methodInfo.ProjectFile.Project.Language;
				// The resources are looked up by this name in the rule's own assembly. Renaming
				// the resource file breaks the lookup.
				ResourceManager resourceManager = new ResourceManager("TalreLio.CodeItRight.Rules.Performance.Resources.Strings", this.GetType().Assembly);
				if (projectLanguage.Equals(ProjectInfoLanguage.CSharp))
				{
					// The two tabs indent the inserted line inside the method body.
					return "\t\t" + resourceManager.GetString("SuppressFinalizeCallCSharpString");
				}
				else if (projectLanguage.Equals(ProjectInfoLanguage.VisualBasic))
				{
					return "\t\t" + resourceManager.GetString("SuppressFinalizeCallVBString");
				}
			}
			// Returned when there is no project or the language is unsupported. Correct_0 treats
			// this as "nothing to insert".
			return string.Empty;
		}
		#endregion
	}
}
