/*
 * Lays out and paints the control's parsed HTML node list in a single pass over the nodes array.
 * With renderText true it acts as a layout pass and writes Top, Left, Indent, Bottom and Right
 * back into the nodes as it draws. With renderText false it reuses those stored positions, skips
 * forward past nodes whose Bottom lies above the scroll offset, and stops once y passes the
 * picture box height outside a table. Tag nodes change the running state: font, alignment, indent,
 * list counters and a stack of up to sixteen TableInfo entries. Text nodes are word-wrapped
 * between leftMargin and rightMargin, and every DrawText call here is preceded by assignments to
 * the fields scaleX and textY.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualBasic;

namespace TalreLio.WinForms.Controls
{
    public sealed partial class HyperLabel : UserControl
    {
        /// <summary>
        /// renderText is passed by ref because it is forced to true while isHtmlLoaded is still
        /// false, so the first call after loading always runs the layout pass and the caller sees
        /// that. g is passed by ref on to DrawTiledImage and DrawBorder.
        /// </summary>
        private void RenderContent(ref bool renderText, ref Graphics g)
        {
            // centered and rightAligned steer how the following text is placed. hidden suppresses
            // text nodes inside head, script and style. inTable disables the early exit at the
            // bottom of the view. lineAdded records that a blank line was just inserted, so the
            // next block tag does not add a second gap. underlinePending delays switching on
            // underline until a link's first visible word is drawn.
            bool centered = false, hidden = false, inTable = false, rightAligned = false, lineAdded = false, underlinePending = false;
            short index = 0;
            // Index of the open anchor node, whose bounds are written back to it; AnchorEnd sets
            // it to -1, and code elsewhere only updates anchor bounds while it is above -1.
            short hyperlinkIndex = 0;
            short listLevel = 0;
            short tableLevel = 0;
            // Vertical scroll in pixels: the scrollbar value times 10. It is subtracted from the
            // stored node positions when repainting.
            int scrollOffset = 0;
            // Running right edge of drawn content. The layout pass copies it into each node's
            // Right, and AnchorEnd copies it into the open anchor's Right.
            int anchorRight = 0;
            // Indexed by listLevel. Column 0 is -1 for an ordered list and 0 otherwise; column 1
            // counts the items of an ordered list. The first dimension allows levels 0 to 16.
            short[,] listCounters = new short[17, 2];
            // Stack of nested table layouts. tableLevel counts the open tables, so the innermost
            // table is always tables[tableLevel - 1].
            TableInfo[] tables = new TableInfo[16];
            int i;
            short cellIndex;
            short wordIndex;
            int indent;
            int indentStep;
            int currentIndent;
            int lineheight;
            int leftMargin;
            int rightMargin;
            int x;
            int y;
            Image image = null;
            float cellWidth;
            float fontSize;
            string text;
            LoadImageEventArgs imgEventArgs;
            Rectangle bounds;
            bool innerBorder;
            int borderTop;
            int borderRight;
            int borderBottom;

            // Every one of the sixteen slots is reset before any table tag is handled.
            for (i = 0; i <= 15; i += 1)
            {
                tables[i].Reset();
            }
            if (!renderText & !isHtmlLoaded)
            {
                renderText = true;
            }
            if (!isHtmlLoaded)
            {
                isHtmlLoaded = true;
            }
            GetHtmlPictureBox().BackColor = BackColor;
            // Start from the default font. The base line height is updateDepth + 4, and indentStep
            // is twice the measured width of "W": if "W" measures 7.4 px, indentStep = round(14.8)
            // = 15.
            ApplyFont();
            fontSize = defaultFontSize;
            lineheight = updateDepth + 4;
            indentStep = (int)Math.Round(MeasureTextWidth(g, "W") * 2f);
            // Only a repaint reads the scrollbar; the layout pass computes positions from the top
            // as if unscrolled. For example, a scrollbar value of 12 gives scrollOffset 120, so y
            // starts at 4 - 120 = -116.
            if (enableScroll & !renderText)
            {
                scrollOffset = GetVScrollBar().Value * 10;
            }
            leftMargin = 4;
            bounds = GetHtmlPictureBox().ClientRectangle;
            rightMargin = bounds.Width;
            x = leftMargin;
            y = 4 - scrollOffset;
            indent = 0;
            currentIndent = 0;
            // Background tiling runs only when htmlSource has content, and it receives the scroll
            // offset by ref.
            if (!string.IsNullOrEmpty(htmlSource))
            {
                DrawTiledImage(ref g, ref scrollOffset);
            }

            // Skip every node before the Body node. If there is none, index stops at nodeCount and
            // the main loop below does not run.
            while (nodes[index].Mode != ItemState.Body)
            {
                index++;
                if (index == nodeCount)
                {
                    break;
                }
            }

            // Repaint only: skip forward past nodes whose stored Bottom lies above the visible
            // area. While skipping, only FontStart and FontEnd are replayed, so the first visible
            // node is drawn with the font, size, colour, line height and indentStep in force at
            // that point.
            if (!renderText & index < nodeCount)
            {
                while (nodes[index].Bottom < scrollOffset)
                {
                    switch (nodes[index].Mode)
                    {
                        case ItemState.FontStart:
                            SetFont(nodes[index].FontName, nodes[index].FontSize);
                            SetTextColor(Color.FromArgb(nodes[index].TextColor));
                            fontSize = nodes[index].FontSize;
                            lineheight = updateDepth + 4;
                            indentStep = (int)Math.Round(MeasureTextWidth(g, "W") * 2f);
                            break;
                        case ItemState.FontEnd:
                            ApplyFont();
                            fontSize = defaultFontSize;
                            break;
                    }
                    index++;
                    if (index >= nodeCount)
                    {
                        break;
                    }
                }
                // Resume at the stored position of the first node that reaches into view. Its
                // indent is taken as its Left minus the fixed 4 px left margin.
                if (index < nodeCount)
                {
                    x = nodes[index].Left;
                    indent = nodes[index].Left - 4;
                    y = nodes[index].Top - scrollOffset;
                }
            }

            for (; index < nodeCount; index++)
            {
                // Layout pass: record where this node starts. Centered is OR-ed, so a node already
                // marked centered stays centered even outside a center block.
                if (renderText)
                {
                    nodes[index].Top = y;
                    nodes[index].Indent = 0;
                    nodes[index].Left = x;
                    nodes[index].Centered = centered | nodes[index].Centered;
                }
                else
                {
                    // Repaint: stop once the previous node ended below the visible height. Inside
                    // a table the loop keeps going, because each cell resets y to the top of its
                    // row. Position then comes from the stored layout.
                    bounds = GetHtmlPictureBox().ClientRectangle;
                    if (y > bounds.Height & !inTable)
                    {
                        break;
                    }
                    y = nodes[index].Top - scrollOffset;
                    x = nodes[index].Left;
                    scaleX = x;
                }

                if (nodes[index].IsTag)
                {
                    switch (nodes[index].Mode)
                    {
                        case ItemState.Comment:
                            break;
                        // Content of head, script and style is hidden. Text nodes are skipped
                        // while hidden is set, but tags inside are still processed.
                        case ItemState.HeadStart:
                        case ItemState.ScriptStart:
                        case ItemState.StyleStart:
                            hidden = true;
                            break;
                        case ItemState.HeadEnd:
                        case ItemState.ScriptEnd:
                        case ItemState.StyleEnd:
                            hidden = false;
                            break;
                        // Start tags OR the style bit into the current style; the matching end
                        // tags toggle it with XOR.
                        case ItemState.BoldStart:
                            SetFontStyle(defaultFont.Style | FontStyle.Bold);
                            break;
                        case ItemState.BoldEnd:
                            SetFontStyle(defaultFont.Style ^ FontStyle.Bold);
                            break;
                        case ItemState.ItalicStart:
                            SetFontStyle(defaultFont.Style | FontStyle.Italic);
                            break;
                        case ItemState.ItalicEnd:
                            SetFontStyle(defaultFont.Style ^ FontStyle.Italic);
                            break;
                        case ItemState.UnderlineStart:
                            SetFontStyle(defaultFont.Style | FontStyle.Underline);
                            break;
                        case ItemState.UnderlineEnd:
                            SetFontStyle(defaultFont.Style ^ FontStyle.Underline);
                            break;
                        // Move to the start of the next line at the current indent and advance y
                        // by the line height. The line height can exceed the base after an image.
                        // It is then reset to the base in both passes.
                        case ItemState.LineBreak:
                            if (renderText)
                            {
                                x = leftMargin + indent;
                                y += lineheight;
                                currentIndent = x - leftMargin;
                                nodes[index].Indent = x - leftMargin;
                            }
                            lineheight = updateDepth + 4;
                            break;
                        // Inserts one blank line unless one was just added. In that case the gap
                        // is skipped and the flag is cleared, so the next block start adds a gap
                        // again.
                        case ItemState.ParagraphStart:
                            if (renderText)
                            {
                                x = leftMargin + indent;
                                currentIndent = x - leftMargin;
                                nodes[index].Indent = x - leftMargin;
                                if (!lineAdded)
                                {
                                    y += lineheight;
                                    lineheight = updateDepth + 4;
                                    lineAdded = true;
                                }
                                else
                                {
                                    lineAdded = false;
                                }
                            }
                            break;
                        // A paragraph end always advances one line and returns x to the current
                        // indent.
                        case ItemState.ParagraphEnd:
                            if (renderText)
                            {
                                x = leftMargin + indent;
                                y += lineheight;
                                lineheight = updateDepth + 4;
                                currentIndent = x - leftMargin;
                                nodes[index].Indent = x - leftMargin;
                                lineAdded = false;
                            }
                            break;
                        // Drawn in both passes from leftMargin to 4 px short of rightMargin. y
                        // then advances a fixed 5 px, whatever the line height.
                        case ItemState.HorizontalRule:
                            if (renderText)
                            {
                                x = leftMargin;
                                nodes[index].Top = y;
                            }
                            DrawLine(g, leftMargin, y, rightMargin - 4, y);
                            y = y + 4 + 1;
                            break;
                        // Each nested list pushes a level, marks it unordered (0) and indents by
                        // indentStep; the node's Indent is one step beyond the list indent. With
                        // indentStep 15 at level 1, indent is 15 and Indent is 30. Only the
                        // outermost list gets a blank line before it.
                        case ItemState.UnorderedListStart:
                            if (renderText)
                            {
                                listLevel++;
                                listCounters[listLevel, 0] = 0;
                                indent += indentStep;
                                currentIndent = indent + indentStep;
                                nodes[index].Indent = currentIndent;
                                if (listLevel == 1 & !lineAdded)
                                {
                                    y += lineheight;
                                    lineheight = updateDepth + 4;
                                    lineAdded = true;
                                }
                                else
                                {
                                    lineAdded = false;
                                }
                            }
                            break;
                        // Pop a level and clamp indent at 0. Only closing the outermost list adds
                        // a blank line after it, and only if one was not just added.
                        case ItemState.UnorderedListEnd:
                            if (renderText)
                            {
                                listCounters[listLevel, 0] = 0;
                                listLevel--;
                                indent = indent - indentStep < 0 ? 0 : indent - indentStep;
                                currentIndent = indent;
                                nodes[index].Indent = indent;
                                if (listLevel == 0 & !lineAdded)
                                {
                                    y += lineheight;
                                    lineheight = updateDepth + 4;
                                    lineAdded = true;
                                }
                                else
                                {
                                    lineAdded = false;
                                }
                            }
                            break;
                        // Marker -1 flags this level as ordered, and its item counter restarts at
                        // 0.
                        case ItemState.OrderedListStart:
                            if (renderText)
                            {
                                listLevel++;
                                listCounters[listLevel, 0] = -1;
                                listCounters[listLevel, 1] = 0;
                                indent += indentStep;
                                currentIndent = indent + indentStep;
                                nodes[index].Indent = currentIndent;
                                if (listLevel == 1 & !lineAdded)
                                {
                                    y += lineheight;
                                    lineheight = updateDepth + 4;
                                    lineAdded = true;
                                }
                                else
                                {
                                    lineAdded = false;
                                }
                            }
                            break;
                        // Same unwinding as the unordered list end: the marker clears, the level
                        // pops and indent shrinks by one step, clamped at 0.
                        case ItemState.OrderedListEnd:
                            if (renderText)
                            {
                                listCounters[listLevel, 0] = 0;
                                listLevel--;
                                indent = indent - indentStep < 0 ? 0 : indent - indentStep;
                                currentIndent = indent;
                                nodes[index].Indent = indent;
                                if (listLevel == 0 & !lineAdded)
                                {
                                    y += lineheight;
                                    lineheight = updateDepth + 4;
                                    lineAdded = true;
                                }
                                else
                                {
                                    lineAdded = false;
                                }
                            }
                            break;
                        // Each item starts a new line at the list indent. In the layout pass,
                        // items of an ordered level take the next counter value into Number and
                        // set IsNumbered, so a repaint draws the same number without recounting.
                        case ItemState.ListItem:
                            if (renderText)
                            {
                                x = leftMargin + indent;
                                y += lineheight;
                                lineheight = updateDepth + 4;
                                nodes[index].Top = y;
                                nodes[index].Indent = indent;
                                if (listCounters[listLevel, 0] != 0)
                                {
                                    listCounters[listLevel, 1]++;
                                    scaleX = x;
                                    textY = y;
                                    nodes[index].IsNumbered = true;
                                    nodes[index].Number = listCounters[listLevel, 1];
                                }
                            }
                            textY = y;
                            // The marker is drawn in both passes at leftMargin plus the stored
                            // Indent. After a number, x advances by the width of "W. " rather than
                            // the drawn number, which gives a fixed gap. Unordered items draw
                            // Strings.Chr(149) followed by two spaces.
                            if (nodes[index].IsNumbered)
                            {
                                scaleX = leftMargin + nodes[index].Indent;
                                DrawText(g, nodes[index].Number.ToString() + ". ");
                                x = (int)Math.Round(x + MeasureTextWidth(g, "W. "));
                            }
                            else
                            {
                                scaleX = leftMargin + nodes[index].Indent;
                                DrawText(g, Strings.Chr(149).ToString() + "  ");
                                x = (int)Math.Round(x + MeasureTextWidth(g, Strings.Chr(149).ToString() + "  "));
                            }
                            // Wrapped text in this item uses currentIndent, which is set to x just
                            // past the marker.
                            currentIndent = x;
                            break;
                        case ItemState.TableStart:
                            // A negative tableLevel is clamped to 0 before it is used as a stack
                            // index.
                            if (tableLevel < 0)
                            {
                                tableLevel = 0;
                            }
                            if (renderText)
                            {
                                // In the layout pass, a top-level table below the top of the
                                // content gets one blank line before it. On a repaint only the
                                // line height is reset.
                                if (!inTable & y > 4)
                                {
                                    y += lineheight;
                                    lineheight = updateDepth + 4;
                                    nodes[index].Top = y;
                                }
                            }
                            else
                            {
                                lineheight = updateDepth + 4;
                            }
                            inTable = true;
                            // A WidthPercent of 1 or less is a fraction of the available width:
                            // rightMargin minus 8, minus leftMargin, minus two borders and the
                            // padding. Larger values are pixels. For example, rightMargin 408,
                            // leftMargin 4, border 1, padding 2 and WidthPercent 0.5 give
                            // (408-8-4-2-2)*0.5 = 196.
                            if (nodes[index].WidthPercent <= 1f)
                            {
                                tables[tableLevel].Width = (int)Math.Round((rightMargin - 8 - leftMargin - nodes[index].Border * 2 - nodes[index].CellPadding) * nodes[index].WidthPercent);
                            }
                            else
                            {
                                tables[tableLevel].Width = (int)Math.Round(nodes[index].WidthPercent);
                            }
                            nodes[index].Width = tables[tableLevel].Width;
                            // Column widths are computed from the node after its Width has been
                            // stored.
                            ComputeColumnWidths(ref nodes[index]);
                            // Row tracking starts one border below the table top. Height starts at
                            // the border width and grows at each RowEnd.
                            tables[tableLevel].Top = y;
                            tables[tableLevel].RowTop = y + nodes[index].Border;
                            tables[tableLevel].RowHeight = 0;
                            tables[tableLevel].Border = nodes[index].Border;
                            tables[tableLevel].Height = nodes[index].Border;
                            tables[tableLevel].CellPadding = nodes[index].CellPadding;
                            tables[tableLevel].CellSpacing = nodes[index].CellSpacing;
                            tables[tableLevel].NodeIndex = index;
                            // A centered table sits midway between the margins: rightMargin 408,
                            // leftMargin 4 and width 200 give (404-200)/2+4 = 106. It is never
                            // placed left of leftMargin. Nested tables are offset by CellSpacing
                            // instead.
                            if (nodes[index].Centered)
                            {
                                tables[tableLevel].Left = (rightMargin - leftMargin - tables[tableLevel].Width) / 2 + leftMargin;
                                if (tables[tableLevel].Left < leftMargin)
                                {
                                    if (tableLevel == 0)
                                    {
                                        tables[tableLevel].Left = leftMargin;
                                    }
                                    else
                                    {
                                        tables[tableLevel].Left = leftMargin + tables[tableLevel].CellSpacing;
                                    }
                                }
                            }
                            else if (tableLevel == 0)
                            {
                                tables[tableLevel].Left = leftMargin;
                            }
                            else
                            {
                                tables[tableLevel].Left = leftMargin + tables[tableLevel].CellSpacing;
                            }
                            // Saves whether centering was both requested on the node and active,
                            // so TableEnd can restore it. centered is then cleared so cell content
                            // starts unaligned.
                            tables[tableLevel].Centered = nodes[index].Centered & centered;
                            centered = false;
                            // Push: the row and cell tags that follow address this entry as
                            // tables[tableLevel - 1].
                            tableLevel++;
                            break;
                        case ItemState.TableEnd:
                            // The outer border is drawn from the accumulated Left, Top, Width and
                            // Height, which are final only once all rows have been processed.
                            if (tables[tableLevel - 1].Border > 0)
                            {
                                innerBorder = false;
                                borderRight = tables[tableLevel - 1].Left + tables[tableLevel - 1].Width;
                                borderBottom = tables[tableLevel - 1].Top + tables[tableLevel - 1].Height;
                                DrawBorder(ref g, ref innerBorder, ref tables[tableLevel - 1].Left, ref tables[tableLevel - 1].Top, ref borderRight, ref borderBottom);
                            }
                            // The table node's Bottom lies below the table plus one line and 4 px.
                            // The repaint skip-ahead uses this value.
                            if (renderText)
                            {
                                nodes[tables[tableLevel - 1].NodeIndex].Bottom = tables[tableLevel - 1].Top + tables[tableLevel - 1].Height - 1 + lineheight + 4;
                            }
                            // Pop. Back at the top level, the margins revert to the full picture
                            // box width and inTable clears; otherwise leftMargin returns to the
                            // enclosing table's Left.
                            tableLevel--;
                            y += lineheight;
                            lineheight = updateDepth + 4;
                            if (tableLevel == 0)
                            {
                                leftMargin = 4;
                                bounds = GetHtmlPictureBox().ClientRectangle;
                                rightMargin = bounds.Width;
                                inTable = false;
                            }
                            else
                            {
                                leftMargin = tables[tableLevel - 1].Left;
                            }
                            // After popping, tables[tableLevel] is the table just closed.
                            // Centering is restored from it, and y continues directly below it.
                            centered = tables[tableLevel].Centered;
                            y = tables[tableLevel].Top + tables[tableLevel].Height;
                            break;
                        case ItemState.RowStart:
                            // RowTop advances by the previous row's height, which is 0 before the
                            // first row. The new row's height starts at half the padding, and
                            // CellOffset, the next cell's x offset inside the table, starts after
                            // two borders and half the padding. With border 1 and padding 4,
                            // RowHeight is 2 and CellOffset is 4.
                            x = leftMargin + indent;
                            nodes[index].Indent = x - leftMargin;
                            tables[tableLevel - 1].RowTop += tables[tableLevel - 1].RowHeight;
                            tables[tableLevel - 1].RowHeight = (int)Math.Round(tables[tableLevel - 1].CellPadding / 2d);
                            tables[tableLevel - 1].CellOffset = (int)Math.Round(tables[tableLevel - 1].Border + tables[tableLevel - 1].CellPadding / 2d + tables[tableLevel - 1].Border);
                            tables[tableLevel - 1].CellCount = 0;
                            break;
                        case ItemState.RowEnd:
                            // An empty row still moves y down one line.
                            if (y <= tables[tableLevel - 1].RowTop)
                            {
                                y += lineheight;
                            }
                            x = leftMargin + indent;
                            // Whenever RowHeight is positive, the table grows by the row height
                            // plus half the padding and one border.
                            if (tables[tableLevel - 1].Height + tables[tableLevel - 1].RowHeight > tables[tableLevel - 1].Height)
                            {
                                tables[tableLevel - 1].Height = tables[tableLevel - 1].Height + tables[tableLevel - 1].RowHeight + tables[tableLevel - 1].CellPadding / 2 + tables[tableLevel - 1].Border;
                            }
                            // Inner borders for each cell in the row use the Left and Right stored
                            // at CellStart. They run from half the padding below RowTop to the
                            // bottom of the row.
                            if (tables[tableLevel - 1].Border > 0)
                            {
                                short lastCell = (short)(tables[tableLevel - 1].CellCount - 1);
                                for (cellIndex = 0; cellIndex <= lastCell; cellIndex++)
                                {
                                    innerBorder = true;
                                    borderTop = (int)Math.Round(tables[tableLevel - 1].RowTop + tables[tableLevel - 1].CellPadding / 2d);
                                    borderBottom = tables[tableLevel - 1].RowTop + tables[tableLevel - 1].RowHeight;
                                    DrawBorder(ref g, ref innerBorder, ref tables[tableLevel - 1].Cells[cellIndex].Left, ref borderTop, ref tables[tableLevel - 1].Cells[cellIndex].Right, ref borderBottom);
                                }
                            }
                            // RowHeight is enlarged after the borders are drawn, so the next
                            // RowStart moves RowTop past half the padding and a border as well.
                            tables[tableLevel - 1].RowHeight = (int)Math.Round(tables[tableLevel - 1].RowHeight + tables[tableLevel - 1].CellPadding / 2d + tables[tableLevel - 1].Border);
                            break;
                        // Cell alignment comes from the cell node. The content margins are table
                        // Left + CellOffset + CellSpacing and table Left + CellOffset + CellWidth
                        // - CellSpacing. For example, Left 4, CellOffset 4, spacing 2 and width
                        // 100 give margins 10 and 106.
                        case ItemState.CellStart:
                            cellWidth = nodes[index].CellWidth;
                            centered = nodes[index].Centered;
                            rightAligned = nodes[index].RightAligned;
                            leftMargin = tables[tableLevel - 1].Left + tables[tableLevel - 1].CellOffset + tables[tableLevel - 1].CellSpacing;
                            rightMargin = (int)Math.Round(tables[tableLevel - 1].Left + tables[tableLevel - 1].CellOffset + cellWidth - tables[tableLevel - 1].CellSpacing);
                            tables[tableLevel - 1].CellRight = rightMargin;
                            x = leftMargin;
                            // Cell box used for borders: Left excludes spacing, and Right adds
                            // spacing and a border. In the example above, Right = 106+2+1 = 109.
                            // If Right plus half the padding and a border, minus the table Left,
                            // exceeds Width, the table widens to fit.
                            tables[tableLevel - 1].Cells[tables[tableLevel - 1].CellCount].Left = tables[tableLevel - 1].Left + tables[tableLevel - 1].CellOffset;
                            tables[tableLevel - 1].Cells[tables[tableLevel - 1].CellCount].Right = rightMargin + tables[tableLevel - 1].CellSpacing + tables[tableLevel - 1].Border;
                            if (tables[tableLevel - 1].Cells[tables[tableLevel - 1].CellCount].Right + tables[tableLevel - 1].CellPadding / 2 + tables[tableLevel - 1].Border - tables[tableLevel - 1].Left > tables[tableLevel - 1].Width)
                            {
                                tables[tableLevel - 1].Width = tables[tableLevel - 1].Cells[tables[tableLevel - 1].CellCount].Right + tables[tableLevel - 1].CellPadding / 2 + tables[tableLevel - 1].Border - tables[tableLevel - 1].Left;
                            }
                            // Every cell in a row starts at the same y: RowTop plus half the
                            // padding, a border and the spacing.
                            tables[tableLevel - 1].CellCount++;
                            y = (int)Math.Round(tables[tableLevel - 1].RowTop + tables[tableLevel - 1].CellPadding / 2d + tables[tableLevel - 1].Border + tables[tableLevel - 1].CellSpacing);
                            break;
                        case ItemState.CellEnd:
                            // If the cell's last line grew past the base height, for example for
                            // an image, textY is pushed to that line's bottom before the line
                            // height is reset.
                            if (lineheight != updateDepth + 4)
                            {
                                if (textY < y + lineheight)
                                {
                                    textY = y + lineheight;
                                }
                                lineheight = updateDepth + 4;
                            }
                            // The row grows to cover textY plus updateDepth, half the spacing and
                            // a border, measured from RowTop, so the tallest cell sets the row
                            // height.
                            if (textY + updateDepth + tables[tableLevel - 1].CellSpacing / 2d + tables[tableLevel - 1].Border - tables[tableLevel - 1].RowTop > tables[tableLevel - 1].RowHeight)
                            {
                                tables[tableLevel - 1].RowHeight = (int)Math.Round(textY + updateDepth + tables[tableLevel - 1].CellSpacing / 2d + tables[tableLevel - 1].Border - tables[tableLevel - 1].RowTop);
                            }
                            // The next cell starts after this cell's right edge, the padding and a
                            // border, relative to the table Left.
                            tables[tableLevel - 1].CellOffset = tables[tableLevel - 1].Cells[tables[tableLevel - 1].CellCount - 1].Right + tables[tableLevel - 1].CellPadding + tables[tableLevel - 1].Border - tables[tableLevel - 1].Left;
                            centered = false;
                            rightAligned = false;
                            break;
                        // Font, colour and size come from the node. fontSize is kept so that a
                        // heading end can restore the size.
                        case ItemState.FontStart:
                            SetFont(nodes[index].FontName, nodes[index].FontSize);
                            SetTextColor(Color.FromArgb(nodes[index].TextColor));
                            fontSize = nodes[index].FontSize;
                            break;
                        // Revert to the default font and recompute the line height and indentStep
                        // from it.
                        case ItemState.FontEnd:
                            ApplyFont();
                            fontSize = defaultFontSize;
                            lineheight = updateDepth + 4;
                            indentStep = (int)Math.Round(MeasureTextWidth(g, "W") * 2f);
                            break;
                        // Advances one line, plus a second unless a gap was just added, then
                        // indents one step.
                        case ItemState.BlockquoteStart:
                            if (renderText)
                            {
                                y += lineheight;
                                if (!lineAdded)
                                {
                                    y += lineheight;
                                    lineheight = updateDepth + 4;
                                }
                                x = leftMargin + indentStep;
                                indent += indentStep;
                                currentIndent = indent;
                                nodes[index].Indent = currentIndent;
                            }
                            break;
                        // Advances one line and takes one indent step back from both x and indent.
                        case ItemState.BlockquoteEnd:
                            if (renderText)
                            {
                                y += lineheight;
                                lineheight = updateDepth + 4;
                                x -= indentStep;
                                indent -= indentStep;
                                currentIndent = indent;
                                nodes[index].Indent = currentIndent;
                            }
                            break;
                        // Switches to the default font face at the node's size in bold and
                        // recomputes the line height and indentStep for it. In the layout pass, a
                        // heading outside a table and below the top gets an extra line before it.
                        case ItemState.HeadingStart:
                            if (renderText)
                            {
                                x = leftMargin + indent;
                            }
                            SetFont(defaultFont.Name, nodes[index].FontSize);
                            SetFontStyle(defaultFont.Style | FontStyle.Bold);
                            lineheight = updateDepth + 4;
                            indentStep = (int)Math.Round(MeasureTextWidth(g, "W") * 2f);
                            if (renderText && !inTable & textY > 4f)
                            {
                                y += lineheight;
                                lineheight = updateDepth + 4;
                            }
                            break;
                        // Lower heading levels change only the size and keep the current style.
                        case ItemState.SubHeadingStart:
                        case ItemState.MinorHeadingStart:
                            SetFont(defaultFont.Name, nodes[index].FontSize);
                            break;
                        // Every heading end advances one line in the layout pass, restores the
                        // size saved in fontSize and toggles bold with XOR.
                        case ItemState.HeadingEnd:
                        case ItemState.SubHeadingEnd:
                        case ItemState.MinorHeadingEnd:
                            if (renderText)
                            {
                                x = leftMargin + indent;
                                y += lineheight;
                                lineheight = updateDepth + 4;
                            }
                            SetFont(defaultFont.Name, fontSize);
                            SetFontStyle(defaultFont.Style ^ FontStyle.Bold);
                            lineheight = updateDepth + 4;
                            indentStep = (int)Math.Round(MeasureTextWidth(g, "W") * 2f);
                            break;
                        // Only with enableAnchors set. A link with an Href gets the colour
                        // Color.FromArgb(contentHeight) and a pending underline. Every anchor
                        // records its index and starting x so AnchorEnd can store its bounds.
                        case ItemState.AnchorStart:
                            if (enableAnchors)
                            {
                                if (!string.IsNullOrEmpty(nodes[index].Href))
                                {
                                    SetTextColor(Color.FromArgb(contentHeight));
                                    underlinePending = true;
                                }
                                hyperlinkIndex = index;
                                anchorRight = x;
                            }
                            break;
                        // Removes underline with AND NOT, unless the style is already Regular, and
                        // restores the colour. The anchor's Bottom comes from the current line in
                        // the layout pass; its Right comes from anchorRight as built up by the
                        // text drawn since.
                        case ItemState.AnchorEnd:
                            if (enableAnchors)
                            {
                                if (defaultFont.Style != FontStyle.Regular)
                                {
                                    SetFontStyle(defaultFont.Style & ~FontStyle.Underline);
                                }
                                underlinePending = false;
                                RestoreTextColor();
                                if (hyperlinkIndex > -1)
                                {
                                    if (renderText)
                                    {
                                        nodes[hyperlinkIndex].Bottom = y - 4 + lineheight;
                                    }
                                    nodes[hyperlinkIndex].Right = anchorRight;
                                    hyperlinkIndex = -1;
                                }
                            }
                            break;
                        case ItemState.Image:
                            {
                                // Images come only through the loadImageHandler event: whatever
                                // Image the event args hold after the handler returns is used. The
                                // handler is copied to a local first so it cannot change between
                                // the null check and the call.
                                imgEventArgs = new LoadImageEventArgs(nodes[index].Source, image);
                                LoadImageEventHandler handler = loadImageHandler;
                                if (handler != null)
                                {
                                    handler(this, imgEventArgs);
                                }
                                image = imgEventArgs.Image;
                                if (image != null)
                                {
                                    // Outside tables, an image below the top that does not
                                    // directly follow a gap starts on a new line.
                                    if (!inTable & y > 4 & !lineAdded)
                                    {
                                        if (renderText)
                                        {
                                            y += lineheight;
                                            nodes[index].Top = y;
                                        }
                                        lineheight = updateDepth + 4;
                                    }
                                    // A zero width or height is replaced by the image's own size.
                                    // The layout pass therefore fixes these dimensions for later
                                    // repaints.
                                    if (nodes[index].ImageWidth == 0)
                                    {
                                        nodes[index].ImageWidth = image.Width;
                                    }
                                    if (nodes[index].ImageHeight == 0)
                                    {
                                        nodes[index].ImageHeight = image.Height;
                                    }
                                    // A centered image is placed midway between the margins and is
                                    // never left of leftMargin: rightMargin 408, leftMargin 4 and
                                    // width 100 give x = (404-100)/2+4 = 156. The node stays
                                    // marked centered for repaints.
                                    if (centered | nodes[index].Centered)
                                    {
                                        nodes[index].Centered = true;
                                        x = (rightMargin - leftMargin - nodes[index].ImageWidth) / 2 + leftMargin;
                                        if (x < leftMargin)
                                        {
                                            x = leftMargin;
                                        }
                                    }
                                    // HSpace pads the left side. The border box encloses the image
                                    // shifted down by VSpace.
                                    x += nodes[index].HSpace;
                                    if (nodes[index].Border > 0)
                                    {
                                        innerBorder = true;
                                        borderTop = y + nodes[index].VSpace;
                                        borderRight = x + nodes[index].ImageWidth + nodes[index].Border;
                                        borderBottom = y + nodes[index].VSpace + nodes[index].ImageHeight + nodes[index].Border;
                                        DrawBorder(ref g, ref innerBorder, ref x, ref borderTop, ref borderRight, ref borderBottom);
                                    }
                                    // The drawing position moves inside the border before the
                                    // image is drawn.
                                    x += nodes[index].Border;
                                    y += nodes[index].Border;
                                    DrawImage(g, image, x, y + nodes[index].VSpace, nodes[index].ImageWidth, nodes[index].ImageHeight);
                                    // Cleared so the next Image node's event args are not built
                                    // with this image.
                                    image = null;
                                    // x advances past the image, its right border and HSpace. The
                                    // line grows to the image height plus two borders and two
                                    // VSpaces: height 50, border 2 and VSpace 3 give 60.
                                    x = x + nodes[index].ImageWidth + nodes[index].Border + nodes[index].HSpace;
                                    if (lineheight < nodes[index].ImageHeight + nodes[index].Border * 2 + nodes[index].VSpace * 2)
                                    {
                                        lineheight = nodes[index].ImageHeight + nodes[index].Border * 2 + nodes[index].VSpace * 2;
                                    }
                                    anchorRight = x;
                                }
                                else if (!string.IsNullOrEmpty(nodes[index].AltText))
                                {
                                    // With no image, non-empty alt text is drawn in brackets. x
                                    // advances by that text plus a trailing space.
                                    scaleX = x;
                                    textY = y;
                                    DrawText(g, "[" + nodes[index].AltText + "]");
                                    x = (int)Math.Round(x + MeasureTextWidth(g, "[" + nodes[index].AltText + "] "));
                                    anchorRight = x;
                                }
                                break;
                            }
                        case ItemState.CenterStart:
                            // Centering turns off right alignment. The flag also marks the
                            // following nodes centered through the OR at the top of the loop.
                            centered = true;
                            rightAligned = false;
                            if (renderText)
                            {
                                x = leftMargin + indent;
                                nodes[index].Centered = true;
                            }
                            break;
                        case ItemState.CenterEnd:
                            centered = false;
                            if (renderText)
                            {
                                x = leftMargin + indent;
                                nodes[index].Centered = false;
                            }
                            break;
                    }
                }
                else if (!hidden)
                {
                    // Text node. The layout pass records its start and the indent that wrapped
                    // lines return to.
                    if (renderText)
                    {
                        nodes[index].Left = x;
                        nodes[index].Indent = currentIndent;
                    }
                    // Centered or right-aligned text is drawn as whole lines. Words are packed
                    // while leftMargin plus the line width stays within rightMargin - 8; with
                    // margins 4 and 208, a line may be at most 196 px wide. Each line is
                    // positioned on its own, and y advances one line after each.
                    if (nodes[index].Centered | rightAligned)
                    {
                        wordIndex = 0;
                        while (wordIndex <= nodes[index].Words.Length - 1)
                        {
                            text = nodes[index].Words[wordIndex];
                            wordIndex++;
                            while (wordIndex <= nodes[index].Words.Length - 1 && leftMargin + MeasureTextWidth(g, text + " " + nodes[index].Words[wordIndex]) <= rightMargin - 8)
                            {
                                text = text + " " + nodes[index].Words[wordIndex];
                                wordIndex++;
                            }
                            // Right alignment ends the line at rightMargin. Centering places it
                            // midway: a 100 px line between 4 and 208 starts at (204-100)/2+4 =
                            // 56.
                            if (rightAligned)
                            {
                                textY = y;
                                scaleX = rightMargin - MeasureTextWidth(g, text);
                            }
                            else if (nodes[index].Centered)
                            {
                                textY = y;
                                scaleX = (rightMargin - leftMargin - MeasureTextWidth(g, text)) / 2f + leftMargin;
                            }
                            x = (int)Math.Round(scaleX);
                            // Inside an open anchor, its Top follows the line and anchorRight
                            // follows the line's end.
                            if (hyperlinkIndex > -1)
                            {
                                if (renderText)
                                {
                                    nodes[hyperlinkIndex].Top = y;
                                }
                                anchorRight = (int)Math.Round(x + MeasureTextWidth(g, text));
                            }
                            // First draw after a link opens: a leading space is drawn without
                            // underline, and underline starts with the text after it.
                            if (underlinePending)
                            {
                                if (Strings.Left(text, 1) == " ")
                                {
                                    scaleX = x;
                                    textY = y;
                                    DrawText(g, " ");
                                    x = (int)Math.Round(x + MeasureTextWidth(g, " "));
                                    text = text.Substring(1);
                                }
                                SetFontStyle(defaultFont.Style | FontStyle.Underline);
                                underlinePending = false;
                            }
                            scaleX = x;
                            textY = y;
                            DrawText(g, text);
                            lineAdded = false;
                            y += lineheight;
                            lineheight = updateDepth + 4;
                        }
                    }
                    else
                    {
                        // Word-by-word flow for left-aligned text. A word gets no leading space at
                        // the start of a line, when it is empty, when it begins with '.' or ',',
                        // or when x is 4 px past leftMargin. The double-space replace runs twice,
                        // so up to four spaces in a row collapse to one.
                        short lastWord = (short)(nodes[index].Words.Length - 1);
                        for (wordIndex = 0; wordIndex <= lastWord; wordIndex++)
                        {
                            if (x == nodes[index].Indent + leftMargin | string.IsNullOrEmpty(nodes[index].Words[wordIndex]) | Strings.Left(nodes[index].Words[wordIndex], 1) == "." | Strings.Left(nodes[index].Words[wordIndex], 1) == "," | x == leftMargin + 4)
                            {
                                text = "";
                            }
                            else
                            {
                                text = " ";
                            }
                            text = text + Strings.Replace(Strings.Replace(nodes[index].Words[wordIndex], "  ", " "), "  ", " ");
                            // A word that would reach within 4 px of rightMargin wraps: with
                            // rightMargin 408, x 380 and a 30 px word, 410 >= 404. Its leading
                            // space is dropped, anchorRight goes to the wrap edge, x returns to
                            // the node's indent and y advances one line.
                            if (x + MeasureTextWidth(g, text) >= rightMargin - 4)
                            {
                                if (Strings.Left(text, 1) == " ")
                                {
                                    text = text.Substring(1);
                                }
                                anchorRight = rightMargin - 4;
                                x = leftMargin + nodes[index].Indent;
                                y += lineheight;
                                lineheight = updateDepth + 4;
                                // When a node's first word wraps inside an anchor, the anchor's
                                // Top and Left move to the new line, so its stored bounds start
                                // where its text is drawn.
                                if (hyperlinkIndex > -1 & wordIndex == 0)
                                {
                                    if (renderText)
                                    {
                                        nodes[hyperlinkIndex].Top = y;
                                    }
                                    nodes[hyperlinkIndex].Left = x;
                                }
                                // Same deferred underline as above: the leading space is drawn
                                // plain, then underline switches on for the word.
                                if (underlinePending)
                                {
                                    if (Strings.Left(text, 1) == " ")
                                    {
                                        scaleX = x;
                                        textY = y;
                                        DrawText(g, " ");
                                        x = (int)Math.Round(x + MeasureTextWidth(g, " "));
                                        text = text.Substring(1);
                                    }
                                    SetFontStyle(defaultFont.Style | FontStyle.Underline);
                                    underlinePending = false;
                                }
                                scaleX = x;
                                textY = y;
                                DrawText(g, text);
                                x = (int)Math.Round(x + MeasureTextWidth(g, text));
                                if (hyperlinkIndex > -1 & wordIndex == 0)
                                {
                                    anchorRight = x;
                                }
                                lineAdded = false;
                            }
                            else if (!string.IsNullOrEmpty(text))
                            {
                                if (underlinePending)
                                {
                                    if (Strings.Left(text, 1) == " ")
                                    {
                                        scaleX = x;
                                        textY = y;
                                        DrawText(g, " ");
                                        x = (int)Math.Round(x + MeasureTextWidth(g, " "));
                                        text = text.Substring(1);
                                    }
                                    SetFontStyle(defaultFont.Style | FontStyle.Underline);
                                    underlinePending = false;
                                }
                                scaleX = x;
                                textY = y;
                                DrawText(g, text);
                                x = (int)Math.Round(x + MeasureTextWidth(g, text));
                                anchorRight = anchorRight > x ? anchorRight : x;
                                lineAdded = false;
                            }
                        }
                    }
                }

                // Layout pass: each non-comment node gets a Bottom one line plus 4 px below the
                // current y and a Right from anchorRight. The repaint skip-ahead compares the
                // scroll offset against this Bottom.
                if (renderText & nodes[index].Mode != ItemState.Comment)
                {
                    nodes[index].Bottom = y + lineheight + 4;
                    nodes[index].Right = anchorRight;
                }
            }
        }
    }
}
