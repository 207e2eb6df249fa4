/*
 * Keeps MemberMetricsItem objects in a growable array that data-bound controls can sort by column,
 * and writes them out as an XML report. Items sit at the front of _internalArray and _count marks
 * how many slots are in use. Add grows the array in steps of 100, while AddRange, Insert and
 * Remove build new arrays and then clear the old one with ResetInnerVector. Sorting goes through
 * the shared Sorter, which reads the chosen property from each item by reflection. Clear, RemoveAt
 * and the IList add, insert and remove members raise DataChanged; the typed Add, AddRange, Insert
 * and Remove do not.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;
using TalreLio.CodeItRight.CodeMetrics.Export;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.CodeMetrics
{		
	/// <summary>
	/// Serialization is custom: GetObjectData and the protected constructor store the sorter, the
	/// count and the whole backing array, including its unused trailing slots.
	/// </summary>
	[Serializable]
	public sealed class MemberMetricsCollection: IBindingList, IList, ICloneable, ISerializable
	{
		[field: NonSerialized]
		public event System.ComponentModel.ListChangedEventHandler ListChanged;
		
		#region Fields
		
		/// <summary>
		/// Size of the first array Add allocates and the step GrowVector() adds; for example, the
		/// 101st Add grows the array from 100 to 200 slots.
		/// </summary>
		private const int DefaultInnerArraySize = 100;
				
		/// <summary>
		/// Backing delegate for DataChanged, changed without locks by the event accessors.
		/// </summary>
		private DataChangedEventHandler dataChanged;
		//used as gradual growing vector
		private MemberMetricsItem[] _internalArray = null;
		//the number of items in the collection
		//this number is used as the last index in the
		//internalArray
		private int _count = 0;
		
		/// <summary>
		/// Holds the descriptor last given to ApplySort; IsSorted is true only while it is
		/// non-null. It is not serialized, so IsSorted is false after deserialization even though
		/// the sorter's column is kept.
		/// </summary>
		[NonSerialized]
		PropertyDescriptor sortProperty;
		//used for sorting
		private Sorter _columnSorter = new Sorter();
		#endregion
		
		#region Constructors
		public MemberMetricsCollection()
		{
		}
		
		/// <summary>
		/// Only Insert makes use of this capacity: Add and AddRange on an empty collection replace
		/// the array with a new one.
		/// </summary>
		public MemberMetricsCollection(int initialCapacity)
		{
			_internalArray = new MemberMetricsItem[initialCapacity];
		}
		
		/// <summary>
		/// The items are shared by reference with value; a null value adds nothing.
		/// </summary>
		public MemberMetricsCollection(MemberMetricsCollection value)
		{
			this.AddRange(value);
		}
		
		public MemberMetricsCollection(MemberMetricsItem[] value)
		{
			this.AddRange(value);
		}
		
		/// <summary>
		/// Reads back the keys GetObjectData writes. sortProperty is not restored, and the sorter's
		/// direction comes back as Ascending because Sorter does not serialize it.
		/// </summary>
		protected MemberMetricsCollection(SerializationInfo info, StreamingContext context)
		{
			this._columnSorter = (Sorter)info.GetValue("_columnSorter", typeof(Sorter));
			this._count = info.GetInt32("_count");
			this._internalArray = (MemberMetricsItem[])info.GetValue("InnerArray", typeof(MemberMetricsItem[]));
		}
		#endregion

		#region Events
		/// <summary>
		/// Compare-and-swap loop: it reads the current delegate and builds the combined one.
		/// CompareExchange installs it only if the field still holds the value that was read;
		/// otherwise it retries with the newer value, so concurrent subscribers are not lost.
		/// </summary>
		public event DataChangedEventHandler DataChanged {
			add {
				DataChangedEventHandler handler2 = dataChanged;
                DataChangedEventHandler handler3;
                do
                {
                    handler3 = handler2;
                    DataChangedEventHandler handler4 = (DataChangedEventHandler)Delegate.Combine(handler3, value);
					// CompareExchange returns the value it found, and the loop ends once that
					// equals the expected handler3.
					handler2 = System.Threading.Interlocked.CompareExchange<DataChangedEventHandler>(ref dataChanged, handler4, handler3);
                }
				while (handler2 != handler3);
			}
			remove {
				DataChangedEventHandler handler2 = dataChanged;
                DataChangedEventHandler handler3;
                do
                {
                    handler3 = handler2;
                    DataChangedEventHandler handler4 = (DataChangedEventHandler) Delegate.Remove(handler3, value);
					handler2 = System.Threading.Interlocked.CompareExchange<DataChangedEventHandler>(ref dataChanged, handler4, handler3);
                }
				while (handler2 != handler3);
			}
		}
		#endregion
		#region Event invocators
		#endregion
		
		#region Interface implementations

		#region IBindingList
		/// <summary>
		/// Inside this class the unqualified name resolves to the nested NotSupportedException, an
		/// ApplicationException, and not to System.NotSupportedException.
		/// </summary>
		void IBindingList.AddIndex(System.ComponentModel.PropertyDescriptor property)
		{
			throw new NotSupportedException();
		}
		
		/// <summary>
		/// Picking the current column again flips the direction; picking another column starts
		/// ascending. For example, Name ascending, then Name again gives descending, and then Size
		/// gives ascending. The direction argument is not read.
		/// </summary>
		void IBindingList.ApplySort(System.ComponentModel.PropertyDescriptor property, 
			System.ComponentModel.ListSortDirection direction)
		{
			this.sortProperty = property;
			if (property.Name.Equals(this._columnSorter.SortColumn))
			{
				if (this._columnSorter.Order == System.ComponentModel.ListSortDirection.Ascending)
				{
					this._columnSorter.Order = System.ComponentModel.ListSortDirection.Descending;
				}
				else
				{
					this._columnSorter.Order = System.ComponentModel.ListSortDirection.Ascending;
				}
			}
			else
			{
				this._columnSorter.SortColumn = property.Name;
				this._columnSorter.Order = System.ComponentModel.ListSortDirection.Ascending;
			}
			
			this.Sort(_columnSorter);
			// A Reset with index -1 tells bound controls to reread the whole list.
			OnListChanged(new System.ComponentModel.ListChangedEventArgs(System.ComponentModel.ListChangedType.Reset, -1));
		}
		
		protected void OnListChanged(System.ComponentModel.ListChangedEventArgs ev)
		{
			if (ListChanged != null) {
				ListChanged(this, ev);
			}
			}
		
		/// <summary>
		/// Ignores property and returns the first used slot whose item equals key by object.Equals,
		/// or -1.
		/// </summary>
		int IBindingList.Find(System.ComponentModel.PropertyDescriptor property, object key)
		{
			if(_count > 0)
			{
				for(int i=0; i < _count; i++)
				{
					if(object.Equals(_internalArray[i], key))
					{
						return i;
					}
				}
			}			
			return -1;
		}
		
		void IBindingList.RemoveIndex(System.ComponentModel.PropertyDescriptor property)
		{
			// this method is not supported
		}
		
		/// <summary>
		/// Clears the column and descriptor but leaves the items in their current order.
		/// </summary>
		void IBindingList.RemoveSort()
		{
			this._columnSorter.SortColumn = string.Empty;
			this.sortProperty = null;
			OnListChanged(new System.ComponentModel.ListChangedEventArgs(System.ComponentModel.ListChangedType.Reset, -1));
		}
		
		/// <summary>
		/// Returns null, which matches AllowNew reporting false.
		/// </summary>
		object IBindingList.AddNew()
		{
			return null;
		}

		public sealed class NotSupportedException: System.ApplicationException 
		{
			public NotSupportedException()
			{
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
		
		bool IBindingList.IsSorted 
		{
			get
			{
				return this.sortProperty != null;
			}
		}
		
		System.ComponentModel.ListSortDirection IBindingList.SortDirection
		{
			get
			{
				return this._columnSorter.Order;
			}
		}
		
		System.ComponentModel.PropertyDescriptor IBindingList.SortProperty
		{
			get
			{
				return this.sortProperty;
			}
		}
		#endregion
		
		#region ICollection
		bool ICollection.IsSynchronized 
		{
			get
			{
				return false;
			}
		}
		
		/// <summary>
		/// This is the number of items in use, not the array length.
		/// </summary>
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
		/// Copies the used items to position 0 of array; the index argument is not read.
		/// </summary>
		public void CopyTo(System.Array array, int index)
		{
			if(this._count > 0)
			{
				Array.Copy(this._internalArray, 0, array, 0, this._count);
			}
		}
		#endregion
		
		#region IEnumerable

		/// <summary>
		/// The enumerator walks a snapshot taken from CopyTo(), so changes made after it is created
		/// are not seen.
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return new MemberMetricsEnumerator(this);
		}
		#endregion
		
		#region IList
		
		bool IList.IsReadOnly 
		{
			get
			{
				return false;
			}
		}
		
		/// <summary>
		/// Reads any slot of the backing array, so an index at or past Count but within capacity
		/// gives null. The setter changes neither the count nor raises any event.
		/// </summary>
		object IList.this[int index] 
		{
			get
			{
				if(_internalArray != null)
				{
					return _internalArray[index];
				}
				return null;
			}
			set
			{
				_internalArray[index] = (MemberMetricsItem)value;
			}
		}
		
		/// <summary>
		/// Removes by value through Remove, which drops the first equal item. With duplicates, an
		/// earlier equal item goes instead of the one at index.
		/// </summary>
		public void RemoveAt(int index) 
		{
			if(this._count > 0)
			{
				MemberMetricsItem value = _internalArray[index];
				Remove(value);
				if(dataChanged != null)
					dataChanged(this, new System.EventArgs());
			}
		}
		
		void IList.Insert(int index, object value) 
		{
			Insert(index, (MemberMetricsItem)value);
			if(dataChanged != null)
					dataChanged(this, new System.EventArgs());
		}
		
		void IList.Remove(object value) 
		{
			Remove((MemberMetricsItem)value);
			if(dataChanged != null)
					dataChanged(this, new System.EventArgs());
		}
		
		bool IList.Contains(object value) 
		{
			if(this.IndexOf((MemberMetricsItem)value) >= 0)
			{
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Nulls every slot and drops the array, so the next Add allocates 100 fresh slots.
		/// </summary>
		public void Clear() 
		{
			this.ResetInnerVector();
			this._count = 0;
			if(dataChanged != null)
				dataChanged(this, new System.EventArgs());
		}
		
		int IList.IndexOf(object value) 
		{
			return this.IndexOf((MemberMetricsItem)value);
		}

		int IList.Add(object value) 
		{
			Add((MemberMetricsItem)value);
			if(dataChanged != null)
				dataChanged(this, new System.EventArgs());
			//always returns 1 instead of the index of the added object
			return 1;
		}
		
		/// <summary>
		/// Returns a copy sized exactly to Count, or null when empty; the enumerator turns that
		/// null into an empty array.
		/// </summary>
		public MemberMetricsItem[] CopyTo()
		{
            if (this._count > 0)
            {
                MemberMetricsItem[] array = new MemberMetricsItem[this._count];
                Array.Copy(this._internalArray, 0, array, 0, this._count);
                return array;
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
		
		#region ICloneable
		/// <summary>
		/// A shallow clone: items are shared. When sortProperty is null, the clone's sorter column
		/// stays empty and only the direction is carried over.
		/// </summary>
		public object Clone()
		{
			//clone the current collection
			MemberMetricsCollection cloned = new MemberMetricsCollection();
			//retain the sorter settings for the cloned vector
			cloned.SetSorterSettings(this.sortProperty, this._columnSorter.Order);
			//add the elements to the cloned vector		
			cloned.AddRange(this);
			
			return cloned;
		}
		#endregion
		
		#region ISerializable
		/// <summary>
		/// Writes the full backing array with its trailing null slots; the array is null if nothing
		/// was ever added.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("_columnSorter", this._columnSorter, typeof(Sorter));
			info.AddValue("_count", this._count);
			info.AddValue("InnerArray", this._internalArray, typeof(MemberMetricsItem[]));
		}
		#endregion
		
		#endregion
		
		#region Properties
		
		public MemberMetricsItem this[int index]
		{
			get
			{
				if(_internalArray != null)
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
		
		#endregion
		
		#region Public methods
		/// <summary>
		/// With no items it always allocates a new 100-slot array, discarding any existing one. It
		/// grows only when every slot is full.
		/// </summary>
		public void Add(MemberMetricsItem value)
		{
			if(this._count == 0)
			{
				this._internalArray = new MemberMetricsItem[DefaultInnerArraySize];
			}
			else
			{
				if(this._count == _internalArray.Length)
				{
					this.GrowVector();
				}
			}
			this._internalArray[this._count] = value;
			this._count++;
		}
		
		/// <summary>
		/// Copies the first Count items straight from the other collection's live array. Growth is
		/// exact: 3 items in 100 slots plus 5 fits without growing, while 100 in 100 plus 5 gives
		/// 105 slots. A later Add on the full array then grows by 100.
		/// </summary>
		public void AddRange(MemberMetricsCollection items)
		{
			if(items != null)
			{
				
				int itemsCount = items.Count;
				if(itemsCount == 0)
				{
					return;
				}
				
				MemberMetricsItem[] itemsArray = items.GetInnerArray();
                if (itemsArray == null)
                   return;
				
				// GrowVector(int) runs even when an array already exists, so an empty collection
				// ends up with exactly itemsCount slots.
				if(this._count == 0)
				{
					this.GrowVector(itemsCount);
				}
				else	
				{
					if(this._internalArray.Length < (this._count + itemsCount))
					{
						this.GrowVector(this._count + itemsCount);
					}
				}
				
				Array.Copy(itemsArray, 0, this._internalArray, this._count, itemsCount);
				this._count += itemsCount;
			}
		}
		
		public void AddRange(MemberMetricsItem[] items)
		{
			if(items != null)
			{
				
				int itemsCount = items.Length;
				if(itemsCount == 0)
				{
					return;
				}

                MemberMetricsItem[] itemsArray = items;
                if (itemsArray == null)
                    return;
				
				if(this._count == 0)
				{
					this.GrowVector(itemsCount);
				}
				else	
				{
					if(this._internalArray.Length < (this._count + itemsCount))
					{
						this.GrowVector(this._count + itemsCount);
					}
				}
				
				Array.Copy(itemsArray, 0, this._internalArray, this._count, itemsCount);
				this._count += itemsCount;
			}
		}
		
		/// <summary>
		/// Builds a new array of the same length if a free slot exists, otherwise one slot longer.
		/// For example, with 3 items in 3 slots, inserting at 1 gives 4 slots: old items 1 and 2
		/// move to 2 and 3, item 0 stays, and slot 1 takes value. A negative index does nothing.
		/// </summary>
		public void Insert(int index, MemberMetricsItem value)
		{
			if(index >= 0)
			{
				int size = (_internalArray != null) ? _internalArray.Length : 0;
				MemberMetricsItem[] newArray = new MemberMetricsItem[((size > _count) ? size : size + 1)];
				//copy after the index
				if(index <= (_count - 1))
				{
					Array.Copy(_internalArray, index, newArray, (index + 1), (_count - index));
				}
				//copy before the index
				if(index > 0)
				{
					Array.Copy(_internalArray, 0, newArray, 0, index);
				}
				//the value will be the one at index position
				newArray[index] = value;
				//clear the old array
				ResetInnerVector();
				//new finishing touches
				_internalArray = newArray;
				_count++;
			}
		}
		
		/// <summary>
		/// Searches the whole backing array, unused null slots included, so IndexOf(null) can
		/// return a position at or past Count. Remove's range check rejects such positions.
		/// </summary>
		public int IndexOf(MemberMetricsItem rule)
		{
			if(this._internalArray == null)
			{
				return -1;
			}
			return Array.IndexOf(this._internalArray, rule);
		}
		
		/// <summary>
		/// The first equal item is removed and later items shift left by one within an array of the
		/// same length.
		/// </summary>
		public void Remove(MemberMetricsItem rule)
		{
			//get the rule's index
			int index = this.IndexOf(rule);
			//if index is out of range (negative or greater than count-1)
			//exit
			if(index < 0 || index >= this._count)
			{
				return;
			}
			//declare a new array the size of the old array
			int size = this._internalArray.Length;
			MemberMetricsItem[] newArray = new MemberMetricsItem[size];
			//copy elements up to the index
			if(index > 0)
			{
				Array.Copy(this._internalArray, 0, newArray, 0, index);
			}
			//copy the elements after the index
			//the length of the new array is the current size of the array 
			//minus the index of the item (that will be removed)
			// minus 1 (also the item at the index should not be counted
			if(index < this._count-1)
			{
				// Copies every slot after index, trailing nulls included. For example, with 100
				// slots and index 2, slots 3 to 99 become 2 to 98 and the last slot stays null.
				Array.Copy(this._internalArray, (index+1), newArray, index, (size - index - 1));
			}
			//clear the inner array
			this.ResetInnerVector();
			//new finishing touches
			this._internalArray = newArray;
			this._count--;
		}
		
		/// <summary>
		/// Uses the shared sorter's current column and direction over the used items only.
		/// </summary>
		public void Sort()
		{
			Array.Sort(this._internalArray, 0, this._count, this._columnSorter);
		}
		
		/// <summary>
		/// Returns early before any item has been added, when no array exists yet.
		/// </summary>
		public void Sort(IComparer sorter)
		{
			if(this._internalArray == null)
			{
				return;
			}
			Array.Sort(this._internalArray, 0, this._count, sorter);
		}
				
		public void ExportToXml(string fileName)
		{
            // The default stylesheet is the Xsl folder under the installed application path.
            string xslPath = Path.Combine(Path.Combine(FileUtilityService.InstalledAppPath, "Xsl"), "CodeItRightMetricsReport.xsl");
			ExportToXml(fileName, xslPath);
		}
		
		public void ExportToXml(string fileName, string xslFileName)
		{
            // The report root carries the open solution's name, or an empty string when no
            // solution is open.
            IProjectService projectService = (IProjectService) ServiceManager.Services.GetService(typeof (IProjectService));
            string solutionName = projectService.CurrentOpenSolution != null
                                      ? projectService.CurrentOpenSolution.Name
                                      : string.Empty;

		    var root = new MemberMetricsReportWrapper(solutionName, this);
			// The empty default namespace, together with the empty prefix mapping in
			// WriteMetricsReport, keeps namespace declarations off the root.
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(MemberMetricsReportWrapper), string.Empty);
			WriteMetricsReport(fileName, xslFileName, xmlSerializer, root);
		}
		#endregion
		
		#region Private methods
		/// <summary>
		/// The column is taken from the descriptor's name only when it is non-null; the direction
		/// is always set.
		/// </summary>
		private void SetSorterSettings(PropertyDescriptor sortProperty, System.ComponentModel.ListSortDirection sortOrder)
		{
			this.sortProperty = sortProperty;
			if(sortProperty != null)
			{
				this._columnSorter.SortColumn = sortProperty.Name;
			}
			this._columnSorter.Order = sortOrder;
		}
		
		/// <summary>
		/// Returns the live array, not a copy, or null when empty, so callers must read only the
		/// first Count slots.
		/// </summary>
		private MemberMetricsItem[] GetInnerArray()
		{
            if (this._count != 0)
                return this._internalArray;

		    return null;
		}

		/// <summary>
		/// Needs a non-null array; Add calls it only when the array is full. It copies the whole
		/// array into one 100 slots longer.
		/// </summary>
		private void GrowVector()
		{
			//declare a new array thats bigger than the old one
			MemberMetricsItem[] newArray = new MemberMetricsItem[(_internalArray.Length + DefaultInnerArraySize)];
			Array.Copy(_internalArray, 0, newArray, 0, _internalArray.Length);
			//clear the old array
			ResetInnerVector();
			this._internalArray = newArray;
		}
		
		/// <summary>
		/// Allocates exactly size slots and copies the first _count items, so size must be at least
		/// _count. When no array exists yet, a temporary one gives the zero-item copy a source.
		/// </summary>
		private void GrowVector(int size)
		{
			MemberMetricsItem[] newArray = new MemberMetricsItem[size];
			if(_internalArray == null)
			{
				_internalArray = new MemberMetricsItem[size];
			}
			Array.Copy(this._internalArray, 0, newArray, 0, this._count);
			ResetInnerVector();
			this._internalArray = newArray;
		}
		
		/// <summary>
		/// Nulls each slot before dropping the array. Every caller has already copied what it needs
		/// into its new array, since this clears the old one.
		/// </summary>
		private void ResetInnerVector()
		{
			if(this._internalArray != null)
			{
				int size = this._internalArray.Length;
				if(size > 0)
				{
					for(int i=0; i < size; i++)
					{
						this._internalArray[i] = null;
					}
				}
				this._internalArray = null;
			}
		}
		
		/// <summary>
		/// Truncating with SetLength removes bytes left over from a longer earlier report. After
		/// writing, the file is loaded into an XmlDocument and saved over itself; with XmlResolver
		/// null, no external resources are fetched while loading.
		/// </summary>
		private static void WriteMetricsReport(string fileName, string xslFileName, XmlSerializer serializer, object value)
		{		
			XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
			ns.Add(string.Empty, string.Empty);		
			FileStream fs = File.Open(fileName, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Write);
			try{
				fs.SetLength(0);			
				using (StreamWriter strm = new StreamWriter(fs))			
				{				
					XmlTextWriter writer = new XmlTextWriter(strm);
					if(xslFileName != null)
					{
						xslFileName = xslFileName.Replace("\\","/");
						if(xslFileName.Length > 0)
						{
							// A non-empty name must be at least 8 characters here, because
							// Substring(0, 8) throws on shorter strings.
							if (xslFileName.Substring(0, 8) != "file:///")
							{
								xslFileName = String.Concat("file:///", xslFileName);
							}
						}
						// A null name writes no stylesheet instruction; an empty one still writes
						// it with an empty href.
						writer.WriteProcessingInstruction("xml-stylesheet", String.Concat("type=\"text/xsl\" href=\"", xslFileName, "\"")); 
					}
					serializer.Serialize(writer, value, ns);
					writer.Close();
				}
			}
			finally
			{
				fs.Close();
			}
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(fileName);
			doc.Save(fileName);
        }
		#endregion
		
		#region Private classes
		/// <summary>
		/// Advance, CurrentItem and RewindEnumerator are typed counterparts of MoveNext, Current
		/// and Reset over the same snapshot.
		/// </summary>
		internal sealed class MemberMetricsEnumerator : IEnumerator
		{
			[NonSerialized]
			private IEnumerator innerEnumerator;
			[NonSerialized]
			private IEnumerable items;

			public MemberMetricsEnumerator(MemberMetricsCollection collection)
			{
				this.items = collection;
				this.innerEnumerator = (collection.CopyTo() ?? new MemberMetricsItem[0]).GetEnumerator();
			}

			public MemberMetricsItem CurrentItem()
			{
				return (MemberMetricsItem)this.innerEnumerator.Current;
			}

			object IEnumerator.Current
			{
				get
				{
					return this.innerEnumerator.Current;
				}
			}

			public bool Advance()
			{
				return this.innerEnumerator.MoveNext();
			}

			bool IEnumerator.MoveNext()
			{
				return this.innerEnumerator.MoveNext();
			}

			public void RewindEnumerator()
			{
				this.innerEnumerator.Reset();
			}

			void IEnumerator.Reset()
			{
				this.innerEnumerator.Reset();
			}
		}

		/// <summary>
		/// Only the column name is serialized. After deserialization the comparer is recreated and
		/// the direction falls back to Ascending.
		/// </summary>
		[Serializable]
		private sealed class Sorter: IComparer, ISerializable
		{
			
			#region Serialize fields
			private string ColumnToSort;
			#endregion
			
			#region Non serialize fields
			[NonSerialized]
			private ListSortDirection SortOrder;
			
			[NonSerialized]
			private CaseInsensitiveComparer ObjectCompare;
			#endregion
		 
			#region Constructors
			public Sorter()
			{
				this.ColumnToSort = string.Empty;
				this.ObjectCompare = new CaseInsensitiveComparer();
			}
		 
			protected Sorter(SerializationInfo info, StreamingContext context)
			{
				this.ColumnToSort = info.GetString("ColumnToSort");
				this.ObjectCompare = new CaseInsensitiveComparer();
			}
			#endregion
			
			#region Interface implementations
			#region IComparer
			/// <summary>
			/// Reads the property named by ColumnToSort, public or non-public, from each item by
			/// reflection. The two values are compared with CaseInsensitiveComparer, which compares
			/// strings ignoring case, and the result is negated for Descending. For example, "abc"
			/// against "ABD" is negative ascending and positive descending.
			/// </summary>
			public int Compare(object x, object y)
			{
				MemberMetricsItem Object1 = (MemberMetricsItem)x;
				MemberMetricsItem Object2 = (MemberMetricsItem)y;

			    var type1 = Object1.GetType();
			    var type2 = Object2.GetType();

			    object val1 = type1.InvokeMember(ColumnToSort,
			                                                   BindingFlags.GetProperty
			                                                   | BindingFlags.Instance
			                                                   | BindingFlags.Public
			                                                   | BindingFlags.NonPublic, null, Object1,
			                                                   null);
			    object val2 = type2.InvokeMember(ColumnToSort,
			                                                   BindingFlags.GetProperty
			                                                   | BindingFlags.Instance
			                                                   | BindingFlags.Public
			                                                   | BindingFlags.NonPublic, null, Object2,
			                                                   null);

			    int returnValue = this.ObjectCompare.Compare(val1, val2);

                if (SortOrder == System.ComponentModel.ListSortDirection.Ascending)
                {
                    return returnValue;
                }
                if (this.SortOrder == System.ComponentModel.ListSortDirection.Descending)
                {
                    return -returnValue;
                }
                // Any other direction value makes every pair compare as equal.
                return 0;
            }
			#endregion
			#region ISerializable
			public void GetObjectData(SerializationInfo info, StreamingContext context)
			{
				info.AddValue("ColumnToSort", ColumnToSort);
			}
			#endregion
			#endregion
			
			#region Properties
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
			
			public System.ComponentModel.ListSortDirection Order
			{
				get
				{
					return SortOrder;
				}
				set
				{
					SortOrder = value;
				}		
			}
			#endregion
		}
		#endregion
		#region Event managment
		public delegate void DataChangedEventHandler(object sender, EventArgs e);
		
		#endregion
	}	
}
