/*
 * Wraps a documentation maintenance item, its location and an editor text line marker, and reads
 * the marker's current span from the editor on every call instead of storing coordinates. Each
 * accessor and ContainsRange treats a missing marker as a span of all zeros.
 */
using Microsoft.VisualStudio.TextManager.Interop;
using TalreLio.GhostDoc.DocumentationMaintenance;

namespace DocumentationMaintenance
{
    internal class DocumentationMarkerInfo
    {
        public DocumentationMarkerInfo()
        {
        }

        /// <summary>
        /// Stores the three values as given, with no checks, so TextMarker may still be null here.
        /// </summary>
        public DocumentationMarkerInfo(DocumentationMaintenanceItem item, MaintenanceItemLocation location, IVsTextLineMarker textMarker)
        {
            Item = item;
            Location = location;
            TextMarker = textMarker;
        }

        public DocumentationMaintenanceItem Item { get; set; }

        public MaintenanceItemLocation Location { get; set; }

        public IVsTextLineMarker TextMarker { get; set; }

        /// <summary>
        /// Asks the marker for its span on each call, so the value follows the marker as the buffer
        /// changes. A result of 0 can mean either the first line or no marker.
        /// </summary>
        public int GetStartLine()
        {
            if(TextMarker != null)
            {
                // GetCurrentSpan writes into the first element, so a one-element array is enough.
                TextSpan[] spans = new TextSpan[1];
                int hr = TextMarker.GetCurrentSpan(spans);
                return spans[0].iStartLine;
            }
            return 0;
        }

        public int GetEndLine()
        {
            if(TextMarker != null)
            {
                TextSpan[] spans = new TextSpan[1];
                int hr = TextMarker.GetCurrentSpan(spans);
                return spans[0].iEndLine;
            }
            return 0;
        }

        public int GetStartIndex()
        {
            if(TextMarker != null)
            {
                TextSpan[] spans = new TextSpan[1];
                int hr = TextMarker.GetCurrentSpan(spans);
                return spans[0].iStartIndex;
            }
            return 0;
        }

        public int GetEndIndex()
        {
            if(TextMarker != null)
            {
                TextSpan[] spans = new TextSpan[1];
                int hr = TextMarker.GetCurrentSpan(spans);
                return spans[0].iEndIndex;
            }
            return 0;
        }

        public bool ContainsRange(int startLine, int startIndex, int endLine, int endIndex)
        {
            // Without a marker the span is all 0, as in the accessors above.
            TextSpan[] spans = new TextSpan[1];
            if(TextMarker != null)
            {
                int hr = TextMarker.GetCurrentSpan(spans);
            }
            bool startsInside = spans[0].iStartLine > startLine
                || (spans[0].iStartLine == startLine && spans[0].iStartIndex >= startIndex);
            bool endsInside = spans[0].iEndLine < endLine
                || (spans[0].iEndLine == endLine && spans[0].iEndIndex <= endIndex);
            return startsInside && endsInside;
        }
    }
}
