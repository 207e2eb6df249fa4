/*
 * Keeps rule configurations in insertion order, with a name-to-index map alongside the array, so
 * adding a configuration under a name already present replaces it in place instead of appending.
 * Also declares an attribute whose constructor accepts a string and does nothing with it.
 */
using System;

namespace App.Services
{
	internal sealed class RuleConfigCollection
	{
		const int capacityIncrement = 1;

		RuleConfiguration[] _items;
		int _count;
		TalreLio.CodeObjectModel.Reflection.HashIndexDictionary _indexByName;

		public RuleConfigCollection()
		{
		}

		public void Add(string name
			, RuleConfiguration configuration)
		{
			// The count is zero only before the first add, so the array and the name map are
			// created here on demand.
			if (_count == 0)
			{
				_items = new RuleConfiguration[capacityIncrement];
				_indexByName = new TalreLio.CodeObjectModel.Reflection.HashIndexDictionary();
			}
			else if (_count == _items.Length)
			{
				// Storage grows one slot at a time, e.g. a full array of 3 becomes 4, so every
				// append after the first copies the whole array.
				Grow();
			}
			if (_indexByName.Contains(name))
			{
				int index = _indexByName[name];
				_items[index] = configuration;
			}
			else
			{
				_indexByName.Add(name, _count);
				_items[_count] = configuration;
				_count++;
			}
		}

        public void Add(RuleConfiguration value)
        {
			// Null values are ignored, and the key is the configuration's Name setting.
			if (value != null)
				Add(value.GetName(), value);
        }

		public int GetCount()
		{
			return _count;
		}

		public RuleConfiguration GetItem(int index)
		{
			return _items[index];
		}
		
		void Grow()
		{
			RuleConfiguration[] newComponents = new RuleConfiguration[_items.Length + capacityIncrement];
			Array.Copy(_items, 0, newComponents, 0, _count);
			ClearStorage();
			_items = newComponents;
		}

		void ClearStorage()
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

	/// <summary>
	/// Class AssemblyInfoAttribute.
	/// </summary>
	public class AssemblyInfoAttribute : System.Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}

	}
}
