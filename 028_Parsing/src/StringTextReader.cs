using System;
using TalreLio.CodeObjectModel.Reflection;

namespace Parsing
{
	/// <summary>
	/// Reader that get chars from string
	/// </summary>
	internal sealed class StringTextReader
		: IReader
	{
		/// <summary>
		/// A null text throws a NullReferenceException when its Length is read. The string is kept
		/// as given.
		/// </summary>
		public StringTextReader(string text)
		{
			this.text = text;
			length = text.Length;
		}

		/// <summary>
		/// Gets and sets current pointer
		/// </summary>
		public int Offset
		{
			get
			{
				return position;
			}
			set
			{
				position = value;
			}
		}

		/// <summary>
		/// Gets length
		/// </summary>
		public int Length
		{
			get
			{
				return length;
			}
		}

		/// <summary>
		/// Gets char at current pointer and increments it
		/// </summary>
		public char GetNext()
		{
			if (Eos())
			{
				throw new ParserException("error: next char is over end of string");
			}
			return text[position++];
		}

		/// <summary>
		/// Updates character index
		/// </summary>
		public void UpdateLeftEndOfRegion(IRegion region, int curLine, int curCol)
		{
			if (null != region)
			{
				// Same backward scan as FileTextReader: skips trailing whitespace before the char
				// just consumed and lowers EndLine once per '\n'.
				scanIndex = position - 2;
				region.EndColumn = 0;
				region.EndLine = curLine;

				while (!Bos()
					&& (text[scanIndex] == '\t'
					|| text[scanIndex] == '\n'
					|| text[scanIndex] == '\r'
					|| text[scanIndex] == ' '))
				{
					if (('\n' == text[scanIndex]))
					{
						region.EndLine--;
					}

					scanIndex--;
				}

				// EndOffset is one past the last non-whitespace char; the column is then counted
				// back to the previous '\n'.
				region.EndOffset = ++scanIndex;
				region.EndColumn = 0;

				while (!Bos() && '\n' != text[scanIndex--])
				{
					region.EndColumn++;
				}

				// The count is reduced by 2 only when it is above 2.
				if (region.EndColumn > 2)
				{
					region.EndColumn -= 2;
				}
			}
		}

		/// <summary>
		/// Checks whether letters before given index exist in current line
		/// </summary>
		public bool IsLettersBeforeExists(int offset)
		{
			// Writes the shared scanIndex; the scan stops at the line start or the text start.
			scanIndex = offset - 1;

			while (!Bos() && 
				text[scanIndex] != '\n' && 
				text[scanIndex] != '\r')
			{
				if (false == char.IsWhiteSpace(text[scanIndex]))
				{
					return true;
				}

				scanIndex--;
			}

			return false;
		}

		/// <summary>
		/// Gets char at prev position and don't change it
		/// </summary>
		public char PeekPrev(int index)
		{
			// index 1 returns the char just consumed by GetNext().
			if (position - index >= 0)
			{
				return text[position - index];
			}
			else
			{
				throw new ParserException("error: next char is over end of string");
			}
		}

		/// <summary>
		/// Gets char at current position and don't change it
		/// </summary>
		public char Peek()
		{
			if (Eos())
			{
				throw new ParserException("error: next char is over end of string");
			}
			return text[position];
		}

		/// <summary>
		/// Decrements current pointer
		/// </summary>
		public void UnGet()
		{
			// The position is decremented before the check, so it stays at -1 after the throw.
			position--;
			if (position < 0)
			{
				throw new ParserException("error: cannot get first char");
			}
		}

		/// <summary>
		/// Gets a value indicating whether the pointer is at end of string
		/// </summary>
		public bool Eos()
		{
			return position >= length;
		}

		/// <summary>
		/// Gets a value indicating whether the pointer is at begining of string
		/// </summary>
		public bool Bos()
		{
			return scanIndex < 0;
		}

		/// <summary>
		/// Clears all internal string
		/// </summary>
		public void Clear()
		{
			text = null;
		}

		private string text;

		private int position;
		private int scanIndex;
		private int length;
	}
}
