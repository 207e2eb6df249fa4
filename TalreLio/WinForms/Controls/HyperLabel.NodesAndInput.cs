using System;
using System.Drawing;
using System.Windows.Forms;

namespace TalreLio.WinForms.Controls
{
    public sealed partial class HyperLabel : UserControl
    {
        public delegate void HyperlinkClickEventHandler(object sender, HyperlinkClickEventArgs e);

        public delegate void LoadImageEventHandler(object sender, LoadImageEventArgs e);

        /// <summary>
        /// Index of the link node under the mouse, or -1.
        /// </summary>
        private short currentLink = -1;

        /// <summary>
        /// Splits the markup into tag and text nodes: each "&lt;...&gt;" is one node, each run of text between tags another.
        /// </summary>
        private void SplitHtml()
        {
            nodes = new HierarchyNode[0];
            nodeCount = 0;
            int position = 0;
            while (position < html.Length)
            {
                int start = html.IndexOf('<', position);
                int end = start < 0 ? -1 : html.IndexOf('>', start);
                int next = start < 0 || end < 0 ? html.Length : start;
                if (next > position)
                {
                    AddNode(html.Substring(position, next - position));
                }
                if (next == html.Length)
                {
                    break;
                }
                AddNode(html.Substring(start, end - start + 1));
                position = end + 1;
            }
        }

        private void AddNode(string text)
        {
            nodes = (HierarchyNode[])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray(nodes, new HierarchyNode[checked(nodeCount + 1)]);
            nodes[nodeCount].TagStr = text;
            nodes[nodeCount].Index = checked((short)nodeCount);
            nodeCount = checked(nodeCount + 1);
        }

        /// <summary>
        /// Makes the nodes after <paramref name="index"/> children of <paramref name="parent"/> until the parent's end tag.
        /// Tables, rows and cells open a level; a row or cell closes at the next row or cell of its level or at the end
        /// of an enclosing level. Returns the number of children; <paramref name="index"/> is left on the last node taken.
        /// </summary>
        private short BuildChildren(ref short index, ref HierarchyNode parent)
        {
            short parentIndex = index;
            int level = index == 0 ? 0 : TableLevel(parent.Mode);
            short count = 0;
            parent.ChildIndices = new short[0];
            index = checked((short)(index + 1));
            while (index < nodeCount)
            {
                ItemState mode = nodes[index].Mode;
                if (level > 0 && mode == EndOf(parent.Mode))
                {
                    break;
                }
                if (level > 1 && ((IsTableEnd(mode) && -TableLevel(mode) < level) || (TableLevel(mode) >= 2 && TableLevel(mode) <= level)))
                {
                    index = checked((short)(index - 1));
                    break;
                }
                short child = index;
                nodes[child].Index = child;
                nodes[child].ParentIndex = parentIndex;
                nodes[child].IndexInParent = count;
                parent.ChildIndices = (short[])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray(parent.ChildIndices, new short[checked(count + 1)]);
                parent.ChildIndices[count] = child;
                count = checked((short)(count + 1));
                if (TableLevel(mode) > 0)
                {
                    nodes[child].ChildCount = BuildChildren(ref index, ref nodes[child]);
                }
                index = checked((short)(index + 1));
            }
            return count;
        }

        private static int TableLevel(ItemState mode)
        {
            switch (mode)
            {
                case ItemState.TableStart:
                    return 1;
                case ItemState.RowStart:
                    return 2;
                case ItemState.CellStart:
                    return 3;
                case ItemState.TableEnd:
                    return -1;
                case ItemState.RowEnd:
                    return -2;
                case ItemState.CellEnd:
                    return -3;
                default:
                    return 0;
            }
        }

        private static bool IsTableEnd(ItemState mode)
        {
            return TableLevel(mode) < 0;
        }

        private static ItemState EndOf(ItemState mode)
        {
            switch (mode)
            {
                case ItemState.TableStart:
                    return ItemState.TableEnd;
                case ItemState.RowStart:
                    return ItemState.RowEnd;
                default:
                    return ItemState.CellEnd;
            }
        }

        private void ClearCurrentLink()
        {
            currentLink = -1;
            GetToolTip().SetToolTip(GetHtmlPictureBox(), null);
        }

        /// <summary>
        /// True for six hexadecimal digits, as in "FF8000".
        /// </summary>
        private static bool IsHexColor(string colorName)
        {
            if (colorName == null || colorName.Length != 6)
            {
                return false;
            }
            foreach (char c in colorName)
            {
                if (!Uri.IsHexDigit(c))
                {
                    return false;
                }
            }
            return true;
        }

        private void SetDefaultFont(string fontName, float fontSize)
        {
            SetCurrentFont(new Font(fontName, fontSize));
        }

        private void SetFont(string fontName, float fontSize)
        {
            SetCurrentFont(new Font(string.IsNullOrEmpty(fontName) ? defaultFontName : fontName, fontSize, defaultFont.Style));
        }

        private void SetFontStyle(FontStyle style)
        {
            SetCurrentFont(new Font(defaultFont, style));
        }

        /// <summary>
        /// The font text is drawn in from now on; updateDepth follows its line height.
        /// </summary>
        private void SetCurrentFont(Font font)
        {
            defaultFont = font;
            updateDepth = font.Height;
        }

        /// <summary>
        /// Over a link the cursor becomes a hand and the tooltip shows the link's title, else its address.
        /// </summary>
        private void HandleMouseMove(object sender, MouseEventArgs e)
        {
            short found = -1;
            if (enableAnchors)
            {
                int offset = enableScroll ? checked(GetVScrollBar().Value * 10) : 0;
                for (int i = 0; i < lineCount; i++)
                {
                    int index = lineBreaks[i];
                    if (nodes[index].Left <= e.X && nodes[index].Right >= e.X && nodes[index].Top - offset <= e.Y && nodes[index].Bottom - offset >= e.Y && !string.IsNullOrEmpty(nodes[index].Href))
                    {
                        found = checked((short)index);
                        break;
                    }
                }
            }
            if (found == currentLink)
            {
                return;
            }
            currentLink = found;
            GetHtmlPictureBox().Cursor = found < 0 ? Cursors.Default : Cursors.Hand;
            if (enableTooltips)
            {
                GetToolTip().SetToolTip(GetHtmlPictureBox(), found < 0 ? null : (string.IsNullOrEmpty(nodes[found].LinkTitle) ? nodes[found].Href : nodes[found].LinkTitle));
            }
        }

        /// <summary>
        /// Arrow and page keys move the scroll bar when scrolling is on.
        /// </summary>
        private void HyperLabel_KeyDown(object sender, KeyEventArgs e)
        {
            if (!enableScroll)
            {
                return;
            }
            VScrollBar scrollBar = GetVScrollBar();
            int step;
            switch (e.KeyCode)
            {
                case Keys.Up:
                    step = -scrollBar.SmallChange;
                    break;
                case Keys.Down:
                    step = scrollBar.SmallChange;
                    break;
                case Keys.PageUp:
                    step = -scrollBar.LargeChange;
                    break;
                case Keys.PageDown:
                    step = scrollBar.LargeChange;
                    break;
                default:
                    return;
            }
            int last = Math.Max(scrollBar.Minimum, scrollBar.Maximum - scrollBar.LargeChange + 1);
            scrollBar.Value = Math.Min(last, Math.Max(scrollBar.Minimum, scrollBar.Value + step));
        }
    }
}
