/*
 * Renders tag-based content into an inner picture box inside a user control, with an optional
 * vertical scroll bar that moves the content in steps of 10 pixels. RefreshPicture draws through
 * RenderContent, then sizes the scroll range from the bottom of the last node, and PaintPage
 * redraws the content when the control is painted. HandleLinkClick checks the click point against
 * the nodes listed in lineBreaks, shifted by the scroll offset. A matching link then scrolls to a
 * named anchor, raises the hyperlink event for "exec::" targets, or starts the target as a
 * process. Static helpers recognize tags, read tag names and attributes, and decode numeric
 * character references.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace TalreLio.WinForms.Controls
{
    public sealed partial class HyperLabel : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// GDI block transfer between two device contexts, used by DrawBackground.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern int BitBlt(IntPtr hDestDC, int x, int y, int nWidth, int nHeight, IntPtr hSrcDC, int xSrc, int ySrc, int dwRop);

        /// <summary>
        /// Copies the picture box's surface onto this control's surface over the full client area,
        /// starting at the top-left corner of both.
        /// </summary>
        private void DrawBackground(object sender, PaintEventArgs e)
        {
            System.Drawing.Graphics gr = CreateGraphics();

            System.Drawing.Graphics gr2 = GetHtmlPictureBox().CreateGraphics();

            System.IntPtr hdc = gr.GetHdc();

            System.IntPtr hdc2 = gr2.GetHdc();

            BitBlt(
                hdc,
                0,
                0,
                ClientRectangle.Width,
                ClientRectangle.Height,
                hdc2,
                0,
                0,
                13369376
                );
            // Both device contexts are released before their Graphics objects are disposed, since
            // a Graphics cannot be disposed while its HDC is still held.
            gr.ReleaseHdc(hdc);
            gr2.ReleaseHdc(hdc2);
            gr.Dispose();
            gr2.Dispose();
        }

        private void HandleResize(object sender, EventArgs e)
        {
            GetHtmlPictureBox().Left = 0;
            GetHtmlPictureBox().Top = 0;
            // With scrolling, the scroll bar sits 30 pixels in from the right edge and stops 30
            // pixels above the bottom. The picture box fills the width to the scroll bar's left,
            // and the position resets to the top.
            if (enableScroll)
            {
                GetVScrollBar().Left = checked(Width - GetVScrollBar().Width - 30);
                GetVScrollBar().Height = checked(Height - GetVScrollBar().Top - 30);
                GetHtmlPictureBox().Width = checked(GetVScrollBar().Left - GetHtmlPictureBox().Left);
                GetHtmlPictureBox().Height = GetVScrollBar().Height;
                GetVScrollBar().Value = 0;
            }
            else
            {
                GetHtmlPictureBox().Width = Width;
                GetHtmlPictureBox().Height = Height;
            }
        }

        private void PaintPage(object sender, PaintEventArgs e)
        {
            if (!DesignMode)
            {
                // Nothing is drawn until at least one node exists.
                if (nodeCount > 0)
                {
                    // Passes false as the render flag, the same value RefreshPicture passes when
                    // paintOnly is true.
                    bool render = false;
                    System.Drawing.Graphics gr = e.Graphics;
                    RenderContent(ref render, ref gr);
                }
            }
        }

        private void HandleLinkClick(object sender, MouseEventArgs e)
        {
            bool found = false;
            int index = 0;
            float x = e.X;
            float y = e.Y;
            if (enableAnchors)
            {
                // Only the nodes indexed by lineBreaks are tested. When lineCount is 0 the upper
                // bound is -1 and the loop does not run, so the click is ignored.
                short num = checked((short)(lineCount - 1));
                for (short i = 0; i <= num; i = checked((short)(i + 1)))
                {
                    index = lineBreaks[i];
                    // Node coordinates are in content pixels, so ten times the scroll value is
                    // subtracted from the vertical bounds to compare them with the click.
                    if (nodes[index].Left <= x & nodes[index].Right >= x & checked(nodes[index].Bottom - GetVScrollBar().Value * 10) >= y & checked(nodes[index].Top - GetVScrollBar().Value * 10) <= y)
                    {
                        // The first line hit ends the search, even if that node has no Href, in
                        // which case nothing happens.
                        found = Strings.Len(nodes[index].Href) > 0;
                        break;
                    }
                }
                if (found)
                {
                    // A leading "#" scrolls to the node whose Name equals the rest of the Href.
                    // This only happens while scrolling is enabled; otherwise the Href falls
                    // through to the branch below.
                    if (enableScroll && Operators.CompareString(Strings.Left(nodes[index].Href, 1), "#", false) == 0)
                    {
                        short num2 = checked((short)Information.UBound(nodes, 1));
                        // The search does not stop at the first match, so the last node with that
                        // Name decides the position.
                        for (short i = 0; i <= num2; i = checked((short)(i + 1)))
                        {
                            if (Operators.CompareString(nodes[i].Name, Strings.Mid(nodes[index].Href, 2), false) == 0)
                            {
                                // Clamps to the largest reachable value, Maximum - LargeChange +
                                // 1. With Maximum 99 and LargeChange 30 the limit is 70, so an
                                // anchor at Top 900 (value 90) scrolls to 70.
                                if (nodes[i].Top / 10 <= checked(GetVScrollBar().Maximum - GetVScrollBar().LargeChange + 1))
                                {
                                    GetVScrollBar().Value = nodes[i].Top / 10;
                                }
                                else
                                {
                                    GetVScrollBar().Value = checked(GetVScrollBar().Maximum - GetVScrollBar().LargeChange + 1);
                                }
                            }
                        }
                    }
                    else
                    {
                        string text = nodes[index].Href;
                        // "exec::" is matched case-insensitively and must be followed by at least
                        // one character. Only the part after the prefix is passed to subscribers.
                        if (text != null && text.Length > 0 && text.ToLower().StartsWith("exec::") && text.Length > "exec::".Length)
                        {
                            HyperlinkClickEventHandler handler = hyperlinkClickHandler;
                            if (handler != null)
                            {
                                handler(this, new HyperlinkClickEventArgs(text.Substring("exec::".Length)));
                            }
                        }
                        else
                        {
                            // Any other target is handed to Process.Start, and any exception it
                            // throws is swallowed.
                            try
                            {
                                Process.Start(text);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
        }

        private void HandleIdleTick(object sender, EventArgs e)
        {
        }

        private void HandleScroll(object sender, ScrollEventArgs e)
        {
        }

        public void RefreshPicture(bool paintOnly)
        {
            if (!DesignMode)
            {
                // The wait cursor stays up through drawing and scroll-range setup and is reset to
                // the default at the end.
                Cursor = Cursors.WaitCursor;
                if (nodeCount > 0)
                {
                    System.Drawing.Graphics gr = GetHtmlPictureBox().CreateGraphics();
                    gr.PageUnit = System.Drawing.GraphicsUnit.Pixel;
                    gr.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                    gr.TextContrast = 12;
                    try
                    {
                        // The render flag passed on is the inverse of paintOnly.
                        bool render = !paintOnly;
                        RenderContent(ref render, ref gr);
                    }
                    finally
                    {
                        gr.Dispose();
                    }
                }
                if (enableScroll)
                {
                    if (nodeCount > 0)
                    {
                        VScrollBar scrollBar = GetVScrollBar();
                        // 20 pixels of padding are added below the last node's bottom edge.
                        int contentHeight = checked(nodes[nodeCount - 1].Bottom + 20);
                        // The range is set in two passes because LargeChange changes below.
                        // Example: content 1000, client height 300, old LargeChange 10 gives
                        // (1000-300)/10+10-1 = 79.
                        scrollBar.Maximum = checked(checked(contentHeight - ClientRectangle.Height) / 10 + GetVScrollBar().LargeChange - 1);
                    }
                    else
                    {
                        GetVScrollBar().Maximum = checked(0 + GetVScrollBar().LargeChange - 1);
                    }
                    // The new page size is the client height in 10-pixel steps, at least 1.
                    // Continuing the example: 30, so Maximum = 79+30-10 = 99, the highest value is
                    // 99-30+1 = 70, and the view moves at most 700 pixels.
                    bool fits = ClientRectangle.Height / 10 >= 1;
                    short num = Conversions.ToShort(Interaction.IIf(fits, ClientRectangle.Height / 10, 1));
                    GetVScrollBar().Maximum = checked(checked(GetVScrollBar().Maximum + num) - GetVScrollBar().LargeChange);
                    GetVScrollBar().LargeChange = num;
                    // When the content fits, the highest reachable value is not positive. The
                    // range then collapses to one page and the bar is disabled but kept visible.
                    if (checked(GetVScrollBar().Maximum - GetVScrollBar().LargeChange + 1) > 0)
                    {
                        GetVScrollBar().Enabled = true;
                        GetVScrollBar().Value = 0;
                        GetVScrollBar().Enabled = true;
                    }
                    else
                    {
                        GetVScrollBar().Maximum = checked(0 + GetVScrollBar().LargeChange - 1);
                        GetVScrollBar().Value = 0;
                        GetVScrollBar().Enabled = false;
                    }
                    GetVScrollBar().Visible = true;
                }
                else
                {
                    GetVScrollBar().Visible = false;
                }
                Invalidate();
                Update();
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// True when the first character is "&lt;" and the last is "&gt;"; both comparisons are
        /// always evaluated.
        /// </summary>
        private static bool IsTag(ref string atag)
        {
            return Operators.CompareString(Strings.Left(atag, 1), "<", false) == 0 & Operators.CompareString(Strings.Right(atag, 1), ">", false) == 0;
        }

        /// <summary>
        /// Takes the text from after the opening character up to the first space, or else the
        /// trimmed text without its first and last characters. Either way the result is uppercased,
        /// so "&lt;a href=x&gt;" gives "A" and "&lt;br&gt;" gives "BR".
        /// </summary>
        private static string GetTagName(ref string value)
        {
            short num = checked((short)Strings.InStr(value, " ", CompareMethod.Binary));
            string text;
            if (num > 0)
            {
                text = Strings.Mid(value, 2, checked(num - 1));
            }
            else
            {
                text = Strings.Mid(Strings.Trim(value), 2, checked(Strings.Len(Strings.Trim(value)) - 2));
            }
            return Strings.UCase(Strings.Trim(text));
        }

        /// <summary>
        /// Fills imageSources with attribute names and tagAttributeValues with their values, using
        /// 1-based positions, and returns the pair count. Both arrays are set to null first, so a
        /// tag without attributes leaves them null and returns 0.
        /// </summary>
        public short ExtractTagAttributes(ref string tag)
        {
            imageSources = null;
            tagAttributeValues = null;

            short count = 0;
            
            short num = checked((short)Strings.InStr(tag, " ", CompareMethod.Binary));
            if (num > 0)
            {
                // Each pass handles one name=value pair. The name runs from the current position
                // to the next "=", and is trimmed, uppercased and stripped of tabs. For <A
                // HREF="x.htm" NAME=top> the first pass gives HREF.
                while (Strings.InStr(num, tag, "=", CompareMethod.Binary) > 0)
                {
                    short num2 = checked((short)Strings.InStr(checked(num + 1), tag, "=", CompareMethod.Binary));
                    
                    // CopyArray grows each array by one slot and keeps the earlier entries.
                    imageSources = (string[])Utils.CopyArray(imageSources, new string[checked(count + 1)]);
                    imageSources[count] = Strings.Replace(Strings.Trim(Strings.UCase(Strings.Mid(tag, num, checked((short)unchecked(num2 - num))))), "\t", "", 1, -1, CompareMethod.Binary);
                    
                    // A value that opens with a quote or apostrophe ends at the matching
                    // character, otherwise at the next space, or at the last character of the tag
                    // when none follows. That last case keeps the ">" out, so NAME=top gives
                    // "top".
                    string text = " ";
                    num = checked((short)(num2 + 1));
                    while (Operators.CompareString(Strings.Mid(tag, num, 1), " ", false) == 0)
                    {
                        num = checked((short)(num + 1));
                    }
                    if (Operators.CompareString(Strings.Mid(tag, num, 1), "'", false) == 0 | Operators.CompareString(Strings.Mid(tag, num, 1), "\"", false) == 0 | Operators.CompareString(Strings.Mid(tag, num, 1), " ", false) == 0)
                    {
                        text = Strings.Mid(tag, num, 1);
                    }
                    if (Strings.InStr(checked(num + 1), tag, text, CompareMethod.Binary) > 0)
                    {
                        num2 = checked((short)Strings.InStr(checked(num + 1), tag, text, CompareMethod.Binary));
                    }
                    else
                    {
                        num2 = checked((short)Strings.Len(tag));
                    }
                    tagAttributeValues = (string[])Utils.CopyArray(tagAttributeValues, new string[checked(count + 1)]);
                    
                    tagAttributeValues[count] = Strings.Trim(Strings.Mid(tag, num, checked((short)unchecked(num2 - num))));
                    // The opening delimiter is part of the extracted text, so it is removed here;
                    // "\"x.htm" becomes "x.htm".
                    if (Operators.CompareString(Strings.Left(tagAttributeValues[count], 1), text, false) == 0)
                    {
                        tagAttributeValues[count] = Strings.Mid(tagAttributeValues[count], 2);
                    }
                    num = checked((short)(num2 + 1));
                    count = checked((short)(count + 1));
                }
            }
            return count;
        }

        private void ApplyFont()
        {
            SetDefaultFont(defaultFontName, defaultFontSize);
            // The text color comes from the OLE color value held in contentWidth.
            SetTextColor(ColorTranslator.FromOle(contentWidth));
        }

        private static string DecodeEntities(string value)
        {
			string text = string.Empty;
			// Text without "&#" is not scanned and only gets its whitespace normalized.
			if (Strings.InStr(value, "&#", CompareMethod.Binary) > 0)
			{
				short value2 = 1;
				while (value2 <= Strings.Len(value))
				{
					// A reference is decoded only if a ";" appears somewhere after it. The decimal
					// digits are read, the code is kept if it fits in four hex digits, and one
					// more character is then skipped as the terminator. For example, "&#65;" gives
					// "A".
					if (Operators.CompareString(Strings.Mid(value, value2, 2), "&#", false) == 0 & Strings.InStr(value2, value, ";", CompareMethod.Binary) > 0)
					{
						value2 = checked((short)(value2 + 2));
						int num2 = 0;
						while (Information.IsNumeric(Strings.Mid(value, value2, 1)))
						{
							num2 = checked(num2 * 10 + Conversions.ToShort(Strings.Mid(value, value2, 1)));
							value2 = checked((short)(value2 + 1));
						}
						if (Strings.Len(Conversion.Hex(num2)) <= 4)
						{
							text = text + Conversions.ToString(Strings.ChrW(num2));
						}
						value2 = checked((short)(value2 + 1));
					}
					else
					{
						text = text + Strings.Mid(value, value2, 1);
						value2 = checked((short)(value2 + 1));
					}
				}
			}
			else
			{
				text = value;
			}
			// CRLF, LF and tab each become a single space, with CRLF replaced first so that it
			// yields one space rather than two.
			return Strings.Replace(Strings.Replace(Strings.Replace(text, "\r\n", " ", 1, -1, CompareMethod.Binary), "\n", " ", 1, -1, CompareMethod.Binary), "\t", " ", 1, -1, CompareMethod.Binary);
		}
    }
}
