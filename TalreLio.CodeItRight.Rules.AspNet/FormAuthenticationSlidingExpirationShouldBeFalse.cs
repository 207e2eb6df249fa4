using TalreLio.CodeItRight.Sdk.Core.Rules;
using System;

namespace TalreLio.CodeItRight.Rules.AspNet
{
    /// <summary>
    /// Defines the class <see cref="FormAuthenticationSlidingExpirationShouldBeFalse" />
    /// </summary>
    [CategoryAttribute("TalreLio.AspNet;TalreLio.Security")]
    [ModificationDate("08/23/2011")]
    [FxCopMapping("ASP.NET.Security.Configuration", "CA5406:FormAuthenticationSlidingExpirationShouldBeFalse")]
    [Serializable]
    public class FormAuthenticationSlidingExpirationShouldBeFalse : PropertyIsSetInWebConfig
    {
        private const string TITLE = "FormAuthentication slidingExpiration should be False in web.config";

        /// <summary>
        /// Gets the ID
        /// </summary>
        public override string ID
        {
            // The rule ID must stay unique among these web.config rules.
            get { return "AN00034"; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FormAuthenticationSlidingExpirationShouldBeFalse" /> class
        /// </summary>
        public FormAuthenticationSlidingExpirationShouldBeFalse()
            : base()
        {
            Title = TITLE;
        }
    }
}
