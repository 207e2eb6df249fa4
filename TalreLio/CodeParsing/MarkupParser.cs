/*
 * Scans server-side markup one tag at a time from a shared reader, keeping 1-based line and column
 * counters in step with the characters it reads so that tags, attribute names and attribute values
 * carry source regions. ReadNextTag drives the work: it skips text to the next '<', decides what
 * kind of tag follows, and calls the name, attribute and read-until helpers, which hand any
 * embedded "<%" block to ParseServerCode. When a class and method context has been set,
 * ParseServerCode installs a language-specific lexer on the compilation unit over the same reader,
 * parses the block's code into statements of the current method, then resynchronizes line, column
 * and reader position and skips to the closing "%>". The reader comes from the constructor; the
 * compilation unit and, for code parsing, the context must be set before reading, and directive
 * parsing can update the Language property.
 */
namespace CodeParsing
{
    internal sealed partial class MarkupParser
    {
        /// <summary>
        /// Receives code parsed from server blocks and is passed to each tag ReadNextTag builds;
        /// ParseServerCode swaps its analyzer and reads its tokens, so it must be set before a code
        /// block is parsed with a class context.
        /// </summary>
        private TalreLio.CodeObjectModel.Reflection.ICompilationUnit compilationUnit;
        /// <summary>
        /// Shared character source; the lexers made in ParseServerCode read from this same reader,
        /// so after a code block its offset is wherever the lexer left it until the block is
        /// resynchronized.
        /// </summary>
        private TalreLio.CodeObjectModel.Reflection.IReader reader;
        private int level;
        /// <summary>
        /// 1-based column of the next character to read: each consumed non-newline character
        /// advances it by one, and HandleNewLine resets it to 1.
        /// </summary>
        private int column = 1;
        /// <summary>
        /// A "\r\n" pair moves this forward by one line, not two; see HandleNewLine.
        /// </summary>
        private int line = 1;
        private TalreLio.CodeObjectModel.Reflection.IMethod currentMethod;
        /// <summary>
        /// A non-null class turns on full code parsing in ParseServerCode, whose statements go into
        /// currentMethod.Block, so currentMethod must then be set as well.
        /// </summary>
        private TalreLio.CodeObjectModel.Reflection.IClass currentClass;
        /// <summary>
        /// When set, expression blocks add their expressions to this statement instead of to a new
        /// block appended to the method.
        /// </summary>
        private TalreLio.CodeObjectModel.Reflection.IStatement currentStatement;
        /// <summary>
        /// Set from a named directive's language attribute in ReadNextTag; ParseServerCode does not
        /// read it and picks the language from the class object's type instead.
        /// </summary>
        private TalreLio.CodeObjectModel.Reflection.ProjectLanguage language;
        /// <summary>
        /// Last tag built by ReadNextTag, exposed through Tag and cleared by Reset.
        /// </summary>
        private TalreLio.CodeObjectModel.Reflection.ITag tag;
        private bool isEnabled;
        /// <summary>
        /// When false, the ReadUntil overloads treat "&lt;%" inside the scanned text as a server
        /// block and parse it; when true, those characters are read as plain text.
        /// </summary>
        private bool aspMode;
        private TalreLio.CodeObjectModel.Reflection.IProjectFile projectFile;

        /// <summary>
        /// Only stores the reader and project file; line and column start at 1, and the compilation
        /// unit, context and language stay unset until assigned.
        /// </summary>
        public MarkupParser(TalreLio.CodeObjectModel.Reflection.IProjectFile projectFile, TalreLio.CodeObjectModel.Reflection.IReader reader)
        {
            this.reader = reader;
            this.projectFile = projectFile;
        }

        public TalreLio.CodeObjectModel.Reflection.ICompilationUnit CompilationUnit
        {
            get
            {
                return compilationUnit;
            }
            set
            {
                compilationUnit = value;
            }
        }

        public TalreLio.CodeObjectModel.Reflection.ProjectLanguage Language
        {
            get
            {
                return language;
            }
            set
            {
                language = value;
            }
        }

        /// <summary>
        /// Setting Line or Column does not move the reader; SetReaderPoint moves both together.
        /// </summary>
        public int Line
        {
            get
            {
                return line;
            }
            set
            {
                line = value;
            }
        }

        public int Column
        {
            get
            {
                return column;
            }
            set
            {
                column = value;
            }
        }

        public TalreLio.CodeObjectModel.Reflection.ITag Tag
        {
            get
            {
                return tag;
            }
        }

        public int Level
        {
            get
            {
                return level;
            }
            set
            {
                level = value;
            }
        }

        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                isEnabled = value;
            }
        }

        /// <summary>
        /// Drops the compilation unit, reader and last tag but keeps line, column, level, language
        /// and the class, method and statement context; the reading methods dereference the reader,
        /// so they cannot run afterwards unless a reader is supplied again.
        /// </summary>
        public void Reset()
        {
            compilationUnit = null;
            reader = null;
            tag = null;
        }

        /// <summary>
        /// Returns the same reader instance this parser advances, so reads made through it move
        /// this parser's position without updating line or column.
        /// </summary>
        public TalreLio.CodeObjectModel.Reflection.IReader GetReader()
        {
            return reader;
        }

        /// <summary>
        /// With a non-null class, ParseServerCode parses code blocks as C# when the class is a
        /// ClassDeclaration2 and as Visual Basic otherwise.
        /// </summary>
        public void SetContext(TalreLio.CodeObjectModel.Reflection.IClass cls, TalreLio.CodeObjectModel.Reflection.IMethod method)
        {
            currentClass = cls;
            currentMethod = method;
        }

        /// <summary>
        /// Moves the counters and the reader offset together; the caller must pass a line and
        /// column that match the offset, since later regions combine both.
        /// </summary>
        public void SetReaderPoint(int newLine, int newColumn, int offset)
        {
            line = newLine;
            column = newColumn;
            reader.Offset = offset;
        }

        /// <summary>
        /// Passing null makes each later expression block create its own block statement and append
        /// it to the current method.
        /// </summary>
        public void SetStatement(TalreLio.CodeObjectModel.Reflection.IStatement statement)
        {
            currentStatement = statement;
        }

        private int HandleNewLine(char ch)
        {
            int newLines = 0;

            switch (ch)
            {
                case '\n':
                    ++line;
                    column = 1;
                    newLines = 1;
                    break;
                case '\r':
                    ++line;
                    column = 1;
                    newLines = 1;
                    // Looks ahead by reading one character and putting it back when it is not
                    // '\n', so a lone '\r' leaves the following text unread.
                    if (!reader.Eos())
                    {
                        if ('\n' != reader.GetNext())
                        {
                            reader.UnGet();
                        }
                        else
                        {
                            ++newLines;
                        }
                    }
                    break;
            }

            return newLines;
        }

        /// <summary>
        /// Same counting as the other overload, but the break is also copied into buffer, so a
        /// "\r\n" pair is kept as both characters in the captured tag text.
        /// </summary>
        private int HandleNewLine(System.Text.StringBuilder buffer, char ch)
        {
            int newLines = 0;

            switch (ch)
            {
                case '\n':
                    buffer.Append(ch);
                    ++line;
                    column = 1;
                    newLines = 1;
                    break;
                case '\r':
                    
                    buffer.Append(ch);
                    
                    ++line;
                    column = 1;
                    newLines = 1;
                    
                    if (!reader.Eos())
                    {
                        if ('\n' != reader.GetNext())
                        {
                            reader.UnGet();
                        }
                        else
                        {
                            buffer.Append('\n');
                            ++newLines;
                        }
                    }
                    break;

            }

            return newLines;
        }

        /// <summary>
        /// Reads up to count characters, stopping early at end of stream, and keeps line and column
        /// current; the second character of a "\r\n" pair also counts toward count. Example: at
        /// "&lt;!--" ReadChars(4) returns "&lt;!--" and advances column by 4.
        /// </summary>
        private string ReadChars(int count)
        {
            char ch;
            int addOk = 0;

            System.Text.StringBuilder returnSB = new System.Text.StringBuilder(count);

            for (int i = 0; i < count; ++i)
            {
                if (reader.Eos())
                    break;

                ch = reader.GetNext();

                if ((addOk = HandleNewLine(returnSB, ch)) > 0)
                {
                    if (addOk == 2)
                        ++i;
                }
                else
                {
                    ++column;
                    returnSB.Append(ch);
                }
            }

            return returnSB.ToString();
        }

        /// <summary>
        /// Reads a name up to whitespace, '&gt;' or '/', putting the terminator back so the
        /// attribute scan sees it. Name characters go both to buffer, which gathers the whole tag's
        /// text, and to the result; a "&lt;%" block inside the name is parsed by ParseServerCode
        /// and left out of both.
        /// </summary>
        private string ReadTagName(System.Text.StringBuilder buffer)
        {
            char ch;
            System.Text.StringBuilder r = new System.Text.StringBuilder();

            while (!reader.Eos())
            {
                ch = reader.GetNext();

                if (char.IsWhiteSpace(ch) || ch == '>' || ch == '/')
                {
                    reader.UnGet();
                    break;
                }

                if (ch == '<')
                {
                    if (reader.Peek() == '%')
                    {
                        reader.UnGet();
                        ParseServerCode(true);
                        continue;
                    }
                }

                ++column;
                buffer.Append(ch);
                r.Append(ch);
            }

            return r.ToString();
        }

        /// <summary>
        /// Skips whitespace, then reads one attribute name up to whitespace, '=', '&gt;', "/&gt;"
        /// or "%&gt;", leaving the terminator unread. region is set only once a name has started,
        /// so it stays null at a tag end or end of stream, which ReadAttributes takes as the end of
        /// the attributes. Example: for " id=" with the space at column 5, the space moves column
        /// to 6, and the region starts at column 6 on 'i' and ends at column 8 with the offset of
        /// '='.
        /// </summary>
        private string ReadAttributeName(System.Text.StringBuilder buffer, ref TalreLio.CodeObjectModel.Reflection.IRegion region, ref TalreLio.CodeObjectModel.Reflection.TagCollection tags)
        {
            char ch = '\0';
            int attributeStartColumn = 0;
            int attributeStartLine = 0;
            int attributeStartOffset = 0;
            bool staticPart = false;
            bool attributeBreak = false;
            System.Text.StringBuilder r = new System.Text.StringBuilder();

            while (!reader.Eos() && char.IsWhiteSpace(ch = reader.GetNext()))
            {
                if (HandleNewLine(ch) == 0)
                    ++column;
                buffer.Append(ch);
            }

            // A tag end is put back for ReadUntil to consume, and nothing is read as a name.
            if (ch == '>' || ((ch == '/' || ch == '%') && reader.Peek() == '>'))
            {
                reader.UnGet();
                attributeBreak = true;
            }
            else if (ch == '<')
            {
                // A name that begins with a server block: its start position is recorded before
                // ParseServerCode moves past the block, so the region begins at the block rather
                // than after it.
                if (reader.Peek() == '%')
                {
                    attributeStartColumn = column + 1;
                    attributeStartLine = line;
                    attributeStartOffset = reader.Offset - 1;
                    reader.UnGet();
                    ParseServerCode(true);
                    staticPart = true;
                }
            }

            if (!attributeBreak)
            {
                if (!reader.Eos())
                {
                    int pointColumn = column;
                    int pointLine = line;
                    // ch, the first name character, has already been read, so its offset is one
                    // less than the reader's.
                    int offset = reader.Offset - 1;

                    if (staticPart) //overwrite data.
                    {
                        pointColumn = attributeStartColumn;
                        pointLine = attributeStartLine;
                        offset = attributeStartOffset;
                    }
                    else
                    {
                        buffer.Append(ch);
                        r.Append(ch);
                        ++column;
                    }

                    while (!reader.Eos())
                    {
                        ch = reader.GetNext();

                        // '/' and '%' end the name only when '>' follows them, so otherwise they
                        // stay part of the name.
                        if (char.IsWhiteSpace(ch) || ch == '>' || ((ch == '/' || ch == '%') && !reader.Eos() && reader.Peek() == '>')
                            || ch == '=')
                        {
                            reader.UnGet(); break;
                        }

                        if (ch == '<')
                        {
                            if (reader.Peek() == '%')
                            {
                                reader.UnGet();
                                ParseServerCode(true);
                                continue;
                            }
                        }

                        ++column;

                        buffer.Append(ch);
                        r.Append(ch);
                    }

                    // The end uses the live counters, which point at the unread terminator.
                    region = RegionFactory.CreateRegion(pointLine, pointColumn, offset, line, column, reader.Offset);
                                
                }
            }

            return r.ToString();
        }

        /// <summary>
        /// Reads the optional "=value" after a name with the AttributeState machine: Name looks for
        /// '=', AfterEquals picks the value style from its first non-space character, and the value
        /// states read to their end. When no '=' follows, that character is put back and the result
        /// is empty with region still null. Server blocks inside a value are parsed by
        /// ParseServerCode and left out of the returned text.
        /// </summary>
        private string ReadAttributeValue(System.Text.StringBuilder buffer, ref TalreLio.CodeObjectModel.Reflection.IRegion region, ref TalreLio.CodeObjectModel.Reflection.TagCollection tags)
        {
            int pointColumn = 0, pointLine = 0, offset = 0;
            
            char ch;

            System.Text.StringBuilder r = new System.Text.StringBuilder();

            AttributeState state = AttributeState.Name;

            // The loop also ends at end of stream, so an unterminated quoted value returns the
            // text read so far with region still null.
            while (!reader.Eos() && state != AttributeState.Done)
            {
                ch = reader.GetNext();

                switch (state)
                {
                    case AttributeState.Name:
                        //skip empty spaces.
                        if (char.IsWhiteSpace(ch))
                        {
                            if (HandleNewLine(ch) == 0)
                                ++column;
                            buffer.Append(ch);
                        }
                        else
                        {
                            switch (ch)
                            {
                                case '=': ++column; buffer.Append(ch); state = AttributeState.AfterEquals; break;
                                default:
                                    reader.UnGet(); state = AttributeState.Done;
                                    break;
                            }
                        }
                        break;

                    case AttributeState.AfterEquals:
                        //skip empty spaces.
                        if (char.IsWhiteSpace(ch))
                        {
                            if (HandleNewLine(ch) == 0)
                                ++column;
                        }
                        else
                        {
                            ++column;
                            switch (ch)
                            {
                                // For quotes the region starts on the first character inside:
                                // column has just been advanced past the quote and reader.Offset
                                // is the next character's offset. Example: a '"' at column 10
                                // gives pointColumn 11.
                                case '"': state = AttributeState.DoubleQuotedValue; pointColumn = column; offset = reader.Offset; break;
                                case '\'': state = AttributeState.SingleQuotedValue; pointColumn = column; offset = reader.Offset; break;
                                case '<':
                                    state = AttributeState.UnquotedValue;
                                    offset = reader.Offset - 1;
                                    if (reader.Peek() == '%')
                                    {
                                        // Lowering column undoes the advance so the value region
                                        // starts on the '<' of the block, and the '<' is put back
                                        // so ParseServerCode(true) reads "<%" itself.
                                        pointColumn = --column;
                                        reader.UnGet();

                                        ParseServerCode(true);
                                    }
                                    else
                                    {
                                        pointColumn = column - 1;
                                        r.Append(ch);
                                    }

                                    break;

                                // An unquoted value starts on this character, so its offset and
                                // column are one less than the values already advanced past it.
                                default: state = AttributeState.UnquotedValue; r.Append(ch); offset = reader.Offset - 1; pointColumn = column - 1; break;
                            }

                            // The start line is taken after the quote or first character, so a
                            // value placed on a new line after '=' begins on that line.
                            pointLine = line;
                        }

                        buffer.Append(ch);

                        break;

                    case AttributeState.UnquotedValue:
                        //until white space or //, /> and > .
                        if (char.IsWhiteSpace(ch) || ch == '>' || ((ch == '/' || ch == '%') && reader.Peek() == '>'))
                        {
                            reader.UnGet();
                            state = AttributeState.Done;
                            // The region ends at the terminator's position; the terminator is left
                            // for the next attribute or tag-end scan.
                            region = RegionFactory.CreateRegion(pointLine, pointColumn, offset, line, column, reader.Offset);
                        }
                        else if (ch == '<')
                        {
                            if (reader.Peek() == '%')
                            {
                                reader.UnGet();
                                ParseServerCode(true);
                                break;
                            }
                            else
                            {
                                ++column;
                                buffer.Append(ch);
                                r.Append(ch);
                            }
                        }
                        else
                        {
                            ++column;
                            buffer.Append(ch);
                            r.Append(ch);
                        }
                        break;

                    case AttributeState.DoubleQuotedValue:
                        //like xml attribute..
                        if (char.IsWhiteSpace(ch))
                        {
                            if (HandleNewLine(ch) == 0)
                                ++column;
                        }
                        else
                        {
                            if (ch == '<')
                            {
                                if (reader.Peek() == '%')
                                {
                                    reader.UnGet();
                                    ParseServerCode(true);
                                    // Leaving the switch here keeps the state unchanged, so
                                    // reading continues inside the quotes after the block's "%>".
                                    break;
                                }
                            }

                            ++column;
                        }
                        buffer.Append(ch);

                        if (ch == '"')
                        {
                            state = AttributeState.Done;
                            // The closing quote ends the value; column - 1 and reader.Offset - 1
                            // are the quote's own column and offset, so the region stops just
                            // before it. Example: for "ab" with the opening quote at column 10,
                            // 'a' and 'b' are at 11 and 12 and the region runs from column 11 to
                            // 13.
                            region = RegionFactory.CreateRegion(pointLine, pointColumn, offset, line, column - 1, reader.Offset - 1);
                        }
                        else
                        {
                            r.Append(ch);
                        }

                        break;

                    // Same steps as the double-quoted case, with '\'' as the closing character.
                    case AttributeState.SingleQuotedValue:
                        //like xml attribute..
                        if (char.IsWhiteSpace(ch))
                        {
                            if (HandleNewLine(ch) == 0)
                                ++column;
                        }
                        else
                        {
                            if (ch == '<')
                            {
                                if (reader.Peek() == '%')
                                {
                                    reader.UnGet();
                                    ParseServerCode(true);
                                    break;
                                }
                            }
                            ++column;
                        }

                        buffer.Append(ch);

                        if (ch == '\'')
                        {
                            state = AttributeState.Done;
                            region = RegionFactory.CreateRegion(pointLine, pointColumn, offset, line, column - 1, reader.Offset - 1);
                        }
                        else
                        {
                            r.Append(ch);
                        }
                        break;
                }
            }

            return r.ToString();
        }

        /// <summary>
        /// Alternates name and value reads until a name read sets no region. An attribute without
        /// '=' is still added, with an empty value and a null value region. Example: for ` href="x"
        /// b&gt;` it adds href with value x and b with an empty value, then stops at '&gt;'.
        /// </summary>
        private TalreLio.CodeObjectModel.Reflection.TagAttributeCollection ReadAttributes(System.Text.StringBuilder buffer, ref TalreLio.CodeObjectModel.Reflection.TagCollection tags)
        {
            TalreLio.CodeObjectModel.Reflection.TagAttributeCollection returnTagAttributes = new TalreLio.CodeObjectModel.Reflection.TagAttributeCollection();
            // The tag collection is created here when null, so the caller ends up holding a
            // collection even when it stays empty.
            if (tags == null)
                tags = new TalreLio.CodeObjectModel.Reflection.TagCollection();

            while (!reader.Eos())
            {
                TalreLio.CodeObjectModel.Reflection.IRegion pointCreation = null;

                string name = ReadAttributeName(buffer, ref pointCreation, ref tags);

                if (pointCreation == null)
                    break;

                TalreLio.CodeObjectModel.Reflection.IRegion pointValue = null;
                string codeValue = ReadAttributeValue(buffer, ref pointValue, ref tags);

                returnTagAttributes.Add(new TagAttribute(name, codeValue, pointCreation, pointValue));            
            }

            return returnTagAttributes;
        }

        /// <summary>
        /// Copies text up to and including the first '&gt;' into buffer, keeping line and column
        /// current; called after the attributes, so buffer ends with the tag's closing characters,
        /// which ReadNextTag checks for "/&gt;".
        /// </summary>
        private void ReadUntil(System.Text.StringBuilder buffer)
        {
            char ch;
            while (!reader.Eos())
            {
                ch = reader.GetNext();

                if (HandleNewLine(buffer, ch) == 0)
                {
                    if (!aspMode)
                    {
                        if (ch == '<')
                        {
                            if (reader.Peek() == '%')
                            {
                                reader.UnGet();
                                ParseServerCode(true);

                                continue;
                            }
                        }
                    }

                    ++column;
                    buffer.Append(ch);
                    if (ch == '>')
                        break;
                }
            }
        }

        /// <summary>
        /// Reads, copying into buffer, until the terminator's characters have been read one after
        /// another. j counts how many matched in a row; any other non-newline character resets it
        /// to 0, and line breaks leave it unchanged. Example: for "--&gt;", the text "a--&gt;" sets
        /// j to 0, 1, 2, 3 and stops after '&gt;'.
        /// </summary>
        private void ReadUntil(System.Text.StringBuilder buffer, char[] terminator)
        {
            char ch;
            int j = 0;
            int endChars = terminator.Length;

            while (!reader.Eos() && j < endChars)
            {
                ch = reader.GetNext();

                if (HandleNewLine(buffer, ch) == 0)
                {
                    if (!aspMode)
                    {
                        if (ch == '<')
                        {
                            if (reader.Peek() == '%')
                            {
                                reader.UnGet();
                                ParseServerCode(true);
                                continue;
                            }
                        }
                    }

                    ++column;
                    buffer.Append(ch);

                    if (ch == terminator[j])
                    {
                        ++j;
                    }
                    else
                    {
                        j = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Same matching as the buffered overload without keeping the text; used to skip to the
        /// "%&gt;" that closes a directive or server block.
        /// </summary>
        private void ReadUntil(char[] terminator)
        {
            char ch;
            int i = 0;
            int endChars = terminator.Length;

            while (!reader.Eos() && i < endChars)
            {
                ch = reader.GetNext();

                if (HandleNewLine(ch) == 0)
                {
                    if (!aspMode)
                    {
                        if (ch == '<')
                        {
                            if (reader.Peek() == '%')
                            {
                                reader.UnGet();
                                ParseServerCode(true);
                                continue;
                            }
                        }
                    }

                    ++column;
                    if (ch == terminator[i])
                    {
                        ++i;
                    }
                    else
                    {
                        i = 0;
                    }
                }
            }

        }
        
        /// <summary>
        /// Leaves the reader on the next '&lt;' without counting it in column, so ReadNextTag
        /// records the tag start at the '&lt;' itself; at end of stream there is nothing to put
        /// back.
        /// </summary>
        private void SkipToTagStart()
        {
            //until start tag..
            char ch;
            while (!reader.Eos() && (ch = reader.GetNext()) != '<')
            {
                if (HandleNewLine(ch) == 0)
                    ++column;
            }

            if (!reader.Eos())
                reader.UnGet(); //we left last <.
        }

        /// <summary>
        /// Returns the first non-whitespace character, already consumed and counted in column, or
        /// '\0' when the stream has ended. Callers that need that character read again put it back
        /// and lower column themselves, as the directive branch of ReadNextTag does.
        /// </summary>
        private char SkipWhiteSpace()
        {
            char ch = '\0';

            //skip whitespaces and new lines.
            while (!reader.Eos() && char.IsWhiteSpace(ch = reader.GetNext()))
            {
                if (HandleNewLine(ch) == 0)
                    ++column;
            }

            if (reader.Eos())
            {
                return '\0';
            }
            ++column;

            return ch;
        }

        /// <summary>
        /// Skips text up to the next tag and returns that tag with a TagType code: an element, a
        /// closing tag, a comment, a directive, a server block or EOF (a lone '&lt;' at the end is
        /// text). A code
        /// block ("&lt;%" without '@', '=', '#', ':' or '$') is returned as CodeTagOpen with the
        /// reader just past "&lt;%", so the caller can lex the code; a server script element leaves
        /// the reader just past its opening tag.
        /// </summary>
        public TalreLio.CodeObjectModel.Reflection.ITag ReadNextTag()
        {
            SkipToTagStart();
            // The start position is the '<' itself, since SkipToTagStart stopped just before it.
            int startLine = line, startColumn = column, startOffset = reader.Offset;
            int type;
            string name = string.Empty;
            TalreLio.CodeObjectModel.Reflection.TagAttributeCollection attributes = null;
            TalreLio.CodeObjectModel.Reflection.TagCollection codeBlocks = null;
            System.Text.StringBuilder buffer = new System.Text.StringBuilder();

            if (reader.Eos())
            {
                type = TalreLio.CodeObjectModel.Reflection.TagType.EOF;
            }
            else if (reader.GetNext() == '<' && reader.Eos())
            {
                // The condition above consumed the '<' whenever the stream was not empty, so this
                // and every later branch start just past it.
                ++column;
                type = TalreLio.CodeObjectModel.Reflection.TagType.GeneralText;
            }
            else if (reader.Peek() == '%')
            {
                reader.GetNext();
                // Consumes '%' and counts both '<' and '%' in column.
                column += 2;
                char ch = reader.Peek();
                if (ch == '@')
                {
                    reader.GetNext();
                    ++column;
                    // SkipWhiteSpace consumes the first character of the directive name, so it is
                    // put back and column lowered before ReadTagName reads the whole name.
                    SkipWhiteSpace();
                    reader.UnGet();
                    --column;
                    // Lowercasing lets directive names be compared without regard to case.
                    name = ReadTagName(buffer).ToLowerInvariant();
                    attributes = ReadAttributes(buffer, ref codeBlocks);
                    // Skips the rest of the directive through its "%>".
                    ReadUntil(new char[] { '%', '>' });
                    type = TalreLio.CodeObjectModel.Reflection.TagType.DirectiveTag;
                    // A named directive (Page, Control, Master...) gives the language of the page's
                    // code; a nameless one is left to the page parser, which knows the file type.
                    TalreLio.CodeObjectModel.Reflection.ITagAttribute languageAttribute = attributes["language"];
                    if (name.Length > 0 && languageAttribute != null && languageAttribute.Value != null)
                    {
                        // Language values other than those listed leave language unchanged.
                        switch (languageAttribute.Value.ToLowerInvariant())
                        {
                            case "c#":
                            case "cs":
                            case "csharp":
                                language = TalreLio.CodeObjectModel.Reflection.ProjectLanguage.CSharp;
                                break;
                            case "vb":
                            case "visualbasic":
                                language = TalreLio.CodeObjectModel.Reflection.ProjectLanguage.VisualBasic;
                                break;
                        }
                    }
                }
                else if (ch == '-')
                {
                    // A "<%--" comment is skipped by SkipComment through its "--%>"; "<%-"
                    // followed by anything else is skipped to the first "%>".
                    reader.GetNext();
                    ++column;
                    if (reader.Peek() == '-')
                    {
                        reader.GetNext();
                        ++column;
                        SkipComment();
                    }
                    else
                    {
                        ReadUntil(new char[] { '%', '>' });
                    }
                    type = TalreLio.CodeObjectModel.Reflection.TagType.ServerCommentTag;
                }
                else if (ch == '=' || ch == '#' || ch == ':' || ch == '$')
                {
                    // Puts back "<%" and undoes its column count because ParseServerCode(true)
                    // reads those two characters itself; its return value becomes the tag type.
                    reader.UnGet();
                    reader.UnGet();
                    column -= 2;
                    type = ParseServerCode(true);
                }
                else
                {
                    type = TalreLio.CodeObjectModel.Reflection.TagType.CodeTagOpen;
                }
            }
            else if (reader.Peek() == '!')
            {
                // The '<' is put back so ReadChars reads all four opening characters for the
                // comparison.
                reader.UnGet();
                string start = ReadChars(4);
                if (start == "<!--")
                {
                    ReadUntil(buffer, new char[] { '-', '-', '>' });
                    type = TalreLio.CodeObjectModel.Reflection.TagType.HtmlCommentTag;
                }
                else
                {
                    // Any other "<!" construct is read through its first '>'.
                    ReadUntil(buffer);
                    type = TalreLio.CodeObjectModel.Reflection.TagType.DocTypeTag;
                }
            }
            else if (reader.Peek() == '/')
            {
                reader.GetNext();
                // Consumes '/' and counts "</" in column.
                column += 2;
                name = ReadTagName(buffer);
                ReadUntil(buffer);
                type = TalreLio.CodeObjectModel.Reflection.TagType.CloseTag;
            }
            else
            {
                // Counts the '<' already consumed.
                ++column;
                name = ReadTagName(buffer);
                attributes = ReadAttributes(buffer, ref codeBlocks);
                ReadUntil(buffer);
                // Self-closing detection relies on buffer holding the tag text, which ReadUntil
                // ends with the tag's closing characters.
                type = buffer.ToString().EndsWith("/>") ? TalreLio.CodeObjectModel.Reflection.TagType.EmptyTag : TalreLio.CodeObjectModel.Reflection.TagType.OpenTag;
                if (attributes.FindAttribute("runat", "server") != null)
                {
                    if (string.Compare(name, "script", System.StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        type = TalreLio.CodeObjectModel.Reflection.TagType.ServerScriptTag;
                    }
                    else
                    {
                        // The control type name is the part after the first ':' and the prefix the
                        // part before it: for "asp:Button" colon is 3, giving "Button" and "asp";
                        // with no colon IndexOf gives -1, so the whole name is the type and the
                        // prefix is empty.
                        int colon = name.IndexOf(':');
                        // The name region starts one column after the '<' and assumes the name
                        // lies on the tag's first line: with the '<' at column 5, "asp:Button"
                        // spans columns 6 to 16.
                        TalreLio.CodeObjectModel.Reflection.IRegion nameRegion = RegionFactory.CreateRegion(startLine, startColumn + 1, startOffset + 1, startLine, startColumn + 1 + name.Length, startOffset + 1 + name.Length);
                        TalreLio.CodeObjectModel.Reflection.ITypeIdentifier typeIdentifier = TypeIdentifierFactory.Create(name.Substring(colon + 1), name.Substring(colon + 1), nameRegion, TalreLio.CodeObjectModel.Reflection.IdentifierType.Type, null);
                        tag = new ServerControlTag(TalreLio.CodeObjectModel.Reflection.TagType.ControlTag, name, RegionFactory.CreateRegion(startLine, startColumn, startOffset, line, column, reader.Offset), projectFile, compilationUnit, attributes, codeBlocks, typeIdentifier, colon > 0 ? name.Substring(0, colon) : string.Empty);
                        // Returns early so the control tag, not a plain MarkupTag, is stored in
                        // tag.
                        return tag;
                    }
                }
            }

            // The region runs from the '<' to the current position, just past what the chosen
            // branch consumed.
            tag = new MarkupTag(type, name, RegionFactory.CreateRegion(startLine, startColumn, startOffset, line, column, reader.Offset), projectFile, compilationUnit, attributes, codeBlocks);
            return tag;
        }

        /// <summary>
        /// Skips the rest of a server comment, up to and including its closing "--%&gt;".
        /// Server blocks inside the comment are not parsed.
        /// </summary>
        private void SkipComment()
        {
            int matched = 0;
            char[] terminator = new char[] { '-', '-', '%', '>' };
            while (!reader.Eos() && matched < terminator.Length)
            {
                char ch = reader.GetNext();
                if (HandleNewLine(ch) == 0)
                {
                    ++column;
                    // After a mismatch a '-' still counts as the first terminator character, and
                    // line breaks leave the count unchanged. Example: "a-b--%>" gives 0, 1, 0, 1,
                    // 2, 3, 4 and stops after '>'.
                    matched = ch == terminator[matched] ? matched + 1 : (ch == '-' ? 1 : 0);
                }
            }
        }

        /// <summary>
        /// Overload for a reader already positioned past "&lt;%".
        /// </summary>
        private int ParseServerCode()
        {
            return ParseServerCode(false);
        }
        
        /// <summary>
        /// Handles one server block and returns a numeric block type that starts at 20 and is
        /// replaced by 7, 11 or 5 in the branches below. With skipOpening the "&lt;%" is read here;
        /// otherwise the reader must already be past it. Without a class context the block is only
        /// classified and skipped; with one its code is parsed into the current method. Either way
        /// the reader ends just past the block's closing characters or at end of stream.
        /// </summary>
        private int ParseServerCode(bool skipOpening)
        {
            int dataType = 20;

            if (skipOpening)
            {
                char ch;
                ch = reader.GetNext(); //< character
                ch = reader.GetNext(); //% character

                column += 2;
            }

            if (currentClass != null)
            {
                TalreLio.CodeObjectModel.Reflection.IAnalyzer analyzerXhtml = null;
                TalreLio.CodeObjectModel.Reflection.IStatement currentExpressionBlock = null;

                // The parse language comes from the class object's type, not from the Language
                // property set by directives.
                TalreLio.CodeObjectModel.Reflection.ProjectLanguage programLanguage1 =
                    currentClass is ClassDeclaration2 ? TalreLio.CodeObjectModel.Reflection.ProjectLanguage.CSharp :
                    TalreLio.CodeObjectModel.Reflection.ProjectLanguage.VisualBasic;

                char __ch = reader.Peek();
                
                // A "<%--" comment is skipped whole; a single '-' is put back, and the block is
                // then read as code.
                if (__ch == '-')
                {
                    char ch1 = reader.GetNext();
                    if (reader.Peek() == '-')
                    {
                        char ch2 = reader.GetNext();
                        column += 2;

                        dataType = 7;
                        SkipComment();

                        return dataType;
                    }
                    else
                    {
                        //put back..
                        reader.UnGet();
                    }
                }

                // The first non-space character is consumed here; the code branch below puts it
                // back.
                __ch = SkipWhiteSpace();

                if (__ch == '$')
                {
                    // A '$' block is skipped without parsing and keeps the starting return value.
                    ReadUntil(new char[] { '%', '>' });
                }
                else if (__ch == '=' || __ch == '#' || __ch == ':')
                {
                    dataType = 11;
                    TalreLio.CodeObjectModel.Reflection.IExpression currentExpression = null;
                    // Expressions join the statement set by SetStatement; without one, a new block
                    // statement is made and later appended to the method.
                    currentExpressionBlock = currentStatement;
                    bool collectRelController = false;

                    if (programLanguage1.Equals(TalreLio.CodeObjectModel.Reflection.ProjectLanguage.CSharp))
                    {
                        if (currentExpressionBlock == null)
                        {
                            currentExpressionBlock = new ParsedStatement(currentMethod, compilationUnit, null);
                            currentExpressionBlock.StatementType = TalreLio.CodeObjectModel.Reflection.StatementType.Block;
                        }
                        currentExpression = new ExpressionNode3(compilationUnit, currentExpressionBlock);
                        // The lexer reads the same reader, starting from the position handed over
                        // by SetReaderPoint just below.
                        analyzerXhtml = new PreprocessingLexer(reader);

                        // For '#' blocks the lexer decodes HTML entities while parsing this
                        // expression; the flag is cleared afterwards.
                        if (__ch == '#')
                            ((PreprocessingLexer)analyzerXhtml).DecodeHtmlEntities = true;

                        ((PreprocessingLexer)analyzerXhtml).AspDirectiveMode = true;

                        //save current position.
                        analyzerXhtml.SetReaderPoint(line, column, reader.Offset);

                        //dont push. current tokens need when return.
                        if (compilationUnit.Analyzer != null)
                            collectRelController = ((PreprocessingLexer)compilationUnit.Analyzer).AspDirectiveMode;

                        // The previous analyzer's mode flag is read before this swap, which
                        // requires any installed analyzer to be a PreprocessingLexer; the new
                        // lexer stays installed after the block, and the saved flag is written
                        // onto it once parsing ends.
                        compilationUnit.SetAnalyzer(analyzerXhtml);

                        // A leading Token2.Punctuation8 is stepped over before the block is
                        // parsed.
                        if (compilationUnit.NextToken.Equals(Token2.Punctuation8))
                            compilationUnit.Step(Token2.Punctuation8);

                        ((ExpressionNode3)currentExpression).ParseBlock();

                        //return old..
                        ((PreprocessingLexer)analyzerXhtml).DecodeHtmlEntities = false;
                        ((PreprocessingLexer)analyzerXhtml).AspDirectiveMode = collectRelController;
                    }
                    else if (programLanguage1.Equals(TalreLio.CodeObjectModel.Reflection.ProjectLanguage.VisualBasic))
                    {
                        // Same steps for Visual Basic with its own statement, expression and lexer
                        // types; any installed analyzer must here be a PreprocessingLexer2, and no
                        // leading token is skipped.
                        if (currentExpressionBlock == null)
                        {
                            currentExpressionBlock = new StatementParser(currentMethod, compilationUnit, null);
                            currentExpressionBlock.StatementType = TalreLio.CodeObjectModel.Reflection.StatementType.Block;
                        }
                        currentExpression = new ExpressionNode2(compilationUnit, currentExpressionBlock);
                        analyzerXhtml = new PreprocessingLexer2(reader);

                        if (__ch == '#')
                            ((PreprocessingLexer2)analyzerXhtml).DecodeEntities = true;

                        ((PreprocessingLexer2)analyzerXhtml).AspMode = true;

                        //save current position.
                        analyzerXhtml.SetReaderPoint(line, column, reader.Offset);

                        //dont push. current tokens need when return.
                        if (compilationUnit.Analyzer != null)
                            collectRelController = ((PreprocessingLexer2)compilationUnit.Analyzer).AspMode;

                        compilationUnit.SetAnalyzer(analyzerXhtml);

                        ((ExpressionNode2)currentExpression).ParseExpression();

                        //return old..
                        ((PreprocessingLexer2)analyzerXhtml).DecodeEntities = false;
                        ((PreprocessingLexer2)analyzerXhtml).AspMode = collectRelController;
                    }

                    // Adds the parsed expression to its block; a block created here is appended to
                    // currentMethod.Block, so currentMethod must be set.
                    currentExpressionBlock.Expressions.Add(currentExpression);
                    if (currentStatement == null)
                        (currentMethod.Block).Statements.Add(currentExpressionBlock);

                    // The lexer has moved the shared reader without updating this class's
                    // counters, so line and column are taken from the lexer's ReaderPoint start,
                    // the reader is stepped back two characters with column lowered to match, and
                    // ReadUntil then scans forward through the next "%>", counting as it goes.
                    TalreLio.CodeObjectModel.Reflection.IRegion pointCreation = analyzerXhtml.ReaderPoint;

                    column = pointCreation.StartColumn;
                    line = pointCreation.StartLine;

                    column -= 2;
                    reader.UnGet();
                    reader.UnGet();

                    ReadUntil(new char[] { '%', '>' });
                }
                else //advance code.
                {
                    dataType = 5;

                    // Puts back the first code character and its column so the lexer reads it as
                    // part of the code.
                    --column;
                    reader.UnGet();

                    bool collectRelController = false;

                    if (programLanguage1.Equals(TalreLio.CodeObjectModel.Reflection.ProjectLanguage.CSharp))
                    {
                        analyzerXhtml = new PreprocessingLexer(reader);
                        ((PreprocessingLexer)analyzerXhtml).AspDirectiveMode = true;
                        analyzerXhtml.SetReaderPoint(line, column, reader.Offset);
                        if (compilationUnit.Analyzer != null)
                            collectRelController = ((PreprocessingLexer)compilationUnit.Analyzer).AspDirectiveMode;
                        
                        compilationUnit.SetAnalyzer(analyzerXhtml);

                        // Parses declarations one after another until the next token equals
                        // Token2.Operator38 or has type 15, appending each to the method's block.
                        while (true)
                        {
                            if (!compilationUnit.NextToken.Equals(Token2.Operator38))
                            {
                                int __type = compilationUnit.NextToken.Type;
                                if (__type == 15)
                                    break;
                            }
                            else
                            {
                                break;
                            }

                            currentExpressionBlock = new ParsedStatement(currentMethod, compilationUnit, null);
                            ((ParsedStatement)currentExpressionBlock).ParseDeclaration();
                            currentMethod.Block.Statements.Add(currentExpressionBlock);
                        }

                        ((PreprocessingLexer)analyzerXhtml).AspDirectiveMode = collectRelController;
                    }
                    else if (programLanguage1.Equals(TalreLio.CodeObjectModel.Reflection.ProjectLanguage.VisualBasic))
                    {
                        analyzerXhtml = new PreprocessingLexer2(reader);
                        ((PreprocessingLexer2)analyzerXhtml).AspMode = true;
                        analyzerXhtml.SetReaderPoint(line, column, reader.Offset);
                        if (compilationUnit.Analyzer != null)
                            collectRelController = ((PreprocessingLexer2)compilationUnit.Analyzer).AspMode;

                        compilationUnit.SetAnalyzer(analyzerXhtml);

                        // The Visual Basic loop stops on Token.SeparatorCode14 or a token of type
                        // 13 and parses each statement with StatementParser.
                        while (true)
                        {
                            if (!compilationUnit.NextToken.Equals(Token.SeparatorCode14))
                            {
                                int __type = compilationUnit.NextToken.Type;
                                if (__type == 13)
                                    break;
                            }
                            else
                            {
                                break;
                            }

                            currentExpressionBlock = new StatementParser(currentMethod, compilationUnit, null);
                            ((StatementParser)currentExpressionBlock).ParseStatement();
                            currentMethod.Block.Statements.Add(currentExpressionBlock);
                        }

                        ((PreprocessingLexer2)analyzerXhtml).AspMode = collectRelController;
                    }

                    // Resynchronizes the position in the same way as after an expression block.
                    TalreLio.CodeObjectModel.Reflection.IRegion pointCreation = analyzerXhtml.ReaderPoint;

                    column = pointCreation.StartColumn;
                    line = pointCreation.StartLine;

                    column -= 2;
                    reader.UnGet();
                    reader.UnGet();

                    ReadUntil(new char[] { '%', '>' });
                }
            }
            else
            {
                // Without a class only the first non-space character is checked: '=' and ':' give
                // 11, and anything else, including '#', '$' and '-', gives 5.
                char __ch = SkipWhiteSpace();
                if (__ch == '=' || __ch == ':')
                {
                    dataType = 11;
                }
                else
                {
                    dataType = 5;
                }

                ReadUntil(new char[] { '%', '>' });
            }

            return dataType;
        }

        /// <summary>
        /// Looks ahead from the current offset, without changing line or column, for a code block
        /// that opens before the markup's next '&gt;'. Blocks that start with '=', ':', '#' or '$'
        /// after optional whitespace, and "&lt;%--" comments, are skipped through their "%&gt;", so
        /// the '&gt;' there does not end the scan; the first other "&lt;%" makes the result true.
        /// The reader offset is restored before returning. Example: from `a="&lt;%= x %&gt;"&gt;`
        /// the result is false, while `&lt;% x %&gt;` gives true.
        /// </summary>
        private bool HasServerCodeBlock() 
        {
            int count = 0;
            int offset = reader.Offset;

            while (!reader.Eos())
            {
                char ch = reader.GetNext();
                if (ch == '<')
                {
                    if (reader.Peek() == '%')
                    {
                        // Moves past the '%' just peeked at, so the next read is the block's first
                        // character.
                        reader.Offset += 1;
                        ch = reader.GetNext();
                        if (ch != '-' || reader.Peek() != '-')
                        {
                            while (!reader.Eos() && char.IsWhiteSpace(ch))
                                    ch = reader.GetNext();

                            if (ch != '=' && ch != ':' && ch != '#' && ch != '$')
                            {
                                ++count;
                                break;
                            }
                        }

                        while (!reader.Eos())
                        {
                            ch = reader.GetNext();
                            if (ch == '%')
                            {
                                if (reader.Peek() == '>')
                                {
                                    // Moves past the '>' of "%>" so it is not taken as the end of
                                    // the markup tag.
                                    reader.Offset += 1;
                                    break;
                                }
                            }
                        }

                        continue;
                    }
                }
                else if(ch == '>')
                {
                    break;
                }
            }

            reader.Offset = offset;

            return (count > 0);
        }

        /// <summary>
        /// States of ReadAttributeValue: Name waits for '=', AfterEquals for the value's first
        /// character, the three value states read to their end, and Done stops the loop.
        /// </summary>
        private enum AttributeState : int
        {
            Name = 0,
            AfterEquals = 1,
            UnquotedValue = 2,
            SingleQuotedValue = 3,
            DoubleQuotedValue = 4,
            Done = 5,
        }
    }
}
