#region Using directives

using System;
using System.Collections;

#endregion

namespace TalreLio.CodeObjectModel.Reflection
{
    ///<summary>
    /// Class is holding a collection of tags and their names.
    /// This class has been optimized on performance and has "fail fast" behaviour. 
    ///</summary>
    public sealed class TagListDictionary
    {
        private const int FactorForNewSize = 1;
        private ITag[] _internalArray;			// The internal list
        private int _count;						// the number of items in internalArray
        private HashIndexDictionary _hashIndexes;		// an internal Dictionary of TagName and IndexInInternalArray for performance reasons


        /// <summary>
        /// Constructor. 
        /// </summary>
        public TagListDictionary()
        {
        }

        /// <summary>
        /// Constructor. Gets the InitialCapacity of the internal Vector.
        /// </summary>
        /// <param name="initialCapacity">Initial Capacity of the internal Vector.</param>
        public TagListDictionary(int initialCapacity)
        {
            // Count stays zero here, so the first Add still discards this array and starts over
            // with a one-slot array.
            _internalArray = new ITag[initialCapacity];
        }

        /// <summary>
        /// Gets the internal Array.
        /// </summary>
        /// <returns>a ITag[]</returns>
        public ITag[] GetArray()
        {
            if (_internalArray != null)
            {
                // When the array is exactly full the live internal array is returned, so callers
                // can write into the list's storage; otherwise they get a trimmed copy.
                if (_count == _internalArray.Length)
                {
                    return _internalArray;
                }

                ITag[] outArray = new ITag[_count];
                Array.Copy(_internalArray, 0, outArray, 0, _count);
                return outArray;
            }
            // Null, not an empty array, until the first Add or after Clear.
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
        public void Add(string key, ITag value)
        {
            if (_count == 0)
            {
                // Every add after a Clear or on a fresh list starts from one slot, dropping any
                // presized array.
                _internalArray = new ITag[1];
                _hashIndexes = new HashIndexDictionary();
            }
            else if (_count == _internalArray.Length)
            {
                // Growth is one slot per add, so filling n items copies the array about n times,
                // roughly n squared over two element copies in all.
                IncreaseArray();
            }
            // Add to the Indexer
            _hashIndexes.Add(key, _count);
            // Add the item to the internalArray
            _internalArray[_count] = value;
            // The count is raised only after both the index and the slot are written, so a
            // throwing index Add leaves the list unchanged.
            ++_count;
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
        public ITag this[int index]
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
        /// <param name="key">The name of the ITag.</param>
        /// <returns>An ITag.</returns>
        public ITag this[string key]
        {
            get
            {
                if (_hashIndexes == null)
                    return null;

                if (_hashIndexes.Contains(key))
                {
                    // The stored index always points below the count, because entries are only
                    // added alongside the slot they name.
                    return _internalArray[_hashIndexes[key]];
                }
                return null;
            }
        }

        /// <summary>
        /// Clears the list.
        /// </summary>
        public void Clear()
        {
            // Cleanup nulls every slot before dropping the array, so items no longer referenced
            // elsewhere can be collected.
            Cleanup();
            _hashIndexes = null;
            _count = 0;
        }

        ///<summary>
        /// Increase the internal array by one.
        ///</summary>
        private void IncreaseArray()
        {
            // For a full array of 4 this allocates 5 slots and copies the 4 items before clearing
            // the old array.
            ITag[] hlp = new ITag[_internalArray.Length + 1];
            Array.Copy((Array)_internalArray, 0, (Array)hlp, 0, _count);
            // Cleanup must run after the copy; running it first would lose every item.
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
        /// Gets a collection containing the keys.
        /// </summary>
        /// <value>An ICollection.</value>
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
