/*
 * Keeps tags in insertion order in an array and maps each key to its slot through a
 * HashIndexDictionary, so a tag can be read by position or by key. Add appends the tag and records
 * its slot; there is no removal other than Clear, so slots never move. None of the methods take a
 * lock.
 */
using System;
using System.Collections;
namespace TalreLio.CodeObjectModel.Reflection
{
    public sealed class TagListDictionary
    {
        const int _defaultCapacity = 1;
        /// <summary>
        /// Backing store. Slots from _count up to Length are unused.
        /// </summary>
        ITag[] _internalArray;
        int _count = 0;
        /// <summary>
        /// Stays null until the first Add and becomes null again after Clear.
        /// </summary>
        HashIndexDictionary _hashIndexes;
        public TagListDictionary()
            : base()
        {
        }
        /// <summary>
        /// The first Add replaces this array with a one-slot array, because the count is still
        /// zero.
        /// </summary>
        public TagListDictionary(int initialCapacity)
        {
            _internalArray = new ITag[initialCapacity];
        }
        /// <summary>
        /// Returns a copy of the backing array when it is exactly full, otherwise a trimmed copy of
        /// the first Count items, so a later change to the list does not clear it.
        /// </summary>
        public ITag[] GetArray()
        {
            if (_internalArray != null)
            {
                if (_count == _internalArray.Length)
                {
                    return (ITag[])_internalArray.Clone();
                }

                ITag[] newItems = new ITag[_count];
                Array.Copy(_internalArray, 0, newItems,
                    0, _count);
                return newItems;
            }
            return null;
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
        /// The tag goes into slot _count. When the array is full it grows by one slot, so three
        /// adds leave a length of 3.
        /// </summary>
        public void Add(string key, ITag value)
        {
            if (_count == 0)
            {
                _internalArray = new ITag[1];
                _hashIndexes = new HashIndexDictionary();
            }
            else if (_count == _internalArray.Length)
            {
                ResizeArray();
            }

            _hashIndexes.Add(key, _count);
            _internalArray[_count] = value;
            _count++;
        }

        public int Count
        {
            get {
                return _count; 
            }
        }
        
        /// <summary>
        /// Reads the backing array directly: slots from Count up to the array length give null, and
        /// anything past the length throws.
        /// </summary>
        public ITag this[int index]
        {
            get {
                return _internalArray[index]; 
            }
        }
        /// <summary>
        /// Checks Contains before reading the slot, so a key that is not present gives null instead
        /// of an index lookup.
        /// </summary>
        public ITag this[string key]
        {
            get
            {
                if (_hashIndexes == null)
                {
                    return null;
                }
                if (_hashIndexes.Contains(key))
                {
                    return _internalArray[_hashIndexes[key]];
                }
                else
                {
                    return null;
                }
            }
        }
        public void Clear()
        {
            FreeArray();
            _hashIndexes = null;
            _count = 0;
        }

        void ResizeArray()
        {
            ITag[] newItems = new ITag[_internalArray.Length + 1];
            Array.Copy(_internalArray, 0, newItems, 0, _count);
            FreeArray();
            _internalArray = newItems;
        }
        /// <summary>
        /// Clears every slot before dropping the array, so a copy still held by others refers to no
        /// tag.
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
        /// Returns the index's own key collection, or null if nothing has been added since
        /// construction or since Clear.
        /// </summary>
        public ICollection Keys
        {
            get
            {
                if (_hashIndexes != null)
                {
                    return _hashIndexes.Keys;
                }
                return null;
            }
        }
    }
}
