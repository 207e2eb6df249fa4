using System;
using System.Collections;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Represents an <c>Int32</c> collection.
    /// </summary>
    [Serializable]
	public sealed class IntCollection : CollectionBase
	{
        /// <summary>
        /// Initializes a new instance of the <c>IntCollection</c> class.
        /// </summary>
		public IntCollection()
		{
		}

        /// <summary>
        /// Gets or sets the element at the specified index. The collection grows with zeros when the index is beyond its end.
        /// </summary>
        /// <param name="index">Zero-based index.</param>
        public int this[int index]
        {
            // Reading past the end also grows the list. With Count 3 and index 5 the loop adds
            // three zeros, so Count becomes 6 and the getter returns 0.
            get
            {
                if (index >= List.Count)
				{
					// The loop runs index - Count + 1 times, which makes index the last valid
					// position. A negative index skips the loop, and List then throws.
					for (int i = index - List.Count; i >= 0; i--)
						List.Add(0);
				}
				// Unboxing is valid because OnValidate lets only boxed Int32 values into the list.
				return (int)List[index];
            }
            set
            {
                // The setter pads with zeros in the same way, so the assignment below lands on an
                // existing slot instead of throwing.
                if (index >= List.Count)
				{
					for (int i = index - List.Count; i >= 0; i--)
						List.Add(0);
				}
				List[index] = value;
            }
        }

        /// <summary>
        /// Adds an element with the specified value to the end of this collection.
        /// </summary>
        /// <param name="value">The <c>Int32</c> to add.</param>
        public void Add(int value)
        {
            // The position that List.Add returns is not needed.
            int index = List.Add(value);
        }

        /// <summary>
        /// Inserts an element into this collection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which value should be inserted.</param>
        /// <param name="value">The <c>Int32</c> to insert.</param>
        public void Insert(int index, int value)
        {
            List.Insert(index, value);
        }

		/// <summary>
		/// Returns the zero-based index of the first occurrence of a value in this collection.
		/// </summary>
		/// <param name="value">The <c>Int32</c> to locate in this collection.</param>
		/// <returns>The index of value if found in this collection; otherwise, -1.</returns>
        public int IndexOf(int value)
		{
            return List.IndexOf(value);
		}

		/// <summary>
		/// Removes the first occurrence of the specified value from this collection.
		/// </summary>
		/// <param name="index">The <c>Int32</c> value to remove.</param>
		public void Remove(int index)
        {
            // This removes the first element equal to the argument, not the element at that
            // position. If the value is absent, nothing changes.
            List.Remove(index);
        }

		/// <summary>
		/// Determines whether a specified element appears in this collection.
		/// </summary>
		/// <param name="index">The <c>Int32</c> to locate in this collection.</param>
		/// <returns>true if value is found in this collection; otherwise, false.</returns>
        public bool Contains(int index)
		{
			return List.Contains(index);
		}

		/// <summary>
		/// Performs additional custom processes when inserting a new element into the collection.
		/// </summary> 
		/// <param name="index">The zero-based index at which to insert value.</param>
		/// <param name="value">The <c>Int32</c> to insert. The value is always valid and is not a <see langword="null"/> reference.</param>
		protected override void OnInsert(int index, object value)
		{
			// CollectionBase calls this hook before each insert. Any non-Int32 object added
			// through the IList interface is rejected here.
			if (value.GetType() != typeof(int))
				throw new ArgumentException("value must be of type int.", "value");    
		}

		/// <summary>
		/// Performs additional custom processes when removing an element from this collection.
		/// </summary> 
		/// <param name="index">The zero-based index at which value can be found.</param>
		/// <param name="value">The <c>Int32</c> to remove. The value is always valid and is not a <see langword="null"/> reference.</param>
		protected override void OnRemove(int index, object value)
		{
			if (value.GetType() != typeof(int))
				throw new ArgumentException("value must be of type int.", "value");    
		}

		/// <summary>
		/// Performs additional custom processes when setting a value in this collection.
		/// </summary> 
		/// <param name="index">The zero-based index at which oldValue can be found.</param>
		/// <param name="oldValue">The value to replace with newValue.</param>
		/// <param name="newValue">The new value of the element at index.</param>
		protected override void OnSet(int index, object oldValue, object newValue)
		{
            if (newValue.GetType() != typeof(int))
				throw new ArgumentException("newValue must be of type int.", "newValue");    
		}

		/// <summary>
		/// Performs additional custom processes when validating a value.
		/// </summary> 
		/// <param name="value">The object to validate. The value is always valid and is not a <see langword="null"/> reference.</param>
		protected override void OnValidate(object value)
		{
			// CollectionBase calls OnValidate before Insert, Set and Remove, so this is the check
			// that guards every entry point.
			if (value.GetType() != typeof(int))
				throw new ArgumentException("value must be of type int.");    
		}
	}
}
