using TalreLio.CodeItRight.Sdk.Core.Rules;
using System;

namespace TalreLio.CodeItRight.Rules.AspNet
{
    /// <summary>
    /// Defines the class <see cref="RoleManagerCookieRequireSSLShouldBeTrue" />
    /// </summary>
    [CategoryAttribute("TalreLio.AspNet;TalreLio.Security")]
    [ModificationDate("08/23/2011")]
    [FxCopMapping("ASP.NET.Security.Configuration", "CA5412:RoleManagerCookieRequireSSLShouldBeTrue")]
    [Serializable]
    public class RoleManagerCookieRequireSSLShouldBeTrue : PropertyIsSetInWebConfig
    {
        private const string TITLE = "RoleManager cookieRequireSSL should be True in web.config";

        /// <summary>
        /// Gets the ID
        /// </summary>
        public override string ID
        {
            // The rule ID must stay unique among these web.config rules.
            get { return "AN00027"; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RoleManagerCookieRequireSSLShouldBeTrue" /> class
        /// </summary>
        public RoleManagerCookieRequireSSLShouldBeTrue()
            : base()
        {
            Title = TITLE;
        }
    }
}
