/*
 * Pairs a spelling word and its word element with an editor line marker, and reads positions from
 * that marker. Each position getter asks the marker for its current span at the moment of the
 * call, so the results follow edits made since the marker was created. IsWithinSpan compares that
 * live span against a range the caller gives, ordering by line first and then by index within the
 * line.
 */
using TalreLio.Core.ExceptionHandling;
using TalreLio.Spelling;
using TalreLio.Spelling.Parsers;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.Core.Services;

using Word = TalreLio.Spelling.Word;
using TextSpan = Microsoft.VisualStudio.TextManager.Interop.TextSpan;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text.Tagging;
using Microsoft.VisualStudio.Text.Outlining;

using Ionic.Zip;
using Microsoft.VisualStudio.Text;

namespace DocumentationMaintenance
{
	/// <summary>
	/// Ties a misspelled word and its element to an editor line marker that tracks its current
	/// position.
	/// </summary>
	internal class AdornmentEntry
	{
		private Word word;

		private WordElement wordElement;

		private IVsTextLineMarker textMarker;

		/// <summary>
		/// Leaves all three parts null, so the four position getters return 0 until TextMarker is
		/// set.
		/// </summary>
		public AdornmentEntry()
		{

		}

		public AdornmentEntry(Word word, WordElement element, IVsTextLineMarker marker)
		{
			this.Word = word;
			this.WordElement = element;
			TextMarker = marker;
		}

		public Word Word
		{
			get { return word; }
			set { word = value; }
		}
		public WordElement WordElement
		{
			get { return wordElement; }
			set { wordElement = value; }
		}
		public IVsTextLineMarker TextMarker
		{
			get { return textMarker; }
			set { textMarker = value; }
		}
		public int GetStartLine()
		{
			if (TextMarker != null)
			{
				// GetCurrentSpan reports the marker's span as it is now, after any edits.
				TextSpan[] t = new TextSpan[1];
				int result = TextMarker.GetCurrentSpan(t);
				return t[0].iStartLine;
			}
			// Returns 0 when there is no marker.
			return 0;
		}

		public int GetEndLine()
		{
			if (TextMarker != null)
			{
				TextSpan[] t = new TextSpan[1];
				int result = TextMarker.GetCurrentSpan(t);
				return t[0].iEndLine;
			}
			return 0;
		}

		public int GetStartIndex()
		{
			if (TextMarker != null)
			{
				TextSpan[] t = new TextSpan[1];
				int result = TextMarker.GetCurrentSpan(t);
				return t[0].iStartIndex;
			}
			return 0;
		}

		public int GetEndIndex()
		{
			if (TextMarker != null)
			{
				TextSpan[] t = new TextSpan[1];
				int result = TextMarker.GetCurrentSpan(t);
				return t[0].iEndIndex;
			}
			return 0;
		}
		public bool IsWithinSpan(int startLine, int startIndex,
			int endLine, int endIndex)
		{
			TextSpan[] t = new TextSpan[1];
			int result = TextMarker.GetCurrentSpan(t);

			if ((t[0].iStartLine > startLine || (t[0].iStartLine == startLine && t[0].iStartIndex >= startIndex)) &&
				(t[0].iEndLine < endLine || (t[0].iEndLine == endLine && t[0].iEndIndex <= endIndex)))
			{
				return true;
			}
			return false;
		}
	}
}
