// Stand-in for Infragistics.Win.ValueListsCollection (Infragistics NetAdvantage, not served by any registry): the value lists of a grid layout by key.
namespace Infragistics.Win
{
    using System;
    using System.Collections.Generic;

    public class ValueListsCollection
    {
        private readonly Dictionary<string, ValueList> lists = new Dictionary<string, ValueList>(StringComparer.OrdinalIgnoreCase);

        public ValueList this[string key]
        {
            get { return this.lists[key]; }
        }

        public bool Exists(string key)
        {
            return this.lists.ContainsKey(key);
        }

        public ValueList Add(string key)
        {
            ValueList list = new ValueList { Key = key };
            this.lists.Add(key, list);
            return list;
        }
    }
}
