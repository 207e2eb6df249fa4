/*
 * Raised when an operation is refused because the source-control check-out failed. The constructor
 * that takes a file name builds its message with a shortened path, produced by the Windows shlwapi
 * function PathCompactPathEx. FullMessage repeats the same wording with the full, unshortened
 * name.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace TalreLio.Core.Services
{
	[Serializable]
	public sealed class SaveCanceledException : Exception
	{
		public SaveCanceledException() :
			base("Operation is not allowed because the source control " +
			     "check out failed.")
		{
		}

		public SaveCanceledException(string fileName) :
			base(string.Format("Operation is not allowed because the " +
			                   "source control check out failed for " +
			                   "\"{0}\" file.", GetCompactPath(fileName)))
		{
			// Only this constructor stores the name. After the other constructors, FileName and
			// the name inside FullMessage are null.
			_fileName = fileName;
		}
		
		public SaveCanceledException(string message, Exception ex) : base(message, ex)
		{
		}

		#region Source control check out cancellation operation
		private string _fileName;
		
		public string FileName
		{
			get { return _fileName; }
		}

		public string FullMessage
		{
			get
			{
				return string.Format("Operation is not allowed because the " +
				                     "source control check out failed for " +
				                     "\"{0}\" file.", _fileName);
			}
		}
		
		private static string GetCompactPath(string path)
		{
			// The limit is in characters. Longer paths are shortened with an ellipsis to fit.
			const int MAXPATH = 65;

			StringBuilder builder = new StringBuilder(260);
			// The returned flag is not checked; the text comes from whatever the builder holds.
			bool ok = PathCompactPathEx(builder, path, MAXPATH, 0);
			return builder.ToString();
		}

		[DllImport("shlwapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern bool PathCompactPathEx(StringBuilder pszOut,
		                                             string szPath,
		                                             int cchMax,
		                                             int dwFlags);
		#endregion
	}
}
