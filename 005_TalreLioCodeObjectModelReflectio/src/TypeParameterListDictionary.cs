/*
 * Stores type parameters in an array in insertion order and indexes them twice. One
 * HashIndexDictionary maps each exact key to its position, and another maps the same key
 * upper-cased with the current culture to the same position. Both maps are created together on the
 * first Add and dropped together by Clear, so a null check on the case-sensitive map stands for
 * both. Lookups pick a map by the isCaseSensitive flag and then read the array. Every removal
 * rebuilds the array and rewrites both maps with the shifted positions.
 */
using System;
using Microsoft.VisualStudio.TextManager.Interop;

namespace TalreLio.CodeObjectModel.Reflection
{
	/// <summary>
	/// Represents list of items for a fast look up.
	/// </summary>
	public sealed class TypeParameterListDictionary
	{
		private const int BUCKET = 0x1;
		private ITypeParameter[] items;
		private int count;
		private HashIndexDictionary caseSenstiveKeys;
		private HashIndexDictionary caseInsensitiveKeys;

		public TypeParameterListDictionary()
		{
		}

		public TypeParameterListDictionary(int initialCapacity)
		{
			this.items = new ITypeParameter[initialCapacity];
		}

		public bool Contains(string key, bool isCaseSensitive)
		{
			if (this.caseSenstiveKeys == null || this.count == 0 || key == null)
			{
				return false;
			}

			// For example, a parameter added as "tKey" is found here as "TKEY" or "tkey", because
			// the stored key and the probe are both upper-cased with the current culture.
			if (!isCaseSensitive)
			{
				return this.caseInsensitiveKeys.Contains(key.ToUpper(System.Globalization.CultureInfo.CurrentCulture));
			}

			return this.caseSenstiveKeys.Contains(key);
		}

		public void Add(string key, ITypeParameter value)
		{
			if (this.count == 0)
			{
				this.items = new ITypeParameter[1];
				this.caseSenstiveKeys = new HashIndexDictionary();
				this.caseInsensitiveKeys = new HashIndexDictionary();
			}
			else if (this.count == this.items.Length)
			{
				Enlarge();
			}

			// An entry with a null key, or one whose exact key is already present, is not stored
			// and count stays the same, even though the array may already have grown above.
			if (key != null)
			{
				if (!this.caseSenstiveKeys.Contains(key))
				{
					this.caseSenstiveKeys.Add(key, this.count);
					// Both maps receive the same position, the count before the increment, so
					// either lookup lands on the same slot.
					this.caseInsensitiveKeys.Add(key.ToUpper(System.Globalization.CultureInfo.CurrentCulture), this.count);
					this.items[this.count++] = value;
				}
			}
		}

		public void Add(ITypeParameter tp)
		{
			if (tp != null)
			{
				this.Add(tp.Key, tp);
			}
		}

		public void AddRange(TypeParameterListDictionary items)
		{
			if (items != null)
			{
				int count = items.Count;
				for (int i = 0; i < count; i++)
				{
					// Each item goes through Add(ITypeParameter), so null items and keys already
					// present are skipped.
					Add(items[i]);
				}
			}
		}

		public int IndexOf(IClassContent tp, bool isCaseSensitive)
		{
			if (tp != null)
			{
				// The cast throws InvalidCastException when tp does not implement IClassBase.
				return IndexOf(((IClassBase)tp).Key, isCaseSensitive);
			}

			return -1;
		}

		public int IndexOf(string typeName, bool isCaseSensitive)
		{
			if (isCaseSensitive)
			{
				if (this.caseSenstiveKeys == null || typeName == null)
				{
					return -1;
				}

				return this.caseSenstiveKeys[typeName];
			}
			else
			{
				if (this.caseInsensitiveKeys == null || typeName == null)
				{
					return -1;
				}

				string key = typeName.ToUpper(System.Globalization.CultureInfo.CurrentCulture);

				return this.caseInsensitiveKeys[key];
			}
		}

		public int Count
		{
			get
			{
				return this.count;
			}
		}

		public ITypeParameter this[int index]
		{
			get
			{
				return this.items[index];
			}
		}

		public ITypeParameter this[string key]
		{
			get
			{
				if (this.caseSenstiveKeys == null || key == null)
				{
					return null;
				}
				else
				{
					int i = this.caseSenstiveKeys[key];
					if (i >= 0 && i < this.count)
					{
						return this.items[i];
					}
				}

				return null;
			}

			// An existing exact key has its slot replaced in place. Otherwise a non-null value is
			// appended under its own Key, not under the key passed to the setter.
			set
			{
				if (this.caseSenstiveKeys != null)
				{
					if (this.caseSenstiveKeys.Contains(key))
					{
						this.items[this.caseSenstiveKeys[key]] = value;
						return;
					}
				}

				if (value != null)
				{
					Add(value.Key, value);
				}
			}
		}

		public ITypeParameter this[string key, bool isCaseSensitive]
		{
			get
			{
				if (this.caseSenstiveKeys == null || key == null)
				{
					return null;
				}

				if (isCaseSensitive)
				{
					if (this.caseSenstiveKeys.Contains(key))
					{
						return this.items[this.caseSenstiveKeys[key]];
					}
				}
				else
				{
					string s = key.ToUpper(System.Globalization.CultureInfo.CurrentCulture);
					if (this.caseInsensitiveKeys.Contains(s))
					{
						return this.items[this.caseInsensitiveKeys[s]];
					}
				}

				return null;
			}
		}
		
		public void Clear()
		{
			CleanupItems();
			this.caseSenstiveKeys = null;
			this.caseInsensitiveKeys = null;
			this.count = 0;
		}

		public void Remove(string key, bool isCaseSensitive)
		{
			if (this.count == 0 || key == null)
			{
				return;
			}

			string insSensetiveKey = key.ToUpper(System.Globalization.CultureInfo.CurrentCulture);
			// A case-insensitive removal takes the stored item's own key for the case-sensitive
			// map, so the matching case-sensitive entry is removed as well.
			int index = isCaseSensitive ? this.caseSenstiveKeys[key] :
				this.caseInsensitiveKeys[insSensetiveKey];

			if (index >= 0)
			{
				string sensitiveKey = (isCaseSensitive || this.items[index] == null) ? key : this.items[index].Key;
				int i = this.items.Length;
				ITypeParameter[] newList = new ITypeParameter[i];

				if (index > 0)
				{
					Array.Copy(this.items, 0, newList, 0, index);
				}

				if (index < this.count - 1)
				{
					// Shifts the items after index down one slot. With array length 3 and index 0,
					// two elements move into slots 0 and 1.
					Array.Copy(this.items, index + 1, newList, index, (i - index - 1));
				}

				CleanupItems();

				this.items = newList;

				if (this.caseSenstiveKeys != null)
				{
					this.caseSenstiveKeys.Remove(sensitiveKey);
				}

				if (this.caseInsensitiveKeys != null)
				{

					this.caseInsensitiveKeys.Remove(insSensetiveKey);
				}

				this.count--;

				// update the key-index dictionary
				for (int j = 0; j < this.count; j++)
				{
					ITypeParameter tp = this.items[j];
					// The chained assignment writes j into the case-insensitive map first and then
					// into the case-sensitive one, giving both maps each remaining item's new
					// position.
					this.caseSenstiveKeys[tp.Key] = this.caseInsensitiveKeys[tp.Key.ToUpper(System.Globalization.CultureInfo.CurrentCulture)] = j;
				}
			}
		}

		private void Enlarge()
		{
			// The array grows by one slot, and the old items are copied before CleanupItems clears
			// and drops the old array.
			ITypeParameter[] enlargedItems = new ITypeParameter[this.items.Length + 1];
			Array.Copy(this.items, 0, enlargedItems, 0, this.count);

			CleanupItems();

			this.items = enlargedItems;
		}

		private void CleanupItems()
		{
			// Nulls every slot, including those at or beyond count, before dropping the array
			// reference.
			if (this.items != null)
			{
				int n = this.items.Length;
				if (n > 0)
				{
					for (int i = 0; i < n; i++)
					{
						this.items[i] = null;
					}
				}

				this.items = null;
			}
		}
		
	}
}
