using System;
using System.Globalization;
using System.Security.Permissions;

using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Rules.Security
{
	/// <summary>Security rules: check if public methods that call Assert are protected.</summary>
	[FxCopMapping("Microsoft.Security", new string[] { "CA2106:SecureAsserts" })]
	[SerializableAttribute()]
	[CategoryAttribute("TalreLio.Security")]
	[ModificationDateAttribute("02/02/2010")]
	public class SecureAsserts : TalreLioSecurityRuleBase
	{
		#region Constants

		private const String TITLE = "Secure asserts";
		private const SeverityLevel SEVERITY = SeverityLevel.CriticalError;
		private const RuleScopes SCOPES = RuleScopes.Ambiences | RuleScopes.Methods | RuleScopes.Delegates | RuleScopes.Constructors |
			RuleScopes.Destructors | RuleScopes.Lambdas | RuleScopes.Accessors | RuleScopes.AnonymousMethods;
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Method;

		#endregion

		#region Fields

		// Set by Check when an exposing caller is found; null means the violation is on the method
		// itself and selects description 0.
		private IMemberInfo _callerMemberInfo = null;

		#endregion

		#region Properties

        /// <summary>Gets the actions for correcting the violations.</summary>
		public override String[] AutoCorrectionOptions
		{
            get
            {
                if (Element != null)
                {
                    IMethodInfo methodInfo = Element as IMethodInfo;
                    if ((methodInfo != null) && (methodInfo.Parent != null))
                    {
                        // Index 0 targets the method and index 1 the declaring type; the order
                        // must match the case labels in Correct.
                        return new String[] 
						{
							String.Format(CultureInfo.InvariantCulture, "Add '{0}' attribute to the '{1}' method", "System.Security.Permissions.PermissionSetAttribute", methodInfo.DisplayName),
							String.Format(CultureInfo.InvariantCulture, "Add '{0}' attribute to the '{1}' type", "System.Security.Permissions.PermissionSetAttribute", methodInfo.Parent.DisplayName)
						};
                    }
                }

                // No options when the element is not a method or has no declaring type, so
                // Correct_1 would have nothing to act on.
                return new String[0];
            }
		}

		#endregion
	
		#region Functions

        /// <summary>Performs the code analysis that determines if the element correpsonds to the rule's specifications.</summary>
        /// <param name="element">The element to check.</param>
        /// <returns>Returns a boolean value indicating if the element corresponds to the rule's specifications.</returns>
		public override Boolean Check(IElementInfo element)
		{
			IMethodInfo methodInfo = element as IMethodInfo;

			if (methodInfo != null)
			{
				// check public or protected methods
				if (SecurityRuleUtilities.HasSecurityCheck(methodInfo))
				{
					return false;
				}
				else if (!SecurityRuleUtilities.HasSecurityAction(methodInfo, SecurityAction.Assert))
				{
					return false;
				}
				else if (SecurityRuleUtilities.IsSecurityCriticalAware(methodInfo))
				{
					return false;
				}

				// Only reached for methods that assert, lack a security check and are not
				// security-critical aware; each earlier branch returns false so later tests never
				// see those cases.
				IMemberInfo[] callers = RuleUtilities.GetCallers(methodInfo);
				if ((callers != null) && (callers.Length > 0))
				{
					for (int i = 0, cnt = callers.Length; i < cnt; ++i)
					{
						IMemberInfo callerMemberInfo = callers[i];
						// The first public caller, or protected caller without its own security
						// check, decides the violation; later callers are not examined, so only
						// one caller is reported.
						if (callerMemberInfo.IsPublic ||
							(callerMemberInfo.IsProtected && !SecurityRuleUtilities.HasSecurityCheck(callerMemberInfo)))
						{
							// Kept on the rule instance so ViolationDescription can name the
							// caller after Check returns; it is never reset here, so a later check
							// that returns true through the no-callers branch keeps the previous
							// caller.
							_callerMemberInfo = callerMemberInfo;
							return true;
						}
					}
				}
				else if (methodInfo.IsPublic || methodInfo.IsProtected) 
				{
					return true;
				}
			}
		
			return false;
		}

		#region Corrections

        /// <summary>Corrects the violations for the specified element.</summary>
        /// <param name="elementInfo">The element for which to correct the violations.</param>
        /// <returns>Returns a boolean indicating if the violations for the element have been corrected.</returns>
		private Boolean Correct_0(IElementInfo elementInfo)
		{
			IMethodInfo methodInfo = elementInfo as IMethodInfo;

			if (methodInfo != null)
			{
				// C# named-argument syntax; replaced with VB syntax below because the text is
				// inserted verbatim into the attribute.
				String securityAction = "Unrestricted = true";
				if ((methodInfo != null) && (methodInfo.ProjectFile != null))
				{
					ProjectInfoLanguage language = ProjectInfoLanguage.CSharp;
					// When the file has no project, the language is looked up through the code
					// element model instead; if that also fails, C# is assumed.
					if (methodInfo.ProjectFile.Project == null)
					{
						IMethod method = CodeElementFactory.GetMethod(methodInfo);
						if ((method != null) && (method.ProjectFile != null) && (method.ProjectFile.Project != null) && (method.ProjectFile.Project.Language == ProjectLanguage.VisualBasic))
						{
							language = ProjectInfoLanguage.VbNet;
						}
					}
					else
					{
						language = methodInfo.ProjectFile.Project.Language;
					}

					if (language == ProjectInfoLanguage.VbNet)
					{
						securityAction = "Unrestricted := True";
					}
				}
                // Adds a LinkDemand for an unrestricted permission set so only fully trusted
                // immediate callers can reach the asserting method.
                methodInfo.AddAttribute("System.Security.Permissions.PermissionSetAttribute", new String[] { "SecurityAction.LinkDemand", securityAction });
				return true;
			}

			// Returns true even when the element is not a method, so Correct reports success
			// without changing anything.
			return true;
		}

        /// <summary>Corrects the violations for the specified element.</summary>
        /// <param name="elementInfo">The element for which to correct the violations.</param>
        /// <returns>Returns a boolean indicating if the violations for the element have been corrected.</returns>
		private Boolean Correct_1(IElementInfo elementInfo)
		{
			IMethodInfo methodInfo = elementInfo as IMethodInfo;

			if ((methodInfo != null) && (methodInfo.Parent != null))
			{
				String securityAction = "Unrestricted = true";
				// Unlike Correct_0, a file without a project falls back to C# syntax without
				// consulting the code element model.
				if ((methodInfo != null) && (methodInfo.ProjectFile != null) && (methodInfo.ProjectFile.Project != null) && (methodInfo.ProjectFile.Project.Language == ProjectInfoLanguage.VbNet))
				{
                    securityAction = "Unrestricted := True";
				}
                // Placing the attribute on the declaring type applies the link demand to every
                // member of that type, not only the asserting method.
                methodInfo.Parent.AddAttribute("System.Security.Permissions.PermissionSetAttribute", new String[] { "SecurityAction.LinkDemand", securityAction });
				return true;
			}

			return true;
		}

		#endregion

		#endregion

        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="SecureAsserts"/> class.</summary>
        public SecureAsserts()
        {
            Title = TITLE;
            Severity = SEVERITY;
            Targets = AvailableTargets;
            Scopes = SCOPES;
        }

        #endregion

        #region Properties

        /// <summary>Gets the rule's ID.</summary>
        /// <remarks><para>The ID is used internally to locate the rule object after its assembly is dynamically loaded.</para></remarks>
        public override String ID
        {
            get { return "SE00011"; }
        }

        /// <summary>Gets the targets that this rule can have.</summary>
        /// <value>A combination of one or multiple values of the <see cref="RuleTargets"/> enumeration.</value>
        public override RuleTargets AvailableTargets
        {
            get { return AVAILABLE_TARGETS; }
        }

        /// <summary>Gets a string indicating the type of violation detected by this rule.</summary>
        /// <value>The description of the violation.</value>
		public override String ViolationDescription
		{
			get 
			{
				if (Element != null)
				{
					IMemberInfo methodInfo = Element as IMemberInfo;
					if (methodInfo != null)
					{
						if (_callerMemberInfo == null)
						{
							// Description 0 covers a public or protected method with no callers;
							// description 1 also names the exposing caller and its type.
							return GetSecurityRulesViolationDescription(0, methodInfo.DisplayName);
						}
						else if (_callerMemberInfo.Parent != null)
						{
							// A caller without a declaring type yields an empty description.
							return GetSecurityRulesViolationDescription(1, methodInfo.DisplayName, _callerMemberInfo.DisplayName, _callerMemberInfo.Parent.DisplayName);
						}
					}
				}

				return String.Empty;
			}
		}

        /// <summary>Gets a string indicating the type of correction proposed by this rule.</summary>
        /// <value>The description of the correction.</value>
        public override String CorrectDescription
        {
            get
            {
                if (Element != null)
                {
                    IMethodInfo methodInfo = Element as IMethodInfo;
                    if ((methodInfo != null) && (methodInfo.Parent != null))
                    {
                        String securityAction = "Unrestricted = true";
						// Same language test as Correct_1, so the text shown matches the syntax
						// that option would insert.
						if ((methodInfo != null) && (methodInfo.ProjectFile != null) && (methodInfo.ProjectFile.Project != null) && (methodInfo.ProjectFile.Project.Language == ProjectInfoLanguage.VbNet))
						{
                            securityAction = "Unrestricted := True";
						}
                        return GetSecurityRulesFixDescription(methodInfo.DisplayName, methodInfo.Parent.DisplayName, securityAction);
                    }
                }

                return String.Empty;
            }
        }

        #endregion

        #region Functions

        /// <summary>Corrects the violations using the specified correction option.</summary>
        /// <param name="correctionOptionIndex">The index of the correction option.</param>
        /// <returns>Returns a boolean indicating if the violations have been corrected.</returns>
		public override Boolean Correct(Int32 correctionOptionIndex)
		{
			// The base call runs before the switch; an out-of-range index still reaches it and
			// then returns false.
			base.Correct(correctionOptionIndex);

			switch (correctionOptionIndex)
			{
				case 0: // Add PermissionSet attribute to the method
					// Permission demand 
					return Correct_0(Element);

				case 1: // Add PermissionSet attribute to the type
					// Permission demand 
					return Correct_1(Element);
			}

			return false;
		}

		#endregion
	}
}
