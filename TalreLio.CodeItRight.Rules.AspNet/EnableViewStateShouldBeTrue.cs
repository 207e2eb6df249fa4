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
    /// EnableViewStateShouldBeTrue defines a directive related rule for the EnableViewState setting of a page.
    /// </summary>
    [Serializable]
    [FxCopMapping("ASP.NET.Security" ,new string[]{ "CA5331:EnableViewStateShouldBeTrue" })]
	[Category("TalreLio.AspNet;TalreLio.Security")]
	[ModificationDate("08/23/2011")]
    public class EnableViewStateShouldBeTrue : DirectiveIsSetOnCertainPage
    {
        // The rule reads a page directive, although the title names web.config; the directive name
        // and expected value are configured, not set in this class.
        private const string TITLE = "EnableViewState should be True in web.config";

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
            get {return "AN00017";}
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EnableViewStateShouldBeTrue"/> class.
        /// </summary>
        public EnableViewStateShouldBeTrue()
        {
            // Runs after the base constructor, replacing the base title; severity, scope and
            // targets are kept from the base class.
            this.Title		= TITLE;
        }
		
    }
}
