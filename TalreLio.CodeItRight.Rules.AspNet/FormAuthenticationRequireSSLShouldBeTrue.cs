using TalreLio.CodeItRight.Sdk.Core.Rules;
using System;

namespace TalreLio.CodeItRight.Rules.AspNet
{
    /// <summary>
    /// Defines the class <see cref="FormAuthenticationRequireSSLShouldBeTrue" />
    /// </summary>
    [CategoryAttribute("TalreLio.AspNet;TalreLio.Security")]
    [ModificationDate("08/23/2011")]
    [FxCopMapping("ASP.NET.Security.Configuration", "CA5405:FormAuthenticationRequireSSLShouldBeTrue")]
    [Serializable]
    public class FormAuthenticationRequireSSLShouldBeTrue : PropertyIsSetInWebConfig
    {
        private const string TITLE = "FormAuthentication requireSSL should be True in web.config";

        /// <summary>
        /// Gets the ID
        /// </summary>
        public override string ID
        {
            // The rule ID must stay unique among these web.config rules.
            get { return "AN00022"; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FormAuthenticationRequireSSLShouldBeTrue" /> class
        /// </summary>
        public FormAuthenticationRequireSSLShouldBeTrue()
            : base()
        {
            Title = TITLE;
        }
    }
}
