/*
 * Main loop of a line-oriented Basic-style lexer that turns an IReader into tokens carrying line,
 * column and offset spans. Next reads decoded characters one at a time and dispatches on the first
 * one: line breaks, '_' continuations, '#' directives and literals, bracketed identifiers, words,
 * numbers, '&' literals, apostrophe comments, strings and interpolation pieces. Operators and
 * punctuators are handed to ReadPreprocessingOperatorOrPunctuator and ReadPunctuator. While the
 * top conditional entry marks its section as skipped, tokens are still read to keep positions
 * right but are not returned, and directives are handled in the same loop, so a skipped block ends
 * at its closing directive. Comments and regions go to the compilation unit rather than the token
 * stream.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
    internal sealed partial class PreprocessingLexer2 : TokenAnalyzerBase
    {
        /// <summary>
        /// Digit set used for "&amp;O" octal literals in StandardReadDigit.
        /// </summary>
        private const string OctalDigits = "01234567";

        /// <summary>
        /// Kind codes passed as the first Token argument. EndOfLineKind marks the token Next
        /// returns for a line break, and EndOfFileKind ends the stream; an EndOfFileKind token is
        /// also given to each TokenList built for a directive expression.
        /// </summary>
        private const int IdentifierKind = 1;
        private const int KeywordKind = 2;
        private const int OperatorKind = 3;
        private const int PunctuatorKind = 4;
        private const int LiteralKind = 5;
        private const int CharLiteralKind = 6;
        private const int IntegerKind = 7;
        private const int LongKind = 8;
        private const int DoubleKind = 9;
        private const int DecimalKind = 10;
        private const int SingleKind = 11;
        private const int EndOfLineKind = 12;
        private const int EndOfFileKind = 13;
        private const int InterpolationKind = 14;

        /// <summary>
        /// When true, an apostrophe is returned as a literal token instead of starting a comment.
        /// </summary>
        private bool xmlLiteralContext;

        /// <summary>
        /// Creates empty conditional, region and interpolation state stacks; every other field
        /// keeps its default.
        /// </summary>
        public PreprocessingLexer2(IReader reader)
        {
            this.reader = reader;
            this.keywords = new KeywordNames();
            this.conditionalStack = new PreprocessingConditionalStack();
            this.tokenBuilder = new RegionStack();
            this.stateStack = new Stack<TokenAnalyzerBase.StateEntry>();
        }

        public bool XmlLiteralContext
        {
            get
            {
                return this.xmlLiteralContext;
            }

            set
            {
                this.xmlLiteralContext = value;
            }
        }

        /// <summary>
        /// Leaves any open XML literal or interpolation context, so the next token is read
        /// as ordinary code.
        /// </summary>
        internal void ResetAnalyzer()
        {
            this.stateStack.Clear();
            this.xmlLiteralContext = false;
        }

        /// <summary>
        /// AspMode is stored in inComment. While it is true, "%&gt;" ends a comment, is not taken
        /// as an identifier's type character, and stops a number suffix, so the closing marker
        /// stays whole for the operator reader.
        /// </summary>
        public bool AspMode
        {
            get
            {
                return this.inComment;
            }

            set
            {
                this.inComment = value;
            }
        }

        /// <summary>
        /// DecodeEntities is stored in atLineStart and switches entity decoding on in
        /// GetCurrentChar, Peek and ResetCurrentToken.
        /// </summary>
        public bool DecodeEntities
        {
            get
            {
                return this.atLineStart;
            }

            set
            {
                this.atLineStart = value;
            }
        }

        /// <summary>
        /// Returns the next visible token, or an EndOfFileKind token once input runs out. Most
        /// paths store their token in lastToken, which ReadIfBody and ReadDefineBody use as the
        /// start of a directive expression. A branch that reads a comment, or a character no reader
        /// accepts, produces no token, and the loop continues.
        /// </summary>
        public override IToken Next()
        {
            // isInPreprocessor follows SkipSection of the innermost conditional. While it is true,
            // tokens are built but the loop carries on instead of returning them.
            if (this.conditionalStack.Count > 0)
            {
                if (this.conditionalStack.Peek() != null)
                {
                    this.isInPreprocessor = this.conditionalStack.Peek().SkipSection;
                }
            }

            bool eolReturned = false;
            int startOffset = this.reader.Offset - 1 - this.startLine;
            while (!this.reader.Eos())
            {
                char ch = this.GetCurrentChar();
                // Column moves by one for the decoded character plus the extra characters of an
                // entity, so "&amp;" counted as one character moves the column by 5.
                this.column += this.startLine + 1;
                // skippedChars keeps this character's entity count for start-position arithmetic
                // after startLine has been cleared.
                int skippedChars = this.startLine;

                this.startLine = 0;

                if (IsWhiteSpace(ch))
                {
                    // A line break yields an EndOfLineKind token, with "\r\n" consumed as one
                    // break. Its start column and line are taken before the line counter moves, so
                    // the token sits on the line that ended.
                    if ('\n' == ch || '\r' == ch)
                    {
                        int eolColumn = this.column - 1 - skippedChars;
                        int eolLine = this.line;

                        SetLine(GetLine() + 1);
                        this.column = 1;
                        if (!this.reader.Eos())
                        {
                            char ch2 = this.reader.GetNext();
                            if (ch != '\r' || ch2 != '\n')
                            {
                                this.reader.UnGet();
                            }
                        }

                        // In a skipped section eolReturned stops further line breaks read during
                        // the same call from replacing lastToken; any other token clears it again.
                        if (!eolReturned)
                        {
                            eolReturned = true;
                            this.lastToken = new Token(EndOfLineKind, "\n", eolColumn, eolLine, startOffset + 1, this.column, this.line, this.reader.Offset);
                            if (!this.isInPreprocessor)
                            {
                                return this.lastToken;
                            }
                        }
                    }
                }
                else
                {
                    this.lineAdvanced = false;
                    // '_' followed by a non-blank starts an identifier such as "_name". Followed
                    // by blanks, it is a line continuation: blanks up to the line break are
                    // consumed, the break is counted, and Next calls itself to return the first
                    // token of the next line, so no end-of-line token appears. Any other character
                    // after the blanks throws.
                    if (ch == '_')
                    {
                        if (this.reader.Eos())
                        {
                            throw new ParserException("error: EOF is not expected", this.compilationUnit);
                        }

                        startOffset = this.reader.Offset - 1 - skippedChars;

                        ch = this.GetCurrentChar();
                        this.column += this.startLine + 1;
                        int nextSkippedChars = this.startLine;

                        this.startLine = 0;
                        if (!IsWhiteSpace(ch))
                        {
                            // The character after '_' is pushed back and its column step removed,
                            // so ReadIdentifierString starts from '_' and reads that character
                            // again.
                            this.ResetCurrentToken();
                            this.column -= this.startColumn + 1;
                            this.startColumn = 0;

                            int identifierColumn = this.column - 1 - nextSkippedChars;
                            int identifierLine = this.line;
                            string identifier = this.ReadIdentifierString('_');

                            eolReturned = false;
                            this.lastToken = new Token(IdentifierKind, identifier, identifierColumn, identifierLine, startOffset, this.column, this.line, this.reader.Offset);
                            if (this.isInPreprocessor)
                            {
                                continue;
                            }

                            return this.lastToken;
                        }

                        while (IsWhiteSpace(ch))
                        {
                            if ('\n' == ch || '\r' == ch)
                            {
                                if (!this.reader.Eos())
                                {
                                    char ch2 = this.reader.GetNext();
                                    if (ch != '\r' || ch2 != '\n')
                                    {
                                        this.reader.UnGet();
                                    }
                                }

                                SetLine(GetLine() + 1);
                                this.column = 1;
                                break;
                            }

                            if (this.reader.Eos())
                            {
                                break;
                            }

                            ch = this.GetCurrentChar();
                            this.column += this.startLine + 1;
                            this.startLine = 0;
                        }

                        if ('\n' != ch && '\r' != ch)
                        {
                            throw new ParserException("error: EOF expected", this.compilationUnit);
                        }

                        this.lineAdvanced = false;
                        this.lastToken = this.Next();
                        if (!this.isInPreprocessor)
                        {
                            return this.lastToken;
                        }
                    }
                    else if (ch == '#')
                    {
                        // Blanks after '#' are skipped with raw reads. A digit next starts a
                        // '#'-delimited literal whose text is read raw up to the closing '#' and
                        // returned with both '#' signs. A line break inside it throws.
                        while (IsWhiteSpace(ch = this.reader.GetNext()))
                        {
                            this.column++;
                        }

                        this.column++;

                        if (IsDecimalDigit(ch))
                        {
                            int literalColumn = this.column - 2;

                            textBuffer.Length = 0;
                            textBuffer.Append(ch);

                            while (!this.reader.Eos() && (ch = this.reader.GetNext()) != '#')
                            {
                                this.column++;
                                if (ch == '\n' || ch == '\r')
                                {
                                    throw new ParserException("error: next char is over end of string", this.compilationUnit);
                                }

                                textBuffer.Append(ch);
                            }

                            this.lastToken = new Token(LiteralKind, '#' + textBuffer.ToString() + '#', literalColumn, this.line, startOffset, ++this.column, this.line,
                                                    this.reader.Offset);
                            if (!this.isInPreprocessor)
                            {
                                return this.lastToken;
                            }
                        }
                        else
                        {
                            // With an interpolation state open, a ',' after '#' that is followed
                            // by a digit is read as a number starting at that digit. That token is
                            // returned even in a skipped section.
                            if (ch == ',')
                            {
                                if (this.stateStack.Count > 0)
                                {
                                    if (IsDecimalDigit(this.reader.Peek()))
                                    {
                                        this.column++;
                                        ch = this.reader.GetNext();
                                        this.lastToken = this.StandardReadDigit(ch, this.column);
                                        return this.lastToken;
                                    }
                                }
                            }

                            // Otherwise the text after '#' names a directive. ReadString re-reads
                            // the character just taken and returns the name lowercased, with
                            // "else" and "end" joined to the word that follows them.
                            this.column++;
                            string stringValue = this.ReadString();

                            IToken directiveToken = null;
                            this.GetKeywordToken("#" + stringValue, out directiveToken);
                            // The directive may have pushed or popped a conditional, so skipping
                            // is re-derived at once for the tokens that follow. With the stack
                            // empty, nothing is skipped.
                            if (this.conditionalStack.Count > 0)
                            {
                                if (this.conditionalStack.Peek() != null)
                                {
                                    this.isInPreprocessor = this.conditionalStack.Peek().SkipSection;
                                }
                                else
                                {
                                    this.isInPreprocessor = false;
                                }
                            }
                            else
                            {
                                this.isInPreprocessor = false;
                            }

                            // Only #if and #elseif produce a token here: a token the condition
                            // reader already took from a later line.
                            if (directiveToken != null)
                            {
                                return directiveToken;
                            }
                        }
                    }
                    else if (ch == '[')
                    {
                        // Bracketed identifier: the text between the brackets becomes an
                        // identifier even if it is a keyword, so "[Class]" gives Class. An empty
                        // name, a blank after '[', or a missing ']' throws. The bracket checks use
                        // raw reads.
                        eolReturned = false;
                        if (this.reader.Eos())
                        {
                            throw new ParserException("error: identifier '{0}' expected", this.compilationUnit);
                        }

                        startOffset = this.reader.Offset - 1 - skippedChars;

                        ch = this.reader.GetNext();
                        this.column++;
                        if (ch == ']' || IsWhiteSpace(ch))
                        {
                            throw new ParserException("error: identifier '{0}' expected", this.compilationUnit);
                        }

                        int identifierColumn = this.column - 2;
                        int identifierLine = this.line;
                        string identifier = this.ReadIdentifierString(ch);

                        if (this.reader.Eos())
                        {
                            throw new ParserException("error: ']' expected", this.compilationUnit);
                        }

                        ch = this.reader.GetNext();
                        this.column++;
                        if (ch != ']')
                        {
                            throw new ParserException("error: ']' expected", this.compilationUnit);
                        }

                        this.lastToken = new Token(IdentifierKind, identifier, identifierColumn, identifierLine, startOffset, this.column, this.line, this.reader.Offset);
                        if (!this.isInPreprocessor)
                        {
                            return this.lastToken;
                        }
                    }
                    else if (IsLetter(ch))
                    {
                        // A word is looked up as a keyword, otherwise it is an identifier. "REM"
                        // in any case starts a comment to the end of the line instead, and no
                        // token is returned for it.
                        int wordColumn = this.column - 1 - skippedChars;
                        int wordLine = this.line;
                        startOffset = this.reader.Offset - 1 - skippedChars;
                        string identifierWord = this.ReadIdentifierString(ch);
                        if (this.Keywords.IsKeyWord(identifierWord))
                        {
                            if (identifierWord.Length == 3)
                            {
                                if (string.Compare(identifierWord, "REM", StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    this.ReadComment();
                                    continue;
                                }
                            }

                            eolReturned = false;
                            this.lastToken = new Token(KeywordKind, this.Keywords.GetKeyWord(identifierWord), wordColumn, wordLine, startOffset, this.column, this.line,
                                              this.reader.Offset);
                            if (!this.isInPreprocessor)
                            {
                                return this.lastToken;
                            }
                        }
                        else
                        {
                            if (identifierWord.Length == 3)
                            {
                                if (string.Compare(identifierWord, "REM", StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    this.ReadComment();
                                    continue;
                                }
                            }

                            eolReturned = false;
                            this.lastToken = new Token(IdentifierKind, identifierWord, wordColumn, wordLine, startOffset, this.column, this.line, this.reader.Offset);
                            if (!this.isInPreprocessor)
                            {
                                return this.lastToken;
                            }
                        }
                    }
                    else if (IsDecimalDigit(ch))
                    {
                        eolReturned = false;

                        this.lastToken = this.StandardReadDigit(ch, this.column);
                        if (!this.isInPreprocessor)
                        {
                            return this.lastToken;
                        }
                    }
                    else if (ch == '&')
                    {
                        // '&' followed by 'H' or 'O' in either case starts a hexadecimal or octal
                        // literal such as "&HFF"; otherwise, and at end of input, '&' is an
                        // operator. The lookahead character is read raw and pushed back.
                        eolReturned = false;
                        if (this.reader.Eos())
                        {
                            this.lastToken = this.ReadPreprocessingOperatorOrPunctuator('&') as Token;
                            if (!this.isInPreprocessor)
                            {
                                return this.lastToken;
                            }
                        }
                        else
                        {
                            ch = this.reader.GetNext();
                            if (ToUpperChar(ch) == 'H' || ToUpperChar(ch) == 'O')
                            {
                                this.reader.UnGet();
                                // column - 1 points at the '&', because StandardReadDigit
                                // subtracts nothing for a leading '&'.
                                this.lastToken = this.StandardReadDigit('&', this.column - 1);
                                if (!this.isInPreprocessor)
                                {
                                    return this.lastToken;
                                }
                            }
                            else
                            {
                                this.reader.UnGet();
                                this.lastToken = this.ReadPreprocessingOperatorOrPunctuator('&') as Token;
                                if (!this.isInPreprocessor)
                                {
                                    return this.lastToken;
                                }
                            }
                        }
                    }
                    else if (ch == '\'')
                    {
                        // In an XML literal an apostrophe is plain text, and it is returned even
                        // in a skipped section.
                        if (this.XmlLiteralContext)
                        {
                            this.lastToken = new Token(LiteralKind, "'", this.column - 1, this.line, startOffset - 1, this.column, this.line, this.reader.Offset);
                            return this.lastToken;
                        }

                        // Otherwise an apostrophe starts a comment. Exactly three apostrophes
                        // start an XML documentation comment. One, two, or four or more give an
                        // ordinary comment once the two lookahead characters are pushed back. No
                        // token is returned; the loop continues, and the following line break
                        // produces the end-of-line token.
                        if (!this.reader.Eos())
                        {
                            char ch2 = this.reader.GetNext();
                            this.column++;
                            char ch3 = this.reader.GetNext();
                            this.column++;
                            if ('\'' == ch2 && '\'' == ch3)
                            {
                                if (this.reader.Peek() != '\'')
                                {
                                    this.ReadXmlComment();
                                }
                                else
                                {
                                    this.reader.UnGet();
                                    this.column--;
                                    this.reader.UnGet();
                                    this.column--;
                                    this.ReadComment();
                                }
                            }
                            else
                            {
                                this.reader.UnGet();
                                this.column--;
                                this.reader.UnGet();
                                this.column--;
                                this.ReadComment();
                            }
                        }

                        startOffset = this.reader.Offset - 1 - skippedChars;
                    }
                    else
                    {
                        // '$' directly before '"' is returned as an interpolation token, and the
                        // string is read on the next call.
                        if (ch == '$')
                        {
                            if (this.reader.Peek() == '"')
                            {
                                int dollarColumn = this.column - 1;
                                startOffset = this.reader.Offset - 1 - this.startLine;
                                this.startLine = 0;
                                this.lastToken = new Token(InterpolationKind, ch, dollarColumn, this.line, startOffset, this.column, this.line, this.reader.Offset);
                                if (this.isInPreprocessor)
                                {
                                    continue;
                                }

                                return this.lastToken;
                            }
                        }

                        // With an interpolation state open, a single '{' or any '}' is an
                        // interpolation token, while "{{" falls through. After '}',
                        // ReadStringLiteral reads the rest of the string up to the next hole or
                        // the closing quote, which pops the state. The text it reads there is not
                        // returned.
                        if (this.stateStack.Count > 0)
                        {
                            if (ch == '{' && this.reader.Peek() != '{' || ch == '}')
                            {
                                int braceColumn = this.column - 1;
                                startOffset = this.reader.Offset - 1 - this.startLine;
                                this.startLine = 0;
                                this.lastToken = new Token(InterpolationKind, ch, braceColumn, this.line, startOffset, this.column, this.line, this.reader.Offset);
                                if (this.isInPreprocessor)
                                {
                                    continue;
                                }

                                if (ch == '}')
                                {
                                    if (this.stateStack.Count > 0)
                                    {
                                        this.ReadStringLiteral(false, true);
                                    }
                                }

                                return this.lastToken;
                            }
                        }

                        // ReadStringLiteral returns the text with doubled quotes collapsed, so
                        // "a""b" gives a"b, and the token text puts the outer quotes back. A 'c'
                        // or 'C' right after the closing quote makes a character literal whose
                        // text ends in "\"C".
                        if (ch == '"')
                        {
                            eolReturned = false;
                            int stringColumn = this.column - 1 - skippedChars;
                            int stringLine = this.line;
                            startOffset = this.reader.Offset - 1 - skippedChars;

                            // Holes are recognised only when an interpolation state is open and
                            // lastToken equals Token.DollarChar. Any other string ignores braces.
                            bool tmpBool = this.stateStack.Count <= 0 || this.lastToken == null || !this.lastToken.Equals(Token.DollarChar);
                            string stringValue = this.ReadStringLiteral(tmpBool, false);
                            // ReadStringLiteral consumes the closing quote without counting it, so
                            // the column is moved past it here.
                            this.column++;
                            if (!this.reader.Eos())
                            {
                                if (ToUpperChar(this.reader.Peek()) == 'C')
                                {
                                    this.reader.GetNext();
                                    this.column++;
                                    this.lastToken = new Token(CharLiteralKind, '"' + stringValue + "\"C", stringColumn, stringLine, startOffset, this.column, this.line,
                                                      this.reader.Offset);
                                    if (this.isInPreprocessor)
                                    {
                                        continue;
                                    }

                                    return this.lastToken;
                                }
                            }

                            this.lastToken = new Token(LiteralKind, '"' + stringValue + '"', stringColumn, stringLine, startOffset, this.column, this.line,
                                              this.reader.Offset);
                            if (!this.isInPreprocessor)
                            {
                                return this.lastToken;
                            }
                        }
                        else
                        {
                            // Remaining characters go to the operator reader and then the
                            // punctuator reader. If both return false, lastToken is left null and
                            // the character produces no token.
                            this.lastToken = this.ReadPreprocessingOperatorOrPunctuator(ch) as Token;
                            if (this.lastToken != null)
                            {
                                eolReturned = false;
                                if (!this.isInPreprocessor)
                                {
                                    return this.lastToken;
                                }
                            }
                            else
                            {
                                this.lastToken = this.ReadPunctuator(ch) as Token;
                                if (this.lastToken != null)
                                {
                                    eolReturned = false;
                                    if (!this.isInPreprocessor)
                                    {
                                        return this.lastToken;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The end-of-file token spans zero characters at the current position.
            return new Token(EndOfFileKind, null,
                             this.column, this.line, this.reader.Offset, this.column,
                             this.line, this.reader.Offset);
        }

        /// <summary>
        /// Consumes decoded characters up to the next '&lt;', which is pushed back along with its
        /// column step, and tracks line breaks on the way. At end of input it simply stops.
        /// </summary>
        internal void SkipCDATA()
        {
            while (!this.reader.Eos())
            {
                char ch = this.GetCurrentChar();
                this.column++;
                if ('\n' == ch || '\r' == ch)
                {
                    if (!this.reader.Eos())
                    {
                        char ch2 = this.reader.GetNext();
                        if (ch != '\r' || ch2 != '\n')
                        {
                            this.reader.UnGet();
                        }
                    }

                    this.line++;
                    this.column = 1;
                }

                if (ch == '<')
                {
                    this.reader.UnGet();
                    this.column--;
                    return;
                }
            }
        }

        /// <summary>
        /// Builds an identifier from ch and the identifier characters after it, pushing back the
        /// first character that does not belong. A single type character from "%&amp;@!#$" after
        /// the name is consumed but not added, so "count%" gives "count".
        /// </summary>
        private string ReadIdentifierString(char ch)
        {
            textBuffer.Length = 0;
            textBuffer.Append(ch);
            while (!this.reader.Eos())
            {
                ch = this.GetCurrentChar();
                if (IsIdentifierPartCharacter(ch))
                {
                    this.column += this.startLine + 1;
                    this.startLine = 0;
                    textBuffer.Append(ch);
                }
                else
                {
                    this.ResetCurrentToken();

                    break;
                }
            }

            // In AspMode a '%' directly before '>' is pushed back instead of being taken, so "%>"
            // stays whole.
            if (!this.reader.Eos())
            {
                if ("%&@!#$".IndexOf(ToUpperChar(this.Peek())) != -1)
                {
                    ch = this.GetCurrentChar();
                    this.column += this.startLine + 1;
                    this.startLine = 0;
                    if (this.inComment)
                    {
                        if (ch == '%')
                        {
                            if (this.Peek() == '>')
                            {
                                this.ResetCurrentToken();
                                this.column -= this.startColumn + 1;
                                this.startColumn = 0;

                                return textBuffer.ToString();
                            }
                        }
                    }

                    // '!' is taken as a type character only when a blank follows. For "a!b" both
                    // 'b' and '!' are pushed back, and '!' becomes its own punctuator token.
                    if (ch == '!')
                    {
                        if (!IsWhiteSpace(ch = this.GetCurrentChar()))
                        {
                            this.ResetCurrentToken();
                            this.column -= this.startColumn + 1;

                            this.ResetCurrentToken();
                            this.column -= this.startColumn + 1;

                            this.startColumn = 0;
                        }
                        else
                        {
                            this.ResetCurrentToken();
                        }
                    }
                }
            }

            return textBuffer.ToString();
        }

        /// <summary>
        /// Reads the directive name starting with the character Next has just taken, which is why
        /// the reader first moves back one. A word is a raw run of non-blanks. After "else" on the
        /// same line, SkipToEndOfLine is called and the next word is appended with no space, giving
        /// "elseif". After "end", the next word is appended after one space, giving forms such as
        /// "end if". The result is trimmed and lowercased with the invariant culture.
        /// </summary>
        private string ReadString()
        {
            char ch = '\0';
            textBuffer.Length = 0;
            this.reader.UnGet();
            while (!IsWhiteSpace(ch = this.reader.GetNext()))
            {
                this.column++;
                textBuffer.Append(ch);
                if (this.reader.Eos())
                {
                    break;
                }
            }

            if (string.Compare(textBuffer.ToString(), "else", StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (ch != '\r' && ch != '\n')
                {
                    SkipToEndOfLine();
                    while (!IsWhiteSpace(ch = this.reader.GetNext()))
                    {
                        this.column++;
                        textBuffer.Append(ch);
                        if (this.reader.Eos())
                        {
                            break;
                        }
                    }
                }
            }
            else if (string.Compare(textBuffer.ToString(), "end", StringComparison.OrdinalIgnoreCase) == 0)
            {
                textBuffer.Append(' ');
                SkipToEndOfLine();
                while (!IsWhiteSpace(ch = this.reader.GetNext()))
                {
                    this.column++;
                    textBuffer.Append(ch);
                    if (this.reader.Eos())
                    {
                        break;
                    }
                }
            }

            // Pushes back the blank that ended the word so line-break handling still sees it.
            this.reader.UnGet();
            return textBuffer.ToString().Trim().ToLower(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Collects the #const name up to '=', a line break or '"', dropping blanks, so "My Flag"
        /// gives "MyFlag". The stopping character is pushed back, which leaves the '=' for
        /// GetKeywordToken to check.
        /// </summary>
        private string ReadConstName()
        {
            char ch;
            textBuffer.Length = 0;
            while (!this.reader.Eos() && (ch = this.reader.GetNext()) != '"')
            {
                this.column++;
                if (ch == '\n' || ch == '\r' || ch == '=')
                {
                    break;
                }

                if (!IsWhiteSpace(ch))
                {
                    textBuffer.Append(ch);
                }
            }

            this.reader.UnGet();
            this.column++;
            return textBuffer.ToString();
        }

        /// <summary>
        /// Reads string text after an opening quote up to the closing quote, which is consumed but
        /// not counted in column. A doubled quote adds a single '"' to the text and moves the
        /// column by two plus both entity counts. Line breaks stay in the text and advance the
        /// line.
        /// </summary>
        private string ReadStringLiteral(bool ignoreInterpolation, bool endsInterpolation)
        {
            char ch = '\0';
            char next = '\0';
            textBuffer.Length = 0;
            while (true)
            {
                if (!this.reader.Eos() && (ch = this.GetCurrentChar()) != '"')
                {
                    this.column += this.startLine + 1;
                    if (ch == '\n' || ch == '\r')
                    {
                        this.line++;
                        this.column = 1;
                        // A line break inside the string goes into the text; "\r\n" is kept as
                        // both characters.
                        textBuffer.Append(ch);
                        if (!this.reader.Eos())
                        {
                            char ch2 = this.reader.GetNext();
                            if (ch != '\r' || ch2 != '\n')
                            {
                                this.reader.UnGet();
                            }
                            else
                            {
                                textBuffer.Append(ch2);
                            }
                        }
                    }
                    else if (!ignoreInterpolation && ch == '{')
                    {
                        if (this.reader.Peek() != '{')
                        {
                            this.reader.UnGet();
                            textBuffer.Append('"');
                            return textBuffer.ToString();
                        }

                        textBuffer.Append(ch);
                        ch = this.GetCurrentChar();
                        textBuffer.Append(ch);
                    }
                    else
                    {
                        textBuffer.Append(ch);
                    }

                    continue;
                }

                // skipped keeps the closing quote's entity count, because the next read may
                // replace startLine.
                int skipped = this.startLine;
                if ('"' == (next = this.GetCurrentChar()))
                {
                    this.column += 2 + skipped + this.startLine;
                    textBuffer.Append(next);
                }
                else
                {
                    // Any character other than a second quote ends the string and is pushed back.
                    this.ResetCurrentToken();
                    break;
                }
            }

            // ch is '"' when the loop stopped at a quote. A closing quote reached with
            // endsInterpolation set pops the interpolation state.
            if (ch != '"')
            {
                this.ResetCurrentToken();
            }
            else if (endsInterpolation)
            {
                PopState();
            }

            return textBuffer.ToString();
        }

        /// <summary>
        /// Consumes the comment from the current position up to, but not including, the line break
        /// (or "%&gt;" in AspMode), so Next still sees the break. The finally block records the
        /// span, starting one column and offset back at the comment marker, in MiscComments unless
        /// the section is skipped. It is recorded even when input ends first.
        /// </summary>
        private void ReadComment()
        {
            int commentColumn = this.column - 1;
            int commentLine = this.line;
            int commentOffset = this.reader.Offset - 1;
            try
            {
                while (!this.reader.Eos())
                {
                    char ch = this.reader.GetNext();
                    this.column++;
                    if (ch == '\n' || ch == '\r' || (this.inComment && ch == '%' && this.reader.Peek() == '>'))
                    {
                        this.reader.UnGet();
                        this.column--;
                        this.reader.IsLettersBeforeExists(commentOffset);
                        return;
                    }
                }
            }
            finally
            {
                if (!this.isInPreprocessor)
                {
                    this.compilationUnit.MiscComments.Add(new CommentBase(this.compilationUnit,
                        RegionFactory.CreateRegion(commentLine, commentColumn, commentOffset, this.line, this.column, this.reader.Offset)));
                }
            }
        }

        /// <summary>
        /// Works like ReadComment for a documentation comment. The span starts three characters
        /// back at the "'''" and is stored in XmlComments, and only a line break or end of input
        /// ends it.
        /// </summary>
        private void ReadXmlComment()
        {
            int commentColumn = this.column - 3;
            int commentLine = this.line;
            int commentOffset = this.reader.Offset - 3;
            try
            {
                while (!this.reader.Eos())
                {
                    char ch = this.reader.GetNext();
                    this.column++;
                    if (ch == '\n' || ch == '\r')
                    {
                        this.column--;
                        this.reader.UnGet();
                        this.reader.IsLettersBeforeExists(commentOffset);
                        return;
                    }
                }
            }
            finally
            {
                if (!this.isInPreprocessor)
                {
                    this.compilationUnit.XmlComments.Add(new CommentBase(this.compilationUnit,
                        RegionFactory.CreateRegion(commentLine, commentColumn, commentOffset, this.line, this.column, this.reader.Offset)));
                }
            }
        }

        /// <summary>
        /// Reads a numeric literal whose first character ch has already been consumed; for '&amp;',
        /// the 'H' or 'O' still follows. The text is kept in three parts for GetLiteralText:
        /// identifierBuffer holds "&amp;H" or "&amp;O", textBuffer the digits, and scratchBuffer
        /// the suffix letters. Hexadecimal and octal values return inside the suffix block. Decimal
        /// text goes on to fraction, exponent and type character, then becomes an int if it fits,
        /// else a long, else a double.
        /// </summary>
        private IToken StandardReadDigit(char ch, int startCol)
        {
            float singleValue;
            decimal decimalValue;
            long longValue;
            textBuffer.Length = 0;
            identifierBuffer.Length = 0;
            scratchBuffer.Length = 0;
            int startOffset = this.reader.Offset - 1 - this.startLine;
            this.startLine = 0;
            int tokenLine = this.line;
            // startCol is one past a digit first character, hence the decrement; for '&' the
            // caller already points at the '&'.
            if (ch != '&')
            {
                startCol--;
                textBuffer.Append(ch);
            }

            bool isHex = false;
            bool isOctal = false;
            bool isSingle = false;
            bool isDouble = false;
            bool isDecimal = false;
            // A single digit at end of input is returned as an int at once, while '&' with nothing
            // after it throws.
            if (this.reader.Eos())
            {
                if (ch == '&')
                {
                    throw new ParserException("error: hexadecimal floating point value is not allowed", this.compilationUnit);
                }

                return new Token(IntegerKind, int.Parse(textBuffer.ToString(), NumberStyles.Number, CultureInfo.InvariantCulture), startCol, tokenLine,
                                 startOffset, this.column, this.line, this.reader.Offset);
            }

            // Hex digits are upper-cased into textBuffer, so "&Hff" gives "FF".
            if (ch == '&' && ToUpperChar(this.reader.Peek()) == 'H')
            {
                identifierBuffer.Append('&');
                identifierBuffer.Append('H');
                this.reader.GetNext();
                this.column++;
                while (!this.reader.Eos() && HexDigits.IndexOf(ToUpperChar(this.reader.Peek())) != -1)
                {
                    textBuffer.Append(ToUpperChar(this.reader.GetNext()));
                    this.column++;
                }

                isHex = true;
            }
            else if (!this.reader.Eos() && ch == '&' && ToUpperChar(this.reader.Peek()) == 'O')
            {
                identifierBuffer.Append('&');
                identifierBuffer.Append('O');
                this.reader.GetNext();
                this.column++;
                // Only 0 to 7 are taken, so "&O19" stops after "1".
                while (!this.reader.Eos() && OctalDigits.IndexOf(ToUpperChar(this.reader.Peek())) != -1)
                {
                    textBuffer.Append(ToUpperChar(this.reader.GetNext()));
                    this.column++;
                }

                isOctal = true;
            }
            else
            {
                while (!this.reader.Eos() && IsDecimalDigit(this.reader.Peek()))
                {
                    textBuffer.Append(this.reader.GetNext());
                    this.column++;
                }
            }

            NumberStyles styles = isHex ? NumberStyles.HexNumber : NumberStyles.Number;
            // Hex and octal always enter this block, and a character is always read here even if
            // it is not a suffix; the hex and octal paths push it back further down.
            if ((!this.reader.Eos() && "%&USIL".IndexOf(ToUpperChar(this.reader.Peek())) != -1) || isHex || isOctal)
            {
                ch = ToUpperChar(this.reader.GetNext());
                this.column++;
                // A 'U' before the type letter is kept in the suffix, and the next character
                // becomes ch, so "5UI" puts both letters in scratchBuffer and ends as the int 5.
                if (ToUpperChar(ch) == 'U')
                {
                    scratchBuffer.Append(ch);
                    ch = ToUpperChar(this.reader.GetNext());
                    this.column++;
                }

                if (this.inComment && ch == '%' && this.reader.Peek() == '>')
                {
                    this.reader.UnGet();
                    this.column--;
                    ch = ' ';
                }
                else if ("%&SIL".IndexOf(ToUpperChar(ch)) != -1)
                {
                    scratchBuffer.Append(ch);
                }

                // Octal is summed by hand: "&O17" gives 1 * 8 + 7 = 15. S, % or I, and & or L
                // select short, int and long. Without a suffix, the read character is pushed back
                // unless it was the AspMode blank, and the value becomes a long only when it lies
                // outside the int range.
                if (isOctal)
                {
                    long octalValue = 0L;
                    for (int length = textBuffer.Length, i = 0; i < length; i++)
                    {
                        octalValue = octalValue * 8L + (textBuffer[i] - 48);
                    }

                    if (ch == 'S')
                    {
                        return new Token(IntegerKind, (short)octalValue, startCol, tokenLine, startOffset, this.column, this.line, this.reader.Offset, this.GetLiteralText());
                    }

                    if (ch == '%' || ch == 'I')
                    {
                        return new Token(IntegerKind, (int)octalValue, startCol, tokenLine, startOffset, this.column, this.line, this.reader.Offset, this.GetLiteralText());
                    }

                    if (ch == '&' || ch == 'L')
                    {
                        return new Token(LongKind, octalValue, startCol, tokenLine, startOffset, this.column, this.line, this.reader.Offset, this.GetLiteralText());
                    }

                    if (ch != ' ')
                    {
                        this.reader.UnGet();
                        this.column--;
                    }

                    if (octalValue > int.MaxValue || octalValue < int.MinValue)
                    {
                        return new Token(LongKind, octalValue, startCol, tokenLine, startOffset, this.column, this.line, this.reader.Offset, this.GetLiteralText());
                    }

                    return new Token(IntegerKind, (int)octalValue, startCol, tokenLine, startOffset, this.column, this.line, this.reader.Offset, this.GetLiteralText());
                }

                // For hex and decimal text, a suffix counts only if the text parses in that type.
                // "40000S" fails as a short, falls through, and ends as the int 40000, with 'S'
                // kept in the literal text.
                short shortValue = 0;
                int intValue = 0;
                long parsedLong = 0L;
                if (ch == 'S')
                {
                    if (short.TryParse(textBuffer.ToString(), styles, CultureInfo.InvariantCulture, out shortValue))
                    {
                        return new Token(IntegerKind, shortValue, startCol, tokenLine, startOffset, this.column, this.line, this.reader.Offset, this.GetLiteralText());
                    }
                }

                if (ch == '%' || ch == 'I')
                {
                    if (int.TryParse(textBuffer.ToString(), styles, CultureInfo.InvariantCulture, out intValue))
                    {
                        return new Token(IntegerKind, intValue, startCol, tokenLine, startOffset, this.column, this.line, this.reader.Offset, this.GetLiteralText());
                    }
                }

                if (ch == '&' || ch == 'L')
                {
                    if (long.TryParse(textBuffer.ToString(), styles, CultureInfo.InvariantCulture, out parsedLong))
                    {
                        return new Token(LongKind, parsedLong, startCol, tokenLine, startOffset, this.column, this.line, this.reader.Offset, this.GetLiteralText());
                    }
                }

                // A hex literal without a usable suffix has its read character pushed back and is
                // parsed as a long. "&HFF" gives the int 255, while "&HFFFFFFFF" exceeds
                // int.MaxValue and gives the long 4294967295.
                if (isHex)
                {
                    this.reader.UnGet();
                    this.column--;
                    long hexValue = long.Parse(textBuffer.ToString(), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                    if (hexValue > int.MaxValue || hexValue < int.MinValue)
                    {
                        return new Token(LongKind, hexValue, startCol, tokenLine, startOffset, this.column, this.line, this.reader.Offset, this.GetLiteralText());
                    }

                    return new Token(IntegerKind, (int)hexValue, startCol, tokenLine, startOffset, this.column, this.line, this.reader.Offset, this.GetLiteralText());
                }
            }

            if (!this.reader.Eos())
            {
                // A '.' counts only when a digit follows; otherwise it is pushed back, so in
                // "1.ToString" the '.' is left for member access.
                if (this.reader.Peek() == '.')
                {
                    this.reader.GetNext();
                    if (!IsDecimalDigit(this.reader.Peek()))
                    {
                        this.reader.UnGet();
                    }
                    else
                    {
                        isDouble = true;
                        if (isHex || isOctal)
                        {
                            throw new ParserException("error: hexadecimal floating point value is not allowed", this.compilationUnit);
                        }

                        textBuffer.Append('.');
                        this.column++;
                        while (!this.reader.Eos() && IsDecimalDigit(this.reader.Peek()))
                        {
                            textBuffer.Append(this.reader.GetNext());
                            this.column++;
                        }
                    }
                }
            }

            if (!this.reader.Eos())
            {
                // An 'E' makes the literal a double, with an optional sign and digits, so "2E3"
                // parses to 2000.
                if (ToUpperChar(this.reader.Peek()) == 'E')
                {
                    isDouble = true;
                    textBuffer.Append(this.reader.GetNext());
                    this.column++;
                    if (!this.reader.Eos() && (this.reader.Peek() == '-' || this.reader.Peek() == '+'))
                    {
                        textBuffer.Append(this.reader.GetNext());
                        this.column++;
                    }

                    while (!this.reader.Eos() && IsDecimalDigit(this.reader.Peek()))
                    {
                        textBuffer.Append(this.reader.GetNext());
                        this.column++;
                    }
                }
            }

            if (!this.reader.Eos())
            {
                // Type characters after the number: R or # give double, D or @ decimal, F or !
                // single.
                if (ToUpperChar(this.reader.Peek()) == 'R' || ToUpperChar(this.reader.Peek()) == '#')
                {
                    this.reader.GetNext();
                    this.column++;
                    isDouble = true;
                }
                else if (ToUpperChar(this.reader.Peek()) == 'D' || ToUpperChar(this.reader.Peek()) == '@')
                {
                    this.reader.GetNext();
                    this.column++;
                    isDecimal = true;
                }
                else if (ToUpperChar(this.reader.Peek()) == 'F' || ToUpperChar(this.reader.Peek()) == '!')
                {
                    this.reader.GetNext();
                    this.column++;
                    isSingle = true;
                }
            }

            // Parsing uses a NumberFormatInfo with '.' as the separator, so the result does not
            // depend on the current culture.
            NumberFormatInfo numberFormat = new NumberFormatInfo();
            numberFormat.NumberDecimalSeparator = ".";
            // A failed single parse falls back to decimal, and a failed decimal parse to double.
            if (isSingle)
            {
                if (float.TryParse(textBuffer.ToString(), styles, numberFormat, out singleValue))
                {
                    return new Token(SingleKind, singleValue, startCol, tokenLine, startOffset, this.column, this.line, this.reader.Offset, this.GetLiteralText());
                }

                isDecimal = true;
            }

            if (isDecimal)
            {
                if (decimal.TryParse(textBuffer.ToString(), styles, numberFormat, out decimalValue))
                {
                    return new Token(DecimalKind, decimalValue, startCol, tokenLine, startOffset, this.column, this.line, this.reader.Offset, this.GetLiteralText());
                }

                isDouble = true;
            }

            if (isDouble)
            {
                return new Token(DoubleKind, double.Parse(textBuffer.ToString(), NumberStyles.Any, numberFormat), startCol, tokenLine, startOffset, this.column,
                                 this.line, this.reader.Offset, this.GetLiteralText());
            }

            // With no fraction, exponent or type character, "42" gives an int, "3000000000" a
            // long, and digits too many for a long give a double.
            if (long.TryParse(textBuffer.ToString(), styles, CultureInfo.InvariantCulture, out longValue))
            {
                if (longValue > int.MaxValue || longValue < int.MinValue)
                {
                    return new Token(LongKind, longValue, startCol, tokenLine, startOffset, this.column, this.line, this.reader.Offset, this.GetLiteralText());
                }

                return new Token(IntegerKind, (int)longValue, startCol, tokenLine, startOffset, this.column, this.line, this.reader.Offset, this.GetLiteralText());
            }

            return new Token(DoubleKind, double.Parse(textBuffer.ToString(), NumberStyles.Any, numberFormat), startCol, tokenLine, startOffset, this.column,
                             this.line, this.reader.Offset, this.GetLiteralText());
        }

        /// <summary>
        /// Rebuilds the literal as written from its three parts, for example "&amp;H" + "FF" + "L"
        /// for "&amp;HffL", with hex digits and suffix letters upper-cased.
        /// </summary>
        private string GetLiteralText()
        {
            return string.Concat(identifierBuffer.ToString(), textBuffer.ToString(), scratchBuffer.ToString());
        }

        /// <summary>
        /// Accepts ASCII letters, digits and '_'. Above '~' it accepts any character in the Unicode
        /// letter, letter-number, combining-mark, decimal-digit, connector-punctuation or format
        /// categories. Other ASCII symbols end an identifier.
        /// </summary>
        private static bool IsIdentifierPartCharacter(char ch)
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

            if (ch == '_')
            {
                return true;
            }

            if (ch > '\u007e')
            {
                System.Globalization.UnicodeCategory uc = CharUnicodeInfo.GetUnicodeCategory(ch);
                return uc == System.Globalization.UnicodeCategory.UppercaseLetter || uc == System.Globalization.UnicodeCategory.LowercaseLetter ||
                       uc == System.Globalization.UnicodeCategory.TitlecaseLetter || uc == System.Globalization.UnicodeCategory.ModifierLetter ||
                       uc == System.Globalization.UnicodeCategory.OtherLetter || uc == System.Globalization.UnicodeCategory.LetterNumber ||
                       uc == System.Globalization.UnicodeCategory.NonSpacingMark || uc == System.Globalization.UnicodeCategory.SpacingCombiningMark ||
                       uc == System.Globalization.UnicodeCategory.DecimalDigitNumber || uc == System.Globalization.UnicodeCategory.ConnectorPunctuation ||
                       uc == System.Globalization.UnicodeCategory.Format;
            }

            return false;
        }
    }
}
