using System.Collections.Generic;

namespace Metadata
{
    /// <summary>
    /// The types an assembly has handed out, by full name, so a name is resolved once.
    /// </summary>
    internal sealed class EntryCache
    {
        private readonly Dictionary<string, ITypeInfo> entries = new Dictionary<string, ITypeInfo>();

        public void Add(string name, ITypeInfo type)
        {
            entries[name] = type;
        }

        public ITypeInfo Get(string name)
        {
            ITypeInfo type;
            return entries.TryGetValue(name, out type) ? type : null;
        }
    }
}
