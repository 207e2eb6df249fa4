using System;
using System.Collections;
using System.Collections.Specialized;

namespace TalreLio.GhostDoc.Gui
{
    /// <summary>
    /// Contains a collection of string elements to use it in a
    /// StringListEditBox.
    /// </summary>
    public sealed class StringListEditBoxItems : IList
    {
        /// <summary>
        /// Contains all elements.
        /// </summary>
        private StringCollection elements;

        /// <summary>
        /// Starts with an empty list of its own.
        /// </summary>
        public StringListEditBoxItems()
            : this(new StringCollection())
        {
        }

        /// <summary>
        /// Wraps the given collection without copying it, so this object and the caller share one
        /// list. Changes made directly on that collection raise no Changed event.
        /// </summary>
        internal StringListEditBoxItems(StringCollection elements)
        {
            this.elements = elements;
        }

        private void OnChanged(EventArgs e)
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // handler list, even if a handler is removed in between.
            EventHandler handler = this.Changed;

            if(handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Occurs when the collection is changed.
        /// </summary>
        public event EventHandler Changed;

        #region IList Members

        /// <summary>
        /// Adds the specified string to collection.
        /// </summary>
        public int Add(string value)
        {
            int result = this.elements.Add(value);

            // Changed is raised only after the element is stored, so handlers always see the new
            // contents.
            this.OnChanged(new EventArgs());

            return result;
        }

        /// <summary>
        /// Adds the specified strings to collection.
        /// </summary>
        public void AddRange(string[] value)
        {
            this.elements.AddRange(value);

            this.OnChanged(new EventArgs());
        }

        /// <summary>
        /// Replaces all elements of collection with the specified strings.
        /// </summary>
        public void SetRange(string[] value)
        {
            // Clearing and adding both happen before the single Changed call, so a replacement
            // raises one event rather than one per step.
            this.elements.Clear();
            this.elements.AddRange(value);

            this.OnChanged(new EventArgs());
        }

        /// <summary>
        /// Replaces all elements of collection with the strings of the specified collection.
        /// </summary>
        public void SetRange(StringCollection value)
        {
            this.elements.Clear();

            // Items are added one by one because StringCollection.AddRange takes an array, not
            // another collection.
            foreach(string item in value)
            {
                this.elements.Add(item);
            }

            this.OnChanged(new EventArgs());
        }

        /// <summary>
        /// Inserts the specified string to collection.
        /// </summary>
        public void Insert(int index, string value)
        {
            this.elements.Insert(index, value);

            this.OnChanged(new EventArgs());
        }

        /// <summary>
        /// Removes the specified string from collection.
        /// </summary>
        public void Remove(string value)
        {
            // Only the first matching occurrence is removed. Changed is raised whether or not
            // anything was found.
            this.elements.Remove(value);

            this.OnChanged(new EventArgs());
        }

        /// <summary>
        /// Removes the string at the given index from collection.
        /// </summary>
        public void RemoveAt(int index)
        {
            this.elements.RemoveAt(index);

            this.OnChanged(new EventArgs());
        }

        /// <summary>
        /// Removes all elements from collection.
        /// </summary>
        public void Clear()
        {
            this.elements.Clear();

            this.OnChanged(new EventArgs());
        }

        /// <summary>
        /// Gets if collection is read only.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return this.elements.IsReadOnly;
            }
        }

        /// <summary>
        /// Gets or sets a string in collection at the given index.
        /// </summary>
        public string this[int index]
        {
            get
            {
                return this.elements[index];
            }
            set
            {
                // String inequality compares contents, so assigning an equal string raises no
                // Changed event.
                if(this.elements[index] != value)
                {
                    this.elements[index] = value;
                    this.OnChanged(new EventArgs());
                }
            }
        }
        /// <summary>
        /// Gets or sets an object at the given index.
        /// </summary>
        object IList.this[int index]
        {
            get
            {
                return ((IList)this.elements)[index];
            }
            set
            {
                if(((IList)this.elements)[index] != value)
                {
                    ((IList)this.elements)[index] = value;
                    this.OnChanged(new EventArgs());
                }
            }
        }
        /// <summary>
        /// Inserts the specified object to collection.
        /// </summary>
        void IList.Insert(int index, object value)
        {
            ((IList)this.elements).Insert(index, value);

            this.OnChanged(new EventArgs());
        }

        /// <summary>
        /// Removes the given object from collection.
        /// </summary>
        void IList.Remove(object value)
        {
            ((IList)this.elements).Remove(value);

            this.OnChanged(new EventArgs());
        }

        /// <summary>
        /// Determines if the collection contains the given string.
        /// </summary>
        public bool Contains(string value)
        {
            return this.elements.Contains(value);
        }

        /// <summary>
        /// Determines if collection contains the given object.
        /// </summary>
        bool IList.Contains(object value)
        {
            return ((IList)this.elements).Contains(value);
        }

        /// <summary>
        /// Returns the index of the specified string in collection.
        /// </summary>
        public int IndexOf(string value)
        {
            return this.elements.IndexOf(value);
        }

        /// <summary>
        /// Returns the index of the specified object in collection.
        /// </summary>
        int IList.IndexOf(object value)
        {
            return ((IList)this.elements).IndexOf(value);
        }

        /// <summary>
        /// Adds an element to collection.
        /// </summary>
        int IList.Add(object value)
        {
            return this.Add((string)value);
        }

        /// <summary>
        /// Determines if collection has a fixed size.
        /// </summary>
        public bool IsFixedSize
        {
            get
            {
                // Always false, because the list can grow and shrink through Add, Insert and
                // Remove.
                return false;
            }
        }

        #endregion

        #region ICollection Members

        /// <summary>
        /// Gets if the collection is synchronized.
        /// </summary>
        public bool IsSynchronized
        {
            get
            {
                return this.elements.IsSynchronized;
            }
        }

        /// <summary>
        /// Gets the number of elements contains by the collection.
        /// </summary>
        public int Count
        {
            get
            {
                return this.elements.Count;
            }
        }

        /// <summary>
        /// Copies all strings to specified array.
        /// </summary>
        public void CopyTo(string[] array, int index)
        {
            this.elements.CopyTo(array, index);
        }

        /// <summary>
        /// Copies all objects to specified array.
        /// </summary>
        void ICollection.CopyTo(Array array, int index)
        {
            ((ICollection)this.elements).CopyTo(array, index);
        }

        /// <summary>
        /// Returns an object to use for synchronization.
        /// </summary>
        public object SyncRoot
        {
            get
            {
                return this.elements.SyncRoot;
            }
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Returns an enumerator for collection.
        /// </summary>
        public StringEnumerator GetEnumerator()
        {
            // Returns the underlying collection's enumerator. Changing the list while iterating
            // makes that enumerator throw.
            return this.elements.GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator for collection.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)this.elements).GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Returns all items as string array.
        /// </summary>
        public string[] GetStrings()
        {
            // A fresh array is filled on each call, so callers can change it without touching the
            // list.
            string[] result = new string[this.elements.Count];
            this.elements.CopyTo(result, 0);
            return result;
        }
    }
}
