/*
 * Holds an ordered list of IStatement items in a hand-grown array with a separate count, and finds
 * the statement covering a line and column by binary search. Add grows storage by one slot and
 * AddRange to the exact total; both null out the old array before dropping it. GetArray hands out
 * the backing array itself, spare null slots included, so callers must bound loops by Count.
 * SearchByLineAndColumn needs the items stored in position order.
 */
using System;
using System.Drawing;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Represents a statement collection.
    /// </summary>
    public sealed class StatementCollection
    {
        private const int m_initialValue = 1;

        private IStatement[] array;

        private int length = 0;

        public StatementCollection() : 
                base()
        {
            // Do nothing.
        }

        public StatementCollection(int initialCapacity) : 
                base()
        {
            // Only presizes; the first Add replaces it with a one-slot array because length is 0.
            array = new IStatement[initialCapacity];
        }

        public IStatement[] GetArray()
        {
            // Live backing array: it may be longer than Count, with nulls past Count, and a
            // growing Add or AddRange nulls all of its slots.
            return this.array;
        }

        /// <summary>
        /// Adds an item at the end of the collection.
        /// </summary>
        public void Add(IStatement value)
        {
            // Null values are dropped, so items added here are never null.
            if ((value == null))
            {
                return;
            }
            if ((length == 0))
            {
                array = new IStatement[m_initialValue];
            }
            else
            {
                // Grows by exactly one slot when full.
                if ((length == array.Length))
                {
                    this.ReallocateArray();
                }
            }
            array[length] = value;
            length = (length + 1);
        }

        /// <summary>
        /// Adds the items of another collection at the end of this collection.
        /// </summary>
        public void AddRange(StatementCollection items)
        {
            if ((items != null))
            {
                int itemsCount = items.Count;
                if ((itemsCount == 0))
                {
                    return;
                }
                IStatement[] newItems = items.GetArray();
                if ((newItems == null))
                {
                    return;
                }
                // Appending to itself always yields the same array here, so it is cloned before
                // ReallocateArray wipes it.
                if ((newItems == array))
                {
                    newItems = ((IStatement[])(newItems.Clone()));
                }
                if ((length == 0))
                {
                    this.ReallocateArray(itemsCount);
                }
                else
                {
                    if ((array.Length < (length + itemsCount)))
                    {
                        this.ReallocateArray((length + itemsCount));
                    }
                }
                // Only the first itemsCount entries are copied, skipping the source's spare slots.
                System.Array.Copy(newItems, 0, array, length, itemsCount);
                length = (length + itemsCount);
            }
        }

        public int Count
        {
            get
            {
                return this.length;
            }
        }

        /// <summary>
        /// Gets an item from the collection's array.
        /// </summary>
        public IStatement this[int index]
        {
            get
            {
                // No Count check: an index in the spare slots returns null.
                return array[index];
            }
        }

        /// <summary>
        /// Removes all items from the collection.
        /// </summary>
        public void Clear()
        {
            this.ClearCurrentArray();
            // Leaves one empty slot, so GetArray then returns a one-element array.
            array = new IStatement[m_initialValue];
            length = 0;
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
            // Empty collections write nothing; otherwise the Int32 count, then each statement in
            // order.
            if ((length > 0))
            {
                writer.Write(length);
                for (int i = 0; (i < length); i++)
                {
                    array[i].Serialize(writer);
                }
            }
        }

        public int IndexOf(IStatement statement)
        {
            if ((this.array != null))
            {
                // Scans the whole backing array, spare slots included.
                return System.Array.IndexOf(this.array, statement);
            }
            return -1;
        }
        
        private void ReallocateArray()
        {
            IStatement[] newArray = new IStatement[(array.Length + 1)];
            System.Array.Copy(this.array, 0, newArray, 0, length);
            this.ClearCurrentArray();
            this.array = newArray;
        }

        private void ReallocateArray(int value)
        {
            IStatement[] newArray = new IStatement[value];
            // Gives Array.Copy a source when nothing was stored; with length 0 nothing is copied.
            if ((this.array == null))
            {
                array = new IStatement[value];
            }
            System.Array.Copy(this.array, 0, newArray, 0, length);
            this.ClearCurrentArray();
            this.array = newArray;
        }

        private void ClearCurrentArray()
        {
            if ((this.array != null))
            {
                int currentLength = this.array.Length;
                if ((currentLength > 0))
                {
                    for (int i = 0; (i < currentLength); i++)
                    {
                        // Nulls every slot, so any array taken from GetArray is emptied too.
                        array[i] = null;
                    }
                }
                array = null;
            }
        }

        public IStatement SearchByLineAndColumn(int line, int column)
        {
            if ((this.length == 0))
            {
                return null;
            }
            // Searches only the first length items, packing the location as Point(X = column, Y =
            // line); the comparer receives each statement as a and this point as b. Items must be
            // sorted and non-overlapping by position or a covering statement can be missed. A miss
            // gives a negative index and so null.
            int index = System.Array.BinarySearch(this.array, 0, this.length, new Point(column, line), new StatementPositionComparer());
            if (((index >= 0) 
                        && (index < this.length)))
            {
                return array[index];
            }
            return null;
        }

        /// <summary>
        /// An object type that is used to compare a statement within an array with a location.
        /// </summary>
        private sealed class StatementPositionComparer : System.Collections.IComparer
        {
            /// <summary>
            /// Performs a binary comparison of a statement and a location. 
            /// </summary>
            int System.Collections.IComparer.Compare(object a, object b)
            {
                // A null entry counts as lying before the location, moving the search to later
                // items.
                if ((a == null))
                {
                    return -1;
                }
                IRegion region = ((IStatement)(a)).Region;
                Point location = ((Point)(b));
                // Column goes before line; 0 ends the search on this statement, negative moves it
                // to later items, positive to earlier ones.
                return region.IsInsideRegion(location.X, location.Y);
            }
        }
    }
}
