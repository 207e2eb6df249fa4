/*
 * Holds ISelectAdapter items in a CollectionBase list and exposes them to data binding through
 * IBindingList, where sorting is the only binding feature it supports besides change notification.
 * Sorting is driven by the private SortComparer, which reads a named property from each item by
 * reflection. ApplySort, Sort and AddRange set or reuse that comparer's property name and
 * direction, and sortProperty records whether a sort is active. ListChanged is raised only as a
 * Reset from ApplySort and RemoveSort, not when items are added, inserted or removed.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace TalreLio.CodeObjectModel.Reflection
{
	public sealed class MembersDataSourceCollection : CollectionBase, IBindingList, IList, ICollection, IEnumerable, ICloneable
	{
		/// <summary>
		/// Wraps the enumerator that the list yields through IEnumerable and casts each item to
		/// ISelectAdapter when Current is read, so a foreach over the collection gets typed items.
		/// </summary>
		public sealed class PrintAdapterEnumerator : IEnumerator
		{
			private IEnumerator imp_enumerator;
			private IEnumerable ienumerable;

			public PrintAdapterEnumerator(MembersDataSourceCollection mappings)
			{
				this.ienumerable = mappings;
				if (this.ienumerable != null) {
					this.imp_enumerator = this.ienumerable.GetEnumerator();
				}
			}

			public ISelectAdapter Current {
				get {
					return (ISelectAdapter)this.imp_enumerator.Current;
				}
			}

			object IEnumerator.Current {
				get {
					return this.imp_enumerator.Current;
				}
			}

			public bool MoveNext()
			{
				return this.imp_enumerator.MoveNext();
			}

			bool IEnumerator.MoveNext()
			{
				return this.imp_enumerator.MoveNext();
			}

			public void Reset()
			{
				this.imp_enumerator.Reset();
			}

			void IEnumerator.Reset()
			{
				this.imp_enumerator.Reset();
			}
		}

		/// <summary>
		/// Because this type is nested, it is what the unqualified NotSupportedException in this
		/// class refers to. It derives from ApplicationException, so a handler for
		/// System.NotSupportedException does not catch what AddIndex throws.
		/// </summary>
		[Serializable]
		private sealed class NotSupportedException : ApplicationException
		{
			public NotSupportedException()
			{
			}
		}

		/// <summary>
		/// The ListChanged accessors combine listeners into this field, and OnListChanged invokes
		/// them.
		/// </summary>
		private ListChangedEventHandler onListChanged;
		private PropertyDescriptor sortProperty;
		private SortComparer sortComparer = new SortComparer();

		public MembersDataSourceCollection()
		{
		}

		public MembersDataSourceCollection(MembersDataSourceCollection value)
		{
			this.AddRange(value);
		}

		public MembersDataSourceCollection(ISelectAdapter[] value)
		{
			this.AddRange(value);
		}

		void IBindingList.AddIndex(PropertyDescriptor property)
		{
			throw new NotSupportedException();
		}

		void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction)
		{
			// The direction comes from toggling and not from the direction argument: sorting twice
			// on a property named Name gives ascending and then descending, while switching to
			// another property starts again at ascending.
			sortProperty = property;

			if (property.Name.Equals(sortComparer.GetPropertyName())) {
				if (sortComparer.GetSortDirection() == ListSortDirection.Ascending) {
					sortComparer.SetSortDirection(ListSortDirection.Descending);
				}
				else {
					sortComparer.SetSortDirection(ListSortDirection.Ascending);
				}
			}
			else {
				sortComparer.SetPropertyName(property.Name);
				sortComparer.SetSortDirection(ListSortDirection.Ascending);
			}

			this.Sort(sortComparer);
			OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
		}

		private void OnListChanged(ListChangedEventArgs ev)
		{
			if (this.onListChanged != null) {
				this.onListChanged(this, ev);
			}
		}

		int IBindingList.Find(PropertyDescriptor property, object key)
		{
			// Each whole item is matched against key with Equals, and the property argument takes
			// no part.
			int i = 0;
			while (i < this.List.Count) {
				if (this.List[i].Equals(key)) {
					return i;
				}

				++i;
			}

			return -1;
		}

		void IBindingList.RemoveIndex(PropertyDescriptor property)
		{
		}

		void IBindingList.RemoveSort()
		{
			// The items keep their current order, and only the sort state is cleared, so IsSorted
			// becomes false.
			sortComparer.SetPropertyName(string.Empty);
			sortProperty = null;

			OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
		}

		/// <summary>
		/// Returns null, which matches AllowNew being false.
		/// </summary>
		object IBindingList.AddNew()
		{
			return null;
		}

		public event ListChangedEventHandler ListChanged {
			add {
				this.onListChanged = (ListChangedEventHandler)Delegate.Combine(this.onListChanged, value);
			}
			remove {
				this.onListChanged = (ListChangedEventHandler)Delegate.Remove(this.onListChanged, value);
			}
		}

		bool IBindingList.AllowEdit {
			get {
				return true;
			}
		}

		bool IBindingList.AllowNew {
			get {
				return false;
			}
		}

		bool IBindingList.AllowRemove {
			get {
				return false;
			}
		}

		bool IBindingList.SupportsChangeNotification {
			get {
				return true;
			}
		}

		bool IBindingList.SupportsSearching {
			get {
				return false;
			}
		}

		bool IBindingList.SupportsSorting {
			get {
				return true;
			}
		}

		bool IBindingList.IsSorted {
			get {
				return (sortProperty != null);
			}
		}

		ListSortDirection IBindingList.SortDirection {
			get {
				return sortComparer.GetSortDirection();
			}
		}

		PropertyDescriptor IBindingList.SortProperty {
			get {
				return sortProperty;
			}
		}

		public ISelectAdapter this[int index] {
			get {
				return (ISelectAdapter)this.List[index];
			}
			set {
				this.List[index] = value;
			}
		}

		public int Add(ISelectAdapter value)
		{
			return this.List.Add(value);
		}

		public void AddRange(ISelectAdapter[] value)
		{
			for (int i = 0; i < value.Length; ++i) {
				System.Int32 index = this.Add(value[i]);
			}
		}

		public void AddRange(MembersDataSourceCollection members)
		{
			if (members != null) {
				int memberCount = members.Count;
				for (int i = 0; i < memberCount; ++i) {
					this.Add(members[i]);
				}

				// Re-sorts with the current comparer when a sort is active, whereas the array
				// overload appends without re-sorting.
				if (sortProperty != null) {
					Sort();
				}
			}
		}

		public bool Contains(ISelectAdapter value)
		{
			return this.List.Contains(value);
		}

		public void CopyTo(ISelectAdapter[] array, System.Int32 index)
		{
			this.List.CopyTo(array, index);
		}

		public int IndexOf(ISelectAdapter value)
		{
			return this.List.IndexOf(value);
		}

		public void Insert(System.Int32 index, ISelectAdapter value)
		{
			this.List.Insert(index, value);
		}

		public PrintAdapterEnumerator GetEnumerator()
		{
			return new PrintAdapterEnumerator(this);
		}

		public void Remove(ISelectAdapter value)
		{
			this.List.Remove(value);
		}

		public void Sort()
		{
			InnerList.Sort(sortComparer);
		}

		public void Sort(IComparer sorter)
		{
			InnerList.Sort(sorter);
		}

		public object Clone()
		{
			MembersDataSourceCollection clone = new MembersDataSourceCollection();
			// Sort state is copied before the items, so the AddRange below re-sorts the clone when
			// the source was sorted.
			clone.ApplySortState(sortProperty, sortComparer.GetSortDirection());
			clone.AddRange(this);

			return clone;
		}

		internal void ApplySortState(PropertyDescriptor sort, ListSortDirection direction)
		{
			this.sortProperty = sort;
			// A null descriptor leaves the comparer's property name as it was and marks the
			// collection unsorted.
			if (sort != null) {
				sortComparer.SetPropertyName(sort.Name);
			}

			sortComparer.SetSortDirection(direction);
		}

		private sealed class SortComparer : IComparer
		{
			private string expression;
			private ListSortDirection direction;
			private System.Collections.CaseInsensitiveComparer imp_comparer;

			public SortComparer()
			{
				this.expression = string.Empty;
				this.imp_comparer = new CaseInsensitiveComparer(System.Globalization.CultureInfo.InvariantCulture);
			}

			/// <summary>
			/// Each item is cast to IMember, and the property named by expression is read from it
			/// with public or non-public instance binding. The two values go to a case-insensitive
			/// comparer under the invariant culture, so a string "abc" sorts before "ABD".
			/// Descending flips the sign of the result.
			/// </summary>
			public int Compare(object x, object y)
			{
				IMember member1 = (IMember)x;
				IMember member2 = (IMember)y;

				Type type1 = member1.GetType();
				Type type2 = member2.GetType();

				object obj1 = type1.InvokeMember(this.expression, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.GetProperty, null, member1, null, System.Globalization.CultureInfo.InvariantCulture);
				object obj2 = type2.InvokeMember(this.expression, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.GetProperty, null, member2, null, System.Globalization.CultureInfo.InvariantCulture);

				int result = imp_comparer.Compare(obj1, obj2);

				if (this.direction == ListSortDirection.Ascending) {
					return result;
				}
				else if (this.direction == ListSortDirection.Descending) {
					return -result;
				}
				else {
					return 0;
				}
			}

			public void SetPropertyName(string value)
			{
				this.expression = value;
			}

			public string GetPropertyName()
			{
				return this.expression;
			}

			public void SetSortDirection(ListSortDirection value)
			{
				this.direction = value;
			}

			public ListSortDirection GetSortDirection()
			{
				return this.direction;
			}
		}
	}
}
