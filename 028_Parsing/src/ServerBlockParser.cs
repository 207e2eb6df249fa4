/*
 * Scans ASP.NET-style markup from a shared IReader: plain text, tag attributes and embedded "<%
 * %>" blocks, keeping m_line and m_column in step with every character it consumes. Attribute
 * names and values come back as strings with their regions, while the raw text read is appended to
 * a caller's "literal" buffer. Whenever "<%" appears, PassCode takes over the same reader; if
 * SetContext supplied a class, a C# or Visual Basic lexer and parser read the block and add
 * expressions or statements to the method's block, otherwise the block is only skipped to "%>".
 * SetContext, CompilationUnit and, for expressions, SetStatement must be set before parsing code,
 * since PassCode reads those fields.
 */
using System;
using System.Text;
using TalreLio.CodeObjectModel.Reflection;

namespace Parsing {
	internal sealed partial class ServerBlockParser {
		#region Enums and Member Variables
		#region Enums
		/// <summary>
		/// States of PassAttributeValue: Text skips blanks before '=', AfterEquals picks the value
		/// form from its first character, and Done ends the loop.
		/// </summary>
		enum ParserState {
			Text = 0,
			AfterEquals = 1,
			UnquotedValue = 2,
			SingleQuotedValue = 3,
			DoubleQuotedValue = 4,
			Done = 5
		}
		#endregion

		#region Member Variables
		private ICompilationUnit	m_unit	= null;
		private IReader				m_rdr	= null;
		/// <summary>
		/// One-based position of the next unread character; it is reset to 1 on each line break.
		/// </summary>
		private int					m_column = 1;
		private int					m_line = 1;
		private int					m_blockDepth;
		private IMethod				m_method;
		private IClass				m_class;
		/// <summary>
		/// When set, expressions parsed by PassCode are added to this statement and are not added
		/// to the method block.
		/// </summary>
		private IStatement			m_tag;
		private ProjectLanguage		m_language;
		private ITag				m_html;
		private bool				m_compile;
		/// <summary>
		/// When true, the PassTag overloads treat "&lt;%" as ordinary text and do not hand it to
		/// PassCode.
		/// </summary>
		private bool				m_designer;
		private IProjectFile		m_file;
		#endregion
		#endregion

		#region Constructors & Destructor
		/// <summary>
		/// Initializes a new instance of ServerBlockParser.
		/// </summary>
		public ServerBlockParser(IProjectFile file, IReader reader) {
			m_rdr = reader;
			m_file = file;
		}
		#endregion

		#region Properties
		public ICompilationUnit CompilationUnit
		{
			get { return m_unit; }
			set	{ m_unit = value; }
		}

		public ProjectLanguage ProjectLanguage
		{
			get { return m_language; }
			set { m_language = value; }
		}

		public int Line
		{
			get { return m_line; }
			set	{ m_line = value; }
		}

		public int Column
		{
			get {	return m_column; }
			set	{ m_column = value;	}
		}

		public ITag Tag
		{
			get {	return	m_html;	}
		}

		public int BlockDepth
		{
			get { return m_blockDepth; }
			set { m_blockDepth = value; }
		}

		public bool IsEmbedded
		{
			get { return m_compile; }
			set	{ m_compile = value; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Line, column, class and method context are kept; only the unit, reader and tag are
		/// cleared.
		/// </summary>
		public void Reset() {
			m_unit =	null;
			m_rdr =		null;
			m_html =	null;
		}

		public IReader GetReader() {
			return	m_rdr;
		}

		public void SetContext(IClass cl, IMethod method) {
			m_class	= cl;
			m_method = method;
		}

		/// <summary>
		/// Moves the reader and the position counters together so that later regions match the
		/// reader offset.
		/// </summary>
		public void SetPosition(int line, int column, int offset) {
			m_line =			line;
			m_column =			column;
			m_rdr.Offset =		offset;
		}

		public void SetStatement(IStatement tag) {
			m_tag =	tag;
		}

		/// <summary>
		/// Returns how many characters made up a line break: 0 for none, 1 for a lone '\r' or '\n',
		/// 2 for "\r\n". After a '\r' the next character is read and put back unless it is '\n'.
		/// </summary>
		private int checkLineFeed(char ch) {
			int retval = 0;
			switch (ch) {
				case '\r':
					m_line++;
					m_column = 1;
					retval = 1;
					if (m_rdr.Eos() == false) {
						if (m_rdr.GetNext() == '\n') {
							retval++;
						} else {
							m_rdr.UnGet();
						}
					}
					break;
				case '\n':
					m_line++;
					m_column = 1;
					retval = 1;
					break;
			}
			return retval;
		}

		/// <summary>
		/// Same as checkLineFeed(char), but also appends the break characters to builder.
		/// </summary>
		private int checkLineFeed(StringBuilder builder, char ch) {
			int retval = 0;
			switch (ch) {
				case '\r':
					builder.Append(ch);
					m_line++;
					m_column = 1;
					retval = 1;
					if (m_rdr.Eos() == false) {
						if (m_rdr.GetNext() == '\n') {
							builder.Append('\n');
							retval++;
						} else {
							m_rdr.UnGet();
						}
					}
					break;
				case '\n':
					builder.Append(ch);
					m_line++;
					m_column = 1;
					retval = 1;
					break;
			}
			return retval;
		}

		/// <summary>
		/// Counts raw characters, so "\r\n" uses two of count; for count 3 over "a\r\nb", 'a' takes
		/// i=0, the break takes i=1 and 2, and "a\r\n" is returned. Stops early at end of stream.
		/// </summary>
		private string ReadNChars(int count) {
			StringBuilder	literal = new StringBuilder(count);
			char ch;
			int test;
			for (int i = 0; i < count; i++) {
				if (m_rdr.Eos()) {
					break;
				}
				ch = m_rdr.GetNext();
				if ((test = checkLineFeed(literal, ch)) > 0) {
					if (test == 2) {
						i++;
					}
				} else {
					m_column++;
					literal.Append(ch);
				}
			}
			return literal.ToString();
		}

		#region Read Methods

		/// <summary>
		/// Reads a string into a string builder until EOS, white space, '>' or '/' are found.
		/// </summary>
		private string PassTextBlock(StringBuilder literal) {
			char ch;
			StringBuilder builder = new StringBuilder();
			while (m_rdr.Eos() == false) {
				ch = m_rdr.GetNext();
				// The stopping character is put back so the caller sees it.
				if (Char.IsWhiteSpace(ch) || ch == '>' || ch == '/') {
					m_rdr.UnGet();
					break;
				} else {
					if (ch == '<') {
						if (m_rdr.Peek() == '%') {
							// Steps back onto '<' because PassCode(true) reads "<%" itself; the
							// code block adds nothing to literal or the result.
							m_rdr.UnGet();
							int retval = PassCode(true);
							continue;
						}
					}
					m_column++;
					literal.Append(ch);
					builder.Append(ch);
				}
			}
			return builder.ToString();
		}

		/// <summary>
		/// Returns an empty string with region left null when the next non-blank is '&gt;' or
		/// "/&gt;" or "%&gt;" or the stream ends, which PassAttributes takes as the end of the
		/// attribute list.
		/// </summary>
		private string PassAttributeName(StringBuilder literal, ref IRegion region, ref TagCollection tags) {
			char ch = '\0';
			int start = 0;
			int startLine = 0;
			int offset = 0;
			
			bool inTableAttribute= false;
			bool hasTag = false;
			StringBuilder builder = new StringBuilder();

			while (m_rdr.Eos() == false) {
				ch = m_rdr.GetNext();
				if (Char.IsWhiteSpace(ch) == false) {
					break;
				} else {
					if (checkLineFeed(ch) == 0) {
						m_column++;
					}
					literal.Append(ch);
				}
			}
			// && binds tighter than ||, so this is '>' alone, or '/' or '%' followed by '>'.
			if (ch == '>' || (ch == '/' || ch == '%') && m_rdr.Peek() == '>') {
				m_rdr.UnGet();
				hasTag = true;
			} else if (ch == '<') {
				// A name that begins with a code block has its region start at the "<%" rather
				// than at the first character after it.
				if (m_rdr.Peek() == '%') {
					start = m_column + 1;
					startLine = m_line;
					offset = m_rdr.Offset - 1;
					m_rdr.UnGet();
					int retval = PassCode(true);
					inTableAttribute = true;
				}
			}
			if (hasTag == false) {
				if (m_rdr.Eos() == false) {
					int column = m_column;
					int line = m_line;
					int mOffset = m_rdr.Offset - 1;
					// Otherwise the first name character is already in ch and must be counted and
					// kept here.
					if (inTableAttribute == true) {
						column = start;
						line =  startLine;
						mOffset = offset;
					} else {
						literal.Append(ch);
						builder.Append(ch);
						m_column++;
					}
					while (m_rdr.Eos() == false) {
						ch = m_rdr.GetNext();
						if (Char.IsWhiteSpace(ch) || ch == '>'
							|| ((ch == '/' || ch == '%') && (m_rdr.Eos() == false && m_rdr.Peek() == '>')) || ch == '=') {
							m_rdr.UnGet();
							break;
						} else {
							if (ch == '<') {
								if (m_rdr.Peek() == '%') {
									m_rdr.UnGet();
									int retval = PassCode(true);
									continue;
								}
							}
							m_column++;
							literal.Append(ch);
							builder.Append(ch);
						}
					}
					region = new Region(line, column, mOffset, m_line, m_column, m_rdr.Offset);
				}
			}
			return builder.ToString();
		}

		/// <summary>
		/// Returns "" with region null when the next non-blank is not '='; that character is put
		/// back so a value-less attribute is allowed. Quoted values return their contents without
		/// quotes, while literal receives everything read.
		/// </summary>
		private string PassAttributeValue(StringBuilder literal, ref IRegion region, ref TagCollection tags) {
			int	start = 0;
			int	startLine = 0;
			int	offset = 0;
			char ch;
			StringBuilder builder = new StringBuilder();
			ParserState state = ParserState.Text;
			while (m_rdr.Eos() == false && state != ParserState.Done) {
				ch = m_rdr.GetNext();
				switch (state) {
					case ParserState.Text:
						if (Char.IsWhiteSpace(ch)) {
							if (checkLineFeed(ch) == 0) {
								m_column++;
							}
							literal.Append(ch);
						} else {
							if (ch == '=') {
								m_column++;
								literal.Append(ch);
								state = ParserState.AfterEquals;
							} else {
								m_rdr.UnGet();
								state = ParserState.Done;
							}
						}
						break;
					case ParserState.AfterEquals:
						if (Char.IsWhiteSpace(ch)) {
							if (checkLineFeed(ch) == 0) {
								m_column++;
							}
						} else {
							m_column++;
							switch (ch) {
								case '"':
									state = ParserState.DoubleQuotedValue;
									// For quoted values the local named offset holds the column
									// and startLine holds the reader offset just after the quote,
									// so the region excludes the opening quote; start holds the
									// line.
									offset = m_column;
									startLine = m_rdr.Offset;
									break;
								case '\'':
									state = ParserState.SingleQuotedValue;
									offset = m_column;
									startLine = m_rdr.Offset;
									break;
								// An unquoted value may begin with a code block, which is passed
								// and not added to the result.
								case '<':
									state = ParserState.UnquotedValue;
									startLine = m_rdr.Offset - 1;
									if (m_rdr.Peek() == '%') {
										offset = --m_column;
										m_rdr.UnGet();
										int retval = PassCode(true);
									} else {
										offset = m_column - 1;
										builder.Append(ch);
									}
									break;
								default:
									state = ParserState.UnquotedValue;
									builder.Append(ch);
									startLine = m_rdr.Offset - 1;
									offset = m_column - 1;
									break;
							}
							start = m_line;
						}
						literal.Append(ch);
						break;
					case ParserState.UnquotedValue:
						if (Char.IsWhiteSpace(ch) || ch == '>' || ((ch == '/' || ch == '%') && m_rdr.Peek() == '>')) {
							m_rdr.UnGet();
							state = ParserState.Done;
							// Region is set only when a terminator is reached; if the stream ends
							// first, region stays null.
							region = new Region(start, offset, startLine, m_line, m_column, m_rdr.Offset);
						} else {
							if (ch == '<') {
								if (m_rdr.Peek() == '%') {
									m_rdr.UnGet();
									int retval = PassCode(true);
									continue;
								}
							}
							m_column++;
							literal.Append(ch);
							builder.Append(ch);
						}
						break;
					case ParserState.DoubleQuotedValue:
						if (Char.IsWhiteSpace(ch)) {
							if (checkLineFeed(ch) == 0) {
								m_column++;
							}
						} else {
							if (ch == '<') {
								if (m_rdr.Peek() == '%') {
									m_rdr.UnGet();
									int retval = PassCode(true);
									continue;
								}
							}
							m_column++;
						}
						literal.Append(ch);
						if (ch == '"') {
							state = ParserState.Done;
							// The -1 on column and offset keeps the closing quote out of the
							// region.
							region = new Region(start, offset, startLine, m_line, m_column - 1, m_rdr.Offset - 1);
						} else {
							builder.Append(ch);
						}
						break;
					case ParserState.SingleQuotedValue:
						if (Char.IsWhiteSpace(ch)) {
							if (checkLineFeed(ch) == 0) {
								m_column++;
							}
						} else {
							if (ch == '<') {
								if (m_rdr.Peek() == '%') {
									m_rdr.UnGet();
									int retval = PassCode(true);
									continue;
								}
							}
							m_column++;
						}
						literal.Append(ch);
						if (ch == '\'') {
							state = ParserState.Done;
							region = new Region(start, offset, startLine, m_line, m_column - 1, m_rdr.Offset - 1);
						} else {
							builder.Append(ch);
						}
						break;
				}
			}
			return builder.ToString();
		}

		/// <summary>
		/// Reads name/value pairs until PassAttributeName yields no region; tags is created if null
		/// so callees always receive a collection.
		/// </summary>
		private TagAttributeCollection PassAttributes(StringBuilder literal, ref TagCollection tags) {
			TagAttributeCollection collection = new TagAttributeCollection();
			if (tags == null) {
				tags = new TagCollection();
			}
			while (m_rdr.Eos() == false) {
				IRegion	region = null;
				string key = PassAttributeName(literal, ref region, ref tags);
				if (region == null) {
					break;
				}
				IRegion	regionValue = null;
				string value = PassAttributeValue(literal, ref regionValue, ref tags);
				collection.Add(new TagAttribute(key, value, region, regionValue));
			}
			return collection;
		}

		// read until tag end
		private void PassTag(StringBuilder literal) {
			// Copies characters, line breaks included, into literal up to and including the first
			// '>' outside any code block.
			while (m_rdr.Eos() == false) {
				char ch = m_rdr.GetNext();
				if (checkLineFeed(literal, ch) == 0) {
					if ((m_designer == false) && ch == '<') {
						if (m_rdr.Peek() == '%') {
							m_rdr.UnGet();
							int retval = PassCode(true);
							continue;
						}
					}
					m_column++;
					literal.Append(ch);
					if (ch == '>') {
						break;
					}
				}
			}
		}

		/// <summary>
		/// Reads until the characters of end occur in sequence, e.g. end {'%','&gt;'} stops just
		/// after "%&gt;". A mismatch resets matching to the first character; line breaks leave the
		/// match state unchanged.
		/// </summary>
		private void PassTag(StringBuilder literal, char[] end) {
			char ch;
			int	state = 0;
			int length = end.Length;
			while (m_rdr.Eos() == false && state < length) {
				ch = m_rdr.GetNext();
				if (checkLineFeed(literal, ch) == 0) {
					if ((m_designer == false) && ch == '<') {
						if (m_rdr.Peek() == '%') {
							m_rdr.UnGet();
							int retval = PassCode(true);
							continue;
						}
					}
					m_column++;
					literal.Append(ch);
					if (ch == end[state]) {
						state++;
					} else {
						state = 0;
					}
				}
			}
		}

		/// <summary>
		/// Same scan as PassTag(literal, end) but nothing is copied.
		/// </summary>
		private void PassTag(char[] up) {
			char ch;
			int	state = 0;
			int	length = up.Length;
			while (m_rdr.Eos() == false && state < length) {
				ch = m_rdr.GetNext();
				if (checkLineFeed(ch) == 0) {
					if ((m_designer == false) && ch == '<') {
						if (m_rdr.Peek() == '%') {
							m_rdr.UnGet();
							int retval = PassCode(true);
							continue;
						}
					}
					m_column++;
					if (ch == up[state]) {
						state++;
					} else {
						state = 0;
					}
				}
			}
		}

		/// <summary>
		/// Skips to the next '&lt;' and leaves it unread, counting lines and columns on the way.
		/// </summary>
		private void PassTextBlock() {
			char ch;
			while (m_rdr.Eos() == false) {
				if ((ch = m_rdr.GetNext()) == '<') {
					break;
				} else if (checkLineFeed(ch) == 0) {
						m_column++;
				}
			}
			if (m_rdr.Eos() == false) {
				m_rdr.UnGet();
			}
		}

		/// <summary>
		/// Returns the first non-blank character, consumed and counted, or '\0' when the stream is
		/// exhausted after the read, which includes the case where that character was the last one.
		/// </summary>
		private char PassBlock() {
			char ch = '\0';
			while (m_rdr.Eos() == false && Char.IsWhiteSpace(ch = m_rdr.GetNext())) {
				if (checkLineFeed(ch) == 0) {
					m_column++;
				}
			}
			if (m_rdr.Eos()) {
				return '\0';
			}
			m_column++;
			return ch;
		}

		private int PassCode() {
			return PassCode(false);
		}

		/// <summary>
		/// Returns 7 for a "&lt;%--" comment, 11 for '=', '#' or ':' expressions, 5 for statement
		/// blocks and 20 otherwise. With inserting false the reader must already be past "&lt;%".
		/// </summary>
		private int PassCode(bool inserting) {
			int retval = 20;
			if (inserting) {
				char l = m_rdr.GetNext();
				char p = m_rdr.GetNext();
				m_column += 2;
			}
			if (m_class != null) {
				IAnalyzer org = null;
				IStatement statement = null;
				// The language comes from the class type; the ProjectLanguage property is not
				// consulted here.
				ProjectLanguage	lang = (m_class is ClassTypeDeclaration) ? ProjectLanguage.CSharp : ProjectLanguage.VisualBasic;
				char ch = m_rdr.Peek();
				// is a comment
				if (ch == '-') {
					// A single '-' is put back so it is parsed as code.
					char	m = m_rdr.GetNext();
					if (m_rdr.Peek() == '-') {
						char c = m_rdr.GetNext();
						m_column += 2;
						retval = 7;
						PassComment();
						return retval;
					} else {
						m_rdr.UnGet();
					}
				}
				// read '=' '#' ':' '$' "bla bla bla"
				ch = PassBlock();
				// "<%$" blocks are skipped without parsing.
				if (ch == '$') {
					PassTag(new char[] { '%', '>' });
				} else if (ch == '=' || ch == '#' || ch == ':') {
					retval = 11;
					IExpression	exp = null;
					// Expressions join m_tag when one is set; otherwise a new statement wrapper of
					// kind OtherStatements holds them.
					statement = m_tag;
					bool oldParse = false;
					if (lang.Equals(ProjectLanguage.CSharp)) {
						if (statement == null) {
							statement = new StatementParser2(m_method, m_unit, null);
							(statement as IBlock).StatementType = StatementType.OtherStatements;
						}
						exp = new ExpressionParser(m_unit, statement);
						// A new lexer reads the same reader from the current line, column and
						// offset and becomes the unit's analyzer, so the parser's tokens carry
						// document positions.
						org = new PreprocessingLexer(m_rdr);

						// Only "<%#" blocks turn on entity decoding, and it is turned off again
						// after the parse.
						if (ch == '#') {
							(org as PreprocessingLexer).DecodeEntities = true;
						}
						(org as PreprocessingLexer).IsAspEnabled = true;
						org.SetReaderPoint(m_line, m_column, m_rdr.Offset);
						if (m_unit.Analyzer != null) {
							oldParse = (m_unit.Analyzer as PreprocessingLexer).IsAspEnabled;
						}
						m_unit.SetAnalyzer(org);
						if (m_unit.NextToken.Equals(TokenKinds.Arrow2)) {
							m_unit.Step(TokenKinds.Arrow2);
						}
						(exp as ExpressionParser).ParseConditionalExpression();
						(org as PreprocessingLexer).DecodeEntities = false;
						(org as PreprocessingLexer).IsAspEnabled = oldParse;
					} else if (lang.Equals(ProjectLanguage.VisualBasic)) {
						if (statement == null) {
							statement = new StatementParser(m_method, m_unit, null);
							(statement as IBlock).StatementType = StatementType.OtherStatements;
						}
						exp = new ExpressionParser2(m_unit, statement);
						org = new PreprocessingLexer2(m_rdr);

						if (ch == '#') {
							(org as PreprocessingLexer2).DecodeEntities = true;
						}
						(org as PreprocessingLexer2).AspMode = true;
						org.SetReaderPoint(m_line, m_column, m_rdr.Offset);
						if (m_unit.Analyzer != null) {
							oldParse = (m_unit.Analyzer as PreprocessingLexer2).AspMode;
						}
						m_unit.SetAnalyzer(org);
						(exp as ExpressionParser2).ParseConditionalExpression();

						(org as PreprocessingLexer2).DecodeEntities = false;
						(org as PreprocessingLexer2).AspMode = oldParse;
					}

					statement.Expressions.Add(exp);
					// do not add statement until tag is over.
					if (m_tag == null) {
						(m_method.Block as IBlockContent).Statements.Add(statement);
					}

					// The lexer's position becomes the parser's, then reader and column step back
					// two characters so PassTag rescans them while looking for the closing "%>".
					IRegion	loc = org.ReaderPoint;
					m_column = loc.StartColumn;
					m_line = loc.StartLine;
					m_column -= 2;
					m_rdr.UnGet();
					m_rdr.UnGet();
					PassTag(new char[] { '%', '>' });
				} else {
					// The character PassBlock consumed belongs to the first statement, so it is
					// given back.
					retval = 5;
					m_column--;
					m_rdr.UnGet();
					bool oldParse = false;
				
					if (lang.Equals(ProjectLanguage.CSharp)) {
						org = new PreprocessingLexer(m_rdr);
						(org as PreprocessingLexer).IsAspEnabled = true;
						org.SetReaderPoint(m_line, m_column, m_rdr.Offset);
						if (m_unit.Analyzer != null) {
							oldParse = (m_unit.Analyzer as PreprocessingLexer).IsAspEnabled;
						}
						m_unit.SetAnalyzer(org);
						// Statements are parsed one by one, each added to the method block, until
						// the end marker or a token of type 15 in C#, or a newline or type 13 in
						// Visual Basic.
						while (m_unit.NextToken.Equals(TokenKinds.EndMarker) == false && m_unit.NextToken.Type != 15) {
							statement = new StatementParser2(m_method, m_unit, null);
							(statement as StatementParser2).ParseStatementCore();
							(m_method.Block as IBlockContent).Statements.Add(statement);
						}

						(org as PreprocessingLexer).IsAspEnabled = oldParse;
					} else if (lang.Equals(ProjectLanguage.VisualBasic)) {
						org = new PreprocessingLexer2(m_rdr);
						(org as PreprocessingLexer2).AspMode = true;
						org.SetReaderPoint(m_line, m_column, m_rdr.Offset);
						if (m_unit.Analyzer != null) {
							oldParse = (m_unit.Analyzer as PreprocessingLexer2).AspMode;
						}
						m_unit.SetAnalyzer(org);

						while (m_unit.NextToken.Equals(LexToken.NewLine) == false && m_unit.NextToken.Type != 13) {
							statement = new StatementParser(m_method, m_unit, null);
							(statement as StatementParser).ParseStatement();
							(m_method.Block as IBlockContent).Statements.Add(statement);
						}

						(org as PreprocessingLexer2).AspMode = oldParse;
					}
				
					IRegion	loc = org.ReaderPoint;
					m_column = loc.StartColumn;
					m_line = loc.StartLine;
					m_column -= 2;
					m_rdr.UnGet();
					m_rdr.UnGet();
					PassTag(new char[] { '%', '>' });
				}
			// no parser.
			} else {
				// Without a class only the block kind is reported; here '#' and '$' count as 5.
				char ch = PassBlock();
				if (ch == '=' || ch == ':') {
					retval = 11;
				} else {
					retval = 5;
				}
				PassTag(new char[] { '%', '>' });
			}
			return retval;
		}

		/// <summary>
		/// Looks ahead without moving: the reader offset is restored at the end and line and column
		/// are never touched. Returns true when a "&lt;%" block that is not a "--" comment and does
		/// not start with '=', ':', '#' or '$' appears before the next '&gt;' outside code, e.g.
		/// "&lt;% if (x) { %&gt; &gt;" gives true and "&lt;%= x %&gt; &gt;" gives false.
		/// </summary>
		private bool PassContinue() {
			int count = 0;
			int save = m_rdr.Offset;
			while (m_rdr.Eos() == false) {
				char ch = m_rdr.GetNext();
				if (ch == '<') {
					if (m_rdr.Peek() == '%') {
						// Skips the '%' of "<%"; blanks after it are skipped before the first
						// character is tested.
						m_rdr.Offset++;
						ch = m_rdr.GetNext();
						if (!(ch == '-' && m_rdr.Peek() == '-')) {
							while (m_rdr.Eos() == false && Char.IsWhiteSpace(ch)) {
								ch = m_rdr.GetNext();
							}
							if (ch != '=' && ch != ':' && ch != '#' && ch != '$') {
								count++;
								break;
							}
						}
						// Comments and expression blocks are passed up to and including "%>" so a
						// '>' inside them does not end the search.
						while (m_rdr.Eos() == false) {
							ch = m_rdr.GetNext();
							if (ch == '%' && m_rdr.Peek() == '>') {
								m_rdr.Offset++;
								break;
							}
						}
					}
				} else if (ch == '>') {
					break;
				}
			}
			m_rdr.Offset = save;
			return (count != 0);
		}
		#endregion
		#endregion
	}
}
