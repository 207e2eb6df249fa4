// Stand-in for Infragistics.Win.UltraWinGrid.BeforeRowFilterDropDownEventArgs (Infragistics NetAdvantage, not served by any registry): the column whose filter list drops down; the handler may cancel.
namespace Infragistics.Win.UltraWinGrid
{
    using System.ComponentModel;

    public class BeforeRowFilterDropDownEventArgs : CancelEventArgs
    {
        public BeforeRowFilterDropDownEventArgs(UltraGridColumn column, ValueList valueList)
        {
            this.Column = column;
            this.ValueList = valueList;
        }

        public ValueList ValueList { get; private set; }

        public UltraGridColumn Column { get; private set; }
    }
}
