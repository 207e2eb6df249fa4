#region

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

#endregion

namespace TalreLio.CodeItRight.CodeMetrics
{
	/// <summary>
	/// Represents a collection of <see cref="TypeMetricsItem"/>.
	/// </summary>
	[Serializable()]
	public sealed class TypeMetricsCollection : IBindingList, IList, ICollection,
		IEnumerable, ICloneable, ISerializable
	{
		#region Constants

		/// <summary>
		/// Both the first allocation and each growth step in EnlargeInternalArray() use this number
		/// of slots. Example: 100 items fill the first chunk, and the 101st item grows the array to
		/// 200.
		/// </summary>
		private const int InitialChunkSize = 100;

		#endregion

		#region Fields

		/// <summary>
		/// Only the first _count slots hold items, and the slots from _count to Length are null or
		/// unused. The array is null before the first add and after Clear.
		/// </summary>
		private TypeMetricsItem[] _internalArray;
		private int _count;
		[NonSerialized]
		private PropertyDescriptor _sortProperty;
		/// <summary>
		/// The sorter lives for the whole life of the collection, so ApplySort can tell a repeated
		/// column from a new one.
		/// </summary>
		private Sorter _columnSorter = new Sorter();

		#endregion

		#region Delegates

		/// <summary>
		/// Represents the method that will handle the <see cref="DataChanged"/> event of a 
		/// TypeMetricsCollection object.
		/// </summary>
		public delegate void DataChangedEventHandler(object sender, EventArgs e);

		#endregion

		#region Embedded Types

		/// <summary>
		/// Represents the exception that is thrown when the requested operation is not 
		/// applicable.
		/// </summary>
		public sealed class NotSupportedException : ApplicationException
		{
			/// <summary>
			/// Creates a new instance of the <see cref="NotSupportedException"/> class.
			/// </summary>
			public NotSupportedException() { }
		}

		/// <summary>
		/// Represents the class that is used to sort the collection.
		/// </summary>
		[Serializable]
		private sealed class Sorter : IComparer, ISerializable
		{
			#region Fields

			private string ColumnToSort;
			[NonSerialized]
			private ListSortDirection _order;
			[NonSerialized]
			private CaseInsensitiveComparer _caseInsensitiveComparer;

			#endregion

			#region Construction

			/// <summary>
			/// Creates a new instance of the <see cref="Sorter"/> class.
			/// </summary>
			public Sorter()
			{
				/*
				 * Default constructor.
				 */

				// At this point, I know nothing about the column that is 
				// to be sorted or the direction of the sort.
				ColumnToSort = string.Empty;

				// The comparison object that does case-insensitive comparisons.
				_caseInsensitiveComparer = new CaseInsensitiveComparer();
			}

			/// <summary>
			/// Initialize an instance of the <see cref="Sorter"/> class from a byte stream.
			/// </summary>
			/// <param name="info">The data necessary to serialize or deserialize an object.</param>
			/// <param name="context">Describes the source and destination of a given 
			/// serialized stream, and provides an additional caller-defined context.</param>
			protected Sorter(SerializationInfo info, StreamingContext context)
			{
				// Only the column name is read from the stream. The direction returns to its
				// default, and the comparer is rebuilt because it is never stored.
				ColumnToSort = info.GetString("ColumnToSort");
				_caseInsensitiveComparer = new CaseInsensitiveComparer();
			}

			#endregion

			#region IComparer Members

			/// <summary>
			/// Both arguments must be TypeMetricsItem, or the cast throws. ColumnToSort must name
			/// an instance property (public or not) on the runtime type of each item, because
			/// InvokeMember throws when the property is missing.
			/// </summary>
			public int Compare(object x, object y)
			{
				// Cast the objects to be compared to TypeMetricsItem objects.
				var typeMetricsItemX = (TypeMetricsItem) x;
				var typeMetricsItemY = (TypeMetricsItem) y;

				// Get their types via reflection.
				Type typeMetricsItemXType = typeMetricsItemX.GetType();
				Type typeMetricsItemYType = typeMetricsItemY.GetType();

				// Get the value of the property to compare by reflection from both objects.
				object propertyValueX = typeMetricsItemXType.InvokeMember(ColumnToSort, BindingFlags.GetProperty | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, typeMetricsItemX, null);
				object propertyValueY = typeMetricsItemYType.InvokeMember(ColumnToSort, BindingFlags.GetProperty | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, typeMetricsItemY, null);

				// Compare them (case-insensitively).
				int compareResult = _caseInsensitiveComparer.Compare(propertyValueX, propertyValueY);

				// Return desired value based on sorting direction.
				if (_order == ListSortDirection.Ascending)
					return compareResult;
				// Ascending returns the comparer result unchanged, and Descending returns it
				// negated.
				if (_order == ListSortDirection.Descending)
					return -compareResult;
				// Any other direction value treats every pair as equal, which leaves the order to
				// Array.Sort.
				return 0;
			}

			#endregion

			#region Properties

			/// <summary>
			/// Gets or sets the column to sort.
			/// </summary>
			/// <value>The name of the column to sort by.</value>
			public string SortColumn
			{
				get { return ColumnToSort; }
				set { ColumnToSort = value; }
			}

			/// <summary>
			/// Gets or sets the sorting direction.
			/// </summary>
			/// <value>The sorting direction.</value>
			public ListSortDirection Order
			{
				get { return _order; }
				set { _order = value; }
			}

			#endregion

			#region ISerializable Members

			public void GetObjectData(SerializationInfo info, StreamingContext context)
			{
				// Only the column name is written, and the Order property is not written. A round
				// trip through serialization therefore keeps the sorted column but not its
				// direction.
				info.AddValue("ColumnToSort", ColumnToSort);
			}

			#endregion
		}

		#endregion

		#region Events

		/// <summary>
		/// Occurs when the value of an <see cref="TypeMetricsItem"/> 
		/// object is changed.
		/// </summary>
		public event DataChangedEventHandler DataChanged;

		#endregion

		#region IBindingList Members

		/// <summary>
		/// Adds a <see cref="PropertyDescriptor"/> to the indexes used for searches.
		/// </summary>
		/// <param name="property">The <see cref="PropertyDescriptor"/> to be added to the indexes used for searches.</param>
		/// <remarks>This method is not supported.</remarks>
		void IBindingList.AddIndex(PropertyDescriptor property)
		{
			// Not implemented.
			throw new NotSupportedException();
		}

		/// <summary>
		/// Sorts the list based on a <see cref="PropertyDescriptor"/> and a <see cref="ListSortDirection"/>.
		/// </summary>
		/// <param name="property">The <see cref="PropertyDescriptor"/> to sort on.</param>
		/// <param name="direction">A <see cref="ListSortDirection"/> indicating 
		/// the direction of the sort.</param>
		void IBindingList.ApplySort(PropertyDescriptor property, 
			ListSortDirection direction)
		{
			// Remember the property being sorted by.
			_sortProperty = property;

			// Check whether the same column is sorted again.
			if (property.Name == _columnSorter.SortColumn)
			{
				// Same column selected as before, reverse sorting order.
				if (_columnSorter.Order == ListSortDirection.Ascending)
					_columnSorter.Order = ListSortDirection.Descending;
				else
					_columnSorter.Order = ListSortDirection.Ascending;
			}
			else
			{
				// New column selected.
				_columnSorter.SortColumn = property.Name;
				// A newly chosen column always starts ascending. The direction argument passed in
				// is ignored, because the direction only toggles on repeated requests for the same
				// column.
				_columnSorter.Order = ListSortDirection.Ascending;
			}

			// Sort
			Sort(_columnSorter);

			// Raise list change event.
			OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
		}

		/// <summary>
		/// Raises the <see cref="IBindingList.ListChanged"/> event.
		/// </summary>
		/// <param name="ev"></param>
		protected void OnListChanged(ListChangedEventArgs ev)
		{
			if (ListChanged != null)
				ListChanged(this, ev);
		}

		/// <summary>
		/// Gets the index of the row that has the given <see cref="PropertyDescriptor"/>.
		/// </summary>
		/// <param name="property">The <see cref="PropertyDescriptor"/> to search on.</param>
		/// <param name="key">The value of the property parameter to search for.</param>
		/// <returns>The index of the row that has the given <see cref="PropertyDescriptor"/>.</returns>
		int IBindingList.Find(PropertyDescriptor property, object key)
		{
			if (_count > 0)
			{
				for (int index = 0; index < _count; index++)
				{
					// Each item is compared with the key itself. The property argument is never
					// used.
					if (_internalArray[index].Equals(key))
						return index;
				}
			}
			return -1;
		}

		/// <summary>
		/// Removes the <see cref="PropertyDescriptor"/> from the indexes used for searching.
		/// </summary>
		/// <param name="property">The <see cref="PropertyDescriptor"/> to remove from the indexes used for searching.</param>
		/// <remarks>This method is not supported.</remarks>
		void IBindingList.RemoveIndex(PropertyDescriptor property)
		{
		}

		/// <summary>
		/// Removes any sort applied using <see cref="IBindingList.ApplySort"/>.
		/// </summary>
		void IBindingList.RemoveSort()
		{
			// Remove sorting functionality
			_columnSorter.SortColumn = string.Empty;
			// Clearing _sortProperty makes IsSorted false. The items keep their current sorted
			// order, and only the sorter state is reset.
			_sortProperty = null;
			OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
		}

		/// <summary>
		/// Adds a new item to the list.
		/// </summary>
		/// <returns>An <see cref="object"/> that represents the new item that was added.</returns>
		/// <remarks>This method is not supported.</remarks>
		object IBindingList.AddNew()
		{
			// This collection doesn't support being edited.
			return null;
		}

		/// <summary>
		/// Gets whether you can update items in the list.
		/// </summary>
		/// <value><b>true</b> if you can update the items in the list; otherwise, <b>false</b>.</value>
		bool IBindingList.AllowEdit
		{
			get
			{
				 return true; 
			}
		}

		/// <summary>
		///  Gets whether you can add items to the list using <see cref="IBindingList.AddNew"/>.
		/// </summary>
		/// <value><b>true</b> if you can add items to the list using <see cref="IBindingList.AddNew"/>; otherwise, <b>false</b>.</value>
		/// <remarks>This property is not supported.</remarks>
		bool IBindingList.AllowNew
		{
			get
			{
				 return false; 
			}
		}

		/// <summary>
		///  Gets whether you can remove items from the list, using
		///  <see cref="IList.Remove"/> or <see cref="IList.RemoveAt"/>.
		/// </summary>
		/// <value><b>true</b> if you can remove items from the list; otherwise, <b>false</b>.</value>
		bool IBindingList.AllowRemove
		{
			get 
			{
				 return false; 
			}
		}

		/// <summary>
		/// Gets whether a <see cref="IBindingList.ListChanged"/> event is raised when the list changes
		/// or an item in the list changes.
		/// </summary>
		/// <value><b>true</b> if a <see cref="IBindingList.ListChanged"/> event is raised when the list changes or 
		/// when an item changes; otherwise, <b>false</b>.</value>
		bool IBindingList.SupportsChangeNotification
		{
			get 
			{
				 return true; 
			}
		}

		/// <summary>
		/// Gets whether the list supports searching using the 
		/// <see cref="IBindingList.Find"/> method.
		/// </summary>
		/// <value><b>true</b> if the list supports the 
		/// <see cref="IBindingList.Find"/> method; otherwise, <b>false</b>.</value>
		bool IBindingList.SupportsSearching
		{
			get 
			{
				return false; 
			}
		}

		/// <summary>
		/// Gets whether the list supports sorting.
		/// </summary>
		/// <value><b>true</b> if the list supports sorting; otherwise, <b>false</b>.</value>
		bool IBindingList.SupportsSorting
		{
			get 
			{
				return true; 
			}
		}

		/// <summary>
		/// Gets whether the items in the list are sorted.
		/// </summary>
		/// <value><b>true</b> if a sort property is set; otherwise, <b>false</b>.</value>
		bool IBindingList.IsSorted
		{
			get 
			{
				// IsSorted is true only while a sort property is set by ApplySort or carried over
				// by Clone, and RemoveSort clears it.
				return (!(_sortProperty == null));
			}
		}

		/// <summary>
		/// Gets the direction of the sort.
		/// </summary>
		/// <value>One of the <see cref="ListSortDirection"/> values indicating the direction of the sort.</value>
		ListSortDirection IBindingList.SortDirection
		{
			get 
			{
				return _columnSorter.Order;
			}
		}

		/// <summary>
		/// Gets the <see cref="PropertyDescriptor"/> that is being used for sorting.
		/// </summary>
		/// <value>The <see cref="PropertyDescriptor"/> that is being used for sorting.</value>
		PropertyDescriptor IBindingList.SortProperty
		{
			get 
			{
				return _sortProperty;
			}
		}

		/// <summary>
		/// Occurs when the list changes, or when an item in the list changes.
		/// </summary>
		[field: NonSerialized]
		public event ListChangedEventHandler ListChanged;

		#endregion

		#region IList Members

		/// <summary>
		/// Gets a value indicating whether the <see cref="IList"/> is read-only.
		/// </summary>
		/// <value>true if the <see cref="IList"/> is read-only; otherwise, false.</value>
		bool IList.IsReadOnly
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the <see cref="IList"/> has a fixed size.
		/// </summary>
		/// <value>Always <b>false</b>.</value>
		bool IList.IsFixedSize
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="TypeMetricsItem"/> at the specified index. In C#, this property 
		/// is the indexer for the <see cref="TypeMetricsCollection"/> class.
		/// </summary>
		/// <param name="index">The zero-based index of the <see cref="TypeMetricsItem"/> to retrieve.</param>
		/// <value>
		/// The <see cref="TypeMetricsItem"/> at the specified index of the collection.
		/// </value>
		/// <exception cref="ArgumentOutOfRangeException">
		/// If <em>index</em> is greater than or equal to <see cref="TypeMetricsCollection.Count"/> of the collection.
		/// </exception>
		object IList.this[int index]
		{
			get
			{
				// Before the first add the backing array is null, and every index returns null
				// instead of throwing.
				if (_internalArray != null)
					return _internalArray[index];
				return null;
			}

			set
			{
				_internalArray[index] = (TypeMetricsItem)value;
			}
		}

		/// <summary>
		/// Removes the <see cref="IList"/> item at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the item to remove.</param>
		public void RemoveAt(int index)
		{
			// Remove rule at a specific position
			if (_count > 0)
			{
				// Get the rule at the specified index.
				var rule = _internalArray[index];

				// Remove it.
				Remove(rule);

				// Fire
				if (DataChanged != null)
					DataChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Inserts an item to the <see cref="IList"/> at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which value should be inserted.</param>
		/// <param name="value">The <see cref="TypeMetricsItem"/> to insert into the collection.</param>
		void IList.Insert(int index, object value)
		{
			// Insert a rule at a specific position
			Insert(index, (TypeMetricsItem)value);

			// Fire
			if (DataChanged != null)
				DataChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Removes the first occurrence of a specific object from the TypeMetricsCollection.
		/// </summary>
		/// <param name="item">The <see cref="TypeMetricsItem"/> to remove from the TypeMetricsCollection.</param>
		/// <exception cref="ArgumentException">
		/// The .NET framework recommends that you remove only one occurrence of an object 
		/// that appears more than once in the collection. Therefore,
		/// if more than one occurrence of value is present in the collection, 
		/// no exception is raised.
		/// </exception>
		void IList.Remove(object item)
		{
			// Remove a rule
			Remove((TypeMetricsItem)item);

			// Fire
			if (DataChanged != null)
				DataChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Determines whether the <see cref="IList"/> contains a specific value.
		/// </summary>
		/// <param name="item">The <see cref="TypeMetricsItem"/> to locate in the <see cref="TypeMetricsCollection"/>.</param>
		/// <returns><b>true</b> if the <see cref="TypeMetricsItem"/> is found in the <see cref="TypeMetricsCollection"/>; otherwise, <b>false</b>.</returns>
		bool IList.Contains(object item)
		{
			// The cast throws for any object that is not a TypeMetricsItem.
			if (IndexOf((TypeMetricsItem) item) >= 0)
				return true;
			return false;
		}

		/// <summary>
		/// Removes all items from the <see cref="TypeMetricsCollection"/>.
		/// </summary>
		public void Clear()
		{
			// Clear collection
			FreeItemsArray();
			// FreeItemsArray nulls the array, so the next Add starts again with a new chunk.
			_count = 0;

			// Fire
			if (DataChanged != null)
				DataChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Determines the index of a specific item in the <see cref="TypeMetricsCollection"/>.
		/// </summary>
		/// <param name="item">The <see cref="TypeMetricsItem"/> to locate in the <see cref="TypeMetricsCollection"/>.</param>
		/// <returns>The index of value if found in the list; otherwise, -1.</returns>
		int IList.IndexOf(object item)
		{
			return IndexOf((TypeMetricsItem) item);
		}

		/// <summary>
		/// Adds an item to the <see cref="TypeMetricsCollection"/>.
		/// </summary>
		/// <param name="value">The <see cref="TypeMetricsItem"/> to add to the <see cref="TypeMetricsCollection"/>.</param>
		/// <returns>The position into which the new rule was inserted.</returns>
		int IList.Add(object value)
		{
			// Add a new rule
			Add((TypeMetricsItem)value);

			// Fire
			if (DataChanged != null)
				DataChanged(this, EventArgs.Empty);

			// Add always appends at the end, so the new item sits at _count - 1.
			return _count - 1;
		}

		#endregion

		#region ICollection Members

		/// <summary>
		/// Gets a value indicating whether access to the TypeMetricsCollection is 
		/// synchronized (thread safe).
		/// </summary>
		/// <value>true if access to the ICollection is synchronized (thread safe); otherwise, false.</value>
		bool ICollection.IsSynchronized
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets the number of <see cref="TypeMetricsItem"/> elements contained in the 
		/// <see cref="TypeMetricsCollection"/>.
		/// </summary>
		public int Count
		{
			get
			{
				return _count;
			}
		}

		/// <summary>
		/// Copies the entire <see cref="TypeMetricsCollection"/> to a one-dimensional array. The array must 
		/// have zero-based indexing.
		/// </summary>
		/// <param name="array">The one-dimensional array that is the destination of the elements copied 
		/// from the <see cref="TypeMetricsCollection"/>.</param>
		/// <param name="index">The index in array where copying begins.</param>
		/// <exception cref="ArgumentException">
		/// <em>array</em> is not a one-dimensional array.
		/// <para>-or-</para>
		/// The number of elements in the source TypeMetricsCollection is greater than the available 
		/// space from <em>index</em> to the end of the destination <em>array</em>.
		/// </exception>
		/// <exception cref="ArgumentNullException"><em>array</em> is null.</exception>
		/// <exception cref="ArgumentOutOfRangeException"></exception>
		public void CopyTo(Array array, int index)
		{
			// Copy to array.
			if (_count > 0)
				Array.Copy(_internalArray, 0, array, index, _count);
		}

		/// <summary>
		/// Gets an object that can be used to synchronize access to the <see cref="TypeMetricsCollection"/>.
		/// </summary>
		/// <value>An object that can be used to synchronize access to the ICollection.</value>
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
		/// Returns an enumerator that iterates through the <see cref="TypeMetricsCollection"/>.
		/// </summary>
		/// <returns>An <see cref="IEnumerator"/> for the entire <see cref="TypeMetricsCollection"/>.</returns>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return new TypeMetricsEnumerator(this);
		}

		#endregion

		#region Enumerator

		/// <summary>
		/// Represents an enumerator that iterates through a <see cref="TypeMetricsCollection"/>.
		/// </summary>
		/// <remarks>Instead of using this class you can use <c>foreach</c> 
		/// (C#, Visual C++) or <c>For Each</c> (Visual Basic.NET) instead of 
		/// using this class directly.</remarks>
		internal sealed class TypeMetricsEnumerator : IEnumerator
		{
			#region Fields

			[NonSerialized]
			private IEnumerator _innerIEnumerator;
			[NonSerialized]
			private IEnumerable _innerIEnumerable;

			#endregion

			#region Construction

			/// <summary>
			/// Initializes a new instance of the <see cref="TypeMetricsEnumerator"/> class.
			/// </summary>
			/// <param name="rules">The collection to enumerate.</param>
			public TypeMetricsEnumerator(TypeMetricsCollection rules)
			{
				// The enumerator walks a snapshot copy of the items. Changes made to the
				// collection afterwards are not seen and do not invalidate it. CopyTo() returns
				// null when the collection is empty, so an empty array is used instead.
				_innerIEnumerable = rules.CopyTo() ?? new TypeMetricsItem[0];
				_innerIEnumerator = _innerIEnumerable.GetEnumerator();
			}

			#endregion

			#region Properties

			/// <summary>
			/// Gets the current <see cref="TypeMetricsItem"/> item in the <see cref="TypeMetricsCollection"/>.
			/// </summary>
			/// <value>The current resource in the TypeMetricsCollection.</value>
			public TypeMetricsItem CurrentItem
			{
				get
				{
					return (TypeMetricsItem)_innerIEnumerator.Current;
				}
			}

			#endregion

			#region Methods

			/// <summary>
			/// Advances the enumerator to the next element of the <see cref="TypeMetricsCollection"/>.
			/// </summary>
			/// <returns><b>true</b> if the enumerator was successfully advanced to the next element; 
			/// <b>false</b> if the enumerator has passed the end of the collection.</returns>
			public bool Advance()
			{
				return _innerIEnumerator.MoveNext();
			}

			/// <summary>
			/// Sets the enumerator to its initial position, which is before the 
			/// first element in the collection.
			/// </summary>
			public void ResetEnumerator()
			{
				_innerIEnumerator.Reset();
			}

			#endregion

			#region IEnumerator Members

			/// <summary>
			/// Sets the enumerator to its initial position, which is before the 
			/// first element in the collection.
			/// </summary>
			void IEnumerator.Reset()
			{
				_innerIEnumerator.Reset();
			}

			/// <summary>
			/// Advances the enumerator to the next element of the <see cref="TypeMetricsCollection"/>.
			/// </summary>
			/// <returns><b>true</b> if the enumerator was successfully advanced to the next element; 
			/// <b>false</b> if the enumerator has passed the end of the collection.</returns>
			/// <exception cref="InvalidOperationException">
			/// The collection was modified after the enumerator was created.
			/// </exception>
			bool IEnumerator.MoveNext()
			{
				return _innerIEnumerator.MoveNext();
			}

			/// <summary>
			/// Gets the current element in the collection.
			/// </summary>
			/// <value>The current element in the collection.</value>
			object IEnumerator.Current
			{
				get
				{
					return _innerIEnumerator.Current;
				}
			}

			#endregion
		}
		#endregion

		#region Construction

		/// <summary>
		/// Creates a new instance of the <see cref="TypeMetricsCollection"/> class.
		/// </summary>
		public TypeMetricsCollection()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TypeMetricsCollection"/> class.
		/// </summary>
		/// <param name="initialCapacity">The initial capacity of the new collection.</param>
		public TypeMetricsCollection(int initialCapacity)
		{
			// A collection built with a capacity still has a count of zero. Because Add checks the
			// count first, the first Add replaces this array with a new chunk.
			_internalArray = new TypeMetricsItem[initialCapacity];
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TypeMetricsCollection"/> class.
		/// </summary>
		/// <param name="value">The <see cref="TypeMetricsCollection"/> with 
		/// which to intialize the collection.</param>
		public TypeMetricsCollection(TypeMetricsCollection value)
		{
			// A null or empty source leaves the collection empty, with no array allocated.
			AddRange(value);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TypeMetricsCollection"/> class.
		/// </summary>
		/// <param name="value">The array of <see cref="TypeMetricsItem"/>s 
		/// with which to intialize the collection.</param>
		public TypeMetricsCollection(TypeMetricsItem[] value)
		{
			AddRange(value);
		}

		/// <summary>
		/// Creates a new instance of the <see cref="TypeMetricsCollection"/> class.
		/// </summary>
		/// <param name="info">The data necessary to serialize or deserialize an object.</param>
		/// <param name="context">Describes the source and destination of a given 
		/// serialized stream, and provides an additional caller-defined context.</param>
		protected TypeMetricsCollection(SerializationInfo info, StreamingContext context)
		{
			// Order
			_columnSorter = new Sorter();
			// The sorter read from the stream replaces the one created on the line above, so only
			// the column name is restored. The direction is not serialized and falls back to the
			// default value of ListSortDirection.
			_columnSorter = (Sorter)info.GetValue("_columnSorter", typeof(Sorter));

			// Count.
			_count = info.GetInt32("_count");

			// Array.
			_internalArray = (TypeMetricsItem[])info.GetValue("InnerArray", typeof(TypeMetricsItem[]));
		}

		#endregion

		#region IBindingList Members

		/// <summary>
		/// Initializes a new column sorting order.
		/// </summary>
		/// <param name="property">The property being sorted by.</param>
		/// <param name="direction">The sorting direction.</param>
		private void SetInitialColumnSortOrder(PropertyDescriptor property, 
			ListSortDirection direction)
		{
			// Set the column by which to sort, and the direction to sort by.
			_sortProperty = property;
			// A null property can arrive from Clone on an unsorted collection. The column name is
			// then left as it was.
			if (property != null)
				_columnSorter.SortColumn = property.Name;
			_columnSorter.Order = direction;
		}

		#endregion

		#region IList Members

		/// <summary>
		/// Gets or sets the <see cref="TypeMetricsItem"/> at the specified index. In C#, this property 
		/// is the indexer for the <see cref="TypeMetricsCollection"/> class.
		/// </summary>
		/// <param name="index">The zero-based index of the <see cref="TypeMetricsItem"/> to retrieve.</param>
		/// <value>
		/// The <see cref="TypeMetricsItem"/> at the specified index of the collection.
		/// </value>
		/// <exception cref="ArgumentOutOfRangeException">
		/// If <em>index</em> is greater than or equal to <see cref="TypeMetricsCollection.Count"/> of the collection.
		/// </exception>
		public TypeMetricsItem this[int index]
		{
			get
			{
				if (_internalArray != null)
					return _internalArray[index];
				return null;
			}

			set
			{
				_internalArray[index] = value;
			}
		}
		#endregion

		#region ICloneable Members

		/// <summary>
		/// Creates a shallow copy of the <see cref="TypeMetricsCollection"/>.
		/// </summary>
		/// <returns>A shallow copy of the <see cref="TypeMetricsCollection"/>.</returns>
		public object Clone()
		{
			// Copy the collection.
			var copy = new TypeMetricsCollection();

			// Copy the property descriptor and sort order

			copy.SetInitialColumnSortOrder(_sortProperty, _columnSorter.Order);
			
			// Add the rules.
			copy.AddRange(this);

			// Return the copied collection.
			return copy;
		}
		#endregion

		#region ISerializable Members

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Order
			info.AddValue("_columnSorter", _columnSorter, typeof(Sorter));

			// Count
			info.AddValue("_count", _count);

			// Innerarray
			info.AddValue("InnerArray", _internalArray, typeof(TypeMetricsItem[]));
		}

		#endregion

		#region Methods

		/// <summary>
		/// Adds a <see cref="TypeMetricsItem"/> with the specified value to the 
		/// <see cref="TypeMetricsCollection"/>.
		/// </summary>
		/// <param name="value">The <see cref="TypeMetricsItem"/> to add to the end 
		/// of the <see cref="TypeMetricsCollection"/>.</param>
		public void Add(TypeMetricsItem value)
		{
			// A count of zero always means starting a new chunk, even if a larger array was
			// allocated by the capacity constructor or left behind by Remove.
			if (_count == 0)
				_internalArray = new TypeMetricsItem[InitialChunkSize];
			else if (_count == _internalArray.Length)
				EnlargeInternalArray();

			// The order matters: the slot at _count is written before _count is incremented, so
			// _count keeps pointing at the first free slot.
			_internalArray[_count] = value;
			_count++;
		}

		/// <summary>
		/// Adds the elements of another <see cref="TypeMetricsCollection"/> to 
		/// the current <see cref="TypeMetricsCollection"/>.
		/// </summary>
		/// <param name="items">The <see cref="TypeMetricsCollection"/>
		/// whose elements to add to the end of the current <see cref="TypeMetricsCollection"/>.</param>
		public void AddRange(TypeMetricsCollection items)
		{
			// Is it null?
			if (items != null)
			{
				// Get the count.
				int rangeCount = items.Count;

				if (rangeCount == 0)
				{
					// No rules to add.
					return;
				}

				// Get the internal array of the collection to copy off of.
				TypeMetricsItem[] rangeArray = items.GetInternalItemsArray();
				// GetInternalItemsArray returns the whole backing array, which can be longer than
				// rangeCount. Only the first rangeCount entries are copied.
				if (rangeArray == null)
					return;

				// If we have no internal array, then we should make sure it is large enough to accommodate 
				// the entire collection.
				if (_count == 0)
				{
					// We would create more space than nessecary, because when we add a range 
					// of items, they all fit into the space we have already created. So we just create what we need.
					EnlargeInternalArray(rangeCount);
				}
				else if (_internalArray.Length < _count + rangeCount)
				{
					// Somewhat the same as above, but we need to grow the list to accommodate the new items.
					EnlargeInternalArray(_count + rangeCount);
				}

				// Copy the items into the array.
				Array.Copy(rangeArray, 0, _internalArray, _count, rangeCount);

				// Increment the count.
				_count += rangeCount;
			}
		}

		/// <summary>
		/// Adds the elements of another <see cref="TypeMetricsCollection"/> to 
		/// the current <see cref="TypeMetricsCollection"/>.
		/// </summary>
		/// <param name="items">The <see cref="TypeMetricsCollection"/> 
		/// whose elements to add to the end of the current <see cref="TypeMetricsCollection"/>.</param>
		public void AddRange(TypeMetricsItem[] items)
		{
			// Is it null?
			if (items != null)
			{
				// Get the count.
				int rangeCount = items.Length;

				if (rangeCount == 0)
				{
					// No rules to add.
					return;
				}

				// Get the internal array of the collection to copy off of.
				TypeMetricsItem[] rangeArray = items;
				// items is known to be non-null here, so this check never returns.
				if (rangeArray == null)
					return;

				// If we have no internal array, then we should make sure it is large enough to accommodate 
				// the entire collection.
				if (_count == 0)
				{
					// We would create more space than nessecary, because when we add a range 
					// of items, they all fit into the space we have already created. So we just create what we need.
					EnlargeInternalArray(rangeCount);
				}
				else if (_internalArray.Length < _count + rangeCount)
				{
					// Somewhat the same as above, but we need to grow the list to accommodate the new items.
					EnlargeInternalArray(_count + rangeCount);
				}

				// Copy the items into the array.
				Array.Copy(rangeArray, 0, _internalArray, _count, rangeCount);

				// Increment the count.
				_count += rangeCount;
			}
		}

		/// <summary>
		/// Inserts an element into the <see cref="TypeMetricsCollection"/> at 
		/// the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which <em>value</em> should 
		/// be inserted.</param>
		/// <param name="value">The <see cref="TypeMetricsItem"/> to insert into 
		/// the collection.</param>
		public void Insert(int index, TypeMetricsItem value)
		{
			// Negative indices are not nice.
			if (index < 0)
			{ 
				// Return instead of throwing an exception. If they want to throw an 
				// exception for a small mistake, be my guest.
				return;
			}

			// Get some stuff we use.
			int length = _internalArray != null ? _internalArray.Length : 0;

			// This is the brand new rules array to hold our new ones.
			length = (length > _count) ? length : length + 1;
			// When spare room exists (Length > _count) the new array keeps the same length,
			// otherwise it grows by exactly one slot. Example: Length 100 and _count 100 gives a
			// new length of 101, while Length 100 and _count 40 keeps 100.
			var newArray = new TypeMetricsItem[length];

			// Now we gotta copy the items in one at a time until we reach the index, insert the new rule,
			// and copy the rest back in.
			//
			// Now, there are 3 cases to think about:
			// 
			// 1. The index is 0, so we just copy everything in the rest of the way,
			//    as there are no items before the index.
			// 2. The index is the last index in the array, so we just copy the  
			//    items from the beginning of the old array until the index, and then put
			//    the rule in the last index.
			// 3. The index is anywhere in the middle, so we copy stuff from the old array to the 
			//    new array until we reach the index. We insert the new rule, and then continue copying
			//    from the point where we inserted the new rule to the end of the array. In this way,
			//    we eliminate out of bounds exceptions.
			//
			// Now that I've explained 3 cases, here comes the cool part:
			// The first 2 are just special cases. The third is actually dependant on the first 2, because
			// no matter what, we copy everything before the index. If it is the only thing we copy, that's
			// our business. Same for the others. The third is more complicated, though. If the index is 
			// the length of the array, it hits case number 2. If the index is 0, it hits case 1.
			// Simple, no? Well...
			// The complexity here involves trying to copy the tail of the original array to the 
			// tail of the new array. If we are dealing with a mid-array insert, this works 
			// great, and we have no problems with it. However, if we end up dealing with a 
			// special case (at the start or end), then we have to take into account that these special
			// cases either 
			//
			//   A. Copy nothing at all; 
			//		This is taken care of by the way we copy the tail; it is set to clamp the copying
			//		length to the array length if the length is not positive.
			//
			//   B. Will result in an out of bounds exception due to 
			//		the attempted copy of negative buffers.
			//
			// This is the reason we copy the beginning and then the tail instead of 
			// copying them both with the same for loop; we get around the out of bounds 
			// problem that can arise from copying the last value of index 
			// to the tail + 1 of the array. It doesn't break anything not to copy if the 
			// tail value is negative, so we just hope that the Framework doesn't "try 
			// one last time" the copy instruction.
			//
			// Copy the start, the inserted item, and the tail.

			// The new one is bigger, so its tail is one spot ahead.
			if (index <= _count - 1)
			{
				// We gotta make sure there is a tail to copy in the first place.
				// We can only have a tail if the index is less than the length of the array.
				// Also, we can copy nothing if the array is of length zero.
				Array.Copy(_internalArray, index, newArray, index + 1, length - index - 1);
			}

			// The head before the index is copied unchanged, so an insert at index 3 keeps slots 0
			// to 2 in place, and the tail above has already been shifted one slot right.
			if (index > 0)
			{
				// No need for bounds checking here because we did it already.
				Array.Copy(_internalArray, 0, newArray, 0, index);
			}

			// Insert the new bit
			newArray[index] = value;

			// Nuke the old array
			FreeItemsArray();

			// Point the field at the new array
			_internalArray = newArray;

			// Increment the count
			_count++;
		}

		/// <summary>
		/// Removes the first occurrence of the specified <see cref="TypeMetricsItem"/> from 
		/// the <see cref="TypeMetricsCollection"/>.
		/// </summary>
		/// <param name="rule">The <see cref="TypeMetricsItem"/> to remove.</param>
		public void Remove(TypeMetricsItem rule)
		{
			// Get the index of the item to remove.
			int index = IndexOf(rule);

			// Can't do anything with an invalid index.
			if (index < 0 || index >= _count)
				return;

			// Some variables we use
			int length = _internalArray.Length;
			// The replacement array has the same length as the old one, so removing an item never
			// shrinks capacity and the last used slot is left null.
			var newArray = new TypeMetricsItem[length];

			// Now we gotta copy the items in one at a time until we reach the index, 
			// cut the rule out,
			// and copy the rest back in. The great part is; we get around the out of bounds 
			// problem that can arise from copying the last value of index 
			// to the tail + 1 of the array. It doesn't break anything not to copy if the 
			// tail value is negative, so we just hope that the Framework doesn't "try 
			// one last time" the copy instruction.
			//
			// Copy the start, move the two parts together, and copy the tail.
			if (index > 0)
			{ 
				// We only want to copy the first part if there IS anything before the index.
				// Also, bounds check for the new array.
				Array.Copy(_internalArray, 0, newArray, 0, index);
			}
			// Only items after the removed one need shifting. Example: removing index 2 of 5 moves
			// slots 3 and 4 down to 2 and 3, and the array length stays the same.
			if (index < _count - 1)
			{ 
				// We only want to copy the tail if there is anything after the index.
				// Also, the new array is smaller. This calculates essentially
				// tail+1 of the new array minus tail+1 of the old, and we don't 
				// want this to be negative.
				Array.Copy(_internalArray, index + 1, newArray, index, length - index - 1);
			}

			// Nuke the old array
			FreeItemsArray();

			// Point the field at the new array
			_internalArray = newArray;
			// The count drops only after the copy, because both copy conditions above rely on the
			// old _count.
			--_count;
		}

		/// <summary>
		/// Sorts the elements in the <see cref="TypeMetricsCollection"/> 
		/// using default sort order.
		/// </summary>
		public void Sort()
		{
			// Only the used part from 0 to _count is sorted, so the trailing null slots stay at
			// the end.
			if (_count > 0)
				Array.Sort(_internalArray, 0, _count, _columnSorter);
		}
		/// <summary>
		/// Sorts the elements in the entire <see cref="TypeMetricsCollection"/> 
		/// using the specified <see cref="IComparer"/>.
		/// </summary>
		/// <param name="sorter">The <see cref="IComparer"/> implementation 
		/// to use when comparing elements, or a null reference <b>Nothing</b> in Visual Basic 
		/// to use the default comparer.</param>
		public void Sort(IComparer sorter)
		{
			// A null sorter makes Array.Sort use the default comparer, which depends on the items
			// supporting IComparable.
			if (_count > 0)
				Array.Sort(_internalArray, 0, _count, sorter);
		}

		/// <summary>
		/// Gets the index of the specified <see cref="TypeMetricsItem"/>.
		/// </summary>
		/// <param name="rule">The <see cref="TypeMetricsItem"/> to get the index of.</param>
		/// <returns>The index of the <see cref="TypeMetricsItem"/>.</returns>
		public int IndexOf(TypeMetricsItem rule)
		{
			// This searches the whole backing array, including the unused null slots beyond
			// _count. The caller in Remove therefore also checks the result against _count.
			return _internalArray != null ? Array.IndexOf(_internalArray, rule) : -1;
		}

		/// <summary>
		/// Copies the internal array.
		/// </summary>
		/// <returns>The internal array of the collection.</returns>
		public TypeMetricsItem[] CopyTo()
		{
			// An empty collection returns null instead of an empty array, and callers must handle
			// that.
			if (_count > 0)
			{
				var items = new TypeMetricsItem[_count];
				Array.Copy(_internalArray, 0, items, 0, _count);
				return items;
			}
			return null;
		}

		/// <summary>
		/// Export resources to XML format.
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		public void ExportToXml(String fileName)
		{
			// XSL
			var xslFileName =
				Path.Combine(Path.Combine(FileUtilityService.InstalledAppPath, "Xsl"), "CodeItRightMetricsReport.xsl");

			// The stylesheet is expected under an Xsl folder in the installed application path,
			// and the path is only built here, never checked for existence.
			ExportToXml(fileName, xslFileName);
		}

		/// <summary>
		/// Exports the resources to XML format.
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		/// <param name="xslFileName">Name of the XSL file.</param>
		public void ExportToXml(String fileName, String xslFileName)
		{
			// Get the solution name
			var projService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
			// When no solution is open, the report carries an empty solution name.
			String solution = projService.CurrentOpenSolution != null ? projService.CurrentOpenSolution.Name : String.Empty;

			// Create the report wrapper object
			var reportWrapper = new TypeMetricsReportWrapper(solution, this);
			
			// Construct the serializer
			var serializer = new XmlSerializer(typeof(TypeMetricsReportWrapper), string.Empty);

			// Write it to the file
			WriteXml(fileName, xslFileName, serializer, reportWrapper);
		}
		#endregion

		/// <summary>
		/// Writes to the file XML.
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		/// <param name="xslFileName">Name of the XSL file.</param>
		/// <param name="serializer">The serializer.</param>
		/// <param name="value">The value.</param>
		private static void WriteXml(string fileName, string xslFileName, XmlSerializer serializer, 
			object value)
		{
			// Create the namespace
			var serializerNamespace = new XmlSerializerNamespaces();

			// Add default xsi namespace
			serializerNamespace.Add(string.Empty, string.Empty);

			// Create the file stream, stream writer and xml text writer
			using (var fileStream = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Write))
			{
                // The file is opened with OpenOrCreate and does not truncate by itself, so the
                // length is reset here. Without this, a shorter report would leave old bytes at
                // the end.
                fileStream.SetLength(0);

				using (var writer = new StreamWriter(fileStream))
				{
					var xmlWriter = new XmlTextWriter(writer);

					// HTML or XSL tranformations are okay
					if (xslFileName != null)
					{
						xslFileName = xslFileName.Replace("\\", "/");

						// An empty name gets no scheme prefix, but a processing instruction with
						// an empty href is still written.
						if (xslFileName.Length > 0)
						{
							if (!xslFileName.StartsWith("file:///", StringComparison.Ordinal))
								xslFileName = "file:///" + xslFileName;
						}

						// Write the programims type of output format
						xmlWriter.WriteProcessingInstruction("xml-stylesheet",
													  "type=\"text/xsl\" href=\"" + xslFileName + "\"");
					}

					// Serialize the the document
					serializer.Serialize(xmlWriter, value, serializerNamespace);
					// The writer is closed so the whole document is on disk before it is reloaded
					// below.
					xmlWriter.Close();
				}
			}

			// The file is loaded and saved again through XmlDocument to rewrite the output written
			// by the serializer. The file must already be complete and well formed for this to
			// succeed.
			var document = new XmlDocument();
			document.Load(fileName);
			document.Save(fileName);
		}

		#region Helper Methods

		/// <summary>
		/// Gets the internal items array.
		/// </summary>
		/// <returns>An array of <see cref="TypeMetricsItem"/>s that is the internal array of the collection.</returns>
		private TypeMetricsItem[] GetInternalItemsArray()
		{
			// Empty collections report null, so AddRange stops without copying.
			if (_count == 0)
				return null;
			return _internalArray;
		}

		/// <summary>
		/// Creates a new internal array and increments its length by the length of the
		/// constant <em>InitialChunkSize</em>.
		/// </summary>
		private void EnlargeInternalArray()
		{
			// Create a new array with a larger capacity.
			var newArray = new TypeMetricsItem[_internalArray.Length + InitialChunkSize];

			// Copy the items to the new array.
			Array.Copy(_internalArray, 0, newArray, 0, _internalArray.Length);

			// Nuke the old array.
			FreeItemsArray();

			// Point the field at the new array.
			_internalArray = newArray;
		}

		/// <summary>
		/// Creates a new internal array of a specific size and copies the existing 
		/// array into it.
		/// </summary>
		/// <param name="size">The size of the new array.</param>
		private void EnlargeInternalArray(int size)
		{
			// Create the temp array.
			var newArray = new TypeMetricsItem[size];

			// The original array may be null. In that case, we create the array.
			if (_internalArray == null)
				_internalArray = new TypeMetricsItem[size];

			// Copy the items from this array to the new one. If the null test passed, this
			// will simply copy nothing.
			Array.Copy(_internalArray, 0, newArray, 0, _count);

			// Nuke the old array.
			FreeItemsArray();

			// Point the field at the new array.
			_internalArray = newArray;
		}

		/// <summary>
		/// Clears the internal array.
		/// </summary>
		private void FreeItemsArray()
		{
			// Clear.
			if (_internalArray != null)
			{
				// Every slot is cleared, not just the first _count. Callers that still need the
				// items must copy them out first.
				int length = _internalArray.Length;

				if (length > 0)
				{
					for (int i = 0; i < length; i++)
					{ 
						// Let it be alone!
						_internalArray[i] = null;
					}
				}

				// Afterwards the collection has no backing array, which Add treats as a fresh
				// start whenever _count is zero.
				_internalArray = null;
			}
		}
		#endregion
	}
}
