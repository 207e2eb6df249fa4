using System.Collections.Generic;

namespace Metadata
{
    /// <summary>
    /// The type nodes grouped by full name, in the order the names were first added; reached by
    /// name or by position.
    /// </summary>
    internal sealed class CacheIndex
    {
        private readonly List<ClassCatalog> groups = new List<ClassCatalog>();
        private readonly Dictionary<string, ClassCatalog> byName = new Dictionary<string, ClassCatalog>();

        public int Count
        {
            get { return groups.Count; }
        }

        public ClassCatalog this[int index]
        {
            get { return groups[index]; }
        }

        public ClassCatalog this[string fullName]
        {
            get { return byName[fullName]; }
        }

        public bool Contains(string fullName)
        {
            return byName.ContainsKey(fullName);
        }

        public void Add(string fullName, ClassCatalog group)
        {
            byName.Add(fullName, group);
            groups.Add(group);
        }
    }
}
