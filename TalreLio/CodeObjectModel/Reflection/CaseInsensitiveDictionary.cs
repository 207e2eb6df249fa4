using System;
using System.Collections;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// A hash table whose string keys match regardless of case.
    /// </summary>
    public class CaseInsensitiveDictionary : Hashtable
    {
        public CaseInsensitiveDictionary()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        /// <summary>
        /// Copies the entries of the given dictionary.
        /// </summary>
        public CaseInsensitiveDictionary(IDictionary dictionary)
            : base(dictionary, StringComparer.OrdinalIgnoreCase)
        {
        }

        /// <summary>
        /// Holds each item of the collection as both key and value.
        /// </summary>
        public CaseInsensitiveDictionary(ICollection keys)
            : this()
        {
            foreach (object key in keys)
            {
                this[key] = key;
            }
        }
    }
}
