/*
 * Holds return types in an ordered array, and the parameterless Add lets it keep null placeholders
 * so that Clone preserves positions. Single items grow the array one slot at a time, and ranges
 * grow it to the exact total. GetArray exposes the live array when it is exactly full and a
 * trimmed copy otherwise, which is why AddRange guards against receiving its own storage. Cleanup,
 * PartialCleanup and Serialize call the matching method on each stored element in turn.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
	public sealed class ReturnTypeCollection : System.ICloneable
	{
		const int DefaultCapacity = 1;

		IReturnType[] array;
		int count;

		public ReturnTypeCollection()
		{
		}

		public ReturnTypeCollection(int initialCapacity)
		{
			array = new IReturnType[initialCapacity];
		}

		public
		IReturnType[]
		GetArray()
		{
			if (array != null)
			{
				if (count == array.Length)
				{
					return
						array;
				}
				IReturnType[] copy =
					new IReturnType[count];
				System.Array.Copy(array, 0, copy, 0, count);
				return
					copy;
			}
			return
				null;
		}

		/// <summary>
		/// Appends a null slot, which Clone uses to copy a null entry without shifting the entries
		/// after it.
		/// </summary>
		public
		void
		Add()
		{
			if (count == 0)
			{
				array = new IReturnType[1];
			}
			else if (count == array.Length)
			{
				EnsureCapacity();
			}
			array[count] = null;
			count++;
		}

		public
		void
		Add(IReturnType value)
		{
			if (value == null)
			{
				return;
			}
			if (count == 0)
			{
				array = new IReturnType[1];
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
		AddRange(ReturnTypeCollection items)
		{
			if (items != null)
			{
				int length =
					items.Count;
				if (length == 0)
				{
					return;
				}
				IReturnType[] itemsArray =
					items.GetArray();
				if (itemsArray == null)
				{
					return;
				}
				// GetArray returns this same array when it is full, and growing would null its
				// slots before copying, so a self-add works from a clone.
				if (itemsArray == array)
				{
					itemsArray = (IReturnType[])itemsArray.Clone();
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
		IReturnType
		this[int index]
		{
			get
			{
				if (array != null)
				{
					return
						array[index];
				}
				return
					null;
			}
			// Writes only within the used range: an index at or past count, or an array that was
			// never allocated, is ignored without error.
			set
			{
				if (array != null)
				{
					if (index < count)
					{
						array[index] = value;
					}
				}
			}
		}

		public
		void
		Clear()
		{
			CleanPrivateArray();
			// Leaves a fresh one-slot array in place of the released one rather than null.
			array = new IReturnType[1];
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
		Serialize(System.IO.BinaryWriter writer)
		{
			// An empty collection writes nothing at all, not even a zero count. Otherwise the
			// count is written before the elements.
			if (count > 0)
			{
				writer.Write(count);
				for (int i = 0; i < count; i++)
				{
					array[i].Serialize(writer);
				}
			}
		}

		private
		void
		EnsureCapacity()
		{
			IReturnType[] array2 =
				new IReturnType[array.Length + DefaultCapacity];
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
			IReturnType[] array2 =
				new IReturnType[newCapacity];
			if (array == null)
			{
				array = new IReturnType[newCapacity];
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

		public
		object
		Clone()
		{
			// Makes a deep copy in which each non-null element is cloned and each null slot stays
			// null at the same index, e.g. [a, null, b] becomes [a', null, b'] with count 3.
			ReturnTypeCollection newObj =
				new ReturnTypeCollection(
					count);
			if (array != null)
			{			
				for (int i = 0; i < count; i++)
				{
					if (array[i] != null)
					{
						newObj.Add(
							(IReturnType)array[i].Clone());
					}
					else
					{
						newObj.Add();
					}
				}
			}
			return
				newObj;
		}
	}
}
