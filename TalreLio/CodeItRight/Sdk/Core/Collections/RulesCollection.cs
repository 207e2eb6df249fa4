/*
 * Keeps IRule objects in a growable array so that data-binding UI can show, sort and edit them
 * through IBindingList; the collection can also be cloned, binary-serialized, written to XML and
 * read back from it. Add, AddRange and Insert grow the array, Remove and the RemoveBy methods
 * rebuild it, and each replacement goes through ReleaseInternalArray, which nulls the old slots
 * first. Sorting runs the nested Sorter, which reads one named property from each rule by
 * reflection. ReadRules and ReadViolations refill the array from an XmlTextReader: PluginsCache
 * creates each rule, and GetObject decodes Base64 binary payloads through a type-limiting binder.
 * ExportToXml and ExportProfileToXml wrap the collection and hand it to XmlSerializer behind a
 * stylesheet processing instruction.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using System.Xml.Serialization;
using TalreLio.CodeItRight.Sdk.Core.Collections.Export;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Rules.ExtensionMethods;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.Sdk.Core.Collections
{
    /// <summary>
    /// Only the first _count slots of _internalArray hold rules. The array may be null, or longer
    /// than _count, and a few members (IndexOf, the list indexer, the edit point methods) walk its
    /// full length instead of stopping at _count.
    /// </summary>
    [Serializable()]
    public sealed class RulesCollection : IBindingList, ICloneable, ISerializable
    {
        /// <summary>
        /// Growth step used by Add. The first add allocates 100 slots and each full array grows by
        /// another 100, so the 101st rule moves the contents into a 200-slot array.
        /// </summary>
        private const int DefaultIncrement=100;

        #region Event handling

        public delegate void DataChangedEventHandler(object sender, EventArgs e);

        /// <summary>
        /// Raised after the IList members, RemoveAt and Clear change the list. The typed Add,
        /// AddRange, Insert and Remove methods raise neither this nor ListChanged.
        /// </summary>
        public event DataChangedEventHandler DataChanged;

        #endregion

        #region Object members

        /// <summary>
        /// Backing store; the XmlArrayItem attribute names IRule as the item type for XML
        /// serialization. It stays null until something is added or capacity is set.
        /// </summary>
        [XmlArrayItem(typeof (IRule))] private IRule[] _internalArray;
        /// <summary>
        /// Backing delegate for the ListChanged accessors below, combined and removed by hand;
        /// OnListChanged invokes it.
        /// </summary>
        [NonSerialized]
        private ListChangedEventHandler m_listChanged;
        /// <summary>
        /// Set by ApplySort and Clone, cleared by RemoveSort; IsSorted is true exactly while it is
        /// non-null. GetObjectData does not write it, so a deserialized collection reports
        /// unsorted.
        /// </summary>
        [NonSerialized]
        private PropertyDescriptor _sortProperty;
        /// <summary>
        /// Number of live rules at the front of _internalArray; loops over rules stop here.
        /// </summary>
        private int _count;
        /// <summary>
        /// One comparer kept for the collection's lifetime. Its SortColumn and Order persist
        /// between ApplySort calls, which lets a second sort on the same column flip the direction.
        /// </summary>
        private Sorter _columnSorter= new Sorter();

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves _internalArray null and _count zero; the first Add allocates.
        /// </summary>
        public RulesCollection() {}

        /// <summary>
        /// Presizes the array but leaves _count at zero. Add checks _count rather than the array,
        /// so its first call still replaces this array with a fresh 100-slot one.
        /// </summary>
        public RulesCollection(int initialCapacity)
        {
            _internalArray= new IRule[initialCapacity];
        }

        /// <summary>
        /// Copies the live rules of value into this collection. A null or empty value leaves the
        /// array null.
        /// </summary>
        public RulesCollection(RulesCollection value)
        {
            AddRange(value);
        }

        /// <summary>
        /// Copies every element of value, nulls included. A null or empty array leaves this
        /// collection empty with no array.
        /// </summary>
        public RulesCollection(IRule[] value)
        {
            AddRange(value);
        }

        /// <summary>
        /// Deserialization constructor matching GetObjectData: it reads the sorter, count and array
        /// back under the same keys.
        /// </summary>
        protected RulesCollection(SerializationInfo info, StreamingContext context)
        {
            object obj= null;

            // Each read has its own try block, so a value of the wrong type leaves only that field
            // at its initial value instead of failing the whole read. A missing key still throws
            // SerializationException out of GetValue and GetInt32.
            try
            {
                _columnSorter=
                    (Sorter) info.GetValue("_columnSorter", typeof (Sorter));
            }
            catch (InvalidCastException)
            {
            }

            try
            {
                _count= info.GetInt32("_count");
            }
            catch (InvalidCastException)
            {
            }

            try
            {
                obj= info.GetValue("InnerArray", typeof (IRule[]));
            }
            catch (InvalidCastException)
            {
            }

            // When the stored object is not an IRule[], its type name is logged and _internalArray
            // stays null while _count keeps the stored number.
            _internalArray= obj as IRule[];
            if (obj != null && _internalArray == null)
            {
                Type type= obj.GetType();
                // The service is used as returned, so IHandledExceptionService must be registered
                // with ServiceManager when this path runs.
                IHandledExceptionService svc=
                    (IHandledExceptionService)
                        ServiceManager.Services.GetService(typeof (IHandledExceptionService));

                svc.LogHandler("RulesCollection deserialization -> " + type.Name);
            }
        }

        #endregion

        #region IBindingList interface

        /// <summary>
        /// Indexes are not supported. The name resolves to the nested NotSupportedException, which
        /// derives from ApplicationException, not System.NotSupportedException.
        /// </summary>
        void IBindingList.AddIndex(PropertyDescriptor property)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The direction argument is ignored. Sorting again on the current SortColumn flips Order,
        /// while a new column starts Ascending. Example: ApplySort on Name twice gives Ascending
        /// then Descending, and a following ApplySort on Category gives Ascending. property must be
        /// non-null, since its Name is read.
        /// </summary>
        void IBindingList.ApplySort(PropertyDescriptor property,
                                    ListSortDirection direction)
        {
            _sortProperty= property;

            if (property.Name.Equals(_columnSorter.SortColumn))
            {
                if (_columnSorter.Order==ListSortDirection.Ascending)
                {
                    _columnSorter.Order=ListSortDirection.Descending;
                }
                else
                {
                    _columnSorter.Order=ListSortDirection.Ascending;
                }
            }
            else
            {
                _columnSorter.SortColumn= property.Name;
                _columnSorter.Order=ListSortDirection.Ascending;
            }
            Sort(_columnSorter);
            // Reset with index -1 tells bound controls to reread the whole list rather than one
            // item.
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        protected void OnListChanged(ListChangedEventArgs ev)
        {
            if (m_listChanged !=null)
            {
                m_listChanged(this, ev);
            }
        }

        /// <summary>
        /// Ignores property and compares each live rule with key through the rule's own Equals,
        /// returning the first matching index or -1. SupportsSearching still reports false.
        /// </summary>
        int IBindingList.Find(PropertyDescriptor property, object key)
        {
            if (_count > 0)
            {
                for (int i= 0; i < _count; i++)
                {
                    if (_internalArray[i].Equals(key))
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        void IBindingList.RemoveIndex(PropertyDescriptor property)
        {
            // We don't support indexes
        }

        /// <summary>
        /// Clears the column and property but leaves the rules in their sorted order and Order
        /// unchanged. Because SortColumn is now empty, the next ApplySort on any column starts
        /// Ascending.
        /// </summary>
        void IBindingList.RemoveSort()
        {
            _columnSorter.SortColumn= string.Empty;
            _sortProperty = null;
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        // Methods
        object IBindingList.AddNew()
        {
            // Returns null, matching AllowNew being false.
            return null;
        }

        /// <summary>
        /// Explicit accessors over m_listChanged; handlers run only when OnListChanged is called,
        /// which happens in ApplySort and RemoveSort.
        /// </summary>
        public event ListChangedEventHandler ListChanged
        {
            add { m_listChanged = (ListChangedEventHandler)Delegate.Combine(m_listChanged, value); }
            remove { m_listChanged = (ListChangedEventHandler)Delegate.Remove(m_listChanged, value); }
        }

        // Properties
        bool IBindingList.AllowEdit
        {
            // Edits arrive through the IList indexer setter, which replaces a slot without raising
            // any event.
            get{ return true; }
        }

        bool IBindingList.AllowNew
        {
            get { return false; }
        }

        bool IBindingList.AllowRemove
        {
            get { return false; }
        }

        bool IBindingList.SupportsChangeNotification
        {
            get { return true; }
        }

        bool IBindingList.SupportsSearching
        {
            get{ return false; }
        }

        bool IBindingList.SupportsSorting
        {
            get { return true; }
        }

        bool IBindingList.IsSorted
        {
            // True only between ApplySort (or a Clone of a sorted collection) and RemoveSort.
            get { return (_sortProperty != null); }
        }

        ListSortDirection IBindingList.SortDirection
        {
            // Reports the sorter's Order even when no sort property is set.
            get { return _columnSorter.Order; }
        }

        PropertyDescriptor IBindingList.SortProperty
        {
            get { return _sortProperty; }
        }

        #endregion

        #region ICollection interface

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        public int Count
        {
            get { return (_count); }
        }

        object ICollection.SyncRoot
        {
            // Returns the collection itself; IsSynchronized is false and no member locks on it.
            get { return (this); }
        }

        /// <summary>
        /// Copies only the live rules into array starting at index. With no rules, array is left
        /// untouched.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            if (_count > 0)
            {
                Array.Copy(_internalArray, 0, array, index, _count);
            }
        }

        #endregion

        #region IEnumerable interface

        /// <summary>
        /// Enumerates a snapshot. The enumerator copies the live rules when it is created, so
        /// changes made during a foreach neither show up in nor disturb the loop.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return new IRuleViolationEnumerator(this);
        }

        #endregion

        #region IList interface

        bool IList.IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Reads check only that the array exists, not _count, so an index between _count and the
        /// array length returns whatever that slot holds. The setter casts value to IRule and
        /// stores it without touching _count or raising events.
        /// </summary>
        object IList.this[int index]
        {
            get
            {
                if (_internalArray != null)
                {
                    return (_internalArray[index]);
                }
                else
                {
                    return null;
                }
            }
            set
            {
                _internalArray[index]= (IRule) value;
            }
        }

        /// <summary>
        /// Looks up the rule at index and removes it through Remove. Remove finds it with
        /// Array.IndexOf, so if an equal rule sits earlier in the array, that earlier one is the
        /// one removed.
        /// </summary>
        public void RemoveAt(int index)
        {
            if (_count > 0)
            {
                IRule rule= _internalArray[index];
                Remove(rule);

                if (DataChanged !=null)
                {
                    DataChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Casts and delegates to the typed Insert, then raises DataChanged; a value that is not an
        /// IRule throws InvalidCastException before anything changes.
        /// </summary>
        void IList.Insert(int index, object value)
        {
            Insert(index, (IRule) value);

            if (DataChanged !=null)
            {
                DataChanged(this, EventArgs.Empty);
            }
        }

        void IList.Remove(object value)
        {
            Remove((IRule) value);

            if (DataChanged !=null)
            {
                DataChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Casts to IRule, so a non-rule value throws instead of returning false. Membership is
        /// decided by IndexOf over the whole array.
        /// </summary>
        bool IList.Contains(object value)
        {
            if (IndexOf((IRule) value) >= 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Drops the array entirely, after nulling its slots, so the next Add allocates a new
        /// 100-slot array.
        /// </summary>
        public void Clear()
        {
            ReleaseInternalArray();
            _count= 0;

            if (DataChanged !=null)
            {
                DataChanged(this, EventArgs.Empty);
            }
        }

        int IList.IndexOf(object value)
        {
            return IndexOf((IRule) value);
        }

        /// <summary>
        /// DataChanged is raised and 1 is returned in every case, including when Add skipped a null
        /// value.
        /// </summary>
        int IList.Add(object value)
        {
            Add((IRule) value);

            if (DataChanged !=null)
            {
                DataChanged(this, EventArgs.Empty);
            }

            return 1;
        }

        /// <summary>
        /// Returns a new array trimmed to _count, or null when empty. The enumerator substitutes an
        /// empty array for that null.
        /// </summary>
        public IRule[] CopyTo()
        {
            if (_count > 0)
            {
                IRule[] iRules= new IRule[_count];
                Array.Copy(_internalArray, 0, iRules, 0, _count);
                return (iRules);
            }

            return null;
        }

        bool IList.IsFixedSize
        {
            get { return false; }
        }

        #endregion

        #region ICloneable interface

        /// <summary>
        /// Shallow clone: a new collection presized to _count that takes the same sort property and
        /// direction, then receives the same rule references through AddRange. The sort column is
        /// copied only when _sortProperty is set.
        /// </summary>
        public object Clone()
        {
            var toBeReturned= new RulesCollection(_count);
            toBeReturned.UpdateSortingData(_sortProperty, _columnSorter.Order);
            toBeReturned.AddRange(this);
            return (toBeReturned);
        }

        #endregion

        #region ISerializable implementation

        /// <summary>
        /// Writes the three values the deserialization constructor reads back. The array is written
        /// whole, including any empty slots past _count; the sort property and ListChanged
        /// subscribers are not written.
        /// </summary>
        public void GetObjectData(SerializationInfo info,
                                  StreamingContext context)
        {
            info.AddValue("_columnSorter", _columnSorter, typeof (Sorter));
            info.AddValue("_count", _count);
            info.AddValue("InnerArray", _internalArray, typeof (IRule[]));
        }

        #endregion

        #region Support Methods

        /// <summary>
        /// Linear scan of the live rules by exact, case-sensitive Name comparison. Returns the
        /// first match or -1, which is also the result when the array is null.
        /// </summary>
        public int GetIndexByRuleName(string name)
        {
            int index= -1;

            if (_internalArray != null)
            {
                for (int i= 0; i < _count; i++)
                {
                    IRule item= _internalArray[i];
                    if (item.Name==name)
                    {
                        index= i;
                        break;
                    }
                }
            }
            return index;
        }

        /// <summary>
        /// Returns null only when the collection is empty. Otherwise any index within the array
        /// length is returned even past _count, and an index beyond the array throws
        /// IndexOutOfRangeException.
        /// </summary>
        public IRule this[int index]
        {
            get
            {
                if (_count==0)
                {
                    return (null);
                }
                return (_internalArray[index]);
            }
            // Replaces the slot without events and without changing _count.
            set
            {
                _internalArray[index]= value;
            }
        }

        /// <summary>
        /// Returns the backing array itself, not a copy, and it may be longer than Count, so
        /// callers must stop at Count. The array is cleared in place by ReleaseInternalArray when
        /// this collection later replaces it. Returns null when the collection is empty.
        /// </summary>
        public IRule[] GetArray()
        { 
            if (_count==0)
            {
                return (null);
            }

            return(_internalArray);
        }

        #endregion

        #region AddRange methods

        /// <summary>
        /// Null values are ignored. When _count is zero the array is replaced by a new 100-slot
        /// array even if one was presized. When the array is full it grows by 100, keeping order.
        /// </summary>
        public void Add(IRule value)
        {
            if (value !=null)
            {
                if (_count==0)
                {
                    _internalArray=new IRule[DefaultIncrement];
                }
                else if (_count==_internalArray.Length)
                {
                    IRule[] newArray=new IRule[_internalArray.Length + DefaultIncrement];
                    Array.Copy(_internalArray, 0, newArray, 0, _internalArray.Length);
                    // The copy into newArray must come first, because ReleaseInternalArray nulls
                    // every slot of the old array.
                    ReleaseInternalArray();
                    _internalArray=newArray;
                }
                _internalArray[_count]=value;
                _count++;
            }
        }

        /// <summary>
        /// Reads the source's backing array through GetArray and copies its first Count rules. An
        /// empty target is sized to exactly itemCount; otherwise the array grows only to the exact
        /// total when short. Example: 3 rules in a 3-slot array plus 5 more give an 8-slot array,
        /// but 3 rules in a 100-slot array need no growth.
        /// </summary>
        public void AddRange(RulesCollection items)
        {
            if (items !=null)
            {
                int itemCount=items.Count;
                if (itemCount==0)
                {
                    return;
                }
                IRule[] inner=items.GetArray();
                if (inner ==null)
                {
                    return;
                }
                if (_count==0)
                {
                    // Allocate extra IRules
                    SetCapacity(itemCount);
                }
                else if (_internalArray.Length < (_count + itemCount))
                {
                    // realloc
                    SetCapacity(_count + itemCount);
                }

                // Copies into the slots just after the current rules. Unlike Add, null entries are
                // copied and counted.
                Array.Copy(inner, 0, _internalArray, _count,
                           itemCount);
                _count += itemCount;
            }
        }

        /// <summary>
        /// Same sizing as the collection overload. The whole array is copied, null elements
        /// included.
        /// </summary>
        public void AddRange(IRule[] items)
        {
            if (items !=null)
            {
                int itemCount=items.Length;
                if (itemCount==0)
                {
                    return;
                }
                var inner=items;
                if (inner ==null)
                {
                    return;
                }
                if (_count==0)
                {
                    // Allocate extra
                    SetCapacity(itemCount);
                }
                else if (_internalArray.Length < (_count + itemCount))
                {
                    // realloc
                    SetCapacity(_count + itemCount);
                }

                Array.Copy(inner, 0, _internalArray, _count, itemCount);
                _count += itemCount;
            }
        }

        /// <summary>
        /// Builds a new array on every call. It keeps the old length when there is spare room and
        /// is one slot longer otherwise. Rules from index on move one place right, those before it
        /// stay, and value goes at index. Example: A,B,C in a 3-slot array with Insert(1, X) give a
        /// 4-slot array A,X,B,C. Negative indexes are ignored; unlike Add, a null value is stored
        /// and counted.
        /// </summary>
        public void Insert(int index, IRule value)
        {
            if (index >= 0)
            {
                int arrSize=_internalArray != null ? _internalArray.Length : 0;
                IRule[] arr=new IRule[(arrSize > _count) ? arrSize : (arrSize + 1)];
                if (index <= _count - 1)
                {
                    Array.Copy(_internalArray, index, arr, index + 1,
                               _count - index);
                }
                if (index > 0)
                {
                    Array.Copy(_internalArray, 0, arr, 0, index);
                }

                arr[index]=value;
                // The old array is released only after both copies have read from it.
                ReleaseInternalArray();
                _internalArray=arr;
                _count++;
            }
        }

        #endregion

        #region Implementation methods

        /// <summary>
        /// Searches the whole backing array with Array.IndexOf, which uses Equals, not just the
        /// live part. Returns -1 when there is no array.
        /// </summary>
        public int IndexOf(IRule rule)
        {
            return _internalArray != null ? Array.IndexOf(_internalArray, rule) : -1;
        }

        /// <summary>
        /// Rebuilds a same-length array without the first matching rule, shifting later slots left
        /// by one. Example: A,B,C,null in 4 slots with Remove(B) gives A,C,null,null and _count 2.
        /// </summary>
        public void Remove(IRule rule)
        {
            int index= IndexOf(rule);

            // IndexOf can match an empty slot beyond _count, as with Remove(null); this check
            // ignores such matches as well as misses.
            if (index < 0 || index >= _count) return;

            int arrSize= _internalArray.Length;
            IRule[] newArray= new IRule[arrSize];

            if (index > 0)
            {
                Array.Copy(_internalArray, 0, newArray, 0, index);
            }
            if (index < _count - 1)
            {
                Array.Copy(_internalArray, index + 1, newArray, index,
                           arrSize - index - 1);
            }

            ReleaseInternalArray();
            _internalArray=newArray;
            _count--;
        }

        /// <summary>
        /// Keeps every rule whose Project is null or differs ignoring case, collecting the
        /// survivors through Add into a temporary collection and then adopting that collection's
        /// backing array. A null or empty name does nothing. When every rule goes, GetArray returns
        /// null, so the array becomes null and _count 0. Each live slot must hold a rule, since
        /// Project is read from it.
        /// </summary>
        public void RemoveByProject(string projectName)
        {
            if (_count > 0)
            {
                if (projectName !=null && projectName.Length > 0)
                {
                    var coll= new RulesCollection();
                    for (int i= 0; i < _count; i++)
                    {
                        IRule rule= _internalArray[i];
                        string prj= rule.Project;
                        if (prj !=null &&
                            prj.Equals(projectName,
                                       StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                        coll.Add(rule);
                    }
                    // The temporary collection is complete before the old array is released, and
                    // it is then discarded, so the adopted array is not shared.
                    ReleaseInternalArray();
                    _internalArray= coll.GetArray();
                    _count= coll.Count;
                }
            }
        }

        /// <summary>
        /// Same rebuild as RemoveByProject but matched on each rule's full file name, ignoring
        /// case. string.Compare orders a null file name before any string, so rules without a file
        /// are kept.
        /// </summary>
        public void RemoveByFile(string fileName)
        {
            if (_count > 0)
            {
                if (fileName !=null && fileName.Length > 0)
                {
                    var coll= new RulesCollection();
                    for (int i = 0; i < _count; i++)
                    {
                        IRule rule= _internalArray[i];
                        string fn= rule.GetFullFileName();
                        if (fileName !=null &&
                            string.Compare(fn, fileName,
                                           StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            continue;
                        }
                        coll.Add(rule);
                    }
                    ReleaseInternalArray();
                    _internalArray= coll.GetArray();
                    _count= coll.Count;
                }
            }
        }

        #endregion

        #region Sort methods

        /// <summary>
        /// Sorts only the live slots with the shared Sorter, using its current column and Order.
        /// Array.Sort is not stable, so rules with equal keys may change relative order.
        /// </summary>
        public void Sort()
        {
            if (_count > 0)
            {
                Array.Sort(_internalArray, 0, _count, _columnSorter);
            }
        }

        /// <summary>
        /// Used by ApplySort; whatever comparer is given sorts only the first _count slots.
        /// </summary>
        public void Sort(IComparer sorter)
        {
            if (_count > 0)
            {
                Array.Sort(_internalArray, 0, _count, sorter);
            }
        }

        #endregion 

        #region Export methods

        /// <summary>
        /// Points at the default stylesheet, Xsl/ViolationsReport.xsl under the install path, as a
        /// plain file path and passes no analyze-after date.
        /// </summary>
        public void ExportToXml(string fileName,
                                string currentProfile,
                                string severityThreshold,
                                string cirVersion,
                                string analysisDuration,
                                ICollection excludesArray)
        {
            string styleSheet=
                Path.Combine(Path.Combine(FileUtilityService.InstalledAppPath,
                                          "Xsl"), "ViolationsReport.xsl");
            ExportToXml(fileName, styleSheet, currentProfile, severityThreshold,
                        cirVersion, analysisDuration, excludesArray, null);
        }

        public void ExportToXml(string fileName, string xslFileName,
                                string currentProfile,
                                string severityThreshold,
                                string cirVersion,
                                string analysisDuration,
                                ICollection excludesArray,
                                DateTime? analyzeAfter)
        {
            // IProjectService must be registered; its result is used without a check. The solution
            // name is empty when no solution is open.
            var projectService=
                (IProjectService)
                    ServiceManager.Services.GetService(typeof (IProjectService));
            string solutionName= projectService.CurrentOpenSolution != null
                                     ? projectService.CurrentOpenSolution.Name
                                     : string.Empty;

            var w=
                new ViolationsReportWrapper(solutionName, fileName, this,
                                            currentProfile, severityThreshold,
                                            cirVersion, analysisDuration,
                                            excludesArray, analyzeAfter);

            // The empty default namespace keeps the serialized elements unqualified.
            var ser= new XmlSerializer(typeof (ViolationsReportWrapper), "");
            ExportViolationsReport(fileName, xslFileName, ser, w);
        }

        /// <summary>
        /// Writes through the same path as the violations report, but with ProfileRulesWrapper. A
        /// null xslFileName makes ExportViolationsReport fall back to the default stylesheet URL.
        /// </summary>
        public void ExportProfileToXml(string fileName, string profileName,
                                       string xslFileName)
        {
            var w=
                new ProfileRulesWrapper(profileName, this);
            var ser= new XmlSerializer(typeof (ProfileRulesWrapper), "");
            ExportViolationsReport(fileName, xslFileName, ser, w);
        }

        #endregion

        #region Import methods

        /// <summary>
        /// Expects the reader on the start element that carries the count attribute. A missing,
        /// non-numeric or non-positive count leaves the collection unchanged. Otherwise it discards
        /// the current contents, sizes the array to count and reads forward. Each Rule start
        /// element creates a rule through PluginsCache and sets its private _id field and its
        /// Category property by reflection. Each Note element attaches an ExclusionNote to the last
        /// created rule.
        /// </summary>
        public void ReadRules(XmlTextReader reader)
        {
            string count= reader.GetAttribute("count");

            int nCount;
            if (int.TryParse(count, out nCount))
            {
                if (nCount > 0)
                {
                    // _count comes from the attribute, not from the rules actually read, so the
                    // number of Rule elements must equal count. Fewer leave counted null slots,
                    // and more run past the array.
                    _count= nCount;
                    _internalArray= new IRule[_count];

                    // SetField with NonPublic reaches the private _id field; SetProperty with
                    // Public reaches the public Category and ExclusionNote setters.
                    const BindingFlags flagsField= BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.SetField;
                    const BindingFlags flagsProperty= BindingFlags.Public | BindingFlags.Instance | BindingFlags.SetProperty;

                    object item= null;
                    int i= 0;
                    bool read= reader.Read();
                    while (read)
                    {
                        // Reading starts past the opening element, so the next node named Rules is
                        // its end tag, and the loop stops there without reading past it.
                        if (string.Equals(reader.LocalName, "Rules",
                                          StringComparison.OrdinalIgnoreCase))
                        {
                            read= false;
                            continue;
                        }

                        if (string.Equals(reader.LocalName, "Rule",
                                          StringComparison.OrdinalIgnoreCase))
                        {
                            // Rule end tags are skipped; the rule was already stored at its start
                            // tag.
                            if (reader.NodeType == XmlNodeType.EndElement)
                            {
                                reader.Read();
                                continue;
                            }

                            // Attributes
                            string typeName= reader.GetAttribute("typeName");
                            string assemblyName= reader.GetAttribute("assemblyName");

                            // Create instance
                            item= PluginsCache.Instance.InitializedRules.
                                GetInstance(assemblyName, typeName);
                        
                            // If the plugin cache cannot create the type, item is null; a null is
                            // still stored in this slot and i still advances.
                            if (item !=null)
                            {
                                Type type= item.GetType();

                                // Set ID
                                string sId= reader.GetAttribute("id");
                                // GetField searches the runtime type, and private fields declared
                                // only on a base class are not found that way. A missing _id field
                                // is skipped.
                                FieldInfo fi= type.GetField("_id", flagsField);
                                if (fi !=null)
                                {
                                    fi.SetValue(item, sId);
                                }

                                // Set Category
                                string category= reader.GetAttribute("category");
                                if (category != null)
                                {                                    
                                    type.InvokeMember("Category", flagsProperty,
                                                                  null, item,
                                                                  new object[]
                                                                  {
                                                                      category
                                                                  });
                                    
                                }
                            }
                            _internalArray[i]= (IRule) item;
                            i++;

                            // read turns false once the reader reaches the end of input, which
                            // ends the loop.
                            read &= reader.Read();
                            continue;
                        }
                        if (read)
                        {
                            // A note is attached to item, the rule created most recently, so each
                            // Note element has to follow its Rule. With no created rule the note
                            // is dropped.
                            if (string.Equals(reader.LocalName, "Note",
                                              StringComparison.OrdinalIgnoreCase))
                            {
                                if (reader.NodeType==
                                    XmlNodeType.EndElement)
                                {
                                    read&= reader.Read();
                                    continue;
                                }
                                if (reader.IsStartElement())
                                {
                                    string username=
                                        reader.GetAttribute("user");
                                    string text=
                                        reader.GetAttribute("text");
                                    string dt=
                                        reader.GetAttribute("date");

                                    // Create a Note object
                                    var note= new Note(username, text, dt);

                                    if (item != null)
                                    {
                                        // Set note on the rule
                                        Type type = item.GetType();
                                        PropertyInfo pi = type.GetProperty("ExclusionNote", flagsProperty);
                                        if (pi !=null)
                                        {
                                            pi.SetValue(item, note, null);
                                        }
                                    }
                                }
                                read &= reader.Read();
                                continue;
                            }
                        }

                        // Any other start element is rejected. Text, whitespace and other end tags
                        // are stepped over by the Read below.
                        if (reader.NodeType ==
                            XmlNodeType.Element)
                        {
                            throw new FormatException();
                        }

                        read &= reader.Read();
                    }
                }
            }
        }

        /// <summary>
        /// Works like ReadRules but for violation markup. For each Violation start element it
        /// creates a rule through PluginsCache and sets its Category and Name. The Base64 text of a
        /// child Element node is decoded through GetObject and set as the rule's Element. A rule is
        /// stored at its Violation end tag, or at its start tag when self-closing, and the method
        /// returns as soon as count rules are stored.
        /// </summary>
        public void ReadViolations(XmlTextReader reader)
        {
            string count= reader.GetAttribute("count");

            if (!string.IsNullOrEmpty(count))
            {
                // The raw count attribute is logged on every call that has one.
                UnhandledExceptionManager.LogHandler("RulesCollection.ReadViolations: " + count);
            }

            // Declared outside the loop so that the error message in the Element handler can name
            // the rule of the current violation.
            string typeName= null;
            string assemblyName= null;

            int nCount;
            // A non-numeric or non-positive count leaves the collection unchanged. Otherwise the
            // current contents are replaced and _count is set up front.
            if (int.TryParse(count, out nCount) && nCount > 0)
            {
                _count= nCount;
                _internalArray= new IRule[_count];
                              
                // item and type carry the rule under construction from its Violation start tag
                // through its Element and Note children to its end tag.
                object item= null;
                Type type= null;

                const BindingFlags flagsProperty= BindingFlags.Public | BindingFlags.Instance | BindingFlags.SetProperty;

                int i= 0;
                bool read= reader.Read();
                while (read)
                {
                    // Exit internal loop 
                    // - only one Violations element exists

                    if (string.Equals(reader.LocalName, "Violations",
                                      StringComparison.OrdinalIgnoreCase))
                    {
                        read= false;
                        continue;              
                    }

                    // Get Rule tag and end tag
                    if (string.Equals(reader.LocalName, "Violation",
                                      StringComparison.OrdinalIgnoreCase))
                    {
                        // At a Violation end tag the current item is stored, null if the cache
                        // could not create it. Reaching count returns at once. Example: with count
                        // 2, the second end tag stores slot 1, i becomes 2 and the method returns.
                        if (reader.NodeType==
                            XmlNodeType.EndElement)
                        {
                            _internalArray[i] =
                                (IRule) item;
                            i++;

                            reader.Read();

                            if (i==nCount)
                            {
                                return;
                            }

                            continue;
                        }
                    }
                            
                    // ReadString consumes the Element text. GetObject turns its Base64 content
                    // back into an object, and only a non-null result is set on the rule's Element
                    // property. When there is no current rule, the text is read and discarded.
                    if (string.Equals(reader.LocalName, "Element",
                                      StringComparison.OrdinalIgnoreCase))
                    {
                        string value= reader.ReadString();

                        if (item != null && type != null)
                        {
                            object result;

                            GetObject(value, out result);

                            if (result != null)
                            {
                                try
                                {
                                    type.InvokeMember("Element",  flagsProperty,
                                                      null, item,
                                                      new[]{result});
                                }
                                catch (Exception e)
                                {
                                    // A failing setter is logged with the rule's type and assembly
                                    // names, and reading continues with the next node.
                                    const string format = "RulesCollection.ReadViolations: "
                                                          + "Set Element for \"{0}\" rule in \"{1}\" assembly ERROR: ";
                                    UnhandledExceptionManager.LogExceptionHandler(
                                        string.Format(format,
                                                      (typeName == null) ? string.Empty : typeName,
                                                      (assemblyName == null) ? string.Empty : assemblyName), e);
                                }
                            }
                        }
                        reader.Read();
                        continue;
                    }
                        
                    if (read)
                    {
                        // The note goes on the current rule through its ExclusionNote setter, if
                        // the rule's type has one.
                        if (string.Equals(reader.LocalName, "Note",
                                          StringComparison.OrdinalIgnoreCase))
                        {
                            if (reader.NodeType==
                                XmlNodeType.EndElement)
                            {
                                read&= reader.Read();
                                continue;
                            }
                        
                            if (reader.IsStartElement())
                            {
                                string username=
                                    reader.GetAttribute(
                                        "user");
                                string text=
                                    reader.GetAttribute(
                                        "text");
                                string dt=
                                    reader.GetAttribute(
                                        "date");

                                // Create a Note object
                                var note=
                                    new Note(
                                        username,
                                        text,
                                        dt);

                                if (item !=null)
                                {
                                    // Set note on the rule
                                    PropertyInfo pi =
                                        type.GetProperty("ExclusionNote",
                                                         BindingFlags.
                                                             Public | BindingFlags.
                                                                          Instance
                                                         | BindingFlags.
                                                               SetProperty);
                                    if (pi !=null)
                                    {
                                        pi.SetValue(item,
                                                    note, null);
                                    }
                                }
                            }
                            read&= reader.Read();
                            continue;
                        }
                    }
                        
                    // A Violation start tag begins a new rule. The typeName and assemblyName
                    // attributes choose the plugin type.
                    if (string.Equals(reader.LocalName, "Violation",
                                      StringComparison.OrdinalIgnoreCase))
                    {
                        if (reader.NodeType==
                            XmlNodeType.EndElement)
                        {
                            reader.Read();
                            return;
                        }

                        // Create a rule

                        // Attributes
                        typeName=
                            reader.GetAttribute(
                                "typeName");
                        assemblyName =
                            reader.GetAttribute(
                                "assemblyName");

                        item=
                            PluginsCache.Instance.InitializedRules.GetInstance(assemblyName, typeName);
                        
                        // It could be null here
                        if (item != null)
                        {
                            // type is updated only when a rule was created. After a failed
                            // creation it still names the previous rule's type, while item is
                            // null, so the Element and Note handlers skip that violation.
                            type= item.GetType();
                            var name= reader.GetAttribute("name");

                            var category= reader.GetAttribute("category");

                            var arr =
                                new[]{category};
                               
                            // Category and Name are set even when the attributes are missing, in
                            // which case the setters receive null.
                            type.InvokeMember("Category",
                                              flagsProperty,
                                              null, item,
                                              arr);
                                
                            arr=new[]{name};
                            type.InvokeMember("Name",
                                              flagsProperty,
                                              null, item,
                                              arr);

                            // Element
                            if (reader.IsEmptyElement)
                            {
                                // Add item to collection
                                _internalArray[i] =
                                    (IRule) item;
                                // A self-closing Violation has no end tag, so its rule is stored
                                // and counted here. A self-closing one whose rule could not be
                                // created stores nothing and leaves i unchanged.
                                i++;

                                if (i==nCount)
                                {
                                    reader.Read();
                                    return;
                                }
                            }
                        }

                        read &= reader.Read();

                        continue;
                    }

                    // Any unexpected start element aborts the read with FormatException; other
                    // nodes are stepped over.
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        throw new FormatException();
                    }

                    read &= reader.Read();
                }
            }
        }

        /// <summary>
        /// Walks the full length of the backing array, not just _count, skipping null slots, and
        /// asks each rule to drop its edit point.
        /// </summary>
        public void ClearRuleEditPoints()
        {
            if (_internalArray != null)
            {
                int nCount= _internalArray.Length;
                for (int i= 0; i < nCount; i++)
                {
                    IRule rule= _internalArray[i];
                    if (rule != null)
                    {
                        rule.ClearRuleEditPoint();
                    }
                }
            }
        }

        /// <summary>
        /// Same walk as ClearRuleEditPoints, passing fileName to each rule's CreateRuleEditPoint.
        /// </summary>
        public void CreateRuleEditPoints(string fileName)
        {
            if (_internalArray != null)
            {
                int nCount= _internalArray.Length;
                for (int i= 0; i < nCount; i++)
                {
                    IRule rule= _internalArray[i];
                    if (rule != null)
                    {
                        rule.CreateRuleEditPoint(fileName);
                    }
                }
            }
        }

        /// <summary>
        /// Same walk, calling the parameterless CreateRuleEditPoint on each non-null slot.
        /// </summary>
        public void CreateRuleEditPoints()
        {
            if (_internalArray != null)
            {
                int nCount= _internalArray.Length;
                for (int i= 0; i < nCount; i++)
                {
                    IRule rule= _internalArray[i];
                    if (rule != null)
                    {
                        rule.CreateRuleEditPoint();
                    }
                }
            }
        }

        /// <summary>
        /// Advances the reader one node and decodes that node's Value as a Base64 binary payload
        /// through GetObject. Returns null when decoding fails or the result is not a
        /// RulesCollection.
        /// </summary>
        public static RulesCollection ReadViolationReport(XmlTextReader reader)
        {
            bool read= reader.Read();

            object result;
            GetObject(reader.Value, out result);
            return result as RulesCollection;
        }

        #endregion

        #region WriteMethods

        /// <summary>
        /// Writes count as an attribute of the element the caller has just started, so no content
        /// may have been written to it yet. Then each live rule writes itself, receiving
        /// writeElement. ReadRules and ReadViolations size their arrays from this count attribute.
        /// </summary>
        public void Write(XmlTextWriter writer, bool writeElement)
        {
            writer.WriteAttributeString("count", _count.ToString());

            for (int i= 0; i < _count; i++)
            {
                IRule rule= _internalArray[i];
                rule.Write(writer, writeElement);
            }
        }

        #endregion

        #region Helpers classes

        /// <summary>
        /// Compares two rules by the value of the property named SortColumn, read by reflection
        /// whether public or not, using CaseInsensitiveComparer, and negates the result for
        /// Descending. Only the column name is serialized, so after deserialization Order holds the
        /// enum default, Ascending.
        /// </summary>
        [Serializable]
        private sealed class Sorter 
            : IComparer, ISerializable 
        {
            [NonSerialized]
            private ListSortDirection _direction;
            [NonSerialized]
            private CaseInsensitiveComparer _comparer;
            /// <summary>
            /// Name of the property read from each rule; it is empty until a sort column is set.
            /// </summary>
            private string ColumnToSort;

            public Sorter()
            {
                ColumnToSort= string.Empty;
                _comparer= new CaseInsensitiveComparer();
            }

            public Sorter(SerializationInfo info,
                          StreamingContext context)
            {
                ColumnToSort= info.GetString("ColumnToSort");
                _comparer= new CaseInsensitiveComparer();
            }

            #region IComparer implementation

            /// <summary>
            /// Both rules must expose a property with the current column name, or InvokeMember
            /// throws. CaseInsensitiveComparer ignores case for strings under the current culture,
            /// so "abc" and "ABC" tie, and it compares other values through their IComparable.
            /// </summary>
            public int Compare(object x, object y)
            {
                var rule1= (IRule) x;
                var rule2= (IRule) y;

                Type type1= rule1.GetType();
                Type type2= rule2.GetType();

                object object1= type1.InvokeMember(ColumnToSort,
                                                    BindingFlags.Instance |
                                                    BindingFlags.Public |
                                                    BindingFlags.NonPublic |
                                                    BindingFlags.GetProperty,
                                                    null, rule1, null);
                object object2= type2.InvokeMember(ColumnToSort,
                                                    BindingFlags.Instance |
                                                    BindingFlags.Public |
                                                    BindingFlags.NonPublic |
                                                    BindingFlags.GetProperty,
                                                    null, rule2, null);

                int compareResult= _comparer.Compare(object1, object2);

                if (_direction==ListSortDirection.Ascending)
                {
                    return (compareResult);
                }
                if (_direction==ListSortDirection.Descending)
                {
                    return (-compareResult);
                }
                // A direction outside the two enum members makes every pair compare equal.
                return (0);
            }

            public string SortColumn
            {
                get
                {
                    return ColumnToSort;
                }
                set
                {
                    ColumnToSort= value;
                }
            }
            
            public ListSortDirection Order
            {
                get
                {
                    return _direction;
                }
                set
                {
                    _direction= value;
                }
            }
            #endregion

            #region ISerializable implementation

            /// <summary>
            /// Writes only the column name, which is what the deserializing constructor reads back.
            /// </summary>
            public void GetObjectData(SerializationInfo info,
                                      StreamingContext context)
            {
                info.AddValue("ColumnToSort", ColumnToSort);
            }

            #endregion
        }

        /// <summary>
        /// Iterates a copy taken at construction through CopyTo, or an empty array when the
        /// collection is empty. The public and explicit members all forward to that array's
        /// enumerator, so Current throws if read before MoveNext or after the end.
        /// </summary>
        public sealed class IRuleViolationEnumerator : IEnumerator
        {
            [NonSerialized]
            private readonly IEnumerator _enumerator;
            [NonSerialized]
            private readonly IEnumerable _enumerable;

            public IRuleViolationEnumerator(RulesCollection mappings)
            {
                _enumerable= mappings.CopyTo() ?? new IRule[0];
                _enumerator= _enumerable.GetEnumerator();
            }

            public IRule Current
            {
                get { return (IRule) _enumerator.Current; }
            }

            object IEnumerator.Current
            {
                get { return _enumerator.Current; }
            }

            public bool MoveNext()
            {
                return (_enumerator.MoveNext());
            }

            bool IEnumerator.MoveNext()
            {
                return this._enumerator.MoveNext();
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
        /// Inside RulesCollection this name hides System.NotSupportedException, so AddIndex throws
        /// this ApplicationException-derived type. A handler catching the system exception does not
        /// catch it.
        /// </summary>
        public sealed class NotSupportedException : ApplicationException
        {
            public NotSupportedException()
            {
            }
        }

        /// <summary>
        /// Lets through only the types violation data holds: those of this assembly and of the rule
        /// assemblies built on it, enums, and the collections, comparers and culture data the rules
        /// and elements keep. Any other type ends the read with a SerializationException.
        /// </summary>
        internal sealed class ViolationTypeBinder : SerializationBinder
        {
            /// <summary>
            /// Matched by exact type identity, so subclasses of these types are admitted only if
            /// another test below lets them through.
            /// </summary>
            private static readonly Type[] FrameworkTypes= {typeof (ArrayList), typeof (Hashtable), typeof (ICollection), typeof (System.Collections.Specialized.StringCollection),
                                                            typeof (System.Globalization.CompareInfo), typeof (System.Globalization.SortVersion), typeof (Guid)};
            /// <summary>
            /// Simple name of the assembly defining IRule. Any assembly that lists a reference with
            /// this name is admitted as a rule assembly.
            /// </summary>
            private static readonly string SdkName= typeof (IRule).Assembly.GetName().Name;

            /// <summary>
            /// Type.GetType is called with throwOnError set, so a name that cannot be resolved
            /// throws before any check runs. The checks are, in order: enum, listed framework type,
            /// StringComparer subtype, the assembly of IRule, and an assembly referencing it by
            /// simple name.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type= Type.GetType(typeName + ", " + assemblyName, true);
                if (type.IsEnum || Array.IndexOf(FrameworkTypes, type) >= 0 || typeof (StringComparer).IsAssignableFrom(type) || type.Assembly==typeof (IRule).Assembly
                    || Array.Exists(type.Assembly.GetReferencedAssemblies(), name => name.Name==SdkName))
                {
                    return type;
                }
                throw new SerializationException("Type is not allowed in violation data: " + typeName);
            }
        }

        #endregion

        #region Helper and private methods

        /// <summary>
        /// Nulls every slot of the current array before dropping it. The old array object is
        /// cleared in place, so a caller must copy out of it first and must not rely on an array
        /// obtained earlier through GetArray.
        /// </summary>
        private void ReleaseInternalArray()
        {
            if (_internalArray != null)
            {
                int size= _internalArray.Length;
                if (size > 0)
                {
                    for (int i = 0; i < size; i++)
                    {
                        _internalArray[i]= null;
                    }
                }
                _internalArray= null;
            }
        }

        /// <summary>
        /// Used by Clone. The column name is taken only from a non-null property, while the
        /// direction is always set.
        /// </summary>
        private void UpdateSortingData(PropertyDescriptor property,
                                       ListSortDirection direction)
        {
            _sortProperty= property;
            if (property != null)
            {
                _columnSorter.SortColumn= property.Name;
            }
            _columnSorter.Order= direction;
        }

        /// <summary>
        /// Allocates exactly itemCapacity slots and copies the first _count rules over, so
        /// itemCapacity must be at least _count. When there is no array, a temporary one of the
        /// same size gives the copy a source; with _count zero nothing is copied.
        /// </summary>
        private void SetCapacity(int itemCapacity)
        {
            var newArray= new IRule[itemCapacity];

            if (_internalArray == null)
            {
                _internalArray= new IRule[itemCapacity];
            }

            Array.Copy(_internalArray, 0, newArray, 0, _count);
            ReleaseInternalArray();
            _internalArray=newArray;
        }

        /// <summary>
        /// Truncates or creates fileName, writes an xml-stylesheet processing instruction and then
        /// the serialized wrapper, and closes the writer. It then reloads the file and saves it
        /// again through XmlDocument.
        /// </summary>
        private static void ExportViolationsReport(string fileName,
                                                       string xslFileName,
                                                       XmlSerializer ser,
                                                       object w)
        {
            var ns= new XmlSerializerNamespaces();
            // Adding the empty prefix and namespace pair makes XmlSerializer leave out its default
            // xsi and xsd namespace declarations.
            ns.Add("", "");

            // OpenOrCreate followed by SetLength(0) replaces any earlier content, so no tail of a
            // longer old file remains.
            var fs= new FileStream(fileName, FileMode.OpenOrCreate,
                                   FileAccess.Write,
                                   FileShare.Write);

            XmlTextWriter xmlWriter;
            try
            {
                fs.SetLength(0);

                var sw= new StreamWriter(fs);
                try
                {
                    xmlWriter= new XmlTextWriter(sw);
                    if (xslFileName == null)
                    {
                        xslFileName= Path.Combine(Path.Combine(FileUtilityService.InstalledAppPath,
                                               "Xsl"), "ViolationsReport.xsl");
                        xslFileName= "file:///" + xslFileName.Replace("\\", "/");
                    }
                    
                    if (xslFileName !=null)
                    {
                        xmlWriter.WriteProcessingInstruction("xml-stylesheet",
                                                            "type=\"text/xsl\" href=\"" +
                                                            xslFileName +
                                                            "\"");
                    }
                    
                    // The processing instruction is written before serialization so that it comes
                    // ahead of the root element.
                    ser.Serialize(xmlWriter, w, ns);
                    xmlWriter.Close();
                }
                finally
                {
                    if (sw != null)
                    {
                        ((IDisposable) (sw)).Dispose();
                    }
                }
            }
            finally
            {
                if (fs != null)
                {
                    ((IDisposable) (fs)).Dispose();
                }
            }

            // With XmlResolver set to null, the reload does not fetch external resources. Load
            // throws if the written file is not well-formed, and Save rewrites the file from the
            // parsed document.
            var doc=new XmlDocument();
            doc.XmlResolver= null;
            doc.Load(fileName);

            doc.Save(fileName);
        }

        /// <summary>
        /// Deserializes an object from a Base64 string
        /// </summary>
        /// <param name="value"></param>
        private static void GetObject(string value, out object result)
        {
            // result starts null and stays null on null input or any failure.
            // TargetInvocationException and ArgumentNullException are swallowed silently, and
            // every other exception, including a bad Base64 string or a type refused by
            // ViolationTypeBinder, is logged.
            result= null;
            if (value == null)
            {
                return;
            }

            try
            {
                byte[] b= Convert.FromBase64String(value);

                using (var ms = new MemoryStream(b))
                {
                    IFormatter sf= new BinaryFormatter();
                    // The binder is installed before Deserialize, so every type named in the
                    // stream goes through BindToType first.
                    sf.Binder= new ViolationTypeBinder();
                    result= sf.Deserialize(ms);
                }
            }
            catch (TargetInvocationException)
            {
            }
            catch (ArgumentNullException)
            {
            }
            catch (SerializationException e)
            {
                UnhandledExceptionManager.LogExceptionHandler(e);
            }
            catch (InvalidCastException e)
            {
                UnhandledExceptionManager.LogExceptionHandler(e);
            }
            catch (Exception exception)
            {
                UnhandledExceptionManager.LogExceptionHandler(exception);
            }
        }
        #endregion
    }
}
