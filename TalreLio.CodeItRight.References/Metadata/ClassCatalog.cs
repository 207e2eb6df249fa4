using System.Collections.Generic;

namespace Metadata
{
    /// <summary>
    /// The type nodes read from one assembly (or, in the cache, the nodes sharing one full name).
    /// </summary>
    internal sealed class ClassCatalog : List<IEntryWriter>
    {
    }
}
