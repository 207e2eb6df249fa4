/*
 * Stores attributes in an array that grows as items are added, with Count tracking how many slots
 * are in use. Clear and both Grow overloads go through ClearItems, which empties every slot and
 * drops the array. Serialize writes the count and then asks each attribute to write itself.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
    using System;
    using System.IO;

    public sealed class AttributeCollection
    {
        const int InitialSize = 1;
        IAttribute[] items;
        int count;
        public AttributeCollection()
        {
        }

        public AttributeCollection(int initialCapacity)
        {
            items = new IAttribute[initialCapacity];
        }

        /// <summary>
        /// Returns the backing array itself, which may be null or longer than Count, with unused
        /// slots null.
        /// </summary>
        public IAttribute[] GetArray()
        {
            return items;
        }

        public void Add(IAttribute value)
        {
            if (value == null) return;
            // An empty collection always starts over with a fresh one-slot array, even if the
            // constructor already allocated one.
            if (count == 0)
            {
                items = new IAttribute[InitialSize];
            }
            else if (count == items.Length)
            {
                // Grow adds exactly one slot, so each Add past capacity copies the whole array.
                Grow();
            }
            items[count] = value;
            count++;
        }

        public void AddRange(AttributeCollection items)
        {
            if (items != null)
            {
                int itemCount = items.Count;
                if (itemCount == 0) return;
                IAttribute[] source = items.GetArray();
                if (source == null) return;
                // The source is cloned when it is this collection's own array, because Grow would
                // otherwise null it out before the copy. For example, self-adding two items clones
                // them, grows to four and fills slots 2 and 3.
                if (source == this.items) source = (IAttribute[])source.Clone();
                if (count == 0)
                {
                    Grow(itemCount);
                }
                else if (this.items.Length < count + itemCount)
                {
                    Grow(count + itemCount);
                }
                Array.Copy(source, 0, this.items, count, itemCount);
                count += itemCount;
            }
        }

        public int Count
        {
            get { return count; }
        }
        public IAttribute this[int index]
        {
            // The index is checked only against the array length, not against Count.
            get { return items[index]; }
            set { items[index] = value; }
        }
        public void PartialCleanup()
        {
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    items[i].PartialCleanup();
                }
            }
        }
        public void Clear()
        {
            ClearItems();
            count = 0;
        }

        public void Serialize(BinaryWriter writer)
        {
            if (count > 0)
            {
                // An empty collection writes nothing at all, not even a zero count.
                writer.Write(count);
                for (int i = 0; i < count; i++)
                {
                    items[i].Serialize(writer);
                }
            }
        }

        void Grow()
        {
            IAttribute[] newItems = new IAttribute[items.Length + 1];
            Array.Copy(items, 0, newItems, 0, count);
            ClearItems();
            items = newItems;
        }

        void Grow(int size)
        {
            IAttribute[] newItems = new IAttribute[size];
            // When items is null, an array is allocated first so the zero-length copy below does
            // not throw.
            if (items == null)
            {
                items = new IAttribute[size];
            }
            Array.Copy(items, 0, newItems, 0, count);
            ClearItems();
            items = newItems;
        }

        void ClearItems()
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
                // Callers must assign a new array or leave items null afterwards.
                items = null;
            }
        }
    }
}
