using System;

namespace TalreLio.CodeObjectModel.Reflection
{
	/// <summary>
	/// Stack of preprocessor conditional levels; Clone deep-copies the entries so that each branch
	/// of parsing can change its own copy.
	/// </summary>
	public sealed class PreprocessingConditionalStack : ICloneable
	{
		const int MinExpansionFactor = 1;

		PpConditional[] array;
		/// <summary>
		/// count and top rise and fall together on Push, but Pop lowers only top, so count keeps
		/// its highest value until Clear.
		/// </summary>
		int count = 0;
		int top = -1;

		public PreprocessingConditionalStack()
		{
		}

		public PreprocessingConditionalStack(int initialCapacity)
		{
			array = new PpConditional[initialCapacity];
		}

		/// <summary>
		/// Replaces the backing array with clones of the first count entries; a null array leaves
		/// the stack unchanged.
		/// </summary>
		public void SetArray(PpConditional[] array, int count)
		{
			if (array == null)
				return;
			this.array = new PpConditional[count];
			for (int i = 0; i < count; ++i) {
				var item = array[i];
				if (item != null)
					this.array[i] = (PpConditional)item.Clone();
			}
		}

		public void Push(PpConditional value)
		{
			if (count == 0) {
				// A stack that has never held an item allocates an array on its first push.
				array = new PpConditional[1];
			}
			else if (count == array.Length) {
				// Grows by MinExpansionFactor, one slot at a time, so n pushes copy about n*n/2
				// entries in total.
				Expand();
			}
			array[++top] = value;
			++count;
		}

		/// <summary>
		///   Return the number of items in the Stack.
		/// </summary>
		public int Count {
			// Derived from top, so it drops on Pop, unlike count.
			get {
				return top + 1;
			}
		}

		/// <summary>
		///   Return the item at the top of the stack, don't remove it.
		/// </summary>
		public PpConditional Peek()
		{
			if (top >= 0) {
				return array[top];
			} else {
				return null;
			}
		}

		/// <summary>
		///   Return the item offset positions down from the top of the stack,
		///   don't remove it.
		/// </summary>
		public PpConditional Peek(int offset)
		{
			// Offset 0 is the top item; an offset at or beyond the current depth gives null.
			if (count > offset) {
				if (top + 1 > offset) {
					return array[top - offset];
				}
			}
			return null;
		}

		/// <summary>
		///   Return the item at the top of the stack, remove it from the Stack.
		/// </summary>
		public PpConditional Pop()
		{
			if (top >= 0) {
				// The popped slot is not cleared, so the array still holds a reference to the
				// item.
				return array[top--];
			} else {
				return null;
			}
		}

		/// <summary>
		///   Remove all objects from the Stack.
		/// </summary>
		public void Clear()
		{
			FreeArray();
			// After Clear a one-slot array is allocated, so a later Push can store into it.
			array = new PpConditional[1];
			top = -1;
			count = 0;
		}

		#region Private methods and bookkeeping
		void Expand()
		{
			PpConditional[] newArray = new PpConditional[array.Length + MinExpansionFactor];
			System.Array.Copy(array, 0, newArray, 0, count);
			FreeArray();
			array = newArray;
		}

		void FreeArray()
		{
			if (array != null) {
				int len = array.Length;
				if (len > 0) {
					for (int i = 0; i < len; ++i) {
						array[i] = null;
					}
				}
				array = null;
			}
		}
		#endregion

		public PreprocessingConditionalStack Clone()
		{
			// The memberwise copy shares the array, so SetArray has to replace it before the two
			// stacks can diverge.
			PreprocessingConditionalStack cloned = (PreprocessingConditionalStack)MemberwiseClone();
			cloned.SetArray(array, count);
			return cloned;
		}

		object ICloneable.Clone()
		{
			// Through ICloneable too the clone gets its own array, as with the public Clone.
			return Clone();
		}
	}
}
