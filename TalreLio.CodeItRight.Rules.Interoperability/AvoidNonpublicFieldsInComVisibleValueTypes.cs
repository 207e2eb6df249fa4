using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Rules;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Rules.Interoperability
{
	/// <summary>
	/// Provides members for handling the non public field in COM instance data.
	/// </summary>
	[FxCopMapping("Microsoft.Interoperability", new string[] { "CA1413:AvoidNonpublicFieldsInComVisibleValueTypes" })]
	[ModificationDate("09/21/2009")]
	[Serializable]
    [Category("TalreLio.Interoperability")]
	public class AvoidNonpublicFieldsInComVisibleValueTypes : TalreLioInteroperabilityRuleBase
	{
        #region Fields Region

        private const string TITLE = "Avoid non-public fields in ComVisible value types";
        private const SeverityLevel SEVERITY = SeverityLevel.Warning;
        private const RuleScopes SCOPES = RuleScopes.Structs;
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Field;
        private const string COM_VISIBLE_ATTRIBUTE = "System.Runtime.InteropServices.ComVisibleAttribute";

        #endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="AvoidNonpublicFieldsInComVisibleValueTypes"/> class.
		/// </summary>
		public AvoidNonpublicFieldsInComVisibleValueTypes()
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
            get { return "IN00003"; }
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
			IFieldInfo fieldInfo = element as IFieldInfo;
            // Only non-static, non-public fields count, since static fields are not part of each
            // instance's data.
            if (fieldInfo != null && !fieldInfo.IsStatic && !fieldInfo.IsPublic)
			{
				IStructInfo structInfo = fieldInfo.Parent as IStructInfo;
                // The field must belong to a public struct at the top level; a nested struct has a
                // non-null Parent and is excluded.
                if (structInfo != null && structInfo.IsPublic && structInfo.Parent == null)
				{
				    IProjectInfo projectInfo = structInfo.Project;

				    // no check on ASP, ASP.Net projects
				    if (projectInfo != null && RuleUtilities.IsAspProject(projectInfo))
				        return false;

				    // checks the project element
				    if (!RuleUtilities.IsComVisibleSetAndEqualToSpecifiedValue(projectInfo, false))
				        return false;

				    // checks the struct element if is visible, IsComVisible = true
				    if (RuleUtilities.IsComVisibleSetAndEqualToSpecifiedValue(fieldInfo.Parent, true))
				        return true;
				}
			}
        
			return false;
		}

		/// <summary>
		/// Corrects this instance.
		/// </summary>
		/// <param name="elementInfo">The element.</param>
		private bool Correct_0(IElementInfo elementInfo)
		{
			IFieldInfo fieldInfo = elementInfo as IFieldInfo;
			if (fieldInfo != null)
			{
				IStructInfo structInfo = fieldInfo.Parent as IStructInfo;
				if (structInfo != null)
				{
				    bool caseSensitive = fieldInfo.CaseSensitive;
				    IAttributeInfo attr = RuleUtilities.GetAttribute(structInfo, COM_VISIBLE_ATTRIBUTE, caseSensitive);
					if (attr != null)
					{
                        // Only the argument text of the existing attribute is rewritten, and the
                        // literal's spelling follows the language's case sensitivity. If the
                        // struct has no ComVisible attribute, nothing changes and the method
                        // returns false.
                        attr.SetArgumentsText(caseSensitive ? "false" : "False");
                        return true;
					}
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
                if (Element!=null)
                {
                    IFieldInfo fieldInfo = Element as IFieldInfo;
                    if (fieldInfo!=null && 
                        fieldInfo.Parent!=null && fieldInfo.Parent.DisplayName!=null)
                    {
                        return GetInteroperabilityRulesViolationDescription(
                                        fieldInfo.Parent.DisplayName, 
                                        fieldInfo.DisplayName);
                    }    
                }
            
                return String.Empty;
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
				if (Element!=null)
				{
					IFieldInfo fieldInfo = Element as IFieldInfo;
					if (fieldInfo!=null && 
                        fieldInfo.Parent!=null && fieldInfo.Parent.DisplayName!=null)
					{
						return GetInteroperabilityRulesFixDescription(fieldInfo.Parent.DisplayName);
					}		
				}
			
				return String.Empty;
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
                if (Element != null)
                {
                    IFieldInfo fieldInfo = Element as IFieldInfo;
                    if (fieldInfo != null &&
                        fieldInfo.Parent != null && fieldInfo.Parent.DisplayName != null)
                    {
                        // The format string uses {1} before {0}, so the attribute name appears
                        // first in the text even though the struct name is the first argument.
                        return new string[] { 
					String.Format(CultureInfo.InvariantCulture, 
						"Change the \"{1}\" value of the struct \"{0}\" to False", 
						fieldInfo.Parent.DisplayName,
						COM_VISIBLE_ATTRIBUTE),
				    };
                    }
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
			base.Correct(correctionOptionIndex);

			switch (correctionOptionIndex)
			{
				case 0:
					return Correct_0(Element);
			}

			return false;
		}

        #endregion
    }
}
