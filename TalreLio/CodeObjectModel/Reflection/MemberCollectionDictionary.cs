/*
 * Groups IMember objects into one MemberCollection per project file, keyed by the file's FullName,
 * with a HashIndexDictionary giving each group's array position in order of first appearance. Add
 * creates a group the first time a file is seen and appends the member to that group. Remove
 * closes the gap and rebuilds the positions from each group's first member. The search methods
 * find the file's group and delegate to it.
 */
using System;

namespace TalreLio.CodeObjectModel.Reflection
{
	public sealed class MemberCollectionDictionary
	{
		#region Members

		private const int k_defaultSize = 1;

		private MemberCollection[] _items;
		private int _size;
		private HashIndexDictionary _hash;

		#endregion // Members

		#region Constructors

		public MemberCollectionDictionary()
		{
			// do nothing
		}

		public MemberCollectionDictionary(int initialCapacity)
		{
			_items = new MemberCollection[initialCapacity];
		}

		#endregion // Constructors

		#region Contains

		public Boolean Contains(string key)
		{
			if (_hash == null || key == null)
				return false;
			return _hash.Contains(key);
		}

		#endregion // Contains

		#region Add

		public void Add(IMember member)
		{
			if (member != null)
			{
				// Ensure space to insert new item
				if (_size == 0)
				{
					_items = new MemberCollection[k_defaultSize];
					_hash = new HashIndexDictionary();
				}
				else if (_size == _items.Length)
				{
					// Capacity grows before the code checks whether the file already has a group,
					// so the array can gain a slot even when the member joins an existing group.
					IncreaseCapacity();
				}

				// Update file index
				string key = member.ProjectFile.FullName;
				if (!_hash.Contains(key))
				{
					_hash.Add(key, _size);
					_items[_size] = new MemberCollection();
					_size++;
				}

				// Insert item into list
				_items[_hash[key]].Add(member);
			}
		}

		#endregion // Add

		#region IndexOf

		/// <summary>
		/// Looks the name up in the same hash that Add fills with project file FullName values, and
		/// returns -1 when it is absent or before the first Add.
		/// </summary>
		public int IndexOf(string typeName)
		{
			if (_hash != null && _hash.Contains(typeName))
				return _hash[typeName];
			else
				return -1;
		}

		#endregion // IndexOf

		#region Count

		public int Count
		{
			get
			{
				return _size;
			}
		}

		#endregion // Count

		#region Indexer

		public MemberCollection this[int index]
		{
			get
			{
				return _items[index];
			}
		}

		public MemberCollection this[string key]
		{
			get
			{
				if(_hash == null)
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

		#region Remove

		public void Remove(string key)
		{
			if (_size == 0)
				return;
			int index = _hash[key];
			if (index >= 0)
			{
				int count = _items.Length;
				MemberCollection[] temp = new MemberCollection[count];
				if (index > 0)
					Array.Copy(_items, 0, temp, 0, index);
				if (index < _size - 1)
					Array.Copy(_items, index + 1, temp, index, count - index - 1);
				Dispose();
				_items = temp;
				Boolean r;
				r = _hash.Remove(key);
				_size--;

				// Update the indexes
				for (int i = 0; i < _size; i++)
				{
					MemberCollection item = _items[i];
					// A group's key is recovered from its first member's file, and every group
					// built by Add holds at least one member.
					if (item.Count > 0)
					{
						_hash[item[0].ProjectFile.FullName] = i;
					}
				}
			}
		}

		#endregion // Remove

		#region SearchByRegion

		/// <summary>
		/// Returns null when no Add has happened, the file is unknown, or its slot is null;
		/// otherwise it returns the group's own SearchByRegion result.
		/// </summary>
		public MemberCollection SearchByRegion(string projectFile, IRegion region)
		{
			if (_hash != null)
			{
				if (_hash.Contains(projectFile))
				{
					MemberCollection mc = _items[_hash[projectFile]];
					if (mc != null)
						return mc.SearchByRegion(region);
				}
			}
			return null;
		}

		#endregion // SearchByRegion

		#region SearchByLineAndColumn

		public IMember SearchByLineAndColumn(string projectFile, int line, int column)
		{
			if (_hash != null)
			{
				if (_hash.Contains(projectFile))
				{
					MemberCollection mc = _items[_hash[projectFile]];
					if (mc != null)
						return mc.SearchByLineAndColumn(line, column);
				}
			}
			return null;
		}

		#endregion // SearchByLineAndColumn

		#region Helper Methods

		private void IncreaseCapacity()
		{
			MemberCollection[] temp = new MemberCollection[_items.Length + 1];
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
	}
}
