using System.Collections.Generic;

namespace Singletons
{
    /// <summary>
    /// The violation markers of the editor adornments by file (and the marker spans by marker);
    /// its users read and change it as a plain dictionary.
    /// </summary>
    internal sealed class ObservableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public ObservableDictionary()
        {
        }

        public ObservableDictionary(int capacity) : base(capacity)
        {
        }

        public ObservableDictionary(int capacity, IEqualityComparer<TKey> comparer) : base(capacity, comparer)
        {
        }
    }
}
