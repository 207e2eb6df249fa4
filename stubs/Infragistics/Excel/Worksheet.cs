// Stand-in for Infragistics.Excel.Worksheet (Infragistics NetAdvantage, not served by any registry): a named sheet of cell values by row and column.
namespace Infragistics.Excel
{
    using System.Collections.Generic;

    public class Worksheet
    {
        internal Worksheet(string name)
        {
            this.Name = name;
        }

        public string Name { get; private set; }

        internal List<List<object>> Rows { get; } = new List<List<object>>();

        internal void SetValue(int row, int column, object value)
        {
            while (this.Rows.Count <= row)
            {
                this.Rows.Add(new List<object>());
            }

            List<object> cells = this.Rows[row];
            while (cells.Count <= column)
            {
                cells.Add(null);
            }

            cells[column] = value;
        }
    }
}
