using TalreLio.CodeItRight.Sdk.Core.Rules;
using System;

namespace TalreLio.CodeItRight.Rules.AspNet
{
    /// <summary>
    /// Defines the class <see cref="FormAuthenticationProtectionShouldBeAll" />
    /// </summary>
    [CategoryAttribute("TalreLio.AspNet;TalreLio.Security")]
    [ModificationDate("08/23/2011")]
    [FxCopMapping("ASP.NET.Security.Configuration", "CA5404:FormAuthenticationProtectionShouldBeAll")]
    [Serializable]
    public class FormAuthenticationProtectionShouldBeAll : PropertyIsSetInWebConfig
    {
        private const string TITLE = "FormAuthentication protection should be All in web.config";

        /// <summary>
        /// Gets the ID
        /// </summary>
        public override string ID
        {
            // The rule ID must stay unique among these web.config rules.
            get { return "AN00020"; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FormAuthenticationProtectionShouldBeAll" /> class
        /// </summary>
        public FormAuthenticationProtectionShouldBeAll()
            : base()
        {
            Title = TITLE;
        }
    }
}
