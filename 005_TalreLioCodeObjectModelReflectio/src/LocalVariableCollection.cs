/*
 * Keeps local variables in an array plus a separate count, so only the first Count slots hold
 * items. Add grows the array one slot at a time, and AddRange resizes it to the exact new total.
 * SearchByLineAndColumn binary-searches the stored variables for the one whose region contains a
 * position, using PointRegionComparer.
 */
using System;
using System.Collections;
using System.Drawing;

namespace TalreLio.CodeObjectModel.Reflection
{
	public sealed class LocalVariableCollection
	{
		/// <summary>
		/// Backing store; null until the first Add, AddRange or Clear unless the sized constructor
		/// ran.
		/// </summary>
		ILocalVariable[] variables;
		int count;

		public LocalVariableCollection()
		{
		}

		public LocalVariableCollection(int initialCapacity)
		{
			variables = new ILocalVariable[initialCapacity];
		}

		/// <summary>
		/// Hands out the backing array itself, not a copy, so slots past Count are visible too.
		/// </summary>
		internal ILocalVariable[] GetInternalArray()
		{
			return this.variables;
		}

		public void Add(ILocalVariable value)
		{
			if (value == null)
				return;

			// The first Add replaces any array with one of InitialArrayCapacity (1) slots; later,
			// a full array grows by one, e.g. a third Add on length 2 gives length 3.
			if (this.count == 0)
				this.variables = new ILocalVariable[InitialArrayCapacity];
			else if (count == this.variables.Length)
				ResizeArray();

			this.variables[count] = value;
			count++;
		}

		public void AddRange(LocalVariableCollection items)
		{
			if (items == null)
				return;

			int newItemCount = items.Count;
			if (newItemCount == 0)
				return;

			ILocalVariable[] newMembers = items.GetInternalArray();
			if (newMembers == null)
				return;
			// Adding a collection to itself needs a clone, because the resize below nulls the very
			// array being copied from.
			if (newMembers == this.variables)
				newMembers = (ILocalVariable[])newMembers.Clone();

			// Capacity becomes exactly count + newItemCount, e.g. 3 stored plus 2 new in a
			// length-3 array resizes to 5.
			if (this.count == 0)
				ResizeArray(newItemCount);
			else if (this.variables.Length < this.count + newItemCount)
				ResizeArray(this.count + newItemCount);

			Array.Copy(newMembers, 0, this.variables, this.count, newItemCount);
			this.count += newItemCount;
		}

		public int Count
		{
			get { return this.count; }
		}

		public ILocalVariable this[int index]
		{
			get { return this.variables[index]; }
		}

		public void Clear()
		{
			DropArray();
			this.variables = new ILocalVariable[InitialArrayCapacity];
			this.count = 0;
		}

		public int IndexOf(ILocalVariable variable)
		{
			if (this.variables != null)
				return System.Array.IndexOf(this.variables, variable);

			return -1;
		}

		public ILocalVariable SearchByLineAndColumn(int line, int column)
		{
			if (this.count == 0)
				return null;

			// The Point is built as (column, line), so the comparer's X is the column and Y the
			// line.
			int result = System.Array.BinarySearch(this.variables, 0, this.count, new Point(column, line), new PointRegionComparer());
			if (result >= 0 && result < this.count)
				return this.variables[result];

			return null;
		}

		void ResizeArray()
		{
			ILocalVariable[] newArray = new ILocalVariable[this.variables.Length + 1];
			System.Array.Copy(this.variables, 0, newArray, 0, this.count);

			DropArray();

			this.variables = newArray;
		}

		void ResizeArray(int capacity)
		{
			ILocalVariable[] newArray = new ILocalVariable[capacity];
			// With no array yet, an empty one serves as the copy source for the count (0) items.
			if (this.variables == null)
				this.variables = new ILocalVariable[capacity];

			System.Array.Copy(this.variables, 0, newArray, 0, this.count);

			DropArray();

			this.variables = newArray;
		}

		void DropArray()
		{
			if (this.variables != null)
			{
				int length = this.variables.Length;
				if (length > 0)
				{
					for (int index = 0; index < length; index++)
						this.variables[index] = null;
				}
				this.variables = null;
			}
		}

		// ReSharper disable InconsistentNaming
#pragma warning disable 169
		const int InitialArrayCapacity = 1;
#pragma warning restore 169
		// ReSharper restore InconsistentNaming

		sealed class PointRegionComparer : IComparer
		{
			/// <summary>
			/// Expects the array element as a and the searched Point as b; the region's
			/// IsInsideRegion result is the comparison, with 0 meaning the point lies inside.
			/// </summary>
			public int Compare(object a, object b)
			{
				if (a == null) return -1;
				int x = ((Point)b).X;
				int y = ((Point)b).Y;
				return ((ILocalVariable)a).Region.IsInsideRegion(x, y);
			}
		}
	}
}
