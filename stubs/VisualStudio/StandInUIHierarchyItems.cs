// Stand-in for a list of nodes of Solution Explorer's tree (EnvDTE.UIHierarchyItems, supplied by the IDE). Only the
// members the packages call.
using System;
using System.Collections;
using System.Linq;
using EnvDTE;

namespace VisualStudio.StandIn
{
    public class StandInUIHierarchyItems : UIHierarchyItems
    {
        private readonly StandInDte dte;
        private readonly object parent;
        private readonly StandInUIHierarchyItem[] items;

        internal StandInUIHierarchyItems(StandInDte dte, object parent, StandInUIHierarchyItem[] items)
        {
            this.dte = dte;
            this.parent = parent;
            this.items = items;
        }

        public int Count { get { return items.Length; } }

        /// <summary>A node by its position (from 1) or its name.</summary>
        public UIHierarchyItem Item(object index)
        {
            return index is int ? items[(int)index - 1] : items.FirstOrDefault(i => i.Name == (string)index);
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        // The interfaces' members: those above forward there, the rest are not called by the packages.
        EnvDTE.UIHierarchyItem EnvDTE.UIHierarchyItems.Item(object index) { return Item(index); }
        int EnvDTE.UIHierarchyItems.Count { get { return Count; } }
        EnvDTE.DTE EnvDTE.UIHierarchyItems.DTE { get { return dte; } }
        object EnvDTE.UIHierarchyItems.Parent { get { return parent; } }
        bool EnvDTE.UIHierarchyItems.Expanded { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        System.Collections.IEnumerator EnvDTE.UIHierarchyItems.GetEnumerator() { return GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
