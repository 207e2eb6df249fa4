/*
 * Flags Visual Basic finalizers whose base class has a finalizer that they never call, and offers
 * one automatic fix that appends the base call. Check decides the violation from the project
 * language, the parent class and the method body. Correct maps option index 0 to AddFinalizeCall,
 * which reads the call text through GetCodeToInsert and inserts it at the end of the method block.
 */
using System;
using System.Resources;

using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Usage
{
	/// <summary>
	/// Finalizers call the base type finalizer.
	/// Fixed rule behavior of CA2220.
	/// </summary>	
	[FxCopMapping("Microsoft.Usage", new string[] { "CA2220:FinalizersShouldCallBaseClassFinalizer" })]
	[Category("TalreLio.Usage")]
	[ModificationDate("03/13/2008")]
	[Serializable]
	public class FinalizersShouldCallBaseClassFinalizer : TalreLioUsageRuleBase
	{
	#region Constants
		
		// rule constants
		private const string TITLE = "Finalizers should call base class finalizer";
		private const SeverityLevel SEVERITY = SeverityLevel.Warning;
		private const RuleScopes SCOPES = RuleScopes.Method | RuleScopes.InternalMethod | RuleScopes.ProtectedMethod | RuleScopes.PublicMethod | RuleScopes.FinalizeMethod;
		// Only Visual Basic is targeted, and Check tests the project language again, so a
		// finalizer in another language yields false even when it is in scope.
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.VisualBasic;

	#endregion
		/// <summary>
		/// Default constructor.
		/// </summary>
		public FinalizersShouldCallBaseClassFinalizer()
		{
			this.Title = TITLE;
			this.Severity = SEVERITY;
			// This is assigned through the overridable AvailableTargets property, so a subclass
			// that overrides it changes the targets set here.
			this.Targets = AvailableTargets;
			this.Scopes = SCOPES;
		}

	#region CirRule Members

		public override string ID
		{
			get
			{
				return "US00006";
			}
		}
		
		public override RuleTargets AvailableTargets
		{
			get
			{
				return AVAILABLE_TARGETS;
			}
		}

		/// <summary>
		/// Checks if the supplied program element violates this rule.
		/// </summary>
		/// <param name="element">Program element to check.</param>
		/// <returns>True if supplied element does not pass 
		/// rule check otherwise false.</returns>
		public override Boolean Check(IElementInfo element)
		{
			// The method returns true to report a violation, and every condition must hold. The
			// element is a method in a Visual Basic project and is a finalizer. Its parent is a
			// class whose base class has a Finalize method. Its body has no base-type Finalize
			// invocation. A null project file or project, or a parent that is not a class, ends in
			// false.
			IMethodInfo elementInfo = element as IMethodInfo;

			if((elementInfo != null)
				&& (elementInfo.ProjectFile != null)
				&& (elementInfo.ProjectFile.Project != null)
				&& (elementInfo.ProjectFile.Project.Language.Equals(ProjectInfoLanguage.VisualBasic))
				&& (UsageRuleUtilities.IsFinalizeMethod(elementInfo)))
			{
				IClassInfo classInfo = elementInfo.Parent as IClassInfo;

				if((classInfo != null)
					&& (UsageRuleUtilities.GetBaseClassFinalizeMethod(classInfo) != null)
					&& (!UsageRuleUtilities.MethodContainsBaseTypeMethodInvocation(elementInfo, "Finalize")))
				{
					return true;
				}
			}
						
			return false;
		}
		
		public override string ViolationDescription
		{
			get
			{
				IMethodInfo methodElement = Element as IMethodInfo;
				
				if(methodElement != null)
				{	
					return GetUsageRulesViolationDescription(methodElement.Parent.FullyQualifiedName);
				}

				return String.Empty;
			}
		}

		public override String CorrectDescription
		{
			get
			{
				return GetUsageRulesFixDescription();
			}
		}

		public override String[] AutoCorrectionOptions
		{
			get
			{
				String[] availableFixOptions = new String[]
				{
					"Add a call of the base type \"Finalize\" method at the end of the method",
				};

				return availableFixOptions;
			}
		}

		/// <summary>
		/// Automatically modifies the program element to remove the rule violation.
		/// Apply the wanted modification by calling the specified method on the element.
		/// </summary>
		/// <returns>True if the violation is removed, otherwise false.</returns>
		public override Boolean Correct(Int32 correctionOptionIndex)
		{
			// Only index 0, which matches the single entry in AutoCorrectionOptions, does
			// anything; any other index returns false.
			base.Correct(correctionOptionIndex);

			switch(correctionOptionIndex)
			{
				case 0:
					return AddFinalizeCall(Element.ToMethodInfo());	
			}

			return false;
		}
		
	#endregion

	#region Private Methods

		private String GetCodeToInsert()
		{	
			// The resource is looked up in this rule's own assembly. The call text is indented
			// with two tabs so it lines up inside the method body.
			ResourceManager resManager = new ResourceManager("TalreLio.CodeItRight.Rules.Usage.Resources.Strings", this.GetType().Assembly);

			String resString = resManager.GetString("BaseFinalizeCallVBString");

			return "\t\t" + resString;
		}

		private Boolean AddFinalizeCall(IMethodInfo methodInfo)
		{
			if(methodInfo == null)
			{
				throw new CirCorrectException("Internal error - Finalizer method not specified.");
			}

			// The appended newline puts the inserted call on its own line. It goes at the end of
			// the block, so the base finalizer runs after the rest of the method. With no block
			// nothing is inserted and the result is false.
			String resString = GetCodeToInsert() + Environment.NewLine;

			if((resString != null)
				&& (resString.Length > 0)
				&& (methodInfo.Block != null))
			{
				methodInfo.InsertCodeBlockAtEnd(resString);
				return true;
			}

			return false;
		}

	#endregion
	}
}
