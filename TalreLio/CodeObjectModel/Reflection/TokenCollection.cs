using System;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Represents a <see cref="IToken"/> collection.
    /// </summary>
	public sealed class TokenCollection
	{
		/// <summary />
        private IToken[] m_Tokens;
		/// <summary />
		private int m_Count;
		/// <summary />
		private int m_Capacity = DefaultCapacity;

        /// <summary>
        /// Initializes a new instance of the <c>TokenCollection</c> class.
        /// </summary>
        public TokenCollection()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <c>TokenCollection</c> class with the specified capacity.
        /// </summary>
        /// <param name="capacity">The initial number of elements that the collection can contain.</param>
        public TokenCollection(int capacity)
		{
			// This value sets both the first array size and the step by which the array grows.
			m_Capacity = capacity;
		}

        /// <summary>
        /// Adds an element with the specified value to the end of this collection.
        /// </summary>
        /// <param name="value">An <see cref="IToken"/>.</param>
        public void Add(IToken value)
		{
			if (value == null)
				return;

			// The array is created lazily on the first add, and again after Clear or after
			// removing down to zero items, since those leave Count at 0.
			if (m_Count == 0)
			{ 
				m_Tokens = new IToken[m_Capacity];
			}
			else if (m_Count == m_Tokens.Length)
			{ 
				// When the array is full it grows by m_Capacity slots. For example, 10 becomes 20
				// and then 30.
				AddItem();
			}

			m_Tokens[m_Count++] = value;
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
        public IToken this[int index]
		{
			get
			{ 
				return m_Tokens[index];
			}
		}

        /// <summary>
        /// Removes the element at the specified index of this collection.
        /// </summary>
        /// <param name="index">The index of the element to remove.</param>
        public void RemoveAt(int index)
		{
			// An empty collection or an out-of-range index is ignored instead of raising an
			// exception.
			if (m_Count == 0)
				return;

			if (index <= -1 || index >= m_Count)
				return;

            // The new array keeps the old length, so capacity does not shrink on removal. Later
            // elements move down by one slot.
            int oldTokensLength = m_Tokens.Length;

			// create the new array
            IToken[] array = new IToken[oldTokensLength];

			// copy the first
			if (index > 0)
				Array.Copy(m_Tokens, 0, array, 0, index);

			// copy the second
			if (index < m_Count - 1)
				Array.Copy(m_Tokens, index + 1, array, index, oldTokensLength - index - 1);

			// destroy old collection
			DestroyCollection();

			// update the internal array
			m_Tokens = array;

			m_Count--;
		}

		/// <summary>
		/// Removes all elements from this collection.
		/// </summary>
		public void Clear()
		{
			// Count has to be reset as well, because Add recreates the array only when Count is 0.
			DestroyCollection();
			m_Count = 0;
		}

		/// <summary>
		/// Removes any unused portion of the memory buffer used by this collection.
		/// </summary>
		public void Trim()
		{
			if (m_Tokens != null)
			{
				// The array is copied only when it holds unused slots. An array that is already
				// exact is left as it is.
				if (m_Count != m_Tokens.Length)
				{
					IToken[] items = new IToken[m_Count];
					Array.Copy(m_Tokens, 0, items, 0, m_Count);

					DestroyCollection();
					m_Tokens = items;
				}
			}
		}

		/// <summary>
		/// Increases the capacity of this collection.
		/// </summary>
		private void AddItem()
		{
            // Capacity grows by a fixed step instead of doubling.
            IToken[] items = new IToken[m_Tokens.Length + m_Capacity];
			Array.Copy(m_Tokens, 0, items, 0, m_Tokens.Length);

			DestroyCollection();

			m_Tokens = items;
		}

		/// <summary>
		/// Destroys this collection.
		/// </summary>
		private void DestroyCollection()
		{
			if (m_Tokens != null)
			{ 
				int length = m_Tokens.Length;
				if (length > 0)
				{ 
					for (int i = 0; i < length; i++)
					{ 
						// Slots are nulled before the array is dropped.
						m_Tokens[i] = null;
					}
				}
				m_Tokens = null;
			}
		}

		/// <summary>
		/// Defines how many element are added when the collection must increment his capacity.
		/// </summary>
		private const int DefaultCapacity = 10;
	}
}
