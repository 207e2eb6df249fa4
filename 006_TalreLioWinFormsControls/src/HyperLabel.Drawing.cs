/*
 * Drawing and layout helpers for the rich-text label. Line, text and border drawing share one
 * current colour, backColorValue, which PushColor and PopColor swap against colorStack, so callers
 * set the colour before calling DrawLine or DrawText. Text is drawn and measured either through
 * raw GDI on the Graphics' device context or through GDI+, depending on useGdiPlus. The segments
 * array forms a tree reached through ParentIndex, Children, ChildCount and IndexInParent.
 * BuildHierarchy starts that tree at segment 0, and LayoutNodes walks it to split a table's width
 * among its columns and give each cell's ChildWidth.
 */
using System;
using Instances;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace TalreLio.WinForms.Controls
{
    public sealed partial class HyperLabel : UserControl
    {
        /// <summary>
        /// Turns a colour name into a packed integer, ignoring case. Unknown names fall to the
        /// default branch and give 0. Value is only read.
        /// </summary>
        private static int ParseColor(ref string Value)
        {
            int @return;
            string buffer;
            string color = Strings.LCase(Value);
            //decode color
            switch (color)
            {
                case "black":
                    buffer = "000000";
                    break;
                case "brown":
                    buffer = "A52A2A";
                    break;
                case "green":
                    buffer = "008000";
                    break;
                case "silver":
                    buffer = "C0C0C0";
                    break;
                case "lime":
                    buffer = "00FF00";
                    break;
                case "gray":
                    buffer = "808080";
                    break;
                case "olive":
                    buffer = "808000";
                    break;
                case "white":
                    buffer = "FFFFFF";
                    break;
                case "yellow":
                    buffer = "FFFF00";
                    break;
                case "maroon":
                    buffer = "800000";
                    break;
                case "navy":
                    buffer = "000080";
                    break;
                case "red":
                    buffer = "FF0000";
                    break;
                case "blue":
                    buffer = "0000FF";
                    break;
                case "purple":
                    buffer = "800080";
                    break;
                case "teal":
                    buffer = "008080";
                    break;
                case "fuchsia":
                    buffer = "FF00FF";
                    break;
                case "aqua":
                    buffer = "00FFFF";
                    break;
                default:
                    buffer = "000000";
                    break;
            }
            // The last hex pair goes in as red and the first as blue, so the result equals the hex
            // string read as one number. For example, "A52A2A" becomes RGB(0x2A, 0x2A, 0xA5) =
            // 0x2A + 0x2A*256 + 0xA5*65536 = 0xA52A2A.
            @return = Information.RGB(Conversions.ToInteger("&H" + Strings.Right(buffer, 2)), Conversions.ToInteger("&H" + Strings.Mid(buffer, 3, 2)), Conversions.ToInteger("&H" + Strings.Left(buffer, 2)));
            return @return;
        }


        /// <summary>
        /// Draws a one-pixel bevel. The top and left edges take one shade and the right and bottom
        /// edges take the other, and Raised decides which side gets the light colour. The current
        /// colour is saved first and pushed back at the end.
        /// </summary>
        private void DrawBorder(ref Graphics Graphical, ref bool Raised, ref int x, ref int y, ref int x1, ref int y1)
        {
            int oldColor;
            //remember old color
            oldColor = ColorTranslator.ToOle(backColorValue);
            //set line color
            if (Raised)
            {
                PushColor(SystemColors.ControlLightLight);
            }
            else if (ColorTranslator.ToOle(GetHtmlPictureBox().BackColor) == ColorTranslator.ToOle(SystemColors.ControlDark))
            {
                PushColor(SystemColors.Control);
            }
            else
            {
                PushColor(SystemColors.ControlDark);
            }
            DrawLine(Graphical, x, y, x1, y);
            DrawLine(Graphical, x, y, x, y1);
            if (Raised)
            {
                if (ColorTranslator.ToOle(GetHtmlPictureBox().BackColor) == ColorTranslator.ToOle(SystemColors.ControlDark))
                {
                    PushColor(SystemColors.Control);
                }
                else
                {
                    PushColor(SystemColors.ControlDark);
                }
            }
            else
            {
                PushColor(SystemColors.ControlLightLight);
            }
            DrawLine(Graphical, x1, y, x1, y1);
            // The bottom edge runs to x1 + 1 so that it also covers the bottom-right corner pixel.
            DrawLine(Graphical, x, y1, x1 + 1, y1);
            //restore color
            PushColor(ColorTranslator.FromOle(oldColor));
        }
        /// <summary>
        /// Does nothing when there are no segments. Otherwise it builds the tree from segment 0 and
        /// stores the root's child count from BuildChildren's result, with index passed by ref
        /// starting at 0.
        /// </summary>
        public void BuildHierarchy()
        {
            if (segmentCount > 0)
            {
                short index = 0;
                segments[0].ChildCount = BuildChildren(ref index, ref segments[0]);
            }
        }
        /// <summary>
        /// A ParentIndex of 0 counts as having no parent, so segment 0 can never be reported as a
        /// parent. On false, Result is left untouched.
        /// </summary>
        private bool TryGetParent(ref HtmlState i, ref HtmlState Result)
        {
            bool @return;
            if (i.ParentIndex > 0)
            {
                Result = segments[i.ParentIndex];
                @return = true;
            }
            else
            {
                @return = false;
            }
            return @return;
        }

        /// <summary>
        /// Returns the segment whose index is stored first in Children. It is false when ChildCount
        /// is 0.
        /// </summary>
        private bool TryGetFirstChild(ref HtmlState i, ref HtmlState Result)
        {
            bool @return;
            if (i.ChildCount > 0)
            {
                Result = segments[i.Children[0]];
                @return = true;
            }
            else
            {
                @return = false;
            }
            return @return;
        }

        /// <summary>
        /// Looks up the parent and returns the child at IndexInParent + 1 if it is still below the
        /// parent's ChildCount. The same variable may be passed as both i and Result, because i is
        /// fully read before Result is written.
        /// </summary>
        private bool TryGetNextSibling(ref HtmlState i, ref HtmlState Result)
        {
            bool @return;
            HtmlState Parent = default(HtmlState);
            if (TryGetParent(ref i, ref Parent))
            {
                if (i.IndexInParent + 1 < Parent.ChildCount)
                {
                    Result = segments[Parent.Children[i.IndexInParent + 1]];
                    @return = true;
                }
                else
                {
                    @return = false;
                }
            }
            else
            {
                @return = false;
            }
            return @return;
        }

        /// <summary>
        /// Lays out a table node. It counts the columns from the first Row, chooses column widths
        /// from the first row whose cells all span one column (or splits evenly if there is none),
        /// fits the totals to the available width, and then writes each cell's ChildWidth. Width
        /// has 17 entries, so columns index 0 to 16.
        /// </summary>
        private void LayoutNodes(ref HtmlState i)
        {
            var Width = new float[17];
            bool IsFixed = default;
            short Column = default(short), Span, ColumnCount = default(short), NumFixed = default(short);
            int owidth;
            float TotalWidth = default;
            HtmlState[] Siblings;
            var Temp = new HtmlState[2];
            Siblings = new HtmlState[2];
            HtmlState Fixed = default(HtmlState);
            // Skips to the first Row child. The method returns with no layout if there is none.
            if (TryGetFirstChild(ref i, ref Temp[0]))
            {
                while (Temp[0].Kind != ElementKind.Row)
                {
                    if (TryGetNextSibling(ref Temp[0], ref Temp[0]) == false)
                    {
                        return;
                    }
                }
                //count columns
                if (TryGetFirstChild(ref Temp[0], ref Siblings[0]))
                {
                    ColumnCount = Siblings[0].Columns;
                    while (TryGetNextSibling(ref Siblings[0], ref Siblings[1]))
                    {
                        ColumnCount = (short)(ColumnCount + Siblings[1].Columns);
                        Siblings[0] = Siblings[1];
                    }
                }
            }
            // Space left for content after the outer padding and gap, the padding on both sides of
            // every column and the gaps between columns. For example, Width 200, Padding 2, Gap 1
            // and 3 columns give 200 - 4 - 1 - 12 - 2 = 181.
            owidth = i.Width - i.Padding * 2 - i.Gap - (ColumnCount * i.Padding) * 2 - (ColumnCount - 1) * i.Gap * 1;

            // Looks for the first Row whose children all have Columns of 1 or less. The loop stops
            // as soon as one is found, and that row's cells define the widths.
            if (TryGetFirstChild(ref i, ref Temp[1]))
            {
                do
                {
                    Temp[0] = Temp[1];
                    if (Temp[0].Kind == ElementKind.Row)
                    {
                        Fixed = Temp[0];
                        IsFixed = true;
                        if (TryGetFirstChild(ref Temp[0], ref Siblings[1]))
                        {
                            do
                            {
                                Siblings[0] = Siblings[1];
                                if (Siblings[0].Columns > 1)
                                {
                                    IsFixed = false;
                                    break;
                                    // not fixed
                                }
                            }
                            while (TryGetNextSibling(ref Siblings[0], ref Siblings[1]));
                        }
                    }
                }
                while (!IsFixed && TryGetNextSibling(ref Temp[0], ref Temp[1]));
            }
            if (IsFixed)
            {
                if (TryGetFirstChild(ref Fixed, ref Siblings[1]))
                {
                    do
                    {
                        Siblings[0] = Siblings[1];
                        if (Siblings[0].Kind == ElementKind.Cell)
                        {
                            // ColumnWidth below 1 is a fraction of owidth, above 1 is a pixel
                            // width, and exactly 1 marks an undefined column. An undefined column
                            // is stored as 1 and counted in NumFixed.
                            if (Siblings[0].ColumnWidth < 1f)
                            {
                                Width[Column] = Siblings[0].ColumnWidth * owidth;
                                TotalWidth += Width[Column];
                            }
                            else if (Siblings[0].ColumnWidth > 1f)
                            {
                                Width[Column] = Siblings[0].ColumnWidth;
                                TotalWidth += Width[Column];
                            }
                            else
                            {
                                Width[Column] = 1f;
                                NumFixed = (short)(NumFixed + 1);
                            }
                            Column = (short)(Column + 1);
                        }
                    }
                    while (TryGetNextSibling(ref Siblings[0], ref Siblings[1]));
                }
            }
            else
            {
                // With no single-span row, every column gets an equal share, so 3 columns of 181
                // give about 60.33 each.
                for (Column = 0; Column <= ColumnCount - 1; Column = (short)(Column + 1))
                {
                    Width[Column] = (float)(1d / ColumnCount * owidth);
                }
            }
            // set size for undefined columns
            for (Column = 0; Column <= ColumnCount - 1; Column = (short)(Column + 1))
            {
                if (Width[Column] == 1f)
                {
                    // Undefined columns share what is left equally. The remainder is rounded and
                    // then divided as an integer. For example, owidth 181 with columns 0.25, 40
                    // and 1 gives 45.25 + 40 = 85.25, and Math.Round(95.75) / 1 = 96.
                    Width[Column] = (long)Math.Round(owidth - TotalWidth) / NumFixed;
                }
            }
            TotalWidth = 0f;
            for (Column = 0; Column <= ColumnCount - 1; Column = (short)(Column + 1))
            {
                TotalWidth += Width[Column];
            }
            // If the columns need more than the node's width and the table has an explicit
            // TableWidth, the stored segment (not the local copy i) is widened to the rounded
            // total.
            if (TotalWidth > 1f & i.TableWidth > 1f & TotalWidth > i.Width)
            {
                segments[i.Index].Width = (int)Math.Round(TotalWidth);
                // enlarge width
            }
            else if (TotalWidth < i.Width)
            {
                // A narrower total is scaled to fill owidth in proportion. With 45.25, 40 and 96
                // (total 181.25) and owidth 181, each width is multiplied by 181 / 181.25.
                for (Column = 0; Column <= ColumnCount - 1; Column = (short)(Column + 1))
                {
                    Width[Column] = owidth * (Width[Column] / TotalWidth);
                }
            }
            // interpolate between childs
            if (TryGetFirstChild(ref i, ref Temp[1]))
            {
                do
                {
                    Temp[0] = Temp[1];
                    if (Temp[0].Kind == ElementKind.Row)
                    {
                        Column = 0;
                        if (TryGetFirstChild(ref Temp[0], ref Siblings[1]))
                        {
                            do
                            {
                                Siblings[0] = Siblings[1];
                                if (Siblings[0].Kind == ElementKind.Cell)
                                {
                                    Span = Siblings[0].Columns;
                                    // A cell spanning several columns also absorbs the padding and
                                    // gap between them. For example, Span 2, Padding 2 and Gap 1
                                    // start at 5 before the two column widths are added. Column
                                    // advances by the span, so the next cell starts after it.
                                    segments[Siblings[0].Index].ChildWidth = (short)((Span - 1) * (i.Padding * 2 + i.Gap));
                                    for (; Span > 0; Span = (short)(Span - 1))
                                    {
                                        segments[Siblings[0].Index].ChildWidth = (short)Math.Round(segments[Siblings[0].Index].ChildWidth + Width[Column]);
                                        Column = (short)(Column + 1);
                                    }
                                }
                            }
                            while (TryGetNextSibling(ref Siblings[0], ref Siblings[1]));
                        }
                    }
                }
                while (TryGetNextSibling(ref Temp[0], ref Temp[1]));
            }

        }
        /// <summary>
        /// Asks loadImageHandler for the background image of currentLink. The handler may set
        /// args.Image, and if no handler is attached or it sets no image, nothing is drawn.
        /// </summary>
        private void DrawTiledImage(ref Graphics Graphical, ref int Y)
        {
            short x, y;
            int ImageWidth, ImageHeight;
            Image image = null;
            // The handler is read once into a local, so the null check and the call use the same
            // delegate.
            LoadImageEventHandler LoadImageEvent = loadImageHandler;
            if (LoadImageEvent != null)
            {
                LoadImageEventArgs args = new LoadImageEventArgs(currentLink, image);
                LoadImageEvent(this, args);
                image = args.Image;
            }

            if (image != null)
            {
                ImageWidth = image.Width;
                ImageHeight = image.Height;
                // get image's information

                Rectangle rc = GetHtmlPictureBox().ClientRectangle;
                // Tiles cover the client area with one extra row, and both loops run to their
                // counts inclusive so partial tiles at the edges are filled.
                short yCount = (short)Math.Round(rc.Height / (double)ImageHeight + 1d);
                for (y = 0; y <= yCount; y = (short)(y + 1))
                {
                    Rectangle re = GetHtmlPictureBox().ClientRectangle;
                    short xCount = (short)Math.Round(re.Width / (double)ImageWidth);
                    for (x = 0; x <= xCount; x = (short)(x + 1))
                    {
                        // Rows are shifted up by Y modulo the image height so the pattern scrolls
                        // with the content. For example, ImageHeight 50 and Y 120 put the first
                        // row at -20.
                        DrawImage(Graphical, image, x * ImageWidth, y * ImageHeight - Y % ImageHeight, ImageWidth, ImageHeight);
                    }
                }
            }
        }
        /// <summary>
        /// The pen colour is always the current backColorValue, so a caller sets the colour with
        /// PushColor before drawing.
        /// </summary>
        private void DrawLine(Graphics Graphical, float x, float y, float x1, float y1)
        {
            Pen Pen = new Pen(backColorValue);
            try
            {
                Graphical.DrawLine(Pen, x, y, x1, y1);
            }
            finally
            {
                Pen.Dispose();
            }
        }
        /// <summary>
        /// Draws Text at (hitX, baseY) in the current colour, either through GDI with defaultFont
        /// or through GDI+.
        /// </summary>
        private void DrawText(Graphics Graphical, string Text)
        {
            if (!useGdiPlus)
            {
                // While the HDC is held, the Graphics object cannot be used for its own drawing,
                // so ReleaseHdc in the finally block must run before any later Graphics call.
                IntPtr DC = Graphical.GetHdc();
                IntPtr hFont = defaultFont.ToHfont();
                IntPtr oldFont = IntPtr.Zero;

                try
                {
                    oldFont = NativeMethods.SelectObject(DC, hFont);
                    NativeMethods.SetTextColor(DC, backColorValue);
                    // Mode 1 is the GDI TRANSPARENT background mode, which leaves the pixels
                    // behind the glyphs unpainted.
                    NativeMethods.SetBkMode(DC, 1);
                    NativeMethods.TextOut(DC, (int)Math.Round(hitX), (int)Math.Round(baseY), Text);
                }
                finally
                {
                    // The old font is selected back before the created HFONT is deleted, because a
                    // GDI font should not be deleted while it is still selected into a device
                    // context.
                    if (oldFont != IntPtr.Zero)
                    {
                        NativeMethods.SelectObject(DC, oldFont);
                    }
                    NativeMethods.SafeNativeMethods.DeleteObject(hFont);
                    Graphical.ReleaseHdc(DC);
                }
            }
            else
            {
                Brush Brush = new SolidBrush(backColorValue);
                try
                {
                    // GenericTypographic is used so the drawn text lines up with the widths that
                    // MeasureText computes on the GDI+ path.
                    Graphical.DrawString(Text, defaultFont, Brush, hitX, baseY, StringFormat.GenericTypographic);
                }
                finally
                {
                    Brush.Dispose();
                }
            }
        }
        /// <summary>
        /// Scales the image into the given width and height at (x, y).
        /// </summary>
        private static void DrawImage(Graphics Graphical, Image Image, float x, float y, float ImageWidth, float ImageHeight)
        {
            Graphical.DrawImage(Image, x, y, ImageWidth, ImageHeight);
        }
        /// <summary>
        /// Returns the pixel width of Text in defaultFont, using the same GDI or GDI+ choice as
        /// DrawText. On the GDI+ path, empty text returns 0.
        /// </summary>
        private float MeasureText(Graphics Graphical, string Text)
        {
            float @return = default;
            IntPtr DC;
            IntPtr hFont;
            IntPtr oldFont = IntPtr.Zero;
            CharacterRange[] cr;
            StringFormat sv;
            RectangleF R, rc1, rc2;
            Region[] txtRegions;
            SizeF infSize;
            Size ss;
            if (!useGdiPlus)
            {
                DC = Graphical.GetHdc();
                hFont = defaultFont.ToHfont();
                try
                {
                    oldFont = NativeMethods.SelectObject(DC, hFont);
                    NativeMethods.SetTextColor(DC, backColorValue);
                    NativeMethods.SetBkMode(DC, 1);
                    // On the GDI path the width is the extent GDI reports for the string with the
                    // font selected. The DC and font are restored and released in the same order
                    // as in DrawText.
                    ss = NativeMethods.GetTextExtentPoint32(DC, Text);
                    @return = ss.Width;
                    // width
                }
                finally
                {
                    if (oldFont != IntPtr.Zero)
                    {
                        NativeMethods.SelectObject(DC, oldFont);
                    }
                    NativeMethods.SafeNativeMethods.DeleteObject(hFont);
                    Graphical.ReleaseHdc(DC);
                }
            }
            else if (Text.Length > 0)
            {
                // Measures only the first and last characters and takes the span from the left of
                // the first to the right of the last. This leaves out any extra space outside the
                // glyphs. A one-character string measures that character alone.
                cr = new CharacterRange[2];
                cr[0] = new CharacterRange(0, 1);
                cr[1] = new CharacterRange(Text.Length - 1, 1);
                sv = (StringFormat)StringFormat.GenericTypographic.Clone();
                sv.SetMeasurableCharacterRanges(cr);
                infSize = Graphical.MeasureString(Text, defaultFont, new PointF(0f, 0f), sv);
                // The layout rectangle is made 100 pixels taller than the measured size so that
                // neither range falls outside it.
                R = new RectangleF(0f, 0f, infSize.Width, infSize.Height + 100f);
                txtRegions = Graphical.MeasureCharacterRanges(Text, defaultFont, R, sv);
                rc1 = txtRegions[0].GetBounds(Graphical);
                rc2 = txtRegions[1].GetBounds(Graphical);
                @return = rc2.Right - rc1.Left;
                // get the width
            }

            return @return;
        }
        /// <summary>
        /// Saves the current colour on colorStack before replacing it, so PopColor can return to
        /// it.
        /// </summary>
        private void PushColor(Color Color)
        {
            colorStack.Push(backColorValue);
            backColorValue = Color;
        }
        private void PopColor()
        {
            // A null entry resets the colour to default(Color) instead of being cast.
            object obj = colorStack.Pop();
            if (obj == null)
            {
                backColorValue = default(Color);
            }
            else
            {
                backColorValue = (Color)obj;
            }
        }


    }
}
