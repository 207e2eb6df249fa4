/*
 * Stores ReturnTypeCollection values in an array in insertion order, and maps each key
 * expression's Region to its array slot, so a value can be read by position or by expression. Add
 * appends a value; the key indexer's setter overwrites an existing slot or falls back to Add;
 * Clear drops both the array and the map. Keys are compared through their Region, so two
 * expressions with an equal Region count as one key.
 */
using System;
using System.Collections.Generic;

namespace TalreLio.CodeObjectModel.Reflection
{
	public sealed class GenericArgumentListDictionary
	{
		private const int k_defaultSize = 1;

		private ReturnTypeCollection[] _items;
		private int _size;
		private Dictionary<IRegion, int> _dic;

		public GenericArgumentListDictionary()
		{
			// do nothing
		}

		public GenericArgumentListDictionary(int initialCapacity)
		{
			_items = new ReturnTypeCollection[initialCapacity];
		}

		public void Add(IExpression key, ReturnTypeCollection value)
		{
			// Ensure space to insert new item
			if (_size == 0)
			{
				// The first Add after construction or Clear replaces any existing array with a
				// fresh one-slot array and an empty map.
				_items = new ReturnTypeCollection[k_defaultSize];
				_dic = new Dictionary<IRegion, int>();
			}
			else if (_size == _items.Length)
			{
				IncreaseCapacity();
			}

			// Insert item into list
			if (key != null)
			{
				// Dictionary.Add throws on a Region already present, so use the key indexer to
				// replace a value.
				_dic.Add(key.Region, _size);
				_items[_size] = value;
				_size++;
			}
		}

		public int Count
		{
			get
			{
				return _size;
			}
		}

		public bool Contains(IExpression key)
		{
			if (_dic != null)
			{
				if (key != null)
					return _dic.ContainsKey(key.Region);
			}
			return false;
		}

		public int IndexOf(IExpression key)
		{
			if (key != null)
			{
				if (_dic != null)
				{
					if (_dic.ContainsKey(key.Region))
						return _dic[key.Region];
				}
			}
			return -1;
		}

		public ReturnTypeCollection this[int index]
		{
			get
			{
				if (_items != null)
					return _items[index];
				else
					return null;
			}
		}

		public ReturnTypeCollection this[IExpression key]
		{
			get
			{
				if (_dic == null || key == null)
					return null;

				int index;
				if (_dic.TryGetValue(key.Region, out index))
				{
					if (index >= 0 && index < _size)
						return _items[index];
					else
						return null;
				}
				else
				{
					return null;
				}
			}
			set
			{
				if (key != null)
				{
					if (_dic != null)
					{
						if (_dic.ContainsKey(key.Region) && _items != null)
						{
							_items[_dic[key.Region]] = value;
							return;
						}
					}
					Add(key, value);
				}
			}
		}

		public void Clear()
		{
			Dispose();
			_dic = null;
			_size = 0;
		}

		private void IncreaseCapacity()
		{
			// Grows by exactly one slot, so after four Adds the array length is four. The copy
			// must come before Dispose, because Dispose nulls the old slots.
			ReturnTypeCollection[] temp = new ReturnTypeCollection[_items.Length + 1];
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
	}
}
