// Stand-in for Visual Studio's window list (EnvDTE.Windows, supplied by the IDE): the main window, Solution Explorer
// and the open documents' windows. Only the members the packages call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EnvDTE;

namespace VisualStudio.StandIn
{
    public class StandInWindows : Windows
    {
        private readonly StandInDte dte;
        private readonly List<Window> items;

        internal StandInWindows(StandInDte dte, IEnumerable<Window> windows)
        {
            this.dte = dte;
            items = windows.ToList();
        }

        public DTE DTE { get { return dte; } }

        public int Count { get { return items.Count; } }

        /// <summary>A window by its position (from 1), its object kind (a tool window's GUID) or its caption; none is an invalid argument, as in the IDE.</summary>
        public Window Item(object index)
        {
            Window window = index is int ? items[(int)index - 1] : items.FirstOrDefault(w => string.Equals(w.ObjectKind, (string)index, StringComparison.OrdinalIgnoreCase) || w.Caption == (string)index);
            if (window == null)
            {
                throw new ArgumentException("No window " + index, "index");
            }
            return window;
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        // The interfaces' members: those above forward there, the rest are not called by the packages.
        EnvDTE.Window EnvDTE.Windows.Item(object index) { return Item(index); }
        int EnvDTE.Windows.Count { get { return Count; } }
        EnvDTE.DTE EnvDTE.Windows.DTE { get { return DTE; } }
        EnvDTE.DTE EnvDTE.Windows.Parent { get { return DTE; } }
        System.Collections.IEnumerator EnvDTE.Windows.GetEnumerator() { return GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
        EnvDTE.Window EnvDTE.Windows.CreateLinkedWindowFrame(EnvDTE.Window Window1, EnvDTE.Window Window2, EnvDTE.vsLinkedWindowType Link) { throw new NotImplementedException(); }
        EnvDTE.Window EnvDTE.Windows.CreateToolWindow(EnvDTE.AddIn AddInInst, string ProgID, string Caption, string GuidPosition, ref object DocObj) { throw new NotImplementedException(); }
    }
}
