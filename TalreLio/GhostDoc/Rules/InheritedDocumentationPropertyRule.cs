using TalreLio.LorvoLor;
using System.ComponentModel;

using TalreLio.GhostDoc;

namespace TalreLio.GhostDoc.Rules
{
    /// <summary>
    /// Matches a property for which inherited documentation is available.
    /// </summary>
    [
        Rule(DisplayText = "Inherited documentation"),
        SingleInstance("{1E4C4F55-4A6A-411B-A61C-05850F8B9E22}"),
        Description("Matches a property for which inherited documentation is available.")
    ]
    public class InheritedDocumentationPropertyRule :
        PropertyRule
    {

        /// <summary>
        /// Performs the actual matching.
        /// </summary>
        /// <param name="args">
        /// The arguments.
        /// </param>
        /// <returns>
        /// A value indicating whether the property matches.
        /// </returns>
        protected override bool DoMatch(
            PropertyRuleArgs args)
        {

            // A property matches only when inherited documentation exists; a null value means none
            // was found, so another rule must supply the text.
            return (args.InheritedDocumentation != null);

        }

        /// <summary>
        /// Called to get the text for the summary tag of a property.
        /// </summary>
        /// <param name="args">
        /// The arguments.
        /// </param>
        /// <returns>
        /// The text for the property's summary tag.
        /// </returns>
        protected override string DoGetSummaryTagText(
            PropertyRuleArgs args)
        {

            // The inherited summary text is returned as it stands, with no template applied and no
            // sentence casing.
            return args.InheritedSummaryTagText;

        }

        /// <summary>
        /// Called to get the text for the value tag of a property.
        /// </summary>
        /// <param name="args">
        /// The arguments.
        /// </param>
        /// <returns>
        /// The text for the property's value tag.
        /// </returns>
        protected override string DoGetValueTagText(
            PropertyRuleArgs args)
        {

            // The inherited value text is passed through in the same way, so this rule has no
            // template settings to edit.
            return args.InheritedValueTagText;

        }

    }

}
