#region Using directives

using System;

#endregion

namespace TalreLio.CodeObjectModel.Reflection
{
    ///<summary>
    /// Class is holding a collection of classes and interfaces and their names.
    /// This class has been optimized on performance and has "fail fast" behaviour. 
    ///</summary>
    [Serializable()]
    public sealed class ClassListDictionary
    {
        private const int FactorForNewSize = 1;
        private IClassInterface[] _internalArray;			// The internal list
        private int _count;						// the number of items in internalArray
        private HashIndexDictionary _hashIndexes;		// an internal Dictionary of TagName and IndexInInternalArray for performance reasons
        /// <summary>
        /// Holds the same positions as the exact index, keyed by the current-culture upper-case
        /// name; both must change together.
        /// </summary>
        private HashIndexDictionary _hashIndexesInsensitive;		// an internal Dictionary of upper-case TagName and IndexInInternalArray for performance reasons


        /// <summary>
        /// Constructor. 
        /// </summary>
        public ClassListDictionary()
        {
        }

        /// <summary>
        /// Constructor. Gets the InitialCapacity of the internal Vector.
        /// </summary>
        /// <param name="initialCapacity">Initial Capacity of the internal Vector.</param>
        public ClassListDictionary(int initialCapacity)
        {
            _internalArray = new IClassInterface[initialCapacity];
        }


        /// <summary>
        /// return true, if the key given first parameter is a Key inside the hashIndexes Dictionary
        /// </summary>
        /// <param name="key">The type string.</param>
        /// <param name="isCaseSensitive"></param>
        public bool Contains(string key, bool isCaseSensitive)
        {
            if (_hashIndexes == null || _count == 0 || key == null)
            {
                return false;
            }
            if (!isCaseSensitive)
            {
                // Upper-casing uses the current culture, so the match depends on the thread's
                // culture matching the one used at Add.
                return _hashIndexesInsensitive.Contains(key.ToUpper(System.Globalization.CultureInfo.CurrentCulture));
            }
            return _hashIndexes.Contains(key);
        }

        /// <summary>
        /// Adds an item to the list. This method is used by the parser.
        /// </summary>
        /// <param name="key">The name of the item to add to the list.</param>
        /// <param name="value">The item to add to the list.</param>
        public void Add(string key, IClassInterface value)
        {
            if (_count == 0)
            {
                // Both indexes are created together; later code assumes the case-insensitive index
                // is non-null whenever the exact one is.
                _internalArray = new IClassInterface[1];
                _hashIndexes = new HashIndexDictionary();
                _hashIndexesInsensitive = new HashIndexDictionary();
            }
            else if (_count == _internalArray.Length)
            {
                IncreaseArray();
            }
            // A null key or a duplicate exact key is ignored silently, but IncreaseArray may
            // already have grown the array by one.
            if (key != null)
            {
                if (!_hashIndexes.Contains(key))
                {
                    // Add to the Indexer
                    _hashIndexes.Add(key, _count);
                    // Two keys that differ only in case both pass the exact check, and this Add
                    // then throws with the exact index already updated and the count not raised.
                    _hashIndexesInsensitive.Add(key.ToUpper(System.Globalization.CultureInfo.CurrentCulture), _count);
                    // Add the item to the internalArray
                    _internalArray[_count] = value;
                    ++_count;
                }
            }
        }

        /// <summary>
        /// Adds an item to the list. This method is used by the parser.
        /// </summary>
        /// <param name="classInterface">The item to add to the list.</param>
        public void Add(IClassInterface classInterface)
        {
            if (classInterface != null)
            {
                // This overload keys by Key, unlike the fully qualified name used in
                // ClassBaseListDictionary.
                Add(classInterface.Key, classInterface);
            }
        }

        ///<summary>
        /// Add a range of ClassInterfaces
        ///</summary>
        public void AddRange(ClassListDictionary items)
        {
            if (items == null)
            {
                return;
            }
            int itemCount = items.Count;
            for (int i = 0; i < itemCount; ++i)
            {
                // Items already present by key are skipped by Add rather than replaced.
                Add(items[i]);
            }
        }

        public int IndexOf(IClassContent classInterface, bool isCaseSensitive)
        {
            if (classInterface != null)
            {
                return IndexOf(((IClassBase)classInterface).Key, isCaseSensitive);
            }
            return -1;
        }

        /// <summary>
        /// indexOf funtion to get the index of a given item
        /// it searches in the hashIndexes Dictionary
        /// </summary>
        /// <param name="typeName">The Item name to search for.</param>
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
            string typeNameInvariant = typeName.ToUpper(System.Globalization.CultureInfo.CurrentCulture);
            // Looks up the upper-cased form, so for example both "Foo" and "FOO" resolve to the
            // index stored for "FOO".
            return _hashIndexesInsensitive[typeNameInvariant];
        }

        /// <summary>
        /// Gets the number of elements actually contained in the list.
        /// </summary>
        /// <value>The number of the elements actually contained in the list.</value>
        public int Count
        {
            get
            {
                return _count;
            }
        }

        // Indexer
        /// <summary>
        /// Indexer.
        /// </summary>
        public IClassInterface this[int index]
        {
            get
            {
                // will be checked "fail fast" in the array anyway... no problem !
                return _internalArray[index];
            }
        }

        /// <summary>
        /// Indexer.
        /// </summary>
        /// <param name="key">The name of the item.</param>
        /// <returns>An IClassInterface.</returns>
        public IClassInterface this[string key]
        {
            get
            {
                if (_hashIndexes == null || key == null)
                    return null;

                int index = _hashIndexes[key];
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
                        // The slot is overwritten, but the case-insensitive index keeps the old
                        // key's entry pointing to this slot.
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


        /// <summary>
        /// Indexer.
        /// </summary>
        /// <param name="key">The name of the item.</param>
        /// <param name="isCaseSensitive">Should the index be case-sensitive or not?.</param>
        /// <returns>An IClassInterface.</returns>
        public IClassInterface this[string key, bool isCaseSensitive]
        {
            get
            {
                if (_hashIndexes == null || key == null)
                    return null;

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
                    key = key.ToUpper(System.Globalization.CultureInfo.CurrentCulture);
                    int index = _hashIndexesInsensitive[key];
                    if (index >= 0 && index < _count)
                    {
                        return _internalArray[index];
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Clears the list.
        /// </summary>
        public void Clear()
        {
            Cleanup();
            _hashIndexes = null;
            _hashIndexesInsensitive = null;
            _count = 0;
        }

        /// <summary>
        /// Removes all system class stubs loaded from the given database file.
        /// </summary>
        public void Remove(string dataFileName)
        {
            if (_count == 0 || dataFileName == null || dataFileName.Length == 0)
            {
                return;
            }
            // Both indexes are emptied first and filled again below with each survivor's new
            // position k.
            _hashIndexes.Clear();
            _hashIndexesInsensitive.Clear();
            int length = _internalArray.Length;
            IClassInterface[] newArray = new IClassInterface[length];
            int k = 0;
            for (int i = 0; i < _count; ++i)
            {
                ISystemClassStub stub = _internalArray[i] as ISystemClassStub;
                if (stub != null)
                {
                    if (stub.DatabaseFileName != null)
                    {
                        // The length test is a cheap filter before the culture-aware,
                        // case-insensitive comparison.
                        if (stub.DatabaseFileName.Length == dataFileName.Length)
                        {
                            if (string.Compare(stub.DatabaseFileName, dataFileName, StringComparison.CurrentCultureIgnoreCase) == 0)
                            {
                                string key = stub.FullyQualifiedName;
                                INamespace nameSpace = stub.Namespace;
                                if (nameSpace != null)
                                {
                                    // A matching stub is also detached from its namespace's inner
                                    // types by fully qualified name, then skipped so it is not
                                    // copied.
                                    if (nameSpace.InnerTypes.Contains(key))
                                    {
                                        nameSpace.InnerTypes.Remove(key);
                                    }
                                }
                                continue;
                            }
                        }
                    }
                    // Survivors are packed from slot zero; for kept items at 0, 2 and 3, they land
                    // at 0, 1 and 2.
                    _hashIndexes[stub.Key] = _hashIndexesInsensitive[stub.Key.ToUpper(System.Globalization.CultureInfo.CurrentCulture)] = k;
                    newArray[k++] = stub;
                }
                else
                {
                    IClassInterface item = _internalArray[i];
                    // Null slots are dropped here, so the count afterwards may shrink even when no
                    // stub matched.
                    if (item != null)
                    {
                        _hashIndexes[item.Key] = _hashIndexesInsensitive[item.Key.ToUpper(System.Globalization.CultureInfo.CurrentCulture)] = k;
                        newArray[k++] = item;
                    }
                }
            }
            Cleanup();
            _internalArray = newArray;
            _count = k;
        }

        /// <summary>
        /// Removes an item.
        /// </summary>
        public void Remove(string key, bool isCaseSensitive)
        {
            if (_count == 0 || key == null)
            {
                return;
            }
            int removeId = -1;
            if (isCaseSensitive)
            {
                removeId = _hashIndexes[key];
            }
            else
            {
                // The case-insensitive path looks up the upper-cased key; the exact index is then
                // removed by the stored item's key, and the rebuild below rewrites every survivor.
                removeId = _hashIndexesInsensitive[key.ToUpper(System.Globalization.CultureInfo.CurrentCulture)];
            }

            if (removeId >= 0)
            {
                IClassInterface removedItem = _internalArray[removeId];
                string removedKey = isCaseSensitive || removedItem == null ? key : removedItem.Key;
                int length = _internalArray.Length;
                IClassInterface[] newArray = new IClassInterface[length];
                if (removeId > 0)
                {
                    Array.Copy(_internalArray, 0, newArray, 0, removeId);
                }

                if (removeId < _count - 1)
                {
                    // The tail copy starts one past the removed slot and runs to the array end,
                    // shifting every later slot down by one.
                    Array.Copy(_internalArray, removeId + 1, newArray, removeId, length - removeId - 1);
                }
                Cleanup();
                _internalArray = newArray;
                _hashIndexes.Remove(removedKey);
                _hashIndexesInsensitive.Remove(key.ToUpper(System.Globalization.CultureInfo.CurrentCulture));
                _count--;

                for (int i = 0; i < _count; ++i)
                {
                    IClassInterface classInterface = _internalArray[i];
                    // Both indexes get the same new position for each item, because every item
                    // after the removed one moved down a slot.
                    _hashIndexes[classInterface.Key] = _hashIndexesInsensitive[classInterface.Key.ToUpper(System.Globalization.CultureInfo.CurrentCulture)] = i;
                }
            }
        }

        ///<summary>
        /// Increase the ArrayOfChildren
        ///</summary>
        private void IncreaseArray()
        {
            // IncreaseArray
            IClassInterface[] hlp = new IClassInterface[_internalArray.Length + 1];
            Array.Copy(_internalArray, 0, hlp, 0, _count);
            // Cleanup nulls the old slots, so it must follow the copy into the new array.
            Cleanup();
            _internalArray = hlp;
        }

        ///<summary>
        /// Clean-up.
        ///</summary>
        private void Cleanup()
        {
            if (_internalArray != null)
            {
                int length = _internalArray.Length;
                if (length > 0)
                {
                    for (int i = 0; i < length; ++i)
                    {
                        _internalArray[i] = null;
                    }
                }
                _internalArray = null;
            }
        }
    }
}
