using System;
using System.Collections;
using System.Reflection;
using System.Text;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace TalreLio.CodeItRight.UpdateCheck
{
	/// <summary>
	/// Backs an array-based binding list of ProfileUpdate items; only the first _count slots are
	/// live, the rest of _internalArray is spare capacity.
	/// </summary>
	[Serializable]
	public sealed class ProfileUpdateCollection : IBindingList, IList, ICloneable, ISerializable
	{
		private const int INIT_CAPACITY = 100;

		private DataChangedEventHandler _dataChangedEvent;

        /// <summary>
        /// Null until the first add unless the capacity constructor was used; several members check
        /// for null before touching it.
        /// </summary>
        ProfileUpdate[] _internalArray;
        private int _count;

        /// <summary>
        /// Not serialized, so after deserialization IsSorted reports false even though the sorter's
        /// column is restored.
        /// </summary>
        [NonSerialized]
        private PropertyDescriptor _prop;
        private Sorter _columnSorter = new Sorter();

        #region ipmlementation of collection constructors
        public ProfileUpdateCollection()
        {
        }
        public ProfileUpdateCollection(int initialCapacity)
        {
            _internalArray = new ProfileUpdate[initialCapacity];
        }
        public ProfileUpdateCollection(ProfileUpdateCollection value)
        {
            this.AddRange(value);
        }
        public ProfileUpdateCollection(ProfileUpdate[] value)
        {
            this.AddRange(value);
        }
        #endregion

        #region deserialization constructor
        /// <summary>
        /// Restores the sorter, count and whole backing array; the sort direction is not stored by
        /// Sorter, so it comes back as the enum default.
        /// </summary>
        protected ProfileUpdateCollection(SerializationInfo info, StreamingContext context)
        {
            _columnSorter = (Sorter)info.GetValue("_columnSorter", typeof(Sorter));
            _count = info.GetInt32("_count");
            _internalArray = (ProfileUpdate[])info.GetValue("InnerArray", typeof(ProfileUpdate[]));
        }
        #endregion

        /// <summary>
        /// Adds and removes handlers with a compare-exchange retry loop, so concurrent subscribers
        /// do not lose each other's handlers.
        /// </summary>
        public event DataChangedEventHandler DataChanged
        {
            add
            {
                DataChangedEventHandler dataChangedHandler = this._dataChangedEvent;

                DataChangedEventHandler comparand;
                do
                {
                    comparand = dataChangedHandler;
                    DataChangedEventHandler newValue = (DataChangedEventHandler) Delegate.Combine(comparand, value);

                    // If another thread changed the field between the read and the exchange, the
                    // returned value differs from comparand and the loop retries with the newer
                    // list.
                    dataChangedHandler = System.Threading.Interlocked.CompareExchange(ref this._dataChangedEvent, newValue, comparand);
                }
                while ( dataChangedHandler != comparand );
            }
            remove
            {
                DataChangedEventHandler dataChangedHandler = this._dataChangedEvent;

                DataChangedEventHandler comparand;
                do
                {
                    comparand = dataChangedHandler;
                    DataChangedEventHandler newValue = (DataChangedEventHandler) Delegate.Remove(comparand, value);

                    dataChangedHandler = System.Threading.Interlocked.CompareExchange(ref this._dataChangedEvent, newValue, comparand);
                }
                while ( dataChangedHandler != comparand );
            }
        }

        #region implementation of ICollection
        bool System.Collections.ICollection.IsSynchronized
        {
            get { return false; }
        }
        public int Count
        {
            get { return _count; }
        }
        object System.Collections.ICollection.SyncRoot
        {
            get { return this; }
        }
        public void CopyTo(System.Array array, int index)
        {
            if (_count > 0)
                System.Array.Copy(_internalArray,0,array,index,_count);
        }
        #endregion

        #region implementation of IEnumerable
        IEnumerator IEnumerable.GetEnumerator()
        {
            // Enumerates a snapshot copy, so changing the collection during a foreach does not
            // affect the running loop.
            return new ProfileUpdateEnumerator(this);
        }
        public sealed class ProfileUpdateEnumerator:System.Collections.IEnumerator
        {
            [NonSerialized]
            private IEnumerator _enumerator;
            [NonSerialized]
            private IEnumerable _temp;

            public ProfileUpdateEnumerator(ProfileUpdateCollection mappings)
            {
                // CopyTo returns null when empty, so an empty array keeps MoveNext working and
                // simply returning false.
                _temp = ( (mappings.CopyTo() ?? new ProfileUpdate[0]));
                _enumerator = _temp.GetEnumerator();
            }

            public ProfileUpdate Current
            {
                get
                {
                    return ( (ProfileUpdate)(_enumerator.Current));
                }
            }

            object System.Collections.IEnumerator.Current
            {
                get
                {
                    return ( _enumerator.Current);
                }
            }

            public bool MoveNext()
            {
                return _enumerator.MoveNext();
            }

            bool System.Collections.IEnumerator.MoveNext()
            {
                return _enumerator.MoveNext();
            }

            public void Reset()
            {
                _enumerator.Reset();
            }

            void System.Collections.IEnumerator.Reset()
            {
                _enumerator.Reset();
            }
        }
        #endregion

        #region implementation of IList
        bool System.Collections.IList.IsReadOnly
        {
            get { return false; }
        }
        object System.Collections.IList.this[int index]
        {
            get
            {
                // Indexes the backing array rather than checking _count, so an index past Count
                // but inside capacity returns null instead of throwing.
                if(_internalArray!= null)
                    return _internalArray[index];
                return null;
            }
            set
            {
                _internalArray[index] =  (ProfileUpdate)value;
            }
        }
        public void RemoveAt(int index)
        {
            // With no items this does nothing and raises no event, even for an out-of-range index.
            if (_count > 0)
            {
                ProfileUpdate mapping = _internalArray[index];
                // Removes by value, so if the same instance appears twice the first occurrence
                // goes, not necessarily the one at index.
                this.Remove(mapping);
                if(_dataChangedEvent!=null)
                    _dataChangedEvent(this,new EventArgs());
            }
        }
        void System.Collections.IList.Insert(int index, object value)
        {
            this.Insert(index,(ProfileUpdate)value);
            if (_dataChangedEvent != null)
                _dataChangedEvent(this,new EventArgs());
        }
        void System.Collections.IList.Remove(object item)
        {
            this.Remove(((ProfileUpdate) item));
            if (_dataChangedEvent != null)
                _dataChangedEvent(this,new EventArgs());
        }
        bool System.Collections.IList.Contains(object item)
        {
            if (this.IndexOf(((ProfileUpdate) item)) >= 0)
                return true;
            else
                return false;
        }
        public void Clear()
        {
            // ClearHandles nulls every slot and drops the array, so the next Add starts again with
            // a fresh array of INIT_CAPACITY.
            this.ClearHandles();
            _count = 0;
            if (_dataChangedEvent != null)
                _dataChangedEvent(this,new EventArgs());
        }
        int System.Collections.IList.IndexOf(object item)
        {
            return this.IndexOf(((ProfileUpdate) item));
        }
        int System.Collections.IList.Add(object value)
        {
            this.Add(((ProfileUpdate) value));
            if (_dataChangedEvent != null)
                _dataChangedEvent(this,new EventArgs());
            // Returns 1 regardless of where the item landed, not the new item's index.
            return 1;
        }
        public ProfileUpdate[] CopyTo()
        {
            if (_count > 0)
            {
                ProfileUpdate[] array = new ProfileUpdate[_count];
                System.Array.Copy(_internalArray,0, array, 0, _count);
                return array;
            }
            else
                return null;
        }
        bool System.Collections.IList.IsFixedSize
        {
            get { return false; }
        }
        #endregion

        #region implementation of ICloneable
        public object Clone()
        {
            ProfileUpdateCollection collection = new ProfileUpdateCollection();
            // Copies the sort column and direction before the items; the items are copied by
            // reference, not cloned.
            collection.ApplySort(this._prop, _columnSorter.Order);
            collection.AddRange(this);
            return collection;
        }

        #endregion

        #region implementation of ISerializable
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("_columnSorter", this._columnSorter,typeof(Sorter));
            info.AddValue("_count", this._count);
            info.AddValue("InnerArray", this._internalArray, typeof(ProfileUpdate[]));
        }
        #endregion

        #region implementation of searching methods

        public ProfileUpdate this[int index] 
        {
            get 
			{
				if(_internalArray!= null)
					return _internalArray[index];
				return null;
            }
            set
            {
                _internalArray[index] = value;
            }
        }

        public void Add(ProfileUpdate value)
        {
            // A count of zero always gets a new array, which also covers the cases where Clear or
            // removing the last item left it null.
            if (_count == 0)
            {
                this._internalArray = new ProfileUpdate[INIT_CAPACITY];
            }
            else if (_count == _internalArray.Length)
            {
                // Grows by a fixed INIT_CAPACITY step, e.g. 100 to 200 to 300, rather than
                // doubling.
                this.EnsureInitialCapacity();
            }
            _internalArray[_count] = value;
            _count++;
        }
        public void AddRange(ProfileUpdateCollection items)
        {
            if (items != null)
            {
                int len = items.Count;
                if (len == 0)
                    return;
                // Reads the source's backing array directly; only the first len entries are copied
                // below.
                ProfileUpdate[] values = items.GetArrayValue();
                if(values == null)
                    return; 
       
                // From empty, the array is sized to exactly len, so the next single Add triggers
                // growth.
                if (_count == 0)
                {
                    EnsureCapacity(len);
                }
                else if ((_internalArray.Length) < _count + len)
                {
                    EnsureCapacity(_count + len);
                }
                System.Array.Copy(values, 0, _internalArray, _count, len);
                _count += len;
            }
        }

        #region generic methods
        public void AddRange(ProfileUpdate[] items)
        {

            if(items != null)
            {
                int len = items.Length;
                if (len == 0)
                    return;
                ProfileUpdate[] values = items;
                if(values == null)
                    return; 
       
                if (_count == 0)
                {
                    EnsureCapacity(len);
                }
                else if ((_internalArray.Length) < _count + len)
                {
                    EnsureCapacity(_count + len);
                }
                System.Array.Copy(values, 0, _internalArray, _count, len);
                _count += len; 
            }
        }

		public void Insert(int index, ProfileUpdate value)
		{
			if(index < 0)
				return;
            // Throws if nothing was ever added, since _internalArray is still null.
            int len = _internalArray.Length;
            
            // Grows by one slot only when the array is full; e.g. length 100 with 100 items gives
            // 101.
            int capacity = len > _count ? len : (len + 1);
            ProfileUpdate[] elements = new ProfileUpdate[capacity];

            // if an element at index exists then shift all elements approriately to accomodate the new element
            if(index <= (_count-1))
            {
                // Shifts the tail right by one, e.g. inserting at 2 with 5 items moves slots 2 to
                // 4 into 3 to 5.
                System.Array.Copy(_internalArray, index, elements, index+1, _count-index);
            }
            // Copy over the values before index
            if(index > 0)
            {
                System.Array.Copy(_internalArray, 0, elements, 0, index);
            }
            elements[index] =  value;
			// Clears the old array's slots before dropping it; the new array already holds copies
			// of the references.
			ClearHandles();
            this._internalArray = elements;
            _count++;
			
		}

        public int IndexOf(ProfileUpdate rule)
		{
             // Searches the whole backing array, including unused null slots beyond _count, so
             // searching for null can match spare capacity.
             if (_internalArray == null)
                 return -1;
             return System.Array.IndexOf(_internalArray, rule);
		}

		public void Remove(ProfileUpdate rule)
		{			
			int index = this.IndexOf(rule);
            // An index at or past _count means the match was in spare capacity and is treated as
            // not found.
            if (index < 0 || index >= _count)
                return;
            int len = _internalArray.Length;
            ProfileUpdate[] elements = new ProfileUpdate[len];

            // Copy over values from both sides of index to remove
            if(index > 0)
            {
                System.Array.Copy(_internalArray, 0, elements, 0, index);
            }
            if(index < (_count-1))
            {
                // Copies all the way to the array end, not just to _count, so the trailing null
                // slots shift along too.
                System.Array.Copy(_internalArray, index+1, elements, index, len-index-1);
            }
			ClearHandles();
            this._internalArray = elements;
            _count--;
		}
        public void Sort()
        {
            if (_internalArray != null)
                System.Array.Sort(_internalArray, 0, _count, _columnSorter);
        }

        public void Sort(IComparer sorter)
        {
            if (_internalArray != null)
                System.Array.Sort(_internalArray, 0, _count, sorter);
        }
        #endregion

		#endregion

		#region Automatically implemented methods
        private void ApplySort(PropertyDescriptor prop, ListSortDirection direction)
        {
            _prop = prop;
            if (prop != null)
                _columnSorter.SortColumn = prop.Name;
            _columnSorter.Order = direction;
        }
        private ProfileUpdate[] GetArrayValue()
        {
            if (_count == 0)
                return null;
            return this._internalArray;
        }

        /// <summary>
        /// Called only when the array is full; keeps all existing references and adds INIT_CAPACITY
        /// empty slots.
        /// </summary>
        private void EnsureInitialCapacity()
        {
            ProfileUpdate[] temp = new ProfileUpdate[this._internalArray.Length + INIT_CAPACITY];
            System.Array.Copy(_internalArray, temp, _internalArray.Length);
            ClearHandles();
            _internalArray = temp;
        }
        private void EnsureCapacity(int capacity)
        {
            ProfileUpdate[] temp = new ProfileUpdate[capacity];
            // Covers the first allocation; the copy below then copies _count items, which is zero
            // in that case.
            if(_internalArray == null)
                _internalArray = new ProfileUpdate[capacity];
            System.Array.Copy(_internalArray,0,temp,0,_count);
            ClearHandles();
            _internalArray = temp;
        }
        /// <summary>
        /// Nulls each slot before releasing the array, so anything still holding the old array sees
        /// no items.
        /// </summary>
        private void ClearHandles()
        {
            if (_internalArray != null)
            {
                int len = _internalArray.Length;
                if (len > 0)
                {
                    for (int i = 0; i < len; i++)
                    {
                        _internalArray[i] = null;
                    }
                }
                _internalArray = null;
            }
        }
        #endregion

        #region implementation of IBindingList
        void IBindingList.AddIndex(PropertyDescriptor prop)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Clicking the current sort column again flips direction; a new column always starts
        /// ascending. A null prop throws here.
        /// </summary>
        void IBindingList.ApplySort(PropertyDescriptor prop, ListSortDirection direction)
        {
            _prop = prop;
            if (prop.Name == _columnSorter.SortColumn)
            {
                if (this._columnSorter.Order == ListSortDirection.Ascending)
                    this._columnSorter.Order = ListSortDirection.Descending;
                else
                    this._columnSorter.Order = ListSortDirection.Ascending;
            }
            else
            {
                _columnSorter.SortColumn = prop.Name;
                _columnSorter.Order = ListSortDirection.Ascending;
            }
            this.Sort(_columnSorter);
            // A Reset notification makes bound grids reload every row after the reorder.
            this.OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }
        protected void OnListChanged(ListChangedEventArgs ev)
        {
            if (_onListChanged != null)
                _onListChanged(this, (ev));
        }
        int IBindingList.Find(PropertyDescriptor prop, object key)
        {
            if (_count > 0)
            {
                for (int i = 0; i < _count; i++)
                {
                    // Compares each item itself to key; prop is ignored.
                    if (_internalArray[i].Equals(key))
                        return i;
                }
            }
            return -1;
        }
        void IBindingList.RemoveIndex(PropertyDescriptor prop) {}
        void IBindingList.RemoveSort()
        {
            _columnSorter.SortColumn = string.Empty;
            _prop = null;
            this.OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }
        object IBindingList.AddNew() { return null; }

        [NonSerialized()]
        private ListChangedEventHandler _onListChanged;

        public event ListChangedEventHandler ListChanged
        {
            add
            {
                _onListChanged = (ListChangedEventHandler)
                    System.Delegate.Combine(_onListChanged, value);
            }
            remove
            {
                _onListChanged = (ListChangedEventHandler)
                    System.Delegate.Remove(_onListChanged, value);
            }
        }
        bool IBindingList.AllowEdit { get { return true; } }
        bool IBindingList.AllowNew { get { return false; } }
        bool IBindingList.AllowRemove { get { return false; } }
        bool IBindingList.SupportsChangeNotification { get { return true; } }
        bool IBindingList.SupportsSearching { get { return false; } }
        bool IBindingList.SupportsSorting { get { return true; } }
        bool IBindingList.IsSorted { get { return _prop != null; } }
        ListSortDirection IBindingList.SortDirection { get { return _columnSorter.Order; } }
        PropertyDescriptor IBindingList.SortProperty { get { return _prop; } }
        #endregion

        #region Nested Classes
        /// <summary>
        /// Compares items by reading the property named in SortColumn through reflection,
        /// case-insensitively for strings.
        /// </summary>
        [Serializable()]
        sealed class Sorter
             : System.Collections.IComparer, ISerializable
        {
            private string ColumnToSort;

            /// <summary>
            /// Only the column name is persisted; direction and the comparer are rebuilt or left at
            /// defaults on load.
            /// </summary>
            [NonSerialized]
            private ListSortDirection ORDER;
            [NonSerialized]
            private System.Collections.CaseInsensitiveComparer ObjectCompare;

            public Sorter()
            {
                ColumnToSort = string.Empty;
                this.ObjectCompare = new System.Collections.CaseInsensitiveComparer();
            }
            public int Compare(object x, object y)
            {
                ProfileUpdate rule1 = (ProfileUpdate)x;
                ProfileUpdate rule2 = (ProfileUpdate)y;
                Type t1 = rule1.GetType();
                Type t2 = rule2.GetType();
                // ColumnToSort must name a readable property on every item; an empty name, as
                // after RemoveSort, makes reflection throw.
                object o1 = t1.InvokeMember(ColumnToSort,
                                            BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetProperty,
                                            null, rule1, null);
                object o2 = t2.InvokeMember(ColumnToSort,
                                            BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetProperty,
                                            null, rule2, null);

                int compareResult = this.ObjectCompare.Compare(o1, o2);

                if (this.ORDER == ListSortDirection.Ascending)
                {
                    return compareResult;
                }
                else if (this.ORDER == ListSortDirection.Descending)
                {
                    return -compareResult;
                }
                else
                {
                    // Any direction value other than the two defined ones treats all items as
                    // equal.
                    return 0;
                }
            }
            public string SortColumn
            {
                get
                {
                    return this.ColumnToSort;
                }
                set
                {
                    this.ColumnToSort = value;
                }
            }
            public ListSortDirection Order
            {
                get
                {
                    return this.ORDER;
                }
                set
                {
                    this.ORDER = value;
                }
            }
            /// <summary>
            /// ObjectCompare is not stored, so a new comparer is created here on load.
            /// </summary>
            protected Sorter(SerializationInfo info, StreamingContext context)
            {
                this.ColumnToSort = info.GetString("ColumnToSort");
                this.ObjectCompare = new System.Collections.CaseInsensitiveComparer();
            }
            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                info.AddValue("ColumnToSort", this.ColumnToSort);
            }
        }

        public sealed class NotSupportedException
            : ApplicationException
        {
            public NotSupportedException() : base() { }
        }
        #endregion

        public delegate void DataChangedEventHandler(object sender, EventArgs e);
	}
}
