using System;
using System.ComponentModel;
using System.Collections;
#pragma warning disable CC_0024, CC_0028, CC_0020, CC_0021
namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Represents a collection of PreviewDataSourceRow objects for use with the
    /// PreviewDataSource class.
    /// </summary>
    public sealed class PreviewDataSourceCollection :
        CollectionBase, IBindingList, ICloneable
    {
        #region Delegates and Events
        /// <summary>
        /// Raises the ListChanged event.
        /// </summary>
        /// <param name="e">A ListChangedEventArgs that contains the event data.</param>
        private void OnListChanged(ListChangedEventArgs e)
        {
            //
            // Raise the ListChanged event.
            //
            if (listChanged != null)
            {
                // Handlers run synchronously on the calling thread, in the order they were added.
                listChanged(this, e);
            }
        }

        /// <summary>
        /// Raises ListChanged after an item is added or inserted.
        /// </summary>
        protected override void OnInsertComplete(int index, object value)
        {
            OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
        }

        /// <summary>
        /// Raises ListChanged after an item is replaced.
        /// </summary>
        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            OnListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, index));
        }

        /// <summary>
        /// Raises ListChanged after an item is removed.
        /// </summary>
        protected override void OnRemoveComplete(int index, object value)
        {
            OnListChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
        }

        /// <summary>
        /// Raises ListChanged after the collection is cleared.
        /// </summary>
        protected override void OnClearComplete()
        {
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }
        #endregion

        #region Instance Fields
        /// <summary>
        /// An event that tracks changes to the data in the collection.
        /// </summary>
        private ListChangedEventHandler listChanged;

        /// <summary>
        /// The property descriptor by which the collection is sorted.
        /// </summary>
        private PropertyDescriptor sortProperty = null;

        /// <summary>
        /// The comparer used to sort the collection.
        /// </summary>
        private SortComparer comparer =
            new SortComparer();
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the PreviewDataSourceCollection class.
        /// </summary>
        public PreviewDataSourceCollection()
        {
        }

        /// <summary>
        /// Initializes a new instance of the PreviewDataSourceCollection class
        /// containing the elements of the specified collection.
        /// </summary>
        /// <param name="value">
        /// A PreviewDataSourceCollection, the elements of which will be copied
        /// into the new collection.
        /// </param>
        public PreviewDataSourceCollection(PreviewDataSourceCollection value)
        {
            // AddRange ignores a null collection, so this constructor yields an empty list for
            // null.
            this.AddRange(value);
        }

        /// <summary>
        /// Initializes a new instance of the PreviewDataSourceCollection class
        /// containing the elements of the specified array.
        /// </summary>
        /// <param name="value">
        /// An array of PreviewDataSourceRow objects, the elements of which will
        /// be added to the new collection.
        /// </param>
        public PreviewDataSourceCollection(PreviewDataSourceRow[] value)
        {
            // This overload reads value.Length directly, so a null array throws here.
            this.AddRange(value);
        }
        #endregion

        #region Members

        /// <summary>
        /// Adds a new item to the list.
        /// </summary>
        object IBindingList.AddNew()
        {
            // AllowNew reports false, so bound controls are not expected to call this.
            return null;
        }

        /// <summary>
        /// This method is not supported.
        /// </summary>
        void IBindingList.AddIndex(PropertyDescriptor property)
        {
            // This is the nested ApplicationException subclass, not System.NotSupportedException.
            // A handler catching the system type will not catch it.
            throw new PreviewDataSourceCollection.NotSupportedException();
        }

        /// <summary>
        /// Sorts the collection on a specified property descriptor, using
        /// the specified direction.
        /// </summary>
        void IBindingList.ApplySort(PropertyDescriptor property,
             ListSortDirection direction)
        {
            // The descriptor is stored first so IsSorted becomes true even on the first sort
            // request.
            sortProperty = property;

            // Asking again for the same property name flips the direction and ignores the
            // direction argument. For example, two requests on one column give ascending, then
            // descending.
            if (property.Name == comparer.GetPropertyName())
            {
                if (comparer.GetDirection() == ListSortDirection.Ascending)
                {
                    comparer.SetDirection(ListSortDirection.Descending);
                }
                else
                {
                    comparer.SetDirection(ListSortDirection.Ascending);
                }
            }
            else
            {
                // A property that differs from the current one always starts ascending.
                comparer.SetPropertyName(property.Name);
                comparer.SetDirection(ListSortDirection.Ascending);
            }

            // The shared comparer instance is passed, so its name and direction also drive later
            // calls to Sort().
            Sort(comparer);

            // Reset with index -1 tells bound controls to reread the whole list rather than one
            // item.
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        /// <summary>
        /// Returns the index of the first row that equals the specified key.
        /// </summary>
        int IBindingList.Find(PropertyDescriptor property, object key)
        {
            // Rows are compared as whole objects with Equals and the property argument is not
            // used. The first match wins.
            for (int i = 0; i < List.Count; i++ )
            {
                object key1 = List[i];
                
                // Equals is called on the stored row, so a null row in the list throws
                // NullReferenceException here.
                if (key1.Equals(key))
                {
                    return i;
                }
            }

            //
            // Reaching this point means the value wasn't found so return -1.
            //
            return -1;
        }

        /// <summary>
        /// This method is not supported.
        /// </summary>
        void IBindingList.RemoveIndex(PropertyDescriptor property)
        {
            //
            // Do nothing as indexing is not supported.
            //
        }

        /// <summary>
        /// Removes any sort applied on the collection.
        /// </summary>
        void IBindingList.RemoveSort()
        {
            // With the name cleared, the next ApplySort on any property counts as a new property
            // and starts ascending.
            comparer.SetPropertyName(String.Empty);
            sortProperty  = null;

            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        /// <summary>
        /// An event that informs listeners of any changes in the collection.
        /// </summary>
        public event ListChangedEventHandler ListChanged
        {
            add
            {
                // Delegate.Combine and Remove accept null on either side, so the field returns to
                // null after the last handler is removed. OnListChanged tests for that null.
                listChanged = (ListChangedEventHandler)
                    System.Delegate.Combine(listChanged, value);
            }
                
            remove
            {
                listChanged = (ListChangedEventHandler)
                    System.Delegate.Remove(listChanged, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the collection items can be edited.
        /// This property always returns true.
        /// </summary>
        bool IBindingList.AllowEdit
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether new items can be added.
        /// This property always returns false.
        /// </summary>
        bool IBindingList.AllowNew
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether items can be removed. This property
        /// always returns false.
        /// </summary>
        bool IBindingList.AllowRemove
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the collection notifies clients
        /// that the property list or items have changed. This
        /// property always returns true.
        /// </summary>
        bool IBindingList.SupportsChangeNotification
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the collection supports searching
        /// using the Find method.
        /// This property always returns false.
        /// </summary>
        bool IBindingList.SupportsSearching
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the collection supports sorting.
        /// This property always returns true.
        /// </summary>
        bool IBindingList.SupportsSorting
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the collection is sorted.
        /// </summary>
        bool IBindingList.IsSorted
        {
            get
            {
                // IsSorted depends only on sortProperty, not on the comparer's name.
                return sortProperty != null;
            }
        }

        /// <summary>
        /// Gets the direction in which the collection is sorted.
        /// </summary>
        ListSortDirection IBindingList.SortDirection
        {
            get
            {
                // The comparer's direction is returned even when no sort is applied.
                return comparer.GetDirection();
            }
        }

        /// <summary>
        /// Gets the property descriptor to which the collection is sorted.
        /// </summary>
        PropertyDescriptor IBindingList.SortProperty
        {
            get
            {
                return sortProperty;
            }
        }

        /// <summary>
        /// Gets or sets a PreviewDataSourceRow object at a particular
        /// ordinal index.
        /// </summary>
        /// <param name="index">
        /// The zero-based ordinal index of the PreviewDataSourceRow object to
        /// get or set.
        /// </param>
        /// <returns>
        /// A PreviewDataSourceRow object at the specified ordinal index.
        /// </returns>
        public PreviewDataSourceRow this[int index]
        {
            get
            {
                return( (PreviewDataSourceRow) (this.List[index]) );
            }
            set
            {
                // Setting, adding, inserting and removing raise ListChanged through the
                // CollectionBase completion methods.
                this.List[index] = value;
            }
        }

        /// <summary>
        /// Adds an object to the end of the PreviewDataSourceCollection.
        /// </summary>
        /// <param name="value">
        /// The PreviewDataSourceRow object to be added to the end of the
        /// PreviewDataSourceCollection.
        /// </param>
        /// <returns>
        /// The index at which the value has been added.
        /// </returns>
        public int Add(PreviewDataSourceRow value)
        {
            // Single adds append at the end and never re-sort.
            return( this.List.Add(value) );
        }

        /// <summary>
        /// Adds the elements of an array to the end of the
        /// PreviewDataSourceCollection.
        /// </summary>
        /// <param name="value">
        /// An array of type PreviewDataSourceRow containing the objects to be
        /// added to the end of the PreviewDataSourceCollection.
        /// </param>
        public void AddRange(PreviewDataSourceRow[] value)
        {
            for (int i = 0; (i < value.Length); i = (i + 1))
            {
                this.Add(value[i]);
            }
        }

        /// <summary>
        /// Adds the contents of another PreviewDataSourceCollection to the end of
        /// the collection.
        /// </summary>
        /// <param name="items">
        /// A PreviewDataSourceCollection containing the objects to add to the
        /// collection.
        /// </param>
        public void AddRange(PreviewDataSourceCollection items)
        {
            // A null collection adds nothing.
            if (items != null)
            {
                int count = items.Count;

                for (int i = 0; i < count; i++)
                {
                    this.Add(items[i]);
                }

                //
                // Now check is the collection is sorted.
                //
                if (sortProperty != null)
                {
                    // The list is re-sorted once after all rows are added, and only when a sort
                    // property is set. The array overload never re-sorts.
                    this.Sort();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the PreviewDataSourceCollection
        /// contains the specified PreviewDataSourceRow object.
        /// </summary>
        /// <param name="value">
        /// The PreviewDataSourceRow object to locate in the
        /// PreviewDataSourceCollection.
        /// </param>
        /// <returns>
        /// true if the PreviewDataSourceCollection contains the specified
        /// object; otherwise, false.
        /// </returns>
        public bool Contains(PreviewDataSourceRow value)
        {
            return( this.List.Contains(value) );
        }

        /// <summary>
        /// Copies a PreviewDataSourceCollection or a portion of it to a one-dimensional
        /// array.
        /// </summary>
        /// <param name="array">
        /// The one-dimensional Array that is the destination of the elements
        /// copied from PreviewDataSourceCollection. The Array must have
        /// zero-based indexing.
        /// </param>
        /// <param name="index">
        /// The zero-based index in array at which copying begins.
        /// </param>
        public void CopyTo(PreviewDataSourceRow[] array, int index)
        {
            this.List.CopyTo(array, index);
        }

        /// <summary>
        /// Searches for the specified PreviewDataSourceRow object and returns the
        /// zero-based index of the first occurrence within the entire
        /// PreviewDataSourceCollection.
        /// </summary>
        /// <param name="value">
        /// The PreviewDataSourceRow object to locate in the
        /// PreviewDataSourceCollection.
        /// </param>
        /// <returns>
        /// The zero-based index of the first occurrence of value within the entire
        /// PreviewDataSourceCollection, if found; otherwise, -1.
        /// </returns>
        public int IndexOf(PreviewDataSourceRow value)
        {
            return( this.List.IndexOf(value) );
        }

        /// <summary>
        /// Inserts an element into the PreviewDataSourceCollection at the
        /// specified index.
        /// </summary>
        /// <param name="index">
        /// The zero-based index at which value should be inserted.
        /// </param>
        /// <param name="value">
        /// The PreviewDataSourceRow object to insert.
        /// </param>
        public void Insert(int index, PreviewDataSourceRow value)
        {
            this.List.Insert(index, value);
        }

        /// <summary>
        /// Returns an enumerator that can iterate through the
        /// PreviewDataSourceCollection.
        /// </summary>
        /// <returns>
        /// An <see cref="PreviewDataSourceCollection.PrintAdapterEnumerator"/> object that
        /// can iterate through the PreviewDataSourceCollection.
        /// </returns>
        public new PrintAdapterEnumerator GetEnumerator()
        {
            return( new PrintAdapterEnumerator( this ) );
        }

        /// <summary>
        /// Removes a specific PreviewDataSourceRow object from the
        /// PreviewDataSourceCollection.
        /// </summary>
        /// <param name="value">
        /// The PreviewDataSourceRow object to remove from the
        /// PreviewDataSourceCollection.
        /// </param>
        /// <remarks>
        /// Throws an ArgumentException if the object is not found in the
        /// PreviewDataSourceCollection.
        /// </remarks>
        public void Remove(PreviewDataSourceRow value)
        {
            this.List.Remove(value);
        }

        /// <summary>
        /// Priovides for sorting the list internally by calling the
        /// built-in CollectionBase.InnerList.Sort() method.
        /// <seealso cref="CollectionBase" />
        /// </summary>
        public void Sort()
        {
            // The sort uses the current comparer state, as set by ApplySort, RemoveSort or
            // SetSort.
            InnerList.Sort(comparer);
        }

        /// <summary>
        /// Priovides for sorting the list internally by calling the
        /// built-in CollectionBase.InnerList.Sort() method.
        /// <seealso cref="CollectionBase" />
        /// </summary>
        public void Sort(IComparer sorter)
        {
            InnerList.Sort(sorter);
        }
        
        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>A new object that is a copy of this instance.</returns>
        /// <remarks>
        /// The collection's existing sort order is preserved.
        /// </remarks>
        public object Clone()
        {
            PreviewDataSourceCollection values = new PreviewDataSourceCollection();

            // The sort is set before the rows are added so that AddRange re-sorts the copy once.
            values.SetSort(sortProperty, comparer.GetDirection());
            // The same row references are stored, so the clone and the original share
            // PreviewDataSourceRow objects.
            values.AddRange(this);

            return values;
        }

        /// <summary>
        /// Sets the sort property.
        /// </summary>
        /// <param name="sortProperty">
        /// The property descriptor by which the collection should be sorted.
        /// </param>
        /// <param name="direction">A <see cref="ListSortDirection" />.</param>
        internal void SetSort(PropertyDescriptor sortProperty,
                              ListSortDirection direction)
        {
            this.sortProperty = sortProperty;

            // With a null descriptor the comparer keeps its previous name, and only the direction
            // changes.
            if (sortProperty != null)
            {
                comparer.SetPropertyName(sortProperty.Name);
            }

            comparer.SetDirection(direction);
        }
        #endregion

        #region Inner Classes
        /// <summary>
        /// Represents an exception that is thrown when a method from an
        /// interface is not supported.
        /// </summary>
        [Serializable]
        private sealed class NotSupportedException : ApplicationException
        {
            /// <summary>
            /// Initializes a new instance of the NotSupportedException class.
            /// </summary>
            public NotSupportedException()
            {
            }
        }

        /// <summary>
        /// Represents a simple comparer for PreviewDataSourceRow objects.
        /// </summary>
        private sealed class SortComparer : IComparer
        {
            /// <summary>
            /// The name of the property to sort by.
            /// </summary>
            private string sort;

            /// <summary>
            /// Sorting direction.
            /// </summary>
            private ListSortDirection direction;

            /// <summary>
            /// Initializes a new instance of the SortComparer class.
            /// </summary>
            public SortComparer()
            {
                // An empty name means no property is chosen yet, so ApplySort treats any real
                // property name as new.
                this.sort = String.Empty;
            }

            /// <summary>
            /// Compares two PreviewDataSourceRow objects.
            /// </summary>
            /// <param name="x">The first PreviewDataSourceRow object.</param>
            /// <param name="y">The second PreviewDataSourceRow object.</param>
            /// <returns>
            /// Always 0.
            /// </returns>
            public int Compare(object x, object y)
            {
                return 0;
            }

            /// <summary>
            /// Sets the name of the property to sort by.
            /// </summary>
            public void SetPropertyName(string value)
            {
                sort = value;
            }

            /// <summary>
            /// Gets the name of the property to sort by.
            /// </summary>
            public string GetPropertyName()
            {
                return sort;
            }

            /// <summary>
            /// Sets the sorting direction.
            /// </summary>
            /// <param name="value">
            /// A <see cref="ListSortDirection" /> value.
            /// </param>
            public void SetDirection(ListSortDirection value)
            {
                direction = value;
            }

            /// <summary>
            /// Gets the sorting direction.
            /// </summary>
            /// <returns>
            /// A <see cref="ListSortDirection" /> value.
            /// </returns>
            public ListSortDirection GetDirection()
            {
                return direction;
            }
        }
        #endregion

        #region Types
        /// <summary>
        /// Supports simple iteration over an
        /// <see cref="PreviewDataSourceCollection"/>.
        /// </summary>
        public sealed class PrintAdapterEnumerator : IEnumerator
        {
            #region Instance Fields
            /// <summary>
            /// The enumerator used internally for iterating.
            /// </summary>
            private IEnumerator enumerator;

            /// <summary>
            /// The enumerable object containing the elements to enumerate.
            /// </summary>
            private IEnumerable temp;
            #endregion

            #region Constructors
            /// <summary>
            /// Initializes a new instance of the PrintAdapterEnumerator class.
            /// </summary>
            /// <param name="mappings">
            /// An PreviewDataSourceCollection to enumerate.
            /// </param>
            public PrintAdapterEnumerator(PreviewDataSourceCollection mappings)
            {
                // The cast is needed because it calls CollectionBase's enumerator, not this
                // class's hiding GetEnumerator, which would recurse. Changing the list during
                // iteration invalidates the underlying ArrayList enumerator.
                temp = ( mappings );

                // This is null only when mappings is null. In that case enumerator stays null and
                // the first MoveNext throws.
                if (temp != null)
                {
                    enumerator = temp.GetEnumerator();
                }
            }
            #endregion

            #region Members
            /// <summary>
            /// Gets the current element in the collection.
            /// </summary>
            public PreviewDataSourceRow Current
            {
                get
                {
                    return( (PreviewDataSourceRow) (enumerator.Current) );
                }
            }

            /// <summary>
            /// Gets the current element in the collection.
            /// </summary>
            object IEnumerator.Current
            {
                get
                {
                    return( enumerator.Current );
                }
            }

            /// <summary>
            /// Advances the enumerator to the next element of the collection.
            /// </summary>
            /// <returns>
            /// true it the enumerator was successfully advanced to the next
            /// element; false if the enumerator has passed the end of the
            /// collection.
            /// </returns>
            public bool MoveNext()
            {
                return( enumerator.MoveNext() );
            }

            /// <summary>
            /// Advances the enumerator to the next element of the collection.
            /// </summary>
            /// <returns>
            /// true it the enumerator was successfully advanced to the next
            /// element; false if the enumerator has passed the end of the
            /// collection.
            /// </returns>
            bool IEnumerator.MoveNext()
            {
                return( enumerator.MoveNext() );
            }

            /// <summary>
            /// Sets the enumerator to its initial position, which is before the
            /// first element in the collection.
            /// </summary>
            public void Reset()
            {
                enumerator.Reset();
            }

            /// <summary>
            /// Sets the enumerator to its initial position, which is before the
            /// first element in the collection.
            /// </summary>
            void IEnumerator.Reset()
            {
                enumerator.Reset();
            }
            #endregion
        }
        #endregion
    }
}
