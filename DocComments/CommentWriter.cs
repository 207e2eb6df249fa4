using EnvDTE;
using TalreLio.GhostDoc;

namespace DocComments
{
    /// <summary>
    /// Puts the editor's selection back at an element once its comment is written (the
    /// generators' WriteCommentTo).
    /// </summary>
    internal static class CommentWriter
    {
        public static void SetActivePoint(TextSelection selection, bool commentDetection)
        {
            SetActivePoint(selection, commentDetection, null);
        }

        /// <summary>
        /// Moves the selection to the element's header when its start point is known; an element
        /// of the parsed model has none and the selection stays where it is. The comment written
        /// above the element keeps the rule's markers: the caret goes to its end marker ($(End)),
        /// and the markers are removed. Failures of the editor are ignored.
        /// </summary>
        public static void SetActivePoint(TextSelection selection, bool commentDetection, TextPoint start)
        {
            try
            {
                if (start != null)
                {
                    selection.MoveToPoint(start, false);
                }
                EditPoint line = selection.ActivePoint.CreateEditPoint();
                EditPoint caret = null;
                while (line.Line > 1)
                {
                    line.LineUp(1);
                    line.StartOfLine();
                    EditPoint end = line.CreateEditPoint();
                    end.EndOfLine();
                    string text = line.GetText(end);
                    if (!text.TrimStart().StartsWith("///") && !text.TrimStart().StartsWith("'''"))
                    {
                        break;
                    }
                    foreach (string marker in new[] { Rule.EndMarkerText, Rule.InnerEndMarkerText, Rule.TabMarkerText })
                    {
                        for (int at = text.IndexOf(marker); at >= 0; at = text.IndexOf(marker))
                        {
                            EditPoint point = line.CreateEditPoint();
                            point.CharRight(at);
                            point.Delete(marker.Length);
                            text = text.Remove(at, marker.Length);
                            if (marker == Rule.EndMarkerText && caret == null)
                            {
                                caret = point;
                            }
                        }
                    }
                }
                if (caret != null)
                {
                    selection.MoveToPoint(caret, false);
                }
            }
            catch
            {
            }
        }
    }
}
