using System;
using System.Globalization;
using System.Security.Permissions;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Rules;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Security
{
	/// <summary>
	/// Implements the CA2109 - Review visible event handlers rule.
	/// </summary>
	/// <remarks>
	/// This rule is mapped to the FxCop rule "Microsoft.Security : CA2109 : ReviewVisibleEventHandlers"
	/// </remarks>
	[Serializable]
	[Category("TalreLio.Security")]
	[FxCopMapping("Microsoft.Security", new string[] { "CA2109:ReviewVisibleEventHandlers" })]
	[ModificationDate("10/22/2010")]
	public class ReviewVisibleEventHandlers : TalreLioSecurityRuleBase
	{
		#region Constants

		private const string TITLE = "Review visible event handlers";
		private const SeverityLevel SEVERITY = SeverityLevel.Error;
		// Visible (public and protected) methods are scanned, as the built-in profile scans them.
		private const RuleScopes SCOPES = RuleScopes.Public | RuleScopes.Protected;
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Method;

		#endregion

		#region Private enums

		private enum CorrectOptions : int
		{
			PublicEventHandler = 0,
			PublicEventArgsExposed = 1

		}

		#endregion

		#region Private fields

		// Set by Check and read by ViolationDescription, so the description always reflects the
		// branch of the most recent Check call on this instance.
		private CorrectOptions _options;

		#endregion

		#region Public methods overrides

		/// <summary>
		/// Gets array of strings which are description of auto-corrections options.
		/// </summary>
		public override string[] AutoCorrectionOptions
		{
			get
			{
				if (Element != null)
				{
					IMethodInfo methodInfo = Element as IMethodInfo;
					if (methodInfo != null && methodInfo.ProjectFile != null)
					{
						return new string[]
						{
							String.Format(CultureInfo.InvariantCulture, "Change '{0}' method modifier to '{1}'", 
								methodInfo.DisplayName, AmbienceProxy.ConvertModifiers(methodInfo.ProjectFile, MemberInfoModifiers.Protected)),
							String.Format(CultureInfo.InvariantCulture, "Change '{0}' method modifier to '{1}'", 
								methodInfo.DisplayName, AmbienceProxy.ConvertModifiers(methodInfo.ProjectFile, MemberInfoModifiers.Internal))
						};
					}
				}

				return new string[0];
			} // get AutoCorrectionOptions
		} // AutoCorrectionOptions

		#endregion

		#region Overriden Methods

		// Flags methods of classes or structs that are either event handlers or take an EventArgs
		// parameter while carrying a LinkDemand or Demand. Virtual and override members and
		// ASP.NET projects are skipped.
		public override bool Check(IElementInfo element)
		{
			IMethodInfo methodInfo = element as IMethodInfo;
			if (methodInfo != null && methodInfo.Parent != null)
			{
				IClassInfo classInfo = methodInfo.Parent as IClassInfo;
				if (classInfo != null || methodInfo.Parent is IStructInfo)
				{
					// Ignore override and virtual methods
					if (methodInfo.IsVirtual || methodInfo.IsOverride)
						return false;

					// Ignore methods of ASP.NET projects
					IProjectInfo projectInfo = methodInfo.Parent.Project;
					if (projectInfo != null && RuleUtilities.IsAspProject(projectInfo))
						return false;

					// The event-handler test runs first, so a method matching both conditions is
					// always reported as PublicEventHandler.
					if (RuleUtilities.IsEventHandler(methodInfo))
					{
						_options = CorrectOptions.PublicEventHandler;
						return true;
					}
					else if (IsEventArgsExposed(methodInfo) && SecurityRuleUtilities.HasSecurityAction(methodInfo, SecurityAction.LinkDemand, SecurityAction.Demand))
					{
						_options = CorrectOptions.PublicEventArgsExposed;
						return true;
					}
				}
			}

			return false;
		}

		#endregion

		#region Auto-Corrections

		// Narrows the method to protected. If the method is referenced outside its type, protected
		// would break those callers, so the internal option is preselected and the correction is
		// aborted with an exception.
		private bool Correct_0(IElementInfo elementInfo)
		{
			IMethodInfo methodInfo = elementInfo as IMethodInfo;

			if (methodInfo != null)
			{
				// Check if the method is used outside of the parent type
				if ( RuleUtilities.IsMemberUsedOutsideParentType(methodInfo) )
				{
					// Activate the change modifier option
					if (AutoCorrectionOptions != null && AutoCorrectionOptions.Length > 1)
						SelectedCorrectionIndex = 1;
					
					throw new CirCorrectException("The method is used outside of parent type.");
				}

				// The accessibility flags are replaced but other flags are kept.
				MemberInfoModifiers modifiers = methodInfo.Modifiers;

				RuleUtilities.SetAccessibilityModifiers(ref modifiers, MemberInfoModifiers.Protected);

				// Be sure that the "Virtual" modifier is removed
				if ( (modifiers & MemberInfoModifiers.Virtual) == MemberInfoModifiers.Virtual)
					modifiers ^= MemberInfoModifiers.Virtual;
			
				methodInfo.SetModifier(modifiers);

				return true;
			}

			throw new CirCorrectException("Internal error - The method not specified.");
		} // Correct_0

		// Narrows the method to internal, which keeps callers inside the same assembly working.
		private bool Correct_1(IElementInfo elementInfo)
		{
			IMethodInfo methodInfo = elementInfo as IMethodInfo;

			if (methodInfo != null)
			{
				MemberInfoModifiers modifiers = methodInfo.Modifiers;

				RuleUtilities.SetAccessibilityModifiers(ref modifiers, MemberInfoModifiers.Internal);

				methodInfo.SetModifier(modifiers);

				return true;
			}

			throw new CirCorrectException("Internal error - The method not specified.");
		} // Correct_1
		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the ReviewVisibleEventHandlers rule.
		/// </summary>
		public ReviewVisibleEventHandlers()
		{
			Title = TITLE;
			Severity = SEVERITY;
			Targets = AvailableTargets;
			Scopes = SCOPES;
		}
		#endregion

		#region Private methods

		// Returns true as soon as any parameter is EventArgs or assignable from it. A null
		// parameter array or a parameter without a type counts as no match.
		private bool IsEventArgsExposed(IMethodInfo methodInfo)
		{
			IParameterInfo[] paramsInfo = methodInfo.GetParameters();
			if (paramsInfo != null)
			{
				bool caseSensetive = methodInfo.CaseSensitive;
				for (int i = 0, count = paramsInfo.Length; i < count; i++)
				{
					IParameterInfo paramInfo = paramsInfo[i];

					IReturnTypeInfo type = paramInfo.ReturnType;
					if (type != null)
					{
						ITypeInfo returnType = type.GetType();
						if (returnType != null)
						{
							// Check if the parameter is EventArgs or a derived from EventArgs
							if ( String.Compare(returnType.FullyQualifiedName, "System.EventArgs", 
								!caseSensetive, CultureInfo.InvariantCulture) == 0 ||
								returnType.IsAssignableFrom("System.EventArgs") )
							{
								return true;
							}
						}
					}
				}
			}

			return false;
		}

		#endregion

		#region Presentation methods
		
		/// <summary>
		/// Gets the rule unique identifier.
		/// </summary>
		public override string ID
		{
			get { return "SE00015"; }
		}

		/// <summary>
		/// Gets available targets for current rule.
		/// </summary>
		public override RuleTargets AvailableTargets
		{
			get { return AVAILABLE_TARGETS; }
		}

		/// <summary>
		/// Gets the violation description for a specific element.
		/// </summary>
		public override string ViolationDescription
		{
			get
			{
				if (Element != null)
				{
					IMethodInfo methodInfo = Element as IMethodInfo;
					if (methodInfo != null)
					{
						// An unmatched option falls through to an empty description.
						switch(_options)
						{
							case CorrectOptions.PublicEventHandler:

								return GetSecurityRulesViolationDescription((int)CorrectOptions.PublicEventHandler, methodInfo.DisplayName);

							case CorrectOptions.PublicEventArgsExposed:

								return GetSecurityRulesViolationDescription((int)CorrectOptions.PublicEventArgsExposed, methodInfo.DisplayName);
						}
					}
				}

				return String.Empty;
			}
		}

		/// <summary>
		/// Gets the correct description for a specific element.
		/// </summary>
		public override string CorrectDescription
		{
			get
			{
				if (Element != null)
				{
					IMethodInfo methodInfo = Element as IMethodInfo;

					if (methodInfo != null && methodInfo.ProjectFile != null)
					{
						return GetSecurityRulesFixDescription(methodInfo.DisplayName, 
							AmbienceProxy.ConvertModifiers(methodInfo.ProjectFile, MemberInfoModifiers.Protected),
							AmbienceProxy.ConvertModifiers(methodInfo.ProjectFile, MemberInfoModifiers.Internal));
					}
				}

				return String.Empty;
			}
		}

		/// <summary>
		/// Corrects the violation for a specific element.
		/// </summary>
		public override bool Correct(int correctionOptionIndex)
		{
			base.Correct(correctionOptionIndex);

			// Index 0 maps to the protected option and 1 to the internal option, in the same order
			// as AutoCorrectionOptions.
			switch(correctionOptionIndex)
			{
				case 0:

					return Correct_0(Element);

				case 1:

					return Correct_1(Element);
			}

			return false;
		} // Correct
		#endregion
	} // ReviewVisibleEventHandlers
} // TalreLio.CodeItRight.Rules.Security
