/*
 * Keeps IMemberChild items in an array sorted by their Region, with a HashIndexDictionary mapping
 * a string key to each item's current position. Add finds the sorted position by binary search and
 * either appends or calls Insert, which rebuilds the array one slot longer. Insert and Remove then
 * call ResetIndexes to rewrite the positions that shifted. ResetIndexes keys by each item's
 * FullyQualifiedName, so positions stay correct only when the key passed to Add equals that name.
 */
using System;
using System.Collections;

namespace TalreLio.CodeObjectModel.Reflection
{
	public sealed class MemberChildListDictionary
	{
		#region Members

		private const int k_defaultSize = 1;

		private IMemberChild[] _items;
		private int _size;
		private HashIndexDictionary _hash;

		#endregion // Members

		#region Constructors

		public MemberChildListDictionary()
		{
			// do nothing
		}

		public MemberChildListDictionary(int initialCapacity)
		{
			_items = new IMemberChild[initialCapacity];
		}

		#endregion // Constructors

		#region Add

		public void Add(string key, IMemberChild value)
		{
			// Ensure space to insert new item
			if (_size == 0)
			{
				_items = new IMemberChild[k_defaultSize];
				_hash = new HashIndexDictionary();
			}
			else if (_size == _items.Length)
			{
				IncreaseCapacity();
			}

			// Insert item into list using binary search
			IComparer comparer = new MemberChildComparer();
			// Binary search on the internal items collection to find the appropriate index at which to insert the item
			int index = Array.BinarySearch(/*array*/_items, /*index*/0, /*length*/_size, /*value*/value, /*icomparer*/comparer);
			// A negative BinarySearch result is the bitwise complement of the next larger
			// element's index, so -3 gives insertion index 2. A non-negative result means an equal
			// Region was found, and the new item goes in before that match.
			int insertionIndex = index >= 0 ? index : -index - 1;

			if (insertionIndex >= _size)
			{
				// Appending at the end moves no other item, so no index needs resetting.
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

		#region Contains

		public Boolean Contains(string key)
		{
			if (_hash == null || key == null)
				return false;
			return _hash.Contains(key);
		}

		#endregion // Contains

		#region Insert

		public void Insert(string key, int index, IMemberChild value)
		{
			if (index >= 0)
			{
				int count = _items.Length;
				IMemberChild[] temp = new IMemberChild[count + 1];
				// Shifts the items at index and after up one slot, leaving index free for the new
				// value.
				if (index <= _size - 1)
					Array.Copy(_items, index, temp, index + 1, _size - index);
				if (index > 0)
					Array.Copy(_items, 0, temp, 0, index);
				_hash.Add(key, index);
				temp[index] = value;
				Dispose();
				_items = temp;
				_size++;
				ResetIndexes();
			}
		}

		#endregion // Insert

		#region Indexer

		/// <summary>
		/// Reads the backing array directly, so a position at or past Count but within the array's
		/// length returns null.
		/// </summary>
		public IMemberChild this[int index]
		{
			get
			{
				return _items[index];
			}
		}

		public IMemberChild this[string key]
		{
			get
			{
				if (_hash == null)
					return null;
				if (_hash.Contains(key))
					return _items[_hash[key]];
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

		#region Count

		public int Count
		{
			get
			{
				return _size;
			}
		}

		#endregion // Count

		#region Remove

		public void Remove(string key)
		{
			if (_size == 0)
				return;
			int index = _hash[key];
			if (index >= 0 && _items != null)
			{
				int count = _items.Length;
				// The new array keeps the old length, so a removal frees one trailing slot without
				// shrinking the array.
				IMemberChild[] temp = new IMemberChild[count];
				if (index > 0)
					Array.Copy(_items, 0, temp, 0, index);
				if (index < _size - 1)
					Array.Copy(_items, index + 1, temp, index, count - index - 1);
				Dispose();
				_items = temp;
				Boolean r;
				r = _hash.Remove(key);
				_size--;
				ResetIndexes();
			}
		}

		#endregion // Remove

		#region Helper Methods

		// Reset the lookup indexes
		private void ResetIndexes()
		{
			for (int i = 0; i < _size; i++)
			{
				IMemberChild item = _items[i];
				if (item != null)
				{
					_hash[item.FullyQualifiedName] = i;
				}
			}
		}

		private void IncreaseCapacity()
		{
			IMemberChild[] temp = new IMemberChild[_items.Length + 1];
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

		#region MemberChildComparer

		private sealed class MemberChildComparer : IComparer
		{
			public MemberChildComparer()
			{
				// do nothing
			}

			int IComparer.Compare(object x, object y)
			{
				// A null sorts before any item, and any item sorts after a null.
				if (x == null)
					return -1;
				if (y == null)
					return 1;
				IMemberChild first = (IMemberChild)x;
				IMemberChild second = (IMemberChild)y;
				return first.Region.CompareTo(second.Region);
			}
		}

		#endregion // MemberChildComparer
	}
}
