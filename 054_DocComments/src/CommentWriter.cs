using EnvDTE;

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
        /// of the parsed model has none and the selection stays where it is. Failures of the
        /// editor are ignored.
        /// </summary>
        public static void SetActivePoint(TextSelection selection, bool commentDetection, TextPoint start)
        {
            try
            {
                if (start != null)
                {
                    selection.MoveToPoint(start, false);
                }
            }
            catch
            {
            }
        }
    }
}
