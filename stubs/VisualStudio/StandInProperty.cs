// Stand-in for one Visual Studio property (EnvDTE.Property, supplied by the IDE): a name and the value the IDE reports
// for it, read only except on an options page or a project. Only the members the packages call.
using System;
using EnvDTE;

namespace VisualStudio.StandIn
{
    public class StandInProperty : Property
    {
        private readonly StandInProperties collection;
        private object value;

        internal StandInProperty(StandInProperties collection, string name, object value)
        {
            this.collection = collection;
            Name = name;
            this.value = value;
        }

        public string Name { get; private set; }

        /// <summary>The value; an options page's or a project's can be set, as in the IDE.</summary>
        public object Value
        {
            get { return value; }
            set
            {
                if (!collection.Settable)
                {
                    throw new NotImplementedException();
                }
                this.value = value;
            }
        }

        public Properties Collection { get { return collection; } }

        // The interfaces' members: those above forward there, the rest are not called by the packages.
        object EnvDTE.Property.Value { get { return Value; } set { Value = value; } }
        object EnvDTE.Property.get_IndexedValue(object Index1, object Index2, object Index3, object Index4) { throw new NotImplementedException(); }
        void EnvDTE.Property.set_IndexedValue(object Index1, object Index2, object Index3, object Index4, object Val) { throw new NotImplementedException(); }
        short EnvDTE.Property.NumIndices { get { throw new NotImplementedException(); } }
        object EnvDTE.Property.Application { get { return collection.DTE; } }
        EnvDTE.Properties EnvDTE.Property.Parent { get { return collection; } }
        string EnvDTE.Property.Name { get { return Name; } }
        EnvDTE.Properties EnvDTE.Property.Collection { get { return collection; } }
        object EnvDTE.Property.Object { get { return Value; } set { throw new NotImplementedException(); } }
        EnvDTE.DTE EnvDTE.Property.DTE { get { return collection.DTE; } }
        void EnvDTE.Property.let_Value(object lppvReturn) { throw new NotImplementedException(); }
    }
}
