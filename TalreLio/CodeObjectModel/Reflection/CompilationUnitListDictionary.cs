/*
 * Keeps compilation units in an array in the order they were added, and finds them by key through
 * a HashIndexDictionary that maps each uppercased key to its array slot. Keys are uppercased with
 * the invariant culture on every add, lookup and set, so lookups ignore case. The array and the
 * index are created on the first Add and discarded together by Clear(true).
 */
using System;

namespace TalreLio.CodeObjectModel.Reflection
{
	public sealed class CompilationUnitListDictionary
	{
		const int DefaultCapacity = 1;
		ICompilationUnit[] innerList = null;
		int innerCount = 0;
		HashIndexDictionary innerDictionary = null;
		
		public CompilationUnitListDictionary()
		{
		}
		
		public CompilationUnitListDictionary(int initialCapacity)
		{
			innerList = new ICompilationUnit[initialCapacity];
		}
		
		#region Access Methods
		
		public bool Contains(string key)
		{
			if (innerDictionary == null || key == null) {
				return false;
			}
			return innerDictionary.Contains(key.ToUpperInvariant());
		}
		
		/// <summary>
		/// The first Add, or any Add after Clear(true), replaces a presized array with a one-slot
		/// array; after that the array grows by one slot each time it is full.
		/// </summary>
		public void Add(string key, ICompilationUnit value)
		{
			if (innerCount == 0) {
				innerList = new ICompilationUnit[DefaultCapacity];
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
		
		public ICompilationUnit this[int index] {
			get {
				return innerList[index];
			}
		}
		
		public ICompilationUnit this[string key] {
			get {
				if (innerDictionary == null) {
					return null;
				}
				key = key.ToUpperInvariant();
				if (innerDictionary.Contains(key)) {
					return innerList[innerDictionary[key]];
				}
				return null;
			}
			// Setting a key that is not yet present appends it through Add rather than failing.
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
		/// True drops every entry and the index; false keeps the entries and calls Clear on each
		/// unit instead.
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
		
		#endregion
		
		void AddCapacity()
		{
			ICompilationUnit[] newList = new ICompilationUnit[innerList.Length + 1];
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
