/*
 * Stores parse information in an array in the order it was added, and maps each key, uppercased
 * with the invariant culture, to its array slot through a HashIndexDictionary. Adds grow the array
 * by one slot when it is full. Remove shifts later entries down and rebuilds their slot numbers
 * from each remaining entry's project file key, so stored keys must match those keys for lookups
 * to stay correct.
 */
using System;
using System.Windows.Forms;

namespace TalreLio.CodeObjectModel.Reflection
{
	public sealed class ParseInformationListDictionary
	{
		const int DefaultCapacity = 1;
		IParseInformation[] innerList = null;
		int innerCount = 0;
		HashIndexDictionary innerDictionary = null;
		
		public ParseInformationListDictionary()
		{
		}
		
		public ParseInformationListDictionary(int initialCapacity)
		{
			innerList = new IParseInformation[initialCapacity];
		}
		
		public bool Contains(string key)
		{
			if (innerDictionary == null || key == null) {
				return false;
			}
			return innerDictionary.Contains(key.ToUpperInvariant());
		}
		
		public void Add(string key, IParseInformation value)
		{
			if (innerCount == 0) {
				innerList = new IParseInformation[DefaultCapacity];
				innerDictionary = new HashIndexDictionary();
			} else if (innerCount == innerList.Length)
				AddCapacity();
			
			innerDictionary.Add(key.ToUpperInvariant(), innerCount);
			innerList[innerCount] = value;
			innerCount++;
		}
		
		public int Count {
			get {
				return innerCount;
			}
		}
		
		public IParseInformation this[int index] {
			get {
				return innerList[index];
			}
		}
		
		/// <summary>
		/// Only a slot number from zero up to, but not including, the current count yields an
		/// entry; any other value from the index gives null.
		/// </summary>
		public IParseInformation this[string key] {
			get {
				if (innerDictionary == null || key == null) {
					return null;
				}
				
				int index = innerDictionary[key.ToUpperInvariant()];
				if (index >= 0 && index < innerCount) {
					return innerList[index];
				}
				return null;
			}
			set {
				key = key.ToUpperInvariant();
				if (innerDictionary != null) {
					if (innerDictionary.Contains(key)) {
						innerList[innerDictionary[key]] = value;
						return;
					}
				}
				Add(key, value);
			}
		}
		
		/// <summary>
		/// True drops all entries and the index; false keeps them and calls Clear on each one.
		/// </summary>
		public void Clear(bool clearFilesCheckSum)
		{
			if (clearFilesCheckSum) {
				ClearItems();
				innerDictionary = null;
				innerCount = 0;
			} else {
				for (int i = 0; i < innerCount; i++) {
					innerList[i].Clear();
				}
			}
		}
		
		/// <summary>
		/// Adds the new key with the old slot number before removing the old key, so the entry
		/// itself stays in place.
		/// </summary>
		public void RenameKey(string oldKey, string newKey)
		{
			oldKey = oldKey.ToUpperInvariant();
			// Before the first Add there is no dictionary, so nothing is renamed.
			if (innerDictionary != null && innerDictionary.Contains(oldKey)) {
				int oldKeyIndex = innerDictionary[oldKey];
				innerDictionary.Add(newKey.ToUpperInvariant(), oldKeyIndex);
				innerDictionary.Remove(oldKey);
			}
		}
		
		public void Remove(string key)
		{
			if (innerCount == 0 || key == null) {
				return;
			}
			key = key.ToUpperInvariant();
			int index = innerDictionary[key];
			if (index >= 0 && innerList != null) {
				// The new array keeps the old length; for example, with slots [A,B,C] and B
				// removed, C moves to slot 1 and slot 2 becomes null.
				int length = innerList.Length;
				IParseInformation[] newList = new IParseInformation[length];
				if (index > 0) {
					Array.Copy(innerList, 0, newList, 0, index);
				}
				if (index < innerCount - 1) {
					Array.Copy(innerList, index + 1, newList, index, length - index - 1);
				}
				ClearItems();
				innerList = newList;
				innerDictionary.Remove(key);
				innerCount--;
				// Entries after the removed one have shifted down, so each remaining entry is
				// pointed at its new slot through its compilation unit's project file key.
				for (int i = 0; i < innerCount; ++i) {
					IParseInformation parseInformation = innerList[i];
					if (parseInformation != null) {
						if (parseInformation.CompilationUnit != null) {
							if (parseInformation.CompilationUnit.ProjectFile != null) {
								if (parseInformation.CompilationUnit.ProjectFile.Key != null) {
									innerDictionary[parseInformation.CompilationUnit.ProjectFile.Key.ToUpperInvariant()] = i;
								}
							}
						}
					}
				}
			}
		}
		
		void AddCapacity()
		{
			IParseInformation[] newList = new IParseInformation[innerList.Length + 1];
			Array.Copy(innerList, 0, newList, 0, innerCount);
			ClearItems();
			innerList = newList;
		}
		
		void ClearItems()
		{
			if (innerList != null) {
				int count = innerList.Length;
				if (count > 0) {
					for (int i = 0; i < count; ++i) {
						innerList[i] = null;
					}
				}
				innerList = null;
			}
		}
	}
}
