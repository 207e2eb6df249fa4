using TalreLio.CodeItRight.Sdk.Core.Rules;
using System;

namespace TalreLio.CodeItRight.Rules.AspNet
{
    /// <summary>
    /// Defines the class <see cref="PageViewStateEncryptionModeShouldBeAlways" />
    /// </summary>
    [CategoryAttribute("TalreLio.AspNet;TalreLio.Security")]
    [ModificationDate("08/23/2011")]
    [FxCopMapping("ASP.NET.Security.Configuration", "CA5418:PagesViewStateEncryptionModeShouldBeAlways")]
    [Serializable]
    public class PageViewStateEncryptionModeShouldBeAlways : PropertyIsSetInWebConfig
    {
        private const string TITLE = "Page viewStateEncryptionMode should be Always in web.config";

        /// <summary>
        /// Gets the ID
        /// </summary>
        public override string ID
        {
            // The rule ID must stay unique among these web.config rules.
            get { return "AN00032"; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PageViewStateEncryptionModeShouldBeAlways" /> class
        /// </summary>
        public PageViewStateEncryptionModeShouldBeAlways()
            : base()
        {
            Title = TITLE;
        }
    }
}
