// Stand-in for Visual Studio's status bar (EnvDTE.StatusBar, supplied by the IDE): keeps the text shown; animation
// shows nothing, progress shows its label. Only the members the packages call; the rest throw.
using System;
using EnvDTE;

namespace VisualStudio.StandIn
{
    public class StandInStatusBar : StatusBar
    {
        /// <summary>The text the status bar shows.</summary>
        public string Text { get; set; }

        void StatusBar.Clear() { Text = string.Empty; }
        void StatusBar.Animate(bool On, object AnimationType) { }
        void StatusBar.Progress(bool InProgress, string Label, int AmountCompleted, int Total) { Text = InProgress ? Label : string.Empty; }
        void StatusBar.SetXYWidthHeight(int X, int Y, int Width, int Height) { throw new NotSupportedException(); }
        void StatusBar.SetLineColumnCharacter(int Line, int Column, int Character) { throw new NotSupportedException(); }
        void StatusBar.Highlight(bool Highlight) { throw new NotSupportedException(); }
        bool StatusBar.ShowTextUpdates(bool TextUpdates) { throw new NotSupportedException(); }
        DTE StatusBar.DTE { get { throw new NotSupportedException(); } }
        DTE StatusBar.Parent { get { throw new NotSupportedException(); } }
        string StatusBar.Text { get { return Text; } set { Text = value; } }
    }
}
