/*
 * Turns operator and punctuator characters into tokens, applies preprocessing directives, and
 * provides the character-level helpers that Next relies on. Reads made through GetCurrentChar can
 * decode an HTML-style entity such as "&lt;" into one character. When they do, startLine holds the
 * count of extra characters consumed. ResetCurrentToken undoes such a read and leaves the count it
 * stepped back in startColumn, which callers subtract from column. Directives update the
 * conditional stack, the constant table and the region stack. ReadIfBody evaluates a condition by
 * pulling tokens back through Next while the current section is temporarily marked as not skipped.
 * Lookahead helpers such as IsCData pair every GetNext with an UnGet, so they consume nothing.
 */
using System;
using System.Globalization;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
    internal partial class PreprocessingLexer2
    {
        /// <summary>
        /// Called by Next after ch has already been read, so the token starts one character back,
        /// and further back by startLine when ch came from an entity. Returns a Token, or the boxed
        /// value false when ch starts nothing here. Next casts the result with 'as Token', so false
        /// arrives as null and Next then tries ReadPunctuator.
        /// </summary>
        private object ReadPreprocessingOperatorOrPunctuator(char ch)
        {
            // For "&lt;" decoded with DecodeEntities on, startLine is 3, so the offset steps back
            // 1 + 3 from just after the ';' to the '&', and the column does the same.
            int startOffset = this.reader.Offset - 1 - this.startLine;
            int tokenColumn = this.column - 1 - this.startLine;

            // GetCurrentChar writes startLine only when it meets an '&', so the count for ch must
            // be cleared before the second character is read.
            this.startLine = 0;

            int tokenLine = this.line;
            IToken token = null;

            switch (ch)
            {
                case '+':
                {
                    // Two-character forms are tried by reading one more character. On a match, the
                    // column moves past that character, including any entity characters it was
                    // decoded from.
                    ch = this.GetCurrentChar();
                    if (ch == '=')
                    {
                        // column already counts ch. This adds the second character plus its extra
                        // entity characters, so an '=' read from "&#61;" adds 1 + 4.
                        this.column = this.column + this.startLine + 1;
                        this.startLine = 0;
                        return new Token(OperatorKind, 12, tokenColumn, tokenLine, startOffset, this.column, this.line, this.reader.Offset);
                    }

                    // No match: ResetCurrentToken pushes the second character back, walking back
                    // over it if it was an entity, so Next reads it again as the start of the next
                    // token. The column was never advanced for it, so only startColumn needs
                    // clearing.
                    this.ResetCurrentToken();

                    this.startColumn = 0;

                    return new Token(OperatorKind, 0, tokenColumn, tokenLine, startOffset, this.column, this.line, this.reader.Offset);
                }
                case '-':
                {
                    ch = this.GetCurrentChar();
                    if (ch == '=')
                    {
                        this.column = this.column + this.startLine + 1;
                        this.startLine = 0;
                        return new Token(OperatorKind, 13, tokenColumn, tokenLine, startOffset, this.column, this.line, this.reader.Offset);
                    }

                    this.ResetCurrentToken();

                    this.startColumn = 0;

                    return new Token(OperatorKind, 1, tokenColumn, tokenLine, startOffset, this.column, this.line, this.reader.Offset);
                }
                case '*':
                {
                    ch = this.GetCurrentChar();
                    if (ch == '=')
                    {
                        this.column = this.column + this.startLine + 1;
                        this.startLine = 0;
                        return new Token(OperatorKind, 9, tokenColumn, tokenLine, startOffset, this.column, this.line,
                                         this.reader.Offset);
                    }

                    this.ResetCurrentToken();

                    this.startColumn = 0;

                    return new Token(OperatorKind, 2, tokenColumn, tokenLine, startOffset, this.column, this.line, this.reader.Offset);
                }
                case '/':
                {
                    ch = this.GetCurrentChar();
                    if (ch == '=')
                    {
                        this.column = this.column + this.startLine + 1;
                        this.startLine = 0;
                        return new Token(OperatorKind, 10, tokenColumn, tokenLine, startOffset, this.column, this.line,
                                         this.reader.Offset);
                    }

                    this.ResetCurrentToken();

                    this.startColumn = 0;

                    return new Token(OperatorKind, 3, tokenColumn, tokenLine, startOffset, this.column, this.line, this.reader.Offset);
                }
                // Next reaches this case only when '&' is at end of input or is not followed by
                // 'H' or 'O', which start hexadecimal and octal literals.
                case '&':
                {
                    ch = this.GetCurrentChar();
                    if (ch == '=')
                    {
                        this.column = this.column + this.startLine + 1;
                        this.startLine = 0;
                        return new Token(OperatorKind, 14, tokenColumn, tokenLine, startOffset, this.column, this.line,
                                         this.reader.Offset);
                    }

                    this.ResetCurrentToken();

                    this.startColumn = 0;

                    return new Token(OperatorKind, 33, tokenColumn, tokenLine, startOffset, this.column, this.line, this.reader.Offset);
                }
                case '^':
                {
                    ch = this.GetCurrentChar();
                    if (ch == '=')
                    {
                        this.column = this.column + this.startLine + 1;
                        this.startLine = 0;
                        return new Token(OperatorKind, 8, tokenColumn, tokenLine, startOffset, this.column, this.line,
                                         this.reader.Offset);
                    }

                    this.ResetCurrentToken();

                    this.startColumn = 0;

                    return new Token(OperatorKind, 6, tokenColumn, tokenLine, startOffset, this.column, this.line, this.reader.Offset);
                }
                case '\\':
                {
                    ch = this.GetCurrentChar();
                    if (ch == '=')
                    {
                        this.column = this.column + this.startLine + 1;
                        this.startLine = 0;
                        return new Token(OperatorKind, 11, tokenColumn, tokenLine, startOffset, this.column, this.line,
                                         this.reader.Offset);
                    }

                    this.ResetCurrentToken();

                    this.startColumn = 0;

                    return new Token(OperatorKind, 5, tokenColumn, tokenLine, startOffset, this.column, this.line, this.reader.Offset);
                }
                case '=':
                    // '=' is never combined with a following character here, so "==" yields two
                    // separate '=' tokens.
                    return new Token(OperatorKind, 7, tokenColumn, tokenLine, startOffset, this.column, this.line, this.reader.Offset);
                case '<':
                {
                    // IsCData only looks ahead. When "![CDATA[" follows, ReadCData consumes the
                    // whole section up to and including "]]>", and one punctuator token covers the
                    // span.
                    if (this.IsCData())
                    {
                        this.ReadCData();
                        return new Token(PunctuatorKind, 15, tokenColumn, tokenLine, startOffset, this.column, this.line, this.reader.Offset);
                    }

                    // After '<' the second character selects "<>", "<=", "<<" or "<%". Anything
                    // else is pushed back and '<' stands alone.
                    ch = this.GetCurrentChar();
                    switch (ch)
                    {
                        case '>':
                            this.column = this.column + this.startLine + 1;
                            this.startLine = 0;
                            return new Token(OperatorKind, 16, tokenColumn, tokenLine, startOffset, this.column, this.line, this.reader.Offset);
                        case '=':
                        {
                            this.column = this.column + this.startLine + 1;
                            this.startLine = 0;
                            return new Token(OperatorKind, 19, tokenColumn, tokenLine, startOffset, this.column, this.line,
                                             this.reader.Offset);
                        }
                        case '<':
                        {
                            // For "<<" a third character decides. If it is one of ? ! % /, both it
                            // and the second '<' are pushed back and only '<' is returned, so the
                            // second '<' is read again as a token of its own. Otherwise only the
                            // third character goes back and "<<" is one token. oldskippedChars
                            // keeps the entity count of the second '<' because the third read may
                            // overwrite startLine.
                            int oldskippedChars = this.startLine;

                            if ("?!%/".IndexOf(this.GetCurrentChar(), 0) == -1)
                            {
                                this.ResetCurrentToken();
                                this.startColumn = 0;
                                this.column = this.column + oldskippedChars + 1;
                                this.startLine = 0;
                                return new Token(OperatorKind, 31, tokenColumn, tokenLine, startOffset, this.column, this.line,
                                                 this.reader.Offset);
                            }

                            this.ResetCurrentToken();

                            this.ResetCurrentToken();

                            this.startColumn = 0;
                            return new Token(OperatorKind, 18, tokenColumn, tokenLine, startOffset, this.column, this.line, this.reader.Offset);
                        }
                        case '%':
                        {
                            // "<%=" becomes one punctuator. The column adds the '%' and the '='
                            // with their entity counts, and blanks after it are then skipped, as
                            // after an opening bracket.
                            int oldskippedChars = this.startLine;
                            ch = this.GetCurrentChar();
                            if (ch == '=')
                            {
                                this.column = this.column + oldskippedChars + 1;
                                this.column = this.column + this.startLine + 1;
                                this.startLine = 0;
                                token = new Token(PunctuatorKind, 13, tokenColumn, tokenLine, startOffset,
                                                  this.column, this.line, this.reader.Offset);

                                this.SafeReadTabsAndWhites();
                                return token;
                            }

                            // Anything else after "<%" pushes back both characters, leaving a
                            // plain '<' token.
                            this.ResetCurrentToken();

                            this.ResetCurrentToken();

                            this.startColumn = 0;

                            return new Token(OperatorKind, 18, tokenColumn, tokenLine, startOffset, this.column, this.line, this.reader.Offset);
                        }
                        default:
                            // The character after '<' is pushed back and its entity walk-back
                            // count discarded.
                            this.ResetCurrentToken();

                            this.startColumn = 0;
                            return new Token(OperatorKind, 18, tokenColumn, tokenLine, startOffset, this.column, this.line, this.reader.Offset);
                    }
                }
                case '>':
                {
                    // At end of input a lone '>' is returned without looking further.
                    if (!this.reader.Eos())
                    {
                        ch = this.GetCurrentChar();
                        switch (ch)
                        {
                            case '=':
                            {
                                this.column = this.column + this.startLine + 1;
                                this.startLine = 0;
                                return new Token(OperatorKind, 20, tokenColumn, tokenLine, startOffset, this.column, this.line,
                                                 this.reader.Offset);
                            }
                            case '>':
                            {
                                this.column = this.column + this.startLine + 1;
                                this.startLine = 0;
                                return new Token(OperatorKind, 32, tokenColumn, tokenLine, startOffset, this.column, this.line,
                                                 this.reader.Offset);
                            }
                            default:
                                this.ResetCurrentToken();

                                this.startColumn = 0;

                                return new Token(OperatorKind, 17, tokenColumn, tokenLine, startOffset, this.column, this.line,
                                                 this.reader.Offset);
                        }
                    }

                    return new Token(OperatorKind, 17, tokenColumn, tokenLine, startOffset, this.column, this.line, this.reader.Offset);
                }
                case '%':
                {
                    // Only "%>" is a token here. A '%' followed by anything else pushes that
                    // character back and returns false. ReadPunctuator has no case for '%' either,
                    // so Next reads on without a token for it.
                    if (!this.reader.Eos())
                    {
                        ch = this.GetCurrentChar();
                        if (ch == '>')
                        {
                            this.column = this.column + this.startLine + 1;
                            this.startLine = 0;
                            return new Token(PunctuatorKind, 14, tokenColumn, tokenLine, startOffset, this.column, this.line,
                                             this.reader.Offset);
                        }

                        this.ResetCurrentToken();

                        this.startColumn = 0;
                        return false;
                    }

                    return false;
                }
                // Characters with no case here return false, and Next passes them on to
                // ReadPunctuator.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Non-consuming lookahead for "![CDATA[" after a '&lt;' that is already read. Each matched
        /// character leads one level deeper, and every level ends with one UnGet, so the UnGets
        /// always equal the reads: a mismatch at the first character reads and restores 1
        /// character, a full match 8. Reads here are raw, so entities are not decoded.
        /// </summary>
        private bool IsCData()
        {
            bool retVal = false;

            char ch = this.reader.GetNext();
            if (ch == '!')
            {
                ch = this.reader.GetNext();
                if (ch == '[')
                {
                    ch = this.reader.GetNext();
                    if (ch == 'C')
                    {
                        ch = this.reader.GetNext();
                        if (ch == 'D')
                        {
                            ch = this.reader.GetNext();
                            if (ch == 'A')
                            {
                                ch = this.reader.GetNext();
                                if (ch == 'T')
                                {
                                    ch = this.reader.GetNext();
                                    if (ch == 'A')
                                    {
                                        ch = this.reader.GetNext();
                                        if (ch == '[')
                                        {
                                            retVal = true;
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

            return retVal;
        }

        /// <summary>
        /// ch has already been consumed by the caller. When ch is ']', this peeks for ']' and then
        /// '&gt;' and restores both, so a true result leaves the reader just after the first ']' of
        /// "]]&gt;".
        /// </summary>
        private bool IsCDataClosingTag(char ch)
        {
            bool retVal = false;

            if (ch == ']')
            {
                ch = this.reader.GetNext();
                if (ch == ']')
                {
                    ch = this.reader.GetNext();
                    if (ch == '>')
                    {
                        retVal = true;
                    }

                    this.reader.UnGet();
                }

                this.reader.UnGet();
            }

            return retVal;
        }

        /// <summary>
        /// Consumes "![CDATA[", the content, and "]]&gt;". The content is thrown away and only line
        /// and column are tracked. If the end marker never comes, the read past the end of input
        /// throws a ParserException.
        /// </summary>
        private string ReadCData()
        {
            // IsCData has already checked the opening marker, so its eight characters are skipped
            // without being examined, each moving the column by one.
            int offset = 0;
            while (offset < "![CDATA[".Length)
            {
                this.reader.GetNext();
                this.column++;
                offset++;
            }

            // Content characters are read raw and dropped; only line and column are kept up to
            // date.
            char c = this.reader.GetNext();
            char ch2;
            while (!this.IsCDataClosingTag(c))
            {
                this.column++;
                // A "\r\n" pair counts as one line break, and so does a lone '\r' or '\n'. The
                // character read to test for the pair is pushed back when it is not part of one.
                if (c == '\n' || c == '\r')
                {
                    this.line++;
                    this.column = 1;
                    if (!this.reader.Eos())
                    {
                        ch2 = this.reader.GetNext();
                        if (c != '\r' || ch2 != '\n')
                        {
                            this.reader.UnGet();
                        }
                    }
                }

                c = this.reader.GetNext();
            }

            // c already holds the first ']' of the end marker, which the loop did not count. These
            // three reads take ']', '>' and one character beyond, which the UnGet below returns,
            // so the three column steps still equal the marker's length.
            int offset2 = 0;
            while (offset2 < "]]>".Length)
            {
                this.reader.GetNext();
                this.column++;
                offset2++;
            }

            this.reader.UnGet();
            return "CDATA";
        }

        /// <summary>
        /// Second fallback in Next for single-character punctuators, with the same start arithmetic
        /// as ReadPreprocessingOperatorOrPunctuator. After '{', ',', '.' and '(',
        /// SafeReadTabsAndWhites swallows the blanks and at most one line break that follow. A line
        /// ending in one of these therefore yields no end-of-line token, and the statement carries
        /// on to the next line. Unknown characters return false, which Next sees as null.
        /// </summary>
        private object ReadPunctuator(char ch)
        {
            int startOffset = this.reader.Offset - 1 - this.startLine;
            int tokenColumn = this.column - 1 - this.startLine;
            this.startLine = 0;

            int tokenLine = this.line;
            IToken token = null;
            switch (ch)
            {
                case ';':
                    return new Token(PunctuatorKind, 7, tokenColumn, tokenLine, startOffset, this.column, this.line, this.reader.Offset);
                case ':':
                    return new Token(PunctuatorKind, 6, tokenColumn, tokenLine, startOffset, this.column, this.line, this.reader.Offset);
                case '}':
                    return new Token(PunctuatorKind, 1, tokenColumn, tokenLine, startOffset, this.column, this.line, this.reader.Offset);
                case '{':
                    token = new Token(PunctuatorKind, 0, tokenColumn, tokenLine, startOffset, this.column, this.line, this.reader.Offset);
                    this.SafeReadTabsAndWhites();
                    return token;
                case '?':
                    return new Token(PunctuatorKind, 12, tokenColumn, tokenLine, startOffset, this.column, this.line, this.reader.Offset);
                case ',':
                    token = new Token(PunctuatorKind, 5, tokenColumn, tokenLine, startOffset, this.column, this.line, this.reader.Offset);
                    this.SafeReadTabsAndWhites();
                    return token;
                case '.':
                    // A '.' followed by a digit starts a number. The '.' is pushed back and its
                    // column step undone, then StandardReadDigit starts from an implied '0'. So
                    // ".5" is read as "0.5" and gives a double.
                    if (IsDecimalDigit(this.reader.Peek()))
                    {
                        this.ResetCurrentToken();

                        this.column -= this.startColumn + 1;
                        this.startColumn = 0;

                        // column + 1 is passed because StandardReadDigit subtracts one from
                        // startCol for any first character other than '&'.
                        return this.StandardReadDigit('0', this.column + 1);
                    }

                    token = new Token(PunctuatorKind, 4, tokenColumn, tokenLine, startOffset, this.column, this.line, this.reader.Offset);
                    this.SafeReadTabsAndWhites();
                    return token;
                case ')':
                    return new Token(PunctuatorKind, 3, tokenColumn, tokenLine, startOffset, this.column, this.line, this.reader.Offset);
                case '(':
                    token = new Token(PunctuatorKind, 2, tokenColumn, tokenLine, startOffset, this.column, this.line, this.reader.Offset);
                    this.SafeReadTabsAndWhites();
                    return token;
                case '!':
                    return new Token(PunctuatorKind, 9, tokenColumn, tokenLine, startOffset, this.column, this.line, this.reader.Offset);
                case '$':
                    // '$' directly before '"' is not a punctuator here and returns false; any
                    // other '$' is a punctuator.
                    if (this.reader.Peek() == '"')
                    {
                        return false;
                    }

                    return new Token(PunctuatorKind, 10, tokenColumn, tokenLine, startOffset, this.column, this.line, this.reader.Offset);
            }

            return false;
        }

        /// <summary>
        /// Applies one directive. keyword is '#' plus the lowercased text from ReadString, which
        /// joins the word after "else" directly and the word after "end" with one space, giving
        /// forms such as "#elseif" and "#end region". Only #if and #elseif can set token. A
        /// non-null token is a token of a later line that the condition reader already consumed,
        /// and Next returns it. A directive word that matches no case consumes nothing here, and
        /// the rest of its line is read as ordinary tokens.
        /// </summary>
        private void GetKeywordToken(string keyword, out IToken token)
        {
            token = null;
            string name = string.Empty;
            switch (keyword)
            {
                // #const takes a name up to '=' (ReadConstName drops blanks inside it), then a
                // required '=', then an expression whose bool value is stored. A later #const with
                // the same name overwrites the earlier value. A value that does not evaluate to a
                // bool, or fails to parse, stores false.
                case "#const":
                    name = this.ReadConstName();
                    SkipToEndOfLine();
                    if (!this.reader.Eos())
                    {
                        // The '=' check runs only while input remains, so a directive cut off at
                        // end of input raises no error here.
                        if (this.reader.GetNext() != '=')
                        {
                            throw new ParserException("error: invalid preprocessing declaration", this.compilationUnit);
                        }
                    }

                    SkipToEndOfLine();
                    bool defined = this.ReadDefineBody();
                    if (this.compilationUnit.DefineConstants.ContainsKey(name))
                    {
                        this.compilationUnit.DefineConstants[name] = defined;
                    }
                    else
                    {
                        this.compilationUnit.DefineConstants.Add(name, defined);
                    }

                    break;
                case "#if":
                    // Inside a skipped section the condition is not evaluated. The pushed entry
                    // has both flags true, so #elseif marks it skipped and #else leaves it
                    // skipped, and every branch of the nested block stays hidden.
                    if (this.conditionalStack.Count > 0)
                    {
                        if (this.conditionalStack.Peek() != null)
                        {
                            if (this.conditionalStack.Peek().SkipSection)
                            {
                                this.conditionalStack.Push(new PpConditional(true, true));
                                // skip 'if' body
                                this.ReadToLineEnd();
                                break;
                            }
                        }
                    }

                    // The pushed entry records this branch's outcome; #elseif and #else later read
                    // SkipSection and PpSectionProcessed from it to decide their own branches.
                    bool cond = this.ReadIfBody(out token);
                    // skip 'if' body
                    this.ReadToLineEnd();
                    this.conditionalStack.Push(new PpConditional(!cond, cond));
                    break;
                case "#elseif":
                    // Once any branch of the block has been taken, each later #elseif branch is
                    // skipped without its condition being evaluated.
                    if (this.conditionalStack.Peek() != null && this.conditionalStack.Peek().PpSectionProcessed)
                    {
                        if (this.conditionalStack.Peek() != null)
                        {
                            this.conditionalStack.Peek().SkipSection = true;
                        }

                        // skip 'elseif' body
                        this.ReadToLineEnd();
                        break;
                    }

                    // Otherwise this branch is skipped exactly when its condition is false, and a
                    // true condition marks the block as taken so later branches are skipped.
                    cond = this.ReadIfBody(out token);
                    // skip 'elseif' body
                    this.ReadToLineEnd();
                    if (this.conditionalStack.Peek() != null)
                    {
                        this.conditionalStack.Peek().SkipSection = !cond;
                    }

                    if (cond && (this.conditionalStack.Peek() == null || this.conditionalStack.Peek().PpSectionProcessed == false)
                                && this.conditionalStack.Peek() != null)
                    {
                        this.conditionalStack.Peek().PpSectionProcessed = true;
                    }

                    break;
                case "#else":
                    // When the entry returned by Peek(1) has SkipSection set, #else leaves the top
                    // entry unchanged, so a block nested in a skipped section stays skipped.
                    if (this.conditionalStack.Count > 1)
                    {
                        if (this.conditionalStack.Peek(1) != null && this.conditionalStack.Peek(1).SkipSection)
                        {
                            break;
                        }
                    }

                    if (this.conditionalStack.Peek() != null)
                    {
                        // The #else section is skipped exactly when an earlier branch was marked
                        // as taken. Otherwise it runs and is itself marked as taken.
                        this.conditionalStack.Peek().SkipSection = this.conditionalStack.Peek().PpSectionProcessed;
                        if (!this.conditionalStack.Peek().PpSectionProcessed)
                        {
                            this.conditionalStack.Peek().PpSectionProcessed = true;
                        }
                    }

                    break;
                case "#end if":
                    // An #end if with an empty stack is ignored rather than treated as an error.
                    if (this.conditionalStack.Count > 0)
                    {
                        this.conditionalStack.Pop();
                    }

                    break;
                case "#region":
                    // The next character is taken as the opening quote, and the region name is
                    // read as a string literal. The name's span and an empty span at its end are
                    // pushed as a named scope until #end region closes it. If that character was
                    // not '"', the rest of the line is dropped afterwards.
                    SkipToEndOfLine();

                    char quote = this.reader.GetNext();
                    this.column++;

                    int regionColumn = this.column;
                    int regionOffset = this.reader.Offset;
                    string value = this.ReadStringLiteral(true, false);
                    this.tokenBuilder.Push(new NamedScope(value,
                        RegionFactory.CreateRegion(this.line, regionColumn, regionOffset, this.line, this.column, this.reader.Offset),
                        RegionFactory.CreateRegion(this.line, this.column, this.reader.Offset, this.line, this.column, this.reader.Offset)));
                    if (quote != '"')
                    {
                        this.ReadToLineEnd();
                    }

                    break;
                case "#end region":
                    // Closes the innermost open region: it is appended to PPRegions, Index becomes
                    // its position there, and its end is moved back from the current column and
                    // offset by the 11 characters of "#end region". With no open region nothing is
                    // recorded, but the line is still skipped.
                    if (this.tokenBuilder != null)
                    {
                        if (this.tokenBuilder.GetCount() > 0)
                        {
                            IPPRegion ppRegion = this.tokenBuilder.Pop();
                            this.compilationUnit.PPRegions.Add(ppRegion);
                            ppRegion.Index = this.compilationUnit.PPRegions.Count - 1;
                            ppRegion.Region.EndLine = this.line;
                            ppRegion.Region.EndColumn = this.column - "#end region".Length;
                            ppRegion.Region.EndOffset = this.reader.Offset - "#end region".Length;
                        }
                    }

                    this.ReadToLineEnd();
                    break;
                // These directives have no effect here beyond dropping the rest of their line.
                case "#externalsource":
                    this.ReadToLineEnd();
                    break;
                case "#end externalsource":
                    this.ReadToLineEnd();
                    break;
                case "#disable":
                case "#enable":
                    this.ReadToLineEnd();
                    break;
            }
        }

        /// <summary>
        /// Evaluates the condition of #if or #elseif by handing ConditionalExpression2 a TokenList
        /// over this lexer, which pulls tokens through Next. Next swallows every token while
        /// SkipSection is set, so the top entry's flag is cleared while tokens are fetched, and
        /// each finally block restores it. A condition that throws ParserException, or whose Value
        /// is not a bool, counts as false.
        /// </summary>
        private bool ReadIfBody(out IToken ppCondToken)
        {
            ppCondToken = null;
            TokenList tokens = null;
            bool disposeNeeded = false;
            // When no token has been read yet, one is read now and becomes the list's current
            // token. Otherwise the list steps past its first token before evaluation.
            if (this.lastToken == null)
            {
                disposeNeeded = true;
                this.lastToken = this.Next();
            }

            tokens = new TokenList(this, new Token(EndOfFileKind, null), this.lastToken);

            bool oldValue = false;

            try
            {
                if (this.conditionalStack.Count > 0)
                {
                    if (this.conditionalStack.Peek() != null)
                    {
                        oldValue = this.conditionalStack.Peek().SkipSection;
                        this.conditionalStack.Peek().SkipSection = false;
                    }
                }

                if (!disposeNeeded)
                {
                    // skip '#if'
                    tokens.GetNext();
                }
            }
            finally
            {
                if (this.conditionalStack.Count > 0)
                {
                    if (this.conditionalStack.Peek() != null)
                    {
                        this.conditionalStack.Peek().SkipSection = oldValue;
                    }
                }
            }

            IPreprocessingExpression expr = new ConditionalExpression2(this.compilationUnit, tokens);

            try
            {
                if (this.conditionalStack.Count > 0)
                {
                    if (this.conditionalStack.Peek() != null)
                    {
                        oldValue = this.conditionalStack.Peek().SkipSection;
                        this.conditionalStack.Peek().SkipSection = false;
                    }
                }

                // If evaluation ended on a later line past its first column, the evaluator read
                // beyond the directive's line. For a true condition, the next token is then stored
                // in ppCondToken and passed to SetStartToken, provided it starts after the
                // directive's line. Next returns it as its result, so that token still reaches the
                // caller.
                int oldLine = this.line;
                expr.ProcessExpression();
                if (this.line > oldLine && this.column > 1)
                {
                    IToken token = tokens.GetNext();
                    if (expr.Value != null)
                    {
                        if (expr.Value is bool)
                        {
                            if ((bool)expr.Value && token != null)
                            {
                                if (token.Region != null)
                                {
                                    if (token.Region.StartLine > oldLine)
                                    {
                                        ppCondToken = token;
                                        this.compilationUnit.SetStartToken(ppCondToken);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (ParserException)
            {
                // On a parse error the condition becomes false and the rest of the line is
                // dropped.
                expr.Value = false;
                this.ReadToLineEnd();
            }
            finally
            {
                if (this.conditionalStack.Count > 0)
                {
                    if (this.conditionalStack.Peek() != null)
                    {
                        this.conditionalStack.Peek().SkipSection = oldValue;
                    }
                }
            }

            // Anything other than a bool result, including null, is treated as false.
            bool flag = false;
            if (expr.Value != null)
            {
                if (expr.Value is bool)
                {
                    flag = (bool)expr.Value;
                }
            }

            return flag;
        }

        /// <summary>
        /// Same token setup and evaluation as ReadIfBody, used for the value of #const. Unlike
        /// ReadIfBody, it leaves SkipSection unchanged while tokens are pulled and does not capture
        /// a spilled token. A ParserException or a non-bool Value yields false.
        /// </summary>
        private bool ReadDefineBody()
        {
            TokenList tokens = null;
            bool disposeNeeded = false;
            if (this.lastToken == null)
            {
                disposeNeeded = true;
                this.lastToken = this.Next();
            }

            tokens = new TokenList(this, new Token(EndOfFileKind, null), this.lastToken);
            if (!disposeNeeded)
            {
                tokens.GetNext();
            }

            IPreprocessingExpression expr = new ConditionalExpression2(this.compilationUnit, tokens);
            try
            {
                expr.ProcessExpression();
            }
            catch (ParserException)
            {
                expr.Value = false;
                this.ReadToLineEnd();
            }

            bool flag = false;
            if (expr.Value != null)
            {
                if (expr.Value is bool)
                {
                    flag = (bool)expr.Value;
                }
            }

            return flag;
        }

        /// <summary>
        /// Consumes raw characters through the next line break, counting "\r\n" as one break, and
        /// leaves the reader at the start of the following line. At end of input it simply stops.
        /// </summary>
        private void ReadToLineEnd()
        {
            while (!this.reader.Eos())
            {
                char ch = this.reader.GetNext();
                this.column++;

                if (ch == '\n' || ch == '\r')
                {
                    this.line++;
                    this.column = 1;

                    if (this.reader.Eos())
                    {
                        break;
                    }

                    // The character after a break is kept only when the break was "\r\n";
                    // otherwise it is pushed back for the next read.
                    char ch2 = this.reader.GetNext();
                    if (ch == '\r' && ch2 == '\n')
                    {
                        break;
                    }

                    this.reader.UnGet();
                    break;
                }
            }
        }

        /// <summary>
        /// Skips blanks after an opening token and consumes at most one line break, counting the
        /// line. The first non-blank character is pushed back together with its column step. Reads
        /// are raw, so an entity is not treated as a blank, and at end of input the last blank read
        /// is pushed back as well.
        /// </summary>
        private void SafeReadTabsAndWhites()
        {
            char ch = this.reader.GetNext();
            this.column++;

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
                    return;
                }

                if (this.reader.Eos())
                {
                    break;
                }

                ch = this.reader.GetNext();
                this.column++;
            }

            this.reader.UnGet();
            this.column--;
        }

        /// <summary>
        /// Reads one character. When DecodeEntities is on and that character is '&amp;', it tries
        /// to decode an entity: "&amp;#" with one to three digits and ';' for a value from 1 to
        /// 255, or "&amp;amp;", "&amp;quot;", "&amp;lt;", "&amp;gt;" and "&amp;nbsp;" (the last as
        /// a plain space). On success startLine holds the extra characters consumed after '&amp;';
        /// otherwise '&amp;' itself is returned.
        /// </summary>
        private char GetCurrentChar()
        {
            char ch = this.reader.GetNext();
            if (this.atLineStart)
            {
                if (ch == '&')
                {
                    this.startLine = 0;
                    int readed = 0;
                    char oldCh = ch;
                    ch = ToLowerChar(this.reader.Peek());
                    switch (ch)
                    {
                        case '#':
                        {
                            int val = 0;
                            this.reader.GetNext();
                            readed++;
                            // Example: "&#65;" reads '#', '6', '5' and ';', so readed is 4, the
                            // result is char 65 and startLine is 4. More than three digits, a
                            // missing ';', or a value of 0 or 256 and above makes UnGetChars put
                            // back every character read, and '&' is returned.
                            scratchBuffer.Length = 0;
                            int cnt = 0;
                            while (IsDecimalDigit(this.reader.Peek()) && cnt < 3)
                            {
                                scratchBuffer.Append(this.reader.GetNext());
                                readed++;
                                cnt++;
                            }

                            if (scratchBuffer.Length > 0)
                            {
                                val = int.Parse(scratchBuffer.ToString(), NumberStyles.Number, CultureInfo.InvariantCulture);
                            }

                            if (this.reader.Peek() == ';' && val > 0 && val < 256)
                            {
                                this.reader.GetNext();
                                readed++;
                                ch = Convert.ToChar(val);
                                this.startLine = readed;
                            }
                            else
                            {
                                UnGetChars(readed);

                                ch = oldCh;
                            }

                            break;
                        }
                        // Each named form is matched by MatchKeyword against the next character
                        // and the rest of the name. The first letter is compared in lower case.
                        // startLine is set to the name's length including ';', for example 4 for
                        // "amp;".
                        case 'a':
                            // &amp;
                            if (MatchKeyword(this.reader.GetNext(), "amp;"))
                            {
                                ch = '&';
                                this.startLine = 4;
                            }
                            else
                            {
                                ch = oldCh;
                            }

                            break;
                        case 'q':
                            // &quot;
                            if (MatchKeyword(this.reader.GetNext(), "quot;"))
                            {
                                ch = '"';
                                this.startLine = 5;
                            }
                            else
                            {
                                ch = oldCh;
                            }

                            break;
                        case 'l':
                            // &lt;
                            if (MatchKeyword(this.reader.GetNext(), "lt;"))
                            {
                                ch = '<';
                                this.startLine = 3;
                            }
                            else
                            {
                                ch = oldCh;
                            }

                            break;
                        case 'g':
                            // &gt;
                            if (MatchKeyword(this.reader.GetNext(), "gt;"))
                            {
                                ch = '>';
                                this.startLine = 3;
                            }
                            else
                            {
                                ch = oldCh;
                            }

                            break;
                        case 'n':
                            // &nbsp;
                            if (MatchKeyword(this.reader.GetNext(), "nbsp;"))
                            {
                                ch = ' ';
                                this.startLine = 5;
                            }
                            else
                            {
                                ch = oldCh;
                            }

                            break;
                        default:
                            ch = oldCh;
                            break;
                    }
                }
            }

            return ch;
        }

        /// <summary>
        /// Pushes back the last character read. With DecodeEntities on and that character being
        /// ';', it walks further back to find out whether the ';' ended an entity. If the walk
        /// reaches the '&amp;' of a form GetCurrentChar decodes, the reader is left on that '&amp;'
        /// and startColumn holds the number of extra characters stepped over. Example: after
        /// "&amp;amp;" the walk covers 'p', 'm' and 'a' to reach '&amp;', giving 4, the same count
        /// the decode added.
        /// </summary>
        private void ResetCurrentToken()
        {
            this.startLine = 0;
            this.startColumn = 0;

            this.reader.UnGet();
            if (this.atLineStart)
            {
                if (this.reader.Peek() == ';')
                {
                    this.reader.UnGet();
                    int tokenSkipperCount = 1;
                    char ch3 = ToLowerChar(this.reader.Peek());
                    bool specialCase = false;
                    // For "&#65;" the digit loop steps over '5' and '6', then '#', and finds '&',
                    // giving a count of 4.
                    if (IsDecimalDigit(ch3))
                    {
                        int cnt = 0;
                        while (IsDecimalDigit(this.reader.Peek()) && cnt < 3)
                        {
                            this.reader.UnGet();
                            tokenSkipperCount++;
                            cnt++;
                        }

                        if (this.reader.Peek() == '#')
                        {
                            this.reader.UnGet();
                            tokenSkipperCount++;
                            if (this.reader.Peek() == '&')
                            {
                                this.startColumn = tokenSkipperCount;
                            }
                            else
                            {
                                specialCase = true;
                            }
                        }
                        else
                        {
                            specialCase = true;
                        }
                    }
                    else if (ch3 == 'p')
                    {
                        this.reader.UnGet();
                        tokenSkipperCount++;
                        ch3 = ToLowerChar(this.reader.Peek());
                        if (ch3 == 'm')
                        {
                            // &amp;
                            string chCmp = "mp";
                            for (int i = 1; i >= 0; i--)
                            {
                                this.reader.UnGet();
                                tokenSkipperCount++;
                                chCmp = ToLowerChar(this.reader.Peek()) + chCmp;
                            }

                            // The walked-back text is lowercased before an ordinal comparison, so
                            // "&AMP;" is recognised the same way as "&amp;".
                            if (string.Compare(chCmp, "&amp", StringComparison.Ordinal) == 0)
                            {
                                this.startColumn = tokenSkipperCount;
                            }
                            else
                            {
                                specialCase = true;
                            }
                        }
                        else if (ch3 == 's')
                        {
                            // &nbsp;
                            string chCmp = "sp";
                            // "&nbsp;" and "&quot;" need three more steps, giving a count of 5,
                            // which equals their decode count.
                            for (int i = 2; i >= 0; i--)
                            {
                                this.reader.UnGet();
                                tokenSkipperCount++;
                                chCmp = ToLowerChar(this.reader.Peek()) + chCmp;
                            }

                            if (string.Compare(chCmp, "&nbsp", StringComparison.Ordinal) == 0)
                            {
                                this.startColumn = tokenSkipperCount;
                            }
                            else
                            {
                                specialCase = true;
                            }
                        }
                        else
                        {
                            specialCase = true;
                        }
                    }
                    else if (ch3 == 't')
                    {
                        this.reader.UnGet();
                        tokenSkipperCount++;
                        ch3 = ToLowerChar(this.reader.Peek());
                        if (ch3 == 'o')
                        {
                            // &quot;
                            string chCmp = "ot";
                            for (int i = 2; i >= 0; i--)
                            {
                                this.reader.UnGet();
                                tokenSkipperCount++;
                                chCmp = ToLowerChar(this.reader.Peek()) + chCmp;
                            }

                            if (string.Compare(chCmp, "&quot", StringComparison.Ordinal) == 0)
                            {
                                this.startColumn = tokenSkipperCount;
                            }
                            else
                            {
                                specialCase = true;
                            }
                        }
                        else if (ch3 == 'l' || ch3 == 'g')
                        {
                            // &lt; or &gt;
                            this.reader.UnGet();
                            tokenSkipperCount++;
                            ch3 = ToLowerChar(this.reader.Peek());
                            if (ch3 == '&')
                            {
                                this.startColumn = tokenSkipperCount;
                            }
                            else
                            {
                                specialCase = true;
                            }
                        }
                        else
                        {
                            specialCase = true;
                        }
                    }
                    else
                    {
                        specialCase = true;
                    }

                    // When the ';' did not end a known entity, the counted characters are handed
                    // to SkipChars and startColumn stays 0.
                    if (specialCase)
                    {
                        SkipChars(tokenSkipperCount);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the next character as GetCurrentChar would decode it, without consuming it. When
        /// DecodeEntities is on and the raw next character is '&amp;', it decodes the entity and
        /// then undoes the read with ResetCurrentToken. startLine and startColumn are saved and
        /// restored around both calls, so a caller's pending counts survive.
        /// </summary>
        private char Peek()
        {
            char ch = this.reader.Peek();
            if (this.atLineStart)
            {
                if (this.reader.Peek() == '&')
                {
                    int currentSkippedChars = this.startLine;
                    this.startLine = 0;
                    int currentTokenSkipper = this.startColumn;
                    this.startColumn = 0;

                    ch = this.GetCurrentChar();
                    this.ResetCurrentToken();

                    this.startLine = currentSkippedChars;
                    this.startColumn = currentTokenSkipper;
                }
            }

            return ch;
        }
    }
}
