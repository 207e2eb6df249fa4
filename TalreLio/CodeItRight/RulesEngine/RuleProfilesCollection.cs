/*
 * Holds rule profiles in insertion order, looked up by position or by name through a name-to-index
 * map. Add registers a profile under its display name. Assigning through the string indexer either
 * replaces the profile already at that key or appends the profile under its Name. Storage is
 * created on the first add and grows one slot at a time. Clear drops both the array and the map,
 * so the next add starts over.
 */
using System;

namespace TalreLio.CodeItRight.RulesEngine
{
    public sealed class RuleProfilesCollection
    {
        const int initialCapacity = 1;

        RulesProfile[] _items;
        int _count;
        TalreLio.CodeObjectModel.Reflection.HashIndexDictionary _indexByName;

        public RuleProfilesCollection()
        {
        }

        public RuleProfilesCollection(int initialCapacity)
        {
            // The first add still replaces this array with a one-slot array, because adding to an
            // empty collection always reallocates, and no name map exists until then.
            _items = new RulesProfile[initialCapacity];
        }

        public RulesProfile[] GetArray()
        {
            RulesProfile[] result = null;
            // Returns null while no storage exists. When the array is exactly full, the internal
            // array itself is returned, so writes to it show in the collection. Otherwise the
            // result is a copy trimmed to the count, such as an empty array when the capacity
            // constructor was used and nothing was added.
            if (_items != null)
            {
                if (_count == _items.Length)
                {
                    result = _items;
                }
                else
                {
                    result = new RulesProfile[_count];
                    Array.Copy(_items, 0, result, 0, _count);
                }
            }

            return result;
        }

        void AddItem(string str, RulesProfile profile)
        {
            if (_count == 0)
            {
                _items = new RulesProfile[initialCapacity];
                _indexByName = new TalreLio.CodeObjectModel.Reflection.HashIndexDictionary();
            }
            else if (_count == _items.Length)
            {
                AddStorage();
            }

            _indexByName.Add(str, _count);
            _items[_count] = profile;
            _count++;
        }

        public void Add(RulesProfile value)
        {
            if (value != null)
                AddItem(value.DisplayName, value);
        }

        public void AddRange(RuleProfilesCollection list)
        {
            if (list != null)
            {
                int i_count = list.Count;
                for (int i = 0; i < i_count; i++)
                    Add(list[i]);
            }
        }

        public int Count
        {
            get
            {
                return _count;
            }
        }

        public RulesProfile this[int index]
        {
            get
            {
                // Positions outside the range, including negative ones, return null instead of
                // throwing.
                if (index >= 0 && index < _count)
                    return _items[index];

                return null;
            }
        }

        public RulesProfile this[string key]
        {
            get
            {
                // Before the first add and after Clear there is no map, so every name lookup
                // returns null.
                if (_indexByName == null)
                    return null;

                if (_indexByName.Contains(key))
                    return _items[_indexByName[key]];
                return null;
            }
            set
            {
				if (_indexByName != null && _indexByName.Contains(key))
				{
					_items[_indexByName[key]] = value;
				}
				else
					if (value != null)
					AddItem(value.Name, value);
            }
        }

        public void Clear()
        {
            ClearStorage();
            _indexByName = null;
            _count = 0;
        }

        public string[] GetNames()
        {
            string[] names = new string[_count];
            for (int i = 0; i < _count; i++)
            {
                // Unlike GetDisplayNames, an empty collection gives an empty array here rather
                // than null.
                names[i] = _items[i].Name;
            }
            return names;
        }

        public string[] GetDisplayNames()
        {
            if (_count > 0)
            {
                string[] names = new string[_count];
                for (int i = 0; i < _count; i++)
                {
                    names[i] = _items[i].DisplayName;
                }
                return names;
            }
            return null;
        }

        void AddStorage()
        {
            // Growing by one slot copies the whole array on every add after the first, e.g. 4 full
            // slots become 5.
            RulesProfile[] newComponents = new RulesProfile[_items.Length + 1];
            Array.Copy(_items, 0, newComponents, 0, _count);
            ClearStorage();
            _items = newComponents;
        }

        void ClearStorage()
        {
            if (_items != null)
            {
                int count = _items.Length;
                if (count > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
						_items[i] = null;
                    }
                }
                _items = null;
            }
        }
    }
}
