/*
 * Holds OutputViewItem references in an array that grows on demand, with count marking how many
 * leading slots are in use. Add grows a full array by one slot at a time, AddRange grows it once
 * to the exact size needed and copies the other collection's used slots in bulk, and Clear drops
 * the array so the next Add starts again from defaultCapacity.
 */
using System;

namespace TalreLio.Core.Services
{
    /// <summary>
    /// Contains a list of <see cref="OutputViewItem"/>s.
    /// </summary>
    public sealed class OutputViewItemCollection
    {
        /// <summary>
        /// Size of the array a first Add creates, and the number of slots Grow() adds each time the
        /// array is full.
        /// </summary>
        private const int defaultCapacity = 1;

        /// <summary>
        /// Null after Clear; slots at or past count hold no meaningful item.
        /// </summary>
        private OutputViewItem[] arrayList;
        private int count = 0;

        /// <summary>
        /// Initializes a new instance of the <see cref="OutputViewItemCollection"/> class.
        /// </summary>
        public OutputViewItemCollection()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OutputViewItemCollection"/> class.
        /// </summary>
        /// <param name="initialCapacity">The initial capacity.</param>
        public OutputViewItemCollection(int initialCapacity)
        {
            arrayList = new OutputViewItem[initialCapacity];
        }

        /// <summary>
        /// Returns the backing array itself, unused slots included, so a caller must read only the
        /// first Count entries, as AddRange does.
        /// </summary>
        internal OutputViewItem[] GetItemArray()
        {
            return arrayList;
        }
        
        /// <summary>
        /// Adds the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        public void Add(OutputViewItem value)
        {
            // An empty collection always starts from a fresh array of defaultCapacity, which also
            // covers the null array Clear leaves behind.
            if (count == 0)
            {
                arrayList = new OutputViewItem[defaultCapacity];
            }
            else if (count == arrayList.Length)
            {
                // Example: count 3 in a 3-slot array makes a 4-slot array, copies the 3 items,
                // then stores the new one at index 3.
                Grow();
            }
            arrayList[count] = value;
            count++;
        }

        /// <summary>
        /// Adds the range.
        /// </summary>
        /// <param name="items">The items.</param>
        public void AddRange(OutputViewItemCollection items)
        {
            if (items != null)
            {
                int num1 = items.Count;
                if (num1 != 0)
                {
                    OutputViewItem[] arrayList1 = items.GetItemArray();
                    if (arrayList1 != null)
                    {
                        if (count == 0)
                        {
                            // Example: 2 items in a 2-slot array plus 3 incoming gives Grow(5),
                            // the copy lands at index 2, and count becomes 5.
                            Grow(num1);
                        }
                        else
                        {
                            if (arrayList.Length < (count + num1))
                            {
                                Grow(count + num1);
                            }
                        }
                        Array.Copy(arrayList1, 0, arrayList, count, num1);
                        count += num1;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the count.
        /// </summary>
        /// <value>The count.</value>
        public int Count
        {
            get
            {
                return count;
            }
        }

        /// <summary>
        /// Gets a <see cref="TalreLio.Core.Services.OutputViewItem"/> at the specified index.
        /// </summary>
        public OutputViewItem this[int index]
        {
            get
            {
                return arrayList[index];
            }
            set
            {
                arrayList[index] = value;
            }
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            // Release nulls each slot and drops the array; the items themselves are not disposed
            // here.
            Release();
            count = 0;
        }

        private void Grow()
        {
            OutputViewItem[] tmpArray = new OutputViewItem[arrayList.Length + defaultCapacity];
            Array.Copy(arrayList, 0, tmpArray, 0, arrayList.Length);
            // Release comes after the copy, so the old array is emptied only once the new array
            // holds its references.
            Release();
            arrayList = tmpArray;
        }

        private void Grow(int growTo)
        {
            OutputViewItem[] tmpArray = new OutputViewItem[growTo];
            if (arrayList == null)
            {
                arrayList = new OutputViewItem[growTo];
            }
            // Copies only the used slots, so growTo has to be at least count.
            Array.Copy(arrayList, 0, tmpArray, 0, count);
            Release();
            arrayList = tmpArray;
        }

        private void Release()
        {
            if (arrayList != null)
            {
                int num1 = arrayList.Length;
                if (num1 > 0)
                {
                    for (int num2 = 0; num2 < num1; num2++)
                    {
                        arrayList[num2] = null;
                    }
                }
                arrayList = null;
            }
        }
    }
}
