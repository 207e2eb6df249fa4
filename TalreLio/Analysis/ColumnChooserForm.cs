using System;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
    /// <summary>
    /// The column chooser of a violations grid: one check box per column of the grid's first band
    /// that is not excluded from the chooser; checking shows the column, unchecking hides it.
    /// </summary>
    internal sealed class ColumnChooserForm : Form
    {
        private readonly UltraGridBand band;
        private readonly CheckedListBox columnList = new CheckedListBox();

        public ColumnChooserForm(RuleGridBase grid)
        {
            this.Text = "Column Chooser";
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.ShowInTaskbar = false;
            this.columnList.Dock = DockStyle.Fill;
            this.columnList.CheckOnClick = true;
            this.Controls.Add(this.columnList);
            this.band = grid.DisplayLayout.Bands[0];
            foreach (UltraGridColumn column in this.band.Columns)
            {
                if (column.ExcludeFromColumnChooser != ExcludeFromColumnChooser.True)
                {
                    this.columnList.Items.Add(column.Key, !column.Hidden);
                }
            }
            this.columnList.ItemCheck += this.OnItemCheck;
        }

        private void OnItemCheck(object sender, ItemCheckEventArgs e)
        {
            this.band.Columns[(string) this.columnList.Items[e.Index]].Hidden = e.NewValue != CheckState.Checked;
        }
    }
}
