/*
 * Keeps variables in an ordered array that grows as Add and AddRange append, and lets callers
 * enumerate, index, search and filter them. GetArray always hands back a copy, so AddRange needs
 * no guard against adding the collection to itself. SearchByLineAndColumn binary-searches the used
 * part with a comparer that asks each variable's region about the probe position, so it needs the
 * variables ordered by region. Remove and RemoveByProjectFile build a filtered array of the same
 * capacity and swap it in.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
	using System;
	using System.Drawing;

	public sealed class VariableCollection
	{
		const int DefaultCapacity = 1;
		IVariable[] array;
		int count;

		public VariableCollection()
		{
		}

		public System.Collections.Generic.IEnumerator<IVariable> GetEnumerator()
		{
			// The variables in order, as foreach over the collection reads them.
			for (int index = 0; index < count; index++)
			{
				yield return array[index];
			}
		}

		public VariableCollection(int initialCapacity)
		{
			array = new IVariable[initialCapacity];
		}

		public
		IVariable[]
		GetArray()
		{
			// Returns null if nothing was allocated; otherwise a copy of the used elements.
			if (array != null)
			{
				if (count == array.Length)
				{
					return
						(IVariable[])array.Clone();
				}
				IVariable[] copy =
					new IVariable[count];
				System.Array.Copy(array, 0, copy, 0, count);
				return
					copy;
			}
			return
				null;
		}

		public
		void
		Add(IVariable value)
		{
			if (value == null)
			{
				return;
			}
			if (count == 0)
			{
				array = new IVariable[1];
			}
			else if (count == array.Length)
			{
				EnsureCapacity();
			}
			array[count] = value;
			count++;
		}
		public
		void
		AddRange(VariableCollection items)
		{
			if (items != null)
			{
				int length =
					items.Count;
				if (length == 0)
				{
					return;
				}
				IVariable[] itemsArray =
					items.GetArray();
				if (itemsArray == null)
				{
					return;
				}
				if (count == 0)
				{
					EnsureCapacity(
						length);
				}
				else if (array.Length < (count + length))
				{
					EnsureCapacity(
						count + length);
				}
				Array.Copy(
					itemsArray,
					0,
					array,
					count,
					length);
				count += length;
			}
		}

		public
		int
		Count
		{
			get
			{
				return
					count;
			}
		}

		public
		IVariable
		this[int index]
		{
			get
			{
				return
					array[index];
			}
		}

		public
		void
		Clear()
		{
			CleanPrivateArray();
			array = new IVariable[1];
			count = 0;
		}

		public
		void
		Cleanup()
		{
			if (count > 0)
			{
				for (int i = 0; i < count; i++)
				{
					array[i].Cleanup();
				}
			}
		}

		public
		void
		Serialize(System.IO.BinaryWriter writer)
		{
			if (count > 0)
			{
				writer.Write(count);
				for (int i = 0; i < count; i++)
				{
					array[i].Serialize(writer);
				}
			}
		}

		/// <summary>
		/// Scans the whole backing array, not only the first count slots, using IVariable's default
		/// equality. Null input or no array gives -1.
		/// </summary>
		public
		int
		IndexOf(IVariable variable)
		{
			if (variable != null)
			{
				if (array != null)
				{
					return
						Array.IndexOf<IVariable>(array, variable);
				}
			}
			return
				-1;
		}

		public
		IVariable
		SearchByLineAndColumn(int line, int column)
		{
			if (count == 0)
			{
				return
					null;
			}
			// The probe Point carries the column as X and the line as Y. Array.BinarySearch
			// returns a negative value when nothing matches.
			int result =
				Array.BinarySearch(
					array,
					0,
					count,
					new Point(column, line),
					new RegionPointComparer());
			if (result >= 0 &&
				result < count)
			{
				return
					array[result];
			}
			return
				null;
		}

		/// <summary>
		/// Drops every element that is reference-equal to the given variable and keeps the rest in
		/// order: [a, b, a] minus a leaves [b] with count 1 and capacity 3.
		/// </summary>
		public
		void
		Remove(ILocalVariable variable)
		{
			if (count == 0)
			{
				return;
			}
			IVariable[] newArray =
				new IVariable[array.Length];
			int newCount = 0;
			for (int i = 0; i < count; i++)
			{
				IVariable current = array[i];
				if (current != variable)
				{
					newArray[newCount++] = current;
				}
			}
			CleanPrivateArray();
			array = newArray;
			count = newCount;
		}

		/// <summary>
		/// Keeps only variables whose Parent and ProjectFile are both present and whose ProjectFile
		/// is a different object from projectFile. Null entries, and entries lacking a Parent or
		/// ProjectFile, are dropped as well.
		/// </summary>
		public
		void
		RemoveByProjectFile(IProjectFile projectFile)
		{
			if (count == 0 ||
				array == null)
			{
				return;
			}
			IVariable[] newArray =
				new IVariable[array.Length];
			int newCount = 0;
			for (int i = 0; i < count; i++)
			{
				IVariable current = array[i];
				if (current != null)
				{
					if (current.Parent != null)
					{
						if (current.Parent.ProjectFile != null)
						{
							if (current.Parent.ProjectFile != projectFile)
							{
								newArray[newCount++] = current;
							}
						}
					}
				}
			}
			CleanPrivateArray();
			array = newArray;
			count = newCount;
		}

		private
		void
		EnsureCapacity()
		{
			IVariable[] array2 =
				new IVariable[array.Length + DefaultCapacity];
			Array.Copy(
				array,
				0,
				array2,
				0,
				count);
			CleanPrivateArray();
			array = array2;
		}

		private
		void
		EnsureCapacity(int newCapacity)
		{
			IVariable[] array2 =
				new IVariable[newCapacity];
			if (array == null)
			{
				array = new IVariable[newCapacity];
			}
			Array.Copy(
				array,
				0,
				array2,
				0,
				count);
			CleanPrivateArray();
			array = array2;
		}

		private
		void
		CleanPrivateArray()
		{
			if (array != null)
			{
				int length =
				array.Length;
				if (length > 0)
				{
					for (int i = 0; i < length; i++)
					{
						array[i] = null;
					}
				}
				array = null;
			}
		}

		private sealed class RegionPointComparer : System.Collections.IComparer
		{
			public RegionPointComparer()
			{
			}

			/// <summary>
			/// The element from the array arrives as x and the probe Point as y. The int from
			/// IsInsideRegion serves as the comparison sign, with zero counting as a match, and a
			/// null element sorts before the probe.
			/// </summary>
			int
			System.Collections.IComparer.Compare(object x, object y)
			{
				if (x == null)
				{
					return
						-1;
				}
				int l, c;
				IVariable v;
				Point p = (Point)y;
				l = p.Y;
				p =
					(Point)y;
				c =
					p.X;
				v =
					(IVariable)x;
				return
					v.Region.IsInsideRegion(
						l,
						c);
			}
		}
	}
}
