using System;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Growable array of IStruct. Slots 0..count-1 hold the items, and the slots past count are null.
    /// Capacity grows one slot per Add.
    /// </summary>
    public sealed class StructCollection
    {
        private const int DefaultLength = 1;

        #region Private Fields

        private IStruct[] items;
        private int count = 0;

        #endregion

        #region Constructors

        public StructCollection()
        {

        }

        public StructCollection(int initialCapacity)
        {
            this.items = new IStruct[initialCapacity];
        }

        #endregion

        /// <summary>
        /// Returns the internal array itself, not a copy. It may be longer than Count, and it is
        /// null before the first allocation.
        /// </summary>
        internal IStruct[] GetItems()
        {
            return items;
        }

        #region Mehtods

        /// <summary>
        /// Null values are ignored. An empty collection restarts from a one-slot array, whatever
        /// capacity the constructor gave.
        /// </summary>
        public void Add(IStruct value)
        {
            if (value == null)
            {
                return;
            }

            if (count == 0)
            {
                this.items = new IStruct[DefaultLength];
            }

            if (count == this.items.Length)
            {
                Extend();
            }

            this.items[count] = value;
            count++;
        }

        public void AddRange(StructCollection items)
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

            // Only the first http entries of the source array are used, and any trailing null
            // slots are skipped.
            IStruct[] temp = items.GetItems();

            if (temp == null)
            {
                return;
            }
            if (temp == this.items)
            {
                temp = (IStruct[])temp.Clone();
            }

            // An empty collection is sized exactly to the incoming count. Otherwise it grows to
            // exactly count + http.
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

        public IStruct this[int index]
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
            IStruct[] newItems = new IStruct[this.items.Length + 1];
            Array.Copy(this.items, 0, newItems, 0, count);
            Erase();
            this.items = newItems;
        }

        /// <summary>
        /// When there is no array yet, a placeholder lets the copy of count (zero) items run.
        /// </summary>
        private void Extend(int length)
        {
            IStruct[] newItems = new IStruct[length];
            if (this.items == null)
            {
                this.items = new IStruct[length];
            }
            Array.Copy(this.items, 0, newItems, 0, count);
            Erase();
            this.items = newItems;
        }

        /// <summary>
        /// Nulls every slot and then drops the array, so items is null afterwards.
        /// </summary>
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

        /// <summary>
        /// Builds a same-capacity array with the items after index shifted down one place, and
        /// clears the old array before the swap.
        /// </summary>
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
            IStruct[] temp = new IStruct[length];

            if (index > 0)
            {
                Array.Copy(items, 0, temp, 0, index);
            }

            if (index < count - 1)
            {
                Array.Copy(items, index + 1, temp, index, length - index - 1);
            }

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

            int index = Array.IndexOf(items, type);
            if (index >= 0)
            {
                Remove(index);
            }
        }

        /// <summary>
        /// The scan covers the whole array, including null slots past count. A null argument
        /// returns -1 before the scan.
        /// </summary>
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
    }
}
