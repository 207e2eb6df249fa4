// Stand-in for Visual Studio's editor selection (EnvDTE.TextSelection, supplied by the IDE): an anchor and an
// active point in a stand-in text document; the caret is the active point. Only the members the packages call.
using System;
using EnvDTE;

namespace VisualStudio.StandIn
{
    public class StandInTextSelection : TextSelection
    {
        private readonly StandInTextDocument document;
        private readonly StandInEditPoint anchor;
        private readonly StandInEditPoint active;

        internal StandInTextSelection(StandInTextDocument document)
        {
            this.document = document;
            anchor = document.NewPoint(1, 1);
            active = document.NewPoint(1, 1);
        }

        public TextDocument Parent { get { return document; } }

        public DTE DTE { get { return document.DTE; } }

        public VirtualPoint ActivePoint { get { return active; } }

        public VirtualPoint AnchorPoint { get { return anchor; } }

        public VirtualPoint TopPoint { get { return active.LessThan(anchor) ? active : anchor; } }

        public VirtualPoint BottomPoint { get { return active.LessThan(anchor) ? anchor : active; } }

        public bool IsEmpty { get { return active.EqualTo(anchor); } }

        public int CurrentLine { get { return active.Line; } }

        public int CurrentColumn { get { return active.LineCharOffset; } }

        public string Text
        {
            get { return document.GetText(anchor.Line, anchor.LineCharOffset, active.Line, active.LineCharOffset); }
            set { Insert(value, (int)vsInsertFlags.vsInsertFlagsContainNewText); }
        }

        /// <summary>Replaces the selected text; the caret ends after the new text unless it is to stay selected.</summary>
        public void Insert(string Text, int Flags)
        {
            StandInEditPoint top = (StandInEditPoint)TopPoint;
            document.Delete(anchor.Line, anchor.LineCharOffset, active.Line, active.LineCharOffset);
            var start = (StandInEditPoint)top.CreateEditPoint();
            var end = (StandInEditPoint)top.CreateEditPoint();
            end.Insert(Text);
            bool keep = (Flags & (int)vsInsertFlags.vsInsertFlagsContainNewText) != 0;
            anchor.MoveToPoint(keep ? start : end);
            active.MoveToPoint(end);
        }

        public void NewLine(int Count)
        {
            for (int i = 0; i < Count; i++)
            {
                Insert(document.NewLineText, (int)vsInsertFlags.vsInsertFlagsCollapseToEnd);
            }
        }

        public void Delete(int Count)
        {
            if (IsEmpty)
            {
                active.Delete(Count);
            }
            else
            {
                Insert(string.Empty, (int)vsInsertFlags.vsInsertFlagsCollapseToEnd);
            }
        }

        public void MoveToLineAndOffset(int Line, int Offset, bool Extend)
        {
            active.MoveToLineAndOffset(Line, Offset);
            Follow(Extend);
        }

        public void MoveToPoint(TextPoint Point, bool Extend)
        {
            active.MoveToPoint(Point);
            Follow(Extend);
        }

        public void MoveToAbsoluteOffset(int Offset, bool Extend)
        {
            active.MoveToAbsoluteOffset(Offset);
            Follow(Extend);
        }

        public void GotoLine(int Line, bool Select)
        {
            active.MoveToLineAndOffset(Line, 1);
            Follow(false);
            if (Select)
            {
                active.LineDown(1);
            }
        }

        public void StartOfLine(vsStartOfLineOptions Where, bool Extend)
        {
            active.StartOfLine();
            if (Where == vsStartOfLineOptions.vsStartOfLineOptionsFirstText)
            {
                string line = document.Lines[active.Line - 1];
                active.MoveToLineAndOffset(active.Line, line.Length - line.TrimStart().Length + 1);
            }
            Follow(Extend);
        }

        public void EndOfLine(bool Extend)
        {
            active.EndOfLine();
            Follow(Extend);
        }

        public void LineUp(bool Extend, int Count)
        {
            active.LineUp(Count);
            Follow(Extend);
        }

        public void LineDown(bool Extend, int Count)
        {
            active.LineDown(Count);
            Follow(Extend);
        }

        public void CharLeft(bool Extend, int Count)
        {
            active.CharLeft(Count);
            Follow(Extend);
        }

        public void CharRight(bool Extend, int Count)
        {
            active.CharRight(Count);
            Follow(Extend);
        }

        public void StartOfDocument(bool Extend)
        {
            active.StartOfDocument();
            Follow(Extend);
        }

        public void EndOfDocument(bool Extend)
        {
            active.EndOfDocument();
            Follow(Extend);
        }

        public void SelectLine()
        {
            anchor.MoveToLineAndOffset(active.Line, 1);
            active.LineDown(1);
            active.StartOfLine();
        }

        public void SelectAll()
        {
            anchor.StartOfDocument();
            active.EndOfDocument();
        }

        public void Collapse()
        {
            anchor.MoveToPoint(active);
        }

        public void Cancel()
        {
            Collapse();
        }

        /// <summary>Indents the selected lines by four blanks a level.</summary>
        public void Indent(int Count)
        {
            ((StandInEditPoint)TopPoint).Indent(BottomPoint, Count);
        }

        public void SmartFormat()
        {
        }

        private void Follow(bool extend)
        {
            if (!extend)
            {
                anchor.MoveToPoint(active);
            }
        }

        // The interfaces' members: those above forward there, the rest are not called by the packages.
        EnvDTE.DTE EnvDTE.TextSelection.DTE { get { return DTE; } }
        EnvDTE.TextDocument EnvDTE.TextSelection.Parent { get { return Parent; } }
        EnvDTE.VirtualPoint EnvDTE.TextSelection.AnchorPoint { get { return AnchorPoint; } }
        EnvDTE.VirtualPoint EnvDTE.TextSelection.ActivePoint { get { return ActivePoint; } }
        int EnvDTE.TextSelection.AnchorColumn { get { throw new NotImplementedException(); } }
        int EnvDTE.TextSelection.BottomLine { get { throw new NotImplementedException(); } }
        EnvDTE.VirtualPoint EnvDTE.TextSelection.BottomPoint { get { return BottomPoint; } }
        int EnvDTE.TextSelection.CurrentColumn { get { return CurrentColumn; } }
        int EnvDTE.TextSelection.CurrentLine { get { return CurrentLine; } }
        bool EnvDTE.TextSelection.IsEmpty { get { return IsEmpty; } }
        bool EnvDTE.TextSelection.IsActiveEndGreater { get { throw new NotImplementedException(); } }
        string EnvDTE.TextSelection.Text { get { return Text; } set { throw new NotImplementedException(); } }
        int EnvDTE.TextSelection.TopLine { get { return TopPoint.Line; } }
        EnvDTE.VirtualPoint EnvDTE.TextSelection.TopPoint { get { return TopPoint; } }
        void EnvDTE.TextSelection.ChangeCase(EnvDTE.vsCaseOptions How) { throw new NotImplementedException(); }
        void EnvDTE.TextSelection.CharLeft(bool Extend, int Count) { CharLeft(Extend, Count); }
        void EnvDTE.TextSelection.CharRight(bool Extend, int Count) { CharRight(Extend, Count); }
        void EnvDTE.TextSelection.ClearBookmark() { throw new NotImplementedException(); }
        void EnvDTE.TextSelection.Collapse() { Collapse(); }
        void EnvDTE.TextSelection.OutlineSection() { throw new NotImplementedException(); }
        void EnvDTE.TextSelection.Copy() { throw new NotImplementedException(); }
        void EnvDTE.TextSelection.Cut() { throw new NotImplementedException(); }
        void EnvDTE.TextSelection.Paste() { throw new NotImplementedException(); }
        void EnvDTE.TextSelection.Delete(int Count) { Delete(Count); }
        void EnvDTE.TextSelection.DeleteLeft(int Count) { throw new NotImplementedException(); }
        void EnvDTE.TextSelection.DeleteWhitespace(EnvDTE.vsWhitespaceOptions Direction) { throw new NotImplementedException(); }
        void EnvDTE.TextSelection.EndOfLine(bool Extend) { EndOfLine(Extend); }
        void EnvDTE.TextSelection.StartOfLine(EnvDTE.vsStartOfLineOptions Where, bool Extend) { StartOfLine(Where, Extend); }
        void EnvDTE.TextSelection.EndOfDocument(bool Extend) { EndOfDocument(Extend); }
        void EnvDTE.TextSelection.StartOfDocument(bool Extend) { StartOfDocument(Extend); }
        bool EnvDTE.TextSelection.FindPattern(string Pattern, int vsFindOptionsValue, ref EnvDTE.TextRanges Tags) { throw new NotImplementedException(); }
        bool EnvDTE.TextSelection.ReplacePattern(string Pattern, string Replace, int vsFindOptionsValue, ref EnvDTE.TextRanges Tags) { throw new NotImplementedException(); }
        bool EnvDTE.TextSelection.FindText(string Pattern, int vsFindOptionsValue) { throw new NotImplementedException(); }
        bool EnvDTE.TextSelection.ReplaceText(string Pattern, string Replace, int vsFindOptionsValue) { throw new NotImplementedException(); }
        void EnvDTE.TextSelection.GotoLine(int Line, bool Select) { GotoLine(Line, Select); }
        void EnvDTE.TextSelection.Indent(int Count) { Indent(Count); }
        void EnvDTE.TextSelection.Unindent(int Count) { throw new NotImplementedException(); }
        void EnvDTE.TextSelection.Insert(string Text, int vsInsertFlagsCollapseToEndValue) { Insert(Text, vsInsertFlagsCollapseToEndValue); }
        void EnvDTE.TextSelection.InsertFromFile(string File) { throw new NotImplementedException(); }
        void EnvDTE.TextSelection.LineDown(bool Extend, int Count) { LineDown(Extend, Count); }
        void EnvDTE.TextSelection.LineUp(bool Extend, int Count) { LineUp(Extend, Count); }
        void EnvDTE.TextSelection.MoveToPoint(EnvDTE.TextPoint Point, bool Extend) { MoveToPoint(Point, Extend); }
        void EnvDTE.TextSelection.MoveToLineAndOffset(int Line, int Offset, bool Extend) { MoveToLineAndOffset(Line, Offset, Extend); }
        void EnvDTE.TextSelection.MoveToAbsoluteOffset(int Offset, bool Extend) { MoveToAbsoluteOffset(Offset, Extend); }
        void EnvDTE.TextSelection.NewLine(int Count) { NewLine(Count); }
        void EnvDTE.TextSelection.SetBookmark() { throw new NotImplementedException(); }
        bool EnvDTE.TextSelection.NextBookmark() { throw new NotImplementedException(); }
        bool EnvDTE.TextSelection.PreviousBookmark() { throw new NotImplementedException(); }
        void EnvDTE.TextSelection.PadToColumn(int Column) { throw new NotImplementedException(); }
        void EnvDTE.TextSelection.SmartFormat() { SmartFormat(); }
        void EnvDTE.TextSelection.SelectAll() { SelectAll(); }
        void EnvDTE.TextSelection.SelectLine() { SelectLine(); }
        void EnvDTE.TextSelection.SwapAnchor() { throw new NotImplementedException(); }
        void EnvDTE.TextSelection.Tabify() { throw new NotImplementedException(); }
        void EnvDTE.TextSelection.Untabify() { throw new NotImplementedException(); }
        void EnvDTE.TextSelection.WordLeft(bool Extend, int Count) { throw new NotImplementedException(); }
        void EnvDTE.TextSelection.WordRight(bool Extend, int Count) { throw new NotImplementedException(); }
        EnvDTE.TextPane EnvDTE.TextSelection.TextPane { get { throw new NotImplementedException(); } }
        EnvDTE.vsSelectionMode EnvDTE.TextSelection.Mode { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        EnvDTE.TextRanges EnvDTE.TextSelection.TextRanges { get { throw new NotImplementedException(); } }
        void EnvDTE.TextSelection.Backspace(int Count) { throw new NotImplementedException(); }
        void EnvDTE.TextSelection.Cancel() { Cancel(); }
        void EnvDTE.TextSelection.DestructiveInsert(string Text) { throw new NotImplementedException(); }
        void EnvDTE.TextSelection.MoveTo(int Line, int Column, bool Extend) { throw new NotImplementedException(); }
        void EnvDTE.TextSelection.MoveToDisplayColumn(int Line, int Column, bool Extend) { throw new NotImplementedException(); }
        void EnvDTE.TextSelection.PageUp(bool Extend, int Count) { throw new NotImplementedException(); }
        void EnvDTE.TextSelection.PageDown(bool Extend, int Count) { throw new NotImplementedException(); }
    }
}
