/*
 * Keeps an ordered list of file entries, each pairing a project name with a file path, and exposes
 * it to data binding through IBindingList and IList. The live entries are the first count slots of
 * the backing array arr, and the array grows in steps of DefaultCapacity. Sorting goes through
 * ColumnComparer, which reads a named property from each entry by reflection. ApplySort flips the
 * direction when the same column is asked for again, then raises a Reset ListChanged event. On
 * serialization each path is stored relative to its project's base directory when an open solution
 * contains that project, and it is made absolute again on load. File-name lookups ignore case and
 * compare lengths first.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.Serialization;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.GhostDoc.Gui.Dialogs
{
    /// <summary>
    /// Only arr[0..count-1] holds entries, and later slots are spare capacity that may be null.
    /// Insert, Remove and RemoveByProject swap in a new array instead of shifting in place, and
    /// DisposeArray clears the old array first.
    /// </summary>
    [Serializable]
    public class FileCollection : IBindingList, IList, ICollection, IEnumerable, ICloneable, ISerializable
    {
        #region Types

        /// <summary>
        /// Inside FileCollection this nested type hides System.NotSupportedException, so the
        /// unqualified throw in AddIndex raises this ApplicationException-derived type.
        /// </summary>
        public class NotSupportedException : ApplicationException
        {
            #region Construction

            public NotSupportedException() { }

            #endregion
        }

        /// <summary>
        /// The in-memory path is kept exactly as given to the public constructor. Only the
        /// deserialization constructor converts it through the project's base directory.
        /// </summary>
        [Serializable]
        public class FileItem : ISerializable
        {
            #region Fields

            /// <summary>
            /// These fields are public and also exposed read-only through Project and FileName.
            /// </summary>
            public string _projectName = string.Empty;
            public string _fileName    = string.Empty;

            #endregion

            #region Construction

            public FileItem() { }

            public FileItem(string projectName, string fileName)
            {
                _fileName    = fileName;
                _projectName = projectName;
            }

            // deserialization constructor

            protected FileItem(SerializationInfo info, StreamingContext context)
            {
                // The project name must be read before the path, because ConvertFileName looks the
                // project up by _projectName to resolve the relative path.
                _projectName = info.GetString("_projectName");
                string fileName = info.GetString("_fileName");
                _fileName = ConvertFileName(fileName);
            }

            #endregion

            #region ISerializable Members

            public string Project
            {
                get
                {
                    return _projectName;
                }
            }

            public string FileName
            {
                get
                {
                    return _fileName;
                }
            }

            /// <summary>
            /// Gets file name relative to the project.
            /// </summary>
            public string RelativeFileName
            {
                get
                {
                    // This is computed on every read, so the result depends on which solution is
                    // open at that moment, not when the item was created.
                    return ConvertToRelativePath();
                }
            }

            /// <summary>
            /// The stored path is relative only if a solution with a project of this name is open
            /// while saving. Otherwise the path is written as held.
            /// </summary>
            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                info.AddValue("_projectName", _projectName);
                info.AddValue("_fileName", ConvertToRelativePath());
            }

            #endregion

            #region Helpers

            /// <summary>
            /// Returns _fileName unchanged when there is no open solution or no project by this
            /// name. Otherwise FileUtilityService makes it relative to the project's BaseDirectory.
            /// </summary>
            private string ConvertToRelativePath()
            {
                string result = _fileName;
                IProjectService service = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                if (service.CurrentOpenSolution != null)
                {
                    IProject project = service.CurrentOpenSolution.GetProjectByProjectName(_projectName);
                    if (project != null)
                    {
                        result = FileUtilityService.AbsoluteToRelativePath(project.BaseDirectory, _fileName);
                    }
                }

                return result;
            }

            /// <summary>
            /// This mirrors ConvertToRelativePath in the other direction and has the same fallback
            /// to the unchanged input.
            /// </summary>
            private string ConvertFileName(string fileName)
            {
                string result = fileName;
                IProjectService service = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                if (service.CurrentOpenSolution != null)
                {
                    IProject project = service.CurrentOpenSolution.GetProjectByProjectName(_projectName);
                    if (project != null)
                    {
                        result = FileUtilityService.RelativeToAbsolutePath(project.BaseDirectory, fileName);
                    }
                }

                return result;
            }

            #endregion
        }

        /// <summary>
        /// Enumerates over a copy of the live slots taken at construction, so later changes to the
        /// collection are not seen. When the collection is empty, CopyTo returns null and an empty
        /// array stands in.
        /// </summary>
        internal class FileItemEnumerator : IEnumerator
        {
            #region Fields

            [NonSerialized]
            private IEnumerator enumerator;
            [NonSerialized]
            private IEnumerable enumerable;

            #endregion

            #region Construction

            public FileItemEnumerator(FileCollection collection)
            {
                enumerable = (IEnumerable)collection.CopyTo() ?? new FileItem[0];
                enumerator = enumerable.GetEnumerator();
            }

            #endregion

            #region IEnumerator Members

            /// <summary>
            /// CurrentItem, Advance and Restart are typed, public versions of Current, MoveNext and
            /// Reset, which are reachable only through IEnumerator.
            /// </summary>
            public FileItem CurrentItem()
            {
                return (FileItem)enumerator.Current;
            }

            object IEnumerator.Current
            {
                get
                {
                    return enumerator.Current;
                }
            }

            public bool Advance()
            {
                return enumerator.MoveNext();
            }

            bool IEnumerator.MoveNext()
            {
                return enumerator.MoveNext();
            }

            public void Restart()
            {
                enumerator.Reset();
            }

            void IEnumerator.Reset()
            {
                enumerator.Reset();
            }

            #endregion
        }

        // internal comparer class.
        [Serializable]
        private class ColumnComparer : IComparer, ISerializable
        {
            #region Fields

            /// <summary>
            /// columnToSort is the only state written by GetObjectData. After deserialization the
            /// direction is the enum default, Ascending, until a setter runs.
            /// </summary>
            private string columnToSort;
            [NonSerialized]
            private ListSortDirection columnToSortOrder;
            [NonSerialized]
            private readonly CaseInsensitiveComparer comparer;

            #endregion

            #region ISortable Interface

            /// <summary>
            /// Each entry's named property is read by reflection, including non-public ones, and
            /// compared ignoring case. For example, with columnToSort "FileName" and Descending,
            /// "b.cs" against "A.cs" compares positive and is negated, so "b.cs" sorts first.
            /// </summary>
            public int Compare(object x, object y)
            {
                // cast the objects to be compared to FileItem objects
                FileItem FVLI1 = (FileItem)x;
                FileItem FVLI2 = (FileItem)y;

                Type typeX = FVLI1.GetType();
                Type typeY = FVLI2.GetType();

                // get properties
                object oX = typeX.InvokeMember(columnToSort, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.GetProperty, null, x, null);
                object oY = typeY.InvokeMember(columnToSort, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.GetProperty, null, y, null);

                // compare them
                int result = comparer.Compare(oX, oY);

                // possibly reverse the ordering
                if (columnToSortOrder == ListSortDirection.Ascending)
                {
                    return result;
                }

                if (columnToSortOrder == ListSortDirection.Descending)
                {
                    return -result;
                }

                // This is reached only when the direction holds a value other than the two named
                // members.
                return 0;
            }

            #endregion

            #region Construction

            /// <summary>
            /// A fresh comparer has no column and the default Ascending direction, so the first
            /// ApplySort on any property sorts ascending.
            /// </summary>
            public ColumnComparer()
            {
                columnToSort = string.Empty;
                comparer     = new CaseInsensitiveComparer();
            }

            /// <summary>
            /// Only the column name is restored here. The direction stays at its default.
            /// </summary>
            protected ColumnComparer(SerializationInfo info, StreamingContext context)
            {
                columnToSort = info.GetString("ColumnToSort");
                comparer     = new CaseInsensitiveComparer();
            }

            #endregion

            #region Helpers

            /// <summary>
            /// These accessors are called by ApplySort, RemoveSort and SetCollection.
            /// </summary>
            public void SetColumnName(string sortColumn)
            {
                columnToSort = sortColumn;
            }

            public string GetColumnName()
            {
                return columnToSort;
            }

            public void SetSortDirection(ListSortDirection sortOrder)
            {
                columnToSortOrder = sortOrder;
            }

            public ListSortDirection GetSortDirection()
            {
                return columnToSortOrder;
            }

            #endregion

            #region ISerializable Members

            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                info.AddValue("ColumnToSort", columnToSort);
            }

            #endregion
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised by RemoveAt, Clear and the IList Add, Insert and Remove members. The public Add,
        /// Insert, Remove, Rename and AddRange helpers do not raise it.
        /// </summary>
        public delegate void DataChangedEventHandler(object sender, EventArgs e);
        public event DataChangedEventHandler DataChanged;

        #endregion

        #region Fields

        /// <summary>
        /// This is both the array size allocated by the first Add and the step by which Add grows a
        /// full array.
        /// </summary>
        private const int DefaultCapacity = 5;
        /// <summary>
        /// Stays null until the first Add, Insert or AddRange, unless the capacity constructor ran.
        /// Clear and DisposeArray set it back to null.
        /// </summary>
        private FileItem[] arr = null;
        private int count;
        [NonSerialized]
        private ListChangedEventHandler onListChanged;
        /// <summary>
        /// A non-null value is what makes IsSorted report true.
        /// </summary>
        [NonSerialized]
        private PropertyDescriptor sortProperty;
        private ColumnComparer columnSorter = new ColumnComparer();

        #endregion

        #region Construction

        public FileCollection()
        {
        }

        /// <summary>
        /// An Add or AddRange made while count is zero replaces this array with a newly sized one,
        /// so the requested capacity lasts only until then.
        /// </summary>
        public FileCollection(int initialCapacity)
        {
            arr = new FileItem[initialCapacity];
        }

        /// <summary>
        /// Copies references to the same FileItem objects. Sort state is not copied, unlike Clone.
        /// </summary>
        public FileCollection(FileCollection value)
        {
            AddRange(value);
        }

        // deserialization constructor

        protected FileCollection(SerializationInfo info, StreamingContext context)
        {
            // Each value is read in its own try block, so a value of the wrong type leaves just
            // that field at its default.
            columnSorter = new ColumnComparer();
            object o = null;

            try
            {
                columnSorter = (ColumnComparer)info.GetValue("_columnSorter", typeof(ColumnComparer));
            }
            catch (InvalidCastException) { }
            try
            {
                count = info.GetInt32("_count");
            }
            catch (InvalidCastException) { }
            try
            {
                o = info.GetValue("InnerArray", typeof(FileItem[]));
            }
            catch (InvalidCastException) { }
            // If the stored object is not a FileItem[], arr stays null, and the actual type is
            // logged through IHandledExceptionService.
            arr = o as FileItem[];

            if (o != null)
            {
                if (arr == null)
                {
                    Type type = o.GetType();
                    ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogHandler("FileCollection deserialization -> " + type.ToString());
                }
            }
        }

        #endregion

        #region IBindingList Interface

        /// <summary>
        /// Subscribers are combined into onListChanged, which OnListChanged invokes.
        /// </summary>
        public event ListChangedEventHandler ListChanged
        {
            add
            {
                onListChanged = (ListChangedEventHandler)Delegate.Combine(onListChanged, value);
            }

            remove
            {
                onListChanged = (ListChangedEventHandler)Delegate.Remove(onListChanged, value);
            }
        }

        void IBindingList.AddIndex(PropertyDescriptor property)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The direction argument is not consulted. Asking for the same column as last time flips
        /// the order, and a new column starts ascending. For example, FileName gives Ascending,
        /// FileName again gives Descending, and Project gives Ascending. The Reset event then tells
        /// bound views to reload everything.
        /// </summary>
        void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction)
        {
            sortProperty = property;

            // if the property passed into this method is the same as last time
            // sort ascending/descending
            if (property.Name == columnSorter.GetColumnName())
            {
                if (columnSorter.GetSortDirection() == ListSortDirection.Ascending)
                {
                    columnSorter.SetSortDirection(ListSortDirection.Descending);
                }
                else
                {
                    columnSorter.SetSortDirection(ListSortDirection.Ascending);
                }
            }
            else
            {
                columnSorter.SetColumnName(property.Name);
                columnSorter.SetSortDirection(ListSortDirection.Ascending);
            }

            // Sort the list with our sort criteria
            Sort(columnSorter);

            // notify any event listeners that the list has changed.
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        /// <summary>
        /// Invokes subscribers synchronously on the caller's thread and does nothing when there are
        /// none.
        /// </summary>
        protected virtual void OnListChanged(ListChangedEventArgs ev)
        {
            if (onListChanged != null)
            {
                onListChanged(this, ev);
            }
        }

        /// <summary>
        /// Returns the first index whose FileItem Equals the key, or -1. The property argument
        /// plays no part in the match.
        /// </summary>
        int IBindingList.Find(PropertyDescriptor property, object key)
        {
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    if (arr[i].Equals(key))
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
        /// Clears the column so the next ApplySort starts ascending. The items keep their current
        /// order, and only a Reset event is raised.
        /// </summary>
        void IBindingList.RemoveSort()
        {
            columnSorter.SetColumnName(string.Empty);
            sortProperty = null;
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        /// <summary>
        /// Always returns null, in line with AllowNew being false.
        /// </summary>
        object IBindingList.AddNew()
        {
            return null;
        }

        bool IBindingList.AllowEdit
        {
            get
            {
                return true;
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
                return true;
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

        bool IBindingList.IsSorted
        {
            get
            {
                return sortProperty != null;
            }
        }

        /// <summary>
        /// This is read from the comparer, so it holds the last applied direction even after
        /// RemoveSort.
        /// </summary>
        ListSortDirection IBindingList.SortDirection
        {
            get
            {
                return columnSorter.GetSortDirection();
            }
        }

        PropertyDescriptor IBindingList.SortProperty
        {
            get
            {
                return sortProperty;
            }
        }

        #endregion

        #region ICollection Interface

        /// <summary>
        /// Copies only the live slots and does nothing when the collection is empty. The caller's
        /// array must have room for count items from index onward.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            if (count > 0)
            {
                Array.Copy(arr, 0, array, index, count);
            }
        }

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
                return count;
            }
        }

        object ICollection.SyncRoot
        {
            get
            {
                return this;
            }
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Returns a FileItemEnumerator over a copy of the current entries.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return new FileItemEnumerator(this);
        }

        #endregion

        #region IList Interface

        bool IList.IsReadOnly
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Returns null only when there is no array. Otherwise bounds come from the array length
        /// rather than count, so an index past count but within capacity reaches a spare slot.
        /// </summary>
        public FileItem this[int index]
        {
            get
            {
                return (arr != null) ? arr[index] : null;
            }

            set
            {
                arr[index] = value;
            }
        }

        object IList.this[int index]
        {
            get
            {
                return (arr != null) ? arr[index] : null;
            }

            set
            {
                arr[index] = (FileItem)value;
            }
        }

        /// <summary>
        /// The entry is removed by its FileName through Remove. If several entries share that name
        /// ignoring case, the first one is the one removed.
        /// </summary>
        public void RemoveAt(int index)
        {
            if (count > 0)
            {
                FileItem item = arr[index];
                Remove(item.FileName);
                if (DataChanged != null)
                {
                    DataChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The item must be a string file name, and the new entry gets a null project.
        /// </summary>
        void IList.Insert(int index, object item)
        {
            Insert(index, null, (string)item);

            if (DataChanged != null)
            {
                DataChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The item must be a string, and Remove matches it against FileName.
        /// </summary>
        void IList.Remove(object item)
        {
            Remove((string)item);

            if (DataChanged != null)
            {
                DataChanged(this, EventArgs.Empty);
            }
        }

        #region Modified

        /// <summary>
        /// The length check skips the culture-aware comparison for strings that cannot match. The
        /// comparison uses the current culture, whereas IndexOf uses the invariant culture.
        /// </summary>
        public bool ContainsKey(string value)
        {
            if (value != null)
            {
                if (arr != null)
                {
                    for (int i = 0; i < count; i++)
                    {
                        string itemFileName = arr[i].FileName;
                        if (itemFileName != null)
                        {
                            if (itemFileName.Length == value.Length)
                            {
                                if (string.Compare(value, itemFileName, true) == 0)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Delegates to IndexOf, so the match is on FileName, ignores case, and uses the invariant
        /// culture.
        /// </summary>
        bool IList.Contains(object item)
        {
            if (IndexOf((string)item) >= 0)
            {
                return true;
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Drops the array entirely, so the next Add allocates a new one of DefaultCapacity.
        /// </summary>
        public void Clear()
        {
            DisposeArray();
            count = 0;

            if (DataChanged != null)
            {
                DataChanged(this, EventArgs.Empty);
            }
        }

        int IList.IndexOf(object item)
        {
            return IndexOf((string)item);
        }

        /// <summary>
        /// The item must be a string file name, and it is added with a null project.
        /// </summary>
        int IList.Add(object item)
        {
            Add(null, (string)item);

            if (DataChanged != null)
            {
                DataChanged(this, EventArgs.Empty);
            }

            return 1;
        }

        /// <summary>
        /// Returns a new array holding exactly count references, or null when empty.
        /// FileItemEnumerator relies on that null.
        /// </summary>
        public FileItem[] CopyTo()
        {
            if (count > 0)
            {
                FileItem[] result = new FileItem[count];
                Array.Copy(arr, 0, result, 0, count);

                return result;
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

        #region ICloneable Members

        /// <summary>
        /// The new collection gets the sort property and direction through SetCollection, then the
        /// same FileItem references in the current order.
        /// </summary>
        public object Clone()
        {
            FileCollection result = new FileCollection();

            result.SetCollection(sortProperty, columnSorter.GetSortDirection());
            result.AddRange(this);

            return result;
        }

        #endregion

        #region ISerializable Members

        /// <summary>
        /// The whole backing array is written, including spare null slots. Each FileItem writes its
        /// own path in relative form.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("_columnSorter", columnSorter, typeof(ColumnComparer));
            info.AddValue("_count", count);
            info.AddValue("InnerArray", arr, typeof(FileItem[]));
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Example: the first call allocates 5 slots, and the sixth call finds count equal to
        /// arr.Length (5), so IncreaseArray grows the array to 10.
        /// </summary>
        public void Add(string projectName, string fileName)
        {
            if (count == 0)
            {
                arr = new FileItem[DefaultCapacity];
            }
            else if (count == arr.Length)
            {
                IncreaseArray();
            }

            arr[count] = new FileItem(projectName, fileName);
            count++;
        }

        /// <summary>
        /// Reads the other collection's backing array directly and copies its references. Capacity
        /// becomes exactly count + xcount when more room is needed. For example, with 3 entries in
        /// 5 slots, adding 4 entries yields a 7-slot array.
        /// </summary>
        public void AddRange(FileCollection items)
        {
            if (items != null)
            {
                int xcount = items.Count;

                if (xcount == 0)
                {
                    return;
                }

                FileItem[] itemArr = items.InnerArray();

                if (itemArr == null)
                {
                    return;
                }

                if (count == 0)
                {
                    IncreaseArray(xcount);
                }
                else
                {
                    if (arr.Length < count + xcount)
                    {
                        IncreaseArray(count + xcount);
                    }
                }

                Array.Copy(itemArr, 0, arr, count, xcount);
                count += xcount;
            }
        }

        /// <summary>
        /// Used by Clone. When sortProperty is null, the comparer keeps whatever column it already
        /// had.
        /// </summary>
        private void SetCollection(PropertyDescriptor sortProperty, ListSortDirection direction)
        {
            this.sortProperty = sortProperty;

            if (sortProperty != null)
            {
                columnSorter.SetColumnName(sortProperty.Name);
            }

            columnSorter.SetSortDirection(direction);
        }

        /// <summary>
        /// Returns the live backing array itself, not a copy, or null when empty. Callers must not
        /// keep it across a DisposeArray of this collection, since that clears its slots.
        /// </summary>
        private FileItem[] InnerArray()
        {
            return (count != 0) ? arr : null;
        }

        /// <summary>
        /// A negative index is ignored. The new array keeps the old length when there is spare
        /// room, otherwise it is one longer. Example: with 5 entries in 5 slots, Insert(2) makes 6
        /// slots, copies entries 2..4 into 3..5 and entries 0..1 unchanged, then places the new
        /// item at 2.
        /// </summary>
        public void Insert(int index, string projectName, string fileName)
        {
            if (index >= 0)
            {
                int oldLength = (arr != null) ? arr.Length : 0;
                FileItem[] newArray = new FileItem[oldLength > count ? oldLength : oldLength + 1];

                if (index <= count - 1)
                {
                    Array.Copy(arr, index, newArray, index + 1, count - index);
                }

                if (index > 0)
                {
                    Array.Copy(arr, 0, newArray, 0, index);
                }

                newArray[index] = new FileItem(projectName, fileName);

                DisposeArray();
                arr = newArray;
                count++;
            }
        }

        /// <summary>
        /// Returns Zero-based index.
        /// </summary>
        public int IndexOf(string item)
        {
            // Returns the first index whose FileName equals item, ignoring case under the
            // invariant culture. Returns -1 for a null item, an empty collection or no match.
            if (item != null)
            {
                if (arr != null)
                {
                    for (int i = 0; i < count; i++)
                    {
                        string itemFileName = arr[i].FileName;
                        if (itemFileName != null)
                        {
                            if (itemFileName.Length == item.Length)
                            {
                                if (string.Compare(item, itemFileName, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                                {
                                    return i;
                                }
                            }
                        }
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Replaces each live entry with a new FileItem carrying the same project and path.
        /// References held elsewhere then no longer point at the collection's entries.
        /// </summary>
        public void Refresh()
        {
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    arr[i] = new FileItem(arr[i].Project, arr[i].FileName);
                }
            }
        }

        /// <summary>
        /// Keeps the entry's project and position. An unknown name is silently ignored.
        /// </summary>
        public void Rename(string fileName, string newFileName)
        {
            int index = IndexOf(fileName);

            if ((index < 0) || (index >= count))
            {
                return;
            }

            arr[index] = new FileItem(arr[index].Project, newFileName);
        }

        /// <summary>
        /// Rebuilds the list from the entries to keep, matching project names ignoring case.
        /// Entries with a null project are always kept, and a null or empty name does nothing. If
        /// every entry is removed, arr ends up null and count zero.
        /// </summary>
        public void RemoveByProject(string projectName)
        {
            if (count > 0)
            {
                if ((projectName != null) && (projectName.Length > 0))
                {
                    FileCollection tmp = new FileCollection();

                    for (int i = 0; i < count; i++)
                    {
                        FileItem item = arr[i];
                        if (item.Project != null)
                        {
                            if (string.Compare(item.Project, projectName, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                            {
                                continue;
                            }
                        }

                        tmp.Add(item.Project, item.FileName);
                    }

                    DisposeArray();

                    arr = tmp.InnerArray();
                    count = tmp.Count;
                }
            }
        }

        /// <summary>
        /// Copies into a new array of the same capacity, skipping the removed slot. Example: with
        /// capacity 5 and 4 entries, removing index 1 copies slot 0, then slots 2..4 into 1..3,
        /// leaving count 3.
        /// </summary>
        public void Remove(string item)
        {
            int index = IndexOf(item);
            if ((index < 0) || (index >= count))
            {
                return;
            }

            int capacity = arr.Length;

            FileItem[] newArr = new FileItem[capacity];

            if (index > 0)
            {
                Array.Copy(arr, 0, newArr, 0, index);
            }

            if (index < count - 1)
            {
                Array.Copy(arr, index + 1, newArr, index, capacity - index - 1);
            }

            DisposeArray();
            arr = newArr;
            count--;
        }

        /// <summary>
        /// Sorts only the live range with the comparer's current column and direction.
        /// </summary>
        public void Sort()
        {
            if (arr != null)
            {
                Array.Sort(arr, 0, count, columnSorter);
            }
        }

        /// <summary>
        /// Sorts the live range with any supplied comparer. ApplySort passes columnSorter here.
        /// </summary>
        public void Sort(IComparer sorter)
        {
            if (arr != null)
            {
                Array.Sort(arr, 0, count, sorter);
            }
        }

        /// <summary>
        /// Grows by DefaultCapacity and needs a non-null arr. Add calls it only when count equals
        /// arr.Length, which is above zero at that point.
        /// </summary>
        private void IncreaseArray()
        {
            FileItem[] newArr = new FileItem[arr.Length + DefaultCapacity];
            Array.Copy(arr, 0, newArr, 0, arr.Length);

            DisposeArray();

            arr = newArr;
        }

        /// <summary>
        /// Keeps the first count entries in an array of the given size, which must be at least
        /// count. When arr is null a throwaway array is made so the copy has a source, and count is
        /// zero then.
        /// </summary>
        private void IncreaseArray(int size)
        {
            FileItem[] newArr = new FileItem[size];

            if (arr == null)
            {
                arr = new FileItem[size];
            }

            Array.Copy(arr, 0, newArr, 0, count);

            DisposeArray();

            arr = newArr;
        }

        /// <summary>
        /// Nulls every slot and then drops the array. Callers must copy whatever they need out of
        /// arr before calling, as Insert, Remove and the IncreaseArray overloads do.
        /// </summary>
        private void DisposeArray()
        {
            if (arr != null)
            {
                int len = arr.Length;

                if (len > 0)
                {
                    for (int i = 0; i < len; i++)
                    {
                        arr[i] = null;
                    }
                }

                arr = null;
            }
        }

        #endregion
    }
}
