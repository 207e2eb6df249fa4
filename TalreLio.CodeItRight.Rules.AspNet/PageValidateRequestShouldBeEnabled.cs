using TalreLio.CodeItRight.Sdk.Core.Rules;
using System;

namespace TalreLio.CodeItRight.Rules.AspNet
{
    /// <summary>
    /// Defines the class <see cref="PageValidateRequestShouldBeEnabled" />
    /// </summary>
    [CategoryAttribute("TalreLio.AspNet;TalreLio.Security")]
    [ModificationDate("08/23/2011")]
    [FxCopMapping("ASP.NET.Security.Configuration", "CA5417:PagesValidateRequestShouldBeEnabled")]
    [Serializable]
    public class PageValidateRequestShouldBeEnabled : PropertyIsSetInWebConfig
    {
        private const string TITLE = "Page validateRequest should be enabled in web.config";

        /// <summary>
        /// Gets the ID
        /// </summary>
        public override string ID
        {
            // The rule ID must stay unique among these web.config rules.
            get { return "AN00031"; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PageValidateRequestShouldBeEnabled" /> class
        /// </summary>
        public PageValidateRequestShouldBeEnabled()
            : base()
        {
            Title = TITLE;
        }
    }
}
