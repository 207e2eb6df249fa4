using System;
using System.IO;
using System.Text;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace CodeParsing
{
  /// <summary>
	/// Reads source text from a file.
	/// </summary>
	internal sealed class FileTextReader: IReader
	{
		/// <summary>
		/// Cached file content.
		/// </summary>
		private string content = null; 
		
		/// <summary>
		/// Current text position.
		/// </summary>
		private int textPos = 0; 

		/// <summary>
		/// Current back position.
		/// </summary>
		private int curBackPos = 0; 
		
		/// <summary>
		/// Total number of chars.
		/// </summary>
		private int totalLen = 0; 
		
		/// <summary>
		/// File system encoding.
		/// </summary>
		private static Encoding encoding = FileUtilityService.DefaultEncoding;
		
		/// <summary>
		/// Constructor
		/// </summary>
		public FileTextReader(string fileName)
		{
			// On any failure other than running out of memory the error is logged and the reader
			// stays empty: content is null and totalLen is 0, so IsEndOfString is true from the
			// start.
			try
			{
				// The third argument lets a byte order mark in the file override the default
				// encoding; without a mark the shared default is used.
				using (StreamReader sr = new StreamReader(fileName, encoding, true))
				{
					this.content = sr.ReadToEnd(); 
					this.totalLen = this.content.Length;
					sr.Close();
				}
			}
			catch (OutOfMemoryException)
			{
				// This catch must stay ahead of the general one, or an out-of-memory failure would
				// be logged and swallowed like any other error.
				throw;
			}
			catch (ArgumentException e)
			{
				IHandledExceptionService service = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				service.LogExceptionHandler(e);
			}
			catch (Exception e)
			{
				IHandledExceptionService service = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				service.LogExceptionHandler(e);
			}
		}
		
		/// <summary>
		/// Gets the position of token in source code.
		/// </summary>
		public int Offset
		{
			get
			{
				return this.textPos;
			}

			set 
			{
				// No range check is made. GetNext and Peek guard only the upper end, so a negative
				// value fails when the content is indexed.
				this.textPos = value;
			}
		}
		
		/// <summary>
		/// Total length of text.
		/// </summary>
		public int Length
		{
			get
			{
				return this.totalLen; 
			}
		}
		
		/// <summary>
		/// Gets the next readable char.
		/// </summary>
		public char GetNext() 
		{
			if (this.Eos())
			{
				throw new ParserException(ParserErrorMessages.NextCharOutOfRange);
			}

			return this.content[this.textPos++];
		}

		/// <summary>
		/// Updates region end line column and offest to next readable char.
		/// </summary>
		public void UpdateLeftEndOfRegion(IRegion region, int curLine, int curCol)
		{
			if (region != null)
			{
				// The last char read sits at textPos - 1, so the backward scan starts at the char
				// before it. For example, after reading "a \n}" up to and including '}', the scan
				// starts on the '\n'.
				this.curBackPos = this.textPos - 2; 
				region.EndColumn = 0; 
				region.EndLine = curLine;

				while (!this.Bos() && (this.content[this.curBackPos] == '\t' || 
					   this.content[this.curBackPos] == '\n' || 
					   this.content[this.curBackPos] == '\r' || 
					   this.content[this.curBackPos] == ' '))
				{ 
					if (this.content[this.curBackPos] == '\n')
					{
				    // Every newline skipped moves the end up one line, so the region ends on the
				    // line of the last non-whitespace char and not on the line where reading
				    // stopped.
				    region.EndLine--; 
					}
		
					this.curBackPos--;
				}
				
				// The pre-increment undoes the last step of the loop, so EndOffset is the position
				// just after the last non-whitespace char.
				region.EndOffset = ++this.curBackPos;
				region.EndColumn = 0; 

				// Counts chars back to the previous '\n', which gives the column of EndOffset on
				// its line.
				while (!this.Bos() && this.content[this.curBackPos--] != '\n')
				{
					region.EndColumn++; 
				}
				
				// Columns of 2 or less are kept as they are; larger ones are reduced by 2. For
				// example, a count of 7 becomes 5.
				if (region.EndColumn > 2)
				{
					region.EndColumn -= 2; 
				}	
			}
		}

		/// <summary>
		/// Checks if only comment or whitespas exists up to next new line character.
		/// </summary>
		public bool IsLettersBeforeExists(int offset)
		{
			// Scans back from the char before offset, only as far as the start of the current
			// line. For example, in "x\n  y" with offset at 'y', only the two spaces are seen, so
			// the result is false. An offset of 0 returns false at once.
			this.curBackPos = offset - 1; 

			while (!this.Bos() && 
				   this.content[this.curBackPos] != '\n' && 
				   this.content[this.curBackPos] != '\r')
			{
				if (!Char.IsWhiteSpace(this.content[this.curBackPos]))
				{
					return true; 
				}

				this.curBackPos--; 
			}

			return false; 
		}
		
		/// <summary>
		/// Peekes the next readable char and doesn't change curpos
		/// </summary>
		public char Peek() 
		{
			if (this.Eos())
			{
				throw new ParserException(ParserErrorMessages.NextCharOutOfRange);
			}

			return this.content[this.textPos];
		}
		
		/// <summary>
		/// Put back the char that has been peeked before. On error throws a exception
		/// </summary>
		public void UnGet()
		{
			// The position is moved back before the check, so when the exception is thrown textPos
			// is already -1.
			this.textPos--; 
			
			if (this.textPos < 0)
			{
				throw new ParserException(ParserErrorMessages.CannotGetFirstChar);
			}
		}
		
		/// <summary>
		/// Gets if end of string.
		/// </summary>
		public bool Eos()
		{
			// >= rather than == so that an Offset set past the end still counts as the end.
			return this.textPos >= this.totalLen; 
		}

		/// <summary>
		/// Checks if begin of string.
		/// </summary>
		public bool Bos()
		{
			// Only the backward scans in UpdateLeftEndOfRegion and IsLettersBeforeExists move
			// curBackPos, so this is meaningful only during or after them.
			return this.curBackPos < 0;
		}

		/// <summary>
		/// Clear all resources.
		/// </summary>
		public void Clear()
		{
			// After this, Length still reports the old total, and any read indexes a null string.
			// Use nothing on the reader after Clear.
			this.content = null;
		}
	}

	/// <summary>
	/// Reads source text from a string.
	/// </summary>
	internal sealed class StringTextReader: IReader
	{
		/// <summary>
		/// Cached string content.
		/// </summary>
		private string content = null; 
		
		/// <summary>
		/// Current text position.
		/// </summary>
		private int textPos = 0; 

		/// <summary>
		/// Current back position
		/// </summary>
		private int curBackPos = 0; 
		
		/// <summary>
		/// Total number of chars.
		/// </summary>
		private int totalLen = 0; 
		
		/// <summary>
		/// Constructor
		/// </summary>
		public StringTextReader(string content) 
		{
			this.content = content;
			// A null content throws here, because Length is read on it.
			this.totalLen = content.Length; 
		}
		
		/// <summary>
		/// Gets the position of token in source code.
		/// </summary>
		public int Offset
		{
			get
			{
				return this.textPos;
			}

			set 
			{
				this.textPos = value;
			}
		}
		
		/// <summary>
		/// Total length of text.
		/// </summary>
		public int Length
		{
			get
			{
				return this.totalLen; 
			}
		}
		
		/// <summary>
		/// Gets the next readable char.
		/// </summary>
		public char GetNext() 
		{
			if (this.Eos())
			{
				throw new ParserException(ParserErrorMessages.NextCharOutOfRange);
			}

			return this.content[this.textPos++];
		}

		/// <summary>
		/// Updates region end line column and offest to next readable char.
		/// </summary>
		public void UpdateLeftEndOfRegion(IRegion region, int curLine, int curCol)
		{
			if (region != null)
			{
				this.curBackPos = this.textPos - 2; 
				region.EndColumn = 0; 
				region.EndLine = curLine;

				while (!this.Bos() && (this.content[this.curBackPos] == '\t' || 
					   this.content[this.curBackPos] == '\n' || 
					   this.content[this.curBackPos] == '\r' || 
					   this.content[this.curBackPos] == ' '))
				{ 
					if (this.content[this.curBackPos] == '\n')
					{
				    region.EndLine--; 
					}
		
					this.curBackPos--;
				}
				
				region.EndOffset = ++this.curBackPos;
				region.EndColumn = 0; 

				while (!this.Bos() && this.content[this.curBackPos--] != '\n')
				{
					region.EndColumn++; 
				}
				
				if (region.EndColumn > 2)
				{
					region.EndColumn -= 2; 
				}	
			}
		}

		/// <summary>
		/// Checks if only comment or whitespas exists up to next new line character.
		/// </summary>
		public bool IsLettersBeforeExists(int offset)
		{
			this.curBackPos = offset - 1; 

			while (!this.Bos() && 
				   this.content[this.curBackPos] != '\n' && 
				   this.content[this.curBackPos] != '\r')
			{
				if (!Char.IsWhiteSpace(this.content[this.curBackPos]))
				{
					return true; 
				}

				this.curBackPos--; 
			}

			return false; 
		}
		
		/// <summary>
		/// Peekes the next readable char and doesn't change curpos
		/// </summary>
		public char Peek() 
		{
			if (this.Eos())
			{
				throw new ParserException(ParserErrorMessages.NextCharOutOfRange);
			}

			return this.content[this.textPos];
		}
		
		/// <summary>
		/// Put back the char that has been peeked before. On error throws a exception
		/// </summary>
		public void UnGet()
		{
			this.textPos--; 
			
			if (this.textPos < 0)
			{
				throw new ParserException(ParserErrorMessages.CannotGetFirstChar);
			}
		}
		
		/// <summary>
		/// Gets if end of string.
		/// </summary>
		public bool Eos()
		{
			return this.textPos >= this.totalLen; 
		}

		/// <summary>
		/// Checks if begin of string.
		/// </summary>
		public bool Bos()
		{
			return this.curBackPos < 0;
		}

		/// <summary>
		/// Clear all resources.
		/// </summary>
		public void Clear()
		{
			this.content = null;
		}
	}

	/// <summary>
	/// Data structures instance factory.
	/// </summary>
	internal sealed class ElementFactory
	{
		/// <summary>
		/// Disallow instantiating
		/// </summary>
		private ElementFactory()
		{
		}

		/// <summary>
		/// Creates a parameter.
		/// </summary>
		public static IParameter CreateParameter(ICompilationUnit unit, IMember owner)
    {
			// Only the two parser types are recognised, with CSharpParser checked first. Every
			// other unit gets null, and callers must handle that. The same rule holds for each
			// factory method below.
			if (unit is CSharpParser) 
			{
				return new ParameterDeclaration(unit, owner); 
			}
			else if (unit is VisualBasicParser)
			{
				return new MemberDeclaration(unit, owner);
			}

			return null; 
		}
		
		/// <summary>
		/// Creates a local variable.
		/// </summary>
		public static IVariable CreateVariable(ICompilationUnit unit, IMember owner, IReturnType type, IStatement initStatement)
    {
			if (unit is CSharpParser) 
			{
				return new VariableDeclaration3(unit, owner, type, initStatement); 
			}
			else if (unit is VisualBasicParser)
			{
				return new VariableDeclaration(unit, owner, initStatement);
			}
			
			return null; 
		}
		
		/// <summary>
		/// Creates an anonymous method.
		/// </summary>
		public static IAnonymousMethod CreateAnonymousMethod(ICompilationUnit unit, IMember owner, IStatement statement, IExpression expression, IAnonymousMethod invokeMethod)
    {
			if (unit is CSharpParser) 
			{
				return new MethodDeclaration4(unit, owner, statement, expression, invokeMethod); 
			}
			else if (unit is VisualBasicParser)
			{
				return new AnonymousMethodParser(unit, owner, statement, expression, invokeMethod);
			}
			
			return null; 
		}
		
		/// <summary>
		/// Creates a return type.
		/// </summary>
		public static IReturnType CreateReturnType(ICompilationUnit unit)
    {
			if (unit is CSharpParser) 
			{
				return new ReturnTypeParser(); 
			}
			else if (unit is VisualBasicParser)
			{
				return new TypeReference();
			}

			return null; 
		}
		
		/// <summary>
		/// Creates an expression.
		/// </summary>
		public static IExpression CreateExpression(ICompilationUnit unit, object value)
    {
			if (unit is CSharpParser) 
			{
				return new ExpressionNode3(unit, value); 
			}
			else if (unit is VisualBasicParser)
			{
				return new ExpressionNode2(unit, value);
			}
			
			return null; 
		}
		
		/// <summary>
		/// Creates a statement.
		/// </summary>
		public static IStatement CreateStatement(IMember member, ICompilationUnit unit, IStatement oldStatement)
    {
			if (unit is CSharpParser) 
			{
        return new ParsedStatement(member, unit, oldStatement);
			}
			else if (unit is VisualBasicParser)
			{
				return new StatementParser(member, unit, oldStatement);
			}
			
			return null; 
		}
	}

	/// <summary>
	/// Contains data about region.
	/// </summary>
	internal abstract class RegionBase: IRegion, IComparable
	{
		/// <summary>
		/// Line number of scope start position.
		/// </summary>
		public abstract int StartLine
		{
			get; 
			set; 
		}

		/// <summary>
		/// Column number of scope start position.
		/// </summary>
		public abstract int StartColumn
		{
			get; 
			set; 
		}

		/// <summary>
		/// Line number of scope end position.
		/// </summary>
		public abstract int EndLine
		{
			get; 
			set; 
		}

		/// <summary>
		/// Column number of scope end position.
		/// </summary>
		public abstract int EndColumn
		{
			get; 
			set; 
		}
		
		/// <summary>
		/// Start offset of scope position.
		/// </summary>
		public abstract int StartOffset
		{
			get; 
			set; 
		}

		/// <summary>
		/// End offset of scope position.
		/// </summary>
		public abstract int EndOffset
		{
			get; 
			set; 
		}
		
		/// <summary>
		/// Total length of region.
		/// </summary>
		public abstract int Length
		{
			get; 
			set; 
		}

		/// <summary>
		/// Constructor
		/// </summary>
		protected RegionBase()
		{
		}

		/// <summary>
		/// returns true if it is inside the selection as well as on the edges of the selection
		/// </summary>
		public bool IsIntersectRegion(int startLine, int startColumn, int endLine, int endColumn)
		{
			// True when either given endpoint lies in this region, edges included.
			if (this.IsInsideRegion(startColumn, startLine) == 0 || 
				this.IsInsideRegion(endColumn, endLine) == 0)
			{
				return true;
			}

			return false;
		}
		
		/// <summary>
		/// returns true if it is inside the selection
		/// </summary>
		public bool IsInsideRegion(IRegion region)
		{
			if (region != null)
			{
				// Both endpoints of the given region must lie within this one. A null region is
				// never inside.
				if (this.IsInsideRegion(region.StartColumn, region.StartLine) != 0 || 
					this.IsInsideRegion(region.EndColumn, region.EndLine) != 0)
				{
					return false; 
				}
				
				return true; 
			}

			return false; 
		}
		
		/// <summary>
		/// returns 0 if it is in the selection, 1 if it is before and -1 if it is after
		/// the selection
		/// </summary>
		public int IsInsideRegion(int column, int line)
		{
			// The default of -1 ("after") covers every case that no branch below assigns.
			int cmp = -1;
			
			// Lines are compared first. Columns matter only on the start line or the end line.
			if (this.EndLine < line)
			{
				cmp = -1;
			}
			else if (this.StartLine > line)
			{
				cmp = 1;
			}
			else if (this.StartLine == line && this.EndLine == line)
			{
				if (column >= this.StartColumn && 
					column <= this.EndColumn)
				{
					// inside the selection
					cmp = 0;
				}
				else if (this.StartColumn > column)
				{
					cmp = 1;
				}
				else if (this.EndColumn > column)
				{
					cmp = 1;
				}
			}
			else if (this.StartLine == line)
			{
				if (this.StartColumn > column)
				{
					cmp = 1;
				}
				else
				{
					cmp = 0;
				}
			}
			else if (this.EndLine == line)
			{
				if (this.EndColumn < column)
				{
					cmp = -1;
				}
				else
				{
					cmp = 0;
				}
			}
			else if (line > this.StartLine && line < this.EndLine)
			{
				// inside
				cmp = 0;
			}

			return cmp;
		}

		/// <summary>
		/// Clones this class data instance.
		/// </summary>
		public virtual IRegion Clone()
		{
			// A shallow copy. For SimpleRegion every field is an int, so the clone shares nothing
			// with the original.
			return (IRegion)this.MemberwiseClone();
		}
		
		/// <summary>
		/// Compares the objects and returns integer value.
		/// </summary>
		public virtual int CompareRegions(IRegion other)
		{
			if (other != null)
			{
				// Orders regions by start line, then by start column. A null other, or a
				// non-region passed through CompareTo, gives -1.
				if (this.StartLine - other.StartLine != 0) 
				{
					return (this.StartLine - other.StartLine);
				}

				if (this.StartColumn - other.StartColumn != 0) 
				{
					return (this.StartColumn - other.StartColumn);
				}

				return (this.StartColumn - other.StartColumn);
			}
			
			return -1; 
		}

		/// <summary>
		/// Compares the objects and returns integer value.
		/// </summary>
		int IComparable.CompareTo(object value)
		{
			// The as-cast turns a non-IRegion argument into null, which CompareRegions reports as
			// -1 rather than throwing.
			return this.CompareRegions(value as IRegion);
		}
	}

  /// <summary>
	/// Contains data about region.
	/// </summary>
	internal sealed class SimpleRegion: RegionBase
	{
		/// <summary>
		///  start line number
		/// </summary>
		protected int startLine = -1;
		
		/// <summary>
		///  end line number
		/// </summary>
		protected int endLine = -1;
		
		/// <summary>
		///  start Column number
		/// </summary>
		protected int startColumn = -1;
		
		/// <summary>
		///  end Column number
		/// </summary>
		protected int endColumn = -1;
		
		/// <summary>
		///  start offset relative to other stuff
		/// </summary>
		protected int startOffset = -1;
		
		/// <summary>
		///  length
		/// </summary>
		protected int length = -1;

		/// <summary>
		///  end offset relative to other stuff
		/// </summary>
		protected int endOffset = -1;

		/// <summary>
		///  Constructes a new scope
		/// </summary>
		public SimpleRegion(int startLine, int startColumn, int startOffset, int endLine, int endColumn, int endOffset)
		{
			// Length is not set here and stays -1 until it is assigned; it is not derived from the
			// offsets.
			this.startLine   = startLine;
			this.startColumn = startColumn;
			this.startOffset = startOffset;
			this.endOffset   = endOffset;
			this.endLine     = endLine;
			this.endColumn   = endColumn;
		}
		
		/// <summary>
		/// Line number of scope start position.
		/// </summary>
		public override int StartLine
		{
			get
			{
				return this.startLine;
			}

			set
			{
				this.startLine = value;
			}
		}

		/// <summary>
		/// Column number of scope start position.
		/// </summary>
		public override int StartColumn
		{
			get
			{
				return this.startColumn;
			}

			set
			{
				this.startColumn = value;
			}
		}

		/// <summary>
		/// Line number of scope end position.
		/// </summary>
		public override int EndLine
		{
			get
			{
				return this.endLine;
			}

			set
			{
				this.endLine = value;
			}
		}

		/// <summary>
		/// Column number of scope end position.
		/// </summary>
		public override int EndColumn
		{
			get
			{
				return this.endColumn;
			}

			set
			{
				this.endColumn = value;
			}
		}
		
		/// <summary>
		/// Start offset of scope position.
		/// </summary>
		public override int StartOffset
		{
			get
			{
				return this.startOffset;
			}

			set
			{
				this.startOffset = value;
			}
		}

		/// <summary>
		/// End offset of scope position.
		/// </summary>
		public override int EndOffset
		{
			get
			{
				return this.endOffset;
			}

			set
			{
				this.endOffset = value;
			}
		}
		
		/// <summary>
		/// Total length of region.
		/// </summary>
		public override int Length
		{
			get
			{
				return this.length;
			}

			set
			{
				this.length = value;
			}
		}
	}
}
