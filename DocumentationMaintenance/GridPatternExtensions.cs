using System.ComponentModel;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinGrid;

namespace DocumentationMaintenance
{
    /// <summary>
    /// The set-up the tool window's combo boxes and grids share: a combo box starts on a given
    /// entry, a grid lays out its columns through the given handler for a list of T.
    /// </summary>
    internal static class GridPatternExtensions
    {
        public static void InitializeComboBoxPattern(this UltraComboEditor comboEditor, int selectedIndex)
        {
            comboEditor.SelectedIndex = selectedIndex;
        }

        public static void InitializeGridPattern<T>(this UltraGrid grid, InitializeLayoutEventHandler initializeLayout)
        {
            grid.InitializeLayout += initializeLayout;
            grid.DataSource = new BindingList<T>();
        }
    }
}
