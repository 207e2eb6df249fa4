using System;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Represents a <see cref="IPreprocessingExpression"/> collection.
    /// </summary>
	public sealed class PreprocessingExpressionCollection
	{
		/// <summary />
		private IPreprocessingExpression[] m_Items;
		/// <summary />
		private int m_Count;

        /// <summary>
        /// Initializes a new instance of the <c>PreprocessingExpressionCollection</c> class.
        /// </summary>
        public PreprocessingExpressionCollection()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <c>PreprocessingExpressionCollection</c> class with the specified capacity.
        /// </summary>
        /// <param name="initialCapacity">The initial capacity.</param>
        public PreprocessingExpressionCollection(int initialCapacity)
        {
            m_Items = new IPreprocessingExpression[initialCapacity];
        }

        /// <summary>
        /// When the array is exactly full, the internal array itself is returned. Otherwise the
        /// caller gets a copy trimmed to Count. The result is null if no array has ever been
        /// allocated.
        /// </summary>
        internal IPreprocessingExpression[] GetArray()
        {
            if (m_Items != null)
            {
                if (m_Count == m_Items.Length)
                {
                    return m_Items;
                }
                else
                {
                    IPreprocessingExpression[] items = new IPreprocessingExpression[m_Count];
                    Array.Copy(m_Items, 0, items, 0, m_Count);
                    return items;
                }
            }

            return null;
        }

        /// <summary>
        /// Adds an element with the specified value to the end of this collection.
        /// </summary>
        /// <param name="value">An <see cref="IPreprocessingExpression"/>.</param>
        public void Add(IPreprocessingExpression value)
		{
            if (value == null)
            {
                return;
            }

            if (m_Count == 0)
            { 
                m_Items = new IPreprocessingExpression[DefaultCapacity];
            }
            else if (m_Count == m_Items.Length)
            { 
                AddItem();
            }

            m_Items[m_Count] = value;
            m_Count++;
        }

        /// <summary>
        /// Appends the elements of specified collection to the end of this collection.
        /// </summary>
        /// <param name="items">The <see cref="PreprocessingExpressionCollection"/> to add.</param>
        public void AddRange(PreprocessingExpressionCollection items)
        {
            if (items != null)
            {
                int length = items.Count;

                // An empty source returns before GetArray is called, so no copy is made for
                // nothing.
                if (length == 0)
                {
                    return;
                }

                IPreprocessingExpression[] collection = items.GetArray();
                if (collection == null)
                {
                    return;
                }
                if (collection == m_Items)
                {
                    collection = (IPreprocessingExpression[])collection.Clone();
                }

                if (m_Count == 0)
                {
                    // With this collection empty, the array is sized to exactly the number of
                    // incoming items.
                    AddItem(length);
                }
                else
                { 
                    // Resize when needed
                    if (m_Items.Length < m_Count + length)
                    {
                        // The array is resized to exactly the combined count, leaving no spare
                        // capacity.
                        AddItem(m_Count + length);
                    }
                }

                // Append
                Array.Copy(collection, 0, m_Items, m_Count, length);
                m_Count += length;
            }
        }

		/// <summary>
		/// Gets the number of elements actually contained in the collection.
		/// </summary>
		public int Count
		{
			get { return m_Count; }
		}

		/// <summary>
		/// Gets the element at the specified index.
		/// </summary>
		/// <param name="index">Index.</param>
        public IPreprocessingExpression this[int index]
		{
			get { return m_Items[index]; }
		}

		/// <summary>
		/// Removes all elements from this collection.
		/// </summary>
		public void Clear()
		{
			DestroyCollection();
            // Unlike the other collections, Clear leaves a one-slot array instead of null. Add
            // still reallocates it, because Count is 0.
            m_Items = new IPreprocessingExpression[DefaultCapacity];
            m_Count = 0;
        }

        /// <summary>
        /// Returns the index of specified <see cref="IPreprocessingExpression"/> in this collection.
        /// </summary>
        /// <param name="expression">An <see cref="IPreprocessingExpression"/> to locate.</param>
        /// <returns>An <see cref="Int32"/>.</returns>
        public int IndexOf(IPreprocessingExpression expression)
        {
            if (m_Items != null)
            {
                // The search covers the whole array, including unused null slots past Count. A
                // match is returned as its array position.
                return Array.IndexOf<IPreprocessingExpression>(m_Items, expression);
            }

            return -1;
        }

		/// <summary>
		/// Removes the element at the specified index of this collection.
		/// </summary>
		/// <param name="index">The index of the element to remove.</param>
		public void Remove(int index)
		{
			if (m_Count == 0)
            {
				return;
            }

			// An empty collection or an out-of-range index is ignored instead of raising an
			// exception.
			if (index <= -1 || index >= m_Count)
            {
				return;
            }

			// The new array keeps the old length, so capacity does not shrink on removal. Later
			// elements move down by one slot.
			int oldItemsLength = m_Items.Length;

			// create the new array
			IPreprocessingExpression[] array = new IPreprocessingExpression[oldItemsLength];

			// copy the first
			if (index > 0)
				Array.Copy(m_Items, 0, array, 0, index);

			// copy the second
			if (index < m_Count - 1)
				Array.Copy(m_Items, index + 1, array, index, oldItemsLength - index - 1);

			// destroy old collection
			DestroyCollection();

			// update the internal array
			m_Items = array;

			m_Count--;
        }

        /// <summary>
        /// Replaces the old instance of <see cref="IPreprocessingExpression"/> to the specified index.
        /// </summary>
        /// <param name="index">Index.</param>
        /// <param name="expression">An <see cref="IPreprocessingExpression"/> to place at the specified index.</param>
        public void Replace(int index, IPreprocessingExpression expression)
		{
			// The index is bounded only by the array length, not by Count, so a slot past Count
			// can be written without changing Count.
			m_Items[index] = expression;
        }

		/// <summary>
		/// Increases the capacity of this collection by one element.
		/// </summary>
		private void AddItem()
		{
            // The array grows by exactly one slot on each add once it is full.
            IPreprocessingExpression[] items = new IPreprocessingExpression[m_Items.Length + 1];
            Array.Copy(m_Items, 0, items, 0, m_Count);

			DestroyCollection();

			m_Items = items;
		}

        /// <summary>
        /// Resizes this collection to the specified length.
        /// </summary>
        /// <param name="length">New length of the array.</param>
        private void AddItem(int length)
        {
            IPreprocessingExpression[] items = new IPreprocessingExpression[length];
            // When no array exists yet, an empty one of the same length is created so that the
            // copy below has a source. With m_Count at 0 the copy moves nothing.
            if (m_Items == null)
            {
                m_Items = new IPreprocessingExpression[length];
            }
            Array.Copy(m_Items, 0, items, 0, m_Count);
            DestroyCollection();
            m_Items = items;
        }

		/// <summary>
		/// Destroys this collection.
		/// </summary>
		private void DestroyCollection()
		{
			if (m_Items != null)
			{ 
				int length = m_Items.Length;
				if (length > 0)
				{ 
					for (int i = 0; i < length; i++)
					{ 
						m_Items[i] = null;
					}
				}
				m_Items = null;
			}
        }

        /// <summary />
        private const int DefaultCapacity = 1;
    }
}
