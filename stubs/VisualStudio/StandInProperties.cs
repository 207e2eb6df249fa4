// Stand-in for a Visual Studio property collection (EnvDTE.Properties and EnvDTE.Property, supplied by the IDE): an
// object's named values as the IDE reports them (a solution's Name, a project item's FullPath), read only, or an options
// page's or a project's values, which can be set. Only the members the packages call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EnvDTE;

namespace VisualStudio.StandIn
{
    public class StandInProperties : Properties
    {
        private readonly DTE dte;
        private readonly object parent;
        private readonly List<StandInProperty> items = new List<StandInProperty>();

        internal StandInProperties(DTE dte, object parent, IDictionary<string, object> values, bool settable = false)
        {
            Settable = settable;
            this.dte = dte;
            this.parent = parent;
            foreach (KeyValuePair<string, object> value in values)
            {
                items.Add(new StandInProperty(this, value.Key, value.Value));
            }
        }

        public DTE DTE { get { return dte; } }

        /// <summary>Whether the values can be set (an options page's, a project's).</summary>
        public bool Settable { get; private set; }

        public object Parent { get { return parent; } }

        public int Count { get { return items.Count; } }

        /// <summary>A property by its position (from 1) or its name; an unknown name is an invalid argument, as in the IDE.</summary>
        public Property Item(object index)
        {
            StandInProperty property = index is int ? items[(int)index - 1] : items.FirstOrDefault(p => string.Equals(p.Name, (string)index, StringComparison.OrdinalIgnoreCase));
            if (property == null)
            {
                throw new ArgumentException("No property " + index, "index");
            }
            return property;
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        // The interfaces' members: those above forward there, the rest are not called by the packages.
        EnvDTE.Property EnvDTE.Properties.Item(object index) { return Item(index); }
        object EnvDTE.Properties.Application { get { return dte; } }
        object EnvDTE.Properties.Parent { get { return Parent; } }
        int EnvDTE.Properties.Count { get { return Count; } }
        EnvDTE.DTE EnvDTE.Properties.DTE { get { return DTE; } }
        System.Collections.IEnumerator EnvDTE.Properties.GetEnumerator() { return GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
