#region Using directives

using System;
using System.Collections;

#endregion

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// This class is used to store services by their type.
    /// </summary>
    public sealed class ServiceDictionary : DictionaryBase
    {
        public ServiceDictionary()
        {
        }

        /// <summary>
        /// Adds an element with the specified key and value to the dictionary. 
        /// </summary>
        /// <param name="key">The Key of the element to add.</param>
        /// <param name="value">The Value of the element to add.</param>
        public void Add(Type key, IService value)
        {
            // Hashtable semantics apply: a null key throws, and adding a type that is already
            // present throws instead of replacing it.
            Dictionary.Add(key, value);
        }

        /// <summary>
        /// Removes the element with the specified key from the dictionary. 
        /// </summary>
        /// <param name="key">The Key of the element to remove.</param>
        public void Remove(Type key)
        {
            Dictionary.Remove(key);
        }

        /// <summary>
        /// Indexer. Gets or replaces the element
        /// with the specified key.
        /// </summary>
        public IService this[Type key]
        {
            get
            {
                // An absent type yields null, since the Hashtable indexer returns null for missing
                // keys and the cast passes null through.
                return (IService)Dictionary[key];
            }
            set
            {
                // Unlike Add, assigning to an existing type replaces its service without throwing.
                Dictionary[key] = value;
            }
        }

        public bool Contains(Type key)
        {
            return Dictionary.Contains(key);
        }

        /// <summary>
        /// Gets all Values stored in the dictionary. 
        /// </summary>
        public ICollection Values
        {
            get
            {
                return Dictionary.Values;
            }
        }
    }
}
