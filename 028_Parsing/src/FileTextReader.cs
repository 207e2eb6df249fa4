using System;
using System.IO;
using System.Text;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace Parsing
{
	/// <summary>
	/// Reader that gets chars from a file
	/// </summary>
	internal sealed class FileTextReader
		: IReader
	{
		/// <summary>
		/// On any failure other than running out of memory, the error is logged and not rethrown,
		/// so the reader is left with no text and a length of 0, and Eos() is true at once.
		/// </summary>
		public FileTextReader(string fileName)
		{
			try
			{
				// The third argument turns on byte order mark detection; defaultEncoding is used
				// only when the file has no mark.
				StreamReader reader = new StreamReader(fileName, defaultEncoding, true);
				try
				{
					text = reader.ReadToEnd();
					length = text.Length;
					reader.Close();
				}
				finally
				{
					if (reader != null)
					{
						reader.Dispose();
					}
				}
			}
			catch (System.OutOfMemoryException)
			{
				// Out of memory is rethrown so that the general catch below does not log and hide
				// it.
				throw;
			}
			catch (System.ArgumentException argumentException)
			{
				IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				exceptionService.LogExceptionHandler(argumentException);
			}
			catch (System.Exception exception)
			{
				IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				exceptionService.LogExceptionHandler(exception);
			}
		}

		/// <summary>
		/// This is read once per process from FileUtilityService; later changes to that setting do
		/// not affect readers created after it.
		/// </summary>
		private static Encoding defaultEncoding = FileUtilityService.DefaultEncoding;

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
				// No range check is done here; an offset at or past Length makes Eos() true, and a
				// negative one makes the next read throw.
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
				// Starts two chars back, before the char just consumed and the position. Scans
				// backwards over trailing spaces, tabs and line breaks, taking one line off
				// EndLine for each '\n' it passes.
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

				// EndOffset is one past the last non-whitespace char. The loop below counts chars
				// back to the previous '\n' to get the column.
				region.EndOffset = ++scanIndex;
				region.EndColumn = 0;

				while (!Bos() && '\n' != text[scanIndex--])
				{
					region.EndColumn++;
				}

				// The count is reduced by 2 only when it is above 2, so a small count such as 2 is
				// kept as it is.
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
			// Uses the shared scanIndex, so this overwrites any scan state left by
			// UpdateLeftEndOfRegion.
			scanIndex = offset - 1;

			// Stops at a line break or at the start of the text. Example: for "  x = 1", offset 4
			// finds 'x' and returns true, while offset 2 sees only spaces and returns false.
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
		/// Gets char at prev position and don't change it
		/// </summary>
		public char PeekPrev(int index)
		{
			if (Bos())
			{
				throw new ParserException("error: next char is over end of string");
			}

			// index 1 gives the char returned by the last GetNext(); an index reaching past the
			// start throws instead.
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
		/// Decrements current pointer
		/// </summary>
		public void UnGet()
		{
			// The position is decremented before the check, so after the throw it stays at -1.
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
			// After this call, any read throws a NullReferenceException, because length is kept
			// and Eos() does not see the cleared text.
			text = null;
		}

		private string text;

		private int position;
		private int scanIndex;
		private int length;
	}
}
