/*
 * Parses each segment in order and, when hover tracking is on, records the indexes of segments
 * that parse as links, growing the index array by one per match.
 */
using System;
using Microsoft.VisualBasic;
using System.Windows.Forms;
using Instances;

namespace TalreLio.WinForms.Controls
{
    public sealed partial class HyperLabel : UserControl
    {
        private int segmentCount;

        private HtmlState[] segments;

        private bool trackHover;

        private int matchCount;

        private int[] matchIndexes;

        private void CollectMatches()
        {
            // Reset first so a rerun keeps no indexes from an earlier pass; with no links found,
            // matchIndexes stays null.
            matchIndexes = null;
            matchCount = 0;

            short j = 0;
            // With segmentCount 0, stop is -1 and the loop body never runs.
            short stop = checked((short)(segmentCount - 1));
            for (short i = j; i <= stop; i = checked((short)unchecked(i + 1)))
            {
                // Parsing happens before the type check, so Type reflects this pass.
                ParseTag(ref segments[i]);

                if (trackHover && segments[i].Type == ElementKind.Link)
                {
                    matchIndexes = (int[])ArrayTools.CopyArray((Array)matchIndexes, new int[checked(matchCount + 1)]);
                    matchIndexes[matchCount] = i;
                    matchCount = checked((short)(matchCount + 1));
                }
            }
        }
    }
}
