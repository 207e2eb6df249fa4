/*
 * Keeps class objects in insertion order in an array and maps each key to its position through a
 * HashIndexDictionary, so items can be read by position or by key. Add puts the item in the next
 * slot and records that slot as the key's index. Remove and PurgeSystemClasses rebuild the array
 * and re-index every item. Add, GetArray, Remove and PurgeSystemClasses take a lock on one static
 * object shared by every instance; the lookups and Clear do not.
 */
using System;
using System.Collections;
namespace TalreLio.CodeObjectModel.Reflection
{
    public sealed class ClassBaseListDictionary
    {
        /// <summary>
        /// Size of the array made by the first Add; later growth is one slot at a time.
        /// </summary>
        const int _defaultCapacity = 1;
        /// <summary>
        /// Backing store. Slots from _count up to Length are unused.
        /// </summary>
        IClassBase[] _internalArray;
        int _count = 0;
        /// <summary>
        /// Maps a key to the item's slot in _internalArray. It stays null until the first Add and
        /// becomes null again after Clear.
        /// </summary>
        HashIndexDictionary _hashIndexes;
        public ClassBaseListDictionary()
            : base()
        {
        }
        /// <summary>
        /// The preallocated array is not kept: the first Add sees a count of zero and replaces it
        /// with a one-slot array.
        /// </summary>
        public ClassBaseListDictionary(int initialCapacity)
        {
            _internalArray = new IClassBase[initialCapacity];
        }

        /// <summary>
        /// Static, so every instance locks on the same object.
        /// </summary>
        static object syncRoot = new object();

        /// <summary>
        /// Returns a new array of exactly Count items, so callers never see unused slots. Returns
        /// null if nothing was ever added or after Clear.
        /// </summary>
        public IClassBase[] GetArray()
        {
            lock (syncRoot)
            {
                if (_internalArray != null)
                {
                    if (_count == _internalArray.Length)
                    {
                        return (IClassBase[])_internalArray.Clone();
                    }

                    IClassBase[] newItems = new IClassBase[_count];
                    Array.Copy(_internalArray, 0, newItems,
                        0, _count);
                    return newItems;
                }
                return null;
            }
        }

        public bool Contains(string key)
        {
            if (_hashIndexes == null || key == null)
            {
                return false;
            }
            return _hashIndexes.Contains(key);
        }
        /// <summary>
        /// The item goes into slot _count and the key is mapped to that slot. A count of zero also
        /// resets the array and the index.
        /// </summary>
        public void Add(string key, IClassBase value)
        {
            lock (syncRoot)
            {
                if (_count == 0)
                {
                    _internalArray = new IClassBase[_defaultCapacity];
                    _hashIndexes = new HashIndexDictionary();
                }
                else if (_count == _internalArray.Length)
                {
                    // The array grows by one slot per Add once it is full: after three adds its
                    // length is 3.
                    ResizeArray();
                }
                _hashIndexes.Add(key, _count);
                _internalArray[_count] = value;
                _count++;
            }
        }

        public void Add(IClassBase classBase)
        {
            if (classBase != null)
            {
                Add(classBase.FullyQualifiedName, classBase);
            }
        }

        /// <summary>
        /// Looks the item up by FullyQualifiedName, which is the key that Add(IClassBase) and the
        /// setter use.
        /// </summary>
        public int IndexOf(IClassContent classBase)
        {
            if (classBase != null)
            {
                return IndexOf(classBase.FullyQualifiedName);
            }
            return -1;
        }

        public int IndexOf(string typeName)
        {
            if (_hashIndexes == null || typeName == null)
            {
                return -1;
            }
            return _hashIndexes[typeName];
        }
        public int Count
        {
            get {
                return _count; 
            }
        }
        
        /// <summary>
        /// Reads the backing array directly, so an index from Count up to the array length returns
        /// null instead of throwing.
        /// </summary>
        public IClassBase this[int index]
        {
            get {
                return _internalArray[index]; 
            }
        }
        public IClassBase this[string key]
        {
            get
            {
                if (_hashIndexes == null || key == null)
                {
                    return null;
                }
                int index = _hashIndexes[key];
                // The value is used only if it is a negative-free slot below Count.
                if (index >= 0 && index <_count)
                {
                    return _internalArray[index];
                }
                return null;
            }
            // Replaces the item in place when the key already exists. Otherwise a non-null value
            // is appended under its own FullyQualifiedName, not under the given key.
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
                    Add(value.FullyQualifiedName, value);
                }
            }
        }
        public void Clear()
        {
            FreeArray();
            _hashIndexes = null;
            _count = 0;
        }

        /// <summary>
        /// Builds a new array of the same length without the removed slot, then maps every
        /// remaining item back to its new position.
        /// </summary>
        public void Remove(string key)
        {
            lock (syncRoot)
            {
                if (_count == 0 || key == null)
                {
                    return;
                }
                int index = _hashIndexes[key];
                if (index >= 0 && _internalArray != null)
                {
                    int length = _internalArray.Length;
                    IClassBase[] newArray = new IClassBase[length];
                    if (index > 0)
                    {
                        Array.Copy(_internalArray, 0, newArray, 0, index);
                    }
                    if (index < _count - 1)
                    {
                        // Example: with A, B, C in a length-3 array, removing B (index 1) copies
                        // one element from index 2 to index 1, which gives A, C, null.
                        Array.Copy(_internalArray, index + 1, newArray, index, length - index - 1);
                    }
                    FreeArray();
                    _internalArray = newArray;

                    _hashIndexes.Remove(key);
                    _count--;

                    // Re-indexing uses each item's FullyQualifiedName, not the key it was
                    // originally added under.
                    for (int i = 0; i < _count; i++)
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

        /// <summary>
        /// The lock on the old array is held only while copying into the array one slot larger.
        /// </summary>
        void ResizeArray()
        {
            IClassBase[] newItems = null;
            lock (_internalArray)
            {
                newItems = new IClassBase[_internalArray.Length + 1];
                Array.Copy(_internalArray, 0, newItems, 0, _count);
            }
            FreeArray();
            _internalArray = newItems;
        }

        /// <summary>
        /// Clears every slot before dropping the array, so an old array that someone still holds no
        /// longer refers to any item.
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

        /// <summary>
        /// Keeps only the items that implement ISystemClass and drops all others. Count becomes the
        /// number kept, and the key index is rebuilt from their FullyQualifiedName values in the
        /// new order.
        /// </summary>
        internal void PurgeSystemClasses()
        {
            lock (syncRoot)
            {
                ArrayList systemClasses = new ArrayList(_count);

                for (int i = 0; i < _count; i++)
                {
                    IClassBase ich = _internalArray[i];
                    if (ich is ISystemClass)
                    {
                        systemClasses.Add(ich);
                    }
                }
                if (systemClasses != null)
                {
                    _count = systemClasses.Count;
                    // The new array has no spare slots, so the next Add resizes it.
                    IClassBase[] newClasses = new IClassBase[systemClasses.Count];

                    systemClasses.CopyTo(newClasses);

                    FreeArray();
                    _internalArray = newClasses;
                    if (_hashIndexes != null)
                    {
                        _hashIndexes.Clear();
                    }

                    for (int i = 0; i < _count; i++)
                    {
                        IClassBase ich = _internalArray[i];
                        _hashIndexes.Add(ich.FullyQualifiedName, i);
                    }
                }
            }
        }
    }
}
