namespace TalreLio.CodeItRight.CodeMetrics {
    using System;
    using System.ComponentModel;
    using System.Collections;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using System.Xml;
    using System.IO;

    using TalreLio.Core.Services;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.CodeItRight.CodeMetrics.Export;

    /// <summary>
    /// Bindable list of CodeMetricsItem kept in a growable array, where only the first _count slots
    /// hold items. Sorting goes through the nested Sorter, and serialization writes only the
    /// sorter, the count and the array, never any event handlers.
    /// </summary>
    [Serializable()]
    public sealed class CodeMetricsCollection :
        IBindingList, IList, ICollection, IEnumerable, ICloneable, ISerializable
    {
        #region private vars

        /// <summary>
        /// A constant that indicates the capacity of the inner array.
        /// </summary>
        private const int DefaultCapacity = 100;

        private DataChangedEventHandler dataChangedEvent;

        /// <summary>
        /// A member variable that is used to save the items.
        /// </summary>
        private CodeMetricsItem[] _internalArray;

        /// <summary>
        /// A member variable that is used to save the count of the list.
        /// </summary>
        private int _count;

        /// <summary>
        /// Binding handlers are dropped on serialization, and a deserialized list starts with no
        /// ListChanged subscribers.
        /// </summary>
        [NonSerialized]
        private ListChangedEventHandler fireChanged;
        /// <summary>
        /// A member variable that is used to save the column to sort.
        /// </summary>
        [NonSerialized]
        private PropertyDescriptor _sortProperty;

        /// <summary>
        /// A member variable that is used to save the columns to sort 
        /// and in which order to sort.
        /// </summary>
        private Sorter _columnSorter = new Sorter();

        #endregion

        public CodeMetricsCollection()
        {
        }

        public CodeMetricsCollection(int initialCapacity)
        {
            _internalArray = new CodeMetricsItem[initialCapacity];
        }

        public CodeMetricsCollection(CodeMetricsCollection value)
        {
            AddRange(value);
        }

        public CodeMetricsCollection(CodeMetricsItem[] value)
        {
            AddRange(value);
        }

        /// <summary>
        /// Field names must match the keys written in GetObjectData. _sortProperty is not restored,
        /// so IsSorted reports false after deserialization even when a sort column was saved.
        /// </summary>
        protected CodeMetricsCollection(SerializationInfo info, StreamingContext context)
        {
            // The sorter created here is replaced by the deserialized one on the next line.
            _columnSorter = new Sorter();
            _columnSorter = (Sorter)info.GetValue("_columnSorter", typeof(Sorter));
            _count = info.GetInt32("_count");
            _internalArray = (CodeMetricsItem[])info.GetValue("InnerArray", typeof(CodeMetricsItem[]));
        }

        public delegate void DataChangedEventHandler(object sender, EventArgs e);

        /// <summary>
        /// This delegate implements the event that fires whenever
        /// the list has been changed.
        /// </summary>
        /// <param name="sender">Object that fires the event.</param>
        /// <param name="e">An EventArgs that contains the event data.</param>
        public event DataChangedEventHandler DataChanged 
        {
            // Lock-free add: the read, combine and swap repeat until no other thread has replaced
            // the handler between the read and the CompareExchange.
            add 
            {
                DataChangedEventHandler prevHandler;
                DataChangedEventHandler newHandler;
                do 
                {
                    prevHandler = this.dataChangedEvent;
                    newHandler = (DataChangedEventHandler) Delegate.Combine(prevHandler, value);
                }
                while (prevHandler != System.Threading.Interlocked.CompareExchange(ref dataChangedEvent, newHandler, prevHandler));
            }
            // Same retry loop as add, so concurrent removals do not lose each other's changes.
            remove 
            {
                DataChangedEventHandler prevHandler;
                DataChangedEventHandler newHandler;
                do 
                {
                    prevHandler = this.dataChangedEvent;
                    newHandler = (DataChangedEventHandler) Delegate.Remove(prevHandler, value);
                } while(prevHandler != System.Threading.Interlocked.CompareExchange(ref dataChangedEvent, newHandler, prevHandler));
            }
        }

        #region method implemented from IBindingList

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="prop">The PropertyDescriptor to add to the indexes.</param>
        void IBindingList.AddIndex(PropertyDescriptor prop)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Sorts the list.
        /// </summary>
        /// <param name="prop">The PropertyDescriptor to sort by.</param>
        /// <param name="direct">The ListSortDirection to sort by.</param>
        void IBindingList.ApplySort(PropertyDescriptor prop, ListSortDirection direct)
        {
            // Save the column to sort:
            this._sortProperty = prop;
            // Exists the sort column already?
            if (this._columnSorter.SortColumn == prop.Name)
            {
                //If so, change the order
                if (this._columnSorter.Order == ListSortDirection.Ascending)
                {
                    // Applying a sort to the column that is already sorted flips the direction and
                    // ignores the direct argument. Example: two sorts on "Name" give ascending,
                    // then descending.
                    this._columnSorter.Order = ListSortDirection.Descending;
                }
                else
                {
                    this._columnSorter.Order = ListSortDirection.Ascending;
                }
            }
            else
            {
                // A new column always starts ascending, whatever direction the caller passed.
                this._columnSorter.SortColumn = prop.Name;
                // Default sort direction order is Ascending
                this._columnSorter.Order = ListSortDirection.Ascending;
            }
            // Sort the items now.
            this.Sort(_columnSorter);
            // Notify the changes.
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        protected void OnListChanged(ListChangedEventArgs ev) 
        {
            if(fireChanged != null)
            {
                fireChanged(this, ev);
            }
        }

        /// <summary>
        /// Searches the list for an item equal to the key.
        /// </summary>
        /// <param name="prop">The PropertyDescriptor to search.</param>
        /// <param name="key">An object containing the value to locate in the IBindingList.</param>
        /// <returns>The index of the item, or -1 if it is not found.</returns>
        int IBindingList.Find(PropertyDescriptor prop, object key)
        {
            // The whole item is compared with key using object.Equals. The prop argument plays no
            // part in the search.
            if(_count > 0)
            {
                for(int index=0; index<_count; index++)
                {
                    if(object.Equals(_internalArray[index], key))
                    {
                        return index;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Not Supported
        /// </summary>
        /// <param name="prop">The PropertyDescriptor to remove from the indexes used for searching.</param>
        void IBindingList.RemoveIndex(PropertyDescriptor prop)
        {
        }

        /// <summary>
        /// Removes the sort from the list.
        /// </summary>
        void IBindingList.RemoveSort()
        {
            // Only the sort settings are cleared. Items keep the order of the last sort.
            this._columnSorter.SortColumn = string.Empty;
            _sortProperty = null;
            // Notify the changes.
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        /// <summary>
        /// Not supported
        /// </summary>
        /// <returns>Always returns null.</returns>
        object IBindingList.AddNew()
        {
            return null;
        }

        /// <summary>
        /// Occurs when the list changes or an item in the list changes.
        /// </summary>
        public event ListChangedEventHandler ListChanged
        {
            // Unlike DataChanged, this is a plain read-combine-write with no retry loop.
            add
            {
                fireChanged = (ListChangedEventHandler) Delegate.Combine(fireChanged, value);
            }
            remove
            {
                fireChanged = (ListChangedEventHandler) Delegate.Remove(fireChanged, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether items in the list can be edited. 
        /// Always returns true.
        /// </summary>
        bool IBindingList.AllowEdit
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Returns whether items can be added to the list using 
        /// AddNew. Always returns false.
        /// </summary>
        bool IBindingList.AllowNew
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Entries can't be removed from the list.
        /// </summary>
        bool IBindingList.AllowRemove
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Indicates whether the list supports change notification. 
        /// Always returns true.
        /// </summary>
        bool IBindingList.SupportsChangeNotification
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Indicates whether the list supports searching.
        /// </summary>
        bool IBindingList.SupportsSearching
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Indicates whether the list supports sorting. 
        /// Always returns true.
        /// </summary>
        bool IBindingList.SupportsSorting
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Indicates whether the list has been sorted.
        /// </summary>
        bool IBindingList.IsSorted
        {
            get
            {
                // Sorted state follows _sortProperty alone, which only ApplySort, RemoveSort and
                // InnerSort set.
                return (_sortProperty != null);
            }
        }

        /// <summary>
        /// Gets the direction the list is sorted.
        /// </summary>
        ListSortDirection IBindingList.SortDirection
        {
            get
            {
                return this._columnSorter.Order;
            }
        }

        /// <summary>
        /// Gets the PropertyDescriptor that is being used for sorting.
        /// </summary>
        PropertyDescriptor IBindingList.SortProperty
        {
            get
            {
                return _sortProperty;
            }
        }

        #endregion

        #region method implemented from ICollection

        /// <summary>
        /// Gets a value indicating whether access to the collection is synchronized.
        /// </summary>
        /// <value>Always returns false.</value>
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
        /// Copies the items of the collection to an array. 
        /// </summary>
        /// <param name="array">The array that is the destination of the values.</param>
        /// <param name="index">The index in array where copying begins.</param>
        public void CopyTo(Array array, int index)
        {
            if(_count > 0)
            {
                Array.Copy(_internalArray, 0, array, index, _count);
            }
        }

        /// <summary>
        /// Gets an enumerator that can iterate through a collection.		 
        /// </summary>
        /// <returns>An IEnumerator that can be used to iterate through the collection.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return new ItemEnumerator(this);
        }

        #endregion

        #region method implemented from IList

        /// <summary>
        /// Gets a value indicating whether the collection is read-only. 
        /// </summary>
        bool IList.IsReadOnly
        {
            get
            {
                return false;
            }
        }

        object IList.this[int index]
        {
            get
            {
                // With no array yet, any index returns null. An index between _count and the array
                // length returns an empty slot rather than throwing.
                if(_internalArray != null)
                {
                    return _internalArray[index];
                }
                else
                    return null;
            }
            set
            {
                _internalArray[index] = (CodeMetricsItem)value;
            }
        }

        /// <summary>
        /// Removes the item at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the item to remove.</param>
        /// <returns>Nothing.</returns>
        public void RemoveAt(int index)
        {
            // Nothing happens on an empty list. The item is removed by value through Remove, so
            // when an equal item sits earlier, that earlier one goes.
            if(_count > 0)
            {
                CodeMetricsItem itemToRemove = _internalArray[index];
                Remove(itemToRemove);
                OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));

                if(dataChangedEvent != null)
                {
                    dataChangedEvent(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Inserts an item into the collection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which value should be inserted.</param>
        /// <param name="value">The item to insert.</param>
        /// <returns>Nothing.</returns>
        void IList.Insert(int index, object value)
        {
            Insert(index, (CodeMetricsItem)value);
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));

            if(dataChangedEvent != null)
            {
                dataChangedEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Removes the first occurrence of a specific object from the collection.
        /// </summary>
        /// <param name="value">The Object to remove from the collection. The value can be null. </param>
        void IList.Remove(object value)
        {
            Remove((CodeMetricsItem)value);
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));

            if(dataChangedEvent != null)
            {
                dataChangedEvent(this, EventArgs.Empty);
            }
        }

        bool IList.Contains(object value)
        {
            if(IndexOf((CodeMetricsItem)value) >= 0)
            {
                return true;
            }
            else
                return false;
        }

        public void Clear()
        {
            // The old array is released entirely, so the next Add allocates a fresh one of
            // DefaultCapacity.
            DerefInternalArray();
            _count = 0;
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
            if(dataChangedEvent != null)
            {
                dataChangedEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Determines the index of the specified item in the 
        /// collection.
        /// </summary>
        /// <param name="value">The item to locate in the collection.</param>
        /// <returns>The index of value, if found; otherwise, -1.</returns>
        int IList.IndexOf(object value)
        {
            return IndexOf((CodeMetricsItem)value);
        }

        /// <summary>
        /// Adds an item to the end of the collection.
        /// </summary>
        /// <param name="value">The item to be added to the end of the collection.</param>
        /// <returns>Always returns 1.</returns>
        int IList.Add(object value)
        {
            Add((CodeMetricsItem)value);
            OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, _count - 1));

            if(dataChangedEvent != null)
            {
                dataChangedEvent(this, EventArgs.Empty);
            }
            return 1;

        }

        /// <summary>
        /// Copies the values to a new array.
        /// </summary>
        /// <returns>An array that contains copies of the values in the collection.</returns>
        public CodeMetricsItem[] CopyTo()
        {
            // Returns null, not an empty array, when the list is empty. ItemEnumerator relies on
            // handling that case.
            if(_count > 0)
            {
                CodeMetricsItem[] newArray = new CodeMetricsItem[_count];
                Array.Copy(_internalArray, 0, newArray, 0, _count);
                return newArray;
            }
            else
                return null;
        }

        /// <summary>
        /// Gets a value indicating whether the collection has a fixed size. 
        /// Always returns false.
        /// </summary>
        bool IList.IsFixedSize
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>A new object that is a copy of this instance.</returns>
        public object Clone()
        {
            CodeMetricsCollection newIssueCollection = new CodeMetricsCollection();
            // Sort settings are copied before the items are added. Array.Copy in AddRange copies
            // item references, so both collections share the same CodeMetricsItem objects.
            newIssueCollection.InnerSort(_sortProperty, _columnSorter.Order);
            newIssueCollection.AddRange(this);
            return newIssueCollection;
        }

        /// <summary>
        /// The key strings here are read back by the protected constructor, so change both places
        /// together.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {                        
            info.AddValue ("_columnSorter", _columnSorter, typeof(Sorter));          
            info.AddValue ("_count", _count);
            info.AddValue ("InnerArray", _internalArray, typeof(CodeMetricsItem[]));
        }

        #endregion

        /// <summary>
        /// This nested type hides System.NotSupportedException inside the class, so AddIndex throws
        /// this ApplicationException subtype.
        /// </summary>
        public sealed class NotSupportedException : ApplicationException
        {
            public NotSupportedException() : base()    {   }
        }

        public CodeMetricsItem this[int index]
        {
            get
            {
                if(_internalArray != null)
                {
                    return _internalArray [index];
                }
                else
                    return null;
            }
            set
            {
                _internalArray [index] = value;
            }
        }

        /// <summary>
        /// Adds an item to the end of the collection.
        /// </summary>
        /// <param name="value">The item to be added to the end of the collection.</param>
        public void Add (CodeMetricsItem value)
        {
            // The first Add on an empty list always allocates DefaultCapacity slots and replaces
            // any existing array. After that, capacity grows by 100 each time it fills: 100, 200,
            // 300.
            if(_count == 0)
            {
                _internalArray = new CodeMetricsItem[DefaultCapacity];
            }
            else if(_count == _internalArray.Length)
            {
                IncreaseInternalArray();
            }
            _internalArray[_count] = value;
            ++_count;
        }

        public void AddRange(CodeMetricsCollection items)
        {
            if(items != null)
            {
                // Empty or null sources leave the list unchanged.
                int count = items.Count;
                if(count == 0)
                {
                    return;
                }
                // GetInnerArray returns the source's live array, not a copy, so only its first
                // count slots are copied.
                CodeMetricsItem[] array = items.GetInnerArray();
                if(array == null)
                {
                    return;
                }
                // On an empty list, the array is sized exactly to the incoming count. Otherwise it
                // grows only to the exact total. Example: capacity 6 holding 5 items, plus 3 more,
                // gives capacity 8.
                if(_count == 0)
                {
                    IncreaseInternalArray(count);
                }
                else if(_internalArray.Length < (_count + count))
                {
                    IncreaseInternalArray(_count + count);
                }
                Array.Copy(array, 0, _internalArray, _count, count);
                _count += count;
            }
        }

        public void AddRange(CodeMetricsItem[] items)
        {
            if(items != null)
            {
                int count = items.Length;
                if(count == 0)
                {
                    return;
                }
                CodeMetricsItem[] array = items;
                if(array == null)
                {
                    return;
                }
                if(_count == 0)
                {
                    IncreaseInternalArray(count);
                }
                else if(_internalArray.Length < (_count + count))
                {
                    IncreaseInternalArray(_count + count);
                }
                Array.Copy(array, 0, _internalArray, _count, count);
                _count += count;
            }
        }

        /// <summary>
        /// Inserts an element into the collection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which the value should be inserted.</param>
        /// <param name="value">The Object to insert. The value can be null.</param>
        /// <returns>Nothing.</returns>
        public void Insert (int index, CodeMetricsItem value)
        {
            // A negative index is ignored without an error.
            if(index >= 0)
            {
                // Every insert builds a new array. Capacity grows by one only when the array is
                // full. Example: capacity 100 with 100 items becomes 101.
                int prevCapacity = _internalArray != null ? _internalArray.Length : 0;
                CodeMetricsItem[] newArray = 
                    new CodeMetricsItem[prevCapacity > _count ? prevCapacity : prevCapacity + 1];

                // if it's not appending
                if(index <= _count - 1)
                {
                    // Items from index onward shift one slot right to open the gap.
                    Array.Copy(_internalArray, index, 
                           newArray, index + 1, 
                           _count - index);
                }
                if(index > 0)
                {
                    // Items before index are copied to the same positions.
                    Array.Copy(_internalArray, 0, 
                           newArray, 0, 
                           index);
                }
                
                newArray[index] = value;
                
                // release the original array
                DerefInternalArray();
                // replace it.
                _internalArray = newArray;

                ++_count;
            }
        }

        /// <summary>
        /// Indexof operation
        /// </summary>
        /// <param name="rule">item to find</param>
        /// <returns>index of the value found. -1 if the value is not in the list.</returns>
        public int IndexOf(CodeMetricsItem rule)
        {
            if(_internalArray == null)
            {
                return -1;
            }
            return Array.IndexOf(_internalArray, rule, 0, _count);
        }

        /// <summary>
        /// Remove Operation
        /// </summary>
        /// <param name="rule">value to remove</param>
        public void Remove(CodeMetricsItem rule)
        {
            // Only the first equal item is removed, and a missing item leaves the list unchanged.
            int index = IndexOf(rule);
            if(index < 0 || index >= _count)
            {
                return;
            }
            int prevCapacity = _internalArray.Length;
            // A fresh array of the same capacity is filled. Items after the removed one shift one
            // slot left.
            CodeMetricsItem[] newArray = new CodeMetricsItem[prevCapacity];

            // if not the head
            if(index > 0)
            {
                Array.Copy(_internalArray, 0, 
                           newArray, 0, 
                           index);
            }
            // if not the tail
            if(index < _count - 1)
            {
                Array.Copy(_internalArray, index + 1, 
                           newArray, index, 
                           prevCapacity - index - 1);
            }

            // release the original array
            DerefInternalArray();
            // replace it.
            _internalArray = newArray;

            --_count;
        }

        /// <summary>
        /// Sorts the elements in the collection using the current column sorter.
        /// </summary>
        public void Sort()
        {
            if(_internalArray != null)
            {
                // Only the used part of the array is sorted. Empty slots past _count would
                // otherwise reach Sorter.Compare.
                Array.Sort(_internalArray, 0, _count, _columnSorter);
            }
        }

        /// <summary>
        /// Sorts the elements in the collection using the specified System.Collections.IComparer.
        /// </summary>
        /// <param name="sorter">The IComparer to use when comparing elements.</param>
        public void Sort(IComparer sorter)
        {
            if(_internalArray != null)
            {
                Array.Sort(_internalArray, 0, _count, sorter);
            }
        }

        /// <summary>
        /// The report links to the stylesheet under the "Xsl" folder of the installed application
        /// path.
        /// </summary>
        public void ExportToXml(string fileName)
        {
            // Get the installed app path.
            string appPath = Path.Combine(FileUtilityService.InstalledAppPath, "Xsl");
            string xslFile = Path.Combine(appPath, "CodeItRightMetricsReport.xsl");
            ExportToXml(fileName, xslFile);
        }

        public void ExportToXml(string fileName, string xslFileName)
        {
            IProjectService service = 
                ((IProjectService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IProjectService)));
            // The report's project name is empty when no solution is open.
            string prjName = (service.CurrentOpenSolution != null) ? service.CurrentOpenSolution.Name : string.Empty;
            CodeMetricsReportWrapper output = new CodeMetricsReportWrapper(prjName, this);
            // An empty default namespace keeps the report elements unqualified.
            XmlSerializer serializer = new XmlSerializer(typeof(CodeMetricsReportWrapper), string.Empty);
            // Write output
            WriteCodeMetricsOutput(fileName, xslFileName, serializer, output);
        }

        #region private method

        /// <summary>
        /// "Dereference" inner array.
        /// </summary>
        private void DerefInternalArray()
        {
            // Every slot is cleared before the array is dropped. Callers must copy items out
            // first, as the growth and remove paths do.
            if(_internalArray != null)
            {
                int length = _internalArray.Length;
                if(length > 0)
                {
                    for(int index=0;index<length; index++)
                    {
                        _internalArray[index] = null;
                    }
                }
                _internalArray = null;
            }
        }

        private CodeMetricsItem[] GetInnerArray()
        {
            if(_count == 0)
            {
                return null;
            }
            else
                return _internalArray;
        }

        /// <summary>
        /// Private method to increase capacity
        /// </summary>
        private void IncreaseInternalArray()
        {
            CodeMetricsItem[] newArray = new CodeMetricsItem[_internalArray.Length + DefaultCapacity];
            Array.Copy(_internalArray, 0, newArray, 0, _internalArray.Length);
            DerefInternalArray();
            _internalArray = newArray;
        }

        private void IncreaseInternalArray(int InitialCapacity)
        {
            CodeMetricsItem[] newArray = new CodeMetricsItem[InitialCapacity];
            if(_internalArray == null)
            {
                // With no array yet, an empty temporary is created so that the copy of _count
                // items has a source.
                _internalArray = new CodeMetricsItem[InitialCapacity];
            }
            Array.Copy(_internalArray, 0, newArray, 0, _count);
            DerefInternalArray();
            _internalArray = newArray;
        }

        private void InnerSort(PropertyDescriptor prop, ListSortDirection direct)
        {
            _sortProperty = prop;
            if(prop != null)
            {
                _columnSorter.SortColumn = prop.Name;
            }
            _columnSorter.Order = direct;
        }

        private static void WriteCodeMetricsOutput(string outputFile, string xslFile, XmlSerializer serializer, object output)
        {
            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
            // An empty prefix mapped to an empty namespace stops the serializer from adding its
            // xsi and xsd declarations to the root.
            namespaces.Add(string.Empty, string.Empty);
            // Create a FileStream to write with.
            FileStream writer = new FileStream(outputFile, FileMode.Create, FileAccess.Write, FileShare.Write);

            try
            {
                // Move to a 0 position.
                writer.Position = 0;
                StreamWriter stream = new StreamWriter(writer);
                try
                {
                    // Create an XmlTextWriter object.
                    XmlTextWriter xtWriter = new XmlTextWriter(stream);
                    // Check if the xslFile is given
                    if(xslFile != null)
                    {
                        xslFile = xslFile.Replace("\\", "/");
                        if (xslFile.Length > 0)
                        {
                            if (!xslFile.StartsWith("file:///"))
                            {
                                xslFile = "file:///" + xslFile;
                            }
                        }
                        // The processing instruction must be written before the root element. An
                        // empty xslFile still writes it, with an empty href.
                        xtWriter.WriteProcessingInstruction("xml-stylesheet", 
                            "type=\"text/xsl\" href=\"" + xslFile + "\"");
                    }
                    // Serialize the output.
                    serializer.Serialize(xtWriter, output, namespaces);
                    // Flush the writer.
                    xtWriter.Close();
                }
                finally
                {
                    if (stream != null)
                    {
                        stream.Close();
                    }
                }
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close();
                }
            }
            // Open the output XML document.
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, loading the file fetches no external resources. The load and save
            // rewrite the written file through XmlDocument.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(outputFile);
            xmlDoc.Save(outputFile);
        }

        internal sealed class ItemEnumerator : IEnumerator
        {
            [NonSerialized]
            private IEnumerator _innerEnumerator;

            public ItemEnumerator(CodeMetricsCollection collection)
            {
                // The enumerator walks a snapshot copy, so changes to the list during enumeration
                // do not affect it.
                CodeMetricsItem[] items = collection.CopyTo();
                _innerEnumerator = (items != null ? items : new CodeMetricsItem[0]).GetEnumerator();
            }

            public CodeMetricsItem CurrentItem
            {
                get
                {
                    return (CodeMetricsItem)_innerEnumerator.Current;
                }
            }

            object IEnumerator.Current
            {
                get
                {
                    return _innerEnumerator.Current;
                }
            }

            public bool Advance()
            {
                return _innerEnumerator.MoveNext();
            }

            bool IEnumerator.MoveNext()
            {
                return _innerEnumerator.MoveNext();
            }

            public void Restart()
            {
                _innerEnumerator.Reset();
            }

            void IEnumerator.Reset()
            {
                _innerEnumerator.Reset();
            }
        }

        [Serializable()]
        private sealed class Sorter :  IComparer, ISerializable
        {
            // String that is naming the property in the source entity object
            private string ColumnToSort;

            /// <summary>
            /// The direction is not serialized, so a deserialized Sorter starts at the enum
            /// default, which is Ascending.
            /// </summary>
            [NonSerialized]
            private ListSortDirection OrderOfSort;

            [NonSerialized]
            private CaseInsensitiveComparer ObjectCompare;

            public Sorter()
            {
                ColumnToSort = string.Empty;
                ObjectCompare = new CaseInsensitiveComparer();
            }

            /// <summary>
            /// Only the column name comes back from the stream. The comparer is not serialized and
            /// has to be created again here, or Compare would fail on it.
            /// </summary>
            private Sorter(SerializationInfo info, StreamingContext context)
            {
                ColumnToSort = info.GetString ("ColumnToSort");
                ObjectCompare = new CaseInsensitiveComparer();
            }

            /// <summary>
            /// Impliments IComparer
            /// </summary>
            /// <param name="x">Object 1 to compare</param>
            /// <param name="y">Object 2 to compare</param>
            /// <returns>int -1 if 1<2, 0 if 1= 2, 1 if 1>2 </returns>
            public int Compare(Object x, Object y)
            {
                CodeMetricsItem argX = (CodeMetricsItem) x;
                CodeMetricsItem argY = (CodeMetricsItem) y;
                Type TypeX,TypeY;
                TypeX = argX.GetType();
                TypeY = argY.GetType();
                // The sort column is read by reflection as a property name on each item, public or
                // non-public. Renaming a CodeMetricsItem property breaks sorting by that column
                // name at run time, not at compile time.
                object X = TypeX.InvokeMember(ColumnToSort,
                                              System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic  
                                              |System.Reflection.BindingFlags.Instance   
                                              |System.Reflection.BindingFlags.GetProperty   
                                              , null, argX, null);

                object Y = TypeY.InvokeMember(ColumnToSort,
                                              System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic 
                                              |System.Reflection.BindingFlags.Instance   
                                              |System.Reflection.BindingFlags.GetProperty   
                                              , null, argY, null);

                // CaseInsensitiveComparer makes string columns compare without regard to case, so
                // "abc" and "ABC" count as equal. Descending order is produced by negating the
                // ascending result.
                int RetVal = ObjectCompare.Compare(X,Y);
                // Determine whether the sort order is descending.
                if (OrderOfSort == ListSortDirection.Ascending)
                    return RetVal;
                else if(OrderOfSort == ListSortDirection.Descending)
                    return -RetVal;
                else
                    return 0;
            }

            public string SortColumn
            {
                get
                {
                    return ColumnToSort;
                }
                set
                {
                    ColumnToSort=value;
                }
            }

            public ListSortDirection Order
            {
                get
                {
                    return OrderOfSort;
                }
                set
                {
                    OrderOfSort=value;
                }
            }

            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                info.AddValue ("ColumnToSort", ColumnToSort);
            }
        }

        #endregion
    }
}
