/*
 * Event handling, painting, scrolling and tag helpers for the hyperlink label control. Content is
 * laid out by LayoutContent onto a hidden picture box, and PaintSurface copies that picture onto
 * the control's own surface. The vertical scroll bar counts in units of 10 pixels. RefreshPicture
 * sets the scroll bar's range from the bottom of the last segment. HandleMouseDown uses that same
 * scaling to turn a click into a hit on a link segment, then scrolls to a named anchor, raises the
 * hyperlink event, or opens a web or mail address.
 */
using System;
using Microsoft.VisualBasic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace TalreLio.WinForms.Controls
{
    public sealed partial class HyperLabel : UserControl
    {

        /// <summary>
        /// Builds the child controls through their setters before layout is resumed, so the getters
        /// used below return the new instances.
        /// </summary>
        [DebuggerStepThrough()]
        private void InitializeComponent()
        {
            components = new Container();
            SetVScrollBar(new VScrollBar());
            SetHtmlPictureBox(new PictureBox());
            SetToolTip(new ToolTip(components));
            SuspendLayout();
            GetVScrollBar().Location = new Point(192, 30);
            GetVScrollBar().Name = "VScrollBar";
            GetVScrollBar().Size = new Size(22, 74);
            GetVScrollBar().TabIndex = 1;
            GetHtmlPictureBox().Name = "HtmlPictureBox";
            GetHtmlPictureBox().Size = new Size(118, 100);
            GetHtmlPictureBox().TabIndex = 2;
            GetHtmlPictureBox().TabStop = false;
            Controls.AddRange(new Control[] { GetHtmlPictureBox(), GetVScrollBar() });
            Name = "HyperLabel";
            Size = new Size(290, 150);
            ResumeLayout(false);

        }

        /// <summary>
        /// Copies the picture box's client area onto the control with BitBlt, pixel for pixel from
        /// the top-left corner. Both device contexts are released before their Graphics objects are
        /// disposed.
        /// </summary>
        private void PaintSurface(object sender, PaintEventArgs e)
        {
            // Copy the picture box image onto the control
            Graphics graphics = CreateGraphics();
            Graphics bitMapGraphics = GetHtmlPictureBox().CreateGraphics();
            IntPtr targetHdc = graphics.GetHdc();
            IntPtr sourceHdc = bitMapGraphics.GetHdc();
            NativeMethods.BitBlt(targetHdc.ToInt32(), 0, 0, ClientRectangle.Width, ClientRectangle.Height, sourceHdc.ToInt32(), 0, 0, 0xCC0020);
            graphics.ReleaseHdc(targetHdc);
            bitMapGraphics.ReleaseHdc(sourceHdc);
            graphics.Dispose();
            bitMapGraphics.Dispose();
        }

        /// <summary>
        /// When scrolling is enabled, the bar sits 30 px from the right edge and ends 30 px above
        /// the bottom. At the default 290x150 size, with a bar 22 wide and 30 from the top, the
        /// bar's Left is 290-22-30=238 and its Height is 150-30-30=90, so the picture box becomes
        /// 238x90. The scroll position is reset because the visible height has changed.
        /// </summary>
        private void UpdateScrollLayout(object sender, EventArgs e)
        {
            GetHtmlPictureBox().Top = 0;
            GetHtmlPictureBox().Left = 0;
            if (enableScroll)
            {
                GetVScrollBar().Left = Width - GetVScrollBar().Width - 30;
                GetVScrollBar().Height = Height - GetVScrollBar().Top - 30;
                GetHtmlPictureBox().Width = GetVScrollBar().Left - GetHtmlPictureBox().Left;
                GetHtmlPictureBox().Height = GetVScrollBar().Height;
                GetVScrollBar().Value = 0;
            }
            else
            {
                GetHtmlPictureBox().Width = Width;
                GetHtmlPictureBox().Height = Height;
            }
        }

        /// <summary>
        /// Layout is skipped in the designer and when nothing has been parsed. Passing false keeps
        /// LayoutContent to painting on the event's Graphics.
        /// </summary>
        private void PaintContent(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            if (!DesignMode)
            {
                if (segmentCount > 0)
                {
                    bool scrollBarSize = false;
                    Graphics graphics = e.Graphics;
                    LayoutContent(ref scrollBarSize, ref graphics);
                }
            }
        }

        private void HandleMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            bool hasLink;
            short j;
            short k;
            float mouseX = e.X;
            float mouseY = e.Y;
            if (trackHover)
            {
                hasLink = false;
                // If matchCount is 0, the loop bound is -1 and no segment is tested.
                short i = Convert.ToInt16(matchCount - 1);
                short loopTo = i;
                for (j = 0; j <= loopTo; j++)
                {
                    // Segment coordinates are in content space, so the scroll value times 10 is
                    // subtracted to compare them with the click point. The first link whose box
                    // contains the point wins.
                    if (segments[matchIndexes[j]].xStart <= mouseX & segments[matchIndexes[j]].xEnd >= mouseX & (segments[matchIndexes[j]].yEnd - GetVScrollBar().Value * 10) >= mouseY & (segments[matchIndexes[j]].yStart - GetVScrollBar().Value * 10) <= mouseY)
                    {
                        hasLink = Strings.Len(segments[matchIndexes[j]].URL) > 0;
                        break;
                    }
                }
                // If no segment was hit, j ends past the last index, but hasLink is still false,
                // so it is never used as an index.
                if (hasLink)
                {
                    // A URL of the form "#name" is an in-page anchor, and it is followed only when
                    // scrolling is on. Otherwise it falls through to the web address check, which
                    // rejects it as a non-absolute URI.
                    if (enableScroll & Strings.InStr(Strings.Left(segments[matchIndexes[j]].URL, 1), "#", CompareMethod.Binary) == 1)
                    {
                        short loopTo1 = Convert.ToInt16(segments.GetUpperBound(0));
                        // The loop does not stop at the first match, so the last segment with that
                        // Name decides the scroll position.
                        for (k = 0; k <= loopTo1; k++)
                        {
                            if (Strings.StrComp(segments[k].Name, Strings.Mid(segments[matchIndexes[j]].URL, 2), CompareMethod.Binary) == 0)
                            {
                                // Scrolls to the anchor's top, but never past the highest
                                // reachable value, Maximum-LargeChange+1. For example, yStart 250
                                // gives 25; if the reachable maximum is 20, the value is set to
                                // 20.
                                if (segments[k].yStart / 10 <= GetVScrollBar().Maximum - GetVScrollBar().LargeChange + 1)
                                {
                                    GetVScrollBar().Value = Convert.ToInt32(segments[k].yStart / 10);
                                }
                                else
                                {
                                    GetVScrollBar().Value = GetVScrollBar().Maximum - GetVScrollBar().LargeChange + 1;
                                }
                            }
                        }
                    }
                    else
                    {
                        string u = segments[matchIndexes[j]].URL;
                        if (u != null && u.Length > 0)
                        {
                            // The "exec::" prefix is matched case-insensitively through LCase. A
                            // bare "exec::" with nothing after it is not raised and goes on to the
                            // web address check.
                            if (Strings.InStr(Strings.LCase(u), "exec::") == 1)
                            {
                                if (u.Length > Strings.Len("exec::"))
                                {
                                    // Copying the delegate to a local first means a handler
                                    // removed in the meantime cannot leave a null to be invoked.
                                    HyperlinkClickEventHandler handler = this.hyperlinkClickHandler;
                                    if (handler != null)
                                        handler(this, new HyperlinkClickEventArgs(u.Substring(Strings.Len("exec::"))));
                                    return;
                                }
                            }
                        }
                        try
                        {
                            if (IsWebAddress(u))
                            {
                                System.Diagnostics.Process.Start(u);
                            }
                        }
                        catch (Exception)
                        {
                            // Links that cannot be opened are ignored
                        }
                    }
                }
            }
        }

        private void HandleLoad(object sender, EventArgs e)
        {
        }

        private void HandleScroll(object sender, ScrollEventArgs e)
        {
        }

        /// <summary>
        /// Drops all parsed content so a new caption can be parsed. colorStack is emptied rather
        /// than set to null, so the same instance stays in use.
        /// </summary>
        private void ResetState()
        {
            caption = null;
            segmentCount = 0;
            segments = null;
            tagNames = null;
            linkNames = null;
            matchCount = 0;
            matchIndexes = null;
            currentLink = null;
            hitX = 0f;
            baseY = 0f;
            defaultFont = null;
            imageCount = 0;
            if (colorStack != null)
            {
                colorStack.Clear();
            }
        }

        public void RefreshPicture(bool paintOnly)
        {
            if (!DesignMode)
            {
                Cursor = Cursors.WaitCursor;
                short k;
                if (segmentCount > 0)
                {
                    var gfx = GetHtmlPictureBox().CreateGraphics();
                    gfx.PageUnit = GraphicsUnit.Pixel;
                    gfx.TextRenderingHint = TextRenderingHint.AntiAlias;
                    gfx.TextContrast = 12;
                    try
                    {
                        // LayoutContent receives true only when a full layout is requested rather
                        // than a repaint alone.
                        bool flag = !paintOnly;
                        LayoutContent(ref flag, ref gfx);
                    }
                    finally
                    {
                        gfx.Dispose();
                    }
                }
                if (enableScroll)
                {
                    if (segmentCount > 0)
                    {
                        // Maximum is chosen so that the highest reachable value,
                        // Maximum-LargeChange+1, equals (last yEnd + 20 - client height)/10.
                        GetVScrollBar().Maximum = (segments[segmentCount - 1].yEnd + 20 - ClientRectangle.Height) / 10 + GetVScrollBar().LargeChange - 1;
                    }
                    else
                    {
                        GetVScrollBar().Maximum = 0 + GetVScrollBar().LargeChange - 1;
                    }
                    k = Convert.ToInt16(ClientRectangle.Height / 10 >= 1 ? ClientRectangle.Height / 10 : 1);
                    // Moves Maximum by the change in LargeChange, so the reachable value stays the
                    // same when the page size becomes k. For example, with last yEnd 480, height
                    // 150 and LargeChange 10: Maximum=35+9=44, k=15, Maximum=44+15-10=49, and
                    // reachable=49-15+1=35.
                    GetVScrollBar().Maximum = GetVScrollBar().Maximum + k - GetVScrollBar().LargeChange;
                    GetVScrollBar().LargeChange = k;
                    // If the content fits, Maximum collapses so the reachable value is 0, and the
                    // bar stays visible but disabled.
                    if (GetVScrollBar().Maximum - GetVScrollBar().LargeChange + 1 > 0)
                    {
                        GetVScrollBar().Enabled = true;
                        GetVScrollBar().Value = 0;
                        GetVScrollBar().Enabled = true;
                    }
                    else
                    {
                        GetVScrollBar().Maximum = 0 + GetVScrollBar().LargeChange - 1;
                        GetVScrollBar().Value = 0;
                        GetVScrollBar().Enabled = false;
                    }
                    GetVScrollBar().Visible = true;
                }
                else
                {
                    GetVScrollBar().Visible = false;
                }
                // Invalidate followed by Update repaints synchronously before the wait cursor is
                // removed.
                this.Invalidate();
                this.Update();
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Only absolute http, https and mailto URIs are accepted before anything is handed to
        /// Process.Start.
        /// </summary>
        private static bool IsWebAddress(string address)
        {
            Uri uri;
            return Uri.TryCreate(address, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeMailto);
        }

        private static bool IsTagWrapped(ref string s)
        {
            // An empty string yields false, because InStr finds nothing in an empty first
            // character.
            bool wrapped = Strings.InStr(Strings.Left(s, 1), "<", CompareMethod.Binary) == 1 & Strings.InStr(Strings.Right(s, 1), ">", CompareMethod.Binary) == 1;
            return wrapped;
        }

        private static string GetTagValue(ref string s)
        {
            string attr;
            // InStr is 1-based and returns 0 when there is no space.
            short a = Convert.ToInt16(Strings.InStr(s, " ", Microsoft.VisualBasic.CompareMethod.Binary));
            string a1;
            if (a > 0)
            {
                // With a space, the name runs from after "<" to the space. In "<font color=red>",
                // the space is at 6, so Mid gives "font ", which is trimmed to "font".
                a1 = Strings.Mid(s, 2, a - 1);
            }
            else
            {
                // Without a space, the first and last characters are dropped, so "<B>" becomes "B"
                // and then "b".
                a1 = Strings.Mid(Strings.Trim(s), 2, Strings.Len(Strings.Trim(s)) - 2);
            }
            attr = Strings.LCase(Strings.Trim(a1));
            return attr;
        }
    }
}
