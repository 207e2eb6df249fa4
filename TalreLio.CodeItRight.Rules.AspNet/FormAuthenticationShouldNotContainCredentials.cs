using System;
using System.ComponentModel;

using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;

using TalreLio.Core.Services;
using CategoryAttribute = TalreLio.CodeItRight.Sdk.Core.Rules.CategoryAttribute;

namespace TalreLio.CodeItRight.Rules.AspNet
{
    /// <summary>
    /// FormAuthenticationShouldNotContainCredentials defines a rule that checks if the credentials element contains any user credentials.
    /// </summary>
    [Serializable]
    [Category("TalreLio.AspNet;TalreLio.Security")]
    [ModificationDate("08/23/2011")]
    [FxCopMapping("ASP.NET.Security.Configuration" ,new string[]{ "CA5402:FormAuthenticationShouldNotContainFormAuthenticationCredentials" })]
    public class FormAuthenticationShouldNotContainCredentials : PropertyIsSetInWebConfig
    {
        #region Private Fields

        private const string TITLE	= "FormAuthentication should not contain credentials in web.config";
        // The credentials are only reported, never removed automatically; this is the only option
        // offered and no Correct override exists here.
        private const string CorrectOptionPatternManually = "Manually remove \"users\" nodes from form authentication credentials in web.config";

		// Support for custom rule property
        protected string	_secondaryXPathCondition = null;

        #endregion 
                       
        #region CodeItRight Rule Implementation
		
        /// <summary>
        /// Gets/sets the secondary XPath condition.
        /// </summary>
        [ConfigurableProperty]
        [Description("Secondary XPath condition")]
        public string SecondaryXPathCondition
        {
            get	{return _secondaryXPathCondition;}
            set	{_secondaryXPathCondition = value;}
        }

        /// <summary>
        /// Gets the auto correction options that can be applied
        /// to fix the rule violation.
        /// </summary>
        /// <value></value>
        /// <returns>String array containing auto correction options.</returns>
        public override string[] AutoCorrectionOptions 
        { 
            get
            {
                // Offered even when no element is set, since the text does not depend on the
                // violation.
                return new string [] {CorrectOptionPatternManually};
            }
        }
        
        /// <summary>
        /// Analyzes the given element to determine whether the current rule is violated.
        /// </summary>
        /// <param name="element">The element.</param>
        public override bool Check(IElementInfo element)
        {
            IProjectInfo projectInfo = element as IProjectInfo;
			if (projectInfo != null)
			{
                // Only apply to ASP projects.
                if (RuleUtilities.IsAspProject(projectInfo))
                {
                    // Both conditions must hold: the primary condition selects the section and the
                    // secondary one detects credentials inside it; failing either means no
                    // violation.
                    bool validated = RuleUtilities.CheckWebConfigXPathCondition(projectInfo, this._primaryXPathCondition);
					if (validated)
					{
                        validated = RuleUtilities.CheckWebConfigXPathCondition(projectInfo, this._secondaryXPathCondition);
						if (validated)
						{
							// The project is stored as the element so that ResolveElementLocation
							// can later find web.config from it.
							base.Element = element;
							return true;
						}
					}
				}
			}
			return false;
		}

        /// <summary>
        /// Resolves the web.config file and region of the credentials that violate the rule.
        /// </summary>
        public override void ResolveElementLocation(out IProjectFileInfo projectFileInfo, out IRegionInfo regionInfo)
        {
            projectFileInfo = null;
            regionInfo = null;

            IRegionInfo regionInfoTemp;
            string fileLocationParam;
            IProjectInfo projectInfo = this.Element as IProjectInfo;
            if (projectInfo != null)
            {
                // The location is resolved with the secondary condition, so the reported region
                // points at the credentials rather than at the enclosing section.
                RuleUtilities.GetWebConfigElement(projectInfo, this._secondaryXPathCondition, out fileLocationParam, out regionInfoTemp);
                // A file info is built even if the lookup returned no file path; the caller then
                // receives whatever the lookup left in the out parameter.
                projectFileInfo = new ProjectFileInfo(fileLocationParam, projectInfo.Name);
                regionInfo = regionInfoTemp; 
            }
        }

        /// <summary>
        /// Gets the rule id, e.g. "MN0080".
        /// </summary>
        /// <value></value>
        /// <returns>String value representing the rule id.</returns>
        /// <remarks>
        /// Auto generated rule ids should be used. This ensures that
        /// no two rules ids are the same. Keep in mind that a rule needs 
        /// to have an id of 3 or more characters and the last 4 
        /// characters must be an integer. The 4 numeric characters are padded with
        /// zeroes, e.g. CR0018.
        /// </remarks>
        public override string ID 
        {
			get {return "AN00011";}
        }
        #endregion
        
        /// <summary>
        /// Initializes a new instance of the <see cref="FormAuthenticationShouldNotContainCredentials"/> class.
        /// </summary>
        public FormAuthenticationShouldNotContainCredentials()
        {
            this.Title	= TITLE;

        }
 
    }
}
