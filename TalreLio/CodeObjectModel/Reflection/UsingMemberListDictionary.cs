/*
 * Holds using members in an array in the order they were added, with a HashIndexDictionary mapping
 * each key, unchanged, to its slot. The array starts at one slot on the first Add and grows by one
 * each time it fills. Clear discards both the array and the index, while PartialCleanup leaves the
 * entries in place and calls PartialCleanup on each member.
 */
using System;
using System.Collections.ObjectModel;

namespace TalreLio.CodeObjectModel.Reflection
{
	public sealed class UsingMemberListDictionary
	{
		const int DefaultCapacity = 1;
		IUsingMember[] innerList = null;
		int innerCount = 0;
		HashIndexDictionary innerDictionary = null;

		public UsingMemberListDictionary()
		{
		}
		
		public UsingMemberListDictionary(int initialCapacity)
		{
			innerList = new IUsingMember[initialCapacity];
		}
		
		/// <summary>
		/// Copies the index's keys into a new array in the order the index enumerates them; returns
		/// null before the first Add or after Clear.
		/// </summary>
		public string[] GetAllKeys()
		{
			if (innerDictionary != null) {
				Collection<string> keys = new Collection<string>();
				foreach (string key in innerDictionary.Keys) {
					keys.Add(key);
				}
				string[] keysArray = new string[keys.Count];
				keys.CopyTo(keysArray, 0);
				return keysArray;
			}
			return null;
		}
		
		public void Add(string key, IUsingMember value)
		{
			if (innerCount == 0) {
				innerList = new IUsingMember[DefaultCapacity];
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
		
		public IUsingMember this[int index] {
			get {
				return innerList[index];
			}
		}
		
		public IUsingMember this[string key] {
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
		/// Visits only the first Count slots, so unused trailing slots are never touched.
		/// </summary>
		public void PartialCleanup()
		{
			if (Count > 0) {
				for (int counter = 0; counter < innerCount; ++counter) {
					innerList[counter].PartialCleanup();
				}
			}
		}
		
		public void Clear()
		{
			ClearItems();
			innerDictionary = null;
			innerCount = 0;
		}
		
		/// <summary>
		/// Copies the filled slots into an array one slot larger, then nulls and drops the old
		/// array.
		/// </summary>
		void AddCapacity()
		{
			IUsingMember[] newList = new IUsingMember[innerList.Length + 1];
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
