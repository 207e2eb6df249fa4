// Stand-in for DevExpress.XtraPivotGrid.PivotGridControl (XtraPivotGrid, not served by any registry): a Control listing its data source's rows
// (a list, DataTable or DataView) grouped by its row-area fields, with the data-area fields summed per group (Cells), painted as a table
// (field values, then a cell per column-area group and data field); it raises the events the code handles (unbound field data, custom
// summary, cell display text and drawing, field value text and images, field area changes), hit-tests a point, saves and restores its
// field layout as XML, and exports the shown table as text, HTML, an Excel XML spreadsheet, RTF or PDF.
namespace DevExpress.XtraPivotGrid
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;
    using System.Xml.Linq;
    using DevExpress.Data;
    using DevExpress.Data.PivotGrid;
    using DevExpress.LookAndFeel;
    using DevExpress.Utils;
    using DevExpress.Utils.Drawing;

    public class PivotGridControl : Control, ISupportInitialize
    {
        private const int HeaderHeight = 20;
        private const int RowHeight = 18;
        private object dataSource;
        private PivotGridCells cells;
        private int updateCount;

        public PivotGridControl()
        {
            this.Fields = new PivotGridFieldCollection(this);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }

        public event PivotCustomDrawEventHandler CustomDrawEmptyArea;

        public event PivotCustomAppearanceEventHandler CustomAppearance;

        public event PivotFieldImageIndexEventHandler FieldValueImageIndex;

        public event CustomFieldDataEventHandler CustomUnboundFieldData;

        public event PivotCellDisplayTextEventHandler CustomCellDisplayText;

        public event PivotGridCustomSummaryEventHandler CustomSummary;

        public event PivotCustomDrawCellEventHandler CustomDrawCell;

        public event PivotFieldEventHandler FieldAreaChanged;

        public event PivotFieldDisplayTextEventHandler FieldValueDisplayText;

        public PivotGridFieldCollection Fields { get; }

        public PivotGridGroupCollection Groups { get; } = new PivotGridGroupCollection();

        public PivotGridOptionsView OptionsView { get; } = new PivotGridOptionsView();

        public PivotGridAppearances Appearance { get; } = new PivotGridAppearances();

        public PivotGridAppearances PaintAppearance { get; } = new PivotGridAppearances();

        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();

        public object ValueImages { get; set; }

        public object DataSource
        {
            get
            {
                return this.dataSource;
            }

            set
            {
                this.dataSource = value;
                this.InvalidateData();
            }
        }

        public PivotGridCells Cells
        {
            get
            {
                if (this.cells == null)
                {
                    IList records = this.dataSource == null ? null : ListBindingHelper.GetList(this.dataSource) as IList;
                    PropertyDescriptorCollection properties = records == null ? null : ListBindingHelper.GetListItemProperties(records);
                    this.cells = new PivotGridCells(this, records, (f, index) => this.GetValue(f, records, properties, index));
                }

                return this.cells;
            }
        }

        public void BeginInit()
        {
            this.BeginUpdate();
        }

        public void EndInit()
        {
            this.EndUpdate();
        }

        public void BeginUpdate()
        {
            this.updateCount++;
        }

        public void EndUpdate()
        {
            this.updateCount = Math.Max(0, this.updateCount - 1);
            this.InvalidateData();
        }

        public void RefreshData()
        {
            this.InvalidateData();
        }

        public void BestFit(PivotGridField field)
        {
            if (field == null)
            {
                return;
            }

            Font font = this.Appearance.FieldValue.GetFont();
            int width = TextRenderer.MeasureText(field.ToString(), font).Width;
            PivotGridCells table = this.Cells;
            foreach (PivotGridCells.Header header in table.Rows.Concat(table.Columns))
            {
                width = Math.Max(width, TextRenderer.MeasureText(Convert.ToString(header.GetFieldValue(field), CultureInfo.CurrentCulture), font).Width);
            }

            for (int c = 0; c < table.ColumnCount; c++)
            {
                if (table.Columns[c].DataField == field)
                {
                    for (int r = 0; r < table.RowCount; r++)
                    {
                        width = Math.Max(width, TextRenderer.MeasureText(table.GetCell(c, r).Text, font).Width);
                    }
                }
            }

            field.Width = width + 8;
            this.Invalidate();
        }

        public PivotGridHitInfo CalcHitInfo(Point point)
        {
            PivotGridCells table = this.Cells;
            int row = point.Y < HeaderHeight ? -1 : (point.Y - HeaderHeight) / RowHeight;
            if (row >= 0 && row < table.RowCount)
            {
                int x = 0;
                foreach (PivotGridField field in table.RowFields)
                {
                    if (point.X >= x && point.X < x + field.Width)
                    {
                        return new PivotGridHitInfo(PivotGridHitTest.Value, null, new PivotFieldValueEventArgs(field, table.Rows[row]));
                    }

                    x += field.Width;
                }

                for (int c = 0; c < table.ColumnCount; c++)
                {
                    int width = table.Columns[c].DataField.Width;
                    if (point.X >= x && point.X < x + width)
                    {
                        return new PivotGridHitInfo(PivotGridHitTest.Cell, table.GetCellInfo(c, row), null);
                    }

                    x += width;
                }
            }

            return new PivotGridHitInfo(row < 0 && point.Y >= 0 ? PivotGridHitTest.HeadersArea : PivotGridHitTest.None, null, null);
        }

        public void SaveLayoutToXml(string path)
        {
            new XElement(
                "PivotGridLayout",
                this.Fields.ToList().Select(f => new XElement(
                    "Field",
                    new XAttribute("Name", f.Name ?? string.Empty),
                    new XAttribute("FieldName", f.FieldName ?? string.Empty),
                    new XAttribute("Caption", f.Caption ?? string.Empty),
                    new XAttribute("Area", f.Area),
                    new XAttribute("AreaIndex", f.AreaIndex),
                    new XAttribute("Width", f.Width),
                    new XAttribute("Visible", f.Visible),
                    new XAttribute("SortOrder", f.SortOrder),
                    new XAttribute("SummaryType", f.SummaryType),
                    new XAttribute("UnboundType", f.UnboundType)))).Save(path);
        }

        public void RestoreLayoutFromXml(string path)
        {
            this.RestoreLayoutFromXml(path, OptionsLayoutBase.FullLayout);
        }

        public void RestoreLayoutFromXml(string path, OptionsLayoutBase options)
        {
            XElement layout = XElement.Load(path);
            this.BeginUpdate();
            this.Fields.Clear();
            foreach (XElement element in layout.Elements("Field"))
            {
                PivotGridField field = new PivotGridField();
                field.Name = (string)element.Attribute("Name");
                field.FieldName = (string)element.Attribute("FieldName");
                field.Caption = (string)element.Attribute("Caption");
                field.AreaIndex = (int)element.Attribute("AreaIndex");
                field.Width = (int)element.Attribute("Width");
                field.Visible = (bool)element.Attribute("Visible");
                field.SortOrder = (PivotSortOrder)Enum.Parse(typeof(PivotSortOrder), (string)element.Attribute("SortOrder"));
                field.SummaryType = (PivotSummaryType)Enum.Parse(typeof(PivotSummaryType), (string)element.Attribute("SummaryType"));
                field.UnboundType = (UnboundColumnType)Enum.Parse(typeof(UnboundColumnType), (string)element.Attribute("UnboundType"));
                field.Area = (PivotArea)Enum.Parse(typeof(PivotArea), (string)element.Attribute("Area"));
                this.Fields.Add(field);
            }

            this.EndUpdate();
        }

        public void ShowPrintPreview()
        {
            string[][] table = this.GetShownTable();
            using (PrintDocument document = new PrintDocument())
            using (PrintPreviewDialog dialog = new PrintPreviewDialog())
            {
                document.PrintPage += (sender, e) =>
                {
                    float y = e.MarginBounds.Top;
                    foreach (string[] line in table)
                    {
                        e.Graphics.DrawString(string.Join("    ", line), this.Font, Brushes.Black, e.MarginBounds.Left, y);
                        y += this.Font.GetHeight(e.Graphics);
                    }
                };
                dialog.Document = document;
                dialog.ShowDialog(this);
            }
        }

        public void ExportToText(string path)
        {
            File.WriteAllLines(path, this.GetShownTable().Select(line => string.Join("\t", line)));
        }

        public void ExportToHtml(string path)
        {
            File.WriteAllText(path, this.GetHtml(), Encoding.UTF8);
        }

        public void ExportToMht(string path)
        {
            File.WriteAllText(path, "MIME-Version: 1.0\r\nContent-Type: text/html; charset=\"utf-8\"\r\n\r\n" + this.GetHtml(), Encoding.UTF8);
        }

        public void ExportToXls(string path)
        {
            XNamespace ss = "urn:schemas-microsoft-com:office:spreadsheet";
            new XDocument(
                new XProcessingInstruction("mso-application", "progid=\"Excel.Sheet\""),
                new XElement(
                    ss + "Workbook",
                    new XAttribute(XNamespace.Xmlns + "ss", ss),
                    new XElement(
                        ss + "Worksheet",
                        new XAttribute(ss + "Name", string.IsNullOrEmpty(this.Name) ? "Sheet1" : this.Name),
                        new XElement(
                            ss + "Table",
                            this.GetShownTable().Select(line => new XElement(
                                ss + "Row",
                                line.Select(text => new XElement(ss + "Cell", new XElement(ss + "Data", new XAttribute(ss + "Type", "String"), text))))))))).Save(path);
        }

        public void ExportToRtf(string path)
        {
            StringBuilder rtf = new StringBuilder("{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0 Tahoma;}}\\f0\\fs16 ");
            foreach (string[] line in this.GetShownTable())
            {
                rtf.Append(RtfEscape(string.Join("\t", line))).Append("\\par ");
            }

            File.WriteAllText(path, rtf.Append('}').ToString(), Encoding.ASCII);
        }

        public void ExportToPdf(string path)
        {
            StringBuilder content = new StringBuilder("BT /F1 9 Tf 36 806 Td 11 TL ");
            foreach (string[] line in this.GetShownTable())
            {
                content.Append('(').Append(string.Join("    ", line).Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") ' ");
            }

            content.Append("ET");
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 5 0 R >> >> /Contents 4 0 R >>",
                "<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Courier >>",
            };
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            int[] offsets = new int[objects.Length];
            for (int i = 0; i < objects.Length; i++)
            {
                offsets[i] = pdf.Length;
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }

            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets)
            {
                pdf.Append(offset.ToString("D10", CultureInfo.InvariantCulture)).Append(" 00000 n \n");
            }

            pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            File.WriteAllText(path, pdf.ToString(), Encoding.GetEncoding("ISO-8859-1"));
        }

        internal void InvalidateData()
        {
            this.cells = null;
            if (this.updateCount == 0)
            {
                this.Invalidate();
            }
        }

        internal void OnFieldAreaChanged(PivotGridField field)
        {
            this.InvalidateData();
            this.FieldAreaChanged?.Invoke(this, new PivotFieldEventArgs(field));
        }

        internal void RaiseCustomSummary(PivotGridCustomSummaryEventArgs e)
        {
            this.CustomSummary?.Invoke(this, e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            GraphicsCache cache = new GraphicsCache(e.Graphics);
            PivotCustomDrawEventArgs empty = new PivotCustomDrawEventArgs(cache, this.PaintAppearance.Cell, this.ClientRectangle);
            this.CustomDrawEmptyArea?.Invoke(this, empty);
            cache.FillRectangle(empty.Appearance.GetBackColor(), this.ClientRectangle);
            PivotGridCells table = this.Cells;
            Font font = this.Appearance.FieldValue.GetFont();
            int x = 0;
            foreach (PivotGridField field in table.RowFields)
            {
                this.DrawText(cache, this.PaintAppearance.FieldHeader, new Rectangle(x, 0, field.Width, HeaderHeight), field.ToString(), font);
                for (int r = 0; r < table.RowCount; r++)
                {
                    this.DrawValue(cache, field, table.Rows[r], new Rectangle(x, HeaderHeight + (r * RowHeight), field.Width, RowHeight), font);
                }

                x += field.Width;
            }

            for (int c = 0; c < table.ColumnCount; c++)
            {
                PivotGridCells.Header column = table.Columns[c];
                int width = column.DataField.Width;
                this.DrawText(cache, this.PaintAppearance.FieldHeader, new Rectangle(x, 0, width, HeaderHeight), this.GetColumnCaption(column), font);
                for (int r = 0; r < table.RowCount; r++)
                {
                    this.DrawCell(cache, table.GetCell(c, r), new Rectangle(x, HeaderHeight + (r * RowHeight), width, RowHeight));
                }

                x += width;
            }
        }

        private object GetValue(PivotGridField field, IList records, PropertyDescriptorCollection properties, int index)
        {
            if (field.UnboundType != UnboundColumnType.Bound)
            {
                CustomFieldDataEventArgs e = new CustomFieldDataEventArgs(field, index, records[index]);
                this.CustomUnboundFieldData?.Invoke(this, e);
                return e.Value;
            }

            PropertyDescriptor property = properties.Find(field.FieldName, true);
            object value = property == null ? null : property.GetValue(records[index]);
            return value is DBNull ? null : value;
        }

        private string GetCellText(PivotGridCells.Cell cell)
        {
            PivotCellDisplayTextEventArgs e = new PivotCellDisplayTextEventArgs(this, cell);
            this.CustomCellDisplayText?.Invoke(this, e);
            return e.DisplayText;
        }

        private string GetValueText(PivotGridField field, PivotGridCells.Header header)
        {
            if (header.ValueType == PivotGridValueType.GrandTotal)
            {
                return header.Fields.IndexOf(field) == 0 ? "Grand Total" : string.Empty;
            }

            PivotFieldDisplayTextEventArgs e = new PivotFieldDisplayTextEventArgs(field, header, Convert.ToString(header.GetFieldValue(field), CultureInfo.CurrentCulture));
            this.FieldValueDisplayText?.Invoke(this, e);
            return e.DisplayText;
        }

        private string GetColumnCaption(PivotGridCells.Header column)
        {
            string group = column.ValueType == PivotGridValueType.GrandTotal
                ? "Grand Total"
                : string.Join(" | ", column.Fields.Select(f => this.GetValueText(f, column)));
            string caption = string.IsNullOrEmpty(column.DataField.GrandTotalText) || column.ValueType != PivotGridValueType.GrandTotal ? column.DataField.ToString() : column.DataField.GrandTotalText;
            return group.Length == 0 ? caption : group + " | " + caption;
        }

        private void DrawValue(GraphicsCache cache, PivotGridField field, PivotGridCells.Header header, Rectangle bounds, Font font)
        {
            PivotFieldImageIndexEventArgs image = new PivotFieldImageIndexEventArgs(field, header);
            if (header.ValueType == PivotGridValueType.Value)
            {
                this.FieldValueImageIndex?.Invoke(this, image);
            }

            ImageList images = this.ValueImages as ImageList;
            if (images != null && image.ImageIndex >= 0 && image.ImageIndex < images.Images.Count)
            {
                cache.Graphics.DrawImage(images.Images[image.ImageIndex], bounds.X + 1, bounds.Y + 1);
                bounds = new Rectangle(bounds.X + images.ImageSize.Width + 2, bounds.Y, bounds.Width - images.ImageSize.Width - 2, bounds.Height);
            }

            this.DrawText(cache, this.PaintAppearance.FieldValue, bounds, this.GetValueText(field, header), font);
        }

        private void DrawCell(GraphicsCache cache, PivotGridCells.Cell cell, Rectangle bounds)
        {
            AppearanceObject appearance = cell.Row.ValueType == PivotGridValueType.Value && cell.Column.ValueType == PivotGridValueType.Value
                ? this.PaintAppearance.Cell
                : this.PaintAppearance.GrandTotalCell;
            this.CustomAppearance?.Invoke(this, new PivotCustomAppearanceEventArgs(this, cell, appearance));
            PivotCustomDrawCellEventArgs e = new PivotCustomDrawCellEventArgs(this, cell, cache, appearance, bounds);
            e.DisplayText = this.GetCellText(cell);
            this.CustomDrawCell?.Invoke(this, e);
            if (!e.Handled)
            {
                this.DrawText(cache, appearance, bounds, e.DisplayText, appearance.GetFont());
            }
        }

        private void DrawText(GraphicsCache cache, AppearanceObject appearance, Rectangle bounds, string text, Font font)
        {
            cache.FillRectangle(appearance.GetBackColor(), bounds);
            using (Pen pen = new Pen(appearance.BorderColor))
            {
                cache.Graphics.DrawRectangle(pen, bounds);
            }

            using (SolidBrush brush = new SolidBrush(appearance.GetForeColor()))
            {
                cache.DrawString(text ?? string.Empty, font, brush, Rectangle.Inflate(bounds, -2, 0), appearance.GetStringFormat());
            }
        }

        private string[][] GetShownTable()
        {
            PivotGridCells table = this.Cells;
            string[] header = table.RowFields.Select(f => f.ToString()).Concat(table.Columns.Select(this.GetColumnCaption)).ToArray();
            return new[] { header }.Concat(Enumerable.Range(0, table.RowCount).Select(r =>
                table.RowFields.Select(f => this.GetValueText(f, table.Rows[r]))
                    .Concat(Enumerable.Range(0, table.ColumnCount).Select(c => this.GetCellText(table.GetCell(c, r)))).ToArray())).ToArray();
        }

        private string GetHtml()
        {
            StringBuilder html = new StringBuilder("<html><body><table border=\"1\">");
            foreach (string[] line in this.GetShownTable())
            {
                html.Append("<tr>");
                foreach (string text in line)
                {
                    html.Append("<td>").Append(System.Net.WebUtility.HtmlEncode(text)).Append("</td>");
                }

                html.Append("</tr>");
            }

            return html.Append("</table></body></html>").ToString();
        }

        private static string RtfEscape(string text)
        {
            StringBuilder result = new StringBuilder();
            foreach (char c in text)
            {
                if (c == '\\' || c == '{' || c == '}')
                {
                    result.Append('\\').Append(c);
                }
                else if (c == '\t')
                {
                    result.Append("\\tab ");
                }
                else if (c > 127)
                {
                    result.Append("\\u").Append((int)c).Append('?');
                }
                else
                {
                    result.Append(c);
                }
            }

            return result.ToString();
        }
    }
}
