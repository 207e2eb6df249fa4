using System;

namespace TalreLio.CodeObjectModel.Reflection
{
	/// <summary>
	/// Growable list of methods backed by an array whose first count slots are in use; the array is
	/// null until the first add when built with no capacity.
	/// </summary>
	public sealed class MethodCollection
	{
		const int defaultCapacity = 1;

		IMethod[] items;

		int count;

		/// <summary>
		/// Constructor for the MethodCollection class.
		/// </summary>
		public MethodCollection()
		{
		}

		/// <summary>
		/// Constructor for the MethodCollection class that accepts the initial buffer size
		/// of the collection.
		/// </summary>
		public MethodCollection(int initialCapacity)
		{
			items = new IMethod[initialCapacity];
		}
		
		/// <summary>
		/// Returns the backing array itself when it is exactly full, so writes to the result change
		/// this collection; otherwise a trimmed copy, or null if no array exists.
		/// </summary>
		public IMethod[] GetArray()
		{
			if (items != null)
			{
				if (count == items.Length)
				{
					return items;
				}
				
				IMethod[] arr = new IMethod[count];
				Array.Copy(items, 0, arr, 0, count);
				return arr;
			}
			return null;
		}
		
		/// <summary>
		/// Adds a new method to the collection.
		/// </summary>
		public void Add(IMethod value)
		{
			if (value == null)
			{
				return;
			}
			
			// Every add into an empty list starts over with a one-slot array, discarding any
			// capacity given to the constructor.
			if (count == 0)
			{
				items = new IMethod[defaultCapacity];
			}
			else if (count == items.Length)
			{
				// Grows by one slot only, so adding n items one by one copies the array about n
				// times.
				Double();
			}
			items[count] = value;
			count++;
		}
		
		/// <summary>
		/// Adds a range of new methods to the collection.
		/// </summary>
		public void AddRange(MethodCollection items)
		{
			if (items != null)
			{
				int itemsCount = items.Count;
				if (itemsCount == 0)
				{
					return;
				}
				IMethod[] itemsArray = items.GetArray();
				if (itemsArray == null)
				{
					return;
				}
				if (itemsArray == this.items)
				{
					itemsArray = (IMethod[])itemsArray.Clone();
				}
				// An empty list may still have a null array, so it is sized to the incoming count
				// here.
				if (count == 0)
				{
					EnsureCapacity(itemsCount);
				}
				else
				if (this.items.Length < count + itemsCount)
				{
					EnsureCapacity(count + itemsCount);
				}
				Array.Copy(itemsArray, 0, this.items, count, itemsCount);
				count += itemsCount;
			}
		}
		
		public int Count
		{
			get
			{
				return count;
			}
		}

		public IMethod this[int index]
		{
			get
			{
				return items[index];
			}
			set
			{
				items[index] = value;
			}
		}

		public System.Collections.Generic.IEnumerator<IMethod> GetEnumerator()
		{
			for (int i = 0; i < count; i++)
			{
				yield return items[i];
			}
		}
		
		/// <summary>
		/// Searches the whole array, not just the first count slots, so callers must check the
		/// result against Count.
		/// </summary>
		public int IndexOf(IMember member)
		{
			if (items != null)
			{
				return Array.IndexOf(items, member);
			}
			return -1;
		}
		
		/// <summary>
		/// Removes the specified item from the collection.
		/// </summary>
		public void Remove(IMember member)
		{
			if (count == 0)
			{
				return;
			}
			
			int index = IndexOf(member);
			// A match past count is a leftover slot and is treated as absent.
			if (index < 0 || index >= count)
			{
				return;
			}
			
			int itemsCount = items.Length;
			IMethod[] newItems = new IMethod[itemsCount];
			
			if (index > 0)
			{
				Array.Copy(items, 0, newItems, 0, index);
			}
			
			if (index < count - 1)
			{
				// Shifts everything after the removed slot left by one, leaving the last slot of
				// the new array null.
				Array.Copy(items, index + 1, newItems, index, itemsCount - index - 1);
			}
			Cleanup();
			items = newItems;
			
			count--;
		}
		
		/// <summary>
		/// Removes all methods from the collection that are associated with the
		/// specified project file.
		/// </summary>
		public void RemoveByProjectFile(IProjectFile projectFile)
		{
			if (count == 0 || items == null)
			{
				return;
			}
			
			// Only methods whose ProjectFile matches projectFile are dropped; all others are copied.
			IMethod[] newItems = new IMethod[items.Length];
			int index = 0;
			for (int i = 0; i < count; i++)
			{
				IMethod method = items[i];
				if (method != null)
				{
					if (!object.Equals(method.ProjectFile, projectFile))
					{
						newItems[index++] = method;
					}
				}
			}
			Cleanup();
			items = newItems;
			
			count = index;
		}
		
		public void Clear()
		{
			// Cleanup also sets the array to null, so the next Add reallocates.
			Cleanup();
			count = 0;
		}

		public IMethod Filter(IMethod overloadMethod)
		{
			if (overloadMethod == null)
			{
				return null;
			}
			for (int i = 0; i < count; i++)
			{
				IMethod method = items[i];
				// Returns the first method whose CompareToInterfaceMember gives 0; items are
				// assumed non-null within count.
				if (method.CompareToInterfaceMember(overloadMethod) == 0)
				{
					return method;
				}
			}
			return null;
		}
		
		void Double()
		{
			IMethod[] newItems = new IMethod[items.Length + 1];
			Array.Copy(items, 0, newItems, 0, items.Length);
			Cleanup();
			items = newItems;
		}
		
		void EnsureCapacity(int capacity)
		{
			IMethod[] newItems = new IMethod[capacity];
			if (items == null)
			{
				items = new IMethod[capacity];
			}
			Array.Copy(items, 0, newItems, 0, count);
			Cleanup();
			items = newItems;
		}

		/// <summary>
		/// Drops the array without clearing its slots, so a shared reference to it, such as one
		/// handed out by GetArray, keeps its contents.
		/// </summary>
		void Cleanup()
		{
			if (items != null)
			{
				items = null;
			}
		}
	}
}
