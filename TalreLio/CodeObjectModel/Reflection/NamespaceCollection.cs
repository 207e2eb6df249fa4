using System.Collections.Generic;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// The inner namespaces of a namespace.
    /// </summary>
    public sealed class NamespaceCollection
    {
        private readonly List<INamespace> items = new List<INamespace>();

        public int Count
        {
            get { return items.Count; }
        }

        public INamespace this[int index]
        {
            get { return items[index]; }
        }

        /// <summary>
        /// Null values are ignored.
        /// </summary>
        public void Add(INamespace value)
        {
            if (value != null)
            {
                items.Add(value);
            }
        }

        public void Remove(INamespace value)
        {
            items.Remove(value);
        }

        public bool Contains(INamespace value)
        {
            return items.Contains(value);
        }
    }
}
