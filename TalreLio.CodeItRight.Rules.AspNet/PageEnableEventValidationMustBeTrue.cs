using TalreLio.CodeItRight.Sdk.Core.Rules;
using System;

namespace TalreLio.CodeItRight.Rules.AspNet
{
    /// <summary>
    /// Defines the class <see cref="PageEnableEventValidationMustBeTrue" />
    /// </summary>
    [CategoryAttribute("TalreLio.AspNet;TalreLio.Security")]
    [ModificationDate("08/23/2011")]
    [FxCopMapping("ASP.NET.Security.Configuration", "CA5415:PagesEnableEventValidationMustBeTrue")]
    [Serializable]
    public class PageEnableEventValidationMustBeTrue : PropertyIsSetInWebConfig
    {
        private const string TITLE = "Page enableEventValidation must be True in web.config";

        /// <summary>
        /// Gets the ID
        /// </summary>
        public override string ID
        {
            // The rule ID must stay unique among these web.config rules.
            get { return "AN00030"; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PageEnableEventValidationMustBeTrue" /> class
        /// </summary>
        public PageEnableEventValidationMustBeTrue()
            : base()
        {
            Title = TITLE;
        }
    }
}
