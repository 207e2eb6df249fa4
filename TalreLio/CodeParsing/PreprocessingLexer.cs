/*
 * Turns C# source text from an IReader into tokens while acting on preprocessor directives and
 * recording comment and #region spans on compilationUnit. Next drives the work: it reads one char,
 * hands it to a Read* helper that advances the shared column and line counters, and wraps the
 * result in a Token2. Conditional directives push entries on conditionalStack. While the top entry
 * has SkipSection set, tokens are still built, but Next loops on instead of returning them.
 * EvaluateCondition re-enters Next through a TokenList, and textBuffer, identifierBuffer and
 * scratchBuffer are scratch space shared by several helpers.
 */
namespace CodeParsing
{
	using TalreLio.CodeObjectModel.Reflection;
	using TalreLio.CodeObjectModel.Utilities;
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Text;
	
	/// <summary>
	/// Optional HTML entity decoding runs through ReadDecodedChar and UnreadChar, which report an
	/// entity's extra source length in startLine and startColumn. A helper that builds a token adds
	/// 1 + startLine to column, subtracts startLine from the start offset, and then resets
	/// startLine to 0, so a decoded "&amp;lt;" spans four columns but yields one char.
	/// </summary>
	internal sealed class PreprocessingLexer : TokenAnalyzerBase
	{
		//---------------------------------------------------------
		private const string HexPrefix = "0x";
		/// <summary>
		/// Same role for binary literals, so "0B1_01" is rebuilt as "0b101".
		/// </summary>
		private const string BinaryPrefix = "0b";
		/// <summary>
		/// True only while EvaluateCondition runs. While it is set, Next returns line breaks as
		/// "\n" tokens and ReadLineComment puts the break that ends a comment back into the reader.
		/// </summary>
		private bool isEvaluatingExpression;
		//---------------------------------------------------------
		public PreprocessingLexer(IReader source)
		{
			// Only stores the reader and creates empty stacks; no source is read until Next is
			// called.
			this.reader = source;
			this.keywords = new KeywordNames2();
			// One entry per open #if; Next copies the top entry's SkipSection into
			// isInPreprocessor.
			this.conditionalStack = new PreprocessingConditionalStack();
			// tokenBuilder is the stack of open #region scopes that ProcessDirective pushes and
			// pops.
			this.tokenBuilder = new RegionStack();
			// Next and the string readers check this stack to decide how braces and quotes inside
			// interpolated strings are handled.
			this.stateStack = new Stack<StateEntry>();
		}
		//---------------------------------------------------------
		public override IToken Next()
		{
			#region Preprocessor 'if'
			// Each call first re-reads the top conditional entry, so a SkipSection change made by
			// a directive or by EvaluateCondition takes effect on the next call. With an empty
			// stack or a null top, the previous value stays.
			if (this.conditionalStack.Count > 0 && this.conditionalStack.Peek() != null)
			{
				this.isInPreprocessor = this.conditionalStack.Peek().SkipSection;
			}
			#endregion
			#region Read the next data chunk

			// Loops until a token is returned. Whitespace, comments, directives that yield no
			// token, and any token built inside a skipped section fall through to the next char,
			// and end of input reaches the EndOfFile token below.
			while (!this.reader.Eos())
			{
				// Read through ReadDecodedChar so that, with DecodeHtmlEntities on, an entity such
				// as "&nbsp;" arrives here as one char, with startLine holding its extra length.
				char c = this.ReadDecodedChar();

				if (IsWhiteSpace(c))
				{
					// Whitespace still moves the column, including any extra chars taken by an
					// HTML entity such as "&nbsp;".
					this.column += 1 + this.startLine;
					this.startLine = 0;

					if ('\n' == c || '\r' == c)
					{
						// The start position is taken before HandleNewLine bumps the line and
						// resets column to 1. Here column - 1 is where the break char stood, and
						// this.line is still its line.
						int line = this.column - 1;
						int offset = this.line;
						this.HandleNewLine(c);

						// Line breaks become tokens only while a directive condition is being
						// evaluated, so the tokens pulled for a condition include the break that
						// ends the directive line. At other times they yield nothing.
						if (this.isEvaluatingExpression)
						{
							this.lastToken = new Token2(TokenKind.Other, "\n", 
								line, offset, 1, 
								this.column, 
								this.line, 
								this.reader.Offset);

							// In a skipped section this newline token is built and then dropped
							// like any other token.
							if (!this.isInPreprocessor)
								return this.lastToken;
						}
					}
				}
				else
				{
					this.lineAdvanced = false;

					if (IsLetter(c) || (c == '_'))
					{
						
						// The start column (held in line) and line number (held in state) are
						// captured before ReadIdentifier advances column. The offset backs over
						// the first char plus any entity chars it took; for example, reader.Offset
						// 10 with startLine 0 gives offset 9.
						int line = this.column;
						int state = this.line;
						int offset = this.reader.Offset - 1 - this.startLine;
						var tokenValue = this.ReadIdentifier(c);
						// The keyword lookup runs on the full text read. A keyword token carries
						// GetKeyWord's value for that text rather than the raw string.
						if (this.Keywords.IsKeyWord(tokenValue))
						{
							this.lastToken = new Token2(TokenKind.Keyword, 
								this.Keywords.GetKeyWord(tokenValue),
								line, state, offset, 
								this.column, 
								this.line, 
								this.reader.Offset);

							if (!this.isInPreprocessor)
								return this.lastToken;
						}
						else
						{
							this.lastToken = new Token2(TokenKind.Identifier, 
								tokenValue, 
								line, state, offset, 
								this.column, 
								this.line, 
								this.reader.Offset);

							if (!this.isInPreprocessor)
								return this.lastToken;
						}
					}
					else if (IsDecimalDigit(c))
					{
						// ReadNumber receives the current column as the token's start column,
						// because it moves column itself while reading digits.
						this.lastToken = this.ReadNumber(c, this.column);
						if (!this.isInPreprocessor)
							return this.lastToken;
					}
					else if ((c == '/') && (this.reader.Peek() == '/' || this.reader.Peek() == '*'))
					{
						this.column++;// Fake token.size adjustment.
						this.ReadComment();
					}
					else if (c == '$' && (this.reader.Peek() == '"' || this.reader.Peek() == '@'))
					{
						//string literal
						int line = this.column;
						this.column += 1 + this.startLine;
						int offset = this.reader.Offset - 1 - this.startLine;
						this.startLine = 0;

						this.lastToken = new Token2(TokenKind.SingleChar, c, 
							line, this.line, offset, 
							this.column, 
							this.line, 
							this.reader.Offset);
						if (!this.isInPreprocessor)
							return this.lastToken;
					}
					else if (this.stateStack.Count > 0 && ((c == '{' && this.reader.Peek() != '{') || c == '}'))
					{
						int line = this.column;
						this.column += 1 + this.startLine;
						int offset = this.reader.Offset - 1 - this.startLine;
						this.startLine = 0;

						this.lastToken = new Token2(TokenKind.SingleChar, c, 
							line, this.line, offset, 
							this.column, 
							this.line, 
							this.reader.Offset);
						// In a skipped section the brace is dropped before any string text after
						// it is read.
						if (this.isInPreprocessor)
							continue;

						// After a '}', the rest of the enclosing string is consumed at once. It is
						// read as verbatim text when the top state is Quoted, and otherwise by
						// ReadString in interpolated mode. Both readers call PopState only when
						// they reach the closing quote.
						if (c == '}')
						{
							if (this.stateStack.Count > 0 && this.stateStack.Peek().state == AnalyzerState.Quoted)
							{
								this.ReadVerbatimString(true);
							}
							else
							{
								this.ReadString(false, true);
							}
						}
						// Returns the brace token itself. After a '}', the reader now sits past
						// the string text just consumed.
						return this.lastToken;
					}
					else if (c == '"')
					{
						int line = this.column;
						this.column += 1 + this.startLine;
						int offset = this.reader.Offset - 1 - this.startLine;
						this.startLine = 0;

						// escapeBackSlash is false only when the state stack is non-empty and the
						// previous token equals DollarChar. In that mode ReadString stops at a
						// single '{' and does not treat "\{" as an escape.
						bool escapeBackSlash = (this.stateStack.Count <= 0 || this.lastToken == null ||
							!this.lastToken.Equals(Token2.DollarChar));
						string strVal = this.ReadString(escapeBackSlash, false);
						// The token's value is the string as written, quotes and escape text
						// included.
						this.lastToken = new Token2(TokenKind.String, strVal, line, this.line, offset, 
							this.column, 
							this.line, 
							this.reader.Offset);

						if (!this.isInPreprocessor)
							return this.lastToken;
					}
					else if (c == '\'')
					{
						int line = this.column;
						this.column += 1 + this.startLine;
						int offset = this.reader.Offset - 1 - this.startLine;
						this.startLine = 0;
						
						// ReadCharLiteral consumes the char, any escape and the closing quote. The
						// token holds the decoded char, so '\n' in the source becomes the newline
						// char itself.
						c = this.ReadCharLiteral();
						this.lastToken = new Token2(TokenKind.Char, c, 
							line, this.line, offset, 
							this.column, 
							this.line, 
							this.reader.Offset);
						if (!this.isInPreprocessor)
							return this.lastToken;
					}
					else if (c == '#')
					{
						int line = this.column;
						int offset = this.reader.Offset - 1;

						this.column++;// Fake token.size adjustment.
						// Whitespace between '#' and the name is skipped and counted, and the
						// first other char is pushed back, so "#  if" reads as "#if".
						while (IsWhiteSpace(c = this.reader.GetNext()))
						{
							this.column++;
						}
						this.reader.UnGet();
						// ReadIdentifier starts from '#' and appends the name's chars, so
						// ProcessDirective switches on strings such as "#if" and "#define".
						var tokenValue = this.ReadIdentifier('#');

						IToken token = null;						
						// The name is lower-cased with the invariant culture, so "#IF" is handled
						// as "#if".
						this.ProcessDirective(tokenValue.ToLower(CultureInfo.InvariantCulture), line, offset, out token);
						// The directive may have pushed, popped or changed the top conditional
						// entry, so the skip flag is recomputed here. An empty stack or a null top
						// clears it.
						this.isInPreprocessor = (this.conditionalStack.Count > 0 && 
							this.conditionalStack.Peek() != null && 
							this.conditionalStack.Peek().SkipSection);
						
						// Only EvaluateCondition supplies a token here: the first token read ahead
						// after a true #if or #elif line. Any other directive returns control to
						// the loop.
						if (token != null)
							return token;
					}
					else
					{
						// Operators are tried before punctuators. ReadOperator returns null and
						// restores column for chars it does not handle, including a lone ':',
						// which then becomes a Colon punctuator.
						if ((this.lastToken = this.ReadOperator(c)) != null)
						{
							if (!this.isInPreprocessor)
								return this.lastToken;
						}
						else if ((this.lastToken = this.ReadPunctuator(c)) != null)
						{
							if (!this.isInPreprocessor)
								return this.lastToken;
						}
						else if (c == '@')
						{
							// An '@' starts either a verbatim string or a verbatim identifier. The
							// char after it is consumed here in every case.
							int cline = this.column;
							int cstate = this.line;
							c = this.reader.GetNext();
							this.column++;

							if (c == '"')
							{
								// This second increment covers the '"'. The offset, two chars
								// back, points at the '@'.
								this.column++;
								int offset = this.reader.Offset - 2;
								if (this.stateStack.Count > 0)
								{
									StateEntry q = this.stateStack.Peek();
									// A top state entry still at its zero state is marked Quoted.
									// That mark later makes a '}' resume the text with
									// ReadVerbatimString.
									if (q.state == 0)
									{
										q.state = AnalyzerState.Quoted;
									}
								}
								// The value is the full @"..." form that ReadVerbatimString
								// returns.
								string strValEl = this.ReadVerbatimString(false);
								this.lastToken = new Token2(TokenKind.String, strValEl, 
									cline, cstate, offset, 
									this.column, 
									this.line, 
									this.reader.Offset);

								if (!this.isInPreprocessor)
									return this.lastToken;
							}
							else if (IsDecimalDigit(c) || IsLetter(c))
							{
								// The identifier token's value excludes the '@', and its offset is
								// that of the char after it, while cline keeps the column of the
								// '@'.
								int offset = this.reader.Offset - 1;
								this.lastToken = new Token2(TokenKind.Identifier, this.ReadIdentifier(c), 
									cline, cstate, offset, 
									this.column, 
									this.line, 
									this.reader.Offset);

								if (!this.isInPreprocessor)
									return this.lastToken;
							}
						}
					}
				}
			}

			#endregion

			// With input exhausted, the EndOfFile token gets the same start and end position: the
			// current column, line and reader offset.
			int endOfleLine = this.column;
			int endOfstate = this.line;
			return new Token2(TokenKind.EndOfFile, null, 
				endOfleLine, endOfstate, this.reader.Offset, endOfleLine, endOfstate, this.reader.Offset);
		}
		//---------------------------------------------------------
		private string ReadIdentifier(char ch)
		{
			// textBuffer is shared with other readers, and ReadEscapeSequence clears it. The text
			// is therefore saved or turned into a string before another reader can reuse the
			// buffer.
			textBuffer.Length = 0;
			textBuffer.Append(ch);
			
			this.column += 1 + this.startLine;
			this.startLine = 0;
			bool isCorrect = false;
			// Each step reads one decoded char. isCorrect remembers whether the last char read was
			// an identifier char, which decides below whether it must be pushed back.
			while (!this.reader.Eos() && (isCorrect = this.IsIdentifierChar(ch = this.ReadDecodedChar())))
			{
				if (ch == '\\')
				{
					ch = this.ReadDecodedChar();
					if (ch == 'u' || ch == 'U')
					{
						ch = this.ReadDecodedChar();
						
						// The two UnGets return the reader to just after the '\', so
						// ReadEscapeSequence reads the 'u' and the digits itself.
						this.reader.UnGet();
						this.reader.UnGet();
						if (HexDigits.IndexOf(ToUpperChar(ch)) >= 0)
						{
							// The text so far is saved because ReadEscapeSequence clears
							// textBuffer. It is then restored with the decoded char appended.
							string s = textBuffer.ToString();
							this.ReadEscapeSequence(out ch);
							textBuffer.Length = 0;
							textBuffer.Append(s);
							textBuffer.Append(ch);
							// This increment counts the '\'; ReadEscapeSequence already counted
							// the rest of the escape.
							this.column += 1 + this.startLine;
							this.startLine = 0;
							continue;
						}

						// Here and at the next break, ch is set to '\' and the reader stands just
						// after it, so the UnreadChar below puts the '\' back for Next.
						ch = '\\';
						break;
					}

					this.reader.UnGet();
					ch = '\\';
					break;
				}

				textBuffer.Append(ch);
				this.column += 1 + this.startLine;
				this.startLine = 0;
			}

			// Pushes back the char that ended the loop, either the non-identifier char just read
			// or the '\' from above, so Next reads it again.
			if (!this.reader.Eos() || !isCorrect)
				this.UnreadChar();

			return textBuffer.ToString();
		}
		//---------------------------------------------------------
		private bool IsIdentifierChar(char ch)
		{
			if (ch >= '0' && ch <= '9')
			{
				return true;
			}

			if (ch >= 'a' && ch <= 'z')
			{
				return true;
			}

			if (ch >= 'A' && ch <= 'Z')
			{
				return true;
			}

			if (ch == '_' || ch == '\\' || ch == '@')
			{
				return true;
			}

			// Chars above '~' are judged by Unicode category. Letters such as 'é' and combining
			// marks count as identifier chars, while U+00A0, a space separator, does not.
			if (ch > '~')
			{
				var unicodeCategory = char.GetUnicodeCategory(ch);
				return
                        (unicodeCategory == System.Globalization.UnicodeCategory.UppercaseLetter || // Lu == 0
				unicodeCategory == System.Globalization.UnicodeCategory.LowercaseLetter || // Ll == 1
				unicodeCategory == System.Globalization.UnicodeCategory.TitlecaseLetter || // Lt == 2
				unicodeCategory == System.Globalization.UnicodeCategory.ModifierLetter  || // Lm == 3
				unicodeCategory == System.Globalization.UnicodeCategory.OtherLetter      || // Lo == 4
				unicodeCategory == System.Globalization.UnicodeCategory.LetterNumber      || // Nl = 9
				unicodeCategory == System.Globalization.UnicodeCategory.NonSpacingMark   || // Mn == 5
				unicodeCategory == System.Globalization.UnicodeCategory.SpacingCombiningMark || // Mc == 6
				unicodeCategory == System.Globalization.UnicodeCategory.DecimalDigitNumber || // Nd == 8
				unicodeCategory == System.Globalization.UnicodeCategory.ConnectorPunctuation || // Pc == 18
				unicodeCategory == System.Globalization.UnicodeCategory.Format); // Cf == 15
			}

			return false;
		}
		//---------------------------------------------------------
		private string ReadDirectiveArgument()
		{
			char ch = '\0';
			
			// Collects everything up to a '"', a line break or end of input, and drops whitespace,
			// so "#define  A B" yields "AB". A directive with nothing after its name yields an
			// empty string.
			textBuffer.Length = 0;
			while (!this.reader.Eos() && (ch = this.reader.GetNext()) != '"')
			{
				this.column++;
				if (ch == '\n' || ch == '\r')
				{
					break;
				}

				if (!IsWhiteSpace(ch))
				{
					textBuffer.Append(ch);
				}
			}

			// A line break is put back so that SkipLine or Next counts the new line. Otherwise one
			// more column is added.
			if (ch == '\n' || ch == '\r')
				this.reader.UnGet();
			else
				this.column++;
			
			return textBuffer.ToString();
		}
		//---------------------------------------------------------
		private IToken ReadNumber(char firstDigit, int tokenColumn)
		{
			// Offset and line are captured before column moves. The caller has already read the
			// first digit, hence the - 1 and the entity length in startLine.
			int offset = this.reader.Offset - 1 - this.startLine;
			int line = this.line;

			this.column += 1 + this.startLine;
			this.startLine = 0;

			// textBuffer collects the digits in parsable form, identifierBuffer the type suffix as
			// written, and literal the "0x" or "0b" prefix. Together they rebuild the text passed
			// as the token's last argument.
			textBuffer.Length = 0;
			var literal = string.Empty;
			identifierBuffer.Length = 0;
			bool isHexValue = false, isUlongValue = false, isFloatValue = false, isDecimalNumber = false, isDoubleValue = false, isLongNumber = false, isBinaryValue = false;

			// A '0' followed by 'x' or 'X' starts a hex literal. The prefix char is consumed and
			// the digits are stored upper-cased, with underscores skipped but still counted in
			// column.
			if (firstDigit == '0' && ToUpperChar(this.reader.Peek()) == 'X')
			{
				//hex
				char x = this.reader.GetNext();
				this.column++;
				while ((this.reader.Peek() == '_' || HexDigits.IndexOf(ToUpperChar(this.reader.Peek())) != -1))
				{
					if (this.reader.Peek() != '_')
					{
						textBuffer.Append(ToUpperChar(this.reader.GetNext()));
					}
					else
					{
						char x1 = this.reader.GetNext();
					}

					this.column++;
				}

				isHexValue = true;
				// Example: "0x1_f" leaves textBuffer holding "1F" and literal holding "0x".
				literal = HexPrefix;
			}
			else if (firstDigit == '0' && ToUpperChar(this.reader.Peek()) == 'B')
			{
				//binary
				char x = this.reader.GetNext();
				this.column++;
				// Binary digits are checked against BinaryDigits, with the same underscore
				// handling as hex.
				while ((this.reader.Peek() == '_' || BinaryDigits.IndexOf(ToUpperChar(this.reader.Peek())) != -1))
				{
					if (this.reader.Peek() != '_')
					{
						textBuffer.Append(ToUpperChar(this.reader.GetNext()));
					}
					else
					{
						char x1 = this.reader.GetNext();
					}

					this.column++;
				}

				isBinaryValue = true;
				literal = BinaryPrefix;
			}
			else
			{
				// real_value_digits
				textBuffer.Append(firstDigit);
				// Reads the remaining decimal digits and drops underscores, so "1_000" gives
				// "1000".
				while (this.reader.Peek() == '_' || IsDecimalDigit(this.reader.Peek()))
				{
					if (this.reader.Peek() != '_')
					{
						textBuffer.Append(this.reader.GetNext());
					}
					else
					{
						char x = this.reader.GetNext();
					}

					this.column++;
				}
			}

			// A '.' counts as a decimal point only when a digit follows. Otherwise it is pushed
			// back, so "1.ToString()" lexes as 1, '.', ToString.
			if (this.reader.Peek() == '.')
			{
				char x = this.reader.GetNext();
				if (!IsDecimalDigit(this.reader.Peek()))
				{
					this.reader.UnGet();
				}
				else
				{
					isDoubleValue = true;
					// A fraction after a hex or binary literal is reported as an error rather than
					// parsed.
					if (isHexValue)
						throw new ParserException("error: hexadecimal floating point value is not allowed", this.compilationUnit);
					if (isBinaryValue)
						throw new ParserException("error: binary floating point value is not allowed", this.compilationUnit);

					textBuffer.Append('.');
					this.column++;
					while (this.reader.Peek() == '_' || IsDecimalDigit(this.reader.Peek()))
					{
						if (this.reader.Peek() != '_')
						{
							textBuffer.Append(this.reader.GetNext());
						}
						else
						{
							char x2 = this.reader.GetNext();
						}

						this.column++;
					}
				}
			}

			// An 'e' or 'E' begins an exponent with an optional sign. The exponent chars are kept
			// in textBuffer as written, for example "1e-3".
			if (ToUpperChar(this.reader.Peek()) == 'E')
			{
				//Exponent and sign
				isDoubleValue = true;

				textBuffer.Append(this.reader.GetNext());
				this.column++;
				if (this.reader.Peek() == '-' || this.reader.Peek() == '+')
				{
					textBuffer.Append(this.reader.GetNext());
					this.column++;
				}

				while (IsDecimalDigit(this.reader.Peek()))
				{
					textBuffer.Append(this.reader.GetNext());
					this.column++;
				}

				isUlongValue = true;
			}
            // At most one of F, M and D is consumed as a real-type suffix. U and L are checked
            // only when none of those matched and no fraction or exponent was read.
            if (ToUpperChar(this.reader.Peek()) == 'F')
            {
                //L|UL|LU|D|M|F

                //Real Types
                identifierBuffer.Append(this.reader.Peek());
                char x = this.reader.GetNext();
                this.column++;
                isFloatValue = true;
            }
            else if (ToUpperChar(this.reader.Peek()) == 'M')
            {
                //L|UL|LU|D|M|F

                //Real Types
                identifierBuffer.Append(this.reader.Peek());
                char x = this.reader.GetNext();
                this.column++;
                isDoubleValue = true;
            }
            else if (ToUpperChar(this.reader.Peek()) == 'D')
            {
                //L|UL|LU|D|M|F

                //Real Types
                identifierBuffer.Append(this.reader.Peek());
                char x = this.reader.GetNext();
                this.column++;
                isDecimalNumber = true;
            }
            else if (!isDoubleValue)
            {
                // Integer suffixes are read as U, L, UL or LU, in any letter case. A further
                // suffix char after these is left for Next.
                if (ToUpperChar(this.reader.Peek()) == 'U')
                {
                    //L|UL|LU|D|M|F

                    //Integer Types
                    identifierBuffer.Append(this.reader.Peek());
                    char x = this.reader.GetNext();
                    this.column++;
                    isUlongValue = true;
                }

                if (ToUpperChar(this.reader.Peek()) == 'L')
                {
                    //L|UL|LU|D|M|F

                    //Integer Types
                    identifierBuffer.Append(this.reader.Peek());
                    char x = this.reader.GetNext();
                    this.column++;
                    isLongNumber = true;
                    if (!isUlongValue)
                    {
                        if (ToUpperChar(this.reader.Peek()) == 'U')
                        {
                            //L|UL|LU|D|M|F

                            //Integer Types
                            identifierBuffer.Append(this.reader.Peek());
                            char x1 = this.reader.GetNext();
                            this.column++;
                            isUlongValue = true;
                        }
                    }
                }
            }

            // Rebuilds the literal's text; for example, "0x1_fu" becomes "0x" + "1F" + "u" =
            // "0x1Fu".
            string literalVal = textBuffer.ToString();
            scratchBuffer.Length = 0;
            scratchBuffer.Append(literal);
            scratchBuffer.Append(literalVal);
            scratchBuffer.Append(identifierBuffer.ToString());
            // A fresh NumberFormatInfo carries culture-independent settings, and the separator is
            // set to "." explicitly, so the float, decimal and double parses do not depend on the
            // current culture.
            NumberFormatInfo f = new NumberFormatInfo();
            f.NumberDecimalSeparator = ".";

            // Type selection falls through in stages: a float parse that fails moves on to
            // decimal, and a decimal parse that fails moves on to double. For example, "2.5f" ends
            // here as a Float token holding 2.5.
            if (isFloatValue)
            {
                float flt;
                if (float.TryParse(literalVal,
                    ((isHexValue) ? NumberStyles.HexNumber : NumberStyles.Number),
                    f, out flt))
                {
                    return new Token2(TokenKind.Float, 
                        flt, tokenColumn, line, offset, 
                        this.column, 
                        this.line, 
                        this.reader.Offset, 
                        scratchBuffer.ToString());
                }

                isDecimalNumber = true;
            }

            if (isDecimalNumber)
            {
                decimal dcml;
                if (decimal.TryParse(literalVal,
                    ((isHexValue) ? NumberStyles.HexNumber : NumberStyles.Number),
                    f, out dcml))
                {
                    return new Token2(TokenKind.Decimal, 
                        dcml, tokenColumn, line, offset, 
                        this.column, 
                        this.line, 
                        this.reader.Offset, 
                        scratchBuffer.ToString());
                }

                isDoubleValue = true;
            }

            // Double parsing uses NumberStyles.Any, which also allows an exponent, so "1e5" parses
            // to 100000.
            if (isDoubleValue)
            {
                return new Token2(TokenKind.Double, 
                    double.Parse(literalVal, NumberStyles.Any, f), 
                    tokenColumn, line, offset, 
                    this.column, 
                    this.line, 
                    this.reader.Offset, 
                    scratchBuffer.ToString());
            }

            // With an L suffix, ulong is tried if a U was also read, and long otherwise. A literal
            // too large for that type becomes a Double token.
            if (isLongNumber)
            {
                if (isUlongValue)
                {
                    ulong uvl;
                    if (ulong.TryParse(literalVal,
                        ((isHexValue) ? NumberStyles.HexNumber : NumberStyles.Number),
                        CultureInfo.InvariantCulture, out uvl))
                    {
                        return new Token2(TokenKind.ULong, 
                            ulong.Parse(literalVal, ((isHexValue) ? NumberStyles.HexNumber : NumberStyles.Number), CultureInfo.InvariantCulture), 
                            tokenColumn, line, offset, 
                            this.column, 
                            this.line, 
                            this.reader.Offset, 
                            scratchBuffer.ToString());
                    }

                    return new Token2(TokenKind.Double, 
                        double.Parse(literalVal, NumberStyles.Any, f), 
                        tokenColumn, line, offset, 
                        this.column, 
                        this.line, 
                        this.reader.Offset, 
                        scratchBuffer.ToString());
                }

                long lVal;
                if (long.TryParse(literalVal,
                    ((isHexValue) ? NumberStyles.HexNumber : NumberStyles.Number),
                    CultureInfo.InvariantCulture, out lVal))
                {
                    return new Token2(TokenKind.Long, 
                        long.Parse(literalVal, ((isHexValue) ? NumberStyles.HexNumber : NumberStyles.Number), CultureInfo.InvariantCulture), 
                        tokenColumn, line, offset, 
                        this.column, 
                        this.line, 
                        this.reader.Offset, 
                        scratchBuffer.ToString());
                }

                return new Token2(TokenKind.Double, 
                    double.Parse(literalVal, NumberStyles.Any, f), 
                    tokenColumn, line, offset, 
                    this.column,
                    this.line,
                    this.reader.Offset,
                    scratchBuffer.ToString());
            }

            // A U suffix without L tries uint, then ulong, then double. For example, "3000000000u"
            // fits uint and comes back with TokenKind.Int holding a uint value.
            if (isUlongValue)
            {
                uint uintVal = 0;
                ulong ulongVal = 0;
                if (uint.TryParse(literalVal,
                    ((isHexValue) ? NumberStyles.HexNumber : NumberStyles.Number),
                    CultureInfo.InvariantCulture, out uintVal))
                {
                    return new Token2(TokenKind.Int, 
                        uintVal, tokenColumn, line, offset, 
                        this.column,
                        this.line,
                        this.reader.Offset,
                        scratchBuffer.ToString());
                }

                if (ulong.TryParse(literalVal,
                    ((isHexValue) ? NumberStyles.HexNumber : NumberStyles.Number),
                    CultureInfo.InvariantCulture, out ulongVal))
                {
                    return new Token2(TokenKind.Long, 
                        ulongVal, tokenColumn, line, offset, 
                        this.column, 
                        this.line, 
                        this.reader.Offset, 
                        scratchBuffer.ToString());
                }

                return new Token2(TokenKind.Double, 
                    double.Parse(literalVal, NumberStyles.Any, f), 
                    tokenColumn, line, offset, 
                    this.column, 
                    this.line, 
                    this.reader.Offset, 
                    scratchBuffer.ToString());
            }

            int intVal = 0;
            long longVal = 0;
            ulong ulongVal2 = 0;
            IToken tok;
            // Unsuffixed binary text goes through Convert with base 2. Up to 32 digits become Int,
            // and Convert.ToInt32 reads a set top bit as a negative value. A value that overflows
            // int is retried as Long.
            if (isBinaryValue)
            {
                try
                {
                    intVal = Convert.ToInt32(literalVal, 2);
                    tok = new Token2(TokenKind.Int, 
                        intVal, tokenColumn, line, offset, 
                        this.column, 
                        this.line, 
                        this.reader.Offset, 
                        scratchBuffer.ToString());
                }
                catch (Exception)
                {
                    longVal = Convert.ToInt64(literalVal, 2);
                    tok = new Token2(TokenKind.Long, 
                        longVal, tokenColumn, line, offset, 
                        this.column, 
                        this.line, 
                        this.reader.Offset, 
                        scratchBuffer.ToString());
                }
            }
            else if (int.TryParse(literalVal,
                ((isHexValue) ? NumberStyles.HexNumber : NumberStyles.Number),
                CultureInfo.InvariantCulture, out intVal))
            {
                // Unsuffixed decimal or hex text tries int, then long, then ulong, then double.
                // "2147483648" misses int and becomes Long, while "0xFF" becomes Int 255.
                return new Token2(TokenKind.Int, 
                    intVal, tokenColumn, line, offset, 
                    this.column, 
                    this.line, 
                    this.reader.Offset, 
                    scratchBuffer.ToString());
            }
            else if (long.TryParse(literalVal,
                ((isHexValue) ? NumberStyles.HexNumber : NumberStyles.Number),
                CultureInfo.InvariantCulture, out longVal))
            {
                return new Token2(TokenKind.Long, 
                    longVal, tokenColumn, line, offset, 
                    this.column, 
                    this.line, 
                    this.reader.Offset, 
                    scratchBuffer.ToString());
            }
            else if (ulong.TryParse(literalVal,
                ((isHexValue) ? NumberStyles.HexNumber : NumberStyles.Number),
                CultureInfo.InvariantCulture, out ulongVal2))
            {
                return new Token2(TokenKind.ULong, 
                    ulongVal2, tokenColumn, line, offset, 
                    this.column, 
                    this.line, 
                    this.reader.Offset, 
                    scratchBuffer.ToString());
            }
            else
            {
                // Only a literal that fits no integer type, such as "18446744073709551616",
                // reaches this double parse.
                return new Token2(TokenKind.Double, 
                    double.Parse(literalVal, NumberStyles.Any, f), 
                    tokenColumn, line, offset, 
                    this.column, 
                    this.line, 
                    this.reader.Offset, 
                    scratchBuffer.ToString());
            }

            // Reached only from the binary branch, which sets tok instead of returning directly.
            return tok;
		}
		//---------------------------------------------------------
		private string ReadString(bool escapeBackSlash, bool checkEndQuote)
		{
			char ch = '\0';
			
			// Called after the opening quote has been read. identifierBuffer gets the quotes and
			// the text as written, so "a\tb" in the source comes back as the same six chars.
			identifierBuffer.Length = 0;
			identifierBuffer.Append('"');
			// Chars are read through entity decoding, so "&quot;" inside markup can close the
			// string.
			while (!this.reader.Eos() && (ch = this.ReadDecodedChar()) != '"')
			{
				// Each char, including a decoded entity, moves column by 1 + startLine.
				this.column += 1 + this.startLine;

				if (ch == '\\')
				{
					// In normal mode every '\' starts an escape. In interpolated mode "\{" is not
					// an escape, and the '\' is kept as a plain char.
					if ((escapeBackSlash || this.reader.Peek() != '{'))
					{
						identifierBuffer.Append('\\');
						identifierBuffer.Append(this.ReadEscapeSequence(out ch));
						continue;
					}
				}

				// A raw line break before the closing quote is reported as an error.
				if (ch == '\n' || ch == '\r')
				{
					throw new ParserException("error: return value is not allowed", this.compilationUnit);
				}

				// In interpolated mode a single '{' ends this fragment before the hole: the '{' is
				// pushed back for Next, and the fragment is closed with '"' without calling
				// PopState. A "{{" pair is kept as two chars.
				if (!escapeBackSlash && ch == '{')
				{
					if (this.reader.Peek() != '{')
					{
						this.reader.UnGet();
						this.column--;
						identifierBuffer.Append('"');
						return identifierBuffer.ToString();
					}

					identifierBuffer.Append(ch);
					ch = this.ReadDecodedChar();
					identifierBuffer.Append(ch);
				}
				else
				{
					identifierBuffer.Append(ch);
				}
			}
			this.column += 1 + this.startLine;
			
			// End of input before a closing quote throws.
			if (ch != '"')
				throw new ParserException("error: '\"' expected", this.compilationUnit);

			// Only the '}' branch in Next passes checkEndQuote, so PopState runs when a string
			// that continued after an interpolation hole reaches its end.
			if (checkEndQuote)
				this.PopState();

			identifierBuffer.Append('"');
			return identifierBuffer.ToString();
		}
		//---------------------------------------------------------
		private string ReadVerbatimString(bool escapeBackSlash)
		{
			char ch = '\0';

			// Reads raw chars with GetNext, so entities are not decoded here except for the char
			// after "{{". textBuffer holds the body between the quotes.
			textBuffer.Length = 0;
			while (!this.reader.Eos())
			{
				ch = this.reader.GetNext();

				// A '"' ends the string unless another '"' follows. A doubled quote is kept as
				// both chars, so @"a""b" keeps the body a""b.
				if (ch == '"')
				{
					if (this.reader.Peek() != '"')
						break;

					textBuffer.Append(ch);
					ch = this.reader.GetNext();
					this.column ++;
				}
				
				this.column ++;

				// Line breaks are allowed. HandleNewLine updates the line counter and swallows the
				// '\n' of "\r\n".
				if (ch == '\n' || ch == '\r')
				{
					this.HandleNewLine(ch);
				}
				else
				{
					// When the top state is Quoted, a single '{' stops the text and is pushed back
					// for Next. The early result is the body so far plus a closing '"'.
					if (ch == '{' && this.stateStack.Count > 0 && this.stateStack.Peek().state == AnalyzerState.Quoted)
					{
						if (this.reader.Peek() != '{')
						{
							this.reader.UnGet();
							textBuffer.Append('"');
							return textBuffer.ToString();
						}
						
						textBuffer.Append(ch);
						ch = this.ReadDecodedChar();
						textBuffer.Append(ch);
					}
					else
					{
						textBuffer.Append(ch);
					}
				}
			}
			// Counts the closing quote. A loop that ran out of input without one throws below.
			this.column ++;

			if (ch != '"')
				throw new ParserException("error: '\"' expected", this.compilationUnit);

			// The parameter only decides whether PopState is called; Next's '}' branch passes
			// true.
			if (escapeBackSlash)
				this.PopState();

			// The result is rebuilt as @"..." in identifierBuffer, because textBuffer holds the
			// body.
			identifierBuffer.Length = 0;
			identifierBuffer.Append('@');
			identifierBuffer.Append('"');
			identifierBuffer.Append(textBuffer.ToString());
			identifierBuffer.Append('"');
			return identifierBuffer.ToString();
		}
		//---------------------------------------------------------
		private string ReadEscapeSequence(out char outCh)
		{
			// Called with the reader just after a '\'. The returned string is the escape's source
			// text without the '\' (for example "n" or "u0041"), while outCh gets the decoded
			// char.
			textBuffer.Length = 0;
			if (this.reader.Eos())
				throw new ParserException("error: EOF is not expected", this.compilationUnit);
			
			char ch = this.reader.GetNext();

			textBuffer.Append(ch);
			this.column ++;
			
			switch (ToLowerChar(ch))
			{
				case '\'': 
					outCh = '\'';
					break;
				case '\"':
					outCh = '\"';
					break;
				case '\\':
					outCh = '\\';
					break;
				case '0':
					outCh = '\0';
					break;

				case 'a':
					outCh = '\a';
					break;
				case 'b':
					outCh = '\b';
					break;
				case 'f':
					outCh = '\f';
					break;
				case 'n':
					outCh = '\n';
					break;
				case 'r':
					outCh = '\r';
					break;
				case 't':
					outCh = '\t';
					break;
				case 'v':
					outCh = '\v';
					break;

				case 'u':
				case 'x':
					// An upper-case 'U' allows 1 + 7 hex digits, while 'u', 'x' and 'X' allow 1 +
					// 3. Fewer digits are accepted, because ReadHexEscape stops at the first
					// non-hex char.
					if (ch == 'U')
					{
						outCh = this.ReadHexEscape(textBuffer, 7);
					}
					else
					{
						outCh = this.ReadHexEscape(textBuffer, 3);
					}
					break;

				case '{':
					outCh = '{';
					break;

				// Any other char after '\' raises an error that names the char.
				default:
					outCh = '\0';

					throw new ParserException(
						string.Format(CultureInfo.CurrentCulture,
						"error: unknown escape sequence '{0}'", new object[1] { ch.ToString() }), this.compilationUnit);
			}

			return textBuffer.ToString();
		}
		//---------------------------------------------------------
		private char ReadCharLiteral()
		{
			if (this.reader.Eos())
				throw new ParserException("error: EOF is not expected", this.compilationUnit);

			// Called after the opening quote. Reads one char, or an escape if that char is '\',
			// and then expects the closing quote.
			char c = this.reader.GetNext();
			this.column ++;

			if (c == '\\')
			{
				this.ReadEscapeSequence(out c);
			}

			if (this.reader.Eos())
				throw new ParserException("error: EOF is not expected", this.compilationUnit);

			char close = this.reader.GetNext();
			// Inside a skipped section a missing closing quote is tolerated, so an apostrophe in
			// skipped text such as "don't" does not throw. The char read in the quote's place is
			// still consumed.
			if (close != '\'' && !this.isInPreprocessor)
			{
				throw new ParserException("error: \"'\" expected", this.compilationUnit);
			}
			this.column ++;

			return c;
		}
		//---------------------------------------------------------
		private void ReadComment()
		{
			// Entered from Next after a '/' that is followed by '/' or '*', so this char decides
			// the comment kind.
			char c = this.reader.GetNext();
			this.column ++;
			int line = this.column - 1;
			int state = this.line;
			
			int offset = this.reader.Offset - 1;
			switch (c)
			{
				case '*': // block comment
					{
						this.ReadBlockComment();

						// Comments in a skipped section are read but not recorded.
						if (this.isInPreprocessor)
							return;

						// CreateRegion here, and in the other CreateRegion calls, takes start and
						// end as line, column, offset, while the Token2 calls in this class pass
						// column, line, offset.
						this.compilationUnit.MiscComments.Add(
							new CommentBase(this.compilationUnit, 
								RegionFactory.CreateRegion(state, line, offset, this.line, this.column, this.reader.Offset)));
					}
					break;
				case '/':
					{
						// Input that ends right after "//" records no comment.
						if (this.reader.Eos())
							return;

						c = this.reader.GetNext();
                        switch (c)
                        {
                            case '/':
                                {
                                    // Exactly three slashes make an XML doc comment; four or more
                                    // are read as a plain line comment.
                                    if (this.reader.Peek() == '/')
                                    {
                                        // line comment
                                        this.ReadLineComment(c);
                                    }
                                    else
                                    {
                                        this.column++;// Fake token.size adjustment.
                                        // xml comment
                                        this.ReadXmlComment();
                                    }
                                }
                                break;
                            default:
                                // c is the first char after "//" and is passed on so
                                // ReadLineComment checks it first; for example, "//\n" ends at
                                // once.
                                this.ReadLineComment(c);
                                break;
                        }
                        break;
					}
				// Not reached from Next, whose check guarantees a '/' or '*' here.
				default:
					throw new ParserException("error: unspecified error", this.compilationUnit);
			}
			return;
		}
		//---------------------------------------------------------
		private void ReadXmlComment() // xml-comments
		{
			int line = this.column - 3; // three slashes
			int offset = this.line;
			int offsetOriginal = this.reader.Offset - 3; // three slashes
			
			// The -1 values mean no line break was seen. At end of input the region ends at the
			// current position instead.
			int endLine = -1, endColumn = -1, endOffset = -1;
			while (!this.reader.Eos())
			{
				char c = this.reader.GetNext();

				// The end is recorded before HandleNewLine, so the region stops at the break and
				// does not include it.
				if (c == '\n' || c == '\r')
				{
					endLine = this.line;
					endColumn = this.column;
					endOffset = this.reader.Offset - 1;

					this.HandleNewLine(c);
					break;
				}
				this.column++;
			}
			
			bool eos = this.reader.Eos();

			// These go to XmlComments rather than MiscComments. In a skipped section nothing is
			// recorded.
			if (!this.isInPreprocessor)
			{
				this.compilationUnit.XmlComments.Add(
					new CommentBase(this.compilationUnit,
						RegionFactory.CreateRegion(offset, line, offsetOriginal, -1 == endLine ? this.line : endLine, -1 == endColumn ? this.column : endColumn, -1 == endOffset ? this.reader.Offset : endOffset))
					);
			}
		}
		//---------------------------------------------------------
		private void ReadLineComment(char endChar) // single line comments 
		{
			// endChar is the first char after "//". column - 2 and Offset - 3 take the start
			// position back to the first '/'.
			int line = this.column - 2;
			int offset = this.line;
			int offsetOriginal = this.reader.Offset - 3;

			try
			{
				while (!this.reader.Eos())
				{
					// The comment ends at a line break or, in AspDirectiveMode, at a '%' followed
					// by '>'.
					if (endChar == '\n' || '\r' == endChar || (this.inComment && endChar == '%' && this.reader.Peek() == '>'))
					{
						bool hasWordBefore = this.reader.IsLettersBeforeExists(
							offsetOriginal);

						// In AspDirectiveMode the terminator is put back, so "%>" reaches
						// ReadOperator as one operator token and a line break reaches Next.
						if (this.inComment)
						{
							this.reader.UnGet();
							this.column --;
						}
						else if (!this.isEvaluatingExpression)
						{
							// Normally the line break is consumed here and the line counter
							// advances.
							this.HandleNewLine(endChar);
						}
						else
						{
							// While a condition is being evaluated, the break is put back so that
							// Next returns it as the "\n" token after the comment.
							this.reader.UnGet();
							this.column --;
						}

						return;
					}
					// A letter starts a word that ReadIdentifier consumes in one go.
					// ReadIdentifier pushes back the char after the word, and the GetNext below
					// picks it up.
					if (IsLetter(endChar))
					{
						bool hasWordBefore = this.reader.IsLettersBeforeExists(offsetOriginal);
						string tokenVal = this.ReadIdentifier(endChar);
					}

					if (!this.reader.Eos())
					{
						endChar = this.reader.GetNext();
						this.column ++;
					}
				}
			}
			finally
			{
				// The region is added in a finally block, on every exit including the return at
				// the line break, unless the section is skipped.
				if (!this.isInPreprocessor)
				{
					this.compilationUnit.MiscComments.Add(
						new CommentBase(this.compilationUnit, 
							RegionFactory.CreateRegion(offset, line, offsetOriginal, this.line, this.column, this.reader.Offset))
						);
				}
			}
		}
		//---------------------------------------------------------
		private void ReadBlockComment() // multiline comments
		{
			while (!this.reader.Eos())
			{
				char c = this.reader.GetNext();
				switch (c)
				{
					case '\n':
						this.SetLine(this.GetLine() + 1);
						this.column = 1;
						continue;
					// A '\r' followed by '\n' counts as one line break, and a lone '\r' or '\n'
					// also counts as one.
					case '\r':
						this.SetLine(this.GetLine() + 1);
						this.column = 1;
						
						// Handle "\r\n" line delimiters
						if (!this.reader.Eos())
						{
							char next = this.reader.GetNext();
							if (next != '\n')
								this.reader.UnGet();
						}
						continue;
					case '*': // blockcomment endsign
						this.lineAdvanced = false;
						this.column ++;
						
						char ch = this.reader.Peek();
						switch (ch)
						{
							case '/': // blockcomment endsign
								{
									char t = this.reader.GetNext();
									this.column ++;// Fake token.size adjustment.
									return;
								}
						}
						break;
					default:
						this.lineAdvanced = false;
						// Words are consumed through ReadIdentifier, which moves column over them.
						if (IsLetter(c))
						{
							string tokenVal = this.ReadIdentifier(c);
						}
						else
						{
							this.column ++;
						}
						continue;
				}
			}
		}
		//---------------------------------------------------------
		private IToken ReadOperator(char ch)
		{
			// The position is captured as in Next. prevNumCount keeps the entity length so that a
			// null return can undo the column change exactly.
			int offset = this.reader.Offset - 1 - this.startLine;
			int line = this.column;
			int state = this.line;
			
			this.column += 1 + this.startLine;
			int prevNumCount = this.startLine;
			this.startLine = 0;
			switch (ch)
			{
				case '*':
					{
						// Two-char forms read one more decoded char. On a miss, UnreadChar puts it
						// back, startColumn is cleared, and the token is one char wide.
						char ae = this.ReadDecodedChar();
						switch (ae)
						{
							case '=':
								this.column += 1 + this.startLine;
								this.startLine = 0;
								return new Token2(TokenKind.Operator, OperatorTokens.StarAssign, line, state, offset, this.column, this.line, this.reader.Offset);
							default:
								this.UnreadChar();
								this.startColumn = 0;
								return new Token2(TokenKind.Operator, OperatorTokens.Star, line, this.line, offset, this.column, this.line, this.reader.Offset);
						}
					}
				case '%':
					{
						char ae = this.ReadDecodedChar();
						switch (ae)
						{
							case '=':
								this.column += 1 + this.startLine;
								this.startLine = 0;
								return new Token2(TokenKind.Operator, OperatorTokens.PercentAssign, line, state, offset, this.column, this.line, this.reader.Offset);
							// "%>" gives the Unassigned38 operator.
							case '>':
								this.column += 1 + this.startLine;
								this.startLine = 0;
								return new Token2(TokenKind.Operator, OperatorTokens.Unassigned38, line, state, offset, this.column, this.line, this.reader.Offset);
							default:
								this.UnreadChar();
								this.startColumn = 0;
								return new Token2(TokenKind.Operator, OperatorTokens.Percent, line, this.line, offset, this.column, this.line, this.reader.Offset);
						}
					}
				case '^':
					{
						char ae = this.ReadDecodedChar();
						switch (ae)
						{
							case '=':
								this.column += 1 + this.startLine;
								this.startLine = 0;
								return new Token2(TokenKind.Operator, OperatorTokens.CaretAssign, line, state, offset, this.column, this.line, this.reader.Offset);
							default:
								this.UnreadChar();
								this.startColumn = 0;
								return new Token2(TokenKind.Operator, OperatorTokens.Caret, line, this.line, offset, this.column, this.line, this.reader.Offset);
						}
					}
				// '~' never combines with a following char.
				case '~':
					return new Token2(TokenKind.Operator, OperatorTokens.Tilde, line, state, offset, this.column, this.line, this.reader.Offset);
				case '=':
					{
						char ae = this.ReadDecodedChar();
						switch (ae)
						{
							case '=':
								this.column += 1 + this.startLine;
								this.startLine = 0;
								return new Token2(TokenKind.Operator, OperatorTokens.Equal, line, state, offset, this.column, this.line, this.reader.Offset);
							default:
								this.UnreadChar();
								this.startColumn = 0;
								return new Token2(TokenKind.Operator, OperatorTokens.Assign, line, this.line, offset, this.column, this.line, this.reader.Offset);
						}
					}
				case '<':
					{
						char ae = this.ReadDecodedChar();
						switch (ae)
						{
							// prevCharCount keeps the second '<''s entity length before the third
							// char is read.
							case '<':
								{
									int prevCharCount = this.startLine;
									char ae1 = this.ReadDecodedChar();
									if (ae1 == '=')
									{
										this.column += 2 + prevCharCount + this.startLine;
										this.startLine = 0;
										return new Token2(TokenKind.Operator, OperatorTokens.ShiftLeftAssign, line, state, offset, this.column, this.line, this.reader.Offset);
									}
									else
									{
										// Without '=', "<<" is a two-char ShiftLeft token: column
										// moves one more for the second '<' before the third char
										// is put back.
										this.column += prevCharCount + 1;
										this.UnreadChar();
										this.startColumn = 0;
										return new Token2(TokenKind.Operator, OperatorTokens.ShiftLeft, line, this.line, offset, this.column, this.line, this.reader.Offset);
									}
								}
							case '=':
								this.column += 1 + this.startLine;
								this.startLine = 0;
								return new Token2(TokenKind.Operator, OperatorTokens.LessOrEqual, line, this.line, offset, this.column, this.line, this.reader.Offset);
							default:
								this.UnreadChar();
								this.startColumn = 0;
								return new Token2(TokenKind.Operator, OperatorTokens.LessThan, line, this.line, offset, this.column, this.line, this.reader.Offset);
						}
					}
				case '>':
					{
						char ae = this.ReadDecodedChar();
						switch (ae)
						{
							// ">>=" becomes ShiftRightAssign, but a bare ">>" is not one token.
							// Both chars after the first '>' are put back and one GreaterThan is
							// returned, so "a>>b" yields two GreaterThan tokens.
							case '>':
								{
									int prevCharCount = this.startLine;
									char ae1 = this.ReadDecodedChar();
									if (ae1 == '=')
									{
										this.column += 2 + prevCharCount + this.startLine;
										this.startLine = 0;
										return new Token2(TokenKind.Operator, OperatorTokens.ShiftRightAssign, line, state, offset, this.column, this.line, this.reader.Offset);
									}
									else
									{
										this.UnreadChar();
										this.UnreadChar();
										this.startColumn = 0;
										return new Token2(TokenKind.Operator, OperatorTokens.GreaterThan, line, this.line, offset, this.column, this.line, this.reader.Offset);
									}
								}
							case '=':
								this.column += 1 + this.startLine;
								this.startLine = 0;
								return new Token2(TokenKind.Operator, OperatorTokens.GreaterOrEqual, line, state, offset, this.column, this.line, this.reader.Offset);
							default:
								this.UnreadChar();
								this.startColumn = 0;
								return new Token2(TokenKind.Operator, OperatorTokens.GreaterThan, line, this.line, offset, this.column, this.line, this.reader.Offset);
						}
					}
				// A lone ':' undoes the column change and returns null, so ReadPunctuator emits a
				// Colon. "::" is the only colon operator.
				case ':':
					{
						char ae = this.ReadDecodedChar();
						switch (ae)
						{
							case ':':
								this.column += 1 + this.startLine;
								this.startLine = 0;
								return new Token2(TokenKind.Operator, OperatorTokens.DoubleColon, line, state, offset, this.column, this.line, this.reader.Offset);
							default:
								this.UnreadChar();
								this.startColumn = 0;
								this.column -= prevNumCount + 1;
								return null;
						}
					}
				case '?':
					{
						char ae = this.ReadDecodedChar();
						switch (ae)
						{
							case '?':
								this.column += 1 + this.startLine;
								this.startLine = 0;
								return new Token2(TokenKind.Operator, OperatorTokens.NullCoalesce, line, state, offset, this.column, this.line, this.reader.Offset);
							default:
								this.UnreadChar();
								this.startColumn = 0;
								return new Token2(TokenKind.Operator, OperatorTokens.Question, line, this.line, offset, this.column, this.line, this.reader.Offset);
						}
					}
				case '&':
					{
						char ae = this.ReadDecodedChar();
						switch (ae)
						{
							case '&':
								this.column += 1 + this.startLine;
								this.startLine = 0;
								return new Token2(TokenKind.Operator, OperatorTokens.LogicalAnd, line, state, offset, this.column, this.line, this.reader.Offset);
							case '=':
								this.column += 1 + this.startLine;
								this.startLine = 0;
								return new Token2(TokenKind.Operator, OperatorTokens.AmpersandAssign, line, state, offset, this.column, this.line, this.reader.Offset);
							default:
								this.UnreadChar();
								this.startColumn = 0;
								return new Token2(TokenKind.Operator, OperatorTokens.Ampersand, line, this.line, offset, this.column, this.line, this.reader.Offset);
						}
					}
				case '|':
					{
						char ae = this.ReadDecodedChar();
						switch (ae)
						{
							case '=':
								this.column += 1 + this.startLine;
								this.startLine = 0;
								return new Token2(TokenKind.Operator, OperatorTokens.PipeAssign, line, state, offset, this.column, this.line, this.reader.Offset);
							case '|':
								this.column += 1 + this.startLine;
								this.startLine = 0;
								return new Token2(TokenKind.Operator, OperatorTokens.LogicalOr, line, state, offset, this.column, this.line, this.reader.Offset);
							default:
								this.UnreadChar();
								this.startColumn = 0;
								return new Token2(TokenKind.Operator, OperatorTokens.Pipe, line, this.line, offset, this.column, this.line, this.reader.Offset);
						}
					}
				case '+':
					{
						char ae = this.ReadDecodedChar();
						switch (ae)
						{
							case '+':
								this.column += 1 + this.startLine;
								this.startLine = 0;
								return new Token2(TokenKind.Operator, OperatorTokens.Increment, line, state, offset, this.column, this.line, this.reader.Offset);
							case '=':
								this.column += 1 + this.startLine;
								this.startLine = 0;
								// "+=" is returned as PlusGreater, and "-=" below as MinusLess.
								return new Token2(TokenKind.Operator, OperatorTokens.PlusGreater, line, state, offset, this.column, this.line, this.reader.Offset);
							default:
								this.UnreadChar();
								this.startColumn = 0;
								return new Token2(TokenKind.Operator, OperatorTokens.Plus, line, state, offset, this.column, this.line, this.reader.Offset);
						}
					}
				case '-':
					{
						char ae = this.ReadDecodedChar();
						switch (ae)
						{
							case '-':
								this.column += 1 + this.startLine;
								this.startLine = 0;
								return new Token2(TokenKind.Operator, OperatorTokens.Decrement, line, state, offset, this.column, this.line, this.reader.Offset);
							case '=':
								this.column += 1 + this.startLine;
								this.startLine = 0;
								return new Token2(TokenKind.Operator, OperatorTokens.MinusLess, line, state, offset, this.column, this.line, this.reader.Offset);
							case '>':
								this.column += 1 + this.startLine;
								this.startLine = 0;
								return new Token2(TokenKind.Operator, OperatorTokens.Arrow, line, state, offset, this.column, this.line, this.reader.Offset);
							default:
								this.UnreadChar();
								this.startColumn = 0;
								return new Token2(TokenKind.Operator, OperatorTokens.Minus, line, state, offset, this.column, this.line, this.reader.Offset);
						}
					}
				case '/':
					{
						char ae = this.ReadDecodedChar();
						switch (ae)
						{
							case '=':
								this.column += 1 + this.startLine;
								this.startLine = 0;
								return new Token2(TokenKind.Operator, OperatorTokens.SlashAssign, line, state, offset, this.column, this.line, this.reader.Offset);
							default:
								this.UnreadChar();
								this.startColumn = 0;
								return new Token2(TokenKind.Operator, OperatorTokens.Slash, line, state, offset, this.column, this.line, this.reader.Offset);
						}
					}
				case '!':
					{
						char ae = this.ReadDecodedChar();
						switch (ae)
						{
							case '=':
								this.column += 1 + this.startLine;
								this.startLine = 0;
								return new Token2(TokenKind.Operator, OperatorTokens.NotEqual, line, state, offset, this.column, this.line, this.reader.Offset);
							default:
								this.UnreadChar();
								this.startColumn = 0;
								return new Token2(TokenKind.Operator, OperatorTokens.Bang, line, state, offset, this.column, this.line, this.reader.Offset);
						}
					}
				// For chars that are not operators, column is restored, entity length included,
				// and null is returned so that ReadPunctuator can try them.
				default:
					this.column--;
					this.column -= prevNumCount;
					return null;
			}
		}
		//---------------------------------------------------------
		private IToken ReadPunctuator(char ch)
		{
			// A single-char punctuator takes one column plus any entity length, and a null return
			// undoes that. Next handles '@' itself; other unmatched chars produce no token.
			int offset = this.reader.Offset - 1 - this.startLine;
			int line = this.column;
			int state = this.line;

			this.column += 1 + this.startLine;
			int prevNumCount = this.startLine;
			this.startLine = 0;
			switch (ch)
			{
				case ';':
					return new Token2(TokenKind.Punctuation, PunctuatorTokens.Semicolon, line, state, offset, this.column, this.line, this.reader.Offset);
				case ':':
					return new Token2(TokenKind.Punctuation, PunctuatorTokens.Colon, line, state, offset, this.column, this.line, this.reader.Offset);
				case '{':
					return new Token2(TokenKind.Punctuation, PunctuatorTokens.LeftBrace, line, state, offset, this.column, this.line, this.reader.Offset);
				case '}':
					return new Token2(TokenKind.Punctuation, PunctuatorTokens.RightBrace, line, state, offset, this.column, this.line, this.reader.Offset);
				case '(':
					return new Token2(TokenKind.Punctuation, PunctuatorTokens.LeftParen, line, state, offset, this.column, this.line, this.reader.Offset);
				case ')':
					return new Token2(TokenKind.Punctuation, PunctuatorTokens.RightParen, line, state, offset, this.column, this.line, this.reader.Offset);
				case '[':
					return new Token2(TokenKind.Punctuation, PunctuatorTokens.LeftBracket, line, state, offset, this.column, this.line, this.reader.Offset);
				case ']':
					return new Token2(TokenKind.Punctuation, PunctuatorTokens.RightBracket, line, state, offset, this.column, this.line, this.reader.Offset);
				case ',':
					return new Token2(TokenKind.Punctuation, PunctuatorTokens.Comma, line, state, offset, this.column, this.line, this.reader.Offset);
				// A '.' followed by a digit starts a number such as ".5".
				case '.':
					if (IsDecimalDigit(this.reader.Peek()))
					{
						// Reset token.size
						this.UnreadChar();
						// UnreadChar has pushed back the '.' itself. Column drops to one before
						// the dot's column, adjusted by any entity length, because ReadNumber adds
						// 1 + startLine for the '0' it is handed.
						this.column = this.column - 2 - this.startColumn;
						this.startLine = this.startColumn;
						// ReadNumber gets '0' as its first digit and then reads ".5" from the
						// reader, so the value is 0.5 and the rebuilt text is "0.5". column + 1 is
						// the dot's column.
						return this.ReadNumber('0', this.column + 1);
					}
					else
					{
						return new Token2(TokenKind.Punctuation, PunctuatorTokens.Dot, line, state, offset, this.column, this.line, this.reader.Offset);
					}
				default:
					this.column -= 1 + prevNumCount;
					return null;
			}
		}
		//---------------------------------------------------------
		private void ProcessDirective(string tokenVal, int line, int offset, out IToken token)
		{
			// token stays null unless EvaluateCondition hands back a token it read ahead.
			token = null;
			string val = string.Empty;
			// tokenVal includes the '#' and is lower-case.
			switch (tokenVal)
			{
				// #define and #undef both write to DefineConstants, #undef with false. A name that
				// is undefined is therefore kept as a key with the value false.
				case "#define":
					val = this.ReadDirectiveArgument();
					if (this.compilationUnit.DefineConstants.ContainsKey(val))
					{
						this.compilationUnit.DefineConstants[val] = true;
					}
					else
					{
						this.compilationUnit.DefineConstants.Add(val, true);
					}
					break;
				case "#undef":
					val = this.ReadDirectiveArgument();
					if (this.compilationUnit.DefineConstants.ContainsKey(val))
					{
						this.compilationUnit.DefineConstants[val] = false;
					}
					else
					{
						this.compilationUnit.DefineConstants.Add(val, false);
					}
					break;
				// An #if inside a skipped section pushes an entry that is both skipped and taken,
				// without evaluating it, so its #elif and #else branches stay skipped as well.
				// SkipLine then discards the condition text.
				case "#if":
				{
					if (this.conditionalStack.Count > 0 && this.conditionalStack.Peek() != null)
					{
						if (this.conditionalStack.Peek().SkipSection)
						{
							this.conditionalStack.Push(new PpConditional(true, true));

							this.SkipLine();
							break;
						}
					}

					// Otherwise the condition decides. True pushes an entry that is not skipped
					// and counts as taken; false pushes one that is skipped and not yet taken.
					bool valid = this.EvaluateCondition(out token);

					this.conditionalStack.Push(new PpConditional(!valid, valid));
					break;
				}
				case "#elif":
				{
					// #elif evaluates only while no earlier branch of its #if was taken. In "#if A
					// / #elif B / #elif C" with A false and B true, B is evaluated and taken, and
					// C is then skipped unread.
					if (this.conditionalStack.Peek() == null || !this.conditionalStack.Peek().PpSectionProcessed)
					{
						bool valid = this.EvaluateCondition(out token);

						if (this.conditionalStack.Peek() != null)
							this.conditionalStack.Peek().SkipSection = !valid;

						if (valid && this.conditionalStack.Peek() != null && !this.conditionalStack.Peek().PpSectionProcessed)
						{
							this.conditionalStack.Peek().PpSectionProcessed = true;
						}
					}
					else
					{
						// A branch has already been taken, so this one is skipped and its
						// condition text is discarded.
						if (this.conditionalStack.Peek() != null)
							this.conditionalStack.Peek().SkipSection = true;

						this.SkipLine();
					}
					break;
				}
				case "#else":
					// #else does nothing when the enclosing entry, Peek(1), is null or skipping.
					// The current entry then keeps the skip state it was pushed with, as in "#if A
					// / #if B / #else" with A false.
					if (this.conditionalStack.Count > 1 && (this.conditionalStack.Peek(1) == null || this.conditionalStack.Peek(1).SkipSection))
					{
						//parent skipping found
						break;
					}

					// Otherwise the else body is kept exactly when no branch was taken, and the
					// entry is then marked taken. With "#if A ... #else ... #endif" and A false,
					// this sets skip to false and taken to true.
					if (this.conditionalStack.Peek() != null)
						this.conditionalStack.Peek().SkipSection = this.conditionalStack.Peek().PpSectionProcessed;

					if (!((this.conditionalStack.Peek() != null && this.conditionalStack.Peek().PpSectionProcessed) || this.conditionalStack.Peek() == null))
					{
						this.conditionalStack.Peek().PpSectionProcessed = true;
					}
					break;
				
				case "#endif":
					// An #endif with no open #if is ignored.
					if (this.conditionalStack.Count > 0)
					{
						PpConditional c = this.conditionalStack.Pop();
					}
					break;
				
				case "#region":
				{
					this.SkipToEndOfLine();
					// rline holds a column and rcol an offset, both taken before ReadRegionName
					// reads the rest of the line.
					int rline = this.column;
					int rcol = this.reader.Offset;

					// The name is the rest of the line as read, spaces included and untrimmed.
					string regionName = this.ReadRegionName();

					this.tokenBuilder.Push(
							new NamedScope(
								regionName, 
								RegionFactory.CreateRegion(this.line, rline, rcol, this.line, this.column, this.reader.Offset), 
								RegionFactory.CreateRegion(this.line, this.column, this.reader.Offset, this.line, this.column, this.reader.Offset)));
					break;
				}
				case "#endregion":
					// An #endregion with no open region is ignored. Regions close innermost first,
					// so a nested region is added to PPRegions before its parent.
					if (this.tokenBuilder != null && this.tokenBuilder.GetCount() > 0)
					{
						IPPRegion r = this.tokenBuilder.Pop();
						this.compilationUnit.PPRegions.Add(r);
						// Index is the region's position in PPRegions, set right after it is
						// added.
						r.Index = this.compilationUnit.PPRegions.Count - 1;
						r.Region.EndLine = this.line;
						// The end is moved back by the directive text's length, 10 for
						// "#endregion", toward the directive's start.
						r.Region.EndColumn = this.column - tokenVal.Length;
						r.Region.EndOffset = this.reader.Offset - tokenVal.Length;
					}

					this.SkipLine();
					break;
				default:
					this.SkipLine();
					break;
			}
		}
		//---------------------------------------------------------
		private bool EvaluateCondition(out IToken outToken)
		{
			// Returns true only when ConditionalExpression yields a bool true; a null or non-bool
			// value counts as false.
			outToken = null;
			TokenList tokenList = null;

			bool isNextTokenProvided = false;
			// With no previous token, Next is called here to read the next token, normally the
			// condition's first. That token then starts the TokenList and is kept.
			if (this.lastToken == null)
			{
				isNextTokenProvided = true;
				this.lastToken = this.Next();
			}
			// The TokenList is built over this lexer, seeded with an EndOfFile token and the most
			// recent token Next built.
			tokenList = new TokenList(this, new Token2(TokenKind.EndOfFile, null), this.lastToken);
			bool oldSkipPreference = false;
			try
			{
				// The top entry's SkipSection is forced false while the list takes its first step.
				// Next copies that flag on entry, and this keeps tokens pulled during the step
				// from being dropped, for example in an #elif after an untaken branch.
				if (this.conditionalStack.Count > 0)
				{
					if (this.conditionalStack.Peek() != null)
					{
						// HACK: For now we always will process the #if statements - without this hack we could NOT process #if statements located in #if #else statements
						oldSkipPreference = this.conditionalStack.Peek().SkipSection;
						this.conditionalStack.Peek().SkipSection = false;
					}
				}
				// HACK: It is dirty yes but the first token has to be returned by the newly created reader
				// The source reader needs to get out this artificial token so we "process" it
				if (!isNextTokenProvided)
				{
					// Here lastToken is the token built before the directive, not part of the
					// condition, so it is stepped over.
					tokenList.GetNext();
				}
			}
			finally
			{
				// The flag is restored even if that step throws.
				if (this.conditionalStack.Count > 0)
				{
					if (this.conditionalStack.Peek() != null)
					{
						this.conditionalStack.Peek().SkipSection = oldSkipPreference;
					}
				}
			}
			//process preprocessing expression
			try
			{
				// From here on Next emits line breaks as tokens, until the outer finally clears
				// the flag.
				this.isEvaluatingExpression = true;
				IPreprocessingExpression ppExp = new ConditionalExpression(this.compilationUnit, tokenList);
				
				try
				{
					// The flag is forced false again for the whole expression, for the same reason
					// as above, and restored afterwards.
					if (this.conditionalStack.Count > 0)
					{
						if (this.conditionalStack.Peek() != null)
						{
							oldSkipPreference = this.conditionalStack.Peek().SkipSection;
							this.conditionalStack.Peek().SkipSection = false;
						}
					}
					int line = this.line;
					ppExp.ProcessExpression();

					// When evaluation has moved past the directive's line and read into the next
					// one, one more token is taken from the list to see what was read ahead.
					if (this.line > line && this.column > 1)
					{
						IToken lastToken = tokenList.GetNext();

						// That token is handed back, and passed to SetStartToken, only for a true
						// condition and a token that starts after the directive's line.
						if (ppExp.Value != null && ppExp.Value is bool && (bool) ppExp.Value && lastToken != null && lastToken.Region != null && lastToken.Region.StartLine > line)
						{
							outToken = lastToken;
							this.compilationUnit.SetStartToken(outToken);
						}
					}
				}
				finally
				{
					if (this.conditionalStack.Count > 0)
					{
						if (this.conditionalStack.Peek() != null)
						{
							this.conditionalStack.Peek().SkipSection = oldSkipPreference;
						}
					}
				}
				
				bool result = false;
				if (ppExp.Value != null && ppExp.Value is bool)
				{
					result = (bool) ppExp.Value;
				}
				return result;
			}
			finally
			{
				// Cleared on every exit, including exceptions thrown while the expression is
				// processed.
				this.isEvaluatingExpression = false;
			}
		}
		//---------------------------------------------------------
		private void SkipLine()
		{
			// Consumes everything through the next line break, counting "\r\n" as one, which
			// discards a directive's remaining text.
			while (!this.reader.Eos())
			{
				char ch = this.reader.GetNext();
				this.column ++;
				if (ch == '\n' || ch == '\r')
				{
					this.HandleNewLine(ch);
					break;
				}
			}
		}
		//---------------------------------------------------------
		private string ReadRegionName()
		{
			char a = '\0';

			// Reads up to a line break and leaves the break unread. End of input also ends the
			// name.
			textBuffer.Length = 0;
			while (!this.reader.Eos())
			{
                // reading region name
				a = this.reader.GetNext();
                this.column++;
                if (a == '\r' || a == '\n')
				{
					this.reader.UnGet();
					this.column --;
					break;
				}
				textBuffer.Append(a);
			}
			return textBuffer.ToString();
		}
		//---------------------------------------------------------
		private void HandleNewLine(char ch) // eol detector
		{
			// Advances the line and resets column to 1. If the break was '\r' and a '\n' follows,
			// the '\n' is consumed, so "\r\n" counts once while "\n\r" counts as two breaks.
			this.SetLine(this.GetLine() + 1);
			this.column = 1;

			if (!this.reader.Eos())
			{
				char ae = this.reader.GetNext();
				if (ch != '\r' || ae != '\n')
				{
					this.reader.UnGet();
				}
			}
		}
		//---------------------------------------------------------
		private char ReadDecodedChar()
		{
			// When DecodeHtmlEntities is on, an '&' starts a lookahead for &#NNN;, &amp;, &quot;,
			// &lt;, &gt; or &nbsp;; on a match the entity is consumed and startLine holds how many
			// extra source chars it took, so callers advance column by 1 + startLine and back
			// offsets up by startLine.
			char ch = this.reader.GetNext();

			// With decoding off, the char is returned as read and startLine is left untouched.
			if (this.atLineStart)
			{
				if (ch == '&')
				{
					// Reset here so that a failed match leaves startLine at 0.
					this.startLine = 0;
					int numsCount = 0;
					char incomingChar = ch;
					ch = ToLowerChar(this.reader.Peek());
					switch (ch)
					{
						case '#':
							{
								// Only up to three decimal digits are read, and the code must be
								// in 1..255, so "&#65;" yields 'A' with startLine 4, while
								// "&#1234;" or "&#0;" is pushed back and the '&' is returned as
								// is.
								int numNodes = 0;
								char x = this.reader.GetNext();
								numsCount++;
								scratchBuffer.Length = 0;
								numNodes = 0;
								while (IsDecimalDigit(this.reader.Peek()) && numNodes < 3)
								{
									scratchBuffer.Append(this.reader.GetNext());
									numsCount++;
									numNodes++;
								}

								if (scratchBuffer.Length > 0)
								{
									numNodes = int.Parse(scratchBuffer.ToString(), NumberStyles.Number, CultureInfo.InvariantCulture);
								}

								if (this.reader.Peek() == ';' && numNodes > 0 && numNodes < 0x100)
								{
									//Move the point to other char to process the remaining
									char y = this.reader.GetNext();
									numsCount++;

									ch = Convert.ToChar(numNodes);
									this.startLine = numsCount;
									break;
								}
								else
								{
									// numsCount holds every char read after the '&', and that
									// count is what UnGetChars is given.
									this.UnGetChars(numsCount);
									ch = incomingChar;
									break;
								}
							}
						case 'a':
							// The first letter after '&' is consumed and passed to MatchKeyword
							// together with the full pattern, the ';' included.
							if (this.MatchKeyword(this.reader.GetNext(), "amp;"))
							{
								ch = '&';
								// "&amp;" is five source chars for one decoded char, so four extra
								// are recorded; the other entities follow the same rule ("&quot;"
								// 5, "&lt;" 3).
								this.startLine = 4;
							}
							else
							{
								// On no match the '&' itself is returned.
								ch = incomingChar;
							}
							break;
						case 'q':
							if (this.MatchKeyword(this.reader.GetNext(), "quot;"))
							{
								ch = '"';
								this.startLine = 5;
							}
							else
							{
								ch = incomingChar;
							}
							break;
						case 'l':
							if (this.MatchKeyword(this.reader.GetNext(), "lt;"))
							{
								ch = '<';
								this.startLine = 3;
							}
							else
							{
								ch = incomingChar;
							}
							break;
						case 'g':
							if (this.MatchKeyword(this.reader.GetNext(), "gt;"))
							{
								ch = '>';
								this.startLine = 3;
							}
							else
							{
								ch = incomingChar;
							}
							break;
						case 'n':
							if (this.MatchKeyword(this.reader.GetNext(), "nbsp;"))
							{
								// A decoded "&nbsp;" is a plain space, so Next treats it as
								// whitespace.
								ch = ' ';
								this.startLine = 5;
							}
							else
							{
								ch = incomingChar;
							}
							break;
						default:
							ch = incomingChar;
							break;
					}
				}
			}

			return ch;
		}
		//--------------------------------------------------------- 
		private void UnreadChar()
		{
			// Both entity counts are cleared before stepping back one char.
			this.startLine = 0;
            this.startColumn = 0;
			
			this.reader.UnGet();
			// When the pushed-back char is the ';' that ends an entity, the scan walks left over
			// the entity body; startColumn gets the entity's length when a leading '&' is found,
			// otherwise keep reads the walked-over chars again.
			if (this.atLineStart)
			{
				if (this.reader.Peek() == ';')
				{
					this.reader.UnGet();

					// numsCount starts at 1 for the ';' already stepped over, so
					// SkipChars(numsCount) restores the reader to the pushed-back char.
					int numsCount = 1;
					char ch = ToLowerChar(this.reader.Peek());
					bool keep = false;
					// Numeric form: up to three digits, then '#', then '&'. For "&#65;" that is
					// four steps back past the ';', with the reader left at the '&'.
					if (IsDecimalDigit(ch))
					{
						int numNodes = 0;
						while (IsDecimalDigit(this.reader.Peek()) && numNodes < 3)
						{
							this.reader.UnGet();
							numsCount ++;
							numNodes ++;
						}
						if (this.reader.Peek() == '#')
						{
							this.reader.UnGet();
							numsCount ++;
							if (this.reader.Peek() == '&')
							{
								// On a match the reader stays at the '&', so the next
								// ReadDecodedChar decodes the whole entity again, and startColumn
								// equals the startLine that decoding produces.
								this.startColumn = numsCount;
							}
							else
							{
								keep = true;
							}
						}
						else
						{
							keep = true;
						}
					}
					else if (ch == 'p')
					{
						this.reader.UnGet();
						numsCount ++;
						ch = ToLowerChar(this.reader.Peek());
						if (ch == 'm')
						{
							string am = "mp";
							// Two more steps back reach the "&a" of "&amp", giving a five-char
							// string to compare.
							for (int i = 1; i >= 0; i --)
							{
								this.reader.UnGet();
								numsCount ++;
								am = ToLowerChar(this.reader.Peek()).ToString() + am;
							}
							if (string.Equals(am, "&amp"))
							{
								this.startColumn = numsCount;
							}
							else
							{
								keep = true;
							}
						}
						else if (ch == 's')
						{
							// "&nbsp" needs three more steps after "sp", which gives startColumn
							// 5.
							string anb = "sp";
							for (int i = 2; i >= 0; i --)
							{
								this.reader.UnGet();
								numsCount ++;
								anb = ToLowerChar(this.reader.Peek()).ToString() + anb;
							}
							if (string.Equals(anb, "&nbsp"))
							{
								this.startColumn = numsCount;
							}
							else
							{
								keep = true;
							}
						}
						else
						{
							keep = true;
						}
					}
					else if (ch == 't')
					{
						this.reader.UnGet();
						numsCount ++;
						ch = ToLowerChar(this.reader.Peek());
						if (ch == 'o')
						{
							// "&quot" is checked the same way and also gives 5.
							string anb = "ot";
							for (int i = 2; i >= 0; i --)
							{
								this.reader.UnGet();
								numsCount ++;
								anb = ToLowerChar(this.reader.Peek()).ToString() + anb;
							}
							if (string.Equals(anb, "&quot"))
							{
								this.startColumn = numsCount;
							}
							else
							{
								keep = true;
							}
						}
						else if (ch == 'l' || ch == 'g')
						{
							// For "&lt" or "&gt" one more step back has to land on '&' to count as
							// an entity.
							this.reader.UnGet();
							numsCount ++;
							ch = ToLowerChar(this.reader.Peek());
							if (ch == '&')
							{
								this.startColumn = numsCount;
							}
							else
							{
								keep = true;
							}
						}
						else
						{
							keep = true;
						}
					}
					else
					{
						keep = true;
					}
					if (keep)
					{
						this.SkipChars(numsCount);
					}
				}
			}
		}
		//---------------------------------------------------------
		private char ReadHexEscape(StringBuilder sb, int num)
		{
			int rslt;
			// sb already holds the escape letter from ReadEscapeSequence. The first char after it
			// must be a hex digit, or the escape is reported as an error.
			char ch = this.reader.GetNext();
			this.column ++;
			int d = HexDigits.IndexOf(ToUpperChar(ch));
			
			if (d < 0)
				throw new ParserException(string.Format(CultureInfo.CurrentCulture, "error: invalid char '{0}'", new object[1] { ch.ToString() }), this.compilationUnit);
			
			sb.Append(ch);
			// Up to num more hex digits are read; a non-hex char is pushed back and ends the
			// escape.
			for (int index = 0; index < num; index ++)
			{
				ch = this.reader.GetNext();
				this.column ++;

				int value = HexDigits.IndexOf(ToUpperChar(ch));
				if (value >= 0)
				{
					sb.Append(ch);
					d = value * (16 * (index + 1)) + d;
				}
				else
				{
					this.column --;
					this.reader.UnGet();
					break;
				}
			}

			try
			{
				// Substring(1) drops the escape letter, so "u0041" gives "0041", which parses as
				// hex 65 and returns 'A'.
				string s = sb.ToString().Substring(1);

				if (int.TryParse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rslt))
				{
					return (char) rslt;
				}
			}
			catch (Exception)
			{
			}

			// Reached only if that parse fails.
			return (char) d;
		}
		//---------------------------------------------------------
		public bool AspDirectiveMode
		{
			// Backed by inComment. When it is set, ReadLineComment also ends at "%>" and leaves it
			// for Next.
			get { return this.inComment; }
			set { this.inComment = value; }
		}
		//---------------------------------------------------------
		public bool DecodeHtmlEntities
		{
			// Backed by atLineStart. When it is set, ReadDecodedChar decodes the entities it knows
			// and UnreadChar steps back over a whole entity.
			get { return this.atLineStart; }
			set { this.atLineStart = value; }
		}
	}
}
