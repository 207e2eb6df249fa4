/*
 * Runs ParseTag on each node in order and, when anchors are enabled, records the index of every
 * anchor-start node in lineBreaks, counted by lineCount; both are reset first.
 */
namespace TalreLio.WinForms.Controls
{
    using System.Windows.Forms;

    public sealed partial class HyperLabel : UserControl
    {
        private void CollectMatchingIndexes()
        {
            lineBreaks = null;
            lineCount = 0;
            int start = 0;
            {
                short index;
                // With nodeCount zero, last is -1 and the loop is skipped, leaving lineBreaks
                // null.
                short last = checked((short) (nodeCount - 1));
                index = (short) start;
                while (index <= last)
                {
                    ParseTag(ref nodes[index]);
                    if (enableAnchors && (nodes[index].Mode == ItemState.AnchorStart))
                    {
                        // Grows the array by one slot, keeping earlier entries.
                        lineBreaks = (int[]) Microsoft.VisualBasic.CompilerServices.Utils.CopyArray(lineBreaks, new int[checked (lineCount + 1)]);
                        lineBreaks[lineCount] = index;
                        lineCount = checked((short) (lineCount + 1));
                    }
                    index = checked((short) unchecked(index + 1));
                }
            }
        }
    }
}
