/*
 * Turns the characters of an IReader into LexToken values for Visual Basic-style source, one token
 * per call to Next, while acting on #Const, #If/#ElseIf/#Else/#End If and #Region directives. Next
 * dispatches on the first character to helpers for identifiers, numbers, strings, operators,
 * delimiters and comments, and records comments in the compilation unit. All methods share the
 * line and column counters, the valueBuilder buffer and the pendingAdvance/pendingRetreat
 * counters. NextChar, UnGetChar and PeekChar set those counters when DecodeEntities folds an
 * entity into one character, and callers fold them into the column and zero them. While the
 * innermost conditional entry is skipped, Next scans on but returns no tokens.
 */
namespace Parsing
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    using TalreLio.CodeObjectModel.Reflection;

    /// <summary>
    ///     Represents the lexical analyzer for Visual Basic source code, including
    ///     the handling of preprocessing directives.
    /// </summary>
    internal sealed class PreprocessingLexer2 : BaseLexer
    {
        #region constant and read-only values

        /// <summary>
        ///     The digits that are allowed in an octal literal.
        /// </summary>
        private const string OctalDigits = "01234567";

        #endregion

        #region fields

        /// <summary>
        ///     The field backed by the <see cref="XmlLiteralContext"/> property.
        /// </summary>
        private bool xmlLiteralContext;

        #endregion

        #region initialization

        /// <summary>
        ///     Initializes a new instance of <see cref="PreprocessingLexer2"/> with the specified reader
        ///     of text.
        /// </summary>
        /// <param name="reader">The reader of text to be lexed.</param>
        public PreprocessingLexer2(IReader reader)
        {
            // The constructor only sets up state: nothing is read from the reader until Next is
            // called, and the line and column counters are not set here.
            this.reader = reader;
            this.keywords = new ExpressionWrapper();
            // Starts empty, so until an #If pushes an entry Next never skips a section, and its
            // skip check at the top finds nothing to read.
            this.conditionalStack = new PreprocessingConditionalStack();
            // #Region pushes onto this tracker and #End Region pops from it, so regions nest. A
            // region still open when the input ends never reaches the compilation unit's PPRegions
            // list.
            this.regions = new RegionTracker();
            // This class only reads the stack's Count. While it is non-empty, braces, '#' and
            // strings are lexed as parts of an interpolated string.
            this.nestingStack = new Stack<BaseLexer.NestingEntry>();
        }

        #endregion

        #region properties

        /// <summary>
        ///     Indicates whether the lexer works inside an xml literal.
        /// </summary>
        public bool XmlLiteralContext
        {
            get { return this.xmlLiteralContext; }
            set { this.xmlLiteralContext = value; }
        }

        /// <summary>
        ///     Indicates whether the "%>" sequence ends the current code block.
        /// </summary>
        public bool AspMode
        {
            // With this set, a "%>" pair is not swallowed by an identifier type character, a
            // number suffix or a comment. Each of these leaves the '%' unread so GetOperator can
            // return the ScriptBlockClose delimiter.
            get { return this.aspMode; }
            set { this.aspMode = value; }
        }

        /// <summary>
        ///     Indicates whether character entities are decoded while reading.
        /// </summary>
        public bool DecodeEntities
        {
            // When set, NextChar turns &quot;, &amp;, &lt;, &gt;, &nbsp; and &#N; into single
            // characters. Paths that call reader.GetNext directly, such as directive reading,
            // comment skipping and number scanning, still see the raw text.
            get { return this.decodeEntities; }
            set { this.decodeEntities = value; }
        }

        #endregion

        #region public functions

        /// <summary>   
        ///     Retrieves the next token.
        /// </summary>
        /// <returns>
        ///     The next token
        /// </returns>
        public override IToken Next()
        {
            // The skip flag is re-read from the innermost conditional entry on every call, because
            // HandleDirective and EvaluateCondition change that entry between calls. A null entry
            // leaves the flag from the previous call in place.
            if (this.conditionalStack.Count > 0)
            {
                if (this.conditionalStack.Peek() != null)
                {
                    this.skipSection = this.conditionalStack.Peek().SkipSection;
                }
            }

            // Set by the first line break of a run, so consecutive blank lines produce a single
            // LineBreak token. Most branches that build another kind of token clear it again.
            bool precededByLineBreak = false;
            // Fallback start offset for a line-break token: one before the reader's position,
            // minus any entity length still pending. The branches that build other tokens
            // recompute it after reading their first character.
            int startStringOffset = this.reader.Offset - 1 - this.pendingAdvance;
            while (!this.reader.Eos())
            {
                // NextChar may return a decoded entity, so the column moves by one plus the number
                // of extra source characters. tmpLengthCharCorr keeps that extra count so start
                // columns and offsets can point back at the '&'. For "&lt;" read as '<',
                // pendingAdvance is 3, the column grows by 4, and the start column is column - 1 -
                // 3.
                char c = this.NextChar();
                this.column += this.pendingAdvance + 1;
                int tmpLengthCharCorr = this.pendingAdvance;
                // pendingAdvance must be zeroed once it has been folded into the column. NextChar
                // leaves it untouched when no entity is decoded, so a stale value would be added
                // again.
                this.pendingAdvance = 0;

                // Spaces and tabs fall through to the next iteration without producing a token;
                // only '\n' and '\r' are handled here.
                if (BaseLexer.IsWhiteSpace(c))
                {
                    if ('\n' == c || '\r' == c)
                    {
                        // The break's end column is taken before the column is reset to 1, and any
                        // entity correction is backed off so it points at the break character
                        // itself.
                        int endStringColumn = this.column - 1 - tmpLengthCharCorr;
                        int endStringLine = this.line;
                        // Line accounting is delegated to the base lexer's NewLine and OnNewLine,
                        // and the column is reset locally right afterwards.
                        int endOffset = this.NewLine() + 1;
                        this.OnNewLine(endOffset);

                        this.column = 1;

                        // A '\r' followed by '\n' is consumed as one break, while any other
                        // follower is put back. So "\r\n" counts one line and "\n\r" counts two.
                        if (!this.reader.Eos())
                        {
                            char nextChar = this.reader.GetNext();
                            if (c != '\r' || nextChar != '\n')
                            {
                                this.reader.UnGet();
                            }
                        }

                        // Only the first break of a run yields a token. In a skipped section the
                        // flag is still set, so the loop continues and later breaks of the same
                        // run are swallowed.
                        if (!precededByLineBreak)
                        {
                            precededByLineBreak = true;
                            this.currentToken = new LexToken(TokenKinds.LineBreak, "\n",
                                endStringColumn, endStringLine, startStringOffset + 1,
                                this.column, this.line, this.reader.Offset);
                            if (!this.skipSection)
                            {
                                return this.currentToken;
                            }
                        }
                    }
                }
                else
                {
                    // Any non-whitespace character clears the base lexer's
                    // preProcessingDirectivesAllowed flag before the character is classified.
                    this.preProcessingDirectivesAllowed = false;

                    // An underscore either starts an identifier, when the next character is not
                    // whitespace, or is a line continuation, when only whitespace follows up to
                    // the end of the line.
                    if (c == '_')
                    {
                        #region Handling of underscore

                        // An underscore as the very last character of the input raises an
                        // exception.
                        if (this.reader.Eos())
                        {
                            throw new ParserException("error: EOF is not expected", this.compilationUnit);
                        }

                        startStringOffset = this.reader.Offset - 1 - tmpLengthCharCorr;
                        c = this.NextChar();
                        this.column += this.pendingAdvance + 1;
                        int tmpLoffsetCharSubCorr = this.pendingAdvance;
                        this.pendingAdvance = 0;

                        // The following character is put back with UnGetChar, whose pendingRetreat
                        // is the entity length to subtract along with the one character.
                        // ReadIdentifier then starts right after the underscore, with '_' as its
                        // first character.
                        if (!BaseLexer.IsWhiteSpace(c))
                        {
                            this.UnGetChar();
                            this.column -= this.pendingRetreat + 1;
                            this.pendingRetreat = 0;

                            int sc = this.column - 1 - tmpLoffsetCharSubCorr;
                            int scr = this.line;
                            // ReadIdentifier clears and reuses valueBuilder, so its text is
                            // captured as a string before any further scanning.
                            string sv = this.ReadIdentifier('_');

                            precededByLineBreak = false;

                            this.currentToken = new LexToken(TokenKinds.Identifier, sv, sc, scr, startStringOffset, this.column, this.line, this.reader.Offset);
                            if (this.skipSection)
                            {
                                continue;
                            }

                            return this.currentToken;
                        }

                        // For a continuation, spaces and tabs after the underscore are skipped
                        // until a line break. The break is consumed (CRLF as one) and counted as a
                        // new line without any LineBreak token, so the logical line carries on.
                        while (BaseLexer.IsWhiteSpace(c))
                        {
                            if ('\n' == c || '\r' == c)
                            {
                                if (!this.reader.Eos())
                                {
                                    char nextChar = this.reader.GetNext();
                                    if (c != '\r' || nextChar != '\n')
                                    {
                                        this.reader.UnGet();
                                    }
                                }

                                int lineOffset = this.NewLine() + 1;
                                this.OnNewLine(lineOffset);
                                this.column = 1;
                                break;
                            }

                            if (!this.reader.Eos())
                            {
                                c = this.NextChar();
                                this.column += this.pendingAdvance + 1;
                                this.pendingAdvance = 0;
                            }
                            else
                            {
                                break;
                            }
                        }

                        // After the loop, c must be a line break. "_ x" ends the loop on 'x', "_
                        // " at the end of input ends it on a space, and both raise the exception.
                        if ('\n' != c && '\r' != c)
                        {
                            throw new ParserException("error: EOF expected", this.compilationUnit);
                        }

                        this.preProcessingDirectivesAllowed = false;

                        // Next is called recursively to get the first token after the
                        // continuation. That call re-reads the skip flag and starts with its own
                        // precededByLineBreak set to false, so a later break is reported as usual.
                        this.currentToken = this.Next();
                        // When the section is skipped, the token from the recursive call is
                        // dropped and the loop resumes scanning.
                        if (!this.skipSection)
                        {
                            return this.currentToken;
                        }

                        #endregion
                    }
                    else if (c == '#')
                    {
                        #region Handling of date literals and preprocessor directives

                        // Whitespace after '#' is skipped with raw reads, so entities are not
                        // decoded here. The column is counted for each skipped character and once
                        // more for the first non-whitespace one.
                        while (BaseLexer.IsWhiteSpace(c = this.reader.GetNext()))
                        {
                            ++this.column;
                        }

                        ++this.column;

                        // A digit after '#' starts a literal that runs to the next '#'. The
                        // characters in between are kept verbatim, a line break among them raises
                        // an exception, and the token text is rebuilt with both '#' delimiters.
                        if (BaseLexer.IsDigit(c))
                        {
                            int from = this.column - 2;
                            this.valueBuilder.Length = 0;
                            this.valueBuilder.Append(c);
                            while (!this.reader.Eos() &&
                                   (c = this.reader.GetNext()) != '#')
                            {
                                ++this.column;
                                if ('\n' == c || '\r' == c)
                                {
                                    throw new ParserException("error: next char is over end of string", this.compilationUnit);
                                }

                                this.valueBuilder.Append(c);
                            }

                            // The pre-increment of the column in the end position counts the
                            // closing '#' that ended the loop.
                            this.currentToken = new LexToken(
                                TokenKinds.LiteralString,
                                '#' + this.valueBuilder.ToString() + '#',
                                from,
                                this.line,
                                startStringOffset,
                                ++this.column,
                                this.line,
                                this.reader.Offset);
                            if (!this.skipSection)
                            {
                                return this.currentToken;
                            }
                        }
                        else
                        {
                            // Inside an interpolation, '#' followed by ',' and a digit yields the
                            // number after the comma as the token, and this return skips the usual
                            // skip check.
                            if (c == ',')
                            {
                                if (this.nestingStack.Count > 0)
                                {
                                    if (BaseLexer.IsDigit(this.reader.Peek()))
                                    {
                                        ++this.column;
                                        c = this.reader.GetNext();
                                        this.currentToken = this.GetNumberValue(c, this.column);
                                        return this.currentToken;
                                    }
                                }
                            }

                            // Any other '#' inside an interpolation is skipped up to the next '}'.
                            // That brace is put back so the following iteration lexes it as an
                            // interpolation token; if the character is already '}', it is put back
                            // at once.
                            if (this.nestingStack.Count > 0)
                            {
                                if (c == '}')
                                {
                                    this.reader.UnGet();
                                    continue;
                                }

                                while ((c = this.reader.GetNext()) != '}')
                                {
                                    ++this.column;
                                }

                                this.reader.UnGet();
                            }
                            else
                            {
                                // Outside an interpolation the '#' starts a directive.
                                // ReadDirective steps back one raw character itself, so the
                                // directive name includes c.
                                ++this.column;
                                string directive = this.ReadDirective();
                                IToken startToken = null;
                                // After the directive changes the conditional stack, the skip flag
                                // is recomputed at once. An empty stack after the last #End If
                                // turns skipping off.
                                this.HandleDirective("#" + directive, out startToken);
                                if (this.conditionalStack.Count > 0 && this.conditionalStack.Peek() != null)
                                {
                                    this.skipSection = this.conditionalStack.Peek().SkipSection;
                                }
                                else
                                {
                                    this.skipSection = false;
                                }

                                // startToken is set when a true #If or #ElseIf condition had to
                                // read the first token of the next line, and returning it here
                                // keeps that token from being lost. Otherwise scanning continues
                                // after the directive.
                                if (startToken != null)
                                {
                                    return startToken;
                                }
                            }
                        }

                        #endregion
                    }
                    else if (c == '[')
                    {
                        #region Handling of [ID] construct

                        // [Name] is an escaped identifier. The brackets are not part of the token
                        // text, and a ']' or whitespace straight after '[' raises an exception.
                        precededByLineBreak = false;
                        if (this.reader.Eos())
                        {
                            throw new ParserException("error: identifier '{0}' expected", this.compilationUnit);
                        }
                        startStringOffset = this.reader.Offset - 1 - tmpLengthCharCorr;

                        c = this.reader.GetNext();
                        ++this.column;
                        if (c == ']' || BaseLexer.IsWhiteSpace(c))
                        {
                            throw new ParserException("error: identifier '{0}' expected", this.compilationUnit);
                        }
                        // The start column is taken after the first name character has been read,
                        // so column - 2 points back at the '['.
                        int col = this.column - 2;
                        int line = this.line;
                        string id = string.Empty;
                        // In the '|' form, characters are consumed up to the next '|' without
                        // being stored, so id stays empty, and the closing ']' is still required
                        // afterwards.
                        if (c == '|')
                        {
                            c = this.reader.GetNext();
                            ++this.column;
                            while (c != '|')
                            {
                                c = this.reader.GetNext();
                                ++this.column;
                            }
                        }
                        else
                        {
                            id = this.ReadIdentifier(c);
                        }
                        if (this.reader.Eos())
                        {
                            throw new ParserException("error: ']' expected", this.compilationUnit);
                        }
                        c = this.reader.GetNext();
                        ++this.column;
                        // A missing ']' is reported only outside skipped sections; inside one, the
                        // character read is simply consumed.
                        if (c != ']' && !this.skipSection)
                        {
                            throw new ParserException("error: ']' expected", this.compilationUnit);
                        }

                        this.currentToken = new LexToken(TokenKinds.Identifier, id, col, line, startStringOffset,
                            this.column, this.line, this.reader.Offset);
                        if (!this.skipSection)
                        {
                            return this.currentToken;
                        }

                        #endregion
                    }
                    else if (BaseLexer.IsIdentifierStart(c))
                    {
                        #region Handling of identifier constructs

                        // Start column and offset are backed off by the entity length of the first
                        // character, so they point at the first source character of the
                        // identifier.
                        int col = this.column - 1 - tmpLengthCharCorr;
                        int line = this.line;
                        startStringOffset = this.reader.Offset - 1 - tmpLengthCharCorr;
                        string id = this.ReadIdentifier(c);

                        // "REM" in any letter case is treated as a comment in both the keyword and
                        // the identifier branch. The rest of the line is recorded as a comment and
                        // no token is returned for it; other three-letter words fall through.
                        if (this.Keywords.IsKeyWord(id))
                        {
                            //VB.NET Specifics - Remarks
                            if (id.Length == 3)
                                if (String.Compare(id, "REM", StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    SkipCommentInVB();
                                    continue;
                                }

                            precededByLineBreak = false;

                            // A keyword token carries the value returned by Keywords.GetKeyWord
                            // rather than the raw spelling.
                            this.currentToken = new LexToken(TokenKinds.Keyword, this.Keywords.GetKeyWord(id), col, line,
                                startStringOffset, this.column, this.line, this.reader.Offset);

                            if (!this.skipSection)
                            {
                                return this.currentToken;
                            }
                        }
                        else
                        {
                            //VB.NET Specifics - Remarks
                            if (id.Length == 3)
                                if (String.Compare(id, "REM", StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    SkipCommentInVB();
                                    continue;
                                }

                            precededByLineBreak = false;
                            this.currentToken = new LexToken(TokenKinds.Identifier, id, col, line,
                                startStringOffset, this.column, this.line, this.reader.Offset);
                            if (!this.skipSection)
                            {
                                return this.currentToken;
                            }
                        }

                        #endregion
                    }
                    else if (BaseLexer.IsDigit(c))
                    {
                        // GetNumberValue subtracts one from the column it receives for a leading
                        // digit, which gives the digit's own column.
                        precededByLineBreak = false;
                        this.currentToken = this.GetNumberValue(c, this.column);
                        if (!this.skipSection)
                        {
                            return this.currentToken;
                        }
                    }
                    else if (c == '&')
                    {
                        // '&' starts a based literal when followed by H, O or B in either case, as
                        // in "&H1F". Otherwise it goes to GetOperator, which also recognizes "&=".
                        // At the end of input it can only be the operator.
                        precededByLineBreak = false;

                        if (this.reader.Eos())
                        {
                            this.currentToken = this.GetOperator('&') as LexToken;
                            if (!this.skipSection)
                            {
                                return this.currentToken;
                            }
                        }
                        else
                        {
                            c = this.reader.GetNext();
                            if (BaseLexer.ToUpper(c) == 'H' || BaseLexer.ToUpper(c) == 'O' || BaseLexer.ToUpper(c) == 'B')
                            {
                                this.reader.UnGet();
                                // The letter is put back so GetNumberValue sees it. column - 1 is
                                // passed because GetNumberValue does not subtract one itself for
                                // '&'.
                                this.currentToken = this.GetNumberValue('&', this.column - 1);
                                if (!this.skipSection)
                                {
                                    return this.currentToken;
                                }
                            }
                            else
                            {
                                this.reader.UnGet();
                                this.currentToken = this.GetOperator('&') as LexToken;
                                if (!this.skipSection)
                                {
                                    return this.currentToken;
                                }
                            }
                        }
                    }
                    else if (c == '\'')
                    {
                        // An apostrophe normally starts a comment and produces no token. The line
                        // break that ends the comment is lexed by the next iteration.
                        if (this.XmlLiteralContext)
                        {
                            this.currentToken = new LexToken(TokenKinds.LiteralString, "'",
                                this.column - 1, this.line, startStringOffset - 1,
                                this.column, this.line, this.reader.Offset);
                            return this.currentToken;
                        }

                        // Three apostrophes followed by something other than a fourth make an XML
                        // documentation comment, so "'''x" is an XML comment while "''''" is an
                        // ordinary one. An apostrophe at the very end of the input records
                        // nothing.
                        if (!this.reader.Eos())
                        {
                            char peekedC1 = this.reader.GetNext();
                            ++this.column;
                            char peekedC2 = this.reader.GetNext();
                            ++this.column;

                            if ('\'' == peekedC1 && '\'' == peekedC2 && this.reader.Peek() != '\'')
                            {
                                this.HandleXmlCommentInVB();
                            }
                            else
                            {
                                // The two read-ahead characters are put back so SkipCommentInVB,
                                // which takes its start one character before the current position,
                                // starts at the apostrophe.
                                this.reader.UnGet();
                                --this.column;
                                this.reader.UnGet();
                                --this.column;

                                SkipCommentInVB();
                            }
                        }

                        // The offset is refreshed past the comment, so a line-break token that
                        // follows takes its start offset from here.
                        startStringOffset = this.reader.Offset - 1 - tmpLengthCharCorr;
                    }
                    else
                    {
                        // '$' directly before '"' produces an Interpolation token for the '$'
                        // alone, and the string itself is lexed by the next call.
                        if (c == '$')
                        {
                            if (this.reader.Peek() == '"')
                            {
                                int from = this.column - 1;
                                startStringOffset = this.reader.Offset - 1 - this.pendingAdvance;
                                this.pendingAdvance = 0;

                                this.currentToken = new LexToken(TokenKinds.Interpolation, c, from, this.line, startStringOffset,
                                    this.column, this.line, this.reader.Offset);

                                if (this.skipSection)
                                {
                                    continue;
                                }

                                return this.currentToken;
                            }
                        }

                        // Inside an interpolation, a single '{' (not "{{") or any '}' becomes an
                        // Interpolation token.
                        if (this.nestingStack.Count > 0)
                        {
                            if (c == '{' && this.reader.Peek() != '{' || c == '}')
                            {
                                int from = this.column - 1;
                                startStringOffset = this.reader.Offset - 1 - this.pendingAdvance;
                                this.pendingAdvance = 0;

                                this.currentToken = new LexToken(TokenKinds.Interpolation, c, from, this.line, startStringOffset,
                                    this.column, this.line, this.reader.Offset);

                                if (this.skipSection)
                                {
                                    continue;
                                }

                                // After '}', the string text up to the next single '{' or the
                                // closing quote is scanned at once, with quote characters removed,
                                // and attached as LiteralToken. The token's region is then
                                // extended to the end of that literal.
                                if (c == '}') // the interpolated string resumes
                                {
                                    if (this.nestingStack.Count > 0)
                                    {
                                        int sc = from + 1;
                                        int scr = this.line;
                                        int so = startStringOffset + 1;
                                        // The scan is not plain, so ScanString stops at a single
                                        // '{'. resumesInterpolation makes it call
                                        // LeaveInterpolation when it reaches the closing quote.
                                        string sv = ScanString(false, true);
                                        if (!string.IsNullOrEmpty(sv))
                                            sv = sv.Replace("\"", string.Empty);
                                        this.currentToken.LiteralToken = new LexToken(TokenKinds.LiteralString, sv,
                                            sc, scr, so, this.column, this.line, this.reader.Offset);
                                        this.currentToken.UpdateEndOfTokenRegion(this.currentToken.LiteralToken.Region);
                                    }
                                }

                                return this.currentToken;
                            }
                        }

                        // For a string literal, the start column and offset are backed off by the
                        // entity length of the opening quote, which may itself be a decoded
                        // &quot;.
                        if (c == '"')
                        {
                            precededByLineBreak = false;

                            int col = this.column - 1 - tmpLengthCharCorr;
                            int line = this.line;
                            startStringOffset = this.reader.Offset - 1 - tmpLengthCharCorr;

                            // The string is scanned as interpolated only when the nesting stack is
                            // non-empty and the previous token equals LexToken.InterpolationStart;
                            // otherwise braces are ordinary characters.
                            bool plain = this.nestingStack.Count <= 0 || this.currentToken == null || !this.currentToken.Equals(LexToken.InterpolationStart);
                            // ScanString returns the content without the outer quotes and with
                            // each doubled quote collapsed to one. So "a""b" yields a"b, and the
                            // token text becomes "a"b".
                            string sv = ScanString(plain, false);

                            // ScanString does not count the closing quote's column, so it is added
                            // here.
                            ++this.column;

                            if (!this.reader.Eos())
                            {
                                // A 'c' or 'C' right after the closing quote makes a character
                                // literal whose text keeps the quotes and an upper-case C; "x"c
                                // gives "x"C.
                                if (BaseLexer.ToUpper(this.reader.Peek()) == 'C')
                                {
                                    this.reader.GetNext();
                                    ++this.column;
                                    this.currentToken = new LexToken(TokenKinds.LiteralCharacter,
                                        '"' + sv + "\"C", col, line, startStringOffset,
                                        this.column, this.line, this.reader.Offset);
                                    if (this.skipSection)
                                    {
                                        continue;
                                    }

                                    return this.currentToken;
                                }
                            }

                            this.currentToken = new LexToken(TokenKinds.LiteralString,
                                '"' + sv + '"', col, line, startStringOffset,
                                this.column, this.line,
                                this.reader.Offset);

                            if (!this.skipSection)
                            {
                                return this.currentToken;
                            }
                        }
                        else
                        {
                            // GetOperator and GetKeyword return a boxed false for characters they
                            // do not know, which "as LexToken" turns into null. A character that
                            // neither recognizes produces no token and is passed over.
                            this.currentToken = this.GetOperator(c) as LexToken;
                            if (this.currentToken != null)
                            {
                                precededByLineBreak = false;
                                if (!this.skipSection)
                                {
                                    return this.currentToken;
                                }
                            }
                            else
                            {
                                this.currentToken = this.GetKeyword(c) as LexToken;
                                if (this.currentToken != null)
                                {
                                    precededByLineBreak = false;
                                    if (!this.skipSection)
                                    {
                                        return this.currentToken;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Reached when the input ends, including after a skipped section runs to the end. The
            // EOF token has an empty region at the current position.
            return new LexToken(TokenKinds.EOF, null, this.column, this.line,
                this.reader.Offset, this.column, this.line, this.reader.Offset);
        }

        /// <summary>
        ///     Skips the characters until the start of a tag is reached.
        /// </summary>
        internal void SkipToTagStart()
        {
            // Advances to the next '<' and leaves it unread, with the column on it. Line breaks
            // (CRLF as one) are counted directly rather than through NewLine and OnNewLine. If no
            // '<' follows, the rest of the input is consumed.
            while (!this.reader.Eos())
            {
                char c = this.NextChar();
                ++this.column;
                if ('\n' == c || '\r' == c)
                {
                    if (!this.reader.Eos())
                    {
                        char nextChar = this.reader.GetNext();
                        if (c != '\r' || nextChar != '\n')
                        {
                            this.reader.UnGet();
                        }
                    }

                    ++this.line;
                    this.column = 1;
                }

                if (c == '<')
                {
                    this.reader.UnGet();
                    --this.column;
                    return;
                }
            }
        }

        #endregion

        #region private functions

        /// <summary>
        ///     Reads an identifier beginning with the given character, including
        ///     its type character.
        /// </summary>
        private string ReadIdentifier(char c)
        {
            // valueBuilder is shared scratch space and is cleared here, so any text built in it
            // earlier must already have been turned into a string.
            this.valueBuilder.Length = 0;
            this.valueBuilder.Append(c);
            // Characters are taken while IdentifyCharAsIdentifierCharPlus accepts them, each
            // adding its entity length to the column. The first rejected one is put back with
            // UnGetChar, and the column is not moved back because that character was never
            // counted.
            while (!this.reader.Eos())
            {
                c = this.NextChar();
                if (this.IdentifyCharAsIdentifierCharPlus(c))
                {
                    this.column += this.pendingAdvance + 1;
                    this.pendingAdvance = 0;
                    this.valueBuilder.Append(c);
                }
                else
                {
                    this.UnGetChar();
                    break;
                }
            }

            // A trailing type character (% & @ ! # $) is consumed but not added to the returned
            // text, so "count%" returns "count".
            if (!this.reader.Eos())
            {
                if ("%&@!#$".IndexOf(BaseLexer.ToUpper(this.PeekChar())) != -1)
                {
                    c = this.NextChar();
                    this.column += this.pendingAdvance + 1;
                    this.pendingAdvance = 0;
                    // In AspMode the '%' of "%>" is put back, with the column restored, so the
                    // script block close is not eaten.
                    if (this.aspMode && c.Equals('%') && this.PeekChar() == '>')
                    {
                        this.UnGetChar();
                        this.column -= this.pendingRetreat + 1;
                        this.pendingRetreat = 0;
                    }
                    else if (c.Equals('!'))
                    {
                        // '!' followed by a non-whitespace character is not a type character. Both
                        // characters are put back, so "x!y" gives "x" and then the '!' delimiter.
                        // When whitespace follows, only the whitespace is put back and the '!'
                        // stays consumed.
                        if (!BaseLexer.IsWhiteSpace(c = this.NextChar()))
                        {
                            this.UnGetChar();
                            this.column -= this.pendingRetreat + 1;
                            this.UnGetChar();
                            this.column -= this.pendingRetreat + 1;
                            this.pendingRetreat = 0;
                        }
                        else
                        {
                            this.UnGetChar();
                            this.pendingRetreat = 0;
                        }
                    }
                }
            }

            return this.valueBuilder.ToString();
        }

        /// <summary>
        ///     Reads the name of a preprocessing directive.
        /// </summary>
        private string ReadDirective()
        {
            // The reader is stepped back one raw character, so the name begins with the character
            // the '#' branch of Next already read. The name ends at the next whitespace or at the
            // end of input.
            char c = '\0';
            this.valueBuilder.Length = 0;
            this.reader.UnGet();
            while (!BaseLexer.IsWhiteSpace(c = this.reader.GetNext()))
            {
                ++this.column;
                this.valueBuilder.Append(c);
                if (this.reader.Eos())
                {
                    break;
                }
            }

            // "#Else If" becomes "elseif" because the second word is appended without a space.
            // When "Else" is directly followed by a line break, no second word is read and the
            // result stays "else".
            if (string.Compare(this.valueBuilder.ToString(), "else", StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (c != '\r' && c != '\n')
                {
                    this.SkipSpaces();
                    while (!BaseLexer.IsWhiteSpace(c = this.reader.GetNext()))
                    {
                        ++this.column;
                        this.valueBuilder.Append(c);
                        if (this.reader.Eos())
                        {
                            break;
                        }
                    }
                }
            }
            else if (string.Compare(this.valueBuilder.ToString(), "end", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // After "End", a space and the next word are appended, giving "end if", "end
                // region" or "end externalsource", which is the form HandleDirective matches.
                this.valueBuilder.Append(' ');
                this.SkipSpaces();
                while (!BaseLexer.IsWhiteSpace(c = this.reader.GetNext()))
                {
                    ++this.column;
                    this.valueBuilder.Append(c);
                    if (this.reader.Eos())
                    {
                        break;
                    }
                }
            }

            // The terminating whitespace is put back, and the name is lower-cased so matching
            // ignores case. "#ElseIf" written as one word comes out as "elseif" directly.
            this.reader.UnGet();
            return this.valueBuilder.ToString().ToLower();
        }

        /// <summary>
        ///     Parses a numeric literal given its first character.
        /// </summary>
        /// <param name="c">The first character of the literal.</param>
        /// <param name="startColumn">The column the literal starts at.</param>
        private IToken GetNumberValue(char c, int startColumn)
        {
            // valueBuilder collects the digits, prefixBuilder the &H/&O/&B prefix and
            // suffixBuilder the U and size letters. Prefix, digits and suffix are later joined to
            // form the token's source text.
            long longValue = 0;
            float singleValue = 0;
            decimal decimalValue = 0;
            this.valueBuilder.Length = 0;
            this.prefixBuilder.Length = 0;
            this.suffixBuilder.Length = 0;
            // startOffset backs off by pendingAdvance in case the first character came from an
            // entity.
            int startOffset = this.reader.Offset - 1 - this.pendingAdvance;
            this.pendingAdvance = 0;
            int startLine = this.line;
            // For a digit, callers pass the column after it, so one is subtracted. For '&', the
            // column passed is already that of the '&', and the '&' itself is not part of the
            // value.
            if (c != '&')
            {
                startColumn--;
                this.valueBuilder.Append(c);
            }

            bool isHex = false;
            bool isOctal = false;
            bool isSingle = false;
            bool isDouble = false;
            bool isDecimal = false;
            bool isBinary = false;

            // If the input ends after the first character, a lone '&' raises an exception and a
            // lone digit becomes an integer literal.
            if (this.reader.Eos())
            {
                if (c == '&')
                {
                    throw new ParserException("error: hexadecimal floating point value is not allowed", this.compilationUnit);
                }

                return new LexToken(TokenKinds.LiteralInteger,
                    int.Parse(this.valueBuilder.ToString(), NumberStyles.Number, CultureInfo.InvariantCulture),
                    startColumn, startLine, startOffset, this.column, this.line, this.reader.Offset);
            }

            // Hex digits are upper-cased as they are collected, and underscores are dropped,
            // though both still advance the column. "&H1_f" collects "1F".
            if (c == '&' && BaseLexer.ToUpper(this.reader.Peek()) == 'H')
            {
                this.prefixBuilder.Append('&');
                this.prefixBuilder.Append('H');
                this.reader.GetNext();
                ++this.column;
                while (!this.reader.Eos() && (BaseLexer.HexDigits.IndexOf(BaseLexer.ToUpper(this.reader.Peek())) != -1 || this.reader.Peek() == '_'))
                {
                    if (this.reader.Peek() == '_')
                    {
                        this.reader.GetNext();
                        ++this.column;
                    }
                    else
                    {
                        this.valueBuilder.Append(BaseLexer.ToUpper(this.reader.GetNext()));
                        ++this.column;
                    }
                }

                isHex = true;
            }
            else if (!this.reader.Eos() && c == '&' && BaseLexer.ToUpper(this.reader.Peek()) == 'O')
            {
                // Octal literals are collected the same way, over OctalDigits.
                this.prefixBuilder.Append('&');
                this.prefixBuilder.Append('O');
                this.reader.GetNext();
                ++this.column;
                while (!this.reader.Eos() && (OctalDigits.IndexOf(BaseLexer.ToUpper(this.reader.Peek())) != -1 || this.reader.Peek() == '_'))
                {
                    if (this.reader.Peek() == '_')
                    {
                        this.reader.GetNext();
                        ++this.column;
                    }
                    else
                    {
                        this.valueBuilder.Append(BaseLexer.ToUpper(this.reader.GetNext()));
                        ++this.column;
                    }
                }

                isOctal = true;
            }
            else if (!this.reader.Eos() && c == '&' && BaseLexer.ToUpper(this.reader.Peek()) == 'B')
            {
                // For binary, the column moves once per character, digit or underscore. The digits
                // are kept as text and converted from base 2 near the end.
                this.prefixBuilder.Append('&');
                this.prefixBuilder.Append('B');
                this.reader.GetNext();
                ++this.column;
                while (!this.reader.Eos() && (this.reader.Peek() == '_' || BaseLexer.BinaryDigits.IndexOf(BaseLexer.ToUpper(this.reader.Peek())) != -1))
                {
                    if (this.reader.Peek() != '_')
                    {
                        this.valueBuilder.Append(BaseLexer.ToUpper(this.reader.GetNext()));
                    }
                    else
                    {
                        this.reader.GetNext();
                    }

                    ++this.column;
                }

                isBinary = true;
            }
            else
            {
                // For plain decimal literals, only the leading digits are collected here; a
                // fraction, exponent and type character are handled below.
                while (!this.reader.Eos() && BaseLexer.IsDigit(this.reader.Peek()))
                {
                    this.valueBuilder.Append(this.reader.GetNext());
                    ++this.column;
                }
            }

            // Hexadecimal and octal literals always enter this branch and read one more character.
            // When that character is not a suffix, it is put back further down.
            if ((!this.reader.Eos() && "%&USIL".IndexOf(BaseLexer.ToUpper(this.reader.Peek())) != -1) || isHex || isOctal)
            {
                // A leading U is stored and the next character is read, so "UI", "US" and "UL" end
                // with c holding the size letter. Afterwards c is a suffix letter, the character
                // that followed the digits, or the blank set by the AspMode check.
                c = BaseLexer.ToUpper(this.reader.GetNext());
                ++this.column;
                if (BaseLexer.ToUpper(c) == 'U')
                {
                    this.suffixBuilder.Append(c);
                    c = BaseLexer.ToUpper(this.reader.GetNext());
                    ++this.column;
                }

                // In AspMode, "%>" after the digits puts the '%' back and sets c to a blank, which
                // stands for no suffix.
                if (this.aspMode && c == '%' && this.reader.Peek() == '>')
                {
                    this.reader.UnGet();
                    --this.column;
                    c = ' ';
                }
                else if ("%&SIL".IndexOf(BaseLexer.ToUpper(c)) != -1)
                {
                    this.suffixBuilder.Append(c);
                }

                string literalText = string.Concat(this.prefixBuilder.ToString(), this.valueBuilder.ToString(), this.suffixBuilder.ToString());

                if (isOctal)
                {
                    long octalValue = 0L;
                    for (int count = this.valueBuilder.Length, i = 0; i < count; i++)
                    {
                        octalValue = octalValue * 8L + (this.valueBuilder[i] - '0');
                    }

                    if (c == 'S')
                    {
                        return new LexToken(TokenKinds.LiteralInteger, (short)octalValue, startColumn, startLine, startOffset, this.column, this.line, this.reader.Offset, literalText);
                    }
                    if (c == '%' || c == 'I')
                    {
                        return new LexToken(TokenKinds.LiteralInteger, (int)octalValue, startColumn, startLine, startOffset, this.column, this.line, this.reader.Offset, literalText);
                    }
                    if (c == '&' || c == 'L')
                    {
                        return new LexToken(TokenKinds.LiteralLong, octalValue, startColumn, startLine, startOffset, this.column, this.line, this.reader.Offset, literalText);
                    }
                    // Without a suffix, the character read above is put back, unless it is the
                    // blank from the AspMode check, whose '%' was already put back.
                    if (c != ' ')
                    {
                        this.reader.UnGet();
                        --this.column;
                    }
                    // An octal value outside the int range becomes a long literal; otherwise it is
                    // an int literal.
                    if (octalValue > int.MaxValue || octalValue < int.MinValue)
                    {
                        return new LexToken(TokenKinds.LiteralLong, octalValue, startColumn, startLine, startOffset, this.column, this.line, this.reader.Offset, literalText);
                    }

                    return new LexToken(TokenKinds.LiteralInteger, (int)octalValue, startColumn, startLine, startOffset, this.column, this.line, this.reader.Offset, literalText);
                }

                // Hex and decimal literals with a suffix are parsed to the suffix's type: "&HFF%"
                // gives the int 255. If the digits do not fit, TryParse fails and the later checks
                // apply, so "40000S" fails the short parse and ends as the int 40000 further down.
                short shortValue = 0;
                int intValue = 0;
                long suffixedLongValue = 0L;
                NumberStyles styles = isHex ? NumberStyles.HexNumber : NumberStyles.Number;
                if (c == 'S')
                {
                    if (short.TryParse(this.valueBuilder.ToString(), styles, CultureInfo.InvariantCulture, out shortValue))
                    {
                        return new LexToken(TokenKinds.LiteralInteger, shortValue, startColumn, startLine, startOffset, this.column, this.line, this.reader.Offset, literalText);
                    }
                }
                if (c == '%' || c == 'I')
                {
                    if (int.TryParse(this.valueBuilder.ToString(), styles, CultureInfo.InvariantCulture, out intValue))
                    {
                        return new LexToken(TokenKinds.LiteralInteger, intValue, startColumn, startLine, startOffset, this.column, this.line, this.reader.Offset, literalText);
                    }
                }
                if (c == '&' || c == 'L')
                {
                    if (long.TryParse(this.valueBuilder.ToString(), styles, CultureInfo.InvariantCulture, out suffixedLongValue))
                    {
                        return new LexToken(TokenKinds.LiteralLong, suffixedLongValue, startColumn, startLine, startOffset, this.column, this.line, this.reader.Offset, literalText);
                    }
                }
                // A hex literal with no usable suffix puts back the last character read and picks
                // long or int by range. "&HFFFFFFFF" gives 4294967295, above int.MaxValue, so it
                // becomes a long literal.
                if (isHex)
                {
                    this.reader.UnGet();
                    --this.column;
                    long hexValue = long.Parse(this.valueBuilder.ToString(), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                    if (hexValue > int.MaxValue || hexValue < int.MinValue)
                    {
                        return new LexToken(TokenKinds.LiteralLong, hexValue, startColumn, startLine, startOffset, this.column, this.line, this.reader.Offset, literalText);
                    }

                    return new LexToken(TokenKinds.LiteralInteger, (int)hexValue, startColumn, startLine, startOffset, this.column, this.line, this.reader.Offset, literalText);
                }
            }

            // A '.' counts as a decimal point only when a digit follows it; otherwise it is put
            // back, so "1.ToString" lexes as 1 followed by a dot.
            if (!this.reader.Eos())
            {
                if (this.reader.Peek() == '.')
                {
                    this.reader.GetNext();
                    if (!BaseLexer.IsDigit(this.reader.Peek()))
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

                        this.valueBuilder.Append('.');
                        ++this.column;
                        while (!this.reader.Eos() && BaseLexer.IsDigit(this.reader.Peek()))
                        {
                            this.valueBuilder.Append(this.reader.GetNext());
                            ++this.column;
                        }
                    }
                }
            }

            // An E in either case starts an exponent with an optional sign and makes the literal a
            // double candidate: "2E-3" collects "2E-3".
            if (!this.reader.Eos())
            {
                if (BaseLexer.ToUpper(this.reader.Peek()) == 'E')
                {
                    isDouble = true;
                    this.valueBuilder.Append(this.reader.GetNext());
                    ++this.column;
                    if (!this.reader.Eos() && (this.reader.Peek() == '-' || this.reader.Peek() == '+'))
                    {
                        this.valueBuilder.Append(this.reader.GetNext());
                        ++this.column;
                    }

                    while (!this.reader.Eos() && BaseLexer.IsDigit(this.reader.Peek()))
                    {
                        this.valueBuilder.Append(this.reader.GetNext());
                        ++this.column;
                    }
                }
            }

            // The type characters R/#, D/@ and F/! select double, decimal and single. They are
            // consumed but not added to the literal text.
            if (!this.reader.Eos())
            {
                if (BaseLexer.ToUpper(this.reader.Peek()) == 'R' || BaseLexer.ToUpper(this.reader.Peek()) == '#')
                {
                    this.reader.GetNext();
                    ++this.column;
                    isDouble = true;
                }
                else if (BaseLexer.ToUpper(this.reader.Peek()) == 'D' || BaseLexer.ToUpper(this.reader.Peek()) == '@')
                {
                    this.reader.GetNext();
                    ++this.column;
                    isDecimal = true;
                }
                else if (BaseLexer.ToUpper(this.reader.Peek()) == 'F' || BaseLexer.ToUpper(this.reader.Peek()) == '!')
                {
                    this.reader.GetNext();
                    ++this.column;
                    isSingle = true;
                }
            }

            // The parse format uses "." as the decimal separator whatever the current culture.
            NumberFormatInfo format = new NumberFormatInfo();
            format.NumberDecimalSeparator = ".";
            NumberStyles numberStyles = isHex ? NumberStyles.HexNumber : NumberStyles.Number;
            string text = string.Concat(this.prefixBuilder.ToString(), this.valueBuilder.ToString(), this.suffixBuilder.ToString());

            // Parsing falls back from single to decimal to double. NumberStyles.Number has no
            // exponent flag, so "1.5E3F" fails both TryParse calls and ends as the double 1500,
            // parsed with NumberStyles.Any.
            if (isSingle)
            {
                if (float.TryParse(this.valueBuilder.ToString(), numberStyles, format, out singleValue))
                {
                    return new LexToken(TokenKinds.LiteralSingle, singleValue, startColumn, startLine, startOffset, this.column, this.line, this.reader.Offset, text);
                }

                isDecimal = true;
            }

            if (isDecimal)
            {
                if (decimal.TryParse(this.valueBuilder.ToString(), numberStyles, format, out decimalValue))
                {
                    return new LexToken(TokenKinds.LiteralDecimal, decimalValue, startColumn, startLine, startOffset, this.column, this.line, this.reader.Offset, text);
                }

                isDouble = true;
            }

            if (isDouble)
            {
                return new LexToken(TokenKinds.LiteralDouble, double.Parse(this.valueBuilder.ToString(), NumberStyles.Any, format), startColumn, startLine, startOffset, this.column, this.line, this.reader.Offset, text);
            }

            // Integers without a type character become int when they fit in its range and long
            // otherwise.
            if (long.TryParse(this.valueBuilder.ToString(), numberStyles, CultureInfo.InvariantCulture, out longValue))
            {
                // Binary digits first pass long.TryParse as decimal text ("101" reads as 101) and
                // are then converted from base 2, so "&B101" yields 5.
                if (isBinary)
                {
                    longValue = Convert.ToInt64(this.valueBuilder.ToString(), 2);
                }

                if (longValue > int.MaxValue || longValue < int.MinValue)
                {
                    return new LexToken(TokenKinds.LiteralLong, longValue, startColumn, startLine, startOffset, this.column, this.line, this.reader.Offset, text);
                }

                if (isBinary)
                {
                    return new LexToken(TokenKinds.LiteralInteger, Convert.ToInt32(this.valueBuilder.ToString(), 2), startColumn, startLine, startOffset, this.column, this.line, this.reader.Offset, text);
                }

                return new LexToken(TokenKinds.LiteralInteger, (int)longValue, startColumn, startLine, startOffset, this.column, this.line, this.reader.Offset, text);
            }

            // Digits too many for a long, such as twenty nines, end up as a double literal.
            return new LexToken(TokenKinds.LiteralDouble, double.Parse(this.valueBuilder.ToString(), NumberStyles.Any, format), startColumn, startLine, startOffset, this.column, this.line, this.reader.Offset, text);
        }

        /// <summary>
        ///     Reads the name of a constant declared by a #Const directive.
        /// </summary>
        private string ReadConstantName()
        {
            // Reads the name after #Const, dropping any whitespace, and stops at '=', a line break
            // or a '"'. "#Const Debug = True" yields "Debug".
            char c = '\0';
            this.valueBuilder.Length = 0;
            while (!this.reader.Eos() && (c = this.reader.GetNext()) != '"')
            {
                ++this.column;
                if (c == '\n' || c == '\r' || c == '=')
                {
                    break;
                }

                if (!BaseLexer.IsWhiteSpace(c))
                {
                    this.valueBuilder.Append(c);
                }
            }

            // The stopping character is put back so HandleDirective can check for the '='.
            this.reader.UnGet();
            ++this.column;
            return this.valueBuilder.ToString();
        }

        /// <summary>
        ///     Scans the content of a string literal up to its closing quote.
        /// </summary>
        /// <param name="plain">Whether the string is not an interpolated one.</param>
        /// <param name="resumesInterpolation">Whether the scan resumes an interpolated string.</param>
        private string ScanString(bool plain, bool resumesInterpolation)
        {
            // Reads from just after the opening quote. valueBuilder is cleared, so the caller must
            // not need its earlier content.
            char c = '\0';
            char next = '\0';
            this.valueBuilder.Length = 0;
            while (true)
            {
                if (!this.reader.Eos() && (c = this.NextChar()) != '"')
                {
                    this.column += this.pendingAdvance + 1;
                    // Line breaks are kept in the value, a "\r\n" pair as both characters, and
                    // each one is counted directly as one new line.
                    if (c == '\n' || c == '\r')
                    {
                        ++this.line;
                        this.column = 1;
                        this.valueBuilder.Append(c);
                        if (!this.reader.Eos())
                        {
                            char nextChar = this.reader.GetNext();
                            if (c != '\r' || nextChar != '\n')
                            {
                                this.reader.UnGet();
                            }
                            else
                            {
                                this.valueBuilder.Append(nextChar);
                            }
                        }
                    }
                    else if (!plain && c == '{')
                    {
                        // In an interpolated string, a single '{' ends the scan. It is put back
                        // for Next to lex as an interpolation token, and a '"' is appended so the
                        // fragment reads as closed; "{{" is kept as both braces.
                        if (this.reader.Peek() != '{')
                        {
                            --this.column;
                            this.reader.UnGet();
                            this.valueBuilder.Append('"');
                            return this.valueBuilder.ToString();
                        }

                        this.valueBuilder.Append(c);
                        c = this.NextChar();
                        this.valueBuilder.Append(c);
                    }
                    else
                    {
                        this.valueBuilder.Append(c);
                    }

                    continue;
                }

                // On a quote, the next character decides. A second quote is an escaped quote,
                // appended once, and the column moves past both quotes plus any entity lengths;
                // anything else is put back and the string ends.
                int correction = this.pendingAdvance;
                if ('"' == (next = this.NextChar()))
                {
                    this.column += 2 + correction + this.pendingAdvance;
                    this.valueBuilder.Append(next);
                }
                else
                {
                    this.UnGetChar();
                }

                if (next != '"')
                {
                    break;
                }
            }

            // If the scan stopped without a closing quote, the last character is put back. On a
            // closing quote in a resumed interpolation, the interpolation is left.
            if (c != '"')
            {
                this.UnGetChar();
            }
            else if (resumesInterpolation)
            {
                this.LeaveInterpolation();
            }

            return this.valueBuilder.ToString();
        }

        /// <summary>
        /// Consumes a comment up to, but not including, the line break, or in AspMode up to a
        /// "%&gt;" whose '%' is left unread. The start is one character before the current
        /// position. The finally block records the comment in MiscComments even when the input ends
        /// first, but not inside a skipped section.
        /// </summary>
        private void SkipCommentInVB() // ' - comment
        {
            int from = this.column - 1;
            int fromLine = this.line;
            int fromOffset = this.reader.Offset - 1;
            try
            {
                while (!this.reader.Eos())
                {
                    char c = this.reader.GetNext();
                    ++this.column;
                    if (c == '\n' || c == '\r' || (this.aspMode && c == '%' && this.reader.Peek() == '>'))
                    {
                        this.reader.UnGet();
                        --this.column;
                        this.reader.IsLettersBeforeExists(fromOffset);
                        return;
                    }
                }
            }
            finally
            {
                if (!this.skipSection)
                {
                    this.compilationUnit.MiscComments.Add(new Comment2(
                        this.compilationUnit, RegionFactory.Create(fromLine, from, fromOffset,
                        this.line, this.column, this.reader.Offset))
                    );
                }
            }
        }

        /// <summary>
        /// Called after the three apostrophes have been read, so the start backs off three columns
        /// and offsets to the first apostrophe. The comment runs to the line break, which is left
        /// unread, and is recorded in XmlComments unless the section is skipped; its end is the
        /// current position.
        /// </summary>
        private void HandleXmlCommentInVB()
        {
            int from = this.column - 3;
            int fromLine = this.line;
            int fromOffset = this.reader.Offset - 3;
            int toLine = -1, toColumn = -1, toOffset = -1;
            try
            {
                while (!this.reader.Eos())
                {
                    char c = this.reader.GetNext();
                    ++this.column;
                    if (c == '\n' || c == '\r')
                    {
                        --this.column;
                        this.reader.UnGet();
                        this.reader.IsLettersBeforeExists(fromOffset);
                        return;
                    }
                }
            }
            finally
            {
                if (!this.skipSection)
                {
                    this.compilationUnit.XmlComments.Add(new Comment2(
                        this.compilationUnit, RegionFactory.Create(fromLine, from, fromOffset,
                        ((-1 == toLine) ? this.line : toLine),
                        ((-1 == toColumn) ? this.column : toColumn),
                        ((-1 == toOffset) ? this.reader.Offset : toOffset))
                        )
                    );
                }
            }
        }

        /// <summary>
        ///	    Parses an operator given its first character.
        /// </summary>
        /// <param name="c">The first character to be considered in the parsing.</param>
        /// <returns>
        ///     The token of the newly found operator or delimiter, or false if
        ///     the character does not start an operator.
        /// </returns>
        private object GetOperator(char c)
        {
            // The start offset and column back off any entity length of the operator character.
            // Most operators look at one more character: an '=' makes the compound form and its
            // column is counted. Anything else is put back with pendingRetreat cleared and no
            // column change, since it was never counted. "+=" gives PlusAssign, and "+1" gives
            // Plus with the 1 unread.
            int from = this.reader.Offset - 1 - this.pendingAdvance;
            int col = this.column - 1 - this.pendingAdvance;
            this.pendingAdvance = 0;
            int line = this.line;

            switch (c)
            {
                case '^':
                    if (this.NextChar() == '=')
                    {
                        this.column += this.pendingAdvance + 1;
                        this.pendingAdvance = 0;
                        return new LexToken(TokenKinds.Operator,
                            CSharpOperatorIdentifier.XorAssign, col, line, from,
                            this.column, this.line, this.reader.Offset);
                    }
                    this.UnGetChar();
                    this.pendingRetreat = 0;
                    return new LexToken(TokenKinds.Operator,
                            CSharpOperatorIdentifier.Xor, col, line, from,
                            this.column, this.line, this.reader.Offset);
                case '\\':
                    if (this.NextChar() == '=')
                    {
                        this.column += this.pendingAdvance + 1;
                        this.pendingAdvance = 0;
                        return new LexToken(TokenKinds.Operator,
                            CSharpOperatorIdentifier.BackSlashAssign, col, line, from,
                            this.column, this.line, this.reader.Offset);
                    }
                    this.UnGetChar();
                    this.pendingRetreat = 0;
                    return new LexToken(TokenKinds.Operator,
                            CSharpOperatorIdentifier.BackSlash, col, line, from,
                            this.column, this.line, this.reader.Offset);
                case '+':
                    if (this.NextChar() == '=')
                    {
                        this.column += this.pendingAdvance + 1;
                        this.pendingAdvance = 0;
                        return new LexToken(TokenKinds.Operator,
                            CSharpOperatorIdentifier.PlusAssign, col, line, from,
                            this.column, this.line, this.reader.Offset);
                    }
                    this.UnGetChar();
                    this.pendingRetreat = 0;
                    return new LexToken(TokenKinds.Operator,
                            CSharpOperatorIdentifier.Plus, col, line, from,
                            this.column, this.line, this.reader.Offset);
                case '-':
                    if (this.NextChar() == '=')
                    {
                        this.column += this.pendingAdvance + 1;
                        this.pendingAdvance = 0;
                        return new LexToken(TokenKinds.Operator,
                            CSharpOperatorIdentifier.MinusAssign, col, line, from,
                            this.column, this.line, this.reader.Offset);
                    }
                    this.UnGetChar();
                    this.pendingRetreat = 0;
                    return new LexToken(TokenKinds.Operator,
                            CSharpOperatorIdentifier.Minus, col, line, from,
                            this.column, this.line, this.reader.Offset);
                case '*':
                    if (this.NextChar() == '=')
                    {
                        this.column += this.pendingAdvance + 1;
                        this.pendingAdvance = 0;
                        return new LexToken(TokenKinds.Operator,
                            CSharpOperatorIdentifier.StarAssign, col, line, from,
                            this.column, this.line, this.reader.Offset);
                    }
                    this.UnGetChar();
                    this.pendingRetreat = 0;
                    return new LexToken(TokenKinds.Operator,
                            CSharpOperatorIdentifier.Star, col, line, from,
                            this.column, this.line, this.reader.Offset);
                case '/':
                    if (this.NextChar() == '=')
                    {
                        this.column += this.pendingAdvance + 1;
                        this.pendingAdvance = 0;
                        return new LexToken(TokenKinds.Operator,
                            CSharpOperatorIdentifier.SlashAssign, col, line, from,
                            this.column, this.line, this.reader.Offset);
                    }
                    this.UnGetChar();
                    this.pendingRetreat = 0;
                    return new LexToken(TokenKinds.Operator,
                            CSharpOperatorIdentifier.Slash, col, line, from,
                            this.column, this.line, this.reader.Offset);
                case '&':
                    if (this.NextChar() == '=')
                    {
                        this.column += this.pendingAdvance + 1;
                        this.pendingAdvance = 0;
                        return new LexToken(TokenKinds.Operator,
                            CSharpOperatorIdentifier.AndAssign, col, line, from,
                            this.column, this.line, this.reader.Offset);
                    }
                    this.UnGetChar();
                    this.pendingRetreat = 0;
                    return new LexToken(TokenKinds.Operator,
                            CSharpOperatorIdentifier.And, col, line, from,
                            this.column, this.line, this.reader.Offset);
                // '=' has no compound form and is returned without reading ahead.
                case '=':
                    return new LexToken(TokenKinds.Operator,
                            CSharpOperatorIdentifier.Assign, col, line, from,
                            this.column, this.line, this.reader.Offset);
                // "<![CDATA[" is checked first. ScanEmbeddedComment skips past "]]>", and one
                // CDataOpen delimiter token covers the whole section.
                case '<':
                    if (this.XmlLiteralDetector())
                    {
                        this.ScanEmbeddedComment();
                        return new LexToken(TokenKinds.Delimiter,
                            CSharpDelimiterIdentifier.CDataOpen, col, line, from,
                            this.column, this.line, this.reader.Offset);
                    }
                    // The second character is read through NextChar, so with DecodeEntities an
                    // encoded "&gt;" after '<' is also seen as '>'.
                    char next = this.NextChar();
                    switch (next)
                    {
                        case '>':
                            this.column += this.pendingAdvance + 1;
                            this.pendingAdvance = 0;
                            return new LexToken(TokenKinds.Operator,
                                CSharpOperatorIdentifier.NotEqual, col, line, from,
                                this.column, this.line, this.reader.Offset);
                        case '=':
                            this.column += this.pendingAdvance + 1;
                            this.pendingAdvance = 0;
                            return new LexToken(TokenKinds.Operator,
                                CSharpOperatorIdentifier.LessEqual, col, line, from,
                                this.column, this.line, this.reader.Offset);
                        // "<<" is a shift only when the third character is not ?, !, % or /.
                        // Otherwise both characters are put back and a plain Less is returned, so
                        // "<<%=" yields Less and then a script block open.
                        case '<':
                            // shiftAdvance keeps the entity length of the second '<', because the
                            // third NextChar may overwrite pendingAdvance; the ShiftLeft path adds
                            // it to the column.
                            int shiftAdvance = this.pendingAdvance;
                            if ("?!%/".IndexOf(this.NextChar(), 0) == -1)
                            {
                                this.UnGetChar();
                                this.pendingRetreat = 0;
                                this.column += shiftAdvance + 1;
                                this.pendingAdvance = 0;
                                return new LexToken(TokenKinds.Operator,
                                    CSharpOperatorIdentifier.ShiftLeft, col, line, from,
                                    this.column, this.line, this.reader.Offset);
                            }
                            this.UnGetChar();
                            this.UnGetChar();
                            this.pendingRetreat = 0;
                            return new LexToken(TokenKinds.Operator,
                                CSharpOperatorIdentifier.Less, col, line, from,
                                this.column, this.line, this.reader.Offset);
                        // "<%=" becomes ScriptBlockOpen, and trailing whitespace up to one line
                        // break is skipped. "<%" without '=' puts both characters back and yields
                        // Less.
                        case '%':
                            int blockAdvance = this.pendingAdvance;
                            if (this.NextChar() == '=')
                            {
                                this.column += blockAdvance + 1;
                                this.column += this.pendingAdvance + 1;
                                this.pendingAdvance = 0;
                                LexToken token = new LexToken(TokenKinds.Delimiter,
                                    CSharpDelimiterIdentifier.ScriptBlockOpen, col, line, from,
                                    this.column, this.line, this.reader.Offset);
                                this.SkipTrailingWhitespace();
                                return token;
                            }
                            this.UnGetChar();
                            this.UnGetChar();
                            this.pendingRetreat = 0;
                            return new LexToken(TokenKinds.Operator,
                                CSharpOperatorIdentifier.Less, col, line, from,
                                this.column, this.line, this.reader.Offset);
                        default:
                            this.UnGetChar();
                            this.pendingRetreat = 0;
                            return new LexToken(TokenKinds.Operator,
                                CSharpOperatorIdentifier.Less, col, line, from,
                                this.column, this.line, this.reader.Offset);
                    }
                // ">=" and ">>" are recognized. At the end of input, or before any other
                // character, '>' alone is Greater.
                case '>':
                    if (!this.reader.Eos())
                    {
                        next = this.NextChar();
                        switch (next)
                        {
                            case '=':
                                this.column += this.pendingAdvance + 1;
                                this.pendingAdvance = 0;
                                return new LexToken(TokenKinds.Operator,
                                    CSharpOperatorIdentifier.GreaterEqual, col, line, from,
                                    this.column, this.line, this.reader.Offset);
                            case '>':
                                this.column += this.pendingAdvance + 1;
                                this.pendingAdvance = 0;
                                return new LexToken(TokenKinds.Operator,
                                    CSharpOperatorIdentifier.ShiftRight, col, line, from,
                                    this.column, this.line, this.reader.Offset);
                            default:
                                this.UnGetChar();
                                this.pendingRetreat = 0;
                                return new LexToken(TokenKinds.Operator,
                                    CSharpOperatorIdentifier.Greater, col, line, from,
                                    this.column, this.line, this.reader.Offset);
                        }
                    }
                    return new LexToken(TokenKinds.Operator,
                            CSharpOperatorIdentifier.Greater, col, line, from,
                            this.column, this.line, this.reader.Offset);
                // "%>" is the only form that starts with '%'. A lone '%' returns false, and
                // GetKeyword then rejects it too.
                case '%':
                    if (!this.reader.Eos())
                    {
                        if (this.NextChar() == '>')
                        {
                            this.column += this.pendingAdvance + 1;
                            this.pendingAdvance = 0;
                            return new LexToken(TokenKinds.Delimiter,
                                CSharpDelimiterIdentifier.ScriptBlockClose, col, line, from,
                                this.column, this.line, this.reader.Offset);
                        }
                        this.UnGetChar();
                        this.pendingRetreat = 0;
                        return false;
                    }
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        ///     Determines whether the next characters start a CDATA section.
        /// </summary>
        /// <returns>
        ///     True if and only if the next sequence of characters is "![CDATA[".
        /// </returns>
        private bool XmlLiteralDetector()
        {
            // Compares the next characters against "![CDATA[" one at a time, case-sensitively,
            // stopping at the first mismatch. Each character read, including the mismatching one,
            // is put back by a matching UnGet, so the reader position is unchanged whatever the
            // result.
            bool found = false;
            if (this.reader.GetNext() == '!')
            {
                if (this.reader.GetNext() == '[')
                {
                    if (this.reader.GetNext() == 'C')
                    {
                        if (this.reader.GetNext() == 'D')
                        {
                            if (this.reader.GetNext() == 'A')
                            {
                                if (this.reader.GetNext() == 'T')
                                {
                                    if (this.reader.GetNext() == 'A')
                                    {
                                        if (this.reader.GetNext() == '[')
                                        {
                                            found = true;
                                        }
                                        this.reader.UnGet();
                                    }
                                    this.reader.UnGet();
                                }
                                this.reader.UnGet();
                            }
                            this.reader.UnGet();
                        }
                        this.reader.UnGet();
                    }
                    this.reader.UnGet();
                }
                this.reader.UnGet();
            }
            this.reader.UnGet();
            return found;
        }

        private bool IsEndXmlLiteral(char c)
        {
            // c is a character already consumed. When it is ']', the next one or two characters
            // are read to check for "]>" and then put back, leaving the reader just after c.
            bool onEndXmlLiteral = false;
            if (']' == c)
            {
                c = this.reader.GetNext();
                if (']' == c)
                {
                    c = this.reader.GetNext();
                    if ('>' == c)
                    {
                        onEndXmlLiteral = true;
                    }
                    this.reader.UnGet();
                }
                this.reader.UnGet();
            }
            return onEndXmlLiteral;
        }

        /// <summary>
        /// Skips the eight characters of "![CDATA[", then reads until a ']' starts "]]&gt;",
        /// counting lines with CRLF as one break. The final loop reads three more characters and
        /// puts one back, so the reader ends just after "]]&gt;". The returned string is fixed, and
        /// GetOperator ignores it.
        /// </summary>
        private string ScanEmbeddedComment()
        {
            char c;
            int i = 0;
            while (i < "![CDATA[".Length)
            {
                this.reader.GetNext();
                ++this.column;
                ++i;
            }

            c = this.reader.GetNext();

            while (!IsEndXmlLiteral(c))
            {
                ++this.column;

                if (c == '\n' || c == '\r')
                {
                    ++this.line;
                    this.column = 1;
                    if (!this.reader.Eos())
                    {
                        char nextC = this.reader.GetNext();
                        if (c != '\r' || nextC != '\n')
                        {
                            this.reader.UnGet();
                        }
                    }
                }
                c = this.reader.GetNext();
            }
            i = 0;
            while (i < "]]>".Length)
            {
                this.reader.GetNext();
                ++this.column;
                ++i;
            }
            this.reader.UnGet();

            return "CDATA";
        }

        /// <summary>
        ///	    Parses a delimiter given its character.
        /// </summary>
        /// <param name="c">The character to be considered in the parsing.</param>
        /// <returns>
        ///     The token of the newly found delimiter, or false if the character
        ///     is not a delimiter.
        /// </returns>
        private object GetKeyword(char c)
        {
            // Handles single-character delimiters; unknown characters return false. After '.',
            // '{', '(' and ',', trailing whitespace up to and including one line break is skipped,
            // so a line ending right after them produces no LineBreak token.
            int from = this.reader.Offset - 1 - this.pendingAdvance;
            int col = this.column - 1 - this.pendingAdvance;
            this.pendingAdvance = 0;
            int line = this.line;

            switch (c)
            {
                case '?':
                    return new LexToken(TokenKinds.Delimiter,
                        CSharpDelimiterIdentifier.QuestionMark, col, line, from,
                        this.column, this.line, this.reader.Offset);
                case ':':
                    return new LexToken(TokenKinds.Delimiter,
                        CSharpDelimiterIdentifier.Colon, col, line, from,
                        this.column, this.line, this.reader.Offset);
                // A '.' before a digit is a number with an implied leading zero. The '.' is put
                // back and GetNumberValue starts from '0', so ".5" yields the double 0.5. column +
                // 1 is passed because GetNumberValue subtracts one for a leading digit.
                case '.':
                    if (BaseLexer.IsDigit(this.reader.Peek()))
                    {
                        this.UnGetChar();
                        this.column -= this.pendingRetreat + 1;
                        this.pendingRetreat = 0;
                        return this.GetNumberValue('0', this.column + 1);
                    }
                    LexToken tk = new LexToken(TokenKinds.Delimiter,
                        CSharpDelimiterIdentifier.Dot, col, line, from,
                        this.column, this.line, this.reader.Offset);
                    this.SkipTrailingWhitespace();
                    return tk;
                case '{':
                    tk = new LexToken(TokenKinds.Delimiter,
                        CSharpDelimiterIdentifier.CurlyBracketOpen, col, line, from,
                        this.column, this.line, this.reader.Offset);
                    this.SkipTrailingWhitespace();
                    return tk;
                case '}':
                    return new LexToken(TokenKinds.Delimiter,
                        CSharpDelimiterIdentifier.CurlyBracketClose, col, line, from,
                        this.column, this.line, this.reader.Offset);
                case '(':
                    tk = new LexToken(TokenKinds.Delimiter,
                        CSharpDelimiterIdentifier.RoundBracketOpen, col, line, from,
                        this.column, this.line, this.reader.Offset);
                    this.SkipTrailingWhitespace();
                    return tk;
                case ')':
                    return new LexToken(TokenKinds.Delimiter,
                        CSharpDelimiterIdentifier.RoundBracketClose, col, line, from,
                        this.column, this.line, this.reader.Offset);
                case ';':
                    return new LexToken(TokenKinds.Delimiter,
                        CSharpDelimiterIdentifier.Semicolon, col, line, from,
                        this.column, this.line, this.reader.Offset);
                case ',':
                    tk = new LexToken(TokenKinds.Delimiter,
                        CSharpDelimiterIdentifier.Comma, col, line, from,
                        this.column, this.line, this.reader.Offset);
                    this.SkipTrailingWhitespace();
                    return tk;
                case '!':
                    return new LexToken(TokenKinds.Delimiter,
                        CSharpDelimiterIdentifier.ExclamationMark, col, line, from,
                        this.column, this.line, this.reader.Offset);
                // '$' right before a quote is not a delimiter here; Next handles that pair before
                // it calls this method.
                case '$':
                    if (this.reader.Peek() == '"')
                    {
                        return false;
                    }
                    return new LexToken(TokenKinds.Delimiter,
                        CSharpDelimiterIdentifier.Dollar, col, line, from,
                        this.column, this.line, this.reader.Offset);
                default:
                    return false;
            }
        }

        /// <summary>
        ///     Handles a preprocessing directive.
        /// </summary>
        /// <param name="directive">The directive, in lower case and with its leading '#'.</param>
        /// <param name="startToken">The token that follows a true condition on a later line, if any.</param>
        private void HandleDirective(string directive, out IToken startToken)
        {
            // directive is lower case, with one space in two-word names, as ReadDirective builds
            // it. A name not listed falls through without effect, and the rest of its line is
            // lexed as ordinary tokens.
            startToken = null;
            bool value;
            switch (directive)
            {
                // #Const reads a name, requires '=' unless the input has ended, and stores the
                // boolean value of the expression. A later #Const with the same name overwrites
                // it, and this runs whether or not the current section is skipped.
                case "#const":
                    string name = this.ReadConstantName();
                    this.SkipSpaces();
                    if (!this.reader.Eos() && this.reader.GetNext() != '=')
                    {
                        throw new ParserException("error: invalid preprocessing declaration", this.compilationUnit);
                    }
                    this.SkipSpaces();
                    value = this.EvaluateConstantExpression();
                    if (this.compilationUnit.DefineConstants.ContainsKey(name))
                    {
                        this.compilationUnit.DefineConstants[name] = value;
                        return;
                    }
                    this.compilationUnit.DefineConstants.Add(name, value);
                    return;
                // Inside a skipped section the condition is not evaluated. An entry built from
                // (true, true) is pushed so the matching #End If still has something to pop.
                case "#if":
                    if (this.conditionalStack.Count > 0 && this.conditionalStack.Peek() != null && this.conditionalStack.Peek().SkipSection)
                    {
                        this.conditionalStack.Push(new PpConditional(true, true));
                        this.SkipToEndOfLine();
                        return;
                    }
                    // Otherwise the entry is built from the negated condition and the condition
                    // itself, after the rest of the directive line has been skipped.
                    value = this.EvaluateCondition(out startToken);
                    this.SkipToEndOfLine();
                    this.conditionalStack.Push(new PpConditional(!value, value));
                    return;
                // #ElseIf is evaluated only while no earlier branch has been taken; a true
                // condition un-skips this branch and marks a branch as taken. Once one has been
                // taken, later branches are skipped without evaluation. With #If False, #ElseIf
                // True, #ElseIf True, only the first #ElseIf section is lexed.
                case "#elseif":
                    if (this.conditionalStack.Peek() == null || !this.conditionalStack.Peek().PpSectionProcessed)
                    {
                        value = this.EvaluateCondition(out startToken);
                        this.SkipToEndOfLine();
                        if (this.conditionalStack.Peek() != null)
                        {
                            this.conditionalStack.Peek().SkipSection = !value;
                        }
                        if (value && this.conditionalStack.Peek() != null && !this.conditionalStack.Peek().PpSectionProcessed)
                        {
                            this.conditionalStack.Peek().PpSectionProcessed = true;
                        }
                        return;
                    }
                    if (this.conditionalStack.Peek() != null)
                    {
                        this.conditionalStack.Peek().SkipSection = true;
                    }
                    this.SkipToEndOfLine();
                    return;
                case "#else":
                    // && binds tighter than ||, so this returns early when the enclosing entry is
                    // skipped or when the top entry is null. Otherwise #Else is skipped if an
                    // earlier branch was taken, and is taken and marked if not.
                    if (this.conditionalStack.Count > 1 && (this.conditionalStack.Peek(1) != null && this.conditionalStack.Peek(1).SkipSection) || this.conditionalStack.Peek() == null)
                    {
                        return;
                    }
                    this.conditionalStack.Peek().SkipSection = this.conditionalStack.Peek().PpSectionProcessed;
                    if (!this.conditionalStack.Peek().PpSectionProcessed)
                    {
                        this.conditionalStack.Peek().PpSectionProcessed = true;
                    }
                    return;
                // An #End If without an open #If is ignored.
                case "#end if":
                    if (this.conditionalStack.Count > 0)
                    {
                        this.conditionalStack.Pop();
                    }
                    return;
                // The region name must follow in quotes. The character after the spaces is
                // consumed as the opening quote, and ScanString reads the name. Two spans are
                // stored: the name's span and an empty span at the current position. If that
                // character was not a quote, the rest of the line is skipped.
                case "#region":
                    this.SkipSpaces();
                    char quote = this.reader.GetNext();
                    ++this.column;
                    int nameColumn = this.column;
                    int nameOffset = this.reader.Offset;
                    string regionName = this.ScanString(true, false);
                    this.regions.Push(new PPRegion(regionName,
                        RegionFactory.Create(this.line, nameColumn, nameOffset, this.line, this.column, this.reader.Offset),
                        RegionFactory.Create(this.line, this.column, this.reader.Offset, this.line, this.column, this.reader.Offset)));
                    if (quote != '"')
                    {
                        this.SkipToEndOfLine();
                    }
                    return;
                // The region's end is moved back by the 11 characters of "#end region" from the
                // current position, and Index is its position in PPRegions. An #End Region without
                // an open region is ignored.
                case "#end region":
                    if (this.regions != null && this.regions.Count > 0)
                    {
                        IPPRegion region = this.regions.Pop();
                        this.compilationUnit.PPRegions.Add(region);
                        region.Index = this.compilationUnit.PPRegions.Count - 1;
                        ((IScope)region).Region.EndLine = this.line;
                        ((IScope)region).Region.EndColumn = this.column - "#end region".Length;
                        ((IScope)region).Region.EndOffset = this.reader.Offset - "#end region".Length;
                    }
                    this.SkipToEndOfLine();
                    return;
                // These directives are accepted, and their lines are skipped without any other
                // effect.
                case "#externalsource":
                case "#end externalsource":
                case "#disable":
                case "#enable":
                    this.SkipToEndOfLine();
                    return;
            }
        }

        /// <summary>
        ///     Evaluates the condition of an #If or #ElseIf directive.
        /// </summary>
        private bool EvaluateCondition(out IToken startToken)
        {
            // The expression reader needs a current token to seed the TokenLookahead, which gets
            // this lexer as its source. When no token exists yet, one is fetched here.
            startToken = null;
            TokenLookahead lookahead = null;
            bool fetched = false;
            if (this.currentToken == null)
            {
                fetched = true;
                this.currentToken = this.Next();
            }

            lookahead = new TokenLookahead(this, new LexToken(TokenKinds.EOF, null), this.currentToken);
            bool previousSkipSection = false;
            try
            {
                // Next returns no tokens while the top entry's SkipSection is set, so the flag is
                // cleared while condition tokens are read. It is restored in finally blocks, even
                // when evaluation throws.
                if (this.conditionalStack.Count > 0 && this.conditionalStack.Peek() != null)
                {
                    previousSkipSection = this.conditionalStack.Peek().SkipSection;
                    this.conditionalStack.Peek().SkipSection = false;
                }

                if (!fetched)
                {
                    lookahead.GetNext();
                }
            }
            finally
            {
                if (this.conditionalStack.Count > 0 && this.conditionalStack.Peek() != null)
                {
                    this.conditionalStack.Peek().SkipSection = previousSkipSection;
                }
            }

            IPreprocessingExpression expression = new PreprocessingExpression(this.compilationUnit, lookahead);
            try
            {
                if (this.conditionalStack.Count > 0 && this.conditionalStack.Peek() != null)
                {
                    previousSkipSection = this.conditionalStack.Peek().SkipSection;
                    this.conditionalStack.Peek().SkipSection = false;
                }

                int startLine = this.line;
                expression.ProcessExpression();
                // When evaluation has moved onto a later line, past its first column, the token
                // just read lies beyond the directive. If the condition was true, that token
                // becomes startToken and is registered with SetStartToken, and Next returns it so
                // it is not lost.
                if (this.line > startLine && this.column > 1)
                {
                    IToken next = lookahead.GetNext();
                    if (expression.Value is bool && (bool)expression.Value && next != null
                        && next.Region != null && next.Region.StartLine > startLine)
                    {
                        startToken = next;
                        this.compilationUnit.SetStartToken(startToken);
                    }
                }
            }
            catch (ParserException)
            {
                // A ParserException during evaluation makes the condition false and skips the rest
                // of the line.
                expression.Value = false;
                this.SkipToEndOfLine();
            }
            finally
            {
                if (this.conditionalStack.Count > 0 && this.conditionalStack.Peek() != null)
                {
                    this.conditionalStack.Peek().SkipSection = previousSkipSection;
                }
            }

            // A result that is not a boolean counts as false.
            bool result = false;
            if (expression.Value is bool)
            {
                result = (bool)expression.Value;
            }

            return result;
        }

        /// <summary>
        ///     Evaluates the value expression of a #Const directive.
        /// </summary>
        private bool EvaluateConstantExpression()
        {
            // Works like EvaluateCondition but neither clears SkipSection nor produces a start
            // token. Errors and non-boolean results give false.
            TokenLookahead lookahead = null;
            bool fetched = false;
            if (this.currentToken == null)
            {
                fetched = true;
                this.currentToken = this.Next();
            }

            lookahead = new TokenLookahead(this, new LexToken(TokenKinds.EOF, null), this.currentToken);
            if (!fetched)
            {
                lookahead.GetNext();
            }

            IPreprocessingExpression expression = new PreprocessingExpression(this.compilationUnit, lookahead);
            try
            {
                expression.ProcessExpression();
            }
            catch (ParserException)
            {
                expression.Value = false;
                this.SkipToEndOfLine();
            }

            bool result = false;
            if (expression.Value is bool)
            {
                result = (bool)expression.Value;
            }

            return result;
        }

        /// <summary>
        ///     Skips the characters until the end of the current
        ///     line is reached.
        /// </summary>
        private void SkipToEndOfLine()
        {
            // Consumes everything up to and including the next line break, treating "\r\n" as one.
            // The line and column are updated directly rather than through NewLine and OnNewLine,
            // and at the end of input it just returns.
            while (!this.reader.Eos())
            {
                char c = this.reader.GetNext();

                ++this.column;
                if (c == '\n' || c == '\r')
                {
                    ++this.line;
                    this.column = 1;

                    if (this.reader.Eos())
                    {
                        return;
                    }
                    char nextChar = this.reader.GetNext();
                    if (c == '\r' && nextChar == '\n')
                        break;
                    this.reader.UnGet();
                    return;
                }
            }
        }

        /// <summary>
        ///     Skips the white space that follows a delimiter, up to and including
        ///     one line break.
        /// </summary>
        private void SkipTrailingWhitespace()
        {
            // At least one character is read. Spaces and tabs are skipped. A line break is
            // consumed (CRLF as one), reported through NewLine and OnNewLine, and ends the skip;
            // otherwise the first non-whitespace character is put back. After "(", the text " \n
            // x" is skipped up to x with no LineBreak token.
            char c = this.reader.GetNext();
            ++this.column;
            while (BaseLexer.IsWhiteSpace(c))
            {
                if ('\n' == c || '\r' == c)
                {
                    if (!this.reader.Eos())
                    {
                        char nextChar = this.reader.GetNext();
                        if (c != '\r' || nextChar != '\n')
                        {
                            this.reader.UnGet();
                        }
                    }

                    int lineOffset = this.NewLine() + 1;
                    this.OnNewLine(lineOffset);
                    this.column = 1;
                    return;
                }

                if (this.reader.Eos())
                {
                    break;
                }

                c = this.reader.GetNext();
                ++this.column;
            }

            this.reader.UnGet();
            --this.column;
        }

        /// <summary>
        ///     Reads the next character, decoding a character entity when
        ///     <see cref="DecodeEntities"/> is set.
        /// </summary>
        private char NextChar()
        {
            // Without DecodeEntities, or for any character but '&', the raw character is returned
            // and pendingAdvance is left as it was, which is why callers zero it themselves.
            // Otherwise pendingAdvance becomes the number of characters consumed after the '&', or
            // 0 when nothing decodes.
            char c = this.reader.GetNext();
            if (this.decodeEntities && c == '&')
            {
                this.pendingAdvance = 0;
                int consumed = 0;
                char original = c;
                // The character after '&' is peeked in lower case to choose the entity.
                // MatchesEntity checks the rest, and on a mismatch the raw '&' is returned.
                c = BaseLexer.ToLower(this.reader.Peek());
                switch (c)
                {
                    case '#':
                        int code = 0;
                        this.reader.GetNext();
                        consumed++;
                        // suffixBuilder is borrowed here for the digits, so NextChar must not run
                        // while GetNumberValue is building a suffix.
                        this.suffixBuilder.Length = 0;
                        int digits = 0;
                        // At most three digits are read, and the code must be between 1 and 255
                        // and end with ';'. For example, "&#38;" yields '&' with pendingAdvance 4
                        // for "#38;".
                        while (BaseLexer.IsDigit(this.reader.Peek()) && digits < 3)
                        {
                            this.suffixBuilder.Append(this.reader.GetNext());
                            consumed++;
                            digits++;
                        }

                        if (this.suffixBuilder.Length > 0)
                        {
                            code = int.Parse(this.suffixBuilder.ToString(), NumberStyles.Number, CultureInfo.InvariantCulture);
                        }

                        if (this.reader.Peek() == ';' && code > 0 && code < 256)
                        {
                            this.reader.GetNext();
                            consumed++;
                            c = Convert.ToChar(code);
                            this.pendingAdvance = consumed;
                            break;
                        }

                        // When no valid numeric entity forms, as with "&#0;" or "&#12x",
                        // RestoreEntityScan receives the number of consumed characters and '&' is
                        // returned.
                        this.RestoreEntityScan(consumed);
                        c = original;
                        break;
                    // Each named entity sets pendingAdvance to its length after the '&', so
                    // "&quot;" reports 5 and "&lt;" 3. UnGetChar reports the same numbers as
                    // pendingRetreat when it steps back over the same text.
                    case 'q':
                        if (this.MatchesEntity(this.reader.GetNext(), "quot;"))
                        {
                            c = '"';
                            this.pendingAdvance = 5;
                            break;
                        }
                        c = original;
                        break;
                    case 'a':
                        if (this.MatchesEntity(this.reader.GetNext(), "amp;"))
                        {
                            c = '&';
                            this.pendingAdvance = 4;
                            break;
                        }
                        c = original;
                        break;
                    case 'l':
                        if (this.MatchesEntity(this.reader.GetNext(), "lt;"))
                        {
                            c = '<';
                            this.pendingAdvance = 3;
                            break;
                        }
                        c = original;
                        break;
                    case 'g':
                        if (this.MatchesEntity(this.reader.GetNext(), "gt;"))
                        {
                            c = '>';
                            this.pendingAdvance = 3;
                            break;
                        }
                        c = original;
                        break;
                    case 'n':
                        if (this.MatchesEntity(this.reader.GetNext(), "nbsp;"))
                        {
                            c = ' ';
                            this.pendingAdvance = 5;
                            break;
                        }
                        c = original;
                        break;
                    default:
                        c = original;
                        break;
                }
            }

            return c;
        }

        /// <summary>
        ///     Steps back over the last character, recording in the pending
        ///     retreat how many characters a decoded entity took.
        /// </summary>
        private void UnGetChar()
        {
            // Steps back one raw character. With DecodeEntities, a ';' just stepped over may end
            // an entity, so the scan walks back to its '&' and the whole entity is read again as
            // one character. pendingRetreat holds the extra characters walked back: for "&lt;" it
            // ends on '&' with 3. Callers subtract pendingRetreat + 1 from the column.
            this.pendingAdvance = 0;
            this.pendingRetreat = 0;
            this.reader.UnGet();
            if (this.decodeEntities)
            {
                // If the characters before the ';' do not form a known entity, restore is set and
                // the reader moves forward again to rest on the ';'.
                if (this.reader.Peek() == ';')
                {
                    this.reader.UnGet();
                    int count = 1;
                    char c = BaseLexer.ToLower(this.reader.Peek());
                    bool restore = false;
                    // The numeric form is up to three digits, then '#', then '&'; "&#38;" walks
                    // back 4 characters.
                    if (BaseLexer.IsDigit(c))
                    {
                        int digits = 0;
                        while (BaseLexer.IsDigit(this.reader.Peek()) && digits < 3)
                        {
                            this.reader.UnGet();
                            count++;
                            digits++;
                        }

                        if (this.reader.Peek() == '#')
                        {
                            this.reader.UnGet();
                            count++;
                            if (this.reader.Peek() == '&')
                            {
                                this.pendingRetreat = count;
                            }
                            else
                            {
                                restore = true;
                            }
                        }
                        else
                        {
                            restore = true;
                        }
                    }
                    else
                    {
                        char previous;
                        // "&amp;" and "&nbsp;" both end in 'p' and are told apart by the letter
                        // before it, m or s.
                        if (c == 'p')
                        {
                            this.reader.UnGet();
                            count++;
                            c = BaseLexer.ToLower(this.reader.Peek());
                            if (c == 'm')
                            {
                                string entity = "mp";
                                for (int i = 1; i >= 0; i--)
                                {
                                    this.reader.UnGet();
                                    count++;
                                    previous = BaseLexer.ToLower(this.reader.Peek());
                                    entity = previous.ToString() + entity;
                                }

                                if (entity.Equals("&amp", StringComparison.Ordinal))
                                {
                                    this.pendingRetreat = count;
                                }
                                else
                                {
                                    restore = true;
                                }
                            }
                            else if (c == 's')
                            {
                                string entity = "sp";
                                for (int i = 2; i >= 0; i--)
                                {
                                    this.reader.UnGet();
                                    count++;
                                    previous = BaseLexer.ToLower(this.reader.Peek());
                                    entity = previous.ToString() + entity;
                                }

                                if (entity.Equals("&nbsp", StringComparison.Ordinal))
                                {
                                    this.pendingRetreat = count;
                                }
                                else
                                {
                                    restore = true;
                                }
                            }
                            else
                            {
                                restore = true;
                            }
                        }
                        else if (c == 't')
                        {
                            // "&quot;" ends in "ot", while "&lt;" and "&gt;" have a single letter
                            // before the 't', and that letter must follow the '&'.
                            this.reader.UnGet();
                            count++;
                            c = BaseLexer.ToLower(this.reader.Peek());
                            if (c == 'o')
                            {
                                string entity = "ot";
                                for (int i = 2; i >= 0; i--)
                                {
                                    this.reader.UnGet();
                                    count++;
                                    previous = BaseLexer.ToLower(this.reader.Peek());
                                    entity = previous.ToString() + entity;
                                }

                                if (entity.Equals("&quot", StringComparison.Ordinal))
                                {
                                    this.pendingRetreat = count;
                                }
                                else
                                {
                                    restore = true;
                                }
                            }
                            else if (c == 'l' || c == 'g')
                            {
                                this.reader.UnGet();
                                count++;
                                c = BaseLexer.ToLower(this.reader.Peek());
                                if (c == '&')
                                {
                                    this.pendingRetreat = count;
                                }
                                else
                                {
                                    restore = true;
                                }
                            }
                            else
                            {
                                restore = true;
                            }
                        }
                        else
                        {
                            restore = true;
                        }
                    }

                    // The characters walked back are read again, returning the reader to the ';'.
                    if (restore)
                    {
                        for (int i = 0; i < count; i++)
                        {
                            this.reader.GetNext();
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     Peeks at the next character, decoding a character entity when
        ///     <see cref="DecodeEntities"/> is set.
        /// </summary>
        private char PeekChar()
        {
            // An '&' is decoded by reading it with NextChar and stepping back with UnGetChar. The
            // caller's pending counters are saved and restored, so a peek never changes the column
            // correction in progress.
            char c = this.reader.Peek();
            if (this.decodeEntities)
            {
                if (this.reader.Peek() == '&')
                {
                    int advance = this.pendingAdvance;
                    this.pendingAdvance = 0;
                    int retreat = this.pendingRetreat;
                    this.pendingRetreat = 0;
                    c = this.NextChar();
                    this.UnGetChar();
                    this.pendingAdvance = advance;
                    this.pendingRetreat = retreat;
                }
            }

            return c;
        }

        private bool IdentifyCharAsIdentifierCharPlus(char c)
        {
            // ASCII letters, digits and '_' pass at once, and other ASCII characters up to '~' are
            // rejected. Characters above '~' pass when their Unicode category is a letter, letter
            // number, mark, decimal digit, connector punctuation or format character, so 'é' is
            // accepted.
            if (c >= '0' && c <= '9')
                return true;
            if (c >= 'a' && c <= 'z')
                return true;
            if (c >= 'A' && c <= 'Z')
                return true;
            if (c == '_')
                return true;

            if (c > '~')
            {
                UnicodeCategory cate = Char.GetUnicodeCategory(c);
                return cate == UnicodeCategory.UppercaseLetter //Lu
                    || cate == UnicodeCategory.LowercaseLetter //Ll
                    || cate == UnicodeCategory.TitlecaseLetter //Lt
                    || cate == UnicodeCategory.ModifierLetter //Lm
                    || cate == UnicodeCategory.OtherLetter //Lo
                    || cate == UnicodeCategory.LetterNumber //Nl
                    || cate == UnicodeCategory.NonSpacingMark //Mn
                    || cate == UnicodeCategory.SpacingCombiningMark //Mc
                    || cate == UnicodeCategory.DecimalDigitNumber //Nd
                    || cate == UnicodeCategory.ConnectorPunctuation //Pc
                    || cate == UnicodeCategory.Format;
            }
            return false;
        }

        #endregion
    }
}
