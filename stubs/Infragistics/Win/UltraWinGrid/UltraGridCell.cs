// Stand-in for Infragistics.Win.UltraWinGrid.UltraGridCell (Infragistics NetAdvantage, not served by any registry): the value of a row in a column, read from and
// written to the listed object (bound column) or held by the row (unbound column).
namespace Infragistics.Win.UltraWinGrid
{
    using System.Drawing;
    using System.Windows.Forms;
    using Appearance = Infragistics.Win.Appearance;

    public class UltraGridCell
    {
        private ContextMenuStrip dropDown;

        internal UltraGridCell(UltraGridRow row, UltraGridColumn column)
        {
            this.Row = row;
            this.Column = column;
        }

        public UltraGridRow Row { get; private set; }

        public UltraGridColumn Column { get; private set; }

        public object Value
        {
            get { return this.Row.GetCellValue(this.Column); }
            set
            {
                if (this.Row.Grid.RaiseBeforeCellUpdate(this, value))
                {
                    this.Row.SetCellValue(this.Column, value);
                    this.Row.Grid.RaiseAfterCellUpdate(this);
                }
            }
        }

        public string Text
        {
            get { return this.Row.GetCellText(this.Column); }
        }

        public Activation Activation { get; set; }

        public Appearance Appearance { get; set; } = new Appearance();

        public ColumnStyle Style { get; set; }

        public object ValueList { get; set; }

        public string ToolTipText { get; set; }

        public bool Selected
        {
            get { return this.Row.Grid.Selected.Cells.Contains(this); }
            set { this.Row.Grid.Selected.Cells.Set(this, value); }
        }

        /// <summary>The element showing this cell, or null when it is out of view.</summary>
        public UIElement GetUIElement()
        {
            return this.Row.Grid.BuildElements().GetDescendant(typeof(CellUIElement), this);
        }

        /// <summary>Setting it true drops down the cell's value list under the cell; picking an entry sets the cell's value.</summary>
        public bool DroppedDown
        {
            get
            {
                return this.dropDown != null && this.dropDown.Visible;
            }

            set
            {
                ValueList list = (this.ValueList ?? this.Column.ValueList) as ValueList;
                UIElement element = this.GetUIElement();
                if (!value || list == null || element == null)
                {
                    if (this.dropDown != null)
                    {
                        this.dropDown.Close();
                    }

                    return;
                }

                this.dropDown = new ContextMenuStrip();
                foreach (ValueListItem item in list.ValueListItems)
                {
                    ValueListItem picked = item;
                    this.dropDown.Items.Add(item.ToString(), null, (s, e) => this.Value = picked.DataValue);
                }

                this.dropDown.Show(this.Row.Grid, new Point(element.Rect.Left, element.Rect.Bottom));
            }
        }

        public void Activate()
        {
            this.Row.Grid.ActiveCell = this;
        }
    }
}
