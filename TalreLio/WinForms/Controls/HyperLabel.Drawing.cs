/*
 * Draws the parts of the HyperLabel control and lays out its table nodes. The current colour lives
 * in the backgroundColor field, which DrawLine and DrawText use as pen and text colour.
 * SetTextColor pushes the old value on colorStack and RestoreTextColor pops it, so the calls must
 * come in pairs, as in DrawBorder. Text is drawn and measured either through raw GDI on the
 * Graphics' device context or through GDI+, chosen by useGdiPlus. Table layout walks the nodes
 * array through parent, first-child and next-sibling lookups and writes computed widths back into
 * nodes by Index.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace TalreLio.WinForms.Controls
{
    public sealed partial class HyperLabel : UserControl
    {
        /// <summary>
        /// Maps a colour name to a packed RGB integer, comparing case-insensitively after LCase; an
        /// unknown name falls back to the same hex as black. The ref argument is only read.
        /// Example: "Brown" becomes "brown", hex A52A2A, and RGB(165, 42, 42) packs red in the low
        /// byte: 165 + 42*256 + 42*65536 = 2763429.
        /// </summary>
        private static int ParseColorName(ref string colorName)
        {
            int result;
            string hex;
            string name = Strings.LCase(colorName);
            if (Operators.CompareString(name, "black", false) == 0)
            {
                hex = "000000";
            }
            else if (Operators.CompareString(name, "brown", false) == 0)
            {
                hex = "A52A2A";
            }
            else if (Operators.CompareString(name, "green", false) == 0)
            {
                hex = "008000";
            }
            else if (Operators.CompareString(name, "silver", false) == 0)
            {
                hex = "C0C0C0";
            }
            else if (Operators.CompareString(name, "lime", false) == 0)
            {
                hex = "00FF00";
            }
            else if (Operators.CompareString(name, "gray", false) == 0)
            {
                hex = "808080";
            }
            else if (Operators.CompareString(name, "olive", false) == 0)
            {
                hex = "808000";
            }
            else if (Operators.CompareString(name, "white", false) == 0)
            {
                hex = "FFFFFF";
            }
            else if (Operators.CompareString(name, "yellow", false) == 0)
            {
                hex = "FFFF00";
            }
            else if (Operators.CompareString(name, "maroon", false) == 0)
            {
                hex = "800000";
            }
            else if (Operators.CompareString(name, "navy", false) == 0)
            {
                hex = "000080";
            }
            else if (Operators.CompareString(name, "red", false) == 0)
            {
                hex = "FF0000";
            }
            else if (Operators.CompareString(name, "blue", false) == 0)
            {
                hex = "0000FF";
            }
            else if (Operators.CompareString(name, "purple", false) == 0)
            {
                hex = "800080";
            }
            else if (Operators.CompareString(name, "teal", false) == 0)
            {
                hex = "008080";
            }
            else if (Operators.CompareString(name, "fuchsia", false) == 0)
            {
                hex = "FF00FF";
            }
            else if (Operators.CompareString(name, "aqua", false) == 0)
            {
                hex = "00FFFF";
            }
            else
            {
                hex = "000000";
            }
            // Splits the hex digits into pairs and parses each with the VB "&H" prefix; every
            // entry above is exactly six digits, so Left, Mid(3, 2) and Right pick red, green and
            // blue.
            result = Information.RGB(Conversions.ToInteger("&H" + Strings.Left(hex, 2)), Conversions.ToInteger("&H" + Strings.Mid(hex, 3, 2)), Conversions.ToInteger("&H" + Strings.Right(hex, 2)));
            return result;
        }

        /// <summary>
        /// Draws a rectangle outline whose top and left edges share one colour and whose right and
        /// bottom edges get the other; highlighted swaps which pair is orange. The non-orange
        /// colour is red on a black picture box background and black otherwise, so it stays
        /// visible.
        /// </summary>
        private void DrawBorder(ref Graphics graphics, ref bool highlighted, ref int left, ref int top, ref int right, ref int bottom)
        {
            if (highlighted)
            {
                this.SetTextColor(Color.Orange);
            }
            else if (this.GetHtmlPictureBox().BackColor.ToArgb() == Color.Black.ToArgb())
            {
                this.SetTextColor(Color.Red);
            }
            else
            {
                this.SetTextColor(Color.Black);
            }
            this.DrawLine(graphics, left, top, right, top);
            this.DrawLine(graphics, left, top, left, bottom);
            this.RestoreTextColor();
            if (highlighted)
            {
                if (this.GetHtmlPictureBox().BackColor.ToArgb() == Color.Black.ToArgb())
                {
                    this.SetTextColor(Color.Red);
                }
                else
                {
                    this.SetTextColor(Color.Black);
                }
            }
            else
            {
                this.SetTextColor(Color.Orange);
            }
            this.DrawLine(graphics, right, top, right, bottom);
            // The bottom edge runs to right + 1, one unit past the x of the right edge.
            this.DrawLine(graphics, left, bottom, checked(right + 1), bottom);
            // Each SetTextColor call is paired with RestoreTextColor, which returns to the colour
            // that was current on entry.
            this.RestoreTextColor();
        }

        /// <summary>
        /// Builds child links starting at node 0 with depth 0, and BuildChildren's return value
        /// becomes the root's ChildCount. With no nodes nothing happens.
        /// </summary>
        public void BuildHierarchy()
        {
            if (this.nodeCount > 0)
            {
                short depth = 0;
                this.nodes[0].ChildCount = this.BuildChildren(ref depth, ref this.nodes[0]);
            }
        }

        /// <summary>
        /// A ParentIndex of 0 is reported as no parent, so node 0 is never returned as a parent.
        /// When false is returned, parent keeps its old value.
        /// </summary>
        private bool TryGetParent(ref HierarchyNode node, ref HierarchyNode parent)
        {
            bool found;
            if (node.ParentIndex > 0)
            {
                parent = this.nodes[node.ParentIndex];
                found = true;
            }
            else
            {
                found = false;
            }
            return found;
        }

        /// <summary>
        /// ChildCount gates the lookup, so ChildIndices is only read when it holds at least one
        /// child; the first entry is returned.
        /// </summary>
        private bool TryGetFirstChild(ref HierarchyNode node, ref HierarchyNode child)
        {
            bool found;
            if (node.ChildCount > 0)
            {
                child = this.nodes[node.ChildIndices[0]];
                found = true;
            }
            else
            {
                found = false;
            }
            return found;
        }

        /// <summary>
        /// Finds the parent, then takes the entry after IndexInParent in the parent's ChildIndices.
        /// The last child, or a node without a parent, yields false.
        /// </summary>
        private bool TryGetNextSibling(ref HierarchyNode node, ref HierarchyNode sibling)
        {
            bool found;
            HierarchyNode parent = default(HierarchyNode);
            if (this.TryGetParent(ref node, ref parent))
            {
                if (checked(node.IndexInParent + 1) < parent.ChildCount)
                {
                    sibling = this.nodes[parent.ChildIndices[checked(node.IndexInParent + 1)]];
                    found = true;
                }
                else
                {
                    found = false;
                }
            }
            else
            {
                found = false;
            }
            return found;
        }

        /// <summary>
        /// Sets CellWidth for every cell of a table node in four passes. It counts columns from the
        /// first row, picks a row without column spans as the width pattern, and resolves fixed,
        /// fractional and automatic widths. It then sums the spanned columns into each cell.
        /// </summary>
        private void ComputeColumnWidths(ref HierarchyNode table)
        {
            bool uniformRowFound = false;
            short column = 0;
            short columnCount = 0;
            short autoColumns = 0;
            float totalWidth = 0;
            float[] columnWidths = new float[17];
            short span;
            int availableWidth;
            HierarchyNode[] rows = new HierarchyNode[2];
            HierarchyNode[] cells = new HierarchyNode[2];
            HierarchyNode uniformRow = default(HierarchyNode);

            // Skips leading children until a RowStart row; a table with none returns without
            // changing any widths.
            if (this.TryGetFirstChild(ref table, ref rows[0]))
            {
                while (rows[0].Mode != ItemState.RowStart)
                {
                    if (!this.TryGetNextSibling(ref rows[0], ref rows[0]))
                    {
                        return;
                    }
                }
                if (this.TryGetFirstChild(ref rows[0], ref cells[0]))
                {
                    // The column count is the sum of ColSpan over all children of that first row,
                    // so a cell spanning 3 counts as three columns.
                    columnCount = cells[0].ColSpan;
                    while (this.TryGetNextSibling(ref cells[0], ref cells[1]))
                    {
                        columnCount = checked((short)(columnCount + cells[1].ColSpan));
                        cells[0] = cells[1];
                    }
                }
            }

            // Subtracts the table's own padding and spacing, plus padding on both sides of each
            // column and the gaps between columns. Example: Width 400, CellPadding 2, CellSpacing
            // 3 and 4 columns give 400 - 4 - 3 - 16 - 9 = 368.
            availableWidth = checked(table.Width - table.CellPadding * 2 - table.CellSpacing - (short)unchecked(columnCount * table.CellPadding) * 2 - (columnCount - 1) * table.CellSpacing);

            // Looks for the first RowStart row in which no cell spans more than one column, so its
            // cells map one-to-one onto columns. The loop stops on such a row or when rows run
            // out.
            if (this.TryGetFirstChild(ref table, ref rows[1]))
            {
                bool hasNextRow;
                do
                {
                    rows[0] = rows[1];
                    if (rows[0].Mode == ItemState.RowStart)
                    {
                        uniformRow = rows[0];
                        uniformRowFound = true;
                        if (this.TryGetFirstChild(ref rows[0], ref cells[1]))
                        {
                            do
                            {
                                cells[0] = cells[1];
                                if (cells[0].ColSpan > 1)
                                {
                                    uniformRowFound = false;
                                    break;
                                }
                            }
                            while (this.TryGetNextSibling(ref cells[0], ref cells[1]));
                        }
                    }
                    hasNextRow = this.TryGetNextSibling(ref rows[0], ref rows[1]);
                }
                while (!uniformRowFound && hasNextRow);
            }

            // A CellWidth below 1 is a fraction of availableWidth, above 1 is a fixed width, and
            // exactly 1 marks an automatic column, stored as the value 1. Example: with 368
            // available, cells 0.5, 100 and 1 give 184, 100 and auto, for a total of 284.
            if (uniformRowFound)
            {
                if (this.TryGetFirstChild(ref uniformRow, ref cells[1]))
                {
                    do
                    {
                        cells[0] = cells[1];
                        if (cells[0].Mode == ItemState.CellStart)
                        {
                            if (cells[0].CellWidth < 1f)
                            {
                                columnWidths[column] = cells[0].CellWidth * availableWidth;
                                totalWidth += columnWidths[column];
                            }
                            else if (cells[0].CellWidth > 1f)
                            {
                                columnWidths[column] = cells[0].CellWidth;
                                totalWidth += columnWidths[column];
                            }
                            else
                            {
                                columnWidths[column] = 1f;
                                autoColumns = checked((short)(autoColumns + 1));
                            }
                            column = checked((short)(column + 1));
                        }
                    }
                    while (this.TryGetNextSibling(ref cells[0], ref cells[1]));
                }
            }
            else
            {
                // Without a uniform row every column gets an equal share, e.g. 368 over 4 columns
                // is 92 each.
                for (column = 0; column <= columnCount - 1; column = checked((short)(column + 1)))
                {
                    columnWidths[column] = (float)(1d / columnCount * availableWidth);
                }
            }

            // Automatic columns split what fixed and fractional columns left over. The rounded
            // remainder is divided as long integers, so 84 over 1 auto column gives 84, and 85
            // over 2 gives 42 each.
            for (column = 0; column <= columnCount - 1; column = checked((short)(column + 1)))
            {
                if (columnWidths[column] == 1f)
                {
                    columnWidths[column] = checked((long)Math.Round(availableWidth - totalWidth)) / autoColumns;
                }
            }

            totalWidth = 0f;
            for (column = 0; column <= columnCount - 1; column = checked((short)(column + 1)))
            {
                totalWidth += columnWidths[column];
            }

            // If the columns outgrow the table and WidthPercent is above 1, the table node's Width
            // is widened to the rounded total instead of shrinking the columns.
            if (totalWidth > 1f & table.WidthPercent > 1f & totalWidth > table.Width)
            {
                this.nodes[table.Index].Width = checked((int)Math.Round(totalWidth));
            }
            else if (totalWidth < table.Width)
            {
                // When the total falls short of Width, each column is scaled by its share of the
                // total to fill availableWidth. For example, 100 and 100 with 300 available become
                // 150 and 150.
                for (column = 0; column <= columnCount - 1; column = checked((short)(column + 1)))
                {
                    columnWidths[column] = availableWidth * (columnWidths[column] / totalWidth);
                }
            }

            // Assigns widths to every CellStart cell of every row, walking the columns left to
            // right from 0 in each row.
            if (this.TryGetFirstChild(ref table, ref rows[1]))
            {
                do
                {
                    rows[0] = rows[1];
                    if (rows[0].Mode == ItemState.RowStart)
                    {
                        column = 0;
                        if (this.TryGetFirstChild(ref rows[0], ref cells[1]))
                        {
                            do
                            {
                                cells[0] = cells[1];
                                if (cells[0].Mode == ItemState.CellStart)
                                {
                                    span = cells[0].ColSpan;
                                    // A spanning cell also absorbs the padding and spacing between
                                    // the columns it covers. Example: span 2, CellPadding 2,
                                    // CellSpacing 3 and columns of 150 and 150 give 7 + 150 + 150
                                    // = 307.
                                    this.nodes[cells[0].Index].CellWidth = checked((short)((span - 1) * (table.CellPadding * 2 + table.CellSpacing)));
                                    for (; span > 0; span = checked((short)(span - 1)))
                                    {
                                        // Rounds after each added column and writes through nodes
                                        // by Index, so the stored cell holds the result.
                                        this.nodes[(int)cells[0].Index].CellWidth = checked((short)Math.Round(this.nodes[(int)cells[0].Index].CellWidth + columnWidths[column]));
                                        column = checked((short)(column + 1));
                                    }
                                }
                            }
                            while (this.TryGetNextSibling(ref cells[0], ref cells[1]));
                        }
                    }
                }
                while (this.TryGetNextSibling(ref rows[0], ref rows[1]));
            }
        }

        /// <summary>
        /// Tiles an image over the picture box's client area, shifted vertically by scrollOffset.
        /// The image comes only from the load-image handler; with no handler, or if the handler
        /// leaves Image null, nothing is drawn.
        /// </summary>
        private void DrawTiledImage(ref Graphics graphics, ref int scrollOffset)
        {
            short column, row;
            int tileHeight, tileWidth;
            Image image = null;
            LoadImageEventHandler handler = this.loadImageHandler;
            if (handler != null)
            {
                // The handler supplies the image through the arguments' Image, read back here.
                LoadImageEventArgs args = new LoadImageEventArgs(this.htmlSource, image);
                handler.Invoke(this, args);
                image = args.Image;
            }
            if (image != null)
            {
                tileWidth = image.Width;
                tileHeight = image.Height;
                Rectangle bounds = this.GetHtmlPictureBox().ClientRectangle;
                // Rows run from 0 to Height / tileHeight + 1 inclusive, so extra rows let a partly
                // scrolled tile still cover the bottom edge.
                short lastRow = checked((short)Math.Round((double)bounds.Height / tileHeight + 1d));
                for (row = 0; row <= lastRow; row = checked((short)(row + 1)))
                {
                    Rectangle rowBounds = this.GetHtmlPictureBox().ClientRectangle;
                    // Columns run inclusively up to the rounded Width / tileWidth and start at x =
                    // 0, with no horizontal offset.
                    short lastColumn = checked((short)Math.Round((double)rowBounds.Width / tileWidth));
                    for (column = 0; column <= lastColumn; column = checked((short)(column + 1)))
                    {
                        checked
                        {
                            // scrollOffset % tileHeight moves the grid up by less than one tile
                            // and repeats every tileHeight. Example: tileHeight 32 and
                            // scrollOffset 70 start row 0 at y = -6.
                            DrawImage(graphics, image, column * tileWidth, row * tileHeight - scrollOffset % tileHeight, tileWidth, tileHeight);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the current colour field as the pen colour, so SetTextColor decides the line
        /// colour; the pen is disposed even if drawing throws.
        /// </summary>
        private void DrawLine(Graphics graphics, float x1, float y1, float x2, float y2)
        {
            Pen pen = new Pen(this.backgroundColor);
            try
            {
                graphics.DrawLine(pen, x1, y1, x2, y2);
            }
            finally
            {
                pen.Dispose();
            }
        }

        /// <summary>
        /// Draws text at (scaleX, textY) in the current colour with defaultFont, through the same
        /// GDI or GDI+ path that MeasureTextWidth uses.
        /// </summary>
        private void DrawText(Graphics graphics, string text)
        {
            if (!this.useGdiPlus)
            {
                // In the GDI path the font handle from ToHfont is selected into the device
                // context, and SetBkMode 1 draws without filling the text background. The finally
                // block deletes the font handle and releases the device context, which the
                // Graphics needs back before it can draw again.
                IntPtr hdc = graphics.GetHdc();
                IntPtr hfont = this.defaultFont.ToHfont();
                try
                {
                    Gdi.SelectObject(hdc, hfont);
                    Gdi.SetTextColor(hdc, this.backgroundColor);
                    Gdi.SetBkMode(hdc, 1);
                    // TextOut takes integer coordinates, so scaleX and textY are rounded.
                    Gdi.TextOut(hdc, checked((int)Math.Round(this.scaleX)), checked((int)Math.Round(this.textY)), text);
                }
                finally
                {
                    Gdi.NativeMethods.DeleteObject(hfont);
                    graphics.ReleaseHdc(hdc);
                }
            }
            else
            {
                Brush brush = new SolidBrush(this.backgroundColor);
                try
                {
                    // GenericTypographic keeps DrawString from adding its default padding, which
                    // matches the GDI+ measurement in MeasureTextWidth.
                    graphics.DrawString(text, this.defaultFont, brush, this.scaleX, this.textY, StringFormat.GenericTypographic);
                }
                finally
                {
                    brush.Dispose();
                }
            }
        }

        private static void DrawImage(Graphics graphics, Image image, float x, float y, float width, float height)
        {
            graphics.DrawImage(image, x, y, width, height);
        }

        /// <summary>
        /// Returns the width of text in defaultFont, measured by GDI or GDI+ to match how DrawText
        /// will draw it.
        /// </summary>
        private float MeasureTextWidth(Graphics graphics, string text)
        {
            float width = 0;
            if (!this.useGdiPlus)
            {
                IntPtr hdc = graphics.GetHdc();
                IntPtr hfont = this.defaultFont.ToHfont();
                try
                {
                    Gdi.SelectObject(hdc, hfont);
                    Gdi.SetTextColor(hdc, this.backgroundColor);
                    Gdi.SetBkMode(hdc, 1);
                    // GDI measures with GetTextExtentPoint32; this path runs even for empty text.
                    Size extent = Gdi.GetTextExtentPoint32(hdc, text);
                    width = extent.Width;
                }
                finally
                {
                    Gdi.NativeMethods.DeleteObject(hfont);
                    graphics.ReleaseHdc(hdc);
                }
            }
            else if (text.Length > 0)
            {
                // Measures from the left of the first character to the right of the last one, so
                // space that MeasureString adds around the string is left out. A one-character
                // string sets both ranges to that character. Empty text skips this and returns 0.
                CharacterRange[] ranges = new CharacterRange[2];
                ranges[0] = new CharacterRange(0, 1);
                ranges[1] = new CharacterRange(checked(text.Length - 1), 1);
                // Works on a clone, so the measurable ranges are set on a format of its own.
                StringFormat format = (StringFormat)StringFormat.GenericTypographic.Clone();
                format.SetMeasurableCharacterRanges(ranges);
                SizeF size = graphics.MeasureString(text, this.defaultFont, new PointF(0f, 0f), format);
                // The layout box is 100 taller than the measured height, so the character ranges
                // are not cut off vertically.
                RectangleF layout = new RectangleF(0f, 0f, size.Width, size.Height + 100f);
                Region[] regions = graphics.MeasureCharacterRanges(text, this.defaultFont, layout, format);
                RectangleF first = regions[0].GetBounds(graphics);
                RectangleF last = regions[1].GetBounds(graphics);
                width = last.Right - first.Left;
            }
            return width;
        }

        /// <summary>
        /// Saves the current colour on colorStack before replacing it; each call needs one later
        /// RestoreTextColor.
        /// </summary>
        private void SetTextColor(Color color)
        {
            this.colorStack.Push(this.backgroundColor);
            this.backgroundColor = color;
        }

        /// <summary>
        /// Pops the colour saved by the matching SetTextColor; a null entry restores
        /// default(Color).
        /// </summary>
        private void RestoreTextColor()
        {
            object previous = this.colorStack.Pop();
            Color color;
            if (previous == null)
            {
                color = default(Color);
            }
            else
            {
                color = (Color)previous;
            }
            this.backgroundColor = color;
        }
    }
}
