using TalreLio.CodeItRight.Sdk.Core.Rules;
using System;

namespace TalreLio.CodeItRight.Rules.AspNet
{
    /// <summary>
    /// Defines the class <see cref="HttpCookiesRequireSSLShouldBeTrue" />
    /// </summary>
    [CategoryAttribute("TalreLio.AspNet;TalreLio.Security")]
    [ModificationDate("08/23/2011")]
    [FxCopMapping("ASP.NET.Security.Configuration", "CA5408:HttpCookiesRequireSSLShouldBeTrue")]
    [Serializable]
    public class HttpCookiesRequireSSLShouldBeTrue : PropertyIsSetInWebConfig
    {
        private const string TITLE = "HttpCookies requireSSL should be True in web.config";

        /// <summary>
        /// Gets the ID
        /// </summary>
        public override string ID
        {
            // The rule ID must stay unique among these web.config rules.
            get { return "AN00024"; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HttpCookiesRequireSSLShouldBeTrue" /> class
        /// </summary>
        public HttpCookiesRequireSSLShouldBeTrue()
            : base()
        {
            Title = TITLE;
        }
    }
}
