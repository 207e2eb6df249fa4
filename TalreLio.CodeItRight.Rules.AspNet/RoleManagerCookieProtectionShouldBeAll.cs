using TalreLio.CodeItRight.Sdk.Core.Rules;
using System;

namespace TalreLio.CodeItRight.Rules.AspNet
{
    /// <summary>
    /// Defines the class <see cref="RoleManagerCookieProtectionShouldBeAll" />
    /// </summary>
    [CategoryAttribute("TalreLio.AspNet;TalreLio.Security")]
    [ModificationDate("08/23/2011")]
    [FxCopMapping("ASP.NET.Security.Configuration", "CA5411:RoleManagerCookieProtectionShouldBeAll")]
    [Serializable]
    public class RoleManagerCookieProtectionShouldBeAll : PropertyIsSetInWebConfig
    {
        private const string TITLE = "RoleManager cookieProtection should be All in web.config";

        /// <summary>
        /// Gets the ID
        /// </summary>
        public override string ID
        {
            // The rule ID must stay unique among these web.config rules.
            get { return "AN00026"; }
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="RoleManagerCookieProtectionShouldBeAll" /> class
        /// </summary>
        public RoleManagerCookieProtectionShouldBeAll()
            : base()
        {
            Title = TITLE;
        }
    }
}
