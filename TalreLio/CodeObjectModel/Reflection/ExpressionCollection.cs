using System;
using System.IO;

using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeObjectModel.Reflection
{
	/// <summary>
	/// A collection of syntax expressions.
	/// </summary>
	public sealed class ExpressionCollection
	{
		#region Constants - private

		/// <summary>
		/// The minimum capacity of this <see cref="ExpressionCollection"/>.
		/// </summary>
		private const int MinimumCapacity = 1;

		#endregion

		#region Fields - private

		/// <summary>
		/// The underlying array for this <see cref="ExpressionCollection"/>.
		/// </summary>
		private IExpression[] items;
		/// <summary>
		/// The number of elements currently in this <see cref="ExpressionCollection"/>.
		/// </summary>
		private int count;

		#endregion

		#region Constructors - public

		/// <summary>
		/// Creates a new <see cref="ExpressionCollection"/> instance.
		/// </summary>
		public ExpressionCollection()
		{
		}

		/// <summary>
		/// Creates a new, initialized <see cref="ExpressionCollection"/> instance.
		/// </summary>
		/// <param name="initialCapacity">The initial capacity of the underlying array.</param>
		public ExpressionCollection(int initialCapacity)
		{
			// Sets capacity only. The first Add still replaces this array, because Add allocates a
			// new MinimumCapacity array whenever count is 0.
			items = new IExpression[initialCapacity];
		}

		#endregion

		#region MehtodsPublic

		/// <summary>
		/// Gets a new IExpression[] that contains all the
		/// underlying IExpression instances.
		/// </summary>
		/// <returns>
		/// A new <see cref="IExpression"/> array that contains all the
		/// underlying <see cref="IExpression"/> instances.
		/// </returns>
		public IExpression[] GetArray()
		{
			if (items != null)
			{
				// When the array is full, the internal array itself is returned, so writes to it
				// change the collection. Otherwise a copy trimmed to count is made. For example,
				// count 2 with length 3 gives a new 2-element array.
				if (count == items.Length)
				{
					return items;
				}

				IExpression[] temp = new IExpression[count];
				Array.Copy(items, 0, temp, 0, count);
				return temp;
			}

			// Null is returned only before any allocation. After Clear, an empty array is returned
			// instead.
			return null;
		}

		/// <summary>
		/// Adds the specified <see cref="IExpression"/> to this <see cref="ExpressionCollection"/>. The
		/// <see cref="IExpression"/> will end up at the end of the <see cref="ExpressionCollection"/>
		/// after this method is called.
		/// </summary>
		/// <param name="value">The <see cref="IExpression"/> to add.</param>
		public void Add(IExpression value)
		{
			if (value == null)
			{
				return;
			}

			// This also discards any spare capacity left after Clear or by the capacity
			// constructor.
			if (count == 0)
			{
				items = new IExpression[MinimumCapacity];
			}
			else if (count == items.Length)
			{
				// Capacity grows by one slot at a time, so each append to a full array copies
				// every element.
				EnsureCapacityAutoIncrement();
			}

			items[count] = value;
			count++;
		}

		/// <summary>
		/// Inserts the specified <see cref="IExpression"/> into this <see cref="ExpressionCollection"/>
		/// at the specified index. This index is zero-based.
		/// </summary>
		/// <param name="value">The <see cref="IExpression"/> to insert.</param>
		/// <param name="index">The index in this <see cref="ExpressionCollection"/> to place the specified <see cref="IExpression"/> into.</param>
		public void Insert(IExpression value, int index)
		{
			// When the collection is empty, the index is ignored and null values are dropped by
			// Add.
			if (count == 0)
			{
				// collection is empty, just add the item
				Add(value);
				return;
			}

			if (index < 0)
			{
				// item shouldn't be inserted
				return;
			}

			// at least one item present, insert it into the collection
			int itemLength = items.Length;
			// The length is kept if there is a spare slot; otherwise one slot is added. For
			// example, length 4 with count 2 stays 4, and length 2 with count 2 becomes 3.
			IExpression[] temp = new IExpression[itemLength > count ? itemLength : itemLength + 1];

			// item is inserted at index of temp,
			// therefore the array is copied in two parts:
			// - items from index up to count are copied
			//   one position further in the new array
			// - items from the start up to but not including
			//   index are copied to the start of the new array
			if (index <= count - 1)
			{
				Array.Copy(items, index, temp, index + 1, count - index);
			}
			if (index > 0)
			{
				Array.Copy(items, 0, temp, 0, index);
			}

			// insert the new item into the temp array
			temp[index] = value;

			// clean the old array
			CleanArray();

			// replace the old array
			items = temp;

			// increase the count
			count++;
		}

		/// <summary>
		/// Adds all of the <see cref="IExpression"/> instances in the specified
		/// <see cref="ExpressionCollection"/> to the end of this
		/// <see cref="ExpressionCollection"/>.
		/// </summary>
		/// <param name="items">
		/// The <see cref="ExpressionCollection"/> containing the items to append
		/// to this <see cref="ExpressionCollection"/>.
		/// </param>
		public void AddRange(ExpressionCollection items)
		{
			if (items != null)
			{
				int itemsCount = items.Count;

				if (itemsCount == 0)
				{
					return;
				}

				// Only the first itemsCount entries of this array are copied. Elements are shared
				// by reference, not cloned.
				IExpression[] temp = items.GetArray();

				// assumes items contains enough items
				if (temp == null)
				{
					return;
				}
				if (temp == this.items)
				{
					temp = (IExpression[])temp.Clone();
				}

				if (count == 0)
				{
					// When this collection is empty, the new array is sized exactly to the
					// incoming count.
					EnsureCapacityMinimum(itemsCount);
				}
				else if (this.items.Length < count + itemsCount)
				{
					EnsureCapacityMinimum(count + itemsCount);
				}
				Array.Copy(temp, 0, this.items, count, itemsCount);

				count = count + itemsCount;
			}
		}

		/// <summary>
		/// Gets the number of items in this <see cref="ExpressionCollection"/>.
		/// </summary>
		public int Count
		{
			get { return count; }
		}

		/// <summary>
		/// Gets the <see cref="IExpression"/> instance at the specified index
		/// in this <see cref="ExpressionCollection"/>.
		/// </summary>
		public IExpression this[int index]
		{
			get
			{
				// Before any allocation, the indexer returns null. Afterwards the index is bounded
				// by the array length, not by Count, so slots past Count read as null.
				if (items == null)
				{
					return null;
				}

				return items[index];
			}
		}

		/// <summary>
		/// Removes all of the items in this <see cref="ExpressionCollection"/>, and
		/// resets the capacity.
		/// </summary>
		public void Clear()
		{
			// The items are released but their Cleanup is not called. Capacity goes back to
			// MinimumCapacity.
			CleanArray();

			items = new IExpression[MinimumCapacity];
			count = 0;
		}

		/// <summary>
		/// Allows the underlying items to clean up without
		/// fully shutting down by calling their partial cleanup.
		/// </summary>
		public void PartialCleanup()
		{
			if (count > 0)
			{
				for (int i = 0; i < count; i++)
				{
					items[i].PartialCleanup();
				}
			}
		}

		/// <summary>
		/// Cleans up all underlying items of this instance.
		/// </summary>
		public void Cleanup()
		{
			if (count > 0)
			{
				for (int i = 0; i < count; i++)
				{
					items[i].Cleanup();
				}
			}
		}

		public void Serialize(BinaryWriter writer)
		{
			// An empty collection writes nothing, not even a zero count, so a reader must know by
			// other means whether a count follows.
			if ((count != 0))
			{
				writer.Write(count);
				for (int i = 0; (i < count); i++)
				{
					items[i].Serialize(writer);
				}
			}
		}

		/// <summary>
		/// Gets the index in this <see cref="ExpressionCollection"/>
		/// that the specified expression is located at. This index is zero-based.
		/// If the speicified expression is not found in this <see cref="ExpressionCollection"/>,
		/// <c>-1</c> is returned.
		/// </summary>
		/// <param name="expression">
		/// The <see cref="IExpression"/> to get the index of
		/// within this <see cref="ExpressionCollection"/>.
		/// </param>
		/// <returns>
		/// The index of the given <paramref name="expression"/> into this
		/// <see cref="ExpressionCollection"/>; or <c>-1</c> if
		/// <paramref name="expression"/> could not be found.
		/// </returns>
		public int IndexOf(IExpression expression)
		{
			if (items != null)
			{
				// The search covers the whole array, including the null slots past count.
				return Array.IndexOf(items, expression);
			}

			return -1;
		}

		/// <summary>
		/// Removes the <see cref="IExpression"/> instance at the specified
		/// index within this <see cref="ExpressionCollection"/>. This index is
		/// zero-based.
		/// </summary>
		/// <param name="index">
		/// The index of the <see cref="IExpression"/> to remove.
		/// </param>
		public void Remove(int index)
		{
			if (count == 0)
			{
				return;
			}

			if (index < 0)
			{
				return;
			}

			if (index >= this.count)
			{
				return;
			}

			int itemLength = items.Length;
			// The capacity stays the same. The freed last slot stays null.
			IExpression[] temp = new IExpression[itemLength];

			// item is removed from the old array and
			// is not copied into the new one,
			// therefore the array has to be copied
			// - from index 0 up to but not including index
			//   to index 0 in the new array
			// - from index + 1 up to the end to index in the
			//   new array
			if (index > 0)
			{
				Array.Copy(items, 0, temp, 0, index);
			}
			if (index < count - 1)
			{
				// Shifts everything after index left by one, including any unused trailing slots.
				Array.Copy(items, index + 1, temp, index, itemLength - index - 1);
			}

			// clean the old array
			CleanArray();

			// replace the old array
			items = temp;

			// decrease the count
			count--;
		}

		/// <summary>
		/// Replaces the <see cref="IExpression"/> at the specified index
		/// in this instance with another instance.
		/// </summary>
		/// <param name="index">
		/// The index of the IExpression instance to replace.
		/// </param>
		/// <param name="expression">
		/// The IExpression instance that will now be located at
		/// the specified index.
		/// </param>
		public void Replace(int index, IExpression expression)
		{
			// The index is bounded by the array length, not by Count.
			items[index] = expression;
		}

		/// <summary>
		/// Gets the total number of cyclomatic complexity of all
		/// expressions within this <see cref="ExpressionCollection"/>.
		/// </summary>
		public int CalculateCC()
		{
			int cc = 0;

			if (items != null)
			{
				for (int i = 0; i < count; i++)
				{
					IExpression expr = this.items[i];

					// Null slots are skipped. Insert and Replace can store null, while Add cannot.
					if (expr != null)
					{
						cc = cc + expr.CalculateCC();
					}
				}
			}

			return cc;
		}

		#endregion

		#region MethodsPrivate

		/// <summary>
		/// Increases the capacity of this <see cref="ExpressionCollection"/> by
		/// incrementing it by 1.
		/// </summary>
		private void EnsureCapacityAutoIncrement()
		{
			// +1 increment
			IExpression[] temp = new IExpression[items.Length + 1];
			Array.Copy(items, 0, temp, 0, count);

			// The old array is cleared only after its elements are copied into temp.
			CleanArray();

			items = temp;
		}

		/// <summary>
		/// Increases the capacity of this <see cref="ExpressionCollection"/> to
		/// <paramref name="minimumCapacity"/>.
		/// </summary>
		/// <param name="minimumCapacity">
		/// The new capacity for this <see cref="ExpressionCollection"/>.
		/// </param>
		private void EnsureCapacityMinimum(int minimumCapacity)
		{
			IExpression[] temp = new IExpression[minimumCapacity];
			// Items is null only while count is 0, so the copy below then moves nothing.
			if (items == null)
			{
				items = new IExpression[minimumCapacity];
			}
			Array.Copy(items, 0, temp, 0, count);

			CleanArray();

			items = temp;
		}

		/// <summary>
		/// Cleans up the underlying array by setting all the values in the
		/// array to <b>null</b>. This is used so the GC can reclaim whatever was
		/// being used.
		/// </summary>
		private void CleanArray()
		{
			if (items != null)
			{
				int itemLength = items.Length;

				if (itemLength > 0)
				{
					for (int i = 0; i < itemLength; i++)
					{
						items[i] = null;
					}
				}

				// Callers must assign a new array afterwards, because items is left null.
				items = null;
			}
		}

		#endregion
	}
}
