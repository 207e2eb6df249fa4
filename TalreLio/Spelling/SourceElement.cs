namespace TalreLio.Spelling
{
	/// <summary>
	/// A source element with a start and end position, based on line and column
	/// </summary>
	public class SourceElement
	{
		SourcePosition startPosition;
		SourcePosition endPosition;


		/// <summary>
		/// An SourceElement with a start and end position
		/// </summary>
		public SourceElement (SourcePosition start, SourcePosition end)
		{
			// Positions are stored as given with no null check, so OnSpan and OffsetLine depend on
			// both being set.
			startPosition = start;
			endPosition = end;			
		}


		/// <summary>
		/// A SourcePosition of the start of this element.
		/// </summary>
		public SourcePosition StartPosition { get { return startPosition; } }
		
		
		/// <summary>
		/// A SourcePosition of the end of this element.
		/// </summary>
		public SourcePosition EndPosition { get { return endPosition; } }


		/// <summary>
		/// SourceSpan, starting and ending with this element.
		/// </summary>
		public TextSpan OnSpan 
		{ 
			get 
			{
				// A new TextSpan is built on every read from the current positions.
				return new TextSpan (StartPosition, EndPosition);
			}
		}


		/// <summary>
		/// Shift source element lines by offset
		/// </summary>
		/// <param name="offset">How far to shift (use negative values to go up)</param>
		public virtual void OffsetLine(int offset)
		{
			// Both ends move by the same offset, so the element keeps its line count.
			StartPosition.OffsetLine(offset);
			EndPosition.OffsetLine(offset);
		}
	}
}
