/*
 * Keeps local variables in an array that grows on demand, where count marks how many leading slots
 * are in use and slots past count stay null. Add grows the array one slot at a time, while
 * AddRange grows it once to fit a whole batch. Both go through EnsureCapacity, which copies the
 * used slots and then lets Release clear and drop the old array. SearchByLineAndColumn
 * binary-searches the used slots, asking each variable's region whether a line and column fall
 * inside it, so it depends on the entries being in region order.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
    using System;
    using System.Collections;
    using System.Drawing;

    public sealed class LocalVariableCollection
    {
        private const int defaultCapacity = 1;
        private ILocalVariable[] items;
        private int count;
        
        public LocalVariableCollection() : base()
        {
        }
        
        public LocalVariableCollection(int initialCapacity) : base()
        {
            items = new ILocalVariable[initialCapacity];
        }

        /// <summary>
        /// Hands out the live array rather than a copy, slots past Count included; AddRange reads
        /// another collection's entries through it.
        /// </summary>
        internal ILocalVariable[] GetEntries()
        {
            return items;
        }

        public void Add(ILocalVariable value)
        {
            if (value == null)
            {
                return;
            }
            
            // An empty collection always starts over with a fresh one-slot array, so any capacity
            // given to the constructor is not kept after the first Add.
            if (count == 0)
            {
                items = new ILocalVariable[defaultCapacity];
            }
            else if (count == items.Length)
            {
                // The array is full, so it grows by exactly one slot; n adds from empty end at
                // length n.
                EnsureCapacity();
            }

            items[count] = value;
            count += 1;
        }
        
        public void AddRange(LocalVariableCollection items)
        {
            if (items == null)
            {
                return;
            }
            
            int num = items.Count;
            if (num == 0)
            {
                return;
            }
            
            ILocalVariable[] targetSourceArray = items.GetEntries();
            if (targetSourceArray == null)
            {
                return;
            }
            // When a collection is added to itself, source and target are the same array;
            // EnsureCapacity calls Release, which nulls every slot of the old array, so the source
            // is cloned first. Example: a collection of two added to itself copies both entries
            // from the clone into a new array of length 4, and count becomes 4.
            if (targetSourceArray == this.items)
            {
                targetSourceArray = (ILocalVariable[])targetSourceArray.Clone();
            }
            
            if (this.count == 0)
            {
                EnsureCapacity(num);
            }
            else if (this.items.Length < this.count + num)
            {
                EnsureCapacity(this.count + num);
            }

            // Copies num entries from the start of the source into the first free slot here.
            Array.Copy(targetSourceArray, 0, this.items, this.count, num);
            this.count += num;
        }
        
        public int Count
        {
            get
            {
                return count;
            }
        }
        
        public ILocalVariable this[int index]
        {
            get
            {
                return items[index];
            }
        }

        public void Clear()
        {
            Release();
            this.items = new ILocalVariable[defaultCapacity];
            this.count = 0;
        }

        public int IndexOf(ILocalVariable variable)
        {
            // Searches the whole array, not just the used slots; slots past count hold null.
            return items == null ? -1 : Array.IndexOf(items, variable);
        }

        /// <summary>
        /// Finds a variable in this collection by the provided line and column.
        /// </summary>
        /// <param name="line">The line to check.</param>
        /// <param name="column">The column to check.</param>
        /// <returns>The variable at the specified line and column.</returns>
        public ILocalVariable SearchByLineAndColumn(int line, int column)
        {
            if (count == 0)
            {
                return null;
            }

            // Array.BinarySearch passes the array entry first and the Point second, so each probe
            // asks that variable's region where column X and line Y fall, and 0 counts as a match.
            int index = Array.BinarySearch(items, 0, count,
                new Point(column, line), new LineColumnComparer());
            if (index >= 0 && index < count)
            {
                return items[index];
            }

            return null;
        }
        
        private void EnsureCapacity()
        {
            // Copies the count used entries into an array one slot larger, before Release clears
            // the old one.
            ILocalVariable[] localVariableArray = new ILocalVariable[this.items.Length + 1];
            Array.Copy(this.items, 0, localVariableArray, 0, this.count);
            Release();
            this.items = localVariableArray;
        }
        
        private void EnsureCapacity(int num)
        {
            ILocalVariable[] localVariableArray = new ILocalVariable[num];
            // With no array yet, an empty one is made so that the copy of zero used entries below
            // has a source.
            if (this.items == null)
            {
                this.items = new ILocalVariable[num];
            }

            Array.Copy(this.items, 0, localVariableArray, 0, this.count);
            Release();
            this.items = localVariableArray;
        }
        
        /// <summary>
        /// Nulls every slot and drops the array, so callers must assign a new array right after it.
        /// </summary>
        private void Release()
        {
            if (this.items != null)
            {
                int count = this.items.Length;
                if (count > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        this.items[i] = null;
                    }
                }
            this.items = null;
            }

            return;
        }

        /// <summary>
        /// Compares the region of a variable with a position given as a
        /// <see cref="Point"/> holding the column and the line.
        /// </summary>
        private sealed class LineColumnComparer : IComparer
        {
            public int Compare(object a, object b)
            {
                if (a == null)
                {
                    return -1;
                }

                var v = (Point) b;
                int column = v.X;
                int line = v.Y;

                var variable = (ILocalVariable) a;

                return variable.Region.IsInsideRegion(column, line);
            }
        }
    }
}
