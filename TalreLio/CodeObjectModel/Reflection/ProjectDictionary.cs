/*
 * Keeps projects in an array in the order they were added, and finds them by key through a
 * HashIndexDictionary that maps each key to its slot. Keys go to the index unchanged, with no
 * uppercasing. Remove shifts later projects down one slot and points each remaining project's Name
 * at its new slot, so projects are expected to be keyed by Name.
 */
using System;
using System.Windows.Forms;

namespace TalreLio.CodeObjectModel.Reflection
{
	public sealed class ProjectDictionary
	{
		const int DefaultCapacity = 1;
		IProject[] innerList = null;
		int innerCount = 0;
		HashIndexDictionary innerDictionary = null;
		
		public ProjectDictionary()
		{
		}
		
		public ProjectDictionary(int initialCapacity)
		{
			innerList = new IProject[initialCapacity];
		}
		
		/// <summary>
		/// Returns the inner array itself when it is exactly full, so callers then share it;
		/// otherwise it returns a trimmed copy of the first Count entries, or null before any array
		/// exists.
		/// </summary>
		public IProject[] GetArray()
		{
			if (innerList != null) {
				if (innerCount == innerList.Length) {
					return innerList;
				} else {
					IProject[] newCache = new IProject[innerCount];
					Array.Copy(innerList, 0, newCache, 0, innerCount);
					return newCache;
				}
			}
			return null;
		}
		
		/// <summary>
		/// When the count is zero, a fresh one-slot array and a new index replace whatever the
		/// constructor made.
		/// </summary>
		public void Add(string key, IProject value)
		{
			if (innerCount == 0) {
				innerList = new IProject[DefaultCapacity];
				innerDictionary = new HashIndexDictionary();
			} else if (innerCount == innerList.Length)
				AddCapacity();
			
			innerDictionary.Add(key, innerCount);
			innerList[innerCount] = value;
			innerCount++;
		}
		
		public int Count {
			get {
				return innerCount;
			}
		}
		
		public bool Contains(string key)
		{
			if (innerDictionary == null || key == null) {
				return false;
			}
			return innerDictionary.Contains(key);
		}
		
		public IProject this[int index] {
			get {
				return innerList[index];
			}
		}
		
		public IProject this[string key] {
			get {
				if (innerDictionary == null || key == null) {
					return null;
				}
				int index = innerDictionary[key];
				if (index >= 0 && index < innerCount) {
					return innerList[index];
				}
				return null;
			}
		}
		
		/// <summary>
		/// Drops the array and the index; the next Add rebuilds both.
		/// </summary>
		public void Clear()
		{
			ClearItems();
			innerDictionary = null;
			innerCount = 0;
		}
		
		public void Remove(string key)
		{
			if (innerCount == 0) {
				return;
			}
			int index = innerDictionary[key];
			if (index >= 0 && innerList != null) {
				int length = innerList.Length;
				// The new array keeps the old length, which leaves one trailing null slot.
				IProject[] newList = new IProject[length];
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
				for (int i = 0; i < innerCount; ++i) {
					IProject project = innerList[i];
					if (project != null) {
						innerDictionary[project.Name] = i;
					}
				}
			}
		}
		
		void AddCapacity()
		{
			IProject[] newList = new IProject[innerList.Length + 1];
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
