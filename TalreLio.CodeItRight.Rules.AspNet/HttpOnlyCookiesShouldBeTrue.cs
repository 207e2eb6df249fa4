using TalreLio.CodeItRight.Sdk.Core.Rules;
using System;

namespace TalreLio.CodeItRight.Rules.AspNet
{
    /// <summary>
    /// Defines the class <see cref="HttpOnlyCookiesShouldBeTrue" />
    /// </summary>
    [CategoryAttribute("TalreLio.AspNet;TalreLio.Security")]
    [ModificationDate("08/23/2011")]
    [FxCopMapping("ASP.NET.Security.Configuration", "CA5407:HttpCookiesHttpOnlyCookiesShouldBeTrue")]
    [Serializable]
    public class HttpOnlyCookiesShouldBeTrue : PropertyIsSetInWebConfig
    {
        private const string TITLE = "HttpOnlyCookies should be True in web.config";

        /// <summary>
        /// Gets the ID
        /// </summary>
        public override string ID
        {
            // The rule ID must stay unique among these web.config rules.
            get { return "AN00023"; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HttpOnlyCookiesShouldBeTrue" /> class
        /// </summary>
        public HttpOnlyCookiesShouldBeTrue()
            : base()
        {
            Title = TITLE;
        }
    }
}
