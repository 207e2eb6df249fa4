using System;
using System.Collections;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Maps a name to the index of its item in the internal array of a list dictionary.
    /// A name not present gives -1.
    /// </summary>
    public sealed class HashIndexDictionary : DictionaryBase
    {
        public int this[string key]
        {
            get
            {
                object index = Dictionary[key];
                return index == null ? -1 : (int)index;
            }
            set { Dictionary[key] = value; }
        }

        public ICollection Keys
        {
            get { return Dictionary.Keys; }
        }

        /// <summary>
        /// Adds a name; a name already present is pointed at the new index.
        /// </summary>
        public void Add(string key, int index)
        {
            Dictionary[key] = index;
        }

        public bool Contains(string key)
        {
            return Dictionary.Contains(key);
        }

        /// <summary>
        /// Removes a name; returns whether it was present.
        /// </summary>
        public bool Remove(string key)
        {
            bool present = Dictionary.Contains(key);
            Dictionary.Remove(key);
            return present;
        }
    }
}
