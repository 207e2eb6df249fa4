using System;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Represents a <see cref="IPPRegion"/> collection.
    /// </summary>
	public sealed class PPRegionCollection
	{
		/// <summary />
        private IPPRegion[] m_PPRegions;
		/// <summary />
		private int m_Count;

        /// <summary>
        /// Initializes a new instance of the <c>PPRegionCollection</c> class.
        /// </summary>
        public PPRegionCollection()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <c>PPRegionCollection</c> class with the specified capacity.
        /// </summary>
        /// <param name="initialCapacity">The initial capacity.</param>
        public PPRegionCollection(int initialCapacity)
        {
            // The presized array is replaced on the first Add, because Add allocates a new array
            // whenever Count is 0.
            m_PPRegions = new IPPRegion[initialCapacity];
        }

        /// <summary>
        /// Adds an element with the specified value to the end of this collection.
        /// </summary>
        /// <param name="value">The <see cref="IPPRegion"/> to add.</param>
        public void Add(IPPRegion value)
		{
            if (value == null)
            {
                return;
            }

            if (m_Count == 0)
            { 
                // The first Add allocates three slots.
                m_PPRegions = new IPPRegion[DefaultCapacity];
            }
            else if (m_Count == m_PPRegions.Length)
            { 
                // After that the array grows in steps of three: 3, 6, 9 and so on.
                AddItem();
            }

            m_PPRegions[m_Count] = value;
            m_Count++;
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
        public IPPRegion this[int index]
        {
            get { return m_PPRegions[index]; }
        }

        /// <summary>
        /// Returns the <see cref="IPPRegion"/> included in this collection that starts or ends on a specified line.
        /// </summary>
        /// <param name="line">Line.</param>
        /// <returns>If a region is found the return value is an <see cref="IPPRegion"/> object; otherwise, <see langword="null"/>.</returns>
        public IPPRegion FilterByLine(int line)
        {
            // Only the first region whose start or end line equals the argument is returned. Later
            // matches are ignored.
            if ((m_PPRegions != null) && (m_Count > 0))
            { 
                for (int i = 0; i < m_Count; i++)
                { 
                    IPPRegion region = m_PPRegions[i];
                    // Regions without line information can never match.
                    if (region.Region != null)
                    { 
                        if ((line == region.Region.StartLine) || (line == region.Region.EndLine))
                        { 
                            return region;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the <see cref="IPPRegion"/> objects included in this collection whose name matches one of the specified names, ignoring case.
        /// </summary>
        /// <param name="excludedNames">An array of names.</param>
        /// <returns>A <see cref="PPRegionCollection"/> object holding the matching regions; an empty list when no region matches or the names are <see langword="null"/>.</returns>
        public PPRegionCollection FilterByName(string[] excludedNames)
        {
            // The result is presized to this collection's Count, but its Add reallocates on the
            // first match.
            PPRegionCollection regions = new PPRegionCollection(m_Count);

            if (excludedNames != null)
            {
                int length = excludedNames.Length;

                // The outer loop runs over the names. A region that matches several entries, or a
                // name listed twice, is added once per match, in name order.
                for (int i = 0; i < length; i++)
                {
                    string name = excludedNames[i];

                    for (int j = 0; j < m_Count; j++)
                    {
                        IPPRegion region = m_PPRegions[j];
                        if (region != null)
                        {
                            string regionName = region.Name;
                            if ((name != null) && (regionName != null))
                            { 
                                // The length comparison is a cheap early exit before the
                                // case-insensitive comparison. Equal lengths are required either
                                // way.
                                if (name.Length == regionName.Length)
                                { 
                                    if (string.Compare(name, regionName, StringComparison.OrdinalIgnoreCase) == 0)
                                    { 
                                        regions.Add(region);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return regions;
        }

        /// <summary>
        /// Shortens the private array list in this collection. The count is readjusted.
        /// </summary>
        /// <param name="trimCount">The new count.</param>
        public void Trim(int trimCount)
        {
            if (m_PPRegions != null)
            {
                // Trim only shortens the collection. A trimCount equal to or above Count leaves it
                // unchanged.
                if (trimCount < m_Count)
                {
                    if (m_Count > 0)
                    {
                        // The new array is sized exactly to trimCount, so the next Add that finds
                        // it full will grow it by three.
                        IPPRegion[] items = new IPPRegion[trimCount];
                        Array.Copy(m_PPRegions, 0, items, 0, trimCount);

                        DestroyCollection();
                        m_PPRegions = items;

                        m_Count = trimCount;
                    }
                }
            }
        }

		/// <summary>
		/// Increases the capacity of this collection.
		/// </summary>
		private void AddItem()
		{
            IPPRegion[] items = new IPPRegion[m_PPRegions.Length + DefaultCapacity];
            // Only the first Count slots are copied, and the slots beyond them stay null.
            Array.Copy(m_PPRegions, 0, items, 0, m_Count);

			DestroyCollection();

			m_PPRegions = items;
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
		/// Destroys this collection.
		/// </summary>
		private void DestroyCollection()
		{
			if (m_PPRegions != null)
			{ 
				int length = m_PPRegions.Length;
				if (length > 0)
				{ 
					for (int i = 0; i < length; i++)
					{ 
						m_PPRegions[i] = null;
					}
				}
				m_PPRegions = null;
			}
		}

		/// <summary />
        private const int DefaultCapacity = 3;
    }
}
