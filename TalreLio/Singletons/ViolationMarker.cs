/*
 * Pairs a rule violation and its location with an editor text-line marker. Line and column
 * positions are read from the marker's current span on each call rather than stored at
 * construction. When there is no marker, the position getters return 0.
 */
using Microsoft.VisualStudio.TextManager.Interop;
using TalreLio.CodeItRight.Sdk.Core.Rules;

namespace Singletons
{
	internal sealed class ViolationMarker
	{
		public ViolationMarker() { }

		/// <summary>
		/// Reads and keeps the marker type once, so textMarker must be non-null here.
		/// </summary>
		public ViolationMarker(IRule violation, ViolationLocation location, IVsTextLineMarker textMarker)
		{
			this.Violation = violation;
			this.Location = location;
			this.TextMarker = textMarker;
			int markerType;
			textMarker.GetType(out markerType);
			this.MarkerType = markerType;
		}

		public IRule Violation { get; set; }

		public ViolationLocation Location { get; set; }

		public IVsTextLineMarker TextMarker { get; set; }

		public int GetStartLine()
		{
			if (this.TextMarker != null)
			{
				// The interop call fills a caller-supplied array, so a one-element array receives
				// the single span.
				TextSpan[] ts = new TextSpan[1];
				this.TextMarker.GetCurrentSpan(ts);
				return ts[0].iStartLine;
			}
			// 0 is also a valid first line, so this result alone doesn't show that there is no
			// marker.
			return 0;
		}

		public int GetEndLine()
		{
			if (this.TextMarker != null)
			{
				TextSpan[] ts = new TextSpan[1];
				this.TextMarker.GetCurrentSpan(ts);
				return ts[0].iEndLine;
			}
			return 0;
		}

		public int GetStartIndex()
		{
			if (this.TextMarker != null)
			{
				TextSpan[] ts = new TextSpan[1];
				this.TextMarker.GetCurrentSpan(ts);
				return ts[0].iStartIndex;
			}
			return 0;
		}

		public int GetEndIndex()
		{
			if (this.TextMarker != null)
			{
				TextSpan[] ts = new TextSpan[1];
				this.TextMarker.GetCurrentSpan(ts);
				return ts[0].iEndIndex;
			}
			return 0;
		}

		public int MarkerType { get; set; }

		public bool ContainsSpan(int startLine, int startColumn, int endLine, int endColumn)
		{
			// get the marker position
			var ts = new TextSpan[1];
			this.TextMarker.GetCurrentSpan(ts);

			// Both ends are inclusive: equal lines with equal columns still count as contained.
			if (ts[0].iStartLine < startLine || (ts[0].iStartLine == startLine && ts[0].iStartIndex <= startColumn))
			{

				if (ts[0].iEndLine > endLine || (ts[0].iEndLine == endLine && ts[0].iEndIndex >= endColumn))
				{
					return true;
				}
			}
			return false;
		}
	}
}
