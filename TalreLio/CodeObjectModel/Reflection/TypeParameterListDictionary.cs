/*
 * Keeps type parameters in insertion order in an array and indexes them twice. One index uses the
 * exact key; the other uses the key upper-cased with the invariant culture. Both map to array
 * positions. Add ignores null keys and keys that are already present exactly. Lookups, Contains
 * and Remove pick an index by their isCaseSensitive flag, and Remove shifts the array and rewrites
 * both indexes for every remaining entry.
 */
using System;

namespace TalreLio.CodeObjectModel.Reflection
{
	public sealed class TypeParameterListDictionary
	{		
		/// <summary>
		/// The first Add makes a one-slot array, and Expand then adds one slot at a time.
		/// </summary>
		const int DEFAULT_CAPACITY = 1;
		
		ITypeParameter[] _typeParameters;
		int _actualCount;
		
		HashIndexDictionary _hashIndexDictionary;
		/// <summary>
		/// Keys here are upper-cased with the invariant culture, so "tkey" and "TKey" find the same
		/// entry.
		/// </summary>
		HashIndexDictionary _hashIndexDictionaryCaseInsensitive;
		
		public TypeParameterListDictionary()
		{
		}
		
		public TypeParameterListDictionary(int initialCapacity)
		{
			_typeParameters = new ITypeParameter[initialCapacity];
		}
		
		public bool Contains(string key, bool isCaseSensitive)
		{
			if (_hashIndexDictionary == null || _actualCount == 0 || key == null)
			{
				return false;
			}
			if (!isCaseSensitive)
			{
				// Only _hashIndexDictionary is checked for null, but Add creates both indexes
				// together and Clear drops them together.
				return _hashIndexDictionaryCaseInsensitive.Contains(key.ToUpper(System.Globalization.CultureInfo.InvariantCulture));
			}
			return _hashIndexDictionary.Contains(key);
		}
		
		public void Add(string key, ITypeParameter value)
		{
			// The first add replaces any array from the capacity constructor with a one-slot array
			// and two new indexes.
			if (_actualCount == 0)
			{
				_typeParameters = new ITypeParameter[DEFAULT_CAPACITY];
				_hashIndexDictionary = new HashIndexDictionary();
				_hashIndexDictionaryCaseInsensitive = new HashIndexDictionary();
			} else if (_actualCount == _typeParameters.Length) {
				// that means they are the same and we need to expand
				// the arrays (they work together)
				Expand();
			}
			if (key != null)
			{
				// A key already present exactly is ignored: the value is dropped and Count does
				// not change.
				if (!_hashIndexDictionary.Contains(key))
				{
					_hashIndexDictionary.Add(key, _actualCount);
					// Two keys that differ only in case are both stored; the case-insensitive
					// index then points to the later one.
					_hashIndexDictionaryCaseInsensitive.Add(key.ToUpper(System.Globalization.CultureInfo.InvariantCulture), _actualCount);
		
					_typeParameters[_actualCount] = value;
					++_actualCount;
				}			
			}
		}
		
		public void Add(ITypeParameter tp)
		{
			if (tp == null)
			{
				return;
			}
			// Uses the parameter's own Key, so a parameter with a null Key adds nothing.
			Add(tp.Key, tp);
		}
		
		public void AddRange(TypeParameterListDictionary items)
		{
			if (items == null)
			{
				return;
			}
			// Count is read once. Passing this same instance adds nothing, because every key in it
			// is already present.
			int length = items.Count;
			for(int i = 0; i < length; ++i)
			{
				Add(items[i]);
			}
		}
				
		public int IndexOf(IClassContent tp, bool isCaseSensitive)
		{
			if (tp != null)
			{
				// The cast throws InvalidCastException when tp does not implement IClassBase.
				return this.IndexOf(((IClassBase)tp).Key, isCaseSensitive);
			}
			return -1;
		}
		
		public int IndexOf(string typeName, bool isCaseSensitive)
		{
			if (isCaseSensitive)
			{
				if (_hashIndexDictionary == null || typeName == null)
				{
					return -1;
				}
				return _hashIndexDictionary[typeName];
			}
				
			if (_hashIndexDictionaryCaseInsensitive == null || typeName == null)
			{
				return -1;
			}
			
			// Example: "tkey" and "TKEY" both become "TKEY" and give the same position.
			string TtypeName = typeName.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			return _hashIndexDictionaryCaseInsensitive[TtypeName];
		}
		
		
		public int Count {
			get {
				return _actualCount;
			}
		}
		
		public ITypeParameter this[int index] {
			get {
				// Reads the array without checking Count, so slots at or past Count give null
				// while inside the array.
				return _typeParameters[index];
			}
		}
		
		public ITypeParameter this[string key] {
			get {
				if (_hashIndexDictionary == null || key == null)
				{
					return null;
				}
				
				int index = _hashIndexDictionary[key];
				// A position outside 0 to Count - 1 is treated as not found.
				if (index >= 0 && index < _actualCount)
				{
					return _typeParameters[index];
				}
				return null;
			}
			set {
				// Replaces in place only on an exact key match. Otherwise it appends value under
				// value.Key, not under key, and a null value is ignored.
				if (_hashIndexDictionary != null)
				{
					if (_hashIndexDictionary.Contains(key))
					{
						_typeParameters[_hashIndexDictionary[key]] = value;
						return;
					}
				}
				if (value != null)
				{
					Add(value.Key, value);
				}
			}
		}
		
		public ITypeParameter this[string key, bool isCaseSensitive] {
			get {
				if (_hashIndexDictionary == null || key == null)
				{
					return null;
				}
				if (isCaseSensitive)
				{
					if (_hashIndexDictionary.Contains(key))
					{
						return _typeParameters[_hashIndexDictionary[key]];
					}
				} else {
					string s = key.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
					if (_hashIndexDictionaryCaseInsensitive.Contains(s))
					{
						return _typeParameters[_hashIndexDictionaryCaseInsensitive[s]];
					}
				}
				return null;
			}
		}
		
		public void Clear()
		{
			ClearInternal();
			_hashIndexDictionary = null;
			_hashIndexDictionaryCaseInsensitive = null;
			_actualCount = 0;
		}
		
		public void Remove(string key, bool isCaseSensitive) 
		{
			if (_actualCount == 0 || key == null)
			{
				return;
			}
			
			// The upper-cased key is worked out even for a case-sensitive removal, because it is
			// also the key taken out of the case-insensitive index.
			string keyTemp = key.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			int removedItemIndex = isCaseSensitive ? _hashIndexDictionary[key] : _hashIndexDictionaryCaseInsensitive[keyTemp];
			if (removedItemIndex >= 0) // otherwise the arrays are null
			{
				ITypeParameter removedTypeParameter = _typeParameters[removedItemIndex];
				// The exact key removed is the stored parameter's own Key, so removing "tkey"
				// without case sensitivity still takes out the entry stored as "TKey".
				string removedKey = (removedTypeParameter != null && removedTypeParameter.Key != null) ? removedTypeParameter.Key : key;
				int l = _typeParameters.Length;
				ITypeParameter[] replacementTypeParameters = new ITypeParameter[l];
				if (removedItemIndex > 0)
				{
					Array.Copy(_typeParameters, 0, replacementTypeParameters, 0, removedItemIndex);
				}
				if (removedItemIndex < _actualCount - 1)
				{
					// Example: with length 3 and index 0 removed, slots 1 and 2 move to positions
					// 0 and 1, and slot 2 ends up null.
					Array.Copy(_typeParameters, removedItemIndex + 1, replacementTypeParameters, removedItemIndex, l - removedItemIndex - 1);
				}
				ClearInternal();
				_typeParameters = replacementTypeParameters;
				_hashIndexDictionary.Remove(removedKey);
				_hashIndexDictionaryCaseInsensitive.Remove(keyTemp);
				--_actualCount;
				// Later entries moved down a slot, so both indexes are rewritten for each
				// survivor. This reads tp.Key, so every slot below Count needs a parameter with a
				// non-null Key.
				for(int i = 0; i < _actualCount; ++i)
				{
					ITypeParameter tp = _typeParameters[i];
					_hashIndexDictionary[tp.Key] = _hashIndexDictionaryCaseInsensitive[tp.Key.ToUpper(System.Globalization.CultureInfo.InvariantCulture)] = i;
		
				}
			}
		}
		
		void Expand()
		{
			// Grows by exactly one slot and copies only the used entries.
			ITypeParameter[] replacementTypeParameters = new ITypeParameter[_typeParameters.Length + 1];
			Array.Copy(_typeParameters, 0, replacementTypeParameters, 0, _actualCount);
			ClearInternal();
			_typeParameters = replacementTypeParameters;
		}
		
		/// <summary>
		/// Releases some references. This method is called before a new array is assigned to
		/// the typeParameters array and before the arrays is nulled in the
		/// ClearInternal method.
		/// </summary>
		void ReleaseReferences()
		{
			// Sets every slot to null and then drops the array, so callers must copy anything they
			// keep before calling.
			if (_typeParameters != null)
			{
				int length = _typeParameters.Length;
				if (length > 0)
				{
					for (int i = 0; i < length; ++i)
					{
						_typeParameters[i] = null;
					}
				}
				_typeParameters = null;
			}
		}
		
		void ClearInternal()
		{
			ReleaseReferences();			
		}
	}	
}
