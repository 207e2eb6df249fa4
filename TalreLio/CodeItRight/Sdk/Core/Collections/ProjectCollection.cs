/*
 * Keeps an ordered list of project entries, each holding a name, a parse flag and an optional
 * note, and exposes it to data binding through IBindingList. Entries live in the first _count
 * slots of _internalArray, and the array can be longer than the count. Most mutations build a new
 * array, drop the old one through ReleaseInternalArray, and raise ListChanged; the IList-facing
 * add, insert, remove and Clear also raise DataChanged. Sorting goes through ApplySort, which sets
 * the column and direction on a shared Sorter that reads the named property of each entry by
 * reflection. The list round-trips through XML (Read and Write) and through ISerializable.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.Sdk.Core.Collections
{
	/// <summary>
	/// Lookups by project name ignore case, so "Core" and "core" count as the same entry.
	/// </summary>
	[Serializable]
	public sealed class ProjectCollection : IBindingList, IList, ICollection, IEnumerable, ICloneable, ISerializable
	{
		/// <summary>
		/// Raised after the IList-path mutations and Clear, in addition to ListChanged.
		/// </summary>
		public delegate void DataChangedEventHandler(object sender, System.EventArgs e);
		public event DataChangedEventHandler DataChanged;
		 
		/// <summary>
		/// Stays null until the first add, unless the capacity constructor or Read created it.
		/// </summary>
		private ProjectItem[] _internalArray;
		/// <summary>
		/// Lookups, sorts, copies and writes read only the indices below this value.
		/// </summary>
		private int _count;
		/// <summary>
		/// Non-null exactly while a sort is applied, which is what IsSorted reports.
		/// </summary>
		[NonSerialized] private PropertyDescriptor _sortProperty;
		/// <summary>
		/// Carries the current sort column and direction; ApplySort, RemoveSort and Clone change
		/// it.
		/// </summary>
		private Sorter _columnSorter = new Sorter();

		public ProjectCollection()
		{
		}

		/// <summary>
		/// Only sets the capacity; Count stays zero.
		/// </summary>
		public ProjectCollection(int initialCapacity)
		{
			_internalArray = new ProjectItem[initialCapacity];
		}

		/// <summary>
		/// Copies the entry references from value through AddRange; a null value leaves the
		/// collection empty.
		/// </summary>
		public ProjectCollection(ProjectCollection value)
		{
			AddRange(value);
		}
		
		#region IBindingList Members

		/// <summary>
		/// Inside this class the name NotSupportedException resolves to the nested
		/// ApplicationException type at the end of the file, not System.NotSupportedException.
		/// </summary>
		void IBindingList.AddIndex(PropertyDescriptor property)
		{
			throw new NotSupportedException();
		}

        /// <summary>
        /// Calling this again for the same column flips the order, and a new column starts
        /// ascending; for example, Project, then Project again, sorts ascending and then
        /// descending.
        /// </summary>
        void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction)
        {
            _sortProperty = property;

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

			// Raises Reset rather than per-item moves, so bound views reload every row after the
			// in-place sort.
			Sort(_columnSorter);
			OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
		}

		protected void OnListChanged(ListChangedEventArgs ev)
		{
			if(listChanged != null)
				listChanged(this, ev); 
		}

		/// <summary>
		/// Uses ProjectItem's Equals, which is not overridden here, so only the same instance
		/// matches; property is not consulted. Returns -1 for an empty list.
		/// </summary>
		int IBindingList.Find(PropertyDescriptor property, object key)
		{
            if (_count > 0)
            {
                for (int i = 0; i < _count; i++)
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
		}

		/// <summary>
		/// Turns IsSorted off, but the array keeps its sorted order.
		/// </summary>
		void IBindingList.RemoveSort()
		{
			_columnSorter.SortColumn = string.Empty;
			_sortProperty = null;
			OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
		}

		object IBindingList.AddNew()
		{
			return null;
		}

		/// <summary>
		/// Excluded from serialization so subscribers are not carried along with the list.
		/// </summary>
		[NonSerialized] private ListChangedEventHandler listChanged;
		
		public event ListChangedEventHandler ListChanged
		{
			add
			{
				listChanged = (ListChangedEventHandler)Delegate.Combine(listChanged, value);
			}
			remove
			{
				listChanged = (ListChangedEventHandler)Delegate.Remove(listChanged, value);
			}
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

		#region IsSorted

		bool IBindingList.IsSorted
		{
			get
			{
				return (_sortProperty != null) ? true : false;
			}
		}

		/// <summary>
		/// Reports the sorter's direction even when no sort is applied; a new Sorter's default is
		/// Ascending.
		/// </summary>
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

		#endregion

		#region ICollection Members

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
		/// Copies only the live entries; an empty list writes nothing to array.
		/// </summary>
		public void CopyTo(Array array, int index)
		{				
			if(_count > 0)
			{
				Array.Copy(_internalArray, 0, array, index, _count);
			}
		}

		#region IEnumerable Members

		/// <summary>
		/// The enumerator walks a snapshot, so changes made during enumeration do not show up in
		/// it.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return new ProjectEnumerator(this);
		}

		#endregion

		#endregion

		#region IList Members

		bool System.Collections.IList.IsReadOnly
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
				if(_internalArray != null)
					return _internalArray[index];
				return null;
			}
			set
			{
				_internalArray[index] = (ProjectItem)value;
			}
		}

		/// <summary>
		/// Removes by the entry's project name, which goes through the case-insensitive lookup.
		/// DataChanged fires only when the list was non-empty.
		/// </summary>
		public void RemoveAt(int index)
		{
			if(_count > 0)
			{
				ProjectItem pi = _internalArray[index];
				Remove(pi.Project);
				
				if(DataChanged != null)
					DataChanged(this, new System.EventArgs());
			}
		}

		/// <summary>
		/// value must be a project name string; the entry is created with parsing on and no note.
		/// </summary>
		void IList.Insert(int index, object value)
		{
			Insert(index, (string)value, true, null);
			
			if(DataChanged != null)
				DataChanged(this, new System.EventArgs());
		}

		/// <summary>
		/// Skips entries whose name is null; the first name that matches regardless of case returns
		/// true.
		/// </summary>
		public bool ContainsKey(string value)
		{
			if(value != null)
			{
				if(_internalArray != null)
				{
					for(int i = 0; i < _count; i++)
					{
						string obj = _internalArray[i].Project;
						if(obj != null)
						{
							if(obj.ToLower() == value.ToLower())
							{
								if(string.Compare(value, obj, true) == 0)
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
		/// KeyOf accepts either a ProjectItem or a bare name.
		/// </summary>
		void IList.Remove(object value)
		{
			Remove(KeyOf(value));

			if(DataChanged != null)
				DataChanged(this, new System.EventArgs());
		}

		bool IList.Contains(object value)
		{
			if(IndexOf(KeyOf(value)) >= 0)
				return true;
			return false;
		}

		/// <summary>
		/// Drops the array, so the next Add allocates a fresh one.
		/// </summary>
		public void Clear()
		{
			ReleaseInternalArray();
			_count = 0;
			OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));

			if(DataChanged != null)
				DataChanged(this, new System.EventArgs());
		}

		int IList.IndexOf(object value)
		{
			return IndexOf(KeyOf(value));
		}

		/// <summary>
		/// Adds the name as a parsed entry with no note before notifying.
		/// </summary>
		int IList.Add(object value)
		{
			Add((string)value, true, null);
			
			if(DataChanged != null)
				DataChanged(this, new System.EventArgs());

			return 1;
		}

		/// <summary>
		/// Returns a new array holding exactly Count entries, or null when empty; ProjectEnumerator
		/// replaces that null with an empty array.
		/// </summary>
		public ProjectItem[] CopyTo()
		{
			if(_count > 0)
			{
				ProjectItem[] t = new ProjectItem[_count];
				Array.Copy(_internalArray, 0, t, 0, _count);
				return t;
			}

			return null;
		}

		bool System.Collections.IList.IsFixedSize
		{
			get
			{
				return false;
			}
		}

		#endregion

		#region ICloneable Members

		/// <summary>
		/// Copies the sort state first, then the entry references, so both collections share the
		/// same ProjectItem objects.
		/// </summary>
		public object Clone()
		{
			ProjectCollection pc = new ProjectCollection();
			pc.Clone(_sortProperty, _columnSorter.Order);
			pc.AddRange(this);
			return pc;
		}

		#endregion

		#region ISerializable Members

		/// <summary>
		/// Stores the field names that the protected deserializing constructor reads back.
		/// </summary>
		public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			info.AddValue("_columnSorter", _columnSorter, typeof(Sorter));
			info.AddValue("_count", _count);
			info.AddValue("InnerArray", _internalArray, typeof(ProjectItem[]));
		}

		#endregion

		/// <summary>
		/// Each read ignores InvalidCastException. If InnerArray is present but is not a
		/// ProjectItem[], the array stays null and its runtime type is logged through the
		/// handled-exception service from ServiceManager.
		/// </summary>
		protected ProjectCollection(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			object o = null;
			try{_columnSorter = (Sorter)info.GetValue("_columnSorter", typeof(Sorter));}catch(InvalidCastException){}
			try{_count = info.GetInt32("_count");}catch(InvalidCastException){}
			try{o = info.GetValue("InnerArray", typeof(ProjectItem[]));}catch(InvalidCastException){}
			_internalArray = o as ProjectItem[];
			if(o != null)
			{
				if(_internalArray == null)
				{
					Type t = o.GetType();
					IHandledExceptionService ehService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
					ehService.LogHandler("ProjectCollection deserialization -> " + t);
				}
			}
		}

		public ProjectItem this[int index]
		{
			get
			{
				if(_internalArray != null)
					return _internalArray[index];
				return null;
			}
			set
			{
				_internalArray[index] = value;
			}
		}

		/// <summary>
		/// The first item gets a one-slot array, and a full array grows by one slot; for example,
		/// with count 3 and length 3, the array becomes length 4, the item goes to index 3, and
		/// ItemAdded reports index 3.
		/// </summary>
		public void Add(string value, bool parse, Note note)
		{
			if(_count == 0)
			{
				_internalArray = new ProjectItem[1];
			}
			else if(_count == _internalArray.Length)
			{
				GrowAndAdd();
			}

			_internalArray[_count] = new ProjectItem(value, parse, note);
			_count++;
			OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, _count - 1));
		}

		/// <summary>
		/// Copies items' backing array into the slots after the current entries once capacity
		/// reaches _count + itemsCount. For example, adding 3 entries to 2 in a length-2 array
		/// gives a length-5 array with the new entries at indices 2 to 4.
		/// </summary>
		public void AddRange(ProjectCollection items)
		{
			if(items != null)
			{
				int itemsCount = items.Count;
				if(itemsCount == 0)
					return;

				ProjectItem[] constants = items.GetArray();
				if(constants == null)
					return;

				if(_count == 0)
				{
					GrowAndAdd(itemsCount);
				}
				else if(_internalArray.Length < _count + itemsCount)
				{
					GrowAndAdd(_count + itemsCount);
				}

				Array.Copy(constants, 0, _internalArray, _count, itemsCount);
				_count += itemsCount;
				OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
			}
		}

		/// <summary>
		/// Builds a new array, keeping its length when it has a spare slot and growing it by one
		/// otherwise, and shifts the entries at index and above up by one. For example, with count
		/// 2, length 2 and index 1, the new length is 3, the old entry 1 moves to 2 and the new
		/// entry takes 1. A negative index does nothing.
		/// </summary>
		public void Insert(int index, string value, bool parse, Note note)
		{
			if(index >= 0)
			{
				int length = (_internalArray != null) ? _internalArray.Length : 0;

				ProjectItem[] newConstants = new ProjectItem[length>_count?length:length+1];
				
				if(index <= _count-1)
					Array.Copy(_internalArray, index, newConstants, index+1, _count-index);
				if(index > 0)
					Array.Copy(_internalArray, 0, newConstants, 0, index);

				newConstants[index] = new ProjectItem(value, parse, note);

				ReleaseInternalArray();
				_internalArray = newConstants;
				_count++;
				OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
			}
		}

		/// <summary>
		/// Returns the first entry whose non-null name matches regardless of case, or -1 for a null
		/// argument or no match.
		/// </summary>
		public int IndexOf(string item)
		{				
			if(item != null)
			{
				if(_internalArray != null)
				{
					for(int i = 0; i < _count; i++)
					{
						string obj = _internalArray[i].Project;
						if(obj != null)
						{
							if(obj.ToLower() == item.ToLower())
							{
								if(string.Compare(item, obj, StringComparison.OrdinalIgnoreCase) == 0)
									return i;
							}
						}
					}
				}
			}
		
			return -1;//not found
		}

		/// <summary>
		/// Replaces the entry with a new ProjectItem that keeps the old note; an unknown name
		/// changes nothing. No event is raised.
		/// </summary>
		public void Rename(string projectName, string newProjectName, bool parse)
		{
			int i = IndexOf(projectName);
			if(i >= 0 && i < _count)
				_internalArray[i] = new ProjectItem(newProjectName, parse, _internalArray[i].ExclusionNote);
		}

		/// <summary>
		/// Rebuilds every entry from its own name, its parse flag (converted back from the
		/// "Yes"/"No" text) and its note, giving new instances with the same values, without
		/// raising events.
		/// </summary>
		public void Refresh()
		{
			if(_count > 0)
			{
				for(int i = 0; i < _count; i++)
				{
					_internalArray[i] = new ProjectItem(_internalArray[i].Project, (_internalArray[i].Parse == "Yes") ? true : false, _internalArray[i].ExclusionNote);                        
				}
			}
		}

		/// <summary>
		/// Copies the entries before i unchanged and shifts those after i down one into a
		/// same-length array. For example, removing index 1 of 3 moves entry 2 to index 1, leaves
		/// slot 2 null, sets count to 2 and reports ItemDeleted at 1.
		/// </summary>
		public void Remove(string item)
		{
			int i = IndexOf(item);
			if(i < 0 || i >= _count)
				return;

			int length = _internalArray.Length;
			ProjectItem[] newConstants = new ProjectItem[length];

			if(i > 0)
				Array.Copy(_internalArray, 0, newConstants, 0, i);
			if(i < _count-1)
				Array.Copy(_internalArray, i+1, newConstants, i, length-i-1);

			ReleaseInternalArray();
			_internalArray = newConstants;
			_count--;
			OnListChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, i));
		}

		/// <summary>
		/// Sorts the live range by the sorter's current column and direction.
		/// </summary>
		public void Sort()
		{
			Array.Sort(_internalArray, 0, _count, _columnSorter);
		}

		public void Sort(IComparer sorter)
		{
			if(_internalArray != null)
				Array.Sort(_internalArray, 0, _count, sorter);
		}

        #region Clone Member

        /// <summary>
        /// Applies the source's sort state to a fresh collection; the public Clone calls this
        /// before adding the entries.
        /// </summary>
        private void Clone(PropertyDescriptor property, ListSortDirection direction)
        {
            _sortProperty = property;

            if (property != null)
            {
                _columnSorter.SortColumn = property.Name;
            }

            _columnSorter.Order = direction;
        }

        #endregion

		/// <summary>
		/// Returns the backing array itself, which may be longer than Count, or null when empty;
		/// AddRange reads the source through this.
		/// </summary>
		public ProjectItem[] GetArray()
		{
			if(_count == 0)
				return null;
			return _internalArray;
		}

		#region Private Methods

		private static string KeyOf(object value)
		{
			ProjectItem item = value as ProjectItem;
			// Any value that is neither a ProjectItem nor a string fails the string cast with
			// InvalidCastException.
			return (item != null) ? item.Project : (string)value;
		}

		/// <summary>
		/// Grows the array by exactly one slot, keeping every existing entry in place.
		/// </summary>
		private void GrowAndAdd()
		{
			ProjectItem[] t = new ProjectItem[_internalArray.Length+1];
			Array.Copy(_internalArray, 0, t, 0, _internalArray.Length);
			ReleaseInternalArray();
			_internalArray = t;
		}

		/// <summary>
		/// Allocates an array of number slots and copies the first _count entries into it.
		/// </summary>
		private void GrowAndAdd(int number)
		{
			ProjectItem[] t = new ProjectItem[number];
			// When no array exists yet, one is created so the copy has a source; with _count at
			// zero nothing is copied.
			if(_internalArray == null)
				_internalArray = new ProjectItem[number];
			Array.Copy(_internalArray, 0, t, 0, _count);
			ReleaseInternalArray();
			_internalArray = t;
		}

		/// <summary>
		/// Nulls each slot before dropping the array; callers copy out the entries they need first,
		/// so the new array keeps those references.
		/// </summary>
		private void ReleaseInternalArray()
		{
			if(_internalArray != null)
			{
				int length = _internalArray.Length;
				if(length > 0)
				{
					for(int i = 0; i < length; i++)
					{
						_internalArray[i] = null;
					}
				}
				_internalArray = null;
			}
		}

		#endregion

		#region Reader/Writer Methods

		/// <summary>
		/// The reader must be on the element that carries the count attribute. A missing,
		/// non-numeric, zero or negative count leaves the collection unchanged.
		/// </summary>
		public void Read(XmlTextReader reader)
		{
			string countValue = reader.GetAttribute("count");
			int result;
			if(!int.TryParse(countValue, out result))
				return;

			if(result <= 0)
				return;

			_count = result;
			_internalArray = new ProjectItem[_count];
			
			// Each ProjectItem.Read moves the reader past its own Project element, so the next
			// entry starts where the last one stopped.
			for(int i = 0; i < result; i++)
			{
				ProjectItem _item = new ProjectItem();
				_item.Read(reader);
				_internalArray[i] = _item;
			}
		}

		/// <summary>
		/// Writes a Projects element whose count attribute and Project children are what Read
		/// consumes.
		/// </summary>
		public void Write(XmlTextWriter writer)
		{
			writer.WriteStartElement("Projects");
			writer.WriteAttributeString("count", _count.ToString());
			
			for(int i = 0; i < _count; i++)
			{
				ProjectItem pi = _internalArray[i];
				pi.Write(writer);
			}

			writer.WriteEndElement();
		}

		#endregion

		#region ProjectItem Class

		[Serializable]
		public sealed class ProjectItem : ISerializable
		{
			public string _projectName = string.Empty;
			public bool _parse = true;
			/// <summary>
			/// Left out of XmlSerializer output; the hand-written Write emits the note instead.
			/// </summary>
			[XmlIgnore] public Note _note;

			public ProjectItem()
			{
			}

			public ProjectItem(string projectName, bool parse, Note note)
			{
				_projectName = projectName;
				_parse = parse;
				_note = note;
			}
			
			/// <summary>
			/// The name is required, while the parse flag and note are optional and fall back to
			/// true and null when absent.
			/// </summary>
			protected ProjectItem(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			{
				_projectName = info.GetString("_projectName");
				try{_parse = info.GetBoolean("_parse");}catch(Exception){}
				try{_note = (Note)info.GetValue("_note", typeof(Note));}catch(Exception){}
			}

			#region Properties

			[XmlIgnore]
			public string Project
			{
				get
				{
					return _projectName;
				}
			}

			/// <summary>
			/// The setter treats anything but an exact "Yes" as false; for example, "yes" clears
			/// the flag.
			/// </summary>
			[XmlIgnore]
			public string Parse
			{
				get
				{
					if(_parse == false)
						return "No";
					else
						return "Yes";
				}
				set
				{
					_parse = (value == "Yes") ? true : false;
				}
			}

			[XmlIgnore]
			public Note ExclusionNote
			{
				get
				{
					return _note;
				}
				set
				{
					_note = value;
				}
			}

			[XmlIgnore]
			public string ExclusionNoteUser
			{
				get
				{
					if(_note == null)
						return string.Empty;
					return _note.User;
				}
			}

			[XmlIgnore]
			public string ExclusionNoteDate
			{
				get
				{
					if(_note == null)
						return string.Empty;
					// "G" gives the general date and long time in the current culture.
					return _note.Date.ToString("G");
				}
			}

			[XmlIgnore]
			public string ExclusionNoteText
			{
				get
				{
					if(_note == null)
						return string.Empty;
					return _note.Text;
				}
			}

			#endregion

			#region ISerializable Members

		    public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		    {
			    info.AddValue("_projectName", _projectName);
			    info.AddValue("_parse", _parse);
			    info.AddValue("_note", _note, typeof(Note));
		    }

		    #endregion

			#region Reader/Writer Methods

			/// <summary>
			/// Starts on the current Project element or reads forward to one. A Project start tag
			/// supplies the project and parse attributes, and parse must hold text bool.Parse
			/// accepts, such as "True", or it throws FormatException. An empty Project element or a
			/// Project end tag is stepped over and ends the method. Note start tags build the note
			/// from the user, text and date attributes, while Note end tags are skipped. Any other
			/// element throws XmlException.
			/// </summary>
			public void Read(XmlTextReader reader)
			{
				bool flag = (reader.NodeType == XmlNodeType.Element && string.Compare(reader.Name, "Project", StringComparison.OrdinalIgnoreCase) == 0) || reader.Read();
				while(flag)
				{
					if(reader.Name.ToLower() == "project")
					{							
						if(string.Compare(reader.Name, "Project", StringComparison.OrdinalIgnoreCase) == 0)
						{
							if(reader.IsEmptyElement || reader.NodeType == XmlNodeType.EndElement)
							{
								reader.Read();
								return;
							}

							_projectName = reader.GetAttribute("project");
							_parse = bool.Parse(reader.GetAttribute("parse"));
							flag &= reader.Read();
							continue;
						}
					}
					if(reader.Name.ToLower() == "note")
					{
						if(string.Compare(reader.Name, "Note", StringComparison.OrdinalIgnoreCase) == 0)
						{
							if(reader.NodeType == XmlNodeType.EndElement)
							{
								flag &= reader.Read();
								continue;
							}

							if(reader.MoveToContent() == XmlNodeType.Element)
							{
								string user = reader.GetAttribute("user");
								string text = reader.GetAttribute("text");
								string date = reader.GetAttribute("date");
								_note = new Note(user, text, date);
							}
							flag &= reader.Read();
							continue;
						}
					}
					if(reader.NodeType == XmlNodeType.Element)
						throw new XmlException();
					flag &= reader.Read();
				}
			}

			/// <summary>
			/// Always writes a Note child, filled by Note.Write only when a note exists. parse is
			/// written as "True" or "False", which bool.Parse on Read accepts.
			/// </summary>
			public void Write(XmlTextWriter writer)
			{
				writer.WriteStartElement("Project");
					writer.WriteAttributeString("project", _projectName);
					writer.WriteAttributeString("parse", _parse.ToString());
						
					writer.WriteStartElement("Note");
					if(_note != null)
						_note.Write(writer);
					writer.WriteEndElement();

				writer.WriteEndElement();
			}
			#endregion
		}

		#endregion

		#region ProjectEnumerator Class

		/// <summary>
		/// Enumerates a snapshot taken by CopyTo when it is constructed, so Reset replays the same
		/// entries.
		/// </summary>
		public sealed class ProjectEnumerator : IEnumerator
		{
			[NonSerialized] IEnumerator iListEnumerator;
			[NonSerialized] IEnumerable iListEnumerable;

			public ProjectEnumerator(ProjectCollection mappings)
			{
				ProjectItem[] items = mappings.CopyTo();
				iListEnumerable = (items != null) ? items : new ProjectItem[0];
				iListEnumerator = iListEnumerable.GetEnumerator();
			}

			public ProjectItem Current
			{
				get
				{
					return (ProjectItem)iListEnumerator.Current;
				}
			}

			object IEnumerator.Current
			{
				get
				{
					return iListEnumerator.Current;
				}
			}

			public bool MoveNext()
			{
				return iListEnumerator.MoveNext();
			}

			bool IEnumerator.MoveNext()
			{
				return iListEnumerator.MoveNext();
			}

			public void Reset()
			{
				iListEnumerator.Reset();
			}

			void IEnumerator.Reset()
			{
				iListEnumerator.Reset();
			}
		}

		#endregion

		#region Sorter

		/// <summary>
		/// Reads the property named by SortColumn from both entries by reflection, compares the
		/// values ignoring case, and negates the result for descending order. For example, with
		/// column Project, "alpha" against "Beta" gives a negative result ascending and a positive
		/// one descending.
		/// </summary>
		[Serializable]
		private sealed class Sorter : IComparer, ISerializable
		{
			private string ColumnToSort;
			/// <summary>
			/// Only the column name is serialized; the direction and the comparer are not restored.
			/// </summary>
			[NonSerialized] private ListSortDirection mSortDirection;
			[NonSerialized] private System.Collections.CaseInsensitiveComparer objectCompare;

			public Sorter()
			{
				ColumnToSort = string.Empty;
				objectCompare = new System.Collections.CaseInsensitiveComparer();
			}

			/// <summary>
			/// Restores the column name only.
			/// </summary>
			protected Sorter(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			{
				ColumnToSort = info.GetString("ColumnToSort");
			}

			public int Compare(object x, object y)
			{
				object s1 = x;
				object s2 = y;

                Type _firstObjectType = s1.GetType();
                Type _secondObjectType = s2.GetType();

				// The binding flags allow non-public instance properties too; a name that matches
				// no property makes InvokeMember throw MissingMemberException.
				object item1 = _firstObjectType.InvokeMember(ColumnToSort, BindingFlags.Instance|BindingFlags.Public|BindingFlags.NonPublic|BindingFlags.GetProperty, null, s1, null);
				object item2 = _secondObjectType.InvokeMember(ColumnToSort, BindingFlags.Instance|BindingFlags.Public|BindingFlags.NonPublic|BindingFlags.GetProperty, null, s2, null);

				int result = objectCompare.Compare(item1, item2);
			
				if(mSortDirection == ListSortDirection.Ascending)
				{
					return result;
				}
				else if(mSortDirection == ListSortDirection.Descending)
				{
					return -result;
				}
				else
				{
					// Reached only for values outside the two defined directions, and treats the
					// pair as equal.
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
					return mSortDirection;
				}
				set
				{
					mSortDirection = value;
				}
			}

			public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			{
				info.AddValue("ColumnToSort", ColumnToSort);
			}

		}	
		#endregion

		#region NotSupportedException Class

		public sealed class NotSupportedException : System.ApplicationException
		{
			public NotSupportedException()
			{
			}
		}

		#endregion
	}
}
