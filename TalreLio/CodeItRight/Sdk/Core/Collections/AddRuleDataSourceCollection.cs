/*
 * Holds AddRuleDataSource rows in a manually grown array whose first _count slots are live, and
 * offers them to data-bound controls through IBindingList, with sorting as the only feature it
 * reports as supported. Sorting goes through the nested Sorter, which reads the property named by
 * the bound column by reflection and compares the values case-insensitively; repeated ApplySort
 * calls on one column flip the direction. RemoveAt, Clear and the IList Add, Insert and Remove
 * raise DataChanged after changing the contents, while the public Add, Insert, Remove and AddRange
 * do not. Sort changes are reported through ListChanged as a Reset. Enumeration runs over a
 * snapshot copy, so changes made during a foreach do not affect the loop.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.Serialization;

namespace TalreLio.CodeItRight.Sdk.Core.Collections
{
    /// <summary>
    /// A collection that stores <see cref="AddRuleDataSource"/> objects.
    /// </summary>
    /// <seealso cref="AddRuleDataSource"/>
    [Serializable()]
    public sealed class AddRuleDataSourceCollection : IBindingList, ICollection, IEnumerable, ICloneable, ISerializable
    {
        #region Constants

        /// <summary>
        /// Size of the first array Add creates on an empty collection and the step by which Add
        /// grows a full array, e.g. 100, then 200, then 300 slots.
        /// </summary>
        private const int ListCapacity = 100;

        #endregion

        #region Delegates

        public delegate void DataChangedEventHandler(object sender, EventArgs e);

        #endregion

        #region Events

        /// <summary>
        /// Raised with empty EventArgs after RemoveAt, Clear and the IList Add, Insert and Remove;
        /// sorting raises ListChanged instead.
        /// </summary>
        public event DataChangedEventHandler DataChanged;

        #endregion

        #region Fields

        /// <summary>
        /// Backing store; null while nothing has been added, and usually longer than _count, with
        /// the slots past _count left null.
        /// </summary>
        private AddRuleDataSource[] _internalArray;
        /// <summary>
        /// Number of live entries at the start of _internalArray; copies, sorts and enumeration use
        /// this rather than the array length.
        /// </summary>
        private int _count;
        [NonSerialized]
        private PropertyDescriptor _sortProperty;
        /// <summary>
        /// Keeps the current sort column and direction between ApplySort calls so a repeated column
        /// can be toggled.
        /// </summary>
        private Sorter _columnSorter = new Sorter();

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves the array null; the first Add allocates ListCapacity slots and the first AddRange
        /// allocates exactly the incoming count.
        /// </summary>
        public AddRuleDataSourceCollection()
        {
        }

        public AddRuleDataSourceCollection(int initialCapacity)
        {
            _internalArray = new AddRuleDataSource[initialCapacity];
        }

        /// <summary>
        /// Copies the entries of value; a null or empty source leaves the array null and Count
        /// zero.
        /// </summary>
        public AddRuleDataSourceCollection(AddRuleDataSourceCollection value)
        {
            this.AddRange(value);
        }

        public AddRuleDataSourceCollection(AddRuleDataSource[] value)
        {
            this.AddRange(value);
        }

        #endregion

        #region Deserialization Constructors

        /// <summary>
        /// Restores the three values written by GetObjectData; the sort property is not among them,
        /// so IsSorted starts out false.
        /// </summary>
        protected AddRuleDataSourceCollection(SerializationInfo info, StreamingContext context)
        {
            _columnSorter = (Sorter)info.GetValue("_columnSorter", typeof(Sorter));
            _count = info.GetInt32("_count");
            _internalArray = (AddRuleDataSource[])info.GetValue("InnerArray",
                typeof(AddRuleDataSource[]));
        }

        #endregion

        #region Implement IBindingList

        void IBindingList.AddIndex(PropertyDescriptor property)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Example: with Name sorted ascending, another ApplySort on Name sorts descending and a
        /// third ascending again, while a call on Date switches to Date ascending. The order is
        /// chosen by this toggle.
        /// </summary>
        void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction)
        {
            _sortProperty = property;
            // if the same column just change its order
            if (_columnSorter.SortColumn == property.Name)
            {
                if (_columnSorter.Order == ListSortDirection.Ascending)
                {
                    _columnSorter.Order = ListSortDirection.Descending;
                }
                else
                {
                    _columnSorter.Order = ListSortDirection.Ascending;
                }
            }
            else // other column
            {
                _columnSorter.SortColumn = property.Name;
                _columnSorter.Order = ListSortDirection.Ascending;
            }
            // do the actual sort
            this.Sort(_columnSorter);
            // A Reset with index -1 tells bound controls to reread the whole list rather than a
            // single row.
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        /// <summary>
        /// Raises ListChanged only when a handler is attached.
        /// </summary>
        protected void OnListChanged(ListChangedEventArgs ev)
        {
            if (ListChanged != null)
            {
                ListChanged(this, ev);
            }
        }

        /// <summary>
        /// Scans the live entries in order, comparing each row with value by Equals; the property
        /// argument plays no part. AddRuleDataSource does not override Equals, so a match means the
        /// very same instance. Returns -1 when nothing matches or the collection is empty.
        /// </summary>
        int IBindingList.Find(PropertyDescriptor property, object value)
        {
            if (_count > 0)
            {
                for (int i = 0; i < _count; i++)
                {
                    if (_internalArray[i].Equals(value))
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        void IBindingList.RemoveIndex(PropertyDescriptor property)
        {
        }

        /// <summary>
        /// Clears the column and property but keeps Order, so the next ApplySort on a column with a
        /// non-empty name starts ascending.
        /// </summary>
        void IBindingList.RemoveSort()
        {
            _columnSorter.SortColumn = String.Empty;
            _sortProperty = null;
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        object IBindingList.AddNew()
        {
            return null;
        }

        /// <summary>
        /// The field target keeps subscribers out of the serialized graph.
        /// </summary>
        [field: NonSerialized]
        public event ListChangedEventHandler ListChanged;

        bool IBindingList.AllowEdit
        {
            get
            {
                return false;
            }
        }

        bool IBindingList.AllowNew
        {
            get
            {
                return false;
            }
        }

        bool IBindingList.AllowRemove
        {
            get
            {
                return false;
            }
        }

        bool IBindingList.SupportsChangeNotification
        {
            get
            {
                return false;
            }
        }

        bool IBindingList.SupportsSearching
        {
            get
            {
                return false;
            }
        }

        bool IBindingList.SupportsSorting
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Sorted simply means a sort property is recorded; RemoveSort clears it and
        /// deserialization never sets it.
        /// </summary>
        bool IBindingList.IsSorted
        {
            get
            {
                return !(_sortProperty == null);
            }
        }

        ListSortDirection IBindingList.SortDirection
        {
            get
            {
                return _columnSorter.Order;
            }
        }

        PropertyDescriptor IBindingList.SortProperty
        {
            get
            {
                return _sortProperty;
            }
        }

        #endregion

        #region Implement ICollection

        bool ICollection.IsSynchronized
        {
            get
            {
                return false;
            }
        }

        public int Count
        {
            get
            {
                return _count;
            }
        }

        object ICollection.SyncRoot
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Copies only the live entries; the target needs room from index onward or Array.Copy
        /// throws.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            if (_count > 0)
            {
                Array.Copy(_internalArray, 0, array, index, _count);
            }
        }

        #endregion

        #region Implement IEnumerable

        /// <summary>
        /// The enumerator takes its snapshot here, when enumeration starts.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return new AddRuleDataSourceEnumerator(this);
        }

        #endregion

        #region Implement IList

        bool IList.IsReadOnly
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Same range rules as the public indexer below.
        /// </summary>
        object IList.this[int index]
        {
            get
            {
                return (_internalArray != null) ? _internalArray[index] : null;
            }

            set
            {
                _internalArray[index] = (AddRuleDataSource)value;
            }
        }

        /// <summary>
        /// Removes by value: the entry at index is looked up again through IndexOf, so if the same
        /// instance also sits earlier, that earlier slot is the one removed. An empty collection is
        /// left alone and raises no event.
        /// </summary>
        public void RemoveAt(int index)
        {
            if (_count > 0)
            {
                AddRuleDataSource mapping = _internalArray[index];
                this.Remove(mapping);
                if (DataChanged != null)
                    DataChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// DataChanged is raised even when a negative index leaves the collection unchanged.
        /// </summary>
        void IList.Insert(int index, object value)
        {
            this.Insert(index, (AddRuleDataSource)value);
            if (DataChanged != null)
                DataChanged(this, new EventArgs());
        }

        /// <summary>
        /// DataChanged is raised even when value was not present.
        /// </summary>
        void IList.Remove(object value)
        {
            this.Remove((AddRuleDataSource)value);
            if (DataChanged != null)
                DataChanged(this, new EventArgs());
        }

        bool IList.Contains(object value)
        {
            if (this.IndexOf((AddRuleDataSource)value) >= 0)
                return true;
            return false;
        }

        /// <summary>
        /// ResetArray nulls every slot before dropping the array, so the next Add starts over with
        /// a fresh ListCapacity array.
        /// </summary>
        public void Clear()
        {
            this.ResetArray();
            _count = 0;
            if (DataChanged != null)
                DataChanged(this, new EventArgs());
        }

        int IList.IndexOf(object value)
        {
            return this.IndexOf((AddRuleDataSource)value);
        }

        int IList.Add(object value)
        {
            this.Add((AddRuleDataSource)value);
            if (DataChanged != null)
                DataChanged(this, new EventArgs());
            return 1;
        }

        /// <summary>
        /// Returns a new array trimmed to Count, or null when empty; the enumerator depends on this
        /// being a separate copy.
        /// </summary>
        public AddRuleDataSource[] CopyTo()
        {
            if (_count > 0)
            {
                AddRuleDataSource[] mappings = new AddRuleDataSource[_count];
                Array.Copy(_internalArray, 0, mappings, 0, _count);
                return mappings;
            }
            return null;
        }

        bool IList.IsFixedSize
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region Implement ICloneable

        /// <summary>
        /// The clone gets its own Sorter with the same direction, and its own array sized to Count;
        /// the rows themselves are shared references. The column name is copied only when a sort
        /// property is set.
        /// </summary>
        public Object Clone()
        {
            AddRuleDataSourceCollection clone = new AddRuleDataSourceCollection();
            clone.SetSortData(_sortProperty, _columnSorter.Order);
            clone.AddRange(this);
            return clone;
        }

        #endregion

        #region Implement ISerializable

        /// <summary>
        /// Writes the sorter, the count and the whole backing array, null slots past Count
        /// included.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("_columnSorter", _columnSorter, typeof(Sorter));
            info.AddValue("_count", _count);
            info.AddValue("InnerArray", _internalArray, typeof(AddRuleDataSource[]));
        }

        #endregion

        /// <summary>
        /// The index is checked only against the array length, not Count: a slot at or past Count
        /// but inside the array reads as null, and writing there does not change Count.
        /// </summary>
        public AddRuleDataSource this[int index]
        {
            get
            {
                return (_internalArray != null) ? _internalArray[index] : null;
            }

            set
            {
                _internalArray[index] = value;
            }
        }

        /// <summary>
        /// Example: the first Add creates 100 slots; the 101st finds _count equal to the length and
        /// grows to 200 before storing at index 100. After AddRange of 3 rows into an empty
        /// collection the array has exactly 3 slots, so the next Add grows it to 103.
        /// </summary>
        public void Add(AddRuleDataSource value)
        {
            if (_count == 0)
            {
                _internalArray = new AddRuleDataSource[ListCapacity];
            }
            else if (_count == _internalArray.Length)
            {
                this.IncreaseCapacity();
            }

            _internalArray[_count] = value;
            _count++;
        }

        /// <summary>
        /// Grows to exactly the needed size rather than in ListCapacity steps: 5 rows in a 5-slot
        /// array plus 3 incoming gives an 8-slot array, then the 3 rows are copied to slots 5 to 7.
        /// </summary>
        public void AddRange(AddRuleDataSourceCollection items)
        {
            if (items != null)
            {
                int cItems = items.Count;
                if (cItems == 0)
                {
                    return;
                }

                // ToArray hands back the source's own backing array, not a copy, so only its first
                // cItems slots are read.
                AddRuleDataSource[] itemsArray = items.ToArray();
                if (itemsArray == null)
                {
                    return;
                }

                if (_count == 0)
                {
                    // Initial capacity = count of incoming items.
                    IncreaseCapacity(cItems);
                }
                else if (_internalArray.Length < (_count + cItems))
                {
                    // We need a bigger capacity
                    IncreaseCapacity(_count + cItems);
                }

                Array.Copy(itemsArray, 0, _internalArray, _count, cItems);
                _count += cItems;
            }
        }

        /// <summary>
        /// Same sizing and copying as the collection overload, reading straight from the given
        /// array.
        /// </summary>
        public void AddRange(AddRuleDataSource[] items)
        {
            if (items != null)
            {
                int cItems = items.Length;
                if (cItems == 0)
                {
                    return;
                }

                AddRuleDataSource[] itemsArray = items;
                if (itemsArray == null)
                {
                    return;
                }

                if (_count == 0)
                {
                    // Initial capacity = count of incoming items.
                    IncreaseCapacity(cItems);
                }
                else if (_internalArray.Length < (_count + cItems))
                {
                    // We need a bigger capacity
                    IncreaseCapacity(_count + cItems);
                }

                Array.Copy(itemsArray, 0, _internalArray, _count, cItems);
                _count += cItems;
            }
        }

        /// <summary>
        /// Builds a new array, copying the rows before index unchanged and those from index onward
        /// one slot to the right. Example: a, b, c in a full 3-slot array with Insert(1, x) gives a
        /// 4-slot array holding a, x, b, c and Count 4. A negative index is ignored without error.
        /// </summary>
        public void Insert(int index, AddRuleDataSource value)
        {
            if (index >= 0)
            {
                // The array grows by one slot only when it is full; otherwise the length is kept.
                // A collection with no array yet counts as having length zero.
                int arrayLength = (_internalArray != null) ? _internalArray.Length : 0;
                AddRuleDataSource[] newInternalArray = new
                    AddRuleDataSource[((arrayLength > _count) ?
                    arrayLength : (arrayLength + 1))];

                // Skipped when inserting at the end, where index equals Count and nothing needs to
                // shift.
                if (index <= _count - 1)
                {
                    Array.Copy(_internalArray, index, newInternalArray,
                        index + 1, (_count - index));
                }

                if (index > 0)
                {
                    Array.Copy(_internalArray, 0, newInternalArray, 0, index);
                }

                newInternalArray[index] = value;

                // The old array's slots are cleared before it is replaced.
                this.ResetArray();
                _internalArray = newInternalArray;
                _count++;
            }
        }

        /// <summary>
        /// Searches the whole backing array, including null slots past Count, so a search for null
        /// can land at or beyond Count; Remove filters such results out. Matching is by instance.
        /// </summary>
        public int IndexOf(AddRuleDataSource rule)
        {
            if (_internalArray == null)
                return -1;
            return Array.IndexOf(_internalArray, rule);
        }

        /// <summary>
        /// Removes only the first occurrence. The rows before index are copied as they are and
        /// everything after is shifted one place left into a new array of the same length, so the
        /// last slot becomes null. Example: a, b, c in 100 slots with Remove(b) gives a, c and
        /// Count 2.
        /// </summary>
        public void Remove(AddRuleDataSource rule)
        {
            int index = IndexOf(rule);
            if (index < 0 || index >= _count)
                return;

            int arrayLength = _internalArray.Length;
            AddRuleDataSource[] newInternalArray = new AddRuleDataSource[arrayLength];

            if (index > 0)
            {
                Array.Copy(_internalArray, 0, newInternalArray, 0, index);
            }

            if (index < _count - 1)
            {
                Array.Copy(_internalArray, index + 1, newInternalArray, index,
                    (arrayLength - index - 1));
            }

            this.ResetArray();
            _internalArray = newInternalArray;
            _count--;
        }

        public void Sort()
        {
            // Sorts only the live range with the column and order last set by ApplySort or
            // SetSortData.
            Array.Sort(_internalArray, 0, _count, _columnSorter);
        }

        /// <summary>
        /// Only the first Count slots are sorted, so trailing null slots never reach the comparer.
        /// </summary>
        public void Sort(IComparer sorter)
        {
            if (_internalArray == null)
                return;
            Array.Sort(_internalArray, 0, _count, sorter);
        }

        /// <summary>
        /// Used by Clone to carry the sort state over before rows are added.
        /// </summary>
        private void SetSortData(PropertyDescriptor property, ListSortDirection direction)
        {
            _sortProperty = property;
            if (property != null)
            {
                _columnSorter.SortColumn = property.Name;
            }
            _columnSorter.Order = direction;
        }

        /// <summary>
        /// Returns the backing array itself, unused slots included, or null when empty; callers
        /// must read only Count entries from it.
        /// </summary>
        private AddRuleDataSource[] ToArray()
        {
            if (_count == 0)
                return null;
            return _internalArray;
        }

        /// <summary>
        /// Grows by ListCapacity slots and copies every old slot across.
        /// </summary>
        private void IncreaseCapacity()
        {
            AddRuleDataSource[] newArray = new AddRuleDataSource[
                _internalArray.Length + ListCapacity];
            Array.Copy(_internalArray, 0, newArray, 0, _internalArray.Length);
            this.ResetArray();
            _internalArray = newArray;
        }

        /// <summary>
        /// Replaces the array with one of exactly capacity slots holding the first _count rows.
        /// When no array exists yet, one of the same size is made first so the copy of zero rows
        /// has a source.
        /// </summary>
        private void IncreaseCapacity(int capacity)
        {
            AddRuleDataSource[] newArray = new AddRuleDataSource[capacity];
            if (_internalArray == null)
            {
                _internalArray = new AddRuleDataSource[capacity];
            }
            Array.Copy(_internalArray, 0, newArray, 0, _count);
            this.ResetArray();
            _internalArray = newArray;
        }

        /// <summary>
        /// Nulls every slot before dropping the reference, so anything else holding the same array,
        /// such as a result of ToArray, sees it emptied too.
        /// </summary>
        private void ResetArray()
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

        /// <summary>
        /// Walks a private copy taken at construction, or an empty array when the collection is
        /// empty, so later changes to the collection are not seen. As with any array enumerator,
        /// Current is valid only after MoveNext returns true.
        /// </summary>
        public sealed class AddRuleDataSourceEnumerator : IEnumerator
        {
            [NonSerialized]
            private IEnumerator _enumerator;
            [NonSerialized]
            private IEnumerable _temp;

            public AddRuleDataSourceEnumerator(AddRuleDataSourceCollection mappings)
            {
                _temp = (IEnumerable)mappings.CopyTo() ?? new AddRuleDataSource[0];
                _enumerator = _temp.GetEnumerator();
            }

            public AddRuleDataSource Current
            {
                get
                {
                    return (AddRuleDataSource)_enumerator.Current;
                }
            }

            object IEnumerator.Current
            {
                get
                {
                    return _enumerator.Current;
                }
            }

            public bool MoveNext()
            {
                return _enumerator.MoveNext();
            }

            bool IEnumerator.MoveNext()
            {
                return _enumerator.MoveNext();
            }

            public void Reset()
            {
                _enumerator.Reset();
            }

            void IEnumerator.Reset()
            {
                _enumerator.Reset();
            }
        }

        /// <summary>
        /// Compares two rows by the property named in ColumnToSort. GetObjectData writes only that
        /// name, and the deserialization constructor reads back only that name.
        /// </summary>
        [Serializable()]
        private sealed class Sorter : IComparer, ISerializable
        {
            private string ColumnToSort;
            [NonSerialized]
            private ListSortDirection _order;
            [NonSerialized]
            private CaseInsensitiveComparer _objectCompare;

            public Sorter()
            {
                ColumnToSort = String.Empty;
                _objectCompare = new CaseInsensitiveComparer();
            }

            protected Sorter(SerializationInfo info, StreamingContext context)
            {
                ColumnToSort = info.GetString("ColumnToSort");
            }

            /// <summary>
            /// Reads the named property from each row by reflection, for example Name or Date, and
            /// compares the two values with CaseInsensitiveComparer, so "abc" and "ABC" tie.
            /// Example: comparing "a" with "b" gives a negative result when ascending and a
            /// positive one when descending.
            /// </summary>
            public int Compare(object x, object y)
            {
                AddRuleDataSource rule1 = ((AddRuleDataSource)x);
                AddRuleDataSource rule2 = ((AddRuleDataSource)y);

                Type rule1Type = rule1.GetType();
                Type rule2Type = rule2.GetType();

                var item1 = rule1Type.InvokeMember(ColumnToSort,
                                BindingFlags.Public | BindingFlags.NonPublic |
                                BindingFlags.Instance | BindingFlags.GetProperty,
                                null, rule1, null);

                var item2 = rule2Type.InvokeMember(ColumnToSort,
                                BindingFlags.Public | BindingFlags.NonPublic |
                                BindingFlags.Instance | BindingFlags.GetProperty,
                                null, rule2, null);

                int compareResult = _objectCompare.Compare(item1, item2);

                if (_order == ListSortDirection.Ascending)
                {
                    return compareResult;
                }
                else if (_order == ListSortDirection.Descending)
                {
                    return (-compareResult);
                }
                else
                {
                    return 0;
                }
            }

            public string SortColumn
            {
                get
                {
                    return ColumnToSort;
                }

                set
                {
                    ColumnToSort = value;
                }
            }

            public ListSortDirection Order
            {
                get
                {
                    return _order;
                }

                set
                {
                    _order = value;
                }
            }

            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                info.AddValue("ColumnToSort", ColumnToSort);
            }
        }

        /// <summary>
        /// This nested type hides System.NotSupportedException inside the collection, so
        /// IBindingList.AddIndex throws this ApplicationException-derived type.
        /// </summary>
        public sealed class NotSupportedException : ApplicationException
        {
            public NotSupportedException()
            {
            }
        }
    }
}
