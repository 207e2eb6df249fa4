/*
 * Lays out and paints the control's parsed segments in one walk over the segments array, either
 * measuring or painting. In measuring mode it flows text and tags from the top and stores each
 * segment's Top, Left, Indent, Bottom and Right. In painting mode it reads those stored positions
 * back, skips segments scrolled above the view and stops at the bottom of the canvas. Tag segments
 * change shared state: the current font and colour, indentation, list numbering, link bounds and a
 * stack of table slots. Text segments are word-wrapped, or packed into lines when centred or
 * right-aligned. Positions for DrawText go through the textX and textY fields, so a measuring pass
 * must run before any painting pass.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Instances;
using Microsoft.VisualBasic;

namespace TalreLio.WinForms.Controls
{
    public sealed partial class HyperLabel : UserControl
    {
        /// <summary>
        /// Both arguments are by reference: measure can be switched on here for the first call, and
        /// the caller sees that change. Local positions are pixel coordinates on the canvas. posX
        /// and posY are the pen, leftEdge and rightEdge are the current flow bounds, and indent is
        /// the current block indentation.
        /// </summary>
        private void LayoutContent(ref bool measure, ref Graphics g)
        {
            // lineBroken records that a line was just advanced, so a following Paragraph, List or
            // Image does not add a second gap. underlinePending delays a link's underline until
            // its first text is drawn.
            bool centered = false, skipText = false, inTable = false, alignRight = false, lineBroken = false, underlinePending = false;
            // linkIndex holds the segment index of the open link; its bounds are stored when
            // LinkEnd is reached.
            short index = 0, linkIndex = 0, listLevel = 0, tableLevel = 0;
            int scrollOffset = 0, linkEndX = 0;
            // One row per list nesting level, with level 1 as the outermost. Column 0 is -1 for an
            // ordered list and 0 for an unordered one. Column 1 is the running item number.
            var lists = new short[17, 2];
            // A stack of up to 16 nested tables. While a table is open, its slot is
            // tables[tableLevel - 1], because the Table case increments tableLevel after filling
            // the slot.
            var tables = new LineSlot[16];
            short cellIndex, wordIndex;
            int indent, indentStep, lineIndent, lineHeight, leftEdge, rightEdge, posX, posY;
            Image image = null;
            // Each of the 16 slots is initialised before use.
            for (var k = 0; k <= 15; k++)
                tables[k].Initialize();

            // No positions have been stored before the first call, so a painting request is turned
            // into a measuring pass the first time.
            if (!measure & !layoutInitialized)
                measure = true;
            if (!layoutInitialized)
                layoutInitialized = true;

            GetCanvas().BackColor = BackColor;
            // Layout always starts from the default font. Font, style and heading tags are then
            // replayed in segment order, both in the scroll skip and in the main loop.
            ResetFont();

            float cellWidth;
            // fontSize keeps the size set by the last Font tag, so the end of a heading can return
            // to it instead of to the default.
            float fontSize = defaultFontSize;
            // baseIndent + 4 is the default line height. It is restored after every line advance
            // and grows only when an image is taller.
            lineHeight = baseIndent + 4;
            // indentStep is twice the width of "W" in the current font. For example, a width of
            // 11.3 px gives 22.6, which rounds to 23 px per list or quote level.
            indentStep = (int)Math.Round(MeasureText(g, "W") * 2f);
            // Scrolling applies only when painting. The scroll bar counts in steps of 10 pixels,
            // so a value of 3 shifts the content up by 30 px.
            if (hasIndent & !measure)
                scrollOffset = GetScrollBar().Value * 10;

            // A 4-pixel margin on the left and top. The layout code compares against the same 4 in
            // several places, for example posY > 4 to mean that something is already above.
            leftEdge = 4;
            string text;
            LoadImageEventArgs args;
            var bounds = GetCanvas().ClientRectangle;
            rightEdge = bounds.Width;
            posX = leftEdge;
            posY = 4 - scrollOffset;
            indent = 0;
            lineIndent = 0;

            // The caption is drawn before the body. It receives scrollOffset by reference and may
            // change it.
            if (Strings.Len(caption) > 0)
                DrawCaption(ref g, ref scrollOffset);

            // Segments before the Body tag are never laid out. If there is no Body tag, index
            // reaches segmentCount and both loops below are skipped.
            while (segments[index].Kind != ElementKind.Body)
            {
                index++;
                if (index == segmentCount)
                    break;
            }

            // Skip the segments scrolled out of view, keeping their font state
            if (!measure & index < segmentCount)
            {
                // The loop still applies Font, FontEnd, style and heading tags from the hidden
                // segments, so the first visible segment is painted in the font that was in effect
                // where it starts.
                while (segments[index].Bottom < scrollOffset)
                {
                    // Only font-related tags are handled here. Layout tags in the hidden segments
                    // are not replayed, because each visible segment carries its own stored
                    // position.
                    switch (segments[index].Kind)
                    {
                        case ElementKind.Font:
                            ChangeFont(segments[index].FontName, segments[index].FontSize);
                            SetTextColor(ColorTranslator.FromHtml(segments[index].Color));
                            fontSize = segments[index].FontSize;
                            lineHeight = baseIndent + 4;
                            indentStep = (int)Math.Round(MeasureText(g, "W") * 2f);
                            break;
                        case ElementKind.FontEnd:
                            ResetFont();
                            ResetColor();
                            fontSize = defaultFontSize;
                            break;
                        case ElementKind.Bold:
                            SetFontStyle(currentFont.Style | FontStyle.Bold);
                            break;
                        case ElementKind.BoldEnd:
                            SetFontStyle(currentFont.Style ^ FontStyle.Bold);
                            break;
                        case ElementKind.Italic:
                            SetFontStyle(currentFont.Style | FontStyle.Italic);
                            break;
                        case ElementKind.ItalicEnd:
                            SetFontStyle(currentFont.Style ^ FontStyle.Italic);
                            break;
                        case ElementKind.Underline:
                            SetFontStyle(currentFont.Style | FontStyle.Underline);
                            break;
                        case ElementKind.UnderlineEnd:
                            SetFontStyle(currentFont.Style ^ FontStyle.Underline);
                            break;
                        // Heading 1 both enlarges and bolds the font, and then recomputes the line
                        // height and indent step for the new font. Heading 2 and 3 change the size
                        // only.
                        case ElementKind.Heading1:
                            ChangeFont(currentFont.Name, segments[index].FontSize);
                            SetFontStyle(currentFont.Style | FontStyle.Bold);
                            lineHeight = baseIndent + 4;
                            indentStep = (int)Math.Round(MeasureText(g, "W") * 2f);
                            break;
                        case ElementKind.Heading2:
                        case ElementKind.Heading3:
                            ChangeFont(currentFont.Name, segments[index].FontSize);
                            break;
                        case ElementKind.Heading1End:
                        case ElementKind.Heading2End:
                        case ElementKind.Heading3End:
                            ChangeFont(currentFont.Name, fontSize);
                            if (segments[index].Kind == ElementKind.Heading1End)
                                SetFontStyle(currentFont.Style ^ FontStyle.Bold);
                            lineHeight = baseIndent + 4;
                            indentStep = (int)Math.Round(MeasureText(g, "W") * 2f);
                            break;
                    }

                    index++;
                    // Once index reaches segmentCount every segment lies above the scroll offset,
                    // so nothing is left to paint.
                    if (index >= segmentCount)
                        return;
                }

                // Painting resumes at the first segment whose Bottom reaches the scroll offset.
                // Its stored Left gives the pen position, and subtracting the 4-pixel margin
                // recovers its indent.
                posX = segments[index].Left;
                indent = segments[index].Left - 4;
                posY = segments[index].Top - scrollOffset;
            }

            // Each pass of the loop handles one segment, a tag or a run of words. After the
            // switch, a measuring pass records the segment's Bottom and Right.
            while (index < segmentCount)
            {
                if (measure)
                {
                    // In measuring mode, the current pen position becomes the segment's stored
                    // position. Indent starts at 0 and is set by the tag cases that move to a new
                    // line. Centered is OR-ed in, so every segment inside a Center block is
                    // marked.
                    segments[index].Top = posY;
                    segments[index].Indent = 0;
                    segments[index].Left = posX;
                    segments[index].Centered = centered | segments[index].Centered;
                }
                else
                {
                    // Painting stops once the pen is below the visible canvas. Inside a table it
                    // continues, because each cell moves posY back up to the row top.
                    int top = posY;
                    bounds = GetCanvas().ClientRectangle;
                    if (top > bounds.Height & !inTable)
                        return;
                    // The painting pass ignores the flowing pen and jumps to the stored position,
                    // so it draws exactly where the measuring pass placed the segment.
                    posY = segments[index].Top - scrollOffset;
                    posX = segments[index].Left;
                    textX = posX;
                }

                // Tags change state or draw decorations. Plain text is drawn only when it is not
                // inside a Head, Title or Script block.
                if (segments[index].IsTag)
                {
                    bool innerFrame;
                    int frameTop, frameRight, frameBottom;
                    switch (segments[index].Kind)
                    {
                        case ElementKind.Unknown:
                            break;
                        case ElementKind.Head:
                        case ElementKind.Title:
                        case ElementKind.Script:
                            // Text between these tags and their end tags is skipped entirely, and
                            // no positions are stored for it.
                            skipText = true;
                            break;
                        case ElementKind.HeadEnd:
                        case ElementKind.TitleEnd:
                        case ElementKind.ScriptEnd:
                            skipText = false;
                            break;
                        case ElementKind.Bold:
                            // Styles are added with OR. The matching end tags clear them with
                            // exclusive-or, which toggles the flag.
                            SetFontStyle(currentFont.Style | FontStyle.Bold);
                            break;
                        case ElementKind.BoldEnd:
                            SetFontStyle(currentFont.Style ^ FontStyle.Bold);
                            break;
                        case ElementKind.Italic:
                            SetFontStyle(currentFont.Style | FontStyle.Italic);
                            break;
                        case ElementKind.ItalicEnd:
                            SetFontStyle(currentFont.Style ^ FontStyle.Italic);
                            break;
                        case ElementKind.Underline:
                            SetFontStyle(currentFont.Style | FontStyle.Underline);
                            break;
                        case ElementKind.UnderlineEnd:
                            SetFontStyle(currentFont.Style ^ FontStyle.Underline);
                            break;
                        // In measuring mode a break returns to the left edge plus the block indent
                        // and moves down one line. The stored Indent tells later text where
                        // wrapped lines start.
                        case ElementKind.LineBreak:
                            if (measure)
                            {
                                posX = leftEdge + indent;
                                posY = posY + lineHeight;
                                lineIndent = posX - leftEdge;
                                segments[index].Indent = posX - leftEdge;
                            }

                            lineHeight = baseIndent + 4;
                            break;
                        // A paragraph opening moves down one line unless a line was just broken,
                        // so two block tags in a row do not double the gap. For example, Paragraph
                        // then Paragraph advances once: the first sets lineBroken and the second
                        // clears it.
                        case ElementKind.Paragraph:
                            if (!measure)
                                break;
                            posX = leftEdge + indent;
                            lineIndent = posX - leftEdge;
                            segments[index].Indent = posX - leftEdge;
                            if (!lineBroken)
                            {
                                posY = posY + lineHeight;
                                lineHeight = baseIndent + 4;
                                lineBroken = true;
                            }
                            else
                            {
                                lineBroken = false;
                            }

                            break;
                        // Closing a paragraph always advances a line and clears lineBroken, so the
                        // next block tag adds its own gap.
                        case ElementKind.ParagraphEnd:
                            if (!measure)
                                break;
                            posX = leftEdge + indent;
                            posY = posY + lineHeight;
                            lineHeight = baseIndent + 4;
                            lineIndent = posX - leftEdge;
                            segments[index].Indent = posX - leftEdge;
                            lineBroken = false;
                            break;
                        // The rule is drawn across the whole flow width at the pen's y, and it is
                        // drawn in both passes. Measuring stores the y as Top, and painting reads
                        // it back, so the rule lands at the same place. It takes up 5 pixels of
                        // height.
                        case ElementKind.HorizontalRule:
                            if (measure)
                            {
                                posX = leftEdge;
                                segments[index].Top = posY;
                            }

                            DrawRule(g, leftEdge, posY, rightEdge - 4, posY);
                            posY = posY + 4 + 1;
                            break;
                        // List nesting is tracked only while measuring. In the painting pass,
                        // items use their stored Indent and Number.
                        case ElementKind.List:
                        case ElementKind.OrderedList:
                            if (!measure)
                                break;
                            // The level is raised before its row is written, so row 0 of lists is
                            // never used by a list.
                            listLevel++;
                            if (segments[index].Kind == ElementKind.OrderedList)
                            {
                                // An ordered list restarts its counter at 0. An unordered list
                                // leaves column 1 unchanged.
                                lists[listLevel, 0] = -1;
                                lists[listLevel, 1] = 0;
                            }
                            else
                            {
                                lists[listLevel, 0] = 0;
                            }

                            // Items are indented one step per level. lineIndent reaches one step
                            // further, past the bullet or number.
                            indent = indent + indentStep;
                            lineIndent = indent + indentStep;
                            segments[index].Indent = lineIndent;
                            // Only the outermost list adds a gap line before itself. Nested lists
                            // continue directly under the item that holds them.
                            if (listLevel == 1 & !lineBroken)
                            {
                                posY = posY + lineHeight;
                                lineHeight = baseIndent + 4;
                                lineBroken = true;
                            }
                            else
                            {
                                lineBroken = false;
                            }

                            break;
                        case ElementKind.ListEnd:
                        case ElementKind.OrderedListEnd:
                            if (!measure)
                                break;
                            // The level's marker is cleared, the level is lowered but never below
                            // 0, and the indent is clamped at 0. An unmatched end tag therefore
                            // cannot push text left of the margin.
                            lists[listLevel, 0] = 0;
                            if (listLevel > 0)
                                listLevel--;
                            indent = indent - indentStep < 0 ? 0 : indent - indentStep;
                            lineIndent = indent;
                            segments[index].Indent = indent;
                            if (listLevel == 0 & !lineBroken)
                            {
                                posY = posY + lineHeight;
                                lineHeight = baseIndent + 4;
                                lineBroken = true;
                            }
                            else
                            {
                                lineBroken = false;
                            }

                            break;
                        // Each item starts a new line at the block indent. In an ordered list the
                        // level's counter is increased and stored as the item's Number. For
                        // example, the third item of an ordered list gets 3.
                        case ElementKind.ListItem:
                            if (measure)
                            {
                                posX = leftEdge + indent;
                                posY = posY + lineHeight;
                                lineHeight = baseIndent + 4;
                                segments[index].Top = posY;
                                segments[index].Indent = indent;
                                if (lists[listLevel, 0] != 0)
                                {
                                    lists[listLevel, 1] = (short)(lists[listLevel, 1] + 1);
                                    textX = posX;
                                    textY = posY;
                                    segments[index].Numbered = true;
                                    segments[index].Number = lists[listLevel, 1];
                                }
                            }

                            // Both passes draw the marker at leftEdge plus the stored Indent.
                            // DrawText takes no coordinates, so the position is set in textX and
                            // textY just before each call.
                            textY = posY;
                            textX = leftEdge + segments[index].Indent;
                            if (segments[index].Numbered)
                            {
                                DrawText(g, segments[index].Number.ToString() + ". ");
                                // Numbered items advance by the width of "W. ", not by the width
                                // of the actual number. Item text therefore starts at the same x
                                // for 1 and for 10.
                                posX = (int)Math.Round(posX + MeasureText(g, "W. "));
                            }
                            else
                            {
                                // Unordered items draw the character with code 149 followed by two
                                // spaces, and advance by that string's width.
                                DrawText(g, Strings.Chr(149) + "  ");
                                posX = (int)Math.Round(posX + MeasureText(g, Strings.Chr(149) + "  "));
                            }

                            lineIndent = posX - leftEdge;
                            break;
                        // A table opening fills the next free slot of the tables stack with its
                        // geometry, and the cells and rows below read that slot.
                        case ElementKind.Table:
                            if (tableLevel < 0)
                                tableLevel = 0;
                            if (measure)
                            {
                                // A top-level table that is not at the very top of the content
                                // gets a gap line before it. Nested tables start directly at the
                                // cell's pen position.
                                if (!inTable & posY > 4)
                                {
                                    posY = posY + lineHeight;
                                    lineHeight = baseIndent + 4;
                                    segments[index].Top = posY;
                                }
                            }
                            else
                            {
                                lineHeight = baseIndent + 4;
                            }

                            inTable = true;
                            // A requested width of 1 or less is a fraction of the free width. For
                            // example, rightEdge 500, leftEdge 4, border 1 and padding 2 give (500
                            // - 8 - 4 - 2 - 2) * 0.5 = 242 px. A larger value is taken as pixels.
                            if (segments[index].RequestedWidth <= 1f)
                                tables[tableLevel].Width = (int)Math.Round((rightEdge - 8 - leftEdge - segments[index].BorderWidth * 2 - segments[index].CellPadding) * segments[index].RequestedWidth);
                            else
                                tables[tableLevel].Width = (int)Math.Round(segments[index].RequestedWidth);

                            // The computed width is written back to the segment before
                            // ApplyTableWidth is called with it.
                            segments[index].Width = tables[tableLevel].Width;
                            ApplyTableWidth(ref segments[index]);
                            tables[tableLevel].Top = posY;
                            // The first row starts below the top border. Height starts at the
                            // border width and grows as each row ends.
                            tables[tableLevel].RowTop = posY + segments[index].BorderWidth;
                            tables[tableLevel].RowHeight = 0;
                            tables[tableLevel].BorderWidth = segments[index].BorderWidth;
                            tables[tableLevel].Height = segments[index].BorderWidth;
                            tables[tableLevel].CellPadding = segments[index].CellPadding;
                            tables[tableLevel].CellSpacing = segments[index].CellSpacing;
                            tables[tableLevel].SegmentIndex = index;
                            // A centred table is placed in the middle of the flow bounds. For
                            // example, (500 - 4 - 242) / 2 + 4 = 131. If the table is wider than
                            // the bounds, it falls back to the left edge, or to the left edge plus
                            // cell spacing when nested.
                            if (segments[index].Centered)
                            {
                                tables[tableLevel].Left = (rightEdge - leftEdge - tables[tableLevel].Width) / 2 + leftEdge;
                                if (tables[tableLevel].Left < leftEdge)
                                {
                                    if (tableLevel == 0)
                                        tables[tableLevel].Left = leftEdge;
                                    else
                                        tables[tableLevel].Left = leftEdge + tables[tableLevel].CellSpacing;
                                }
                            }
                            else if (tableLevel == 0)
                            {
                                tables[tableLevel].Left = leftEdge;
                            }
                            else
                            {
                                tables[tableLevel].Left = leftEdge + tables[tableLevel].CellSpacing;
                            }

                            // The outer centring is saved in the slot and restored at TableEnd,
                            // and is cleared so it does not reach the cells' contents.
                            tables[tableLevel].Centered = segments[index].Centered & centered;
                            centered = false;
                            tableLevel++;
                            break;
                        // The table's slot is tables[tableLevel - 1] until tableLevel is lowered
                        // below.
                        case ElementKind.TableEnd:
                            if (tables[tableLevel - 1].BorderWidth > 0)
                            {
                                innerFrame = false;
                                frameRight = tables[tableLevel - 1].Left + tables[tableLevel - 1].Width;
                                frameBottom = tables[tableLevel - 1].Top + tables[tableLevel - 1].Height;
                                DrawFrame(ref g, ref innerFrame, ref tables[tableLevel - 1].Left, ref tables[tableLevel - 1].Top, ref frameRight, ref frameBottom);
                            }

                            // This overwrites the Bottom recorded when the Table tag itself was
                            // passed, so the scroll skip treats the whole table as one block and
                            // never starts painting in the middle of it.
                            if (measure)
                                segments[tables[tableLevel - 1].SegmentIndex].Bottom = tables[tableLevel - 1].Top + tables[tableLevel - 1].Height - 1 + lineHeight + 4;

                            tableLevel--;
                            posY = posY + lineHeight;
                            lineHeight = baseIndent + 4;
                            // Leaving the outermost table restores the canvas margins. Leaving a
                            // nested table restores the left edge to the enclosing table's left.
                            if (tableLevel == 0)
                            {
                                leftEdge = 4;
                                bounds = GetCanvas().ClientRectangle;
                                rightEdge = bounds.Width;
                                inTable = false;
                            }
                            else
                            {
                                leftEdge = tables[tableLevel - 1].Left;
                            }

                            // After the decrement, tables[tableLevel] is the slot just closed, and
                            // it holds the outer centring and the table's final height. The pen
                            // continues below the table.
                            centered = tables[tableLevel].Centered;
                            posY = tables[tableLevel].Top + tables[tableLevel].Height;
                            break;
                        // A new row starts where the previous row ended. RowHeight still holds the
                        // previous row's total height from TableRowEnd. The first cell's left
                        // offset is border + padding/2 + border; for example, border 1 and padding
                        // 4 give 4 px from the table's left.
                        case ElementKind.TableRow:
                            posX = leftEdge + indent;
                            segments[index].Indent = posX - leftEdge;
                            tables[tableLevel - 1].RowTop = tables[tableLevel - 1].RowTop + tables[tableLevel - 1].RowHeight;
                            tables[tableLevel - 1].RowHeight = (int)Math.Round(tables[tableLevel - 1].CellPadding / 2d);
                            tables[tableLevel - 1].CellLeft = (int)Math.Round(tables[tableLevel - 1].BorderWidth + tables[tableLevel - 1].CellPadding / 2d + tables[tableLevel - 1].BorderWidth);
                            tables[tableLevel - 1].CellCount = 0;
                            break;
                        // A row whose cells drew nothing still gets one line of height.
                        case ElementKind.TableRowEnd:
                        {
                            if (posY <= tables[tableLevel - 1].RowTop)
                                posY = posY + lineHeight;
                            posX = leftEdge + indent;
                            // The condition holds when RowHeight is positive. The table's Height
                            // then grows by the row, half the padding and a border. For example,
                            // Height 1, RowHeight 30, padding 4 and border 1 give 34.
                            if (tables[tableLevel - 1].Height + tables[tableLevel - 1].RowHeight > tables[tableLevel - 1].Height)
                                tables[tableLevel - 1].Height = tables[tableLevel - 1].Height + tables[tableLevel - 1].RowHeight + tables[tableLevel - 1].CellPadding / 2 + tables[tableLevel - 1].BorderWidth;

                            // With a border, each cell of the row gets its own frame, using the
                            // left and right edges stored in Cells when the cell opened.
                            if (tables[tableLevel - 1].BorderWidth > 0)
                            {
                                var lastCell = (short)(tables[tableLevel - 1].CellCount - 1);
                                for (cellIndex = 0; cellIndex <= lastCell; cellIndex++)
                                {
                                    innerFrame = true;
                                    frameTop = (int)Math.Round(tables[tableLevel - 1].RowTop + tables[tableLevel - 1].CellPadding / 2d);
                                    frameBottom = tables[tableLevel - 1].RowTop + tables[tableLevel - 1].RowHeight;
                                    DrawFrame(ref g, ref innerFrame, ref tables[tableLevel - 1].Cells[cellIndex].Left, ref frameTop, ref tables[tableLevel - 1].Cells[cellIndex].Right, ref frameBottom);
                                }
                            }

                            // RowHeight is enlarged by half the padding and a border, so the next
                            // TableRow places its RowTop below this row's frame.
                            tables[tableLevel - 1].RowHeight = (int)Math.Round(tables[tableLevel - 1].RowHeight + tables[tableLevel - 1].CellPadding / 2d + tables[tableLevel - 1].BorderWidth);
                            break;
                        }
                        // A cell narrows the flow bounds to its content area and sets alignment
                        // for its text. For example, table Left 4, CellLeft 4, spacing 2 and width
                        // 100 give edges 10 and 106.
                        case ElementKind.TableCell:
                        {
                            cellWidth = segments[index].CellWidth;
                            centered = segments[index].Centered;
                            alignRight = segments[index].AlignRight;
                            leftEdge = tables[tableLevel - 1].Left + tables[tableLevel - 1].CellLeft + tables[tableLevel - 1].CellSpacing;
                            rightEdge = (int)Math.Round(tables[tableLevel - 1].Left + tables[tableLevel - 1].CellLeft + cellWidth - tables[tableLevel - 1].CellSpacing);
                            tables[tableLevel - 1].CellRight = rightEdge;
                            posX = leftEdge;
                            var cell = tables[tableLevel - 1].CellCount;
                            // The cell's frame reaches from the cell's left offset to the content
                            // right plus spacing and border; in the example above, from 8 to 109.
                            tables[tableLevel - 1].Cells[cell].Left = tables[tableLevel - 1].Left + tables[tableLevel - 1].CellLeft;
                            tables[tableLevel - 1].Cells[cell].Right = rightEdge + tables[tableLevel - 1].CellSpacing + tables[tableLevel - 1].BorderWidth;
                            // A cell that reaches past the table's current width widens the table.
                            // The outer frame drawn at TableEnd then encloses it.
                            var cellExtent = tables[tableLevel - 1].Cells[cell].Right + tables[tableLevel - 1].CellPadding / 2 + tables[tableLevel - 1].BorderWidth - tables[tableLevel - 1].Left;
                            if (cellExtent > tables[tableLevel - 1].Width)
                                tables[tableLevel - 1].Width = cellExtent;

                            tables[tableLevel - 1].CellCount++;
                            // Each cell's content starts at the row top plus half the padding, the
                            // border and the spacing, so cells of one row start at the same y.
                            posY = (int)Math.Round(tables[tableLevel - 1].RowTop + tables[tableLevel - 1].CellPadding / 2d + tables[tableLevel - 1].BorderWidth + tables[tableLevel - 1].CellSpacing);
                            break;
                        }
                        case ElementKind.TableCellEnd:
                        {
                            // A line height that differs from the default means something taller,
                            // such as an image, was placed on the last line. textY is pushed down
                            // so the row covers it.
                            if (lineHeight != baseIndent + 4)
                            {
                                if (textY < posY + lineHeight)
                                    textY = posY + lineHeight;
                                lineHeight = baseIndent + 4;
                            }

                            // The row becomes as tall as its tallest cell, measured from RowTop to
                            // the last drawn text plus one line, half the spacing and a border.
                            var rowExtent = textY + baseIndent + tables[tableLevel - 1].CellSpacing / 2d + tables[tableLevel - 1].BorderWidth - tables[tableLevel - 1].RowTop;
                            if (rowExtent > tables[tableLevel - 1].RowHeight)
                                tables[tableLevel - 1].RowHeight = (int)Math.Round(rowExtent);

                            // The next cell starts after this cell's frame plus padding and
                            // border, stored relative to the table's left like CellLeft in
                            // TableRow.
                            tables[tableLevel - 1].CellLeft = tables[tableLevel - 1].Cells[tables[tableLevel - 1].CellCount - 1].Right + tables[tableLevel - 1].CellPadding + tables[tableLevel - 1].BorderWidth - tables[tableLevel - 1].Left;
                            centered = false;
                            alignRight = false;
                            break;
                        }
                        // Font and colour come from the tag. The size is also kept in fontSize, so
                        // that a heading's end restores this size.
                        case ElementKind.Font:
                            ChangeFont(segments[index].FontName, segments[index].FontSize);
                            SetTextColor(ColorTranslator.FromHtml(segments[index].Color));
                            fontSize = segments[index].FontSize;
                            break;
                        case ElementKind.FontEnd:
                            ResetFont();
                            ResetColor();
                            fontSize = defaultFontSize;
                            // The painting pass uses a different order from the scroll skip above.
                            // There, Font resets the line height and step instead of FontEnd.
                            // Changing one path without the other can shift lines.
                            lineHeight = baseIndent + 4;
                            indentStep = (int)Math.Round(MeasureText(g, "W") * 2f);
                            break;
                        // A quote moves down one line, plus a second line when no line was just
                        // broken, which leaves a blank line. Its content is indented by one step.
                        case ElementKind.BlockQuote:
                            if (!measure)
                                break;
                            posY = posY + lineHeight;
                            if (!lineBroken)
                            {
                                posY = posY + lineHeight;
                                lineHeight = baseIndent + 4;
                            }

                            posX = leftEdge + indentStep;
                            indent = indent + indentStep;
                            lineIndent = indent;
                            segments[index].Indent = lineIndent;
                            break;
                        // The quote's indent step is removed again. The indent is not clamped
                        // here, unlike at the end of a list.
                        case ElementKind.BlockQuoteEnd:
                            if (!measure)
                                break;
                            posY = posY + lineHeight;
                            lineHeight = baseIndent + 4;
                            posX = posX - indentStep;
                            indent = indent - indentStep;
                            lineIndent = indent;
                            segments[index].Indent = lineIndent;
                            break;
                        // A Heading 1 starts at the block indent in a larger bold font. Outside
                        // tables, and once something has been drawn below the top margin, it adds
                        // a gap line. The gap uses the line height of the new font.
                        case ElementKind.Heading1:
                            if (measure)
                                posX = leftEdge + indent;
                            ChangeFont(currentFont.Name, segments[index].FontSize);
                            SetFontStyle(currentFont.Style | FontStyle.Bold);
                            lineHeight = baseIndent + 4;
                            indentStep = (int)Math.Round(MeasureText(g, "W") * 2f);
                            if (!measure)
                                break;
                            if (!inTable & textY > 4f)
                            {
                                posY = posY + lineHeight;
                                lineHeight = baseIndent + 4;
                            }

                            break;
                        case ElementKind.Heading2:
                        case ElementKind.Heading3:
                            ChangeFont(currentFont.Name, segments[index].FontSize);
                            break;
                        case ElementKind.Heading1End:
                        case ElementKind.Heading2End:
                        case ElementKind.Heading3End:
                            // In measuring mode the end of a heading moves to a new line at the
                            // block indent.
                            if (measure)
                            {
                                posX = leftEdge + indent;
                                posY = posY + lineHeight;
                                lineHeight = baseIndent + 4;
                            }

                            // The heading font is replaced by the size saved from the last Font
                            // tag, or the default. Exclusive-or removes the bold added by Heading
                            // 1. Heading 2 and 3 never set bold, so their style is left as it is.
                            ChangeFont(currentFont.Name, fontSize);
                            if (segments[index].Kind == ElementKind.Heading1End)
                                SetFontStyle(currentFont.Style ^ FontStyle.Bold);
                            lineHeight = baseIndent + 4;
                            indentStep = (int)Math.Round(MeasureText(g, "W") * 2f);
                            break;
                        // Links are styled and tracked only when trackHover is set. A link with an
                        // address takes the link colour, and its underline starts at the first
                        // drawn text through StartUnderline.
                        case ElementKind.Link:
                            if (!trackHover)
                                break;
                            if (Strings.Len(segments[index].Href) > 0)
                            {
                                SetTextColor(ColorTranslator.FromHtml(linkColor));
                                underlinePending = true;
                            }

                            // The link's segment index is kept, so the text that follows can
                            // update that segment's Top, Left and right end.
                            linkIndex = index;
                            linkEndX = posX;
                            break;
                        case ElementKind.LinkEnd:
                            if (!trackHover)
                                break;
                            // The underline is removed by toggling it whenever any style is set,
                            // and the colour returns to the default.
                            if (currentFont.Style != FontStyle.Regular)
                            {
                                SetFontStyle(currentFont.Style ^ FontStyle.Underline);
                                underlinePending = false;
                            }

                            ResetColor();
                            // The link's segment gets the bounds of its text. Bottom is one line
                            // below the last text line, and Right is the farthest x reached.
                            // linkIndex is then set to -1, so later text stops updating them.
                            if (linkIndex > -1)
                            {
                                if (measure)
                                    segments[linkIndex].Bottom = posY - 4 + lineHeight;
                                segments[linkIndex].Right = linkEndX;
                                linkIndex = -1;
                            }

                            break;
                        // The ImageLoad event supplies the picture. The image variable is always
                        // null when this case starts, because it is cleared after each drawing.
                        case ElementKind.Image:
                        {
                            args = new LoadImageEventArgs(segments[index].Source, image);
                            LoadImageEventHandler handler = ImageLoad;
                            if (handler != null)
                                handler(this, args);
                            image = args.Image;
                            if (image != null)
                            {
                                // An image outside a table that is not at the top, and does not
                                // follow a fresh line break, starts on a new line.
                                if (!inTable & posY > 4 & !lineBroken)
                                {
                                    if (measure)
                                    {
                                        posY = posY + lineHeight;
                                        segments[index].Top = posY;
                                    }

                                    lineHeight = baseIndent + 4;
                                }

                                // A zero width or height is replaced by the image's own size and
                                // stored in the segment, so the painting pass uses the same size.
                                if (segments[index].ImageWidth == 0)
                                    segments[index].ImageWidth = image.Width;
                                if (segments[index].ImageHeight == 0)
                                    segments[index].ImageHeight = image.Height;

                                // The image is centred in the flow bounds when it is marked
                                // centred or sits in a centred block, and is clamped to the left
                                // edge if it is too wide.
                                if (centered | segments[index].Centered)
                                {
                                    segments[index].Centered = true;
                                    posX = (rightEdge - leftEdge - segments[index].ImageWidth) / 2 + leftEdge;
                                    if (posX < leftEdge)
                                        posX = leftEdge;
                                }

                                // HSpace pads both sides horizontally and VSpace pads both sides
                                // vertically. The optional frame encloses the image inside that
                                // spacing.
                                posX = posX + segments[index].HSpace;
                                if (segments[index].BorderWidth > 0)
                                {
                                    innerFrame = true;
                                    frameTop = posY + segments[index].VSpace;
                                    frameRight = posX + segments[index].ImageWidth + segments[index].BorderWidth;
                                    frameBottom = posY + segments[index].VSpace + segments[index].ImageHeight + segments[index].BorderWidth;
                                    DrawFrame(ref g, ref innerFrame, ref posX, ref frameTop, ref frameRight, ref frameBottom);
                                }

                                posX = posX + segments[index].BorderWidth;
                                posY = posY + segments[index].BorderWidth;
                                DrawPicture(g, image, posX, posY + segments[index].VSpace, segments[index].ImageWidth, segments[index].ImageHeight);
                                image = null;
                                posX = posX + segments[index].ImageWidth + segments[index].BorderWidth + segments[index].HSpace;
                                // The line becomes as tall as the image with its borders and
                                // spacing. For example, height 50, border 1 and VSpace 3 give 58.
                                var imageLineHeight = segments[index].ImageHeight + segments[index].BorderWidth * 2 + segments[index].VSpace * 2;
                                if (lineHeight < imageLineHeight)
                                    lineHeight = imageLineHeight;
                                linkEndX = posX;
                                break;
                            }

                            // Without an image, non-empty alt text is drawn in brackets. The pen
                            // advances by that text plus a trailing space.
                            if (Strings.Len(segments[index].AltText) <= 0)
                                break;
                            textX = posX;
                            textY = posY;
                            DrawText(g, "[" + segments[index].AltText + "]");
                            posX = (int)Math.Round(posX + MeasureText(g, "[" + segments[index].AltText + "] "));
                            linkEndX = posX;
                            break;
                        }
                        // Center turns on centring for the following text and images and cancels
                        // right alignment. In measuring mode it also returns the pen to the block
                        // indent.
                        case ElementKind.Center:
                            centered = true;
                            alignRight = false;
                            if (!measure)
                                break;
                            posX = leftEdge + indent;
                            segments[index].Centered = true;
                            break;
                        case ElementKind.CenterEnd:
                            centered = false;
                            if (!measure)
                                break;
                            posX = leftEdge + indent;
                            segments[index].Centered = false;
                            break;
                    }
                }
                else if (!skipText)
                {
                    // A text segment stores where it starts. Its Indent is the current line
                    // indent, and wrapped lines return to leftEdge plus this Indent.
                    if (measure)
                    {
                        segments[index].Left = posX;
                        segments[index].Indent = lineIndent;
                    }

                    // Aligned text is not flowed word by word. Words are packed greedily into
                    // lines, and each line is placed against the right edge or in the middle.
                    if (segments[index].Centered | alignRight)
                    {
                        // Aligned text: gather as many words as fit on each line
                        wordIndex = 0;
                        while (wordIndex <= Information.UBound(segments[index].Words))
                        {
                            text = segments[index].Words[wordIndex];
                            wordIndex++;
                            // Words are added while the joined line still fits within leftEdge to
                            // rightEdge minus 8. A single word that is too wide still gets a line
                            // of its own.
                            while (wordIndex <= Information.UBound(segments[index].Words) && leftEdge + MeasureText(g, text + " " + segments[index].Words[wordIndex]) <= rightEdge - 8)
                            {
                                text = text + " " + segments[index].Words[wordIndex];
                                wordIndex++;
                            }

                            // Right alignment is checked first, so it takes precedence over
                            // centring. For example, edges 4 and 500 and a 96-px line give a
                            // centred x of (500 - 4 - 96) / 2 + 4 = 204.
                            if (alignRight)
                            {
                                textY = posY;
                                textX = rightEdge - MeasureText(g, text);
                            }
                            else if (segments[index].Centered)
                            {
                                textY = posY;
                                textX = (rightEdge - leftEdge - MeasureText(g, text)) / 2f + leftEdge;
                            }

                            posX = (int)Math.Round(textX);
                            // Inside a link, the link's Top and right end follow the aligned line
                            // just placed.
                            if (linkIndex > -1)
                            {
                                if (measure)
                                    segments[linkIndex].Top = posY;
                                linkEndX = (int)Math.Round(posX + MeasureText(g, text));
                            }

                            if (underlinePending)
                            {
                                StartUnderline(g, ref posX, posY, ref text);
                                underlinePending = false;
                            }

                            textX = posX;
                            textY = posY;
                            DrawText(g, text);
                            lineBroken = false;
                            // Every aligned line, the last one included, moves the pen down. Text
                            // after an aligned run therefore starts on a new line.
                            posY = posY + lineHeight;
                            lineHeight = baseIndent + 4;
                        }
                    }
                    else
                    {
                        // Flowed text is drawn one word at a time. A space is placed before each
                        // word, except at the start of a line, before punctuation, or for an empty
                        // word.
                        var lastWord = (short)Information.UBound(segments[index].Words);
                        for (wordIndex = 0; wordIndex <= lastWord; wordIndex++)
                        {
                            var word = segments[index].Words[wordIndex];
                            if (posX == segments[index].Indent + leftEdge | Strings.Len(word) == 0 | Strings.Left(word, 1) == "." | Strings.Left(word, 1) == "," | posX == leftEdge + 4)
                                text = "";
                            else
                                text = " ";
                            // Replacing double spaces twice reduces runs of up to four spaces to
                            // one. For example, four spaces become two and then one.
                            text = text + Strings.Replace(Strings.Replace(word, "  ", " "), "  ", " ");

                            // A word that would reach within 4 px of the right edge moves to the
                            // next line, and its leading space is dropped.
                            if (posX + MeasureText(g, text) >= rightEdge - 4)
                            {
                                // Wrap to the next line
                                if (Strings.Left(text, 1) == " ")
                                    text = Strings.Mid(text, 2);
                                // The open link is taken to run to the right edge on the line
                                // being left.
                                linkEndX = rightEdge - 4;
                                posX = leftEdge + segments[index].Indent;
                                posY = posY + lineHeight;
                                lineHeight = baseIndent + 4;
                                // When a link's first word wraps, the link's Top and Left move to
                                // the new line, so its stored bounds do not start on the old line.
                                if (linkIndex > -1 & wordIndex == 0)
                                {
                                    if (measure)
                                        segments[linkIndex].Top = posY;
                                    segments[linkIndex].Left = posX;
                                }

                                if (underlinePending)
                                {
                                    StartUnderline(g, ref posX, posY, ref text);
                                    underlinePending = false;
                                }

                                textX = posX;
                                textY = posY;
                                DrawText(g, text);
                                posX = (int)Math.Round(posX + MeasureText(g, text));
                                if (linkIndex > -1 & wordIndex == 0)
                                    linkEndX = posX;
                                lineBroken = false;
                            }
                            else if (Strings.Len(text) > 0)
                            {
                                if (underlinePending)
                                {
                                    StartUnderline(g, ref posX, posY, ref text);
                                    underlinePending = false;
                                }

                                textX = posX;
                                textY = posY;
                                DrawText(g, text);
                                posX = (int)Math.Round(posX + MeasureText(g, text));
                                // linkEndX only grows within a line. After a wrap it is reset by
                                // the wrap branch.
                                linkEndX = linkEndX > posX ? linkEndX : posX;
                                lineBroken = false;
                            }
                        }
                    }
                }

                // Measuring stores each segment's Bottom, one line below the pen plus a margin.
                // The scroll skip at the top compares this Bottom with the offset. Right keeps the
                // farthest x reached by the segment.
                if (measure & segments[index].Kind != ElementKind.Unknown)
                {
                    segments[index].Bottom = posY + lineHeight + 4;
                    segments[index].Right = linkEndX;
                }

                index++;
            }
        }

        /// <summary>
        /// The underline is turned on after a leading space has been drawn plain, so the underline
        /// starts at the word. The caller receives the shortened text and the advanced pen through
        /// the reference parameters.
        /// </summary>
        private void StartUnderline(Graphics g, ref int posX, int posY, ref string text)
        {
            if (Strings.Left(text, 1) == " ")
            {
                textX = posX;
                textY = posY;
                DrawText(g, " ");
                posX = (int)Math.Round(posX + MeasureText(g, " "));
                text = Strings.Mid(text, 2);
            }

            SetFontStyle(currentFont.Style | FontStyle.Underline);
        }
    }
}
