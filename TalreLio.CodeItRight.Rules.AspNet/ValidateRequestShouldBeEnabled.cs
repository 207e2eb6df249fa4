using System;
using System.ComponentModel;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Utils;
using CategoryAttribute = TalreLio.CodeItRight.Sdk.Core.Rules.CategoryAttribute;

namespace TalreLio.CodeItRight.Rules.AspNet
{
    /// <summary>
    /// ValidateRequestShouldBeEnabled defines a directive related rule for the ValidateRequest setting of a page.
    /// </summary>
	[Serializable]
	[Category("TalreLio.AspNet;TalreLio.Security")]
    [ModificationDate("08/23/2011")]
    [FxCopMapping("ASP.NET.Security" ,new string[]{ "CA5328:ValidateRequestShouldBeEnabled" })]
    public class ValidateRequestShouldBeEnabled : DirectiveIsSetOnCertainPage
    {
        // The directive name and the expected value are not set in this class; they come from the
        // inherited configurable properties, so the check follows whatever is configured.
        private const string TITLE = "ValidateRequest should be enabled on the page";

        /// <summary>
        /// Gets the rule id, e.g. "MN0080".
        /// </summary>
        /// <value></value>
        /// <returns>String value representing the rule id.</returns>
        /// <remarks>
        /// Auto generated rule ids should be used. This ensures that
        /// no two rules ids are the same. Keep in mind that a rule needs 
        /// to have an id of 3 or more characters and the last 4 
        /// characters must be an integer. The 4 numeric characters are padded with
        /// zeroes, e.g. CR0018.
        /// </remarks>
        public override string ID 
        {
            // Rule ids must remain unique among all rules; changing this breaks saved
            // configuration that refers to the rule by id.
            get {return "AN00014";}
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ValidateRequestShouldBeEnabled"/> class.
        /// </summary>
        public ValidateRequestShouldBeEnabled()
        {
            // Runs after the base constructor, replacing the base title; severity, scope and
            // targets are kept from the base class.
            this.Title		= TITLE;
        }
		
    }
}
