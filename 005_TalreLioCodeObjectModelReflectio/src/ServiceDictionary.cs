/*
 * Maps a Type to an IService through the Hashtable-backed storage of DictionaryBase, so each type
 * can have at most one service.
 */
using System;
using System.Collections;
namespace TalreLio.CodeObjectModel.Reflection
{
    public sealed class ServiceDictionary : DictionaryBase
    {
        public ServiceDictionary()
            : base()
        {
        }

        /// <summary>
        /// Throws ArgumentException if the type is already present and ArgumentNullException for a
        /// null key.
        /// </summary>
        public void Add(Type key, IService value)
        {
            this.Dictionary.Add(key, value);
        }
        public void Remove(Type key)
        {
            this.Dictionary.Remove(key);
        }
        /// <summary>
        /// The getter returns null for a type that is not present. The setter adds the type or
        /// replaces its service.
        /// </summary>
        public IService this[Type key]
        {
            get
            {
                return (IService)this.Dictionary[key];
            }
            set
            {
                this.Dictionary[key] = value;
            }
        }
        public bool Contains(Type key)
        {
            return this.Dictionary.Contains(key);
        }

        public ICollection Values
        {
            get
            {
                return this.Dictionary.Values;
            }
        }
    }
}
