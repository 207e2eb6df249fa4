// Stand-in for DevExpress.XtraPivotGrid.PivotGridCustomSummaryEventArgs (not served by any registry): asks the summary of a data field whose SummaryType is Custom.
namespace DevExpress.XtraPivotGrid
{
    using System;
    using System.Collections.Generic;

    public class PivotGridCustomSummaryEventArgs : EventArgs
    {
        internal PivotGridCustomSummaryEventArgs(PivotGridField dataField, IList<object> rows)
        {
            this.DataField = dataField;
            this.Rows = rows;
        }

        public PivotGridField DataField { get; }

        public IList<object> Rows { get; }

        public object CustomValue { get; set; }
    }
}
