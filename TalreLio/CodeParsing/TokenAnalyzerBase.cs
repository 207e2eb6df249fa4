/*
 * Provides the shared position tracking and character helpers for token analyzers, whose Next
 * method produces the tokens. Derived analyzers advance line and column as they read through the
 * reader. ReaderPoint and SetReaderPoint capture and restore that position, together with the
 * reader offset, for backtracking. Three static StringBuilders serve as scratch space for every
 * instance. Clear empties them and releases the reader, keywords, conditional stack, state stack
 * and region stack. The reader and state stack are not created here, so they must be assigned
 * before the methods that use them run.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
    internal abstract class TokenAnalyzerBase : IAnalyzer
    {
        /// <summary>
        /// Starts at 1, as does line.
        /// </summary>
        protected int column = 1;
        protected const string HexDigits = "0123456789ABCDEF";
        protected const string BinaryDigits = "01";
        /// <summary>
        /// Indexed by character code. An entry of '-' means the character is returned unchanged;
        /// any other entry is the mapped character. ToLowerChar and ToUpperChar fall back to
        /// culture-aware conversion for codes past the table's end.
        /// </summary>
        protected const string LowerCaseTable = "---------------------------------!\"#$%&'()*+,-./0123456789:;<=>?@abcdefghijklmnopqrstuvwxyz[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~-";
        protected const string UpperCaseTable = "---------------------------------!\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`ABCDEFGHIJKLMNOPQRSTUVWXYZ{|}~-";
        /// <summary>
        /// Static, so all analyzer instances share these buffers, and Clear on any instance empties
        /// them for all.
        /// </summary>
        protected static StringBuilder textBuffer = new StringBuilder(255);
        protected static StringBuilder identifierBuffer = new StringBuilder(255);
        protected static StringBuilder scratchBuffer = new StringBuilder(255);
        protected ICompilationUnit compilationUnit;
        protected IKeyWord keywords;
        protected IReader reader;
        protected bool isInPreprocessor;
        protected PreprocessingConditionalStack conditionalStack;
        protected IToken lastToken;
        protected RegionStack tokenBuilder;
        protected int emptyLines;
        protected int line = 1;
        /// <summary>
        /// Starts true, so the first SetLine call already counts an empty line.
        /// </summary>
        protected bool lineAdvanced = true;
        protected bool inComment;
        protected bool atLineStart;
        protected int startLine;
        protected int startColumn;
        protected Stack<StateEntry> stateStack;

        public abstract IToken Next();

        internal PreprocessingConditionalStack GetConditionalStack()
        {
            return conditionalStack;
        }

        /// <summary>
        /// A null argument leaves the current stack in place; otherwise the stored stack is what
        /// Clone returns.
        /// </summary>
        internal void SetConditionalStack(PreprocessingConditionalStack stack)
        {
            if (stack != null)
            {
                conditionalStack = stack.Clone();
            }
        }

        protected internal int GetLine()
        {
            return line;
        }

        /// <summary>
        /// emptyLines grows when lineAdvanced is still true from before. This method sets it to
        /// true and nothing here clears it, so back-to-back calls each add one empty line.
        /// </summary>
        protected internal void SetLine(int value)
        {
            line = value;
            if (this.lineAdvanced)
            {
                emptyLines++;
            }
            this.lineAdvanced = true;
        }

        public ICompilationUnit Unit
        {
            get { return compilationUnit; }
            set { this.compilationUnit = value; }
        }

        public IKeyWord Keywords
        {
            get { return keywords; }
        }

        public int LastLine
        {
            get { return line; }
        }

        public int EmptyLines
        {
            get
            {
                return this.emptyLines;
            }
        }

        /// <summary>
        /// Captures the current line, column and reader offset; -1 fills the end positions, which a
        /// point lacks. SetReaderPoint(IRegion) reads back exactly these three start values.
        /// </summary>
        public IRegion ReaderPoint
        {
            get
            {
                return RegionFactory.CreateRegion(this.line,
                                                  column,
                                                  -1, this.reader.Offset, -1, -1);
            }
        }

        public IToken LastToken
        {
            get { return this.lastToken; }
        }

        /// <summary>
        /// Always pushes a Normal entry; stateStack must already be assigned.
        /// </summary>
        public void PushState()
        {
            Stack<StateEntry> states = this.stateStack;
            StateEntry entry = new StateEntry();
            entry.state = AnalyzerState.Normal;
            states.Push(entry);
        }

        /// <summary>
        /// Stack&lt;T&gt;.Pop throws InvalidOperationException on an empty stack, so each pop must
        /// pair with an earlier push.
        /// </summary>
        public void PopState()
        {
            this.stateStack.Pop();
        }

        public void UpdateLeftEndOfRegion(IRegion region)
        {
            this.reader.UpdateLeftEndOfRegion(region, line, column);
        }

        /// <summary>
        /// Null is ignored. Only the position moves; emptyLines, lineAdvanced and lastToken keep
        /// their values.
        /// </summary>
        public void SetReaderPoint(IRegion region)
        {
            if (region != null)
            {
                this.line = region.StartLine;
                this.column = region.StartColumn;
                this.reader.Offset = region.StartOffset;
            }
        }

        public void SetReaderPoint(int line, int col, int offset)
        {
            this.line = line;
            this.column = col;
            this.reader.Offset = offset;
        }

        public int GetFileLength()
        {
            if (this.reader != null)
            {
                return this.reader.Length;
            }
            return 0;
        }

        /// <summary>
        /// Consumes white space but stops at CR, LF or any non-white character, and that last
        /// character is pushed back. With input "  x", column rises by two for the spaces, then
        /// drops by one for the pushed-back character.
        /// </summary>
        protected void SkipToEndOfLine()
        {
            char ch = this.reader.GetNext();
            while (char.IsWhiteSpace(ch) && ch != '\r' && ch != '\n')
            {
                this.column++;
                ch = this.reader.GetNext();
            }
            this.reader.UnGet();
            this.column--;
        }

        protected static bool IsWhiteSpace(char ch)
        {
            return char.IsWhiteSpace(ch);
        }

        protected static bool IsLetter(char ch)
        {
            return char.IsLetter(ch);
        }

        /// <summary>
        /// ASCII 0 to 9 are digits, and every other code up to 255 is rejected. Codes above 255
        /// count when their Unicode category is DecimalDigitNumber.
        /// </summary>
        protected static bool IsDecimalDigit(char ch)
        {
            if (ch >= '0' && ch <= '9')
            {
                return true;
            }
            if (ch > 255)
            {
                System.Globalization.UnicodeCategory category = char.GetUnicodeCategory(ch);
                return category == System.Globalization.UnicodeCategory.DecimalDigitNumber;
            }
            return false;
        }

        protected static char ToLowerChar(char ch)
        {
            if (ch < TokenAnalyzerBase.LowerCaseTable.Length)
            {
                char mapped = TokenAnalyzerBase.LowerCaseTable[ch];
                if (mapped == '-')
                {
                    return ch;
                }
                return mapped;
            }
            return char.ToLower(ch, System.Globalization.CultureInfo.CurrentCulture);
        }

        protected static char ToUpperChar(char ch)
        {
            if (ch < TokenAnalyzerBase.UpperCaseTable.Length)
            {
                char mapped = TokenAnalyzerBase.UpperCaseTable[ch];
                if (mapped == '-')
                {
                    return ch;
                }
                return mapped;
            }
            return char.ToUpper(ch, System.Globalization.CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// ch is the first character, already consumed by the caller. Further letters or semicolons
        /// are appended until the buffer holds as many characters as keyword. The buffer is then
        /// compared ordinally, ignoring case. On a match the characters stay consumed; otherwise
        /// count characters are pushed back, the first one included. For keyword "else" and input
        /// "elif", the buffer becomes "elif", the match fails and four characters are ungot.
        /// </summary>
        protected bool MatchKeyword(char ch, string keyword)
        {
            TokenAnalyzerBase.scratchBuffer.Length = 0;
            TokenAnalyzerBase.scratchBuffer.Append(ch);
            int count = 1;
            int length = keyword.Length;
            while ((IsLetter(ch = this.reader.Peek()) || ch == ';') && count < length)
            {
                TokenAnalyzerBase.scratchBuffer.Append(this.reader.GetNext());
                ++count;
            }
            if (TokenAnalyzerBase.scratchBuffer.Length > 0)
            {
                if (string.Equals(TokenAnalyzerBase.scratchBuffer.ToString(), keyword, System.StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            this.UnGetChars(count);
            return false;
        }

        protected void UnGetChars(int count)
        {
            for (int i = 0; i < count; i++)
            {
                this.reader.UnGet();
            }
        }

        protected void SkipChars(int count)
        {
            for (int i = 0; i < count; i++)
            {
                this.reader.GetNext();
            }
        }

        /// <summary>
        /// Afterwards GetFileLength returns 0, and members that use reader or stateStack need new
        /// instances assigned first.
        /// </summary>
        public void Clear()
        {
            this.compilationUnit = null;
            if (this.keywords != null)
            {
                this.keywords.Clear();
                this.keywords = null;
            }
            if (this.reader != null)
            {
                this.reader.Clear();
                this.reader = null;
            }
            if (this.conditionalStack != null)
            {
                this.conditionalStack.Clear();
                this.conditionalStack = null;
            }
            if (this.stateStack != null)
            {
                this.stateStack.Clear();
                this.stateStack = null;
            }
            if (this.tokenBuilder != null)
            {
                this.tokenBuilder.Clear();
                this.tokenBuilder = null;
            }
            this.lastToken = null;
            textBuffer.Length = 0;
            identifierBuffer.Length = 0;
            scratchBuffer.Length = 0;
        }

        #region Nested types

        internal enum AnalyzerState
        {
            Normal,
            Quoted
        }

        internal sealed class StateEntry
        {
            public AnalyzerState state;
        }
        #endregion
    }
}
