// Stand-in for Visual Studio's text document (EnvDTE.TextDocument, supplied by the IDE): the text of one file
// held as lines, edited through its points and selection and saved back to the file. Only the members the packages call.
using System;
using System.Collections.Generic;
using System.IO;
using EnvDTE;

namespace VisualStudio.StandIn
{
    public class StandInTextDocument : TextDocument
    {
        internal readonly List<string> Lines = new List<string>();
        internal readonly string NewLineText;
        private readonly List<StandInEditPoint> points = new List<StandInEditPoint>();
        private StandInTextSelection selection;

        public StandInTextDocument(StandInDocument parent, string text)
        {
            Parent = parent;
            NewLineText = text.Contains("\r\n") ? "\r\n" : "\n";
            Lines.AddRange(text.Replace("\r\n", "\n").Split('\n'));
        }

        public Document Parent { get; private set; }

        public DTE DTE { get { return Parent.DTE; } }

        public string Language { get { return Parent.Language; } }

        public TextSelection Selection
        {
            get { return selection ?? (selection = new StandInTextSelection(this)); }
        }

        public TextPoint StartPoint { get { return NewPoint(1, 1); } }

        public TextPoint EndPoint { get { return NewPoint(Lines.Count, Lines[Lines.Count - 1].Length + 1); } }

        public EditPoint CreateEditPoint(TextPoint TextPoint)
        {
            return TextPoint == null ? NewPoint(1, 1) : NewPoint(TextPoint.Line, TextPoint.LineCharOffset);
        }

        public string Text { get { return string.Join(NewLineText, Lines.ToArray()); } }

        /// <summary>A point that follows the edits made before it, as the IDE's points do.</summary>
        internal StandInEditPoint NewPoint(int line, int offset)
        {
            var point = new StandInEditPoint(this, line, offset);
            points.Add(point);
            return point;
        }

        internal string GetText(int line1, int offset1, int line2, int offset2)
        {
            if (line2 < line1 || (line2 == line1 && offset2 < offset1))
            {
                return GetText(line2, offset2, line1, offset1);
            }
            if (line1 == line2)
            {
                return Lines[line1 - 1].Substring(offset1 - 1, offset2 - offset1);
            }
            var parts = new List<string> { Lines[line1 - 1].Substring(offset1 - 1) };
            for (int i = line1; i < line2 - 1; i++)
            {
                parts.Add(Lines[i]);
            }
            parts.Add(Lines[line2 - 1].Substring(0, offset2 - 1));
            return string.Join(NewLineText, parts.ToArray());
        }

        /// <summary>Inserts text at a position; points after it move with the text, the inserting point to its end.</summary>
        internal void Insert(StandInEditPoint at, string text)
        {
            int line = at.Line, offset = at.LineCharOffset;
            Parent.Saved = false; // an edit leaves the document unsaved until the IDE saves it
            string[] parts = text.Replace("\r\n", "\n").Split('\n');
            string current = Lines[line - 1];
            string after = current.Substring(offset - 1);
            Lines[line - 1] = current.Substring(0, offset - 1) + parts[0];
            for (int i = 1; i < parts.Length; i++)
            {
                Lines.Insert(line - 1 + i, parts[i]);
            }
            int endLine = line + parts.Length - 1;
            int endOffset = Lines[endLine - 1].Length + 1;
            Lines[endLine - 1] += after;
            foreach (StandInEditPoint point in points)
            {
                if (point == at || (point.Line == line && point.LineCharOffset > offset))
                {
                    point.Set(endLine, endOffset + (point == at ? 0 : point.LineCharOffset - offset));
                }
                else if (point.Line > line)
                {
                    point.Set(point.Line + parts.Length - 1, point.LineCharOffset);
                }
            }
        }

        /// <summary>Deletes the text between two positions; points inside close up to its start.</summary>
        internal void Delete(int line1, int offset1, int line2, int offset2)
        {
            if (line2 < line1 || (line2 == line1 && offset2 < offset1))
            {
                Delete(line2, offset2, line1, offset1);
                return;
            }
            Parent.Saved = false;
            Lines[line1 - 1] = Lines[line1 - 1].Substring(0, offset1 - 1) + Lines[line2 - 1].Substring(offset2 - 1);
            Lines.RemoveRange(line1, line2 - line1);
            foreach (StandInEditPoint point in points)
            {
                if (point.Line > line2)
                {
                    point.Set(point.Line - (line2 - line1), point.LineCharOffset);
                }
                else if (point.Line == line2 && point.LineCharOffset >= offset2)
                {
                    point.Set(line1, offset1 + point.LineCharOffset - offset2);
                }
                else if (point.Line > line1 || (point.Line == line1 && point.LineCharOffset > offset1))
                {
                    point.Set(line1, offset1);
                }
            }
        }

        internal void Save(string path)
        {
            File.WriteAllText(path, Text);
        }

        // The interfaces' members: those above forward there, the rest are not called by the packages.
        EnvDTE.DTE EnvDTE.TextDocument.DTE { get { return DTE; } }
        EnvDTE.Document EnvDTE.TextDocument.Parent { get { return Parent; } }
        EnvDTE.TextSelection EnvDTE.TextDocument.Selection { get { return Selection; } }
        void EnvDTE.TextDocument.ClearBookmarks() { throw new NotImplementedException(); }
        bool EnvDTE.TextDocument.MarkText(string Pattern, int vsFindOptionsValue) { throw new NotImplementedException(); }
        bool EnvDTE.TextDocument.ReplacePattern(string Pattern, string Replace, int vsFindOptionsValue, ref EnvDTE.TextRanges Tags) { throw new NotImplementedException(); }
        EnvDTE.EditPoint EnvDTE.TextDocument.CreateEditPoint(EnvDTE.TextPoint TextPoint) { return CreateEditPoint(TextPoint); }
        EnvDTE.TextPoint EnvDTE.TextDocument.StartPoint { get { return StartPoint; } }
        EnvDTE.TextPoint EnvDTE.TextDocument.EndPoint { get { return EndPoint; } }
        string EnvDTE.TextDocument.Language { get { return Language; } set { throw new NotImplementedException(); } }
        string EnvDTE.TextDocument.Type { get { throw new NotImplementedException(); } }
        int EnvDTE.TextDocument.IndentSize { get { throw new NotImplementedException(); } }
        int EnvDTE.TextDocument.TabSize { get { throw new NotImplementedException(); } }
        bool EnvDTE.TextDocument.ReplaceText(string FindText, string ReplaceText, int vsFindOptionsValue) { throw new NotImplementedException(); }
        void EnvDTE.TextDocument.PrintOut() { throw new NotImplementedException(); }
    }
}
