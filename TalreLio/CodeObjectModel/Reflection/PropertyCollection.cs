#region Using Directives

using System;

#endregion

#pragma warning disable CC_0024, CC_0028, CC_0020, CC_0021

namespace TalreLio.CodeObjectModel.Reflection {
	/// <summary>
	/// A collection of properties.
	/// </summary>
	public sealed class PropertyCollection {
		
		#region Constants

		private const int DefaultSize = 1;

		#endregion

		#region Fields

		private IProperty[] items;
		private int count;

		#endregion

        #region Constructors

        /// <summary>
		/// Initializes a new instance of a property collection.
		/// </summary>
		public PropertyCollection() {}

		/// <summary>
		/// Initializes a new instance of a property collection filling it with a specified number of properties.
		/// </summary>
		/// <remarks>
		/// The count property will still be 0, the items will just contain default values.
		/// </remarks>
		public PropertyCollection(int initialCapacity) {
			
            // A negative capacity throws. The preset array is discarded by the first Add, because
            // count is still 0.
            items = new IProperty[initialCapacity];
		}

        #endregion

        #region Internal Methods

        internal IProperty[] ToExactArray() {
			
            if (items != null) {
				
                // When the array is exactly full, the internal array itself is returned, so the
                // caller shares storage with this collection.
                if (count == items.Length) {
					
                    return items;
				}
				
                IProperty[] array = new IProperty[count];
				Array.Copy(items, 0, array, 0, count);
				
                return array;
			}
			
            return null;
		}

        #endregion

        #region Methods

        /// <summary>
		/// Inserts a property into the collection as the last element.
		/// </summary>
		/// <param name="value">The property to add.</param>
		public void Add(IProperty value) {
			
            if (value == null) {
				return;
			}
			
            // An empty collection always starts over with one slot, dropping any capacity given to
            // the constructor.
            if (this.count == 0) {
				
                items = new IProperty[1];
			}
            else if (this.count == items.Length) {
				
                // Growth is one slot at a time, so n adds copy the array n times.
                Grow();
			}
			
            items[this.count] = value;
			
            ++this.count;
        }
		
		/// <summary>
		/// Adds all the elements of the given (not null) collection at the end of the current.
		/// </summary>
		/// <param name="items">
		/// A <see cref="PropertyCollection"/> that contains the items that should be appended
		/// to the current collection.
		/// </param>
		public void AddRange(PropertyCollection items) {
			
            if (items != null) {
				
                int oldCount = items.Count;
				
                if (oldCount == 0) {
					return;
				}
				
                // An exact-length copy ensures only the first Count entries of the source are
                // appended.
                IProperty[] array = items.ToExactArray();
				
                if (array == null) {
					return;
				}
                if (array == this.items) {
					array = (IProperty[])array.Clone();
				}
				
                if (this.count == 0) {
					
                    // When empty, the array is sized exactly to the incoming count. For example,
                    // appending 3 to an empty list gives length 3.
                    Grow(oldCount);
				}
                else if (this.items.Length < this.count + oldCount) {
                    
                    // The new length is exactly count + oldCount. For example, 2 held plus 3 added
                    // gives length 5.
                    Grow(this.count + oldCount);
				}
				
                Array.Copy(array, 0, this.items, this.count, oldCount);
				
                this.count += oldCount;
			}
		}
		
        /// <summary>
		/// Gets the number of elements actually contained in the <see cref="PropertyCollection" />.
		/// </summary>
		/// <returns>The number of elements actually contained in the <see cref="PropertyCollection" />.</returns>
		public int Count {
			get { return this.count; }
		}
		
        /// <summary>
		/// Gets or sets the property with the specified index.
		/// </summary>
		public IProperty this[int index] {
			get {
				return this.items[index];
			}
			set {
				this.items[index] = value;
			}
		}

		public System.Collections.Generic.IEnumerator<IProperty> GetEnumerator() {
			for (int i = 0; i < this.count; i++) {
				yield return this.items[i];
			}
		}
		
        /// <summary>
		/// Searches for the specified <see cref="IMember" /> and returns the zero-based
		/// index of the first occurrence within the entire collection.
		/// </summary>
		public int IndexOf(IMember member) {
			
            if (this.items != null) {
				// The whole array is searched, including unused slots past count. Remove therefore
				// rejects indexes at or beyond count.
				return Array.IndexOf(this.items, member);
			}
			
            return -1;
		}
		
        /// <summary>
		/// Removes the first instance of the given member from the collection. If the member
		/// is not contained within this collection, nothing happens.
		/// </summary>
		public void Remove(IMember member) {
			
            if (this.count == 0) {
				return;
			}

			int itemIndex = IndexOf(member);
			
            if (itemIndex < 0 || itemIndex >= this.count) {
				return;
			}
			
			int arrayLength = items.Length;
			IProperty[] newItems = new IProperty[arrayLength];
			
			if (itemIndex > 0) {
				Array.Copy(items, 0, newItems, 0, itemIndex);
			}
			
            if (itemIndex < this.count - 1) {
				Array.Copy(items, itemIndex + 1, newItems, itemIndex, arrayLength - itemIndex - 1);
			}
            
            DestroyItemsArray();
			
            items = newItems;
			
            --this.count;
		}
		
        /// <summary>
		/// Removes all properties which belong to the given project file.
		/// </summary>
		public void RemoveByProjectFile(IProjectFile projectFile) {
			
            if (this.count == 0 || items == null) {
				return;
			}
			
            // A same-length array keeps the capacity. Null entries and properties without a
            // project file are dropped along with the matches.
            IProperty[] newItems = new IProperty[items.Length];
			
            int count = 0;
			
            for (int i = 0; i < this.count; ++i) {
				
                IProperty property = items[i];
				
                if (property != null) {
					
                    IProjectFile propertyProjectFile = property.ProjectFile;
					if (propertyProjectFile != null) {
						// With a null projectFile argument, every property that has a project file
						// is kept.
						if (!propertyProjectFile.Equals(projectFile)){
							newItems[count++] = property;
						}
					}
				}
			}
			
            DestroyItemsArray();
			
            items = newItems;
			
            this.count = count;
		}
		
        /// <summary>
		/// Clears this instance.
		/// </summary>
		public void Clear() {
			
            DestroyItemsArray();
			
            this.count = 0;
        }

        #endregion

        #region Private Methods

        private void Grow() {
			
            IProperty[] temp = new IProperty[items.Length + 1];
			Array.Copy(items, 0, temp, 0, count);
			
            DestroyItemsArray();
			
            items = temp;
        }
		
		/// <summary>
		/// The argument becomes the new array length, and it must be at least count for the copy to
		/// fit.
		/// </summary>
		private void Grow(int downloadCount) {
			
            IProperty[] temp = new IProperty[downloadCount];
			
            if (items == null) {
				
                items = new IProperty[downloadCount];
			}
			
            Array.Copy(items, 0, temp, 0, count);
			
            DestroyItemsArray();
			
            items = temp;
        }

        /// <summary>
        /// The slots are cleared before the array is dropped, so any other holder of the old array
        /// sees nulls.
        /// </summary>
        private void DestroyItemsArray() {
			
            if (items != null) {
				
                int count = items.Length;

				if (count > 0) {
					for (int i = 0; i < count; ++i) {
						items[i] = default(IProperty);
					}
				}
				
                items = null;
			}
        }

        #endregion
	}
}
