/*
 * Holds using members in an array filled from the front and ignores null on Add. Add grows the
 * array by a single slot when it is full, and AddRange grows it to exactly the combined size; each
 * growth clears the old array's slots before releasing it. Because GetElements exposes that live
 * array, AddRange clones it when both sides are the same collection. PartialCleanup goes through
 * the stored members and calls PartialCleanup on each.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
	public sealed class UsingMemberCollection
	{
		private const int DefaultCapacity = 1;

		private IUsingMember[] array;
		private int count;

		public UsingMemberCollection()
		{
		}

		public UsingMemberCollection(int initialCapacity)
		{
			array = new IUsingMember[initialCapacity];
		}

		/// <summary>
		/// Returns null before the first Add or after Clear.
		/// </summary>
		internal
		IUsingMember[]
		GetElements()
		{
			return
				array;
		}

		public
		void
		Add(IUsingMember value)
		{
			if (value == null)
			{
				return;
			}
			if (count == 0)
			{
				array = new IUsingMember[1];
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
		AddRange(UsingMemberCollection items)
		{
			if (items != null)
			{
				int length =
					items.Count;
				if (length == 0)
				{
					return;
				}
				IUsingMember[] itemsArray =
					items.GetElements();
				if (itemsArray == null)
				{
					return;
				}
				if (itemsArray == array)
				{
					itemsArray = (IUsingMember[])itemsArray.Clone();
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
				System.Array.Copy(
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
		IUsingMember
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
		PartialCleanup()
		{
			if (count > 0)
			{
				for (int i = 0; i < count; i++)
				{
					array[i].PartialCleanup();
				}
			}
		}

		public
		void
		Clear()
		{
			CleanPrivateArray();
			count = 0;
		}

		private
		void
		EnsureCapacity()
		{
			IUsingMember[] array2 =
				new IUsingMember[array.Length + DefaultCapacity];
			System.Array.Copy(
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
			IUsingMember[] array2 =
				new IUsingMember[newCapacity];
			// With no array yet, a zero-length copy still needs a non-null source, so a temporary
			// array of the requested size is made.
			if (array == null)
			{
				array = new IUsingMember[newCapacity];
			}
			System.Array.Copy(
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
				// Every slot is nulled, not just the first count, before the reference is dropped.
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
	}
}
