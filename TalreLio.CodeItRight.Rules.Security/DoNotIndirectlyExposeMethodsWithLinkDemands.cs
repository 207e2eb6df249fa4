using System;
using System.Globalization;
using System.Security.Permissions;

using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Rules;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Security
{
	/// <summary>Security rules: check for callers without a demand that expose methods protected by link demands.</summary>
	[FxCopMapping("Microsoft.Security", new string[] { "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands" })]
	[SerializableAttribute()]
	[CategoryAttribute("TalreLio.Security")]
	[ModificationDateAttribute("10/22/2010")]
	public class DoNotIndirectlyExposeMethodsWithLinkDemands : TalreLioSecurityRuleBase
	{
		#region Constants

		private const String TITLE = "Do not indirectly expose methods with link demands";
		private const SeverityLevel SEVERITY = SeverityLevel.CriticalError;
		private const RuleScopes SCOPES = RuleScopes.Methods | RuleScopes.Delegates | RuleScopes.Lambdas | RuleScopes.Accessors;
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Method;

		#endregion

		#region Fields

		private IMemberInfo _callerMemberInfo = null;
		private IAttributeInfo[] _attributes = null;

		#endregion

		#region Properties

        /// <summary>Gets the actions for correcting the violations.</summary>
		public override String[] AutoCorrectionOptions
		{
            get
            {
                if (Element != null)
                {
					IMemberInfo methodInfo = Element as IMemberInfo;
                    if ((methodInfo != null) && (_callerMemberInfo != null))
					{
						String attributesText = SecurityRuleUtilities.GetAttributesText(_attributes);
						// An empty attribute text yields no options, which keeps Correct from
						// being offered when Correct_0 would add nothing.
						if ((attributesText != null) && (attributesText.Length > 0))
						{
							return new String[] 
							{
								String.Format(CultureInfo.InvariantCulture, "Add '{0}' attribute to the '{1}' member", attributesText, _callerMemberInfo.DisplayName)
							};
						}
					}
                }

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
				// check methods protected by link demands
				if (SecurityRuleUtilities.HasSecurityAction(methodInfo, SecurityAction.LinkDemand))
				{
					IMemberInfo[] callers = RuleUtilities.GetCallers(methodInfo);
					if (callers != null)
					{
						for (int i = 0, cnt = callers.Length; i < cnt; ++i)
						{
							IMemberInfo callerMemberInfo = callers[i];
							// A caller is exposing when it has neither a LinkDemand nor a Demand,
							// and is either not security-critical aware or is itself security
							// critical with the true flag.
							if (!SecurityRuleUtilities.HasSecurityAction(callerMemberInfo, SecurityAction.LinkDemand, SecurityAction.Demand) && 
								(!SecurityRuleUtilities.IsSecurityCriticalAware(callerMemberInfo) || SecurityRuleUtilities.IsSecurityCritical(callerMemberInfo, true)))
							{
								if (callerMemberInfo.ProjectFile != null)
								{
									IProjectInfo projectInfo = callerMemberInfo.ProjectFile.Project;
									if (projectInfo != null) 
									{
										IAssemblyInfo assemblyInfo = projectInfo.AssemblyInfo;
										// Skips callers in strong-named assemblies without
										// AllowPartiallyTrustedCallersAttribute, because only
										// fully trusted code can call into such assemblies.
										if ((assemblyInfo != null) && projectInfo.HasStrongName && 
											!RuleUtilities.HasAttribute(assemblyInfo, "System.Security.AllowPartiallyTrustedCallersAttribute", projectInfo.CaseSensitive))
										{
											// Moves on to the next caller; a caller whose project
											// or assembly info is missing is not skipped and stays
											// reportable.
											continue;
										}
									}
								}

								// The link-demand attributes are taken from the called method, not
								// the caller, so the fix copies the same demands onto the caller.
								IAttributeInfo[] linkDemandAttributes = SecurityRuleUtilities.GetSecurityActionAttributes(methodInfo, SecurityAction.LinkDemand);
								// With no attribute found, this caller is passed over even though
								// the method was detected as link-demanded.
								if ((linkDemandAttributes != null) && (linkDemandAttributes.Length > 0))
								{
									_callerMemberInfo = callerMemberInfo;
									_attributes = linkDemandAttributes;
									// The reported location moves to the caller, since the fix is
									// applied there rather than to the checked method.
									SetDisplayedElement(_callerMemberInfo);
									return true;
								}
							}
						}
					}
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

			if ((methodInfo != null) && (_callerMemberInfo != null))
			{
				if ((_attributes != null) && (_attributes.Length > 0))
				{
					// All argument texts are read before any attribute is added, so adding
					// attributes to the caller cannot affect the texts read from the called
					// method.
					Int32 attributesCount = _attributes.Length;
					String[] attributeArgumentsText = new String[attributesCount];
					for (Int32 i = 0; i < attributesCount; ++i)
					{
						IAttributeInfo attribute = _attributes[i];
						attributeArgumentsText[i] = attribute.GetArgumentsText();
					}

					for (Int32 i = 0; i < attributesCount; ++i)
					{
						IAttributeInfo attribute = _attributes[i];

						String attributeName = attribute.Name;
						// Attributes with no name are skipped, but the method still returns true.
						if ((attributeName != null) && (attributeName.Length > 0))
						{
							_callerMemberInfo.AddAttribute(attribute.Name, attributeArgumentsText[i]);
						}
					}

					return true;
				}
			}

			// Also returns true when there is nothing to copy, so the caller is left unchanged yet
			// the correction reports success.
			return true;
		}

		#endregion

		#endregion

        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="DoNotIndirectlyExposeMethodsWithLinkDemands"/> class.</summary>
        public DoNotIndirectlyExposeMethodsWithLinkDemands()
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
            get { return "SE00009"; }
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
					if ((methodInfo != null) && (_callerMemberInfo != null))
					{
						IProjectFileInfo projectFileInfo = methodInfo.ResolveProjectFile();
						if (projectFileInfo != null)
						{
							// The modifier text reads "protected" for a non-protected member and
							// "protected internal" for a protected one; both are converted to the
							// project's language syntax.
							MemberInfoModifiers modifiers = MemberInfoModifiers.Protected;
							if (methodInfo.IsProtected)
							{
								modifiers = MemberInfoModifiers.ProtectedInternal;
							}
							return GetSecurityRulesViolationDescription(AmbienceProxy.ConvertModifiers(projectFileInfo, modifiers), methodInfo.DisplayName, _callerMemberInfo.DisplayName);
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
					IMemberInfo methodInfo = Element as IMemberInfo;
                    if ((methodInfo != null) && (_callerMemberInfo != null))
					{
						String attributesText = SecurityRuleUtilities.GetAttributesText(_attributes);
						if ((attributesText != null) && (attributesText.Length > 0))
						{
							return GetSecurityRulesFixDescription(attributesText, _callerMemberInfo.DisplayName);
						}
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
			base.Correct(correctionOptionIndex);

			switch (correctionOptionIndex)
			{
				case 0: // Add security attributes
					return Correct_0(Element);
			}

			return false;
		}

		#endregion
	}
}
