/*
 * Shows the Windows Forms wait cursor for the span of a using block: reading Now saves the current
 * cursor and switches to the wait cursor, and disposing restores the saved one.
 */
namespace TalreLio.GhostDoc.Gui
{
    using System;
    using System.Windows.Forms;

    public sealed class WaitCursor : IDisposable
    {
        private Cursor cursor;

        private WaitCursor()
        {
            if (this.cursor != Cursors.WaitCursor)
            {
                this.cursor = Cursor.Current;
            }
            Cursor.Current = Cursors.WaitCursor;
        }

        /// <summary>
        /// Each read creates a new instance and changes the cursor, so the result must be disposed
        /// or the wait cursor stays.
        /// </summary>
        public static WaitCursor Now
        {
            get
            {
                return new WaitCursor();
            }
        }

        public void Dispose()
        {
            Cursor.Current = this.cursor;
            this.cursor = null;
        }
    }
}
