// Stand-in for Visual Studio's undo context (EnvDTE.UndoContext, supplied by the IDE): records whether an undo
// step is open, its name and whether it was aborted; the stand-in keeps no undo history. Only the members the packages call.
using System;
using EnvDTE;

namespace VisualStudio.StandIn
{
    public class StandInUndoContext : UndoContext
    {
        public bool IsOpen { get; private set; }

        /// <summary>The name of the last undo step opened.</summary>
        public string StepName { get; private set; }

        /// <summary>Whether the last undo step opened was aborted.</summary>
        public bool IsAborted { get; private set; }

        public void Open(string Name, bool Strict)
        {
            if (IsOpen)
            {
                throw new InvalidOperationException("An undo context is already open.");
            }
            IsOpen = true;
            IsAborted = false;
            StepName = Name;
        }

        public void Close()
        {
            IsOpen = false;
        }

        public void SetAborted()
        {
            IsOpen = false;
            IsAborted = true;
        }

        // The interfaces' members: those above forward there, the rest are not called by the packages.
        EnvDTE.DTE EnvDTE.UndoContext.DTE { get { throw new NotImplementedException(); } }
        EnvDTE.DTE EnvDTE.UndoContext.Parent { get { throw new NotImplementedException(); } }
        void EnvDTE.UndoContext.Open(string Name, bool Strict) { Open(Name, Strict); }
        void EnvDTE.UndoContext.Close() { Close(); }
        void EnvDTE.UndoContext.SetAborted() { SetAborted(); }
        bool EnvDTE.UndoContext.IsStrict { get { throw new NotImplementedException(); } }
        bool EnvDTE.UndoContext.IsAborted { get { return IsAborted; } }
        bool EnvDTE.UndoContext.IsOpen { get { return IsOpen; } }
    }
}
