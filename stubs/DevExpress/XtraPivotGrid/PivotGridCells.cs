// Stand-in for DevExpress.XtraPivotGrid.PivotGridCells (not served by any registry): the cells of the pivot grid, computed from its data source:
// one row per group of the row-area fields' values (then the grand total row), one column per group of the column-area fields' values and
// data field (then the grand total columns), each cell the data field summed (or counted, ...) over the data source rows of its row and column.
namespace DevExpress.XtraPivotGrid
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using DevExpress.Data.PivotGrid;

    public class PivotGridCells
    {
        private readonly PivotGridControl pivotGrid;
        private readonly Cell[,] cells;

        internal PivotGridCells(PivotGridControl pivotGrid, IList records, Func<PivotGridField, int, object> valueOf)
        {
            this.pivotGrid = pivotGrid;
            List<PivotGridField> all = pivotGrid.Fields.ToList().Where(f => f.Visible).OrderBy(f => f.AreaIndex).ToList();
            this.RowFields = all.Where(f => f.Area == PivotArea.RowArea).ToList();
            this.ColumnFields = all.Where(f => f.Area == PivotArea.ColumnArea).ToList();
            this.DataFields = all.Where(f => f.Area == PivotArea.DataArea).ToList();
            int count = records == null ? 0 : records.Count;
            this.Rows = Group(this.RowFields, count, valueOf);
            if (pivotGrid.OptionsView.ShowRowGrandTotals && count > 0)
            {
                this.Rows.Add(new Header(this.RowFields, new object[0], PivotGridValueType.GrandTotal, null, Enumerable.Range(0, count).ToList()));
            }

            this.Columns = new List<Header>();
            List<Header> columnGroups = Group(this.ColumnFields, count, valueOf);
            foreach (Header group in columnGroups)
            {
                foreach (PivotGridField dataField in this.DataFields)
                {
                    this.Columns.Add(new Header(this.ColumnFields, group.Values, PivotGridValueType.Value, dataField, group.Records));
                }
            }

            if (this.ColumnFields.Count > 0 && pivotGrid.OptionsView.ShowColumnGrandTotals)
            {
                foreach (PivotGridField dataField in this.DataFields)
                {
                    this.Columns.Add(new Header(this.ColumnFields, new object[0], PivotGridValueType.GrandTotal, dataField, Enumerable.Range(0, count).ToList()));
                }
            }

            this.cells = new Cell[this.Columns.Count, this.Rows.Count];
            for (int c = 0; c < this.Columns.Count; c++)
            {
                for (int r = 0; r < this.Rows.Count; r++)
                {
                    HashSet<int> inColumn = new HashSet<int>(this.Columns[c].Records);
                    List<int> rows = this.Rows[r].Records.Where(inColumn.Contains).ToList();
                    object value = this.Summarize(this.Columns[c].DataField, rows, records, valueOf);
                    this.cells[c, r] = new Cell(c, r, this.Rows[r], this.Columns[c], value);
                }
            }
        }

        public int RowCount => this.Rows.Count;

        public int ColumnCount => this.Columns.Count;

        internal List<PivotGridField> RowFields { get; }

        internal List<PivotGridField> ColumnFields { get; }

        internal List<PivotGridField> DataFields { get; }

        internal List<Header> Rows { get; }

        internal List<Header> Columns { get; }

        public PivotCellEventArgs GetCellInfo(int columnIndex, int rowIndex)
        {
            Cell cell = this.GetCell(columnIndex, rowIndex);
            return cell == null ? null : new PivotCellEventArgs(this.pivotGrid, cell);
        }

        internal Cell GetCell(int columnIndex, int rowIndex)
        {
            if (columnIndex < 0 || rowIndex < 0 || columnIndex >= this.Columns.Count || rowIndex >= this.Rows.Count)
            {
                return null;
            }

            return this.cells[columnIndex, rowIndex];
        }

        private static List<Header> Group(List<PivotGridField> fields, int count, Func<PivotGridField, int, object> valueOf)
        {
            Dictionary<string, Header> groups = new Dictionary<string, Header>();
            List<Header> order = new List<Header>();
            for (int i = 0; i < count; i++)
            {
                object[] values = fields.Select(f => valueOf(f, i)).ToArray();
                string key = string.Join("\u0001", values.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)));
                Header header;
                if (!groups.TryGetValue(key, out header))
                {
                    header = new Header(fields, values, PivotGridValueType.Value, null, new List<int>());
                    groups.Add(key, header);
                    order.Add(header);
                }

                header.Records.Add(i);
            }

            order.Sort((a, b) =>
            {
                for (int k = 0; k < fields.Count; k++)
                {
                    int result = Comparer.Default.Compare(Comparable(a.Values[k]), Comparable(b.Values[k]));
                    if (result != 0)
                    {
                        return fields[k].SortOrder == PivotSortOrder.Descending ? -result : result;
                    }
                }

                return 0;
            });
            return order;
        }

        private static object Comparable(object value)
        {
            return value is IComparable || value == null ? value : value.ToString();
        }

        private object Summarize(PivotGridField dataField, List<int> rows, IList records, Func<PivotGridField, int, object> valueOf)
        {
            if (dataField.SummaryType == PivotSummaryType.Custom)
            {
                PivotGridCustomSummaryEventArgs e = new PivotGridCustomSummaryEventArgs(dataField, rows.Select(i => records[i]).ToList());
                this.pivotGrid.RaiseCustomSummary(e);
                return e.CustomValue;
            }

            if (rows.Count == 0)
            {
                return null;
            }

            if (dataField.SummaryType == PivotSummaryType.Count)
            {
                return rows.Count;
            }

            List<decimal> numbers = new List<decimal>();
            foreach (int i in rows)
            {
                object value = valueOf(dataField, i);
                if (value != null && !(value is DBNull))
                {
                    try
                    {
                        numbers.Add(Convert.ToDecimal(value, CultureInfo.InvariantCulture));
                    }
                    catch (FormatException)
                    {
                    }
                    catch (InvalidCastException)
                    {
                    }
                }
            }

            if (numbers.Count == 0)
            {
                return null;
            }

            switch (dataField.SummaryType)
            {
                case PivotSummaryType.Max:
                    return numbers.Max();
                case PivotSummaryType.Min:
                    return numbers.Min();
                case PivotSummaryType.Average:
                    return numbers.Average();
                default:
                    return numbers.Sum();
            }
        }

        internal sealed class Header
        {
            internal Header(List<PivotGridField> fields, object[] values, PivotGridValueType valueType, PivotGridField dataField, List<int> records)
            {
                this.Fields = fields;
                this.Values = values;
                this.ValueType = valueType;
                this.DataField = dataField;
                this.Records = records;
            }

            internal List<PivotGridField> Fields { get; }

            internal object[] Values { get; }

            internal PivotGridValueType ValueType { get; }

            internal PivotGridField DataField { get; }

            internal List<int> Records { get; }

            internal object GetFieldValue(PivotGridField field)
            {
                int index = this.Fields.IndexOf(field);
                return index >= 0 && index < this.Values.Length ? this.Values[index] : null;
            }
        }

        internal sealed class Cell
        {
            internal Cell(int columnIndex, int rowIndex, Header row, Header column, object value)
            {
                this.ColumnIndex = columnIndex;
                this.RowIndex = rowIndex;
                this.Row = row;
                this.Column = column;
                this.Value = value;
                this.Text = value == null ? string.Empty : Convert.ToString(value, CultureInfo.CurrentCulture);
            }

            internal int ColumnIndex { get; }

            internal int RowIndex { get; }

            internal Header Row { get; }

            internal Header Column { get; }

            internal object Value { get; }

            internal string Text { get; }
        }
    }
}
