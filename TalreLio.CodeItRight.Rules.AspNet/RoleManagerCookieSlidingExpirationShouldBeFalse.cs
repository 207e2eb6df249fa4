using TalreLio.CodeItRight.Sdk.Core.Rules;
using System;

namespace TalreLio.CodeItRight.Rules.AspNet
{
    /// <summary>
    /// Defines the class <see cref="RoleManagerCookieSlidingExpirationShouldBeFalse" />
    /// </summary>
    [CategoryAttribute("TalreLio.AspNet;TalreLio.Security")]
    [ModificationDate("08/23/2011")]
    [FxCopMapping("ASP.NET.Security.Configuration", "CA5413:RoleManagerCookieSlidingExpirationShouldBeFalse")]
    [Serializable]
    public class RoleManagerCookieSlidingExpirationShouldBeFalse : PropertyIsSetInWebConfig
    {
        private const string TITLE = "RoleManager cookieSlidingExpiration should be False in web.config";

        /// <summary>
        /// Gets the ID
        /// </summary>
        public override string ID
        {
            // The rule ID must stay unique among these web.config rules.
            get { return "AN00028"; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RoleManagerCookieSlidingExpirationShouldBeFalse" /> class
        /// </summary>
        public RoleManagerCookieSlidingExpirationShouldBeFalse()
            : base()
        {
            Title = TITLE;
        }
    }
}
