/*
 * Stores IEnum references in an array whose leading count slots are in use. Add grows the array
 * one slot at a time and AddRange grows it to exactly the combined size. Remove and
 * RemoveByProjectFile copy the surviving entries into a new array of the same capacity. Each array
 * being replaced is emptied by Erase, which nulls every slot.
 */
using System;

namespace TalreLio.CodeObjectModel.Reflection
{
    public sealed class EnumCollection
    {
        private const int DefaultLength = 1;

        #region Private Fields

        private IEnum[] items;
        private int count = 0;

        #endregion

        #region Constructors

        public EnumCollection()
        {

        }

        public EnumCollection(int initialCapacity)
        {
            this.items = new IEnum[initialCapacity];
        }

        #endregion

        /// <summary>
        /// Returns the live array, not a copy; AddRange reads another collection through it, so its
        /// contents change along with this collection.
        /// </summary>
        internal IEnum[] GetItems()
        {
            return items;
        }

        #region Mehtods

        public void Add(IEnum value)
        {
            if (value == null)
            {
                return;
            }

            if (count == 0)
            {
                this.items = new IEnum[DefaultLength];
            }

            // When the array is full it grows by one, so 2 slots become 3.
            if (count == this.items.Length)
            {
                Extend();
            }

            this.items[count] = value;
            count++;
        }

        public void AddRange(EnumCollection items)
        {
            if (items == null)
            {
                return;
            }

            int http = items.Count;

            if (http == 0)
            {
                return;
            }

            IEnum[] temp = items.GetItems();

            if (temp == null)
            {
                return;
            }
            // Self-add guard: Extend below would null the array being copied from, so it is cloned
            // first.
            if (temp == this.items)
            {
                temp = (IEnum[])temp.Clone();
            }

            // Example: empty plus 3 entries gives a 3-slot array; 2 used of 4 plus 3 grows to
            // exactly 5.
            if (count == 0)
            {
                Extend(http);
            }
            else
            {
                if (this.items.Length < count + http)
                {
                    Extend(count + http);
                }
            }


            Array.Copy(temp, 0, this.items, count, http);

            count += http;
        }

        public int Count
        {
            get { return count; }
        }

        public IEnum this[int index]
        {
            get { return items[index]; }
        }

        public void Clear()
        {
            Erase();

            count = 0;
        }
        #endregion

        private void Extend()
        {
            IEnum[] newItems = new IEnum[this.items.Length + 1];
            Array.Copy(this.items, 0, newItems, 0, count);
            Erase();
            this.items = newItems;
        }

        /// <summary>
        /// Reallocates to exactly length slots; a missing array is first replaced so that the
        /// zero-entry copy has a source.
        /// </summary>
        private void Extend(int length)
        {
            IEnum[] newItems = new IEnum[length];
            if (this.items == null)
            {
                this.items = new IEnum[length];
            }
            Array.Copy(this.items, 0, newItems, 0, count);
            Erase();
            this.items = newItems;
        }

        private void Erase()
        {
            if (items != null)
            {
                int length = items.Length;
                if (length > 0)
                {
                    for (int i = 0; i < length; i++)
                    {
                        items[i] = null;
                    }
                }
                items = null;
            }
        }

        public void Remove(int index)
        {
            if (count == 0)
            {
                return;
            }

            if (index < 0 || index >= count)
            {
                return;
            }

            int length = items.Length;
            IEnum[] temp = new IEnum[length];

            if (index > 0)
            {
                Array.Copy(items, 0, temp, 0, index);
            }

            if (index < count - 1)
            {
                // Copies everything after index up to the array end, trailing nulls included; with
                // capacity 3 and index 0, slots 1 and 2 move to 0 and 1.
                Array.Copy(items, index + 1, temp, index, length - index - 1);
            }

            // Erase runs only after the copies, since it nulls the old array.
            Erase();

            items = temp;
            count--;
        }

        public void Remove(IClassBase type)
        {
            if (count == 0)
            {
                return;
            }

            if (type == null)
            {
                return;
            }

            // Array.IndexOf finds the first slot equal to type; unused slots are null and type is
            // not, so any hit is below Count.
            int index = Array.IndexOf(items, type);
            if (index >= 0)
            {
                Remove(index);
            }
        }

        public int IndexOf(IClassBase classBase)
        {
            if (items == null)
            {
                return -1;
            }

            if (classBase == null)
            {
                return -1;
            }

            return Array.IndexOf(items, classBase);
        }

        public bool Contains(IClassBase type)
        {
            return IndexOf(type) >= 0;
        }

        /// <summary>
        /// Drops the enums that have a declaration under the file's FullName and keeps the others
        /// in their order, in a new array of the old capacity that is installed after Clear.
        /// </summary>
        public void RemoveByProjectFile(IProjectFile projectFile)
        {
            if (count == 0 || projectFile == null)
            {
                return;
            }

            IEnum[] temp = new IEnum[items.Length];
            int tempCount = 0;

            for (int i = 0; i < count; i++)
            {
                IEnum item = items[i];

                if (item.TypeDeclarations[projectFile.FullName] == null)
                {
                    temp[tempCount++] = item;
                }
            }

            Clear();

            items = temp;
            count = tempCount;
        }
    }
}
