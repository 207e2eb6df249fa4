/*
 * Draws a flat WinForms button as a tab. Each paint clears to the theme's normal background, draws
 * a tab outline whose fill, border and shadow colors depend on Active, draws the text, and adds a
 * dotted focus outline while the control holds focus. All geometry comes from the current Width
 * and Height, so any size change needs a repaint.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using TalreLio.GhostDoc.Gui.Renderers;

namespace TalreLio.GhostDoc.Gui
{
    public sealed class TabStripTab : Button
    {
        bool active;
        readonly Color backgroundEnd = UxTheme.BorderActive;
        readonly Color backgroundStartActive = UxTheme.BackgroundStartActive;
        readonly Color borderActive = UxTheme.BorderActive;

        // colors
        readonly Color borderNormal = UxTheme.BorderActive;
        readonly Color fontActive = UxTheme.FontActive;
        readonly Color fontNormal = UxTheme.BackgroundStartActive;
        int index;
        bool showFocus;
        readonly Color shadowEnd = UxTheme.ShadowEndActive;
        readonly Color shadowEndActive = UxTheme.ShadowEndActive;

        public TabStripTab()
        {
            FlatStyle = FlatStyle.Flat;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // The tab outline is computed from the current size, so without this a resized tab
            // would keep its old drawing.
            Invalidate();
        }

        [DefaultValue(false)]
        public bool Active
        {
            get { return active; }

            set
            {
                // Setting the same value again causes no repaint.
                if (active == value)
                    return;

                active = value;
                Invalidate(true);
            }
        }

        [DefaultValue(0)]
        public int Index
        {
            get { return index; }
            set { index = value; }
        }

        void RenderTabBorder(Graphics graphics, Color background,
            Color border, Color shadow)
        {
            // Inactive tabs are drawn one pixel lower so the active tab looks raised: its top edge
            // sits at y=0 instead of y=1.
            int offset = active ? 0 : 1;

            // Fill shape with 2-pixel chamfered top corners, e.g. Width 80 and Height 24 when
            // active gives (1,23),(1,3),(3,1),(75,1),(77,3),(77,24).
            var back = new[]
                {
                    new Point(1, Height - 1), new Point(1, 3 + offset),
                    new Point(3, 1 + offset),
                    new Point(Width - 5, 1 + offset), new Point(Width - 3, 3 + offset),
                    new Point(Width - 3, Height)
                };
            using (Brush brush = new SolidBrush(background))
            {
                graphics.FillPolygon(brush, back);
            }

            // Only the left and top edges get the border color; the right side is drawn by the
            // shadow polyline below.
            var borders = new[]
                {
                    new Point(0, Height - 1), new Point(0, 3 + offset),
                    new Point(3, offset),
                    new Point(Width - 6, offset)
                };
            using (var pen = new Pen(border))
            {
                graphics.DrawLines(pen, borders);
                // Short bottom segment right of the tab, from Width-3 to Width-1 on the last row.
                graphics.DrawLine(pen, new Point(Width - 3, Height - 1),
                    new Point(Width - 1, Height - 1));
            }

            // Shadow follows the right chamfer and right edge, stopping two pixels above the
            // bottom.
            var shadows = new[]
                {
                    new Point(Width - 5, 1 + offset), new Point(Width - 3, 3 + offset),
                    new Point(Width - 3, Height - 2)
                };
            using (var pen = new Pen(shadow))
            {
                graphics.DrawLines(pen, shadows);
            }
        }

        void RenderTabText(Graphics graphics, Color text)
        {
            // Spare vertical space; half of it becomes the top offset to center one line, e.g.
            // Height 24 and font height 13 give 11, and integer division makes top 5.
            int height = Height - Font.Height;

            FontStyle fontStyle = Font.Style;
            using (Font font = new Font(Font, fontStyle))
            using (Brush brush = new SolidBrush(text))
            {
                // NoWrap with ellipsis trimming keeps the label on one line, and HotkeyPrefix.Show
                // underlines mnemonic characters marked with an ampersand.
                var formatFlags = new StringFormat(StringFormatFlags.FitBlackBox
                    | StringFormatFlags.NoWrap);
                const StringTrimming trimming = StringTrimming.EllipsisCharacter;
                formatFlags.Trimming = trimming;
                formatFlags.HotkeyPrefix = HotkeyPrefix.Show;

                const float left = 4;
                float top = height / 2;
                // Leaves 4 pixels on the left and 2 on the right of the text.
                float width = Width - 6;
                float usedHeight = Height - height;
                RectangleF usedBounds = new RectangleF(left, top,
                    width, usedHeight);
                graphics.DrawString(Text, font, brush, usedBounds, formatFlags);
            }
        }

        void RenderTabFocus(Graphics graphics)
        {
            using (var pen = new Pen(active ? UxTheme.FontActive : UxTheme.BackgroundNormal))
            {
                pen.DashStyle = DashStyle.Dot;

                int width = Width - 9;
                int height = Height - 10;
                // At very small sizes the inset rectangle has zero or negative size, e.g. Width 9
                // gives width 0, so nothing is drawn.
                if (width > 0 && height > 0)
                {
                    RoundedRectangle.Draw(
                        graphics, pen, 3, 5, width, height);
                }
            }
        }

        /// <summary>
        /// Replaces the button's default background with the theme color over the whole client
        /// area.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            using (Brush brush = new SolidBrush(UxTheme.BackgroundNormal))
            {
                pevent.Graphics.FillRectangle(brush, 0, 0, Width, Height);
            }
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            // base.OnPaint is not called, so the button's own rendering is fully replaced by the
            // steps below.
            using (Brush brush = new SolidBrush(UxTheme.BackgroundNormal))
            {
                pevent.Graphics.FillRectangle(brush, 0, 0, Width, Height);
            }

            if (active)
            {
                RenderTabBorder(pevent.Graphics,
                    backgroundStartActive, borderActive, shadowEndActive);
            }
            else
            {
                RenderTabBorder(pevent.Graphics,
                    backgroundEnd, borderNormal, shadowEnd);
            }

            Color color = active ? fontActive : fontNormal;
            RenderTabText(pevent.Graphics, color);

            if (showFocus)
            {
                RenderTabFocus(pevent.Graphics);
            }
        }

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            // Read by the next OnPaint to decide whether to draw the dotted focus outline.
            showFocus = true;
        }

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            showFocus = false;
        }
    }
}
