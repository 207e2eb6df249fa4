/*
 * Adds extra space beneath each editor line whose line number appears in the marker id list of the
 * documentation adornment. The editor calls GetLineTransform for each line it formats. A matching
 * line gets its existing transform with 8 more units of bottom space; any other line keeps its
 * transform unchanged. Any exception is logged, and the unchanged transform is returned.
 */
using System;
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Formatting;
using Microsoft.VisualStudio.Text.Outlining;
using Microsoft.VisualStudio.Utilities;
using TalreLio.Core.ExceptionHandling;

namespace DocumentationMaintenance
{
    class CodeLineTransformSource : ILineTransformSource
    {
        private IWpfTextView view;
        /// <summary>
        /// Per-buffer adornment whose marker id list decides which lines get the extra space.
        /// </summary>
        private DocumentationAdornment gdEditor;

        public CodeLineTransformSource(IWpfTextView view, DocumentationAdornment gdEditor)
        {
            this.view = view;
            this.gdEditor = gdEditor;
        }

        LineTransform ILineTransformSource.GetLineTransform(ITextViewLine line, double yPosition,
            ViewRelativePosition placement)
        {
            // Set before the try block so that a failure still returns the line's own transform.
            LineTransform lt = line.LineTransform;
            try
            {
                bool ncr = false;
                int spLn;
                if (this.gdEditor.GetMarkerIds().Count > 0)
                {
                    var ss = line.Snapshot;
                    var sp = line.Start;
                    // Turns the view line's start position into the snapshot's zero-based line
                    // number, which is then looked up among the marker ids.
                    spLn = ss.GetLineFromPosition(sp.Position).LineNumber;

                    if (this.gdEditor.GetMarkerIds().IndexOf(spLn) >= 0)
                        ncr = true;
                }

                if (ncr)
                {
                    var lTransform = line.LineTransform;
                    // Example: a bottom space of 2 becomes 10, while the top space and vertical
                    // scale stay as they were.
                    lt = new LineTransform(
                        lTransform.TopSpace,
                        lTransform.BottomSpace + 8,
                        lTransform.VerticalScale);
                }
                else
                {
                    lt = line.LineTransform;
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("GetLineTransform: ", ex);
            }

            return lt;
        }
    }
}
