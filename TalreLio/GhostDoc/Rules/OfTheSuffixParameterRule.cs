using TalreLio.LorvoLor;
using System.ComponentModel;

namespace TalreLio.GhostDoc.Rules
{
    /// <summary>
    /// Documents a parameter with the "of the" suffix for word reordering.
    /// </summary>
    /// <code>
    /// /// <param name="treeNode">The tree node of the sender.</param>
    /// void MyMethod(TreeNode treeNode);
    /// </code>
    [Rule(DisplayText = "Last word triggers an \"of the\" reordering")]
    [SingleInstance("{EAD110E4-B192-4aa8-8B1D-C0FB99B92205}")]
    [Description("Matches a parameter with the name ending on a word triggering an \"of the\" reordering.")]
    public class OfTheSuffixParameterRule : ParameterRule
    {
        /// <summary>
        /// Determines whether this rule matches the specified arguments.
        /// </summary>
        /// <param name="args">The args to match.</param>
        /// <returns>
        /// <c>true</c> if this rule matches; otherwise, <c>false</c>.
        /// </returns>
        protected override bool DoMatch(ParameterRuleArgs args)
        {
            // Matching and text building both go through OfTheReordering with the same
            // configuration and name words; the 0 passed here is not passed when the text is
            // built.
            return OfTheReordering.IsPossible(args.Configuration, args.Name.Words, 0);
        }

        /// <summary>
        /// Returns the text for the parameter.
        /// </summary>
        /// <param name="args">The args.</param>
        /// <returns>The text.</returns>
        protected override string DoGetParamTagText(ParameterRuleArgs args)
        {
            // The sentence comes from OfTheReordering and not from a template, so this rule has no
            // template setting to change.
            return OfTheReordering.GetSentence(args.Configuration, args.Name.Words);
        }
    }
}
