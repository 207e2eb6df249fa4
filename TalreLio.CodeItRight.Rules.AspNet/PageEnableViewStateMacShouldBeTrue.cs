using TalreLio.CodeItRight.Sdk.Core.Rules;
using System;

namespace TalreLio.CodeItRight.Rules.AspNet
{
    /// <summary>
    /// Defines the class <see cref="PageEnableViewStateMacShouldBeTrue" />
    /// </summary>
    [CategoryAttribute("TalreLio.AspNet;TalreLio.Security")]
    [ModificationDate("08/23/2011")]
    [FxCopMapping("ASP.NET.Security.Configuration", "CA5414:PagesEnableViewStateMacShouldBeTrue")]
    [Serializable]
    public class PageEnableViewStateMacShouldBeTrue : PropertyIsSetInWebConfig
    {
        private const string TITLE = "Page enableViewStateMac should be True in web.config";

        /// <summary>
        /// Gets the ID
        /// </summary>
        public override string ID
        {
            // The rule ID must stay unique among these web.config rules.
            get { return "AN00029"; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PageEnableViewStateMacShouldBeTrue" /> class
        /// </summary>
        public PageEnableViewStateMacShouldBeTrue()
            : base()
        {
            Title = TITLE;
        }
    }
}
