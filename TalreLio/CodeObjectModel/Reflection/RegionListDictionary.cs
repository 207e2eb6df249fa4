using System;
using System.Collections;

namespace TalreLio.CodeObjectModel.Reflection
{
	/// <summary>
	/// The ListDictionary class implements an indexer-like collection similar to Dictionary<K,V>
	/// It provides the ability to access the members of the collection with a an integral index or a key of the type Key.
	/// The collection is also sorted on its values. However no sorting is specified at the time when the ListDictionary
	/// collection is constructed.
	/// </summary>
	public sealed class RegionListDictionary
	{
		#region Members

		private const int k_defaultSize = 1;

		private IRegion[] _items;
		private int _size;
		private Hashtable _hash;

		#endregion // Members

		#region Constructors

		public RegionListDictionary()
		{
			// do nothing
		}

		public RegionListDictionary(int initialCapacity)
		{
			_items = new IRegion[initialCapacity];
		}

		#endregion // Constructors

		#region AddRange

		/// <summary>
		/// Each region is its own key and a clone is the stored value, so the stored values stay
		/// separate from the caller's regions.
		/// </summary>
		public void AddRange(RegionCollection regions)
		{
			if (regions != null)
			{
				int count = regions.Count;
				for (int i = 0; i < count; i++)
				{
					this.Add(regions[i], regions[i].Clone());
				}
			}
		}

		#endregion // AddRange

		#region Add

		/// <summary>
		/// Keeps regions sorted by IRegion.CompareTo, with a Hashtable from each key to its index.
		/// </summary>
		public void Add(IRegion key, IRegion value)
		{
			// Ensure space to insert new item
			if (_size == 0)
			{
				_items = new IRegion[k_defaultSize];
				_hash = new Hashtable();
			}
			else if (_size == _items.Length)
			{
				IncreaseCapacity();
			}

			// Insert item into list using binary search
			IComparer comparer = new RegionComparer();
			// Binary search on the internal items collection to find the appropriate index at which to insert the item
			int index = Array.BinarySearch(/*array*/_items, /*index*/0, /*length*/_size, /*value*/value, /*icomparer*/comparer);
			// BinarySearch returns the complement of the insertion point when there is no match;
			// for example -3 becomes 2.
			int insertionIndex = index >= 0 ? index : ~index;

			if (insertionIndex >= _size)
			{
				// A key already present makes Hashtable.Add throw.
				_hash.Add(key, _size);
				_items[_size] = value;
				_size++;
			}
			else
			{
				Insert(key, insertionIndex, value);
			}
		}

		#endregion // Add

		#region Count

		public int Count
		{
			get
			{
				return _size;
			}
		}

		#endregion // Count

		#region Contains

		public Boolean Contains(IRegion key)
		{
			if (_hash == null)
				return false;
			return _hash.Contains(key);
		}

		#endregion // Contains

		#region IndexOf

		public int IndexOf(IRegion key)
		{
			if (key != null)
			{
				if (_hash != null)
				{
					if (_hash.Contains(key))
						return (int)_hash[key];
				}
			}
			return -1;
		}

		#endregion // IndexOf

		#region Insert

		/// <summary>
		/// Builds an array one slot longer, shifts items at index and above right by one, then
		/// writes the new value at index.
		/// </summary>
		public void Insert(IRegion key, int index, IRegion value)
		{
			if (index >= 0)
			{
				int count = _items.Length;
				IRegion[] temp = new IRegion[count + 1];
				if (index <= _size - 1)
					Array.Copy(_items, index, temp, index + 1, _size - index);
				if (index > 0)
					Array.Copy(_items, 0, temp, 0, index);
				_hash.Add(key, index);
				temp[index] = value;
				Dispose();
				_items = temp;
				_size++;
				ArrayList keys = new ArrayList(_hash.Keys);
				foreach (object k in keys)
				{
					if (!key.Equals(k) && (int)_hash[k] >= index)
						_hash[k] = (int)_hash[k] + 1;
				}
			}
		}

		#endregion // Insert

		#region Indexer

		public IRegion this[int index]
		{
			get
			{
				return _items[index];
			}
		}

		public IRegion this[IRegion key]
		{
			get
			{
				if (_hash == null)
					return null;
				if (_hash.Contains(key))
					return _items[(int)_hash[key]];
				else
					return null;
			}
		}

		#endregion // Indexer

		#region Clear

		public void Clear()
		{
			Dispose();
			_hash = null;
			_size = 0;
		}

		#endregion // Clear

		#region Helper Methods

		private void IncreaseCapacity()
		{
			IRegion[] temp = new IRegion[_items.Length + 1];
			Array.Copy(_items, 0, temp, 0, _size);
			Dispose();
			_items = temp;
		}

		private void Dispose()
		{
			if (_items != null)
			{
				int count = _items.Length;
				if (count > 0)
				{
					for (int i = 0; i < count; i++)
					{
						_items[i] = null;
					}
				}
				_items = null;
			}
		}

		#endregion // Helper Methods

		#region RegionComparer

		/// <summary>
		/// Null sorts first; non-null regions compare by IRegion.CompareTo.
		/// </summary>
		private sealed class RegionComparer : IComparer
		{
			public RegionComparer()
			{
				// do nothing
			}

			int IComparer.Compare(object x, object y)
			{
				if (x == null)
					return -1;
				if (y == null)
					return 1;
				IRegion first = (IRegion)x;
				IRegion second = (IRegion)y;
				return first.CompareTo(second);
			}
		}

		#endregion // RegionComparer
	}
}
