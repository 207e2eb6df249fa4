using System;
using System.Collections;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Stored namespace declaration and its using directive grouped in it
    /// </summary>
    public sealed class NamespaceUsingDirectivesDictionary : DictionaryBase
    {
        public NamespaceUsingDirectivesDictionary()
        {
        }

        /// <summary>
        /// Add new key-value pair to dictionary
        /// </summary>
        /// <param name="key">Namespace declaration</param>
        /// <param name="value">Using directives</param>
        public void Add(INamespaceDeclaration key, IUsing value)
        {
            // DictionaryBase throws when the key is null or already present, so a namespace can be
            // registered only once; use the indexer to replace its directives.
            Dictionary.Add(key, value);
        }

        /// <summary>
        /// Remove namespace specific directives
        /// </summary>
        /// <param name="key">Namespace declaration</param>
        public void Remove(INamespaceDeclaration key)
        {
            Dictionary.Remove(key);
        }

        /// <summary>
        /// Indexer to access entities
        /// </summary>
        public IUsing this[INamespaceDeclaration key]
        {
            get
            {
                // Returns null when the namespace was never added, since the hashtable indexer
                // does not throw for a missing key.
                return (IUsing)Dictionary[key];
            }

            set
            {
                Dictionary[key] = value;
            }
        }

        /// <summary>
        /// Partially cleanup using directives
        /// </summary>
        public void PartialCleanup()
        {
            // Enumerates the live value collection, so a PartialCleanup that adds or removes
            // namespaces here would break the enumeration.
            foreach (IUsing _using in Values)
            {
                _using.PartialCleanup();
            }
        }

        /// <summary>
        /// Indicates that specefied namespace exists
        /// </summary>
        public bool Contains(INamespaceDeclaration key)
        {
            return Dictionary.Contains(key);
        }

        /// <summary>
        /// Get collection of values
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
