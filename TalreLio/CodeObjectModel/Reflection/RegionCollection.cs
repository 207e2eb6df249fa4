#region Using Directives

using System;
using System.Collections;

#endregion

#pragma warning disable CC_0024, CC_0028, CC_0020, CC_0021

namespace TalreLio.CodeObjectModel.Reflection {
	/// <summary>
	/// A collection of regions.
	/// </summary>
	public sealed class RegionCollection {
		
		#region Constants

		private const int DefaultSize = 1;

		#endregion

		#region Fields

		private IRegion[] items;
		private int count;

		#endregion
		
        #region Constructors

        /// <summary>
		/// Initializes a new instance of a region collection.
		/// </summary>
		public RegionCollection() {}

		/// <summary>
		/// Initializes a new instance of a region collection filling it with a specified number of regions.
		/// </summary>
		/// <remarks>
		/// The count property will still be 0, the items will just contain default values.
		/// </remarks>
		public RegionCollection(int initialCapacity) {
			items = new IRegion[initialCapacity];
		}

        #endregion

        #region Methods

        /// <summary>
		/// Inserts a region into the collection in sorted order, unless an equal region is already contained.
		/// </summary>
		/// <param name="value">The region to add.</param>
		public void Add(IRegion value) {
			
            if (value == null) {
				return;
			}
			
            // An empty collection starts over with one slot, dropping any preset capacity, so the
            // array always has room for one more item below.
            if (this.count == 0) {
				items = new IRegion[1];
			}
            else if (this.count == items.Length) {
				Grow();
			}
            
            // Duplicates are rejected by a linear CompareTo scan before the binary search. Any
            // region comparing equal is skipped, even if it is a different object.
            for (int i = 0; i < this.count; ++i) {
                if (items[i].CompareTo(value) == 0) {
                    return;
                }
            }

            IComparer comparer = new RegionComparer();

            // The binary search covers only the first count slots, which relies on them being kept
            // sorted. When nothing matches, ~index is the insertion point. For example, regions
            // ordered 2, 5, 9 and a new 7 give 2.
            int index = Array.BinarySearch(items, 0, this.count, value, comparer);
            
            int result = index >= 0 ? index : ~index;
                
            // An item that sorts after all others is appended in place instead of rebuilding the
            // array.
            if (result >= count && index > 0)
            {
                items[count] = value;
                ++count;
                return;
            }

            Insert(result, value);
        }

        /// <summary>
		/// Adds all the elements of the given (not null) collection to the current.
		/// </summary>
		/// <param name="items">
		/// A <see cref="RegionCollection"/> that contains the items that should be added
		/// to the current collection.
		/// </param>
        public void AddRange(RegionCollection items) {
			
            if (items != null) {
				
                int oldCount = items.Count;
				
                for (int i = 0; i < oldCount; i++)
                {
                    Add(items[i]);
                }
			}
		}

        /// <summary>
        /// Inserts a region into the collection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which value should be inserted.</param>
        /// <param name="value">The region to insert.</param>
        public void Insert(int index, IRegion value)
        {
            // A negative index is silently ignored.
            if (index >= 0)
            {
                int arrayLength = items == null ? 0 : items.Length;
                // The array grows by one slot only when it is full.
                IRegion[] newItems = new IRegion[arrayLength > count ? arrayLength : arrayLength + 1];

                if (index <= count - 1)
                {
                    Array.Copy(items, index, newItems, index + 1, count - index);
                }

                if (index > 0)
                {
                    Array.Copy(items, 0, newItems, 0, index);
                }

                newItems[index] = value;

                DestroyItemsArray();

                items = newItems;

                ++count;
            }
        }

        /// <summary>
		/// Gets the number of elements actually contained in the <see cref="RegionCollection" />.
		/// </summary>
		/// <returns>The number of elements actually contained in the <see cref="RegionCollection" />.</returns>
		public int Count {
			get { return this.count; }
		}
		
        /// <summary>
		/// Gets or sets the region with the specified index.
		/// </summary>
		public IRegion this[int index] {
			get {
				return this.items[index];
			}
			set {
                // An index at or past count goes through Add, so the value lands in sorted order,
                // not at the given index. An in-range index overwrites without re-sorting.
                if (index >= count)
                {
                    Add(value);
                    return;
                }
                
                items[index] = value;
			}
		}

        private void Grow() {
			
            IRegion[] temp = new IRegion[items.Length + 1];
			Array.Copy(items, 0, temp, 0, count);
			
            DestroyItemsArray();
			
            items = temp;
        }

        private void DestroyItemsArray() {
			
            if (items != null) {
				
                int count = items.Length;

				if (count > 0) {
					for (int i = 0; i < count; ++i) {
						items[i] = default(IRegion);
					}
				}
				
                items = null;
			}
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            DestroyItemsArray();

            count = 0;
        }

        #endregion

        private sealed class RegionComparer : IComparer
        {
            public int Compare(object x, object y)
            {
                // Nulls compare lower than any region.
                if (x == null)
                {
                    return -1;
                }

                if (y == null)
                {
                    return 1;
                }

                IRegion i1 = (IRegion)x;
                IRegion i2 = (IRegion)y;

                return i1.CompareTo(i2);
            }
        }
	}
}
