using System;
using System.Windows.Forms;

namespace TalreLio.GhostDoc.Gui
{
	/// <summary>
	/// This class represents the current cursor, which is an hourglass.  
	/// </summary>
	public sealed class WaitCursor : IDisposable
	{
		/// <summary>
		/// Records the current cursor for Dispose to restore, then shows the hourglass.
		/// </summary>
		private WaitCursor() 
		{
			if (this.previousCursor != Cursors.WaitCursor)
			{
				this.previousCursor = Cursor.Current;
			}

			Cursor.Current = Cursors.WaitCursor;
		}

		/// <summary>
		/// Changes the cursor to the wait cursor.
		/// </summary>
		public static WaitCursor Now
		{
			// Each read creates a new instance, so use it in a using block to get the cursor back.
			get
			{
				return new WaitCursor();
			}
		}

		#region IDisposable Members
		
		/// <summary>
		/// Restores the old cursor.
		/// </summary>
		public void Dispose()
		{
			Cursor.Current = this.previousCursor;
			this.previousCursor = null;
		}

		#endregion

		private Cursor previousCursor;
	}
}
