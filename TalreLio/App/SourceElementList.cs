namespace App
{
    using System;
    using System.Collections.Generic;

    using TalreLio.Spelling;

    /// <summary>
    /// The source elements.
    /// </summary>
    internal class SourceElementList
    {
        /// <summary>
        /// The source elements.
        /// </summary>
        private readonly List<SourceElement> sourceElements = new List<SourceElement>();

        /// <summary>
        /// add the specified item.
        /// </summary>
        /// <param name="item"> The item. </param>
        public void Add(SourceElement item)
        {
            // Null and duplicate items are accepted and kept in insertion order.
            this.sourceElements.Add(item);
        }

        /// <summary>
        /// get an item in the list at the given index.
        /// </summary>
        /// <param name="index"> The zero-based index of the item to get. </param>
        /// <returns> the element at the given index. </returns>
        public SourceElement this[int index]
        {
            get
            {
                // An index below zero or not below GetCount() throws ArgumentOutOfRangeException.
                return this.sourceElements[index];
            }
        }

        /// <summary>
        /// get the number of items in the list.
        /// </summary>
        /// <returns> the number of items in the list. </returns>
        public int GetCount()
        {
            return this.sourceElements.Count;
        }

        /// <summary>
        /// get all the elements in the list.
        /// </summary>
        /// <returns> the elements of the list. </returns>
        public IEnumerable<SourceElement> GetEnumerator()
        {
            // This returns the backing list itself, not a copy. Callers see later additions, and
            // adding while enumerating throws InvalidOperationException.
            return this.sourceElements;
        }

        /// <summary>
        /// select the elements from the list depending on condition.
        /// </summary>
        /// <param name="match"> The condition. </param>
        /// <returns> elements that satisfy the condition. </returns>
        public List<SourceElement> FindAll(Predicate<SourceElement> match)
        {
            // The result is a new list in insertion order, empty rather than null when nothing
            // matches, and it holds the same element instances.
            return this.sourceElements.FindAll(match);
        }
    }
}
