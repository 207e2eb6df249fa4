using System;
using System.Collections;
using System.Drawing;
using System.IO;

using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeObjectModel.Reflection
{
	/// <summary>
	/// A collection of statements.
	/// </summary>
	public sealed class StatementCollection
	{
		#region Constants - private

		/// <summary>
		/// The minimum capacity of this <see cref="StatementCollection"/>.
		/// </summary>
		private const int MinimumCapacity = 1;

		#endregion

		#region Fields - private

		/// <summary>
		/// The underlying array for this <see cref="StatementCollection"/>.
		/// </summary>
		private IStatement[] items;
		/// <summary>
		/// The number of elements currently in this <see cref="StatementCollection"/>.
		/// </summary>
		private int count;

		#endregion

		#region Constructors - public

		/// <summary>
		/// Creates a new <see cref="StatementCollection"/> instance.
		/// </summary>
		public StatementCollection()
		{
		}

		/// <summary>
		/// Creates a new, initialized <see cref="StatementCollection"/> instance.
		/// </summary>
		/// <param name="initialCapacity">The initial capacity of the underlying array.</param>
		public StatementCollection(int initialCapacity)
		{
			items = new IStatement[initialCapacity];
		}

		public System.Collections.Generic.IEnumerator<IStatement> GetEnumerator()
		{
			// The statements in order, as foreach over the collection reads them.
			for (int index = 0; index < count; index++)
			{
				yield return items[index];
			}
		}

		#endregion

		#region MehtodsPublic

		/// <summary>
		/// Gets the underlying IStatement array.
		/// </summary>
		/// <returns>
		/// The underlying <see cref="IStatement"/> array, which may be longer
		/// than <see cref="Count"/>.
		/// </returns>
		public IStatement[] GetArray()
		{
			// Callers must use Count, not the array length, to bound reads. AddRange relies on
			// this.
			return items;
		}

		/// <summary>
		/// Adds the specified <see cref="IStatement"/> to this <see cref="StatementCollection"/>. The
		/// <see cref="IStatement"/> will end up at the end of the <see cref="StatementCollection"/>
		/// after this method is called.
		/// </summary>
		/// <param name="value">The <see cref="IStatement"/> to add.</param>
		public void Add(IStatement value)
		{
			if (value == null)
			{
				return;
			}

			if (this.count == 0)
			{
				this.items = new IStatement[MinimumCapacity];
			}
			else if (this.count == this.items.Length)
			{
				EnsureCapacityAutoIncrement();
			}

			this.items[this.count] = value;
			this.count++;
		}

		/// <summary>
		/// Adds all of the <see cref="IStatement"/> instances in the specified
		/// <see cref="StatementCollection"/> to the end of this
		/// <see cref="StatementCollection"/>.
		/// </summary>
		/// <param name="items">
		/// The <see cref="StatementCollection"/> containing the items to append
		/// to this <see cref="StatementCollection"/>.
		/// </param>
		public void AddRange(StatementCollection items)
		{
			if (items != null)
			{
				int itemsCount = items.Count;

				if (itemsCount == 0)
				{
					return;
				}

				IStatement[] temp = items.GetArray();

				// assumes items contains enough items
				if (temp == null)
				{
					return;
				}
				if (temp == this.items)
				{
					temp = (IStatement[])temp.Clone();
				}

				if (count == 0)
				{
					EnsureCapacityMinimum(itemsCount);
				}
				else if (this.items.Length < count + itemsCount)
				{
					EnsureCapacityMinimum(count + itemsCount);
				}
				// Copies only itemsCount entries, ignoring the unused tail of the source array.
				Array.Copy(temp, 0, this.items, count, itemsCount);

				count = count + itemsCount;
			}
		}

		/// <summary>
		/// Gets the number of items in this <see cref="StatementCollection"/>.
		/// </summary>
		public int Count
		{
			get { return count; }
		}

		/// <summary>
		/// Gets the <see cref="IStatement"/> instance at the specified index
		/// in this <see cref="StatementCollection"/>.
		/// </summary>
		public IStatement this[int index]
		{
			// Unlike ExpressionCollection, this indexer has no null check for the never-allocated
			// case.
			get { return items[index]; }
		}

		/// <summary>
		/// Removes all of the items in this <see cref="StatementCollection"/>, and
		/// resets the capacity.
		/// </summary>
		public void Clear()
		{
			CleanArray();

			items = new IStatement[MinimumCapacity];
			count = 0;
		}

		/// <summary>
		/// Cleans up all underlying items of this instance.
		/// </summary>
		public void Cleanup()
		{
			if (this.count > 0)
			{
				for (int i = 0; i < this.count; i++)
				{
					this.items[i].Cleanup();
				}
			}
		}

		public void Serialize(BinaryWriter writer)
		{
			// An empty collection writes nothing, not even a zero count.
			if ((this.count != 0))
			{
				writer.Write(this.count);
				for (int i = 0; (i < this.count); i = (i + 1))
				{
					this.items[i].Serialize(writer);
				}
			}
		}

		/// <summary>
		/// Gets the index in this <see cref="StatementCollection"/>
		/// that the specified statement is located at. This index is zero-based.
		/// If the speicified statement is not found in this <see cref="StatementCollection"/>,
		/// <c>-1</c> is returned.
		/// </summary>
		/// <param name="statement">
		/// The <see cref="IStatement"/> to get the index of
		/// within this <see cref="StatementCollection"/>.
		/// </param>
		/// <returns>
		/// The index of the given <paramref name="statement"/> into this
		/// <see cref="StatementCollection"/>; or <c>-1</c> if
		/// <paramref name="statement"/> could not be found.
		/// </returns>
		public int IndexOf(IStatement statement)
		{
			if (items != null)
			{
				return Array.IndexOf(items, statement);
			}

			return -1;
		}

		/// <summary>
		/// Performs a binary search in this <see cref="StatementCollection"/> for the
		/// <see cref="IStatement"/> whose region contains the specified position.
		/// </summary>
		/// <param name="line">The line of the statement to find.</param>
		/// <param name="column">The column of the statement to find.</param>
		/// <returns>
		/// The <see cref="IStatement"/> at the specified <paramref name="line"/> and
		/// <paramref name="column"/> or <see langword="null"/> if no
		/// <see cref="IStatement"/> was found at the specified <paramref name="column"/>
		/// and <paramref name="line"/>.
		/// </returns>
		public IStatement SearchByLineAndColumn(int line, int column)
		{
			if (count == 0)
			{
				return null;
			}

			// The binary search requires statements ordered by position with non-overlapping
			// regions. Only the first count slots are searched, and the point holds the column as
			// X and the line as Y.
			int found = Array.BinarySearch(items,
				0,
				count,
				new Point(column, line),
				new StatementPointComparer());

			// BinarySearch returns a negative value when no region contains the point.
			if (found >= 0 && found < count)
			{
				return items[found];
			}

			return null;
		}

		#endregion

		#region MethodsPrivate

		/// <summary>
		/// Increases the capacity of this <see cref="StatementCollection"/> by
		/// incrementing it by 1.
		/// </summary>
		private void EnsureCapacityAutoIncrement()
		{
			// +1 increment
			IStatement[] temp = new IStatement[items.Length + 1];
			Array.Copy(items, 0, temp, 0, count);

			CleanArray();

			items = temp;
		}

		/// <summary>
		/// Increases the capacity of this <see cref="StatementCollection"/> to
		/// <paramref name="minimumCapacity"/>.
		/// </summary>
		/// <param name="minimumCapacity">
		/// The new capacity for this <see cref="StatementCollection"/>.
		/// </param>
		private void EnsureCapacityMinimum(int minimumCapacity)
		{
			IStatement[] temp = new IStatement[minimumCapacity];
			if (items == null)
			{
				items = new IStatement[minimumCapacity];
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

				items = null;
			}
		}

		#endregion

		#region StatementPointComparer

		/// <summary>
		/// Compares an <see cref="IStatement"/> with a <see cref="Point"/> holding
		/// a column and a line, using the region of the statement.
		/// </summary>
		private sealed class StatementPointComparer : IComparer
		{
			int IComparer.Compare(object x, object y)
			{
				// A null element sorts before every position.
				if (x == null)
				{
					return -1;
				}

				IRegion region = ((IStatement)x).Region;
				Point point = (Point)y;

				// The sign from IsInsideRegion steers the search, and 0 means the position lies
				// inside the statement's region.
				return region.IsInsideRegion(point.X, point.Y);
			}
		}

		#endregion
	}
}
