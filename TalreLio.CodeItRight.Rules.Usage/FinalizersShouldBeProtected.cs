using System;

using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Usage
{
	/// <summary>
	/// Finalizers should be protected.
	/// </summary>
	/// <remarks>
	/// This rule will be triggered on finalize methods that are not protected.<br></br>
	/// This rule is automatically detecting a code elements that can be automatically corrected.
	/// </remarks>
	[FxCopMapping("Microsoft.Usage",
	              "CA2221:FinalizersShouldBeProtected")]
	[Category("TalreLio.Usage")]
	[ModificationDate("10/22/2010")]
	[Serializable]
	public class FinalizersShouldBeProtected : TalreLioUsageRuleBase
	{
		#region Constants

		private const String TITLE = "Finalizers should be protected";

		/// <summary>
		/// Severity of this rule
		/// </summary>
		private const SeverityLevel SEVERITY = SeverityLevel.Error;

		/// <summary>
		/// All rule scopes
		/// </summary>
		private const RuleScopes SCOPES = RuleScopes.All;

		/// <summary>
		/// Available targets
		/// </summary>
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Methods;

		#endregion // Constants

		#region Implementation of abstract methods

		/// <summary>
		/// Checks if current rule breaks the type declaration
		/// </summary>
		/// <param name="element">Element that should be checked</param>
		/// <returns>
		/// True is to return if the element breaks the rule; otherwise false.
		/// </returns>
		public override Boolean Check(IElementInfo element)
		{
			IMethodInfo methodInfo = element as IMethodInfo;
			// Only Visual Basic Finalize methods are checked. In C#, destructor syntax allows no
			// access modifier, so there is nothing there to change.
			if ((methodInfo != null) && (methodInfo.ProjectFile != null) &&
				 (methodInfo.ProjectFile.Project != null) &&
				 methodInfo.ProjectFile.Project.Language.Equals(ProjectInfoLanguage.VisualBasicNet) &&
				 UsageRuleUtilities.IsFinalizeMethod(methodInfo) &&
				 !methodInfo.IsProtected)
			{
				return true;
			}

			return false;
		}

		#endregion // Implementation of abstract methods

		#region Constructor

		/// <summary>
		/// Creates an instance of <c>FinalizersShouldBeProtected</c> object.
		/// </summary>
		public FinalizersShouldBeProtected()
		{
			Title		= TITLE;
			Severity	= SEVERITY;
			Targets		= AvailableTargets;
			Scopes		= SCOPES;
		}

		#endregion // Constructor

		#region Properties

		#region ID

		public override String ID
		{
			get { return "US00005"; }
		}

		#endregion // ID

		#region AvailableTargets

		/// <summary>
		/// List of the available targets for this rule
		/// </summary>
		public override RuleTargets AvailableTargets
		{
			get { return AVAILABLE_TARGETS; }
		}

		#endregion // AvailableTargets

		#region ViolationDescription

		/// <summary>
		/// Gets the current rule violation description
		/// </summary>
		public override String ViolationDescription
		{
			get 
			{
				IMethodInfo methodInfo = Element as IMethodInfo;
				if ((methodInfo != null) && (methodInfo.ProjectFile != null))
				{
					// The word for protected comes from the project file, so it matches the
					// language, for example Protected in Visual Basic.
					return GetUsageRulesViolationDescription(
						methodInfo.Parent.FullyQualifiedName,
						AmbienceProxy.ConvertModifiers(methodInfo.ProjectFile, MemberInfoModifiers.Protected));
				}

				// nothing to show
				return String.Empty;
			}
		}

		#endregion // ViolationDescription

		#region CorrectDescription

		/// <summary>
		/// Gets the current rule fix description
		/// </summary>
		public override String CorrectDescription
		{
			get
			{
				IMethodInfo methodInfo = Element as IMethodInfo;
				if ((methodInfo != null) && (methodInfo.ProjectFile != null))
				{
					return GetUsageRulesFixDescription(
						AmbienceProxy.ConvertModifiers(methodInfo.ProjectFile, MemberInfoModifiers.Protected));
				}

				return String.Empty;
			}
		}

		#endregion // CorrentDescription

		#region AutoCorrectionOptions

		/// <summary>
		/// Gets correction context menu item text
		/// </summary>
		public override String[] AutoCorrectionOptions
		{
			get 
			{ 
				if (Element != null)
				{
					IMethodInfo methodInfo = Element as IMethodInfo;
					if ((methodInfo != null) && (methodInfo.ProjectFile != null))
					{
						return new String[] { "Change the finalizer to be " +
							AmbienceProxy.ConvertModifiers(methodInfo.ProjectFile, MemberInfoModifiers.Protected) };
					}
				}
                return new String[0];
			}
		}

		#endregion // AutoCorrectItemText

		#endregion // Properties

		#region Methods

		#region Correct_0

		private static Boolean Correct_0(IMethodInfo methodInfo)
		{
			if (methodInfo == null)
			{
				throw new CirCorrectException("Internal error - Finalizer method not specified.");
			}

			// This guards against a correction on a method that Check would not have reported.
			if (methodInfo.IsProtected)
			{
				throw new CirCorrectException("Finalizer method not marked as protected.");
			}

			// A correction is refused on a method of a sealed type, and an error is thrown that
			// names the sealed modifier in the project's language.
			if (methodInfo.Parent.IsSealed)
			{
				// get the modifiers from the parent element
				throw new CirCorrectException(String.Format("The type \"{0}\" marked as {1}.",
					methodInfo.Parent.FullyQualifiedName, 
					AmbienceProxy.ConvertModifiers(methodInfo.ProjectFile, MemberInfoModifiers.Sealed)));
			}

			// getting code element modifiers
			MemberInfoModifiers modifiers = methodInfo.Modifiers;

			// "Finalize" method should be protected
			RuleUtilities.SetAccessibilityModifiers(ref modifiers,
				MemberInfoModifiers.Protected);

			// set new modifiers for the finalizer member
			methodInfo.SetModifier(modifiers);

			return true;
		}

		#endregion // Correct_0

		#region Correct(Int32 correctionOptionIndex)

		/// <summary>
		/// Tries to correct current rule broken on the selected element
		/// </summary>
		/// <param name="correctionOptionIndex">Index of correction option to correction</param>
		/// <returns>
		/// True if correction was completed successfully; otherwise false.
		/// </returns>
		public override Boolean Correct(Int32 correctionOptionIndex)
		{
			base.Correct(correctionOptionIndex);

			switch (correctionOptionIndex)
			{
				case 0:
					// ToMethodInfo is called on Element directly, so Correct must only run when an
					// element is set.
					return Correct_0(Element.ToMethodInfo());
			}

			return false;
		}

		#endregion // Correct(Int32 correctionOptionIndex)

		#endregion // Methods
	}
}
