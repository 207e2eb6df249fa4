/*
 * Keeps an ordered list of IExpression items in a hand-managed array with a separate count, so the
 * array can hold spare null slots past the count. Add grows the array one slot at a time.
 * AddRange, Insert and Remove build a new array and wipe the old one through ClearCurrentArray.
 * GetArray returns the backing array itself when it is exactly full. PartialCleanup, Cleanup,
 * Serialize and CalculateCC forward to the same-named method of the items in the first Count
 * slots, first to last.
 */
using System;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Represents an expression collection.
    /// </summary>
    public sealed class ExpressionCollection
    {
        /// <summary>
        /// Size of the fresh array that Add and Clear allocate; at 1, Add then grows by one slot
        /// per call, so adding three items gives array lengths 1, 2, 3.
        /// </summary>
        private const int m_initialValue = 1;

        /// <summary>
        /// Backing store, null until the first Add, the sized constructor or Clear; slots from
        /// length onward hold null.
        /// </summary>
        private IExpression[] array;

        /// <summary>
        /// Items in use, which can be fewer than array.Length.
        /// </summary>
        private int length = 0;

        /// <summary>
        /// The ExpressionCollection constructor.
        /// </summary>
        public ExpressionCollection() : 
                base()
        {
            // Do nothing.
        }

        /// <summary>
        /// The ExpressionCollection constructor.
        /// </summary>
        public ExpressionCollection(int initialCapacity) : 
                base()
        {
            // Only presizes storage: the first Add still replaces this array with a one-slot array
            // because length is 0.
            array = new IExpression[initialCapacity];
        }

        public IExpression[] GetArray()
        {
            // With nothing stored yet the result is null, not an empty array.
            if ((array != null))
            {
                // When exactly full the live array is returned, so a later growing Add or AddRange
                // nulls the caller's slots through ClearCurrentArray; otherwise a trimmed copy of
                // length items is returned.
                if ((length == array.Length))
                {
                    return array;
                }
                IExpression[] result = new IExpression[length];
                System.Array.Copy(array, 0, result, 0, length);
                return result;
            }
            return null;
        }

        /// <summary>
        /// Adds an item at the end of the collection.
        /// </summary>
        public void Add(IExpression value)
        {
            // Null values are dropped without notice, so items added here are never null.
            if ((value == null))
            {
                return;
            }
            // An empty collection starts over with a one-slot array, whatever capacity it had.
            if ((length == 0))
            {
                array = new IExpression[m_initialValue];
            }
            else
            {
                if ((length == array.Length))
                {
                    this.ReallocateArray();
                }
            }
            array[length] = value;
            length++;
        }

        /// <summary>
        /// Inserts an item into the collection at the specified index.
        /// </summary>
        public void Insert(IExpression value, int index)
        {
            // On an empty collection the index is ignored and the value is appended through Add.
            if ((length == 0))
            {
                this.Add(value);
                return;
            }
            // A negative index leaves the collection unchanged.
            if ((index >= 0))
            {
                int currentLength = array.Length;
                // Keeps the capacity if a spare slot exists, else adds one; e.g. length 3 in an
                // array of 3 gives a new array of 4.
                IExpression[] newArray = new IExpression[((currentLength > length) ? currentLength : (currentLength + 1))];
                // Shifts items from index onward one place right; inserting X at 1 into [A,B,C]
                // puts B and C at slots 2 and 3.
                if ((index <= (length - 1)))
                {
                    System.Array.Copy(this.array, index, newArray, (index + 1), (this.length - index));
                }
                if ((index > 0))
                {
                    // Copies the items before index unchanged, giving [A,X,B,C] once the value is
                    // placed.
                    System.Array.Copy(this.array, 0, newArray, 0, index);
                }
                newArray[index] = value;
                this.ClearCurrentArray();
                array = newArray;
                length++;
            }
        }

        /// <summary>
        /// Adds the items of another collection at the end of this collection.
        /// </summary>
        public void AddRange(ExpressionCollection items)
        {
            if ((items != null))
            {
                int itemsCount = items.Count;
                if ((itemsCount == 0))
                {
                    return;
                }
                IExpression[] newItems = items.GetArray();
                if ((newItems == null))
                {
                    return;
                }
                // Appending the collection to itself while it is full makes GetArray return this
                // same array, so it is cloned before ReallocateArray wipes it.
                if ((newItems == array))
                {
                    newItems = ((IExpression[])(newItems.Clone()));
                }
                if ((length == 0))
                {
                    // From empty, storage is sized to exactly the incoming count.
                    this.ReallocateArray(itemsCount);
                }
                else
                {
                    // Grows only when needed and to the exact total, with no spare room.
                    if ((array.Length < (length + itemsCount)))
                    {
                        this.ReallocateArray((length + itemsCount));
                    }
                }
                System.Array.Copy(newItems, 0, array, length, itemsCount);
                length = (length + itemsCount);
            }
        }

        /// <summary>
        /// Gets the number of items in the collection.
        /// </summary>
        public int Count
        {
            get
            {
                return length;
            }
        }

        /// <summary>
        /// Gets an item from the collection's array.
        /// </summary>
        public IExpression this[int index]
        {
            get
            {
                // Bounds come from the backing array, not Count, so an index in the spare slots
                // returns null.
                if ((array == null))
                {
                    return null;
                }
                return array[index];
            }
        }

        /// <summary>
        /// Removes all items from the collection.
        /// </summary>
        public void Clear()
        {
            this.ClearCurrentArray();
            // Clear leaves a one-slot array, so GetArray afterwards returns an empty array rather
            // than null.
            this.array = new IExpression[m_initialValue];
            length = 0;
        }

        public void PartialCleanup()
        {
            if ((length > 0))
            {
                for (int i = 0; (i < length); i++)
                {
                    array[i].PartialCleanup();
                }
            }
        }

        public void Cleanup()
        {
            if ((length > 0))
            {
                for (int i = 0; (i < length); i++)
                {
                    array[i].Cleanup();
                }
            }
        }

        public void Serialize(System.IO.BinaryWriter writer)
        {
            // An empty collection writes nothing, not even a zero count; otherwise an Int32 count
            // precedes the items.
            if ((length > 0))
            {
                writer.Write(length);
                for (int i = 0; (i < length); i++)
                {
                    array[i].Serialize(writer);
                }
            }
        }

        public int IndexOf(IExpression expression)
        {
            if ((this.array != null))
            {
                // Searches the whole backing array, spare null slots included.
                return System.Array.IndexOf(this.array, expression);
            }
            return -1;
        }

        /// <summary>
        /// Removes the item at a specific index from the collection.
        /// </summary>
        public void Remove(int index)
        {
            if ((this.length == 0))
            {
                return;
            }
            // Any index outside 0 to Count-1 is ignored.
            if (((index < 0) 
                        || (index >= this.length)))
            {
                return;
            }
            int currentLength = this.array.Length;
            // Same capacity as before; removal shrinks Count, not the array.
            IExpression[] newArray = new IExpression[currentLength];
            if ((index > 0))
            {
                System.Array.Copy(this.array, 0, newArray, 0, index);
            }
            if ((index < (this.length - 1)))
            {
                // Moves everything after index, spare slots included, one place left: removing 1
                // from [A,B,C,null] gives [A,C,null,null].
                System.Array.Copy(this.array, (index + 1), newArray, index, ((currentLength - index) 
                                - 1));
            }
            this.ClearCurrentArray();
            this.array = newArray;
            length--;
        }

        /// <summary>
        /// Replaces an old item at a specified index with a new item.
        /// </summary>
        public void Replace(int index, IExpression expression)
        {
            // Checked only against the backing array's length, and null is stored as given.
            array[index] = expression;
        }
        
        public int CalculateCC()
        {
            int result = 0;
            if ((array != null))
            {
                for (int i = 0; (i < length); i++)
                {
                    IExpression expression = array[i];
                    // Null slots, which Replace can create, add nothing to the sum.
                    if ((expression != null))
                    {
                        result = (result + expression.CalculateCC());
                    }
                }
            }
            return result;
        }
        
        private void ReallocateArray()
        {
            // Add calls this only when length equals array.Length, so the copy fits.
            IExpression[] newArray = new IExpression[(array.Length + 1)];
            System.Array.Copy(this.array, 0, newArray, 0, length);
            this.ClearCurrentArray();
            this.array = newArray;
        }

        private void ReallocateArray(int value)
        {
            IExpression[] newArray = new IExpression[value];
            // Gives Array.Copy a source when nothing was stored yet; with length 0 nothing is
            // copied.
            if ((array == null))
            {
                array = new IExpression[value];
            }
            System.Array.Copy(this.array, 0, newArray, 0, length);
            this.ClearCurrentArray();
            this.array = newArray;
        }

        private void ClearCurrentArray()
        {
            if ((this.array != null))
            {
                // Every slot, used or spare, is nulled before the reference is dropped, which also
                // empties any array a caller got from GetArray.
                int currentLength = this.array.Length;
                if ((currentLength > 0))
                {
                    for (int i = 0; (i < currentLength); i++)
                    {
                        array[i] = null;
                    }
                }
                array = null;
            }
        }
    }
}
