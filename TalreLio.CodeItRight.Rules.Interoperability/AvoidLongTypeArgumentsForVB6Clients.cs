using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Rules;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Rules.Interoperability
{
	/// <summary>
	/// Provides members for handling arguments that are passed between Visual Basic 6.0 clients and managed components.
	/// </summary>
	[FxCopMapping("Microsoft.Interoperability", new string[] { "CA1406:AvoidInt64ArgumentsForVB6Clients" })]
	[ModificationDate("09/21/2009")]
	[Serializable]
    [Category("TalreLio.Interoperability")]
	public class AvoidLongTypeArgumentsForVB6Clients : TalreLioInteroperabilityRuleBase
	{
        #region Fields Region

		// Holds the parameter found by the last successful Check; the correction methods and the
		// description properties read it, so a Check that returns false leaves the previous value
		// in place.
		private IParameterInfo _parameterInfo;
        
        private const string TITLE = "Avoid Long type arguments for VB6 clients";
        private const SeverityLevel SEVERITY = SeverityLevel.Warning;
        private const RuleScopes SCOPES = RuleScopes.Methods;
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.AllTypes;
        private const string COM_VISIBLE_ATTRIBUTE = "System.Runtime.InteropServices.ComVisibleAttribute";

        #endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="AvoidLongTypeArgumentsForVB6Clients"/> class.
		/// </summary>
		public AvoidLongTypeArgumentsForVB6Clients()
		{
		    Title = TITLE;
            Severity = SEVERITY;
            Targets = AvailableTargets;
            Scopes = SCOPES;
		}

		/// <summary>
		/// Gets the ID of the rule.
		/// </summary>
		public override string ID
		{
            get { return "IN00001"; }
		}

		/// <summary>
		/// Gets the rule targets the rule applies to (e.g. Vb, Csharp or InterfaceFile)
		/// </summary>
		public override RuleTargets AvailableTargets { get { return AVAILABLE_TARGETS; } }

        #region Overridden methods

		/// <summary>
		/// Checks the given element
		/// </summary>
		/// <param name="element">The element to check</param>
		/// <returns>True if the element fails against the rules definition, otherwise False</returns>
		public override bool Check(IElementInfo element)
		{
			ITypeMembersInfo typeInfo = element as ITypeMembersInfo;
            // Only non-static types at the top level are examined; a nested type has a non-null
            // Parent and is skipped.
            if (typeInfo != null && !typeInfo.IsStatic && typeInfo.Parent == null)
			{
				IProjectInfo projectInfo = typeInfo.Project;
				
				// no check on ASP, ASP.Net projects
                if (projectInfo != null && RuleUtilities.IsAspProject(projectInfo))
					return false;
			
				// checks the project element
                if (!RuleUtilities.IsComVisibleSetAndEqualToSpecifiedValue(projectInfo, false))
					return false;
			
				// checks the type element if is visible, IsComVisible = true
                if (RuleUtilities.IsComVisibleSetAndEqualToSpecifiedValue(typeInfo, true))
				{
					IMemberInfo[] members = typeInfo.GetMembers();
					if (members != null)
					{
						for (int j = 0; j < members.Length; j++)
						{
							IMethodInfo methodInfo = members[j] as IMethodInfo;
							if (methodInfo != null && methodInfo.IsPublic)
							{
								// Checks if a method has been marked as com visible
                                if (!RuleUtilities.IsComVisibleSetAndEqualToSpecifiedValue(methodInfo, false))
								{
                                    // Overrides are skipped because their signature is fixed by
                                    // the base member and cannot be changed here.
                                    if (!RuleUtilities.IsMemberOverride(methodInfo))
									{
										IParameterInfo[] parameterInfo = methodInfo.GetParameters();
									    if (parameterInfo != null)
									    {
									        for (int i = 0; i < parameterInfo.Length; i++)
									        {
									            IParameterInfo parameter = parameterInfo[i];

									            // Gets a return type and check if the type is System.Int64
									            IReturnTypeInfo returnType = parameter.ReturnType;
									            if (returnType != null)
									            {
									                // The length test is a cheap filter before the full
									                // string compare; "System.Int64" has 12 characters,
									                // so only names of that length reach the equality
									                // check.
									                if (returnType.FullyQualifiedName != null &&
									                    returnType.FullyQualifiedName.Length == typeof (Int64).FullName.Length)
									                {
									                    // Uses a case-sensitive compare
									                    if (returnType.FullyQualifiedName == typeof (Int64).FullName)
									                    {
									                        // The parameter is stored before returning so the
									                        // corrections and descriptions can use it later, and
									                        // only the first Int64 parameter of the first
									                        // matching method is reported.
									                        _parameterInfo = parameter;
									                        SetDisplayedElement(parameter);
									                        return true;
									                    }
									                }
									            }
									        }
									    }
									}
								}
							}
						}
					}
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// Corrects this instance.
		/// </summary>
		/// <param name="elementInfo">The element.</param>
		private bool Correct_0(IElementInfo elementInfo)
		{
			if (_parameterInfo != null)
			{
				IReturnTypeInfo returnType = _parameterInfo.ReturnType;
			    if (returnType != null && 
                    _parameterInfo.ProjectFile != null &&
                    _parameterInfo.ProjectFile.Project != null)
				{
                    ProjectInfoLanguage language = _parameterInfo.ProjectFile.Project.Language;
                    // The keyword is chosen by project language: C# gets "int" and any other
                    // language gets "Integer". Narrowing to a 32-bit type can drop values outside
                    // the Int32 range.
                    returnType.Rename(_parameterInfo, (language == ProjectInfoLanguage.Csharp) ? "int" : "Integer");
				    return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Corrects this instance.
		/// </summary>
		/// <param name="elementInfo">The element.</param>
		private bool Correct_1(IElementInfo elementInfo)
		{
			if (_parameterInfo != null)
			{
				IReturnTypeInfo returnType = _parameterInfo.ReturnType;
                if (returnType != null &&
                    _parameterInfo.ProjectFile != null &&
                    _parameterInfo.ProjectFile.Project != null)
                {
                    ProjectInfoLanguage language = _parameterInfo.ProjectFile.Project.Language;
                    // Decimal keeps the full Int64 range, unlike the int option, and the spelling
                    // again follows the project language.
                    returnType.Rename(_parameterInfo, (language == ProjectInfoLanguage.Csharp) ? "decimal" : "Decimal");
                    return true;
                }
			}
			return false;
		}

		/// <summary>
		/// Corrects this instance.
		/// </summary>
		/// <param name="elementInfo">The element.</param>
		private bool Correct_2(IElementInfo elementInfo)
		{
			if (_parameterInfo != null)
			{
				IMethodInfo methodInfo = _parameterInfo.Parent as IMethodInfo;
				if (methodInfo != null)
				{
					IAttributeInfo attributeInfo = RuleUtilities.GetAttribute(methodInfo, COM_VISIBLE_ATTRIBUTE, methodInfo.CaseSensitive);
					if (attributeInfo != null)
					{
						// The selection is reset to the first option before throwing, so the UI
						// falls back to a correction that can still be applied.
						SelectedCorrectionIndex = 0;
                        throw new CirCorrectException(String.Format("The method {0} already marked with ComVisible attribute.", methodInfo.Name));
					}

					bool caseSensitive = methodInfo.CaseSensitive;
				    // C# needs the lowercase literal, while VB accepts "False"; case sensitivity
				    // stands for the language here.
				    methodInfo.AddAttribute(COM_VISIBLE_ATTRIBUTE, new string[] { caseSensitive ? "false" : "False" });
				    return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Corrects this instance.
		/// </summary>
		/// <param name="elementInfo">The element.</param>
		private bool Correct_3(IElementInfo elementInfo)
		{
			// Correct_3 has no entry in AutoCorrectionOptions, which lists only three options, so
			// it can be reached only by calling Correct with index 3.
			ITypeMembersInfo codeElement = elementInfo as ITypeMembersInfo;
			if (codeElement != null && !codeElement.IsStatic)
			{
				bool caseSensitive = codeElement.CaseSensitive;
				IAttributeInfo attr = RuleUtilities.GetAttribute(codeElement, COM_VISIBLE_ATTRIBUTE, caseSensitive);
				if (attr != null)
				{
                    // Commenting out the type's ComVisible attribute removes the explicit true
                    // setting that Check requires, so the type is no longer reported.
                    attr.Comment();
                    SetDisplayedElement(codeElement);
				    return true;
				}
			}
			return false;
		}
        #endregion

        #region Public Methods
		
        #region Public Properties

        /// <summary>
        /// Gets the Rule violation description used in UI. Must be overwritten in derived classes.
        /// </summary>
        /// <value>The Rule description.</value>
        public override string ViolationDescription
        {
            get
            {
                // Both values are needed, since the description is built from the method and type
                // of the stored parameter.
                if (Element != null && _parameterInfo != null)
                {
                    IMethodInfo methodInfo = _parameterInfo.Parent as IMethodInfo;
                    if (methodInfo != null)
                    {
                        ITypeInfo typeInfo = methodInfo.Parent;
                        if (typeInfo != null)
                        {
                            return GetInteroperabilityRulesViolationDescription(
                                            typeInfo.FullyQualifiedName,
                                            methodInfo.DisplayName);
                        }
                    }
                }
                return string.Empty;
            }
        }

		/// <summary>
		/// Gets the Rule correction description used in UI. Must be overwritten in derived classes.
		/// </summary>
		/// <value>The Rule description.</value>
		public override string CorrectDescription
		{
			get 
			{
				if (Element != null && _parameterInfo != null && _parameterInfo.ReturnType != null)
				{
					IMethodInfo methodInfo = _parameterInfo.Parent as IMethodInfo;
					if (methodInfo != null)
					{
						return GetInteroperabilityRulesFixDescription(
										_parameterInfo.ReturnType.FullyQualifiedName,
										methodInfo.DisplayName);
					}
				}
				return string.Empty;
			}
		}

        /// <summary>
        /// Gets the correction options.
        /// </summary>
        /// <value>The correction options.</value>
        public override string[] AutoCorrectionOptions
        {
            get
            {
                if (_parameterInfo != null)
                {
                    // The order of these entries must match the cases in Correct: 0 is int, 1 is
                    // decimal, 2 is the attribute.
                    return new string[] { 
					String.Format(CultureInfo.InvariantCulture, "Change method parameter return type on \"{0}\"", typeof(int).FullName),
					String.Format(CultureInfo.InvariantCulture, "Change method parameter return type on \"{0}\"", typeof(decimal).FullName),
					String.Format(CultureInfo.InvariantCulture, "Add \"{0}\" attribute to method and set to false", COM_VISIBLE_ATTRIBUTE),
				    };
                }
                return new string[] { };
            }
        }

        #endregion

		/// <summary>
		/// Corrects the issue represented by this rule.
		/// </summary>
        /// <param name="correctionOptionIndex">Index of the correction option.</param>
		/// <returns>True if the correction succeeded, otherwise False</returns>
		public override bool Correct(int correctionOptionIndex)
		{
			// The base call runs first so any shared bookkeeping happens before the rule-specific
			// edit; an index outside 0 to 3 returns false.
			base.Correct(correctionOptionIndex);

			switch (correctionOptionIndex)
			{
				case 0:
					return Correct_0(Element);
				case 1:
					return Correct_1(Element);
				case 2:
					return Correct_2(Element);
				case 3:
					return Correct_3(Element);
			}
			return false;
		}

        #endregion

        #region Helper Methods
        /// <summary>
        /// Determines whether the specified method is visible com.
        /// </summary>
        /// <param name="codeElementInfo">The code element info.</param>
        /// <param name="isCaseSensitive">Whether the names are compared case sensitively.</param>
        /// <returns>
        /// 	<c>true</c> if the specified method is visible com; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsMethodComVisible(ICodeElementInfo codeElementInfo, bool isCaseSensitive)
        {
            IAttribute attribute = GetComVisibleAttribute(codeElementInfo, isCaseSensitive);
            if (attribute != null)
            {
                if (attribute.PositionalArguments != null &&
                    attribute.PositionalArguments.Count == 1)
                {
                    IExpression expression = attribute.PositionalArguments[0];

                    if (expression.Region != null)
                    {
                        // The argument's text is not parsed; it counts as true when its width
                        // equals "True".Length, which is 4. For example, "true" and "True" give
                        // true, while "false" (5 characters) gives false.
                        if ((expression.Region.EndColumn - expression.Region.StartColumn) ==
                            bool.TrueString.Length)
                            return true;
                        return false;
                    }
                }
                return false;
            }
            // A member with no ComVisible attribute is treated as visible, so the default is to
            // report it.
            return true;
        }

        /// <summary>
        /// Gets the attribute connected with the option assembly element, or null.
        /// </summary>
        /// <param name="codeElement"></param>
        /// <param name="isCaseSensitive"></param>
        public static IAttribute GetComVisibleAttribute(ICodeElementInfo codeElement, bool isCaseSensitive)
        {
            if (codeElement != null)
            {
                AttributeSectionCollection attrSections = null;
                IClassInterface type = null;
                ITypeInfo typeInfo = codeElement as ITypeInfo;
                if (typeInfo != null)
                {
                    type = CodeElementFactory.GetType(typeInfo) as IClassInterface;
                    if (type != null)
                        attrSections = type.Attributes;
                }
                IMemberInfo memberInfo = codeElement as IMemberInfo;
                if (memberInfo != null)
                {
                    IMember member = CodeElementFactory.GetMember(memberInfo);
                    if (member != null)
                    {
                        attrSections = member.Attributes;
                        type = member.Parent as IClassInterface;
                    }
                }
                // Both the attribute sections and the declaring type are required, because the
                // type's declaration for each file supplies the namespace context used to resolve
                // attribute names.
                if (attrSections != null && type != null)
                {
                    for (int k = 0; k < attrSections.Count; k++)
                    {
                        IAttributeSection attrSection = attrSections[k];
                        // Note: a namespace declarations of the 
                        // codeElement CANNOT be equal with attrSection namespace 
                        INamespaceDeclaration namespaceDeclaration =
                            type.TypeDeclarations[attrSection.ProjectFile.FullName].NamespaceDeclaration;

                        AttributeCollection attributes = attrSection.Attributes;
                        for (int i = 0; i < attributes.Count; i++)
                        {
                            IAttribute attribute = attributes[i];
                            IType attributeTypeInfo = GetCurrentAttributeType(namespaceDeclaration, attribute.Name, isCaseSensitive);
                            if (attributeTypeInfo != null)
                            {
                                // The resolved full name is compared, not the written name, so
                                // aliases and short forms such as ComVisible still match.
                                if (string.Compare(attributeTypeInfo.FullyQualifiedName, COM_VISIBLE_ATTRIBUTE,
                                    !isCaseSensitive, CultureInfo.InvariantCulture) == 0)
                                {
                                    return attribute;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        private static IType GetCurrentAttributeType(INamespaceDeclaration namespaceDeclaration,
            string attributeName, bool isCaseSensitive)
        {
            // The name is tried as written first, then with the "Attribute" suffix, matching how
            // C# and VB let attribute names drop that suffix.
            IType type = namespaceDeclaration.SearchType(attributeName, true, isCaseSensitive, false);
            if (type == null)
            {
                type = namespaceDeclaration.
                    SearchType(attributeName + "Attribute", true, isCaseSensitive, false);
            }
            return type;
        }
        #endregion

    }
}
