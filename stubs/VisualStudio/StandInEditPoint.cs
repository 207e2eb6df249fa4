// Stand-in for Visual Studio's text points (EnvDTE.EditPoint, VirtualPoint and TextPoint, supplied by the IDE):
// a line and offset (both from 1) in a stand-in text document, reading and editing its text. Only the members the packages call.
using System;
using EnvDTE;

namespace VisualStudio.StandIn
{
    public class StandInEditPoint : EditPoint, VirtualPoint
    {
        private readonly StandInTextDocument document;

        internal StandInEditPoint(StandInTextDocument document, int line, int offset)
        {
            this.document = document;
            Set(line, offset);
        }

        public int Line { get; private set; }

        public int LineCharOffset { get; private set; }

        public TextDocument Parent { get { return document; } }

        public DTE DTE { get { return document.DTE; } }

        public int DisplayColumn { get { return LineCharOffset; } }

        public int LineLength { get { return document.Lines[Line - 1].Length; } }

        public int AbsoluteCharOffset
        {
            get
            {
                int offset = LineCharOffset;
                for (int i = 0; i < Line - 1; i++)
                {
                    offset += document.Lines[i].Length + 1;
                }
                return offset;
            }
        }

        public bool AtStartOfLine { get { return LineCharOffset == 1; } }

        public bool AtEndOfLine { get { return LineCharOffset == LineLength + 1; } }

        public bool AtStartOfDocument { get { return Line == 1 && AtStartOfLine; } }

        public bool AtEndOfDocument { get { return Line == document.Lines.Count && AtEndOfLine; } }

        internal void Set(int line, int offset)
        {
            Line = Math.Max(1, Math.Min(line, document.Lines.Count));
            LineCharOffset = Math.Max(1, Math.Min(offset, document.Lines[Line - 1].Length + 1));
        }

        public EditPoint CreateEditPoint()
        {
            return document.NewPoint(Line, LineCharOffset);
        }

        /// <summary>The stand-in has no code model: no element stands at any point.</summary>
        public CodeElement get_CodeElement(vsCMElement Scope)
        {
            return null;
        }

        public bool GreaterThan(TextPoint Point)
        {
            return Line > Point.Line || (Line == Point.Line && LineCharOffset > Point.LineCharOffset);
        }

        public bool LessThan(TextPoint Point)
        {
            return Line < Point.Line || (Line == Point.Line && LineCharOffset < Point.LineCharOffset);
        }

        public bool EqualTo(TextPoint Point)
        {
            return Line == Point.Line && LineCharOffset == Point.LineCharOffset;
        }

        public bool TryToShow(vsPaneShowHow How, object PointOrCount)
        {
            return true;
        }

        public void CharLeft(int Count)
        {
            MoveToAbsoluteOffset(AbsoluteCharOffset - Count);
        }

        public void CharRight(int Count)
        {
            MoveToAbsoluteOffset(AbsoluteCharOffset + Count);
        }

        public void LineUp(int Count)
        {
            Set(Line - Count, LineCharOffset);
        }

        public void LineDown(int Count)
        {
            Set(Line + Count, LineCharOffset);
        }

        public void StartOfLine()
        {
            Set(Line, 1);
        }

        public void EndOfLine()
        {
            Set(Line, LineLength + 1);
        }

        public void StartOfDocument()
        {
            Set(1, 1);
        }

        public void EndOfDocument()
        {
            Set(document.Lines.Count, int.MaxValue);
        }

        public void MoveToLineAndOffset(int Line, int Offset)
        {
            Set(Line, Offset);
        }

        public void MoveToPoint(TextPoint Point)
        {
            Set(Point.Line, Point.LineCharOffset);
        }

        public void MoveToAbsoluteOffset(int Offset)
        {
            int line = 1;
            while (line < document.Lines.Count && Offset > document.Lines[line - 1].Length + 1)
            {
                Offset -= document.Lines[line - 1].Length + 1;
                line++;
            }
            Set(line, Offset);
        }

        /// <summary>The text from here to a point, or over a count of characters (negative: before this point).</summary>
        public string GetText(object PointOrCount)
        {
            TextPoint end = EndOf(PointOrCount);
            return document.GetText(Line, LineCharOffset, end.Line, end.LineCharOffset);
        }

        public string GetLines(int Start, int ExclusiveEnd)
        {
            return string.Join(document.NewLineText, document.Lines.GetRange(Start - 1, ExclusiveEnd - Start).ToArray());
        }

        public void Insert(string Text)
        {
            document.Insert(this, Text);
        }

        public void Delete(object PointOrCount)
        {
            TextPoint end = EndOf(PointOrCount);
            document.Delete(Line, LineCharOffset, end.Line, end.LineCharOffset);
        }

        /// <summary>Replaces the text up to a point (or over a count); with vsEPReplaceTextAutoformat the new text is formatted as SmartFormat does.</summary>
        public void ReplaceText(object PointOrCount, string Text, int Flags)
        {
            Delete(PointOrCount);
            StandInEditPoint start = (StandInEditPoint)CreateEditPoint();
            start.Insert(Text);
            if ((Flags & (int)vsEPReplaceTextOptions.vsEPReplaceTextAutoformat) != 0)
            {
                SmartFormat(start);
            }
        }

        /// <summary>Indents the lines from this point's line to the point's (or this line, Count levels) by four blanks a level.</summary>
        public void Indent(TextPoint Point, int Count)
        {
            int last = Point == null ? Line : Point.Line;
            for (int line = Math.Min(Line, last); line <= Math.Max(Line, last); line++)
            {
                document.NewPoint(line, 1).Insert(new string(' ', 4 * Count));
            }
        }

        /// <summary>The editor's smart format, for what the packages insert: doc-comment lines (/// or ''') from this point's line
        /// to the point's take the indentation of the code line below them; in a C# file the other lines take four blanks for
        /// each brace open before them (a line starting with a closing brace one less), as the editor's smart indent gives.</summary>
        public void SmartFormat(TextPoint Point)
        {
            int first = Math.Min(Line, Point.Line), last = Math.Max(Line, Point.Line), code = last + 1;
            while (code <= document.Lines.Count && (document.Lines[code - 1].Trim().Length == 0 || IsDocComment(document.Lines[code - 1])))
            {
                code++;
            }
            string indent = code <= document.Lines.Count ? document.Lines[code - 1].Substring(0, document.Lines[code - 1].Length - document.Lines[code - 1].TrimStart().Length) : string.Empty;
            for (int line = first; line <= last; line++)
            {
                string text = document.Lines[line - 1];
                int blanks = text.Length - text.TrimStart().Length;
                string wanted = IsDocComment(text) ? indent : document.Language == "CSharp" && text.Trim().Length > 0 ? BraceIndent(line) : null;
                if (wanted != null && text.Substring(0, blanks) != wanted)
                {
                    document.Delete(line, 1, line, blanks + 1);
                    document.NewPoint(line, 1).Insert(wanted);
                }
            }
        }

        /// <summary>Four blanks for each brace left open before the line (braces in strings, characters and comments
        /// do not count), one level less for a line starting with a closing brace; null for a line inside a comment or a
        /// verbatim string, or a preprocessor line, which the editor leaves as they are.</summary>
        private string BraceIndent(int line)
        {
            int depth = 0;
            bool block = false, verbatim = false;
            for (int i = 0; i < line - 1; i++)
            {
                string text = document.Lines[i];
                for (int c = 0; c < text.Length; c++)
                {
                    char ch = text[c], next = c + 1 < text.Length ? text[c + 1] : '\0';
                    if (block) { if (ch == '*' && next == '/') { block = false; c++; } }
                    else if (verbatim) { if (ch == '"') { if (next == '"') c++; else verbatim = false; } }
                    else if (ch == '/' && next == '/') break;
                    else if (ch == '/' && next == '*') { block = true; c++; }
                    else if (ch == '@' && next == '"') { verbatim = true; c++; }
                    else if (ch == '"' || ch == '\'')
                    {
                        for (c++; c < text.Length && text[c] != ch; c++) { if (text[c] == '\\') c++; }
                    }
                    else if (ch == '{') depth++;
                    else if (ch == '}') depth--;
                }
            }
            string trimmed = document.Lines[line - 1].TrimStart();
            if (block || verbatim || trimmed.StartsWith("#", StringComparison.Ordinal))
            {
                return null;
            }
            return new string(' ', 4 * Math.Max(0, trimmed.StartsWith("}", StringComparison.Ordinal) ? depth - 1 : depth));
        }

        private static bool IsDocComment(string text)
        {
            return text.TrimStart().StartsWith("///", StringComparison.Ordinal) || text.TrimStart().StartsWith("'''", StringComparison.Ordinal);
        }

        public bool ReadOnly(object PointOrCount)
        {
            return false;
        }

        private TextPoint EndOf(object pointOrCount)
        {
            var point = pointOrCount as TextPoint;
            if (point != null)
            {
                return point;
            }
            var end = new StandInEditPoint(document, Line, LineCharOffset);
            end.MoveToAbsoluteOffset(AbsoluteCharOffset + Convert.ToInt32(pointOrCount));
            return end;
        }

        // The interfaces' members: those above forward there, the rest are not called by the packages.
        EnvDTE.DTE EnvDTE.EditPoint.DTE { get { return DTE; } }
        EnvDTE.TextDocument EnvDTE.EditPoint.Parent { get { return Parent; } }
        int EnvDTE.EditPoint.Line { get { return Line; } }
        int EnvDTE.EditPoint.LineCharOffset { get { return LineCharOffset; } }
        int EnvDTE.EditPoint.AbsoluteCharOffset { get { return AbsoluteCharOffset; } }
        int EnvDTE.EditPoint.DisplayColumn { get { return DisplayColumn; } }
        bool EnvDTE.EditPoint.AtEndOfDocument { get { return AtEndOfDocument; } }
        bool EnvDTE.EditPoint.AtStartOfDocument { get { return AtStartOfDocument; } }
        bool EnvDTE.EditPoint.AtEndOfLine { get { return AtEndOfLine; } }
        bool EnvDTE.EditPoint.AtStartOfLine { get { return AtStartOfLine; } }
        int EnvDTE.EditPoint.LineLength { get { return LineLength; } }
        bool EnvDTE.EditPoint.EqualTo(EnvDTE.TextPoint Point) { return EqualTo(Point); }
        bool EnvDTE.EditPoint.LessThan(EnvDTE.TextPoint Point) { return LessThan(Point); }
        bool EnvDTE.EditPoint.GreaterThan(EnvDTE.TextPoint Point) { return GreaterThan(Point); }
        bool EnvDTE.EditPoint.TryToShow(EnvDTE.vsPaneShowHow How, object PointOrCount) { return TryToShow(How, PointOrCount); }
        EnvDTE.CodeElement EnvDTE.EditPoint.get_CodeElement(EnvDTE.vsCMElement Scope) { return get_CodeElement(Scope); }
        EnvDTE.EditPoint EnvDTE.EditPoint.CreateEditPoint() { return CreateEditPoint(); }
        void EnvDTE.EditPoint.CharLeft(int Count) { CharLeft(Count); }
        void EnvDTE.EditPoint.CharRight(int Count) { CharRight(Count); }
        void EnvDTE.EditPoint.EndOfLine() { EndOfLine(); }
        void EnvDTE.EditPoint.StartOfLine() { StartOfLine(); }
        void EnvDTE.EditPoint.EndOfDocument() { EndOfDocument(); }
        void EnvDTE.EditPoint.StartOfDocument() { StartOfDocument(); }
        void EnvDTE.EditPoint.WordLeft(int Count) { throw new NotImplementedException(); }
        void EnvDTE.EditPoint.WordRight(int Count) { throw new NotImplementedException(); }
        void EnvDTE.EditPoint.LineUp(int Count) { LineUp(Count); }
        void EnvDTE.EditPoint.LineDown(int Count) { LineDown(Count); }
        void EnvDTE.EditPoint.MoveToPoint(EnvDTE.TextPoint Point) { MoveToPoint(Point); }
        void EnvDTE.EditPoint.MoveToLineAndOffset(int Line, int Offset) { MoveToLineAndOffset(Line, Offset); }
        void EnvDTE.EditPoint.MoveToAbsoluteOffset(int Offset) { MoveToAbsoluteOffset(Offset); }
        void EnvDTE.EditPoint.SetBookmark() { throw new NotImplementedException(); }
        void EnvDTE.EditPoint.ClearBookmark() { throw new NotImplementedException(); }
        bool EnvDTE.EditPoint.NextBookmark() { throw new NotImplementedException(); }
        bool EnvDTE.EditPoint.PreviousBookmark() { throw new NotImplementedException(); }
        void EnvDTE.EditPoint.PadToColumn(int Column) { throw new NotImplementedException(); }
        void EnvDTE.EditPoint.Insert(string Text) { Insert(Text); }
        void EnvDTE.EditPoint.InsertFromFile(string File) { throw new NotImplementedException(); }
        string EnvDTE.EditPoint.GetText(object PointOrCount) { return GetText(PointOrCount); }
        string EnvDTE.EditPoint.GetLines(int Start, int ExclusiveEnd) { return GetLines(Start, ExclusiveEnd); }
        void EnvDTE.EditPoint.Copy(object PointOrCount, bool Append) { throw new NotImplementedException(); }
        void EnvDTE.EditPoint.Cut(object PointOrCount, bool Append) { throw new NotImplementedException(); }
        void EnvDTE.EditPoint.Delete(object PointOrCount) { Delete(PointOrCount); }
        void EnvDTE.EditPoint.Paste() { throw new NotImplementedException(); }
        bool EnvDTE.EditPoint.ReadOnly(object PointOrCount) { return ReadOnly(PointOrCount); }
        bool EnvDTE.EditPoint.FindPattern(string Pattern, int vsFindOptionsValue, ref EnvDTE.EditPoint EndPoint, ref EnvDTE.TextRanges Tags) { throw new NotImplementedException(); }
        bool EnvDTE.EditPoint.ReplacePattern(EnvDTE.TextPoint Point, string Pattern, string Replace, int vsFindOptionsValue, ref EnvDTE.TextRanges Tags) { throw new NotImplementedException(); }
        void EnvDTE.EditPoint.Indent(EnvDTE.TextPoint Point, int Count) { Indent(Point, Count); }
        void EnvDTE.EditPoint.Unindent(EnvDTE.TextPoint Point, int Count) { throw new NotImplementedException(); }
        void EnvDTE.EditPoint.SmartFormat(EnvDTE.TextPoint Point) { SmartFormat(Point); }
        void EnvDTE.EditPoint.OutlineSection(object PointOrCount) { throw new NotImplementedException(); }
        void EnvDTE.EditPoint.ReplaceText(object PointOrCount, string Text, int Flags) { ReplaceText(PointOrCount, Text, Flags); }
        void EnvDTE.EditPoint.ChangeCase(object PointOrCount, EnvDTE.vsCaseOptions How) { throw new NotImplementedException(); }
        void EnvDTE.EditPoint.DeleteWhitespace(EnvDTE.vsWhitespaceOptions Direction) { throw new NotImplementedException(); }
        EnvDTE.DTE EnvDTE.TextPoint.DTE { get { return DTE; } }
        EnvDTE.TextDocument EnvDTE.TextPoint.Parent { get { return Parent; } }
        int EnvDTE.TextPoint.Line { get { return Line; } }
        int EnvDTE.TextPoint.LineCharOffset { get { return LineCharOffset; } }
        int EnvDTE.TextPoint.AbsoluteCharOffset { get { return AbsoluteCharOffset; } }
        int EnvDTE.TextPoint.DisplayColumn { get { return DisplayColumn; } }
        bool EnvDTE.TextPoint.AtEndOfDocument { get { return AtEndOfDocument; } }
        bool EnvDTE.TextPoint.AtStartOfDocument { get { return AtStartOfDocument; } }
        bool EnvDTE.TextPoint.AtEndOfLine { get { return AtEndOfLine; } }
        bool EnvDTE.TextPoint.AtStartOfLine { get { return AtStartOfLine; } }
        int EnvDTE.TextPoint.LineLength { get { return LineLength; } }
        bool EnvDTE.TextPoint.EqualTo(EnvDTE.TextPoint Point) { return EqualTo(Point); }
        bool EnvDTE.TextPoint.LessThan(EnvDTE.TextPoint Point) { return LessThan(Point); }
        bool EnvDTE.TextPoint.GreaterThan(EnvDTE.TextPoint Point) { return GreaterThan(Point); }
        bool EnvDTE.TextPoint.TryToShow(EnvDTE.vsPaneShowHow How, object PointOrCount) { return TryToShow(How, PointOrCount); }
        EnvDTE.CodeElement EnvDTE.TextPoint.get_CodeElement(EnvDTE.vsCMElement Scope) { return get_CodeElement(Scope); }
        EnvDTE.EditPoint EnvDTE.TextPoint.CreateEditPoint() { return CreateEditPoint(); }
        EnvDTE.DTE EnvDTE.VirtualPoint.DTE { get { return DTE; } }
        EnvDTE.TextDocument EnvDTE.VirtualPoint.Parent { get { return Parent; } }
        int EnvDTE.VirtualPoint.Line { get { return Line; } }
        int EnvDTE.VirtualPoint.LineCharOffset { get { return LineCharOffset; } }
        int EnvDTE.VirtualPoint.AbsoluteCharOffset { get { return AbsoluteCharOffset; } }
        int EnvDTE.VirtualPoint.DisplayColumn { get { return DisplayColumn; } }
        bool EnvDTE.VirtualPoint.AtEndOfDocument { get { return AtEndOfDocument; } }
        bool EnvDTE.VirtualPoint.AtStartOfDocument { get { return AtStartOfDocument; } }
        bool EnvDTE.VirtualPoint.AtEndOfLine { get { return AtEndOfLine; } }
        bool EnvDTE.VirtualPoint.AtStartOfLine { get { return AtStartOfLine; } }
        int EnvDTE.VirtualPoint.LineLength { get { return LineLength; } }
        bool EnvDTE.VirtualPoint.EqualTo(EnvDTE.TextPoint Point) { return EqualTo(Point); }
        bool EnvDTE.VirtualPoint.LessThan(EnvDTE.TextPoint Point) { return LessThan(Point); }
        bool EnvDTE.VirtualPoint.GreaterThan(EnvDTE.TextPoint Point) { return GreaterThan(Point); }
        bool EnvDTE.VirtualPoint.TryToShow(EnvDTE.vsPaneShowHow How, object PointOrCount) { return TryToShow(How, PointOrCount); }
        EnvDTE.CodeElement EnvDTE.VirtualPoint.get_CodeElement(EnvDTE.vsCMElement Scope) { return get_CodeElement(Scope); }
        EnvDTE.EditPoint EnvDTE.VirtualPoint.CreateEditPoint() { return CreateEditPoint(); }
        int EnvDTE.VirtualPoint.VirtualCharOffset { get { throw new NotImplementedException(); } }
        int EnvDTE.VirtualPoint.VirtualDisplayColumn { get { throw new NotImplementedException(); } }
    }
}
