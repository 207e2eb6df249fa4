/*
 * Keeps using entries in insertion order in an array whose first count slots are in use, and skips
 * null values on Add. A single Add grows the array by one slot, while AddRange grows it once to
 * count plus the incoming length and copies the block in. GetElements returns the live backing
 * array, which growth and Clear null out slot by slot, so a self-add is taken from a clone.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
	public sealed class UsingCollection
	{
		private const int DefaultCapacity = 1;

		private IUsing[] array;
		private int count;

		public UsingCollection()
		{
		}

		public UsingCollection(int initialCapacity)
		{
			array = new IUsing[initialCapacity];
		}

		internal
		IUsing[]
		GetElements()
		{
			return
				array;
		}

		public
		void
		Add(IUsing value)
		{
			if (value == null)
			{
				return;
			}
			if (count == 0)
			{
				array = new IUsing[1];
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
		AddRange(UsingCollection items)
		{
			if (items != null)
			{
				int length =
					items.Count;
				if (length == 0)
				{
					return;
				}
				IUsing[] itemsArray =
					items.GetElements();
				if (itemsArray == null)
				{
					return;
				}
				if (itemsArray == array)
				{
					itemsArray = (IUsing[])itemsArray.Clone();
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
				// Example: with count 2, capacity 2 and 3 incoming usings, the array was grown to
				// 5, the block lands at index 2, and count becomes 5.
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
		IUsing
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
			// After Clear the array is null, so the next Add sees count zero and allocates a new
			// array.
			CleanPrivateArray();
			count = 0;
		}

		private
		void
		EnsureCapacity()
		{
			IUsing[] array2 =
				new IUsing[array.Length + DefaultCapacity];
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
			IUsing[] array2 =
				new IUsing[newCapacity];
			if (array == null)
			{
				array = new IUsing[newCapacity];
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
