using TalreLio.CodeItRight.Sdk.Core.Rules;
using System;

namespace TalreLio.CodeItRight.Rules.AspNet
{
    /// <summary>
    /// Defines the class <see cref="EnableCrossAppRedirectsShouldBeFalse" />
    /// </summary>
    [CategoryAttribute("TalreLio.AspNet;TalreLio.Security")]
    [ModificationDate("08/23/2011")]
    [FxCopMapping("ASP.NET.Security.Configuration", "CA5403:EnableCrossAppRedirectsShouldBeTrue")]
    [Serializable]
    public class EnableCrossAppRedirectsShouldBeFalse : PropertyIsSetInWebConfig
    {
        private const string TITLE = "EnableCrossAppRedirects should be False in web.config";

        /// <summary>
        /// Gets the ID
        /// </summary>
        public override string ID
        {
            // The rule ID must stay unique among these web.config rules.
            get { return "AN00021"; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EnableCrossAppRedirectsShouldBeFalse" /> class
        /// </summary>
        public EnableCrossAppRedirectsShouldBeFalse()
            : base()
        {
            Title = TITLE;
        }
    }
}
