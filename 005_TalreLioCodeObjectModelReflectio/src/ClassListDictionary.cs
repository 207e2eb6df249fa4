/*
 * Stores class or interface objects in insertion order, each under its Key, with two lookups: one
 * by the exact key and one by the key lowered with the current culture. Add writes the same slot
 * number into both indexes. Every removal rebuilds the array and re-maps both indexes to the new
 * positions. A second form of Remove drops system class stubs that come from a given database file
 * and also detaches them from their namespace. None of the methods take a lock.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
    #region Using directives

    using System;

    #endregion
    [Serializable]
    public sealed class ClassListDictionary
    {
        const int _defaultCapacity = 1;
        /// <summary>
        /// Backing store. Slots from _count up to Length are unused.
        /// </summary>
        IClassInterface[] _internalArray;
        int _count = 0;
        /// <summary>
        /// Maps the exact Key to a slot.
        /// </summary>
        HashIndexDictionary _hashIndexes;
        /// <summary>
        /// Maps the current-culture lowercase Key to the same slot as _hashIndexes.
        /// </summary>
        HashIndexDictionary _hashIndexesInsensitive;
        public ClassListDictionary()
        {
        }
        /// <summary>
        /// The preallocated array is replaced by a one-slot array on the first Add, because the
        /// count is still zero then.
        /// </summary>
        public ClassListDictionary(int initialCapacity)
        {
            _internalArray = new IClassInterface[initialCapacity];
        }

        /// <summary>
        /// A null index or a count of zero makes this return false. For a case-insensitive check
        /// the key is lowered the same way Add lowers it.
        /// </summary>
        public bool Contains(string key, bool isCaseSensitive)
        {
            if (_hashIndexes == null || _count == 0 || key == null)
            {
                return false;
            }
            if (!isCaseSensitive)
            {
                return _hashIndexesInsensitive.Contains(key.ToLower(System.Globalization.CultureInfo.CurrentCulture));
            }
            return _hashIndexes.Contains(key);
        }
        /// <summary>
        /// A null key or a key already in the case-sensitive index adds nothing. The array may
        /// still have been created or grown by one slot before that check.
        /// </summary>
        public void Add(string key, IClassInterface value)
        {
            if (_count == 0)
            {
                _internalArray = new IClassInterface[_defaultCapacity];
                _hashIndexes = new HashIndexDictionary();
                _hashIndexesInsensitive = new HashIndexDictionary();
            }
            else if (_count == _internalArray.Length)
            {
                ResizeArray();
            }
            if (key != null)
            {
                if (!_hashIndexes.Contains(key))
                {
                    // Both indexes get the same slot number, so either lookup leads to the same
                    // item.
                    _hashIndexes.Add(key, _count);
                    _hashIndexesInsensitive.Add(key.ToLower(System.Globalization.CultureInfo.CurrentCulture), _count);
                    _internalArray[_count] = value;
                    _count++;
                }
            }
        }
        public void Add(IClassInterface classInterface)
        {
            if (classInterface != null)
            {
                Add(classInterface.Key, classInterface);
            }
        }

        /// <summary>
        /// Each item is added under its own Key, so items whose key is already present are skipped.
        /// </summary>
        public void AddRange(ClassListDictionary items)
        {
            if (items == null)
            {
                return;
            }
            int n = items.Count;
            for (int i = 0; i < n; i++)
            {
                Add(items[i]);
            }
        }

        /// <summary>
        /// The argument is cast to IClassBase, so an IClassContent that is not an IClassBase makes
        /// this throw InvalidCastException.
        /// </summary>
        public int IndexOf(IClassContent classInterface, bool isCaseSensitive)
        {
            if (classInterface != null)
            {
                return IndexOf(((IClassBase)classInterface).Key, isCaseSensitive);
            }
            return -1;
        }

        public int IndexOf(string typeName, bool isCaseSensitive)
        {
            if (isCaseSensitive)
            {
                if (_hashIndexes == null || typeName == null)
                {
                    return -1;
                }
                return _hashIndexes[typeName];
            }

            if (_hashIndexes == null || typeName == null)
            {
                return -1;
            }
            // Lowered with the same culture rule as in Add, so 'MyType' and 'mytype' find the same
            // entry.
            string s = typeName.ToLower(System.Globalization.CultureInfo.CurrentCulture);
            return _hashIndexesInsensitive[s];
        }
        public int Count
        {
            get {
                return _count; 
            }
        }
        
        public IClassInterface this[int index]
        {
            get {
                return _internalArray[index]; 
            }
        }
        /// <summary>
        /// Looks up the exact key only. The setter replaces an existing entry in place; otherwise
        /// it appends a non-null value under value.Key.
        /// </summary>
        public IClassInterface this[string key]
        {
            get
            {
                if (_hashIndexes == null || key == null)
                {
                    return null;
                }
                int index = _hashIndexes[key];
                // The value is used only if it is a valid slot below Count.
                if (index >= 0 && index < _count)
                {
                    return _internalArray[index];
                }
                return null;
            }
            set
            {
                if (_hashIndexes != null)
                {
                    if (_hashIndexes.Contains(key))
                    {
                        _internalArray[_hashIndexes[key]] = value;
                        return;
                    }
                }
                if (value != null)
                {
                    Add(value.Key, value);
                }
            }
        }
        public IClassInterface this[string key, bool isCaseSensitive]
        {
            get
            {
                if (_hashIndexes == null || key == null)
                {
                    return null;
                }

                if (isCaseSensitive)
                {
                    int index = _hashIndexes[key];
                    if (index >= 0 && index < _count)
                    {
                        return _internalArray[index];
                    }
                }
                else
                {
                    // The key is lowered before the lookup because the insensitive index stores
                    // only lowered keys.
                    key = key.ToLower(System.Globalization.CultureInfo.CurrentCulture);
                    int index = _hashIndexesInsensitive[key];
                    if (index >= 0 && index < _count)
                    {
                        return _internalArray[index];
                    }
                }
                return null;
            }
        }
        public void Clear()
        {
            FreeArray();
            _hashIndexes = null;
            _hashIndexesInsensitive = null;
            _count = 0;
        }

        /// <summary>
        /// The name is compared ignoring case with the current culture. Lengths are compared first
        /// so that most names are rejected without a full comparison.
        /// </summary>
        public void Remove(string dataFileName)
        {
            if (_count == 0 || dataFileName == null || dataFileName.Length == 0)
            {
                return;
            }

            // Both indexes are emptied and then filled again as surviving items are copied
            // forward, so c - 1 is each survivor's new slot.
            _hashIndexes.Clear();
            _hashIndexesInsensitive.Clear();
            IClassInterface[] newClasses = new IClassInterface[_internalArray.Length];

            int c = 0;
            IClassInterface classInterface = null;
            for (int i = 0; i < _count; i++)
            {
                // Items that are ISystemClassStub are checked against the file name; any other
                // non-null item is always kept.
                classInterface = _internalArray[i] as ISystemClassStub;
                if (classInterface != null)
                {
                    if (((ISystemClassStub)classInterface).DatabaseFileName != null && ((ISystemClassStub)classInterface).DatabaseFileName.Length == dataFileName.Length)
                    {
                        if (string.Compare(((ISystemClassStub)classInterface).DatabaseFileName, dataFileName, StringComparison.CurrentCultureIgnoreCase) == 0)
                        {
                            string fqName = ((ISystemClassStub)classInterface).FullyQualifiedName;
                            INamespace ns = ((ISystemClassStub)classInterface).Namespace;
                            if (ns != null)
                            {
                                if (ns.InnerTypes.Contains(fqName))
                                {
                                    // The stub is also taken out of its namespace's InnerTypes,
                                    // under its FullyQualifiedName.
                                    ns.InnerTypes.Remove(fqName);
                                }
                            }
                            continue;
                        }
                    }

                    newClasses[c++] = classInterface;
                    _hashIndexes[classInterface.Key] = 
                        _hashIndexesInsensitive[classInterface.Key.ToLower(System.Globalization.CultureInfo.CurrentCulture)] = c - 1;
                }
                else
                {
                    // Null slots are dropped, which compacts the array.
                    if (_internalArray[i] != null)
                    {
                        classInterface = _internalArray[i];
                        newClasses[c++] = classInterface;
                        _hashIndexes[classInterface.Key] =
                        _hashIndexesInsensitive[classInterface.Key.ToLower(System.Globalization.CultureInfo.CurrentCulture)] = c - 1;
                    }
                }
            }
            FreeArray();
            _internalArray = newClasses;
            _count = c;
        }

        /// <summary>
        /// Finds the slot through the chosen index, rebuilds the array without it and then re-maps
        /// every remaining item in both indexes.
        /// </summary>
        public void Remove(string key, bool isCaseSensitive)
        {
            if (_count == 0 || key == null)
            {
                return;
            }
            int index = -1;
            if (isCaseSensitive)
            {
                index = _hashIndexes[key];
            }
            else
            {
                index = _hashIndexesInsensitive[key.ToLower(System.Globalization.CultureInfo.CurrentCulture)];
            }
            if (index >= 0)
            {
                string removedKey = _internalArray[index] != null ? _internalArray[index].Key : key;
                int length = _internalArray.Length;
                IClassInterface[] newArray = new IClassInterface[length];
                if (index > 0)
                {
                    Array.Copy(_internalArray, 0, newArray, 0, index);
                }
                if (index < _count - 1)
                {
                    // Example: with A, B, C in a length-3 array, removing index 0 copies two
                    // elements from index 1, which gives B, C, null.
                    Array.Copy(_internalArray, index + 1, newArray, index, length - index - 1);
                }
                FreeArray();
                _internalArray = newArray;

                // The case-sensitive index is cleared using the removed item's own key, so a
                // case-insensitive removal with different casing still drops the exact key.
                _hashIndexes.Remove(removedKey);
                // The insensitive entry is removed by the lowered form of the key that was passed
                // in.
                _hashIndexesInsensitive.Remove(key.ToLower(System.Globalization.CultureInfo.CurrentCulture));
                _count--;

                for (int i = 0; i < _count; i++)
                {
                    IClassInterface classInterface = _internalArray[i];
                    _hashIndexes[classInterface.Key] =
                    _hashIndexesInsensitive[classInterface.Key.ToLower(System.Globalization.CultureInfo.CurrentCulture)] = i;
                }
            }
        }

        /// <summary>
        /// Grows by a single slot, so each Add on a full array copies all current items.
        /// </summary>
        void ResizeArray()
        {
            IClassInterface[] newItems = new IClassInterface[_internalArray.Length + 1];
            Array.Copy(_internalArray, 0, newItems, 0, _count);
            FreeArray();
            _internalArray = newItems;
        }
        /// <summary>
        /// Clears every slot before dropping the array, so an old array that is still held refers
        /// to no item.
        /// </summary>
        void FreeArray()
        {
            if (_internalArray != null)
            {
                int oldlen = _internalArray.Length;
                if (oldlen > 0)
                {
                    for (int i = 0; i < oldlen; i++)
                    {
                        _internalArray[i] = null;
                    }
                }
                _internalArray = null;
            }
        }
    }
}
