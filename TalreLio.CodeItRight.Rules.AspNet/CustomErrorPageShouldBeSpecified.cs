using System;
using System.Xml;
using System.ComponentModel;
using System.Globalization;

using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;

using CategoryAttribute = TalreLio.CodeItRight.Sdk.Core.Rules.CategoryAttribute;

namespace TalreLio.CodeItRight.Rules.AspNet
{
	/// <summary>
	/// CustomErrorPageShouldBeSpecified defines a rule that checks if custom error page is specified for an ASP.NET application.
	/// </summary>
	[Serializable]
    [Category("TalreLio.AspNet;TalreLio.Security")]
    [ModificationDate("08/23/2011")]
    [FxCopMapping("ASP.NET.Security.Configuration" ,new string[]{ "CA5401:CustomErrorPageShouldBeSpecified" })]
    public class CustomErrorPageShouldBeSpecified : PropertyIsSetInWebConfig
    {
        #region Private Fields

        private const string TITLE	= "Custom error page should be specified in web.config";
        // The placeholder is filled with the name of the checked attribute, e.g. "defaultRedirect"
        // yields: Manually specify the default URL in "defaultRedirect" attribute or set "mode"
        // attribute to "On" or "RemoteOnly" in web.config.
        private const string CorrectOptionPatternManually	= "Manually specify the default URL in \"{0}\" attribute or set \"mode\" attribute to \"On\" or \"RemoteOnly\" in web.config";

        #endregion 
                       
        #region CodeItRight Rule Implementation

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
                // Only a manual option exists, and no Correct override is present, so this rule
                // never edits web.config itself.
                return new string [] {String.Format(CultureInfo.InvariantCulture, CorrectOptionPatternManually, new object[] { _attributeToCheck })};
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
                    // The primary condition acts as a gate: when it does not match, a missing
                    // error page is not reported.
                    bool validated = RuleUtilities.CheckWebConfigXPathCondition(projectInfo, this._primaryXPathCondition);
					if (validated)
					{
                        string fileLocation;
                        IRegionInfo regionInfo;
                        XmlAttribute webConfigAttribute = RuleUtilities.GetWebConfigAttribute(projectInfo, this._attributeXPath, this._attributeToCheck, out fileLocation, out regionInfo);
						// An attribute that is missing, null or empty all count as "no error page
						// specified".
						if (webConfigAttribute == null || webConfigAttribute.Value == null || webConfigAttribute.Value.Length == 0)
						{
							// Requires a known web.config location, so projects whose web.config
							// could not be found are not reported even though no page is set.
							if (fileLocation != null && fileLocation.Length > 0)
							{
								// Stored so that the inherited location and description logic work
								// on this project.
								base.Element = element;
								return true;
							}
						}
					}
				}
			}
			return false;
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
			get {return "AN00010";}
        }

        #endregion
        
        /// <summary>
        /// Initializes a new instance of the <see cref="CustomErrorPageShouldBeSpecified"/> class.
        /// </summary>
        public CustomErrorPageShouldBeSpecified()
        {
            this.Title	= TITLE;

        }
 
    }
}
