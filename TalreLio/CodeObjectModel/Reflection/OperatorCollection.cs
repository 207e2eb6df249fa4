/*
 * Keeps an ordered list of operators in an array that can be longer than the live count, where
 * only the first count slots hold entries. Add, AddRange, Remove and RemoveByProjectFile each put
 * a new array in place and let Cleanup null and drop the old one. GetArray hands out the live
 * buffer itself when it is exactly full, and a trimmed copy otherwise.
 */
using System;

namespace TalreLio.CodeObjectModel.Reflection
{
	public sealed class OperatorCollection
	{
		const int defaultCapacity = 1;

		/// <summary>
		/// Only slots below count are live entries.
		/// </summary>
		IOperator[] items;

		int count;

		/// <summary>
		/// Constructor for the OperatorCollection class.
		/// </summary>
		public OperatorCollection()
		{
		}

		/// <summary>
		/// Constructor for the OperatorCollection class that accepts the initial buffer size
		/// of the collection.
		/// </summary>
		public OperatorCollection(int initialCapacity)
		{
			items = new IOperator[initialCapacity];
		}
		
		internal IOperator[] GetArray()
		{
			if (items != null)
			{
				if (count == items.Length)
				{
					return items;
				}
				
				IOperator[] arr = new IOperator[count];
				Array.Copy(items, 0, arr, 0, count);
				return arr;
			}
			return null;
		}
		
		/// <summary>
		/// Adds a new operator to the collection.
		/// </summary>
		public void Add(IOperator value)
		{
			if (value == null)
			{
				return;
			}
			
			// An empty collection starts over with a one-slot array, so a buffer preallocated by
			// the capacity constructor is replaced here.
			if (count == 0)
			{
				items = new IOperator[defaultCapacity];
			}
			else if (count == items.Length)
			{
				// Grows the buffer by one slot, so each add past capacity copies every entry
				// again.
				Double();
			}
			items[count] = value;
			count++;
		}
		
		/// <summary>
		/// Adds a range of new operators to the collection.
		/// </summary>
		public void AddRange(OperatorCollection items)
		{
			if (items != null)
			{
				int itemsCount = items.Count;
				if (itemsCount == 0)
				{
					return;
				}
				IOperator[] itemsArray = items.GetArray();
				if (itemsArray == null)
				{
					return;
				}
				// When a collection is added to itself, EnsureCapacity would null the shared
				// buffer through Cleanup, so the source is copied first.
				if (itemsArray == this.items)
				{
					itemsArray = (IOperator[])itemsArray.Clone();
				}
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

		/// <summary>
		/// The index is checked only against the buffer length, not against count.
		/// </summary>
		public IOperator this[int index]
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
		
		public int IndexOf(IMember member)
		{
			if (items != null)
			{
				// Searches the whole buffer, so a null member can match a spare slot past count;
				// Remove rejects that index.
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
			if (index < 0 || index >= count)
			{
				return;
			}
			
			int itemsCount = items.Length;
			IOperator[] newItems = new IOperator[itemsCount];
			
			if (index > 0)
			{
				Array.Copy(items, 0, newItems, 0, index);
			}
			
			if (index < count - 1)
			{
				// Shifts everything after index down by one, through the end of the buffer.
				// Example: length 4, count 3, removing index 1 copies slots 2 and 3 into slots 1
				// and 2.
				Array.Copy(items, index + 1, newItems, index, itemsCount - index - 1);
			}
			Cleanup();
			items = newItems;
			
			count--;
		}
		
		/// <summary>
		/// Removes all operators from the collection that are associated with the
		/// specified project file.
		/// </summary>
		public void RemoveByProjectFile(IProjectFile projectFile)
		{
			if (count == 0 || items == null)
			{
				return;
			}
			
			IOperator[] newItems = new IOperator[items.Length];
			int index = 0;
			for (int i = 0; i < count; i++)
			{
				IOperator method = items[i];
				if (method != null)
				{
					// Operators with no ProjectFile are dropped along with the matching ones.
					if (method.ProjectFile != null)
					{
						if (!method.ProjectFile.Equals(projectFile))
						{
							newItems[index++] = method;
						}
					}
				}
			}
			Cleanup();
			items = newItems;
			
			count = index;
		}
		
		public void Clear()
		{
			Cleanup();
			count = 0;
		}

		void Double()
		{
			IOperator[] newItems = new IOperator[items.Length + 1];
			Array.Copy(items, 0, newItems, 0, count);
			Cleanup();
			items = newItems;
		}
		
		void EnsureCapacity(int capacity)
		{
			IOperator[] newItems = new IOperator[capacity];
			// Gives Array.Copy a source when there is no buffer; count is 0 then, so nothing is
			// copied.
			if (items == null)
			{
				items = new IOperator[capacity];
			}
			Array.Copy(items, 0, newItems, 0, count);
			Cleanup();
			items = newItems;
		}

		void Cleanup()
		{
			if (items != null)
			{
				int itemsCount = items.Length;
				if (itemsCount > 0)
				{
					// Nulling the slots also empties any array that GetArray returned while the
					// collection was full, since that is this same buffer.
					for (int i = 0; i < itemsCount; i++)
					{
						items[i] = null;
					}
				}
				items = null;
			}
		}
	}
}
