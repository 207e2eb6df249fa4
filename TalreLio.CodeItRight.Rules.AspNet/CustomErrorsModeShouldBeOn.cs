using System;
using System.ComponentModel;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using CategoryAttribute = TalreLio.CodeItRight.Sdk.Core.Rules.CategoryAttribute;

namespace TalreLio.CodeItRight.Rules.AspNet
{
    /// <summary>
    /// Checks that the configuration file disables detailed error messages from being returned to remote clients
    /// </summary>
    [Serializable]
    [FxCopMapping("ASP.NET.Security.Configuration" ,new string[]{ "CA5419:CustomErrorsModeShouldBeOn" })]
    [Category("TalreLio.AspNet;TalreLio.Security")]
    [ModificationDate("08/23/2011")]
    public class CustomErrorsModeShouldBeOn : PropertyIsSetInWebConfig
    {
        // Only the title is set here; which element and attribute are checked, and the expected
        // value, come from the configurable properties inherited from PropertyIsSetInWebConfig, so
        // this class alone does not fix what "On" means.
        private const string TITLE = "CustomErrors mode should be On in web.config";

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
            // Rule ids must stay unique across all rules, so this value cannot be reused by
            // another rule or changed without breaking saved rule settings that refer to it.
            get {return "AN00019";}
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomErrorsModeShouldBeOn"/> class.
        /// </summary>
        public CustomErrorsModeShouldBeOn()
        {
            this.Title		= TITLE;
        }
    }
}
