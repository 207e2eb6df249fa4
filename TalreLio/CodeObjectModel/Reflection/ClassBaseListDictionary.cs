#region Using directives

using System;
using System.Collections;

#endregion

namespace TalreLio.CodeObjectModel.Reflection
{
    ///<summary>
    /// Class is holding a collection of classes and their names.
    /// This class has been optimized on performance and has "fail fast" behaviour. 
    ///</summary>
    public sealed class ClassBaseListDictionary
    {
        private const int FactorForNewSize = 1;
        private IClassBase[] _internalArray;			// The internal list
        private int _count;						// the number of items in internalArray
        private HashIndexDictionary _hashIndexes;		// an internal Dictionary of TagName and IndexInInternalArray for performance reasons


        /// <summary>
        /// Constructor. 
        /// </summary>
        public ClassBaseListDictionary()
        {
        }

        /// <summary>
        /// Constructor. Gets the InitialCapacity of the internal Vector.
        /// </summary>
        /// <param name="initialCapacity">Initial Capacity of the internal Vector.</param>
        public ClassBaseListDictionary(int initialCapacity)
        {
            _internalArray = new IClassBase[initialCapacity];
        }

        /// <summary>
        /// The lock object is static, so every instance of this list shares one lock, and Contains,
        /// the indexers, Clear and Cleanup do not take it.
        /// </summary>
        private static readonly object syncRootInternalArray = new Object();
        /// <summary>
        /// Gets the internal Array.
        /// </summary>
        /// <returns>a IClassBase[]</returns>
        public IClassBase[] GetArray()
        {
            lock (syncRootInternalArray)
            {
                if (_internalArray != null)
                {
                    if (_count == _internalArray.Length)
                    {
                        return (IClassBase[])_internalArray.Clone();
                    }

                    IClassBase[] outArray = new IClassBase[_count];
                    Array.Copy(_internalArray, 0, outArray, 0, _count);

                    return outArray;
                }
            }
            return null;
        }

        /// <summary>
        /// return true, if the key given first parameter is a Key inside the hashIndexes Dictionary
        /// </summary>
        /// <param name="key">The type string.</param>
        public bool Contains(string key)
        {
            if (_hashIndexes == null || key == null)
            {
                return false;
            }
            return _hashIndexes.Contains(key);
        }

        /// <summary>
        /// Adds an item to the list. This method is used by the parser.
        /// </summary>
        /// <param name="key">The name of the item to add to the list.</param>
        /// <param name="value">The item to add to the list.</param>
        public void Add(string key, IClassBase value)
        {
            lock (syncRootInternalArray)
            {
                // A presized array from the constructor is replaced here too, because the count is
                // still zero.
                if (_count == 0)
                {
                    _internalArray = new IClassBase[1];
                    _hashIndexes = new HashIndexDictionary();
                }
                else if (_count == _internalArray.Length)
                {
                    IncreaseArray();
                }
                // Add to the Indexer
                _hashIndexes.Add(key, _count);
                // Add the item to the internalArray
                _internalArray[_count] = value;
                ++_count;
            }
        }

        public void Add(IClassBase classBase)
        {
            if (classBase != null)
            {
                // The fully qualified name is the key used by this overload, the setter and index
                // rebuilding, so other Add callers must pass that name for lookups to agree.
                Add(classBase.FullyQualifiedName, classBase);
            }
        }

        public int IndexOf(IClassContent classBase)
        {
            if (classBase != null)
            {
                return IndexOf(classBase.FullyQualifiedName);
            }
            return -1;
        }

        /// <summary>
        /// indexOf funtion to get the index of a given item
        /// it searches in the hashIndexes Dictionary
        /// </summary>
        /// <param name="typeName">The Item name to search for.</param>
        public int IndexOf(string typeName)
        {
            if (_hashIndexes == null || typeName == null)
            {
                return -1;
            }
            // Returns the indexer result of HashIndexDictionary for a missing name as is; callers
            // compare it against zero and the count.
            return _hashIndexes[typeName];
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
        public IClassBase this[int index]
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
        /// <param name="key">The name of the IClassBase.</param>
        /// <returns>An IClassBase.</returns>
        public IClassBase this[string key]
        {
            get
            {
                if (_hashIndexes == null || key == null)
                    return null;

                int index = _hashIndexes[key];
                // The range check guards against any index the dictionary returns that is outside
                // the filled part of the array.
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
                        // An existing key keeps its slot and only the item is swapped; the key is
                        // not updated to the new item's name.
                        _internalArray[_hashIndexes[key]] = value;
                        return;
                    }
                }

                if (value != null)
                {
                    Add(value.FullyQualifiedName, value);
                }
            }
        }

        /// <summary>
        /// Clears the list.
        /// </summary>
        public void Clear()
        {
            Cleanup();
            _hashIndexes = null;
            _count = 0;
        }

        ///<summary>
        /// Removes an item.
        ///</summary>
        public void Remove(string key)
        {
            lock (syncRootInternalArray)
            {
                if (_count == 0)
                {
                    return;
                }

                if (key == null)
                {
                    return;
                }

                // For a key that is absent, the result is whatever the dictionary returns; only
                // values of zero or more are treated as found.
                int removeId = _hashIndexes[key];
                if (removeId >= 0)
                {
                    if (_internalArray != null)
                    {
                        int length = _internalArray.Length;
                        // The new array keeps the old length, so capacity is not reduced by
                        // removal.
                        IClassBase[] newArray = new IClassBase[length];
                        if (removeId > 0)
                        {
                            Array.Copy(_internalArray, 0, newArray, 0, removeId);
                        }

                        if (removeId < _count - 1)
                        {
                            // Copies the tail shifted down by one; for length 5 and removeId 1
                            // that moves elements 2 to 4 into slots 1 to 3.
                            Array.Copy(_internalArray, removeId + 1, newArray, removeId, length - removeId - 1);
                        }
                        Cleanup();
                        _internalArray = newArray;
                        _hashIndexes.Remove(key);
                        _count--;

                        // Every later item moved down one slot, so all indexes are rewritten from
                        // the item names; removal costs linear time plus one reindex per item.
                        for (int i = 0; i < _count; ++i)
                        {
                            IClassBase classBase = _internalArray[i];
                            if (classBase != null)
                            {
                                _hashIndexes[classBase.FullyQualifiedName] = i;
                            }
                        }
                    }
                }
            }
        }

        ///<summary>
        /// Increase the internal array by one.
        ///</summary>
        private void IncreaseArray()
        {
            IClassBase[] hlp;
            // This locks on the array instance itself, which is a different lock from the static
            // one taken by Add.
            lock (_internalArray)
            {
                hlp = new IClassBase[_internalArray.Length + 1];
                Array.Copy((Array)_internalArray, 0, (Array)hlp, 0, _count);
            }
            // Cleanup runs only after the copy, since it nulls the slots being copied from.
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


        /// <summary>
        /// Keeps only the ISystemClass objects in the list
        /// </summary>
        internal void CollectSystemClasses()
        {
            lock (syncRootInternalArray)
            {

                ArrayList systemClasses = new ArrayList(_count);
                for (int i = 0; i < _count; ++i)
                {
                    IClassBase c = _internalArray[i];
                    if (c is ISystemClass)
                    {
                        systemClasses.Add(c);
                    }

                }

                // The list is never null here, so the rebuild always runs, even when no system
                // classes are kept.
                if (systemClasses != null)
                {
                    _count = systemClasses.Count;
                    // The new array is sized exactly to the kept items, so GetArray then returns
                    // a copy of the whole array.
                    IClassBase[] outArray = new IClassBase[systemClasses.Count];
                    systemClasses.CopyTo(outArray);
                    Cleanup();
                    _internalArray = outArray;

                    // reset all indexes
                    if (_hashIndexes != null)
                    {
                        // Indexes are rebuilt from the fully qualified names, so a kept class
                        // whose name repeats another would make Add throw.
                        _hashIndexes.Clear();
                        for (int i = 0; i < _count; ++i)
                        {
                            IClassBase classBase = _internalArray[i];
                            _hashIndexes.Add(classBase.FullyQualifiedName, i);
                        }
                    }
                }
            }
        }
    }
}
