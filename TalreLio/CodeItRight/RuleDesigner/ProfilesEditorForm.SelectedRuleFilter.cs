namespace TalreLio.CodeItRight.RuleDesigner
{
    using System.Windows.Forms;

    using TalreLio.CodeItRight.Gui;
    using TalreLio.CodeItRight.RulesEngine;

    using Infragistics.Win.Misc;
    using Infragistics.Win.UltraWinGrid;
    using Infragistics.Win.UltraWinToolbars;

    /// <summary>
    /// Represents the dialog for editing profiles
    /// </summary>
    public sealed partial class ProfilesEditorForm : Form
    {
        /// <summary>
        /// Specifies the content filter for the rule grid.
        /// </summary>
        public enum SelectedRuleFilter
        {
            /// <summary>
            /// Show all rules.
            /// </summary>
            AllRules,

            /// <summary>
            /// Show selected rules.
            /// </summary>
            Selected,

            /// <summary>
            /// Show unselected rules.
            /// </summary>
            Unselected
        }
    }
}
