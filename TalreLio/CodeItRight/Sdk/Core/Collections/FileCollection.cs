/*
 * Keeps an ordered list of project files, each with a parse flag and an optional exclusion note,
 * and exposes it to data binding through IBindingList and IList. Entries live in a manually grown
 * array whose used length is tracked separately in _count, and several edits build a replacement
 * array and then clear the old one through RemoveInnerArray. Sorting goes through a nested
 * comparer that reads a named property of each entry by reflection, followed by a Reset list
 * change. Entries persist either through ISerializable or through Read/Write on an XML stream. In
 * both cases file paths are stored relative to the owning project's base directory and turned back
 * into absolute paths on load, using the project service.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Runtime.Serialization;
using TalreLio.Core.Services;
using System.Xml;
using System.Xml.Serialization;
using System.Reflection;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Collections
{
    /// <summary>
    /// Binary serialization goes through GetObjectData and the protected constructor, which store
    /// the sorter, the used count and the whole backing array.
    /// </summary>
    [Serializable()]
    public sealed class FileCollection : IBindingList, IList, ICloneable, ISerializable
    {
        #region Private variables

        /// <summary>
        /// Both the size of the first array made by Add and the step by which SetCapacity() grows
        /// it: with 5, the sixth Add grows capacity from 5 to 10 and the eleventh from 10 to 15.
        /// </summary>
        private const int _defaultInitialCapacity = 5;
        /// <summary>
        /// Binding subscribers; not serialized, so a deserialized collection starts with no
        /// ListChanged handlers.
        /// </summary>
        [field:NonSerialized] private ListChangedEventHandler _listChanged;
        /// <summary>
        /// Property passed to the last ApplySort; whether it is set alone decides
        /// IBindingList.IsSorted, and RemoveSort clears it.
        /// </summary>
        [field:NonSerialized] private PropertyDescriptor _propDescriptor;
        /// <summary>
        /// Holds the current sort column and direction. The initializer also runs before the
        /// deserialization constructor's body, so a stored sorter that fails the cast there leaves
        /// this default in place.
        /// </summary>
        [field:NonSerialized] private Sorter _columnSorter = new Sorter();
        /// <summary>
        /// Raised with null EventArgs by the IList wrappers, RemoveAt and Clear, but not by the
        /// typed Add, Insert, Remove(string), Rename, Refresh or RemoveByProject.
        /// </summary>
        private DataChangedEventHandler _dataChanged;
        /// <summary>
        /// Backing store; only the first _count slots hold entries and the remainder is spare
        /// capacity. It stays null with the parameterless constructor until the first Add, and it
        /// becomes null again after Clear.
        /// </summary>
        private FileItem[] _internalArray;
        /// <summary>
        /// Number of live entries; Count, enumeration, sorting, searching and writing all stop
        /// here, not at the array length.
        /// </summary>
        private int _count;
        #endregion Private variables

        #region NotSupportedException class
        // Exception class
        public sealed class NotSupportedException : ApplicationException
        {
            /// <summary>
            /// Thrown by IBindingList.AddIndex; inside FileCollection the unqualified name
            /// NotSupportedException refers to this type rather than System.NotSupportedException.
            /// </summary>
            public NotSupportedException()
            {
            }
        }// NotSupportedException class
        #endregion NotSupportedException class

        #region FileItem class
        // Item class
        [Serializable()]
        public sealed class FileItem : ISerializable
        {

            #region Private variables

            /// <summary>
            /// Fields are public and carry the names used as serialization keys. A
            /// default-constructed item starts with empty names, parsing on and no note, and the
            /// deserialization constructor keeps those defaults for values it cannot read.
            /// </summary>
            public string _projectName = string.Empty;
            public string _fileName = string.Empty;
            public bool _parse = true;
            public TalreLio.CodeItRight.Sdk.Core.Rules.Note _note;
            #endregion Private variables

            #region Constructors
            public FileItem()
            {
            }

            /// <summary>
            /// Stores the file name exactly as given; only the deserialization constructor and Read
            /// convert a stored relative path to an absolute one.
            /// </summary>
            public FileItem(string projectName, string fileName, bool parse, TalreLio.CodeItRight.Sdk.Core.Rules.Note note)
            {
                _fileName = fileName;
                _projectName = projectName;
                _parse = parse;
                _note = note;
            }

            protected FileItem(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            {
                // The project name is read first because MakeFilePathAbsolute looks the project up
                // by _projectName to find its base directory.
                _projectName = info.GetString("_projectName");

                string file = info.GetString("_fileName");
                _fileName = MakeFilePathAbsolute(file);

                // A stream without the parse flag makes GetBoolean throw, and the catch keeps the
                // default of true; the note below is handled the same way and stays null.
                try
                {
                    _parse = info.GetBoolean("_parse");
                }
                catch (Exception)
                {
                }

                try
                {
                    _note = (TalreLio.CodeItRight.Sdk.Core.Rules.Note)info.GetValue("_note", typeof(TalreLio.CodeItRight.Sdk.Core.Rules.Note));
                }
                catch (Exception)
                {
                }
            }
            #endregion Constructors

            #region Properties
            [XmlIgnore()]
            public string Project
            {
                get { return _projectName; }
            }

            [XmlIgnore()]
            public string FileName
            {
                get { return _fileName; }
            }

            /// <summary>
            /// Exposes the flag as the text "Yes" or "No" for binding. The setter is
            /// case-sensitive, so only exactly "Yes" turns parsing on, and "yes" or "True" turn it
            /// off; Refresh, Rename and RemoveByProject recover the bool by comparing with "Yes".
            /// </summary>
            [XmlIgnore()]
            public string Parse
            {
                get
                {
                    if (!_parse)
                        return "No";
                    return "Yes";
                }
                set { _parse = value == "Yes"; }
            }

            public TalreLio.CodeItRight.Sdk.Core.Rules.Note ExclusionNote
            {
                get { return _note; }
                set { _note = value; }
            }

            /// <summary>
            /// The three ExclusionNote* properties flatten the note for display columns and return
            /// empty strings instead of failing when there is no note.
            /// </summary>
            public string ExclusionNoteUser
            {
                get
                {
                    if (_note == null)
                        return string.Empty;
                    return _note.User;
                }
            }

            public string ExclusionNoteDate
            {
                get
                {
                    if (_note == null)
                        return string.Empty;
                    return _note.Date.ToString();
                }
            }

            public string ExclusionNoteText
            {
                get
                {
                    if (_note == null)
                        return string.Empty;
                    return _note.Text;
                }
            }

            #endregion Properties

            #region ISerializable Members
            /// <summary>
            /// The path is written in relative form through GetRelativeFilePath, so the
            /// deserialization constructor can rebase it against the project's current directory.
            /// </summary>
            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                info.AddValue("_projectName", _projectName);
                info.AddValue("_fileName", GetRelativeFilePath());
                info.AddValue("_parse", _parse);
                info.AddValue("_note", _note, typeof(TalreLio.CodeItRight.Sdk.Core.Rules.Note));
            }
            #endregion ISerializable Members

            #region Public methods
            /// <summary>
            /// Consumes one File element, in the form Write produces, from the current reader
            /// position and returns just after its end tag, so the collection's Read can call it
            /// again for the next entry.
            /// </summary>
            public void Read(XmlTextReader reader)
            {
                var keepGoing = reader.Read();
                while (keepGoing)
                {
                    // The length test is a cheap filter before the case-insensitive name
                    // comparison; names that differ only in case, such as file, are accepted.
                    if (reader.Name.Length == "File".Length)
                    {
                        if (String.Equals(reader.Name, "File", StringComparison.OrdinalIgnoreCase))
                        {
                            if (reader.NodeType == XmlNodeType.EndElement)
                            {
                                // Steps past </File> before returning, so the reader sits on
                                // whatever follows this entry.
                                bool b = reader.Read();
                                return;
                            }

                            if (reader.IsStartElement())
                            {
                                _fileName = reader.GetAttribute("name");
                                _projectName = reader.GetAttribute("project");
                                // bool.Parse accepts True or False in any case, which matches
                                // bool.ToString output from Write, and throws when the attribute
                                // is absent or holds another value.
                                _parse = bool.Parse(reader.GetAttribute("parse"));

                                // The path is rebased only when a name was present; _projectName
                                // was set just above, and MakeFilePathAbsolute needs it.
                                if (_fileName != null)
                                {
                                    _fileName = MakeFilePathAbsolute(_fileName);
                                }
                            }
                            keepGoing &= reader.Read();
                            continue;
                        }
                    }

                    if (reader.Name.Length == "Note".Length)
                    {
                        if (String.Equals(reader.Name, "Note", StringComparison.OrdinalIgnoreCase))
                        {
                            // A Note end tag is skipped without returning, because Note sits
                            // inside File and the File end tag still follows.
                            if (reader.NodeType == XmlNodeType.EndElement)
                            {
                                keepGoing &= reader.Read();
                                continue;
                            }

                            if (reader.IsStartElement())
                            {
                                string user = reader.GetAttribute("user");
                                string text = reader.GetAttribute("text");
                                string sDate = reader.GetAttribute("date");

                                // The note is built from attributes of the Note element itself.
                                _note = new TalreLio.CodeItRight.Sdk.Core.Rules.Note(user, text, sDate);
                            }
                            keepGoing &= reader.Read();
                            continue;
                        }
                    }

                    // Any other element inside the entry is rejected with XmlException; text,
                    // whitespace and other end tags are read past.
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        throw new System.Xml.XmlException();
                    }
                    keepGoing &= reader.Read();
                }
            }

            /// <summary>
            /// Produces a File element with name, project and parse attributes wrapping a Note
            /// element. The path is relative to the project base directory and the flag is True or
            /// False; without a note the Note element is left empty.
            /// </summary>
            public void Write(XmlTextWriter writer)
            {
                writer.WriteStartElement("File");
                writer.WriteAttributeString("name", GetRelativeFilePath());
                writer.WriteAttributeString("project", _projectName);
                writer.WriteAttributeString("parse", _parse.ToString());
                writer.WriteStartElement("Note");

                if (_note != null)
                {
                    _note.Write(writer);
                }

                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            #endregion Public methods

            #region Private methods

            /// <summary>
            /// Looks up the project service on each call. With no open solution or no project of
            /// this name, the stored path is returned unchanged; otherwise it is made relative to
            /// that project's BaseDirectory.
            /// </summary>
            public string GetRelativeFilePath()
            {
                string filePath = _fileName;
                IProjectService prjSvc = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

                if (prjSvc.CurrentOpenSolution != null)
                {
                    IProject prj = prjSvc.CurrentOpenSolution.GetProjectByProjectName(_projectName);
                    if (prj != null)
                    {
                        string bd = prj.BaseDirectory;
                        filePath = FileUtilityService.AbsoluteToRelativePath(bd, _fileName);
                    }
                }

                return filePath;
            }

            /// <summary>
            /// Inverse of GetRelativeFilePath with the same fallbacks: when no solution is open or
            /// the project is not found, the path stays in the form it was stored.
            /// </summary>
            private string MakeFilePathAbsolute(string fileName)
            {
                string absoluteFilePath = fileName;
                IProjectService prjSvc = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

                if (prjSvc.CurrentOpenSolution != null)
                {
                    IProject prj = prjSvc.CurrentOpenSolution.GetProjectByProjectName(_projectName);
                    if (prj != null)
                    {
                        string bd = prj.BaseDirectory;
                        absoluteFilePath = FileUtilityService.RelativeToAbsolutePath(bd, fileName);
                    }
                }
                return absoluteFilePath;

            }
            #endregion Private methods
        }// Item class
        #endregion FileItem class

        #region FileEnumerator class
        // Enumerator Class
        public sealed class FileEnumerator : IEnumerator
        {
            /// <summary>
            /// Enumerates a snapshot of the entry references taken at construction by CopyTo(), so
            /// adds and removes made during a foreach do not affect it. CopyTo returns null for an
            /// empty collection, and that case gets an empty array instead.
            /// </summary>
            [NonSerialized()] private IEnumerator _enumerator;
            [NonSerialized()] private IEnumerable _temp;

            public FileEnumerator(FileCollection mappings)
            {
                _temp = (IEnumerable)mappings.CopyTo() ?? new FileItem[0];
                _enumerator = _temp.GetEnumerator();
            }

            public FileItem Current
            {
                get { return (FileItem)_enumerator.Current; }
            }

            object IEnumerator.Current
            {
                get { return _enumerator.Current; }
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
        }// Enumerator Class
        #endregion FileEnumerator class

        #region Sorter class
        /// <summary>
        /// Compares two entries by the property named in SortColumn, read by reflection, so the
        /// name must match a property of FileItem such as FileName or Project. Values are compared
        /// ignoring case under current-culture rules and negated for descending order.
        /// </summary>
        [Serializable()]
        private sealed class Sorter : IComparer, ISerializable
        {
            #region Private variables
            /// <summary>
            /// Only the column name passes through GetObjectData and the deserialization
            /// constructor.
            /// </summary>
            [NonSerialized()] private ListSortDirection listSortDirection;
            [NonSerialized()] private CaseInsensitiveComparer caseInsensitiveComparer;
            private string ColumnToSort;
            #endregion Private variables

            #region Constructors
            public Sorter()
            {
                ColumnToSort = string.Empty;
                caseInsensitiveComparer = new CaseInsensitiveComparer();
            }

            protected Sorter(SerializationInfo info, StreamingContext context)
            {
                ColumnToSort = info.GetString("ColumnToSort");
            }
            #endregion Constructors

            #region IComparer Members
            public int Compare(object x, object y)
            {
                object fileName1 = x;
                object fileName2 = y;

                Type t1 = fileName1.GetType();
                Type t2 = fileName2.GetType();

                // Example: with SortColumn "FileName", the entries "b.cs" and "A.cs" are compared
                // as strings ignoring case, so the result is positive when ascending and negative
                // when descending.
                object objValue1 = t1.InvokeMember(ColumnToSort,
                    BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetProperty,
                    null, fileName1, null);

                object objValue2 = t2.InvokeMember(ColumnToSort,
                    BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetProperty,
                    null, fileName2, null);

                int returnValue = caseInsensitiveComparer.Compare(objValue1, objValue2);

                if (listSortDirection == ListSortDirection.Ascending)
                {
                    return returnValue;
                }
                else if (listSortDirection == ListSortDirection.Descending)
                {
                    return -returnValue;
                }
                else
                {
                    return 0;
                }
            }
            #endregion IComparer members

            #region Properties
            public string SortColumn
            {
                get { return ColumnToSort; }
                set { ColumnToSort = value; }
            }

            public ListSortDirection Order
            {
                get { return listSortDirection; }
                set { listSortDirection = value; }
            }
            #endregion Properties

            #region ISerializable Members
            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                info.AddValue("ColumnToSort", ColumnToSort);
            }
            #endregion ISerializable Members
        }
        #endregion Sorter class

        #region Delegates
        /// <summary>
        /// Signature for DataChanged; the collection passes itself as sender and null as the
        /// arguments.
        /// </summary>
        public delegate void DataChangedEventHandler(object sender, EventArgs e);
        #endregion Delegates

        #region Events
        /// <summary>
        /// Subscribes without a lock. Each attempt combines value with the handler list just read
        /// and swaps the result in only if no other thread changed the field meanwhile, retrying
        /// otherwise, so concurrent subscriptions are not lost; remove follows the same pattern.
        /// </summary>
        public event DataChangedEventHandler DataChanged
        {
            add
            {
                DataChangedEventHandler handler = _dataChanged;
                DataChangedEventHandler comparand;
                do
                {
                    comparand = handler;
                    handler = System.Threading.Interlocked.CompareExchange(ref _dataChanged, (DataChangedEventHandler)Delegate.Combine(comparand, value), comparand);
                } while (!ReferenceEquals(handler, comparand));
            }
            remove
            {
                DataChangedEventHandler handler = _dataChanged;
                DataChangedEventHandler comparand;
                do
                {
                    comparand = handler;
                    handler = System.Threading.Interlocked.CompareExchange(ref _dataChanged, (DataChangedEventHandler)Delegate.Remove(comparand, value), comparand);
                } while (!ReferenceEquals(handler, comparand));
            }
        }
        #endregion Events

        #region Constructors
        public FileCollection()
            : base()
        {
        }

        /// <summary>
        /// Pre-sizes the backing array, but the first Add on an empty collection still replaces it
        /// with a new array of _defaultInitialCapacity.
        /// </summary>
        public FileCollection(int initialCapacity)
            : base()
        {
            _internalArray = new FileItem[initialCapacity];
        }

        /// <summary>
        /// Shares the source's FileItem instances instead of copying them, since AddRange copies
        /// references; an item changed through one collection shows in the other.
        /// </summary>
        public FileCollection(FileCollection value)
        {
            AddRange(value);
        }

        /// <summary>
        /// Restores sorter, count and array, catching only InvalidCastException for each value. An
        /// InnerArray value that is not a FileItem[] is reported to the handled-exception service
        /// by type name and leaves the array null.
        /// </summary>
        protected FileCollection(SerializationInfo info, StreamingContext context)
        {
            object value = null;

            try
            {
                _columnSorter = (Sorter)info.GetValue("_columnSorter", typeof(Sorter));
            }
            catch (InvalidCastException)
            {
            }
            try
            {
                _count = info.GetInt32("_count");

            }
            catch (InvalidCastException)
            {
            }

            try
            {
                value = info.GetValue("InnerArray", typeof(FileItem[]));
            }
            catch (InvalidCastException)
            {
            }

            _internalArray = value as FileItem[];
            if (value != null)
            {
                if (_internalArray == null)
                {
                    Type type = value.GetType();
                    IHandledExceptionService service1 = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));

                    service1.LogHandler("FileCollection deserialization -> " + type.FullName);
                }
            }
        }
        #endregion Constructors

        #region IBindingList Members
        /// <summary>
        /// Indexes are not supported; the nested NotSupportedException is thrown.
        /// </summary>
        void IBindingList.AddIndex(PropertyDescriptor property)
        {
            throw new FileCollection.NotSupportedException();
        }

        /// <summary>
        /// The requested direction is not consulted. Sorting on the column already held by the
        /// sorter flips its order, and any other column starts ascending; for example, sorting by
        /// FileName twice gives ascending, then descending. The array is sorted in place and
        /// binding is told to reset.
        /// </summary>
        void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction)
        {
            _propDescriptor = property;
            if (property.Name == _columnSorter.SortColumn)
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
            else
            {
                _columnSorter.SortColumn = property.Name;
                _columnSorter.Order = ListSortDirection.Ascending;
            }

            this.Sort(_columnSorter);
            this.OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        /// <summary>
        /// Raises ListChanged for bound controls; ApplySort and RemoveSort are the only callers, so
        /// additions and removals produce no item-level notifications.
        /// </summary>
        protected void OnListChanged(ListChangedEventArgs ev)
        {
            if (_listChanged != null)
            {
                _listChanged(this, ev);
            }
        }

        /// <summary>
        /// Ignores the property and returns the first index whose entry is the same object as key,
        /// or -1. The comparison is by reference because key is typed object.
        /// </summary>
        int IBindingList.Find(PropertyDescriptor property, object key)
        {
            if (_count > 0)
            {
                for (int i = 0; i < _count; i++)
                {
                    if (_internalArray[i] == key)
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
        /// Drops the sort column and descriptor but keeps the direction and the current element
        /// order, so the next ApplySort on a named property starts ascending.
        /// </summary>
        void IBindingList.RemoveSort()
        {
            _columnSorter.SortColumn = string.Empty;

            _propDescriptor = null;
            this.OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        /// <summary>
        /// Returns null; AllowNew reports false to match.
        /// </summary>
        object IBindingList.AddNew()
        {
            return null;
        }

        public event System.ComponentModel.ListChangedEventHandler ListChanged
        {
            add { _listChanged = (ListChangedEventHandler)Delegate.Combine(_listChanged, value); }
            remove { _listChanged = (ListChangedEventHandler)Delegate.Remove(_listChanged, value); }
        }

        bool IBindingList.AllowEdit
        {
            get { return true; }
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
            get { return false; }
        }

        bool IBindingList.SupportsSorting
        {
            get { return true; }
        }

        /// <summary>
        /// Reflects only whether ApplySort ran since the last RemoveSort, not whether later edits
        /// kept the array in that order.
        /// </summary>
        bool IBindingList.IsSorted
        {
            get { return _propDescriptor != null; }
        }

        System.ComponentModel.ListSortDirection IBindingList.SortDirection
        {
            get { return _columnSorter.Order; }
        }

        System.ComponentModel.PropertyDescriptor IBindingList.SortProperty
        {
            get { return _propDescriptor; }
        }

        #endregion IBindingList Members

        #region ICollection Members
        /// <summary>
        /// Copies the live entries only; nothing is copied when the collection is empty.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            if (_count > 0)
            {
                Array.Copy(_internalArray, 0, array, 0, _count);
            }
        }

        public int Count
        {
            get { return _count; }
        }

        /// <summary>
        /// Each enumeration works on its own snapshot; see FileEnumerator.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return new FileCollection.FileEnumerator(this);
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        object ICollection.SyncRoot
        {
            get { return this; }
        }
        #endregion ICollection Members

        #region IList Members
        /// <summary>
        /// Removes by name rather than by position. The entry's FileName is looked up again with
        /// IndexOf, so when two entries share a name the first one is removed. DataChanged fires
        /// only when the collection was not empty.
        /// </summary>
        public void RemoveAt(int index)
        {
            if (_count > 0)
            {
                FileItem fileItem1 = _internalArray[index];
                this.Remove(fileItem1.FileName);
                if (_dataChanged != null)
                {
                    _dataChanged(this, null);
                }
            }
        }

        /// <summary>
        /// Binding-level inserts and adds take a file name string, and the cast throws
        /// InvalidCastException for any other type. The new entry has no project, parsing on and no
        /// note.
        /// </summary>
        void IList.Insert(int index, object value)
        {
            Insert(index, null, (string)value, true, null);
            if (_dataChanged != null)
            {
                _dataChanged(this, null);
            }
        }

        void IList.Remove(object value)
        {
            this.Remove((string)value);
            if (_dataChanged != null)
            {
                _dataChanged(this, null);
            }
        }

        /// <summary>
        /// Compares ignoring case under current-culture rules, unlike IndexOf, which compares
        /// ordinally; the length check skips the comparison for names of a different length.
        /// </summary>
        public bool ContainsKey(string value)
        {
            if (value != null)
            {
                if (_internalArray != null)
                {
                    for (int index = 0; index < _count; index++)
                    {
                        string fileName = _internalArray[index].FileName;
                        if (fileName != null)
                        {
                            if (fileName.Length == value.Length)
                            {
                                if (string.Compare(value, fileName, StringComparison.CurrentCultureIgnoreCase) == 0)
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

        bool IList.Contains(object value)
        {
            if (this.IndexOf((string)value) >= 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Clears every slot and drops the array, so any array obtained earlier from GetArray is
        /// emptied as well.
        /// </summary>
        public void Clear()
        {
            RemoveInnerArray();
            _count = 0;
            if (_dataChanged != null)
            {
                _dataChanged(this, null);
            }
        }

        int IList.IndexOf(object value)
        {
            return this.IndexOf((string)value);
        }

        int IList.Add(object value)
        {
            this.Add(null, (string)value, true, null);
            if (_dataChanged != null)
            {
                _dataChanged(this, null);
            }
            return 1;
        }

        /// <summary>
        /// Returns a new array sized exactly to Count, or null when empty; FileEnumerator takes its
        /// snapshot from this.
        /// </summary>
        public FileItem[] CopyTo()
        {
            if (_count > 0)
            {
                var arr = new FileItem[_count];
                Array.Copy(_internalArray, 0, arr, 0, _count);
                return arr;
            }
            return null;
        }

        bool IList.IsFixedSize
        {
            get { return false; }
        }

        bool IList.IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// The setter writes into the backing array without changing Count or raising events.
        /// </summary>
        object IList.this[int index]
        {
            get
            {
                if (_internalArray != null)
                {
                    return _internalArray[index];
                }
                return null;
            }
            set
            {
                _internalArray[index] = (FileItem)value;
            }
        }
        #endregion IList Members

        #region ICloneable Members
        /// <summary>
        /// The copy gets the same descriptor, column and direction, but it shares FileItem
        /// instances with this collection through AddRange, and element order is copied as it
        /// stands.
        /// </summary>
        public object Clone()
        {
            FileCollection oCollection = new FileCollection();
            oCollection.SetSortState(_propDescriptor, _columnSorter.Order);
            oCollection.AddRange(this);
            return oCollection;
        }
        #endregion ICloneable Members

        #region ISerializable Members
        /// <summary>
        /// The whole backing array is stored, spare slots included, together with _count so the
        /// constructor can restore the used length.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("_columnSorter", _columnSorter, typeof(Sorter));
            info.AddValue("_count", _count);
            info.AddValue("InnerArray", _internalArray, typeof(FileItem[]));
        }
        #endregion ISerializable Members

        #region Methods
        /// <summary>
        /// Typed counterpart of the IList indexer; it returns null when no array has been allocated
        /// yet.
        /// </summary>
        public FileItem this[int index]
        {
            get
            {
                if (_internalArray != null)
                {
                    return _internalArray[index];
                }
                return null;
            }
            set
            {
                _internalArray[index] = value;
            }
        }

        /// <summary>
        /// Appends at _count, allocating a fresh five-slot array when empty and growing by five
        /// when full. For example, with five entries in a five-slot array, the entries are first
        /// copied into a ten-slot array and the new entry lands at index 5.
        /// </summary>
        public void Add(string projectName, string fileName,  bool parse, TalreLio.CodeItRight.Sdk.Core.Rules.Note note)
        {
            if (_count == 0)
            {
                _internalArray = new FileItem[_defaultInitialCapacity];
            }
            else if (_count == _internalArray.Length)
            {
                SetCapacity();
            }

            _internalArray[_count] = new FileItem(projectName, fileName, parse, note);
            ++_count;
        }

        /// <summary>
        /// Appends the other collection's items by reference, taking only its first Count slots
        /// from GetArray. An empty collection gets an array sized exactly to c; otherwise, when
        /// space is short, the array grows to exactly _count + c. For example, 4 entries in a
        /// 5-slot array plus 3 more gives a 7-slot array holding 7.
        /// </summary>
        public void AddRange(FileCollection items)
        {
            if (items != null)
            {
                int c = items.Count;
                if (c == 0)
                {
                    return;
                }
                FileItem[] sourceFiles = items.GetArray();
                if (sourceFiles == null)
                {
                    return;
                }
                if (_count == 0)
                {
                    SetCapacity(c);
                }
                else if ((_internalArray.Length) < (_count + c))
                {
                    SetCapacity(_count + c);
                }
                Array.Copy(sourceFiles, 0, _internalArray, _count, c);
                _count += c;
            }
        }

        /// <summary>
        /// Builds a new array of the same capacity, or one slot larger when full. It copies the
        /// entries before index unchanged and shifts those from index on one slot right, then
        /// writes the new item at index. For example, with count 5 and capacity 5, inserting at 2
        /// gives a 6-slot array with old items 2–4 at 3–5. Negative indexes are ignored.
        /// </summary>
        public void Insert(int index, string projectName, string fileName, bool parse, TalreLio.CodeItRight.Sdk.Core.Rules.Note note)
        {
            if (index >= 0)
            {
                int currentCapacity = _internalArray.Length;

                FileItem[] tempInternalArray = new FileItem[((currentCapacity > _count) ? currentCapacity : currentCapacity + 1)];

                if (index <= (_count - 1))
                {
                    Array.Copy(this._internalArray, index, tempInternalArray, index + 1, _count - index);
                }
                if (index > 0)
                {
                    Array.Copy(this._internalArray, 0, tempInternalArray, 0, index);
                }

                tempInternalArray[index] = new FileItem(projectName, fileName, parse, note);

                RemoveInnerArray();

                _internalArray = tempInternalArray;
                ++_count;
            }
        }

        /// <summary>
        /// Gets the index of the key in the InternalArray.
        /// </summary>
        public int IndexOf(string item)
        {
            // Matching is ordinal and ignores case, entries with a null FileName are skipped, and
            // the first match wins.
            if (item != null)
            {
                if (_internalArray != null)
                {
                    for (int index = 0; index < _count; index++)
                    {
                        string fName = _internalArray[index].FileName;
                        if (fName != null)
                        {
                            if (fName.Length == item.Length)
                            {
                                if (string.Compare(item, fName, StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    return index;
                                }
                            }
                        }
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Replaces every entry with a new FileItem holding the same values, so collections and
        /// snapshots that share the old instances keep those. Paths are taken as they are, with no
        /// relative or absolute conversion.
        /// </summary>
        public void Refresh()
        {
            if (_count > 0)
            {
                for (int i = 0; i < _count; i++)
                {
                    _internalArray[i] = new FileItem(_internalArray[i].Project, _internalArray[i].FileName, _internalArray[i].Parse == "Yes", _internalArray[i].ExclusionNote);
                }
            }
        }

        /// <summary>
        /// Swaps in a new FileItem with the new name and keeps the project, parse flag and note. A
        /// name that is not found changes nothing, and the new name is not converted.
        /// </summary>
        public void Rename(string fileName, string newFileName)
        {
            int foundIndex = IndexOf(fileName);
            if (foundIndex >= 0)
            {
                if (foundIndex < _count)
                {
                    _internalArray[foundIndex] = new FileItem(_internalArray[foundIndex].Project, newFileName, (_internalArray[foundIndex].Parse == "Yes"), _internalArray[foundIndex].ExclusionNote);
                }
            }
        }

        /// <summary>
        /// Rebuilds the list from the entries whose project differs, compared ordinally ignoring
        /// case, then adopts the temporary collection's array. Entries with no project are kept,
        /// and a null or empty name leaves the list untouched. For example, removing "Core" from
        /// Core/a, UI/b and core/c leaves only UI/b; removing every entry leaves the array null, as
        /// after Clear.
        /// </summary>
        public void RemoveByProject(string projectName)
        {
            if (_count > 0)
            {
                if (projectName != null)
                {
                    if (projectName.Length > 0)
                    {
                        FileCollection oCollection = new FileCollection();
                        for (int index = 0; index < _count; index++)
                        {
                            FileItem fi = _internalArray[index];
                            string prjName = fi.Project;
                            if (prjName != null)
                            {
                                if (string.Compare(prjName, projectName, StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    continue;
                                }
                            }
                            oCollection.Add(fi.Project, fi.FileName, (fi.Parse == "Yes"), fi.ExclusionNote);
                        }

                        RemoveInnerArray();
                        _internalArray = oCollection.GetArray();
                        _count = oCollection.Count;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the first name match with IndexOf, copies the entries before it, then shifts
        /// everything after it one slot left into a new array of the same capacity. For example,
        /// removing b from [a, b, c] in a five-slot array gives [a, c] in a new five-slot array. A
        /// name that is not found changes nothing.
        /// </summary>
        public void Remove(string item)
        {
            int foundIndex = IndexOf(item);
            if (foundIndex >= 0)
            {
                if (foundIndex < _count)
                {
                    int currentCapacity = _internalArray.Length;

                    FileItem[] tempInternalArray = new FileItem[currentCapacity];
                    if (foundIndex > 0)
                    {
                        Array.Copy(this._internalArray, 0, tempInternalArray, 0, foundIndex);
                    }
                    if (foundIndex < (_count - 1))
                    {
                        Array.Copy(this._internalArray, foundIndex + 1, tempInternalArray, foundIndex, currentCapacity - foundIndex - 1);
                    }

                    RemoveInnerArray();

                    _internalArray = tempInternalArray;
                    --_count;
                }
            }
        }

        /// <summary>
        /// Sorts the CollectionList.
        /// </summary>
        public void Sort()
        {
            // Sorts only the live range, using the sorter's current column and direction, which
            // must name a FileItem property.
            Array.Sort(_internalArray, 0, _count, _columnSorter);
        }

        public void Sort(IComparer sorter)
        {
            Array.Sort(_internalArray, 0, _count, sorter);
        }
        #endregion Methods

        #region Public methods
        /// <summary>
        /// Expects the reader on a Files element and relies on its count attribute: exactly that
        /// many File entries are read in sequence, and each FileItem.Read leaves the reader after
        /// its own end tag. A missing, non-numeric or non-positive count leaves the collection as
        /// it was; otherwise the previous contents are replaced by an array sized exactly to the
        /// count.
        /// </summary>
        public void Read(XmlTextReader reader)
        {
            var strFileCount = reader.GetAttribute("count");
            int fileCount;
            if (int.TryParse(strFileCount, out fileCount))
            {
                if (fileCount > 0)
                {
                    _count = fileCount;
                    _internalArray = new FileItem[_count];

                    for (int i = 0; i < fileCount; i++)
                    {
                        FileItem fileItem = new FileItem();
                        fileItem.Read(reader);
                        _internalArray[i] = fileItem;
                    }
                }
            }
        }

        /// <summary>
        /// Writes a Files element with a count attribute followed by one File element per entry,
        /// the form that Read expects.
        /// </summary>
        public void Write(XmlTextWriter writer)
        {
            writer.WriteStartElement("Files");
            writer.WriteAttributeString("count", _count.ToString());
            for (int i = 0; i < _count; i++)
            {
                FileItem fileItem = _internalArray[i];
                fileItem.Write(writer);
            }
            writer.WriteEndElement();
        }
        #endregion Public methods

        #region Private methods
        /// <summary>
        /// Used by Clone to copy sort state; with a null descriptor the column name stays as it was
        /// and only the direction is copied.
        /// </summary>
        private void SetSortState(PropertyDescriptor propertyDescriptor, ListSortDirection order)
        {
            _propDescriptor = propertyDescriptor;
            if (propertyDescriptor != null)
            {
                _columnSorter.SortColumn = propertyDescriptor.Name;
            }
            _columnSorter.Order = order;
        }
        #endregion Private methods

        #region Array specific methods

        /// <summary>
        /// Returns the internal array.
        /// </summary>
        public FileItem[] GetArray()
        {
            // Null when empty; otherwise the live array itself with its spare slots, so callers
            // must stop at Count, and they see later edits to the array or its clearing.
            if (_count == 0)
            {
                return null;
            }

            return _internalArray;
        }

        /// <summary>
        /// Sets the capacity of the internal array
        /// </summary>
        private void SetCapacity()
        {
            // Grows by _defaultInitialCapacity and copies all slots; Add calls this when the array
            // is full.
            FileItem[] tempArray = new FileItem[_internalArray.Length + _defaultInitialCapacity];
            Array.Copy(_internalArray, 0, tempArray, 0, _internalArray.Length);

            RemoveInnerArray();

            _internalArray = tempArray;
        }

        /// <summary>
        /// Sets the capacity of the internal array
        /// </summary>
        private void SetCapacity(int capacity)
        {
            // Sizes the array to exactly capacity and keeps the first _count entries. When there
            // is no array yet, a placeholder gives Array.Copy a source, and with _count at 0
            // nothing is copied.
            var tempArray = new FileItem[capacity];
            if (_internalArray == null)
            {
                _internalArray = new FileItem[capacity];
            }
            Array.Copy(_internalArray, 0, tempArray, 0, _count);

            RemoveInnerArray();

            _internalArray = tempArray;
        }

        /// <summary>Removes a reference to the current array to aid garbage collection</summary>
        private void RemoveInnerArray()
        {
            // Nulls each slot before dropping the reference, which also empties that same array
            // for anyone still holding it, such as a GetArray result. Callers therefore copy what
            // they need out of the old array before calling this.
            if (_internalArray != null)
            {
                var len = _internalArray.Length;
                if (len > 0)
                {
                    for (int i=0; i<len; i++)
                    {
                        _internalArray[i] = null;
                    }
                }
                _internalArray = null;
            }
        }
        #endregion Array specific methods
    }
}
