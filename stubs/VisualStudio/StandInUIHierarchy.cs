// Stand-in for Solution Explorer's tree (EnvDTE.UIHierarchy, supplied by the IDE): its one top node, the solution,
// and the items the user has selected in it (Select: the solution, projects or project items). Only the members the
// packages call.
using System;
using System.Linq;
using EnvDTE;

namespace VisualStudio.StandIn
{
    public class StandInUIHierarchy : UIHierarchy
    {
        private readonly StandInDte dte;
        private StandInUIHierarchyItem[] selected = new StandInUIHierarchyItem[0];

        internal StandInUIHierarchy(StandInDte dte)
        {
            this.dte = dte;
        }

        public DTE DTE { get { return dte; } }

        /// <summary>The top nodes: the solution.</summary>
        public UIHierarchyItems UIHierarchyItems
        {
            get { return new StandInUIHierarchyItems(dte, this, new[] { new StandInUIHierarchyItem(dte, dte.Solution) }); }
        }

        /// <summary>The selected nodes, as the IDE hands them: an array of UIHierarchyItem.</summary>
        public object SelectedItems
        {
            get { return selected.Cast<object>().ToArray(); }
        }

        /// <summary>The user selects these nodes (the solution, projects or project items) in Solution Explorer.</summary>
        public void Select(params object[] objects)
        {
            selected = objects.Select(o => new StandInUIHierarchyItem(dte, o)).ToArray();
        }

        // The interfaces' members: those above forward there, the rest are not called by the packages.
        EnvDTE.UIHierarchyItems EnvDTE.UIHierarchy.UIHierarchyItems { get { return UIHierarchyItems; } }
        object EnvDTE.UIHierarchy.SelectedItems { get { return SelectedItems; } }
        EnvDTE.DTE EnvDTE.UIHierarchy.DTE { get { return DTE; } }
        EnvDTE.Window EnvDTE.UIHierarchy.Parent { get { throw new NotImplementedException(); } }
        void EnvDTE.UIHierarchy.DoDefaultAction() { throw new NotImplementedException(); }
        EnvDTE.UIHierarchyItem EnvDTE.UIHierarchy.GetItem(string Names) { throw new NotImplementedException(); }
        void EnvDTE.UIHierarchy.SelectDown(EnvDTE.vsUISelectionType How, int Count) { throw new NotImplementedException(); }
        void EnvDTE.UIHierarchy.SelectUp(EnvDTE.vsUISelectionType How, int Count) { throw new NotImplementedException(); }
    }
}
