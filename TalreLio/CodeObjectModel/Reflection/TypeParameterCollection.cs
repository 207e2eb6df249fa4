using System;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Represents a <see cref="ITypeParameter"/> collection.
    /// </summary>
	public sealed class TypeParameterCollection
	{
        /// <summary />
        private ITypeParameter[] m_Parameters;
        /// <summary />
        private int m_Count;

        /// <summary />
        private const int DefaultCapacity = 1;

        /// <summary>
        /// Initializes a new instance of the <c>TypeParameterCollection</c> class.
        /// </summary>
        public TypeParameterCollection()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <c>TypeParameterCollection</c> class with the specified capacity.
        /// </summary>
        /// <param name="initialCapacity">The initial capacity.</param>
        public TypeParameterCollection(int initialCapacity)
        {
            m_Parameters = new ITypeParameter[initialCapacity];
        }

        /// <summary>
        /// This returns the internal array itself, not a copy. It may be longer than Count, so
        /// callers must read only the first Count entries.
        /// </summary>
        internal ITypeParameter[] GetArray()
        {
            return m_Parameters;
        }

        /// <summary>
		/// Adds an element with the specified value to the end of this collection.
		/// </summary>
        /// <param name="value">The <see cref="ITypeParameter"/> to add.</param>
		public void Add(ITypeParameter value)
		{
            if (value == null)
            {
                return;
            }

            if (m_Count == 0)
            { 
                // The array starts with a single slot.
                m_Parameters = new ITypeParameter[DefaultCapacity];
            }
            else if (m_Count == m_Parameters.Length)
            { 
                // The array grows by one slot each time it is full, so each add past the first
                // copies the whole array.
                AddItem();
            }

            // Append
            m_Parameters[m_Count] = value;
            m_Count++;
        }

		/// <summary>
		/// Adds the specified items to the end of the existing list of items in this collection.
		/// </summary>
		/// <param name="parameters">The <see cref="TypeParameterCollection"/> to add.</param>
        public void AddRange(TypeParameterCollection parameters)
		{
            if (parameters == null)
            {
                return;
            }

            // The number of items to copy comes from Count, not from the source array length,
            // because the source array may have unused trailing slots.
            int length = parameters.Count;
            ITypeParameter[] collection = parameters.GetArray();
            // A source that has never held an item has no array, and nothing is appended from it.
            if (collection == null)
            {
                return;
            }
            if (collection == m_Parameters)
            {
                collection = (ITypeParameter[])collection.Clone();
            }

            if (m_Count == 0)
            {
                // When this collection is empty, the new array is sized to the source array
                // length, which is at least the source Count.
                AddItem(collection.Length);
            }
            else
            {
                // Resize when needed
                if (m_Parameters.Length < m_Count + length)
                {
                    // The array is resized only when the existing free slots cannot hold the
                    // incoming items.
                    AddItem(m_Count + collection.Length);
                }
            }

            // Append
            Array.Copy(collection, 0, m_Parameters, m_Count, length);
            m_Count += length;
        }

		/// <summary>
		/// Gets the number of elements actually contained in the collection.
		/// </summary>
		public int Count
		{
			get
			{ 
                return m_Count;
			}
		}

		/// <summary>
		/// Gets the element at the specified index.
		/// </summary>
		/// <param name="index">Index.</param>
        public ITypeParameter this[int index]
		{
			get
			{
                return m_Parameters[index];
			}
		}

		/// <summary>
		/// Removes all elements from this collection.
		/// </summary>
		public void Clear()
		{
			DestroyCollection();
            m_Count = 0;
        }

		/// <summary>
		/// Increases the capacity of this collection by one element.
		/// </summary>
		private void AddItem()
		{
            // The array grows by exactly one slot.
            ITypeParameter[] parameters = new ITypeParameter[m_Parameters.Length + 1];
            Array.Copy(m_Parameters, 0, parameters, 0, m_Parameters.Length);

			DestroyCollection();

            m_Parameters = parameters;
		}

        /// <summary>
        /// Resizes this collection to the specified length.
        /// </summary>
        private void AddItem(int length)
        {
            ITypeParameter[] parameters = new ITypeParameter[length];
            // When no array exists yet, an empty one of the same length is created so that the
            // copy below has a source. With m_Count at 0 the copy moves nothing.
            if (m_Parameters == null)
            {
                m_Parameters = new ITypeParameter[length];
            }
            Array.Copy(m_Parameters, 0, parameters, 0, m_Count);
            DestroyCollection();
            m_Parameters = parameters;
        }

		/// <summary>
		/// Destroys this collection.
		/// </summary>
		private void DestroyCollection()
		{
			if (m_Parameters != null)
			{ 
				int length = m_Parameters.Length;
				if (length > 0)
				{ 
					for (int i = 0; i < length; i++)
					{ 
						m_Parameters[i] = null;
					}
				}
                m_Parameters = null;
			}
        }
    }
}
