using TalreLio.CodeItRight.Sdk.Core.Rules;
using System;

namespace TalreLio.CodeItRight.Rules.AspNet
{
    /// <summary>
    /// Defines the class <see cref="TraceShouldBeDisabled" />
    /// </summary>
    [CategoryAttribute("TalreLio.AspNet;TalreLio.Security")]
    [ModificationDate("08/23/2011")]
    [FxCopMapping("ASP.NET.Security.Configuration", "CA5409:TraceShouldBeDisabled")]
    [Serializable]
    public class TraceShouldBeDisabled : PropertyIsSetInWebConfig
    {
        private const string TITLE = "Trace should be disabled in web.config";

        /// <summary>
        /// Gets the ID
        /// </summary>
        public override string ID
        {
            // The rule ID must stay unique among these web.config rules.
            get { return "AN00025"; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TraceShouldBeDisabled" /> class
        /// </summary>
        public TraceShouldBeDisabled()
            : base()
        {
            Title = TITLE;
        }
    }
}
