/*
 * Keeps comments in an array that grows on demand, with _count tracking how many slots are in use,
 * so loops stop at _count rather than at the array length. Searches copy matching comments into
 * new collections by region, by position or by parent, and GetText joins their text. Every resize
 * copies the live entries into a new array and then calls Expose, which nulls each slot of the old
 * array and drops it. Clear does the same but also clears each stored comment's Parent, while
 * resizing and Trim leave parents alone.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
    using SCG = System.Collections.Generic;
    using System.Text;

    public sealed class CommentCollection
    {
        #region private variables

        /// <summary>
        /// When an Add goes past capacity, the array grows by this many slots, so each such Add
        /// copies every existing entry.
        /// </summary>
        private const int SIZE_GROWTH_CONSTANT = 1;
        private IComment[] _values;
        private int _count;

        #endregion

        #region construction

        public CommentCollection()
        {
        }

        /// <summary>
        /// Add allocates a new one-slot array whenever the count is zero, so the array made here is
        /// replaced on the first Add.
        /// </summary>
        public CommentCollection(int initialCapacity)
        {
            _values = new IComment[initialCapacity];
        }

        #endregion

        #region private methods

        /// <summary>
        /// Returns the live backing array itself, which may hold more slots than Count; callers
        /// must read only the first Count entries.
        /// </summary>
        internal IComment[] GetInternalArray()
        {
            return _values;
        }

        #endregion

        #region public methods

        public void Add(IComment value)
        {
            if (value == null)
            {
                return;
            }
            if (_count == 0)
            {
                _values = new IComment[1];
            }
            else if (_count == _values.Length)
            {
                SizeArray();
            }
            _values[_count] = value;
            _count++;
            return;
        }

        public void AddRange(CommentCollection items)
        {
            if (items != null)
            {
                int count = items.Count;
                if (count == 0)
                {
                    return;
                }
                IComment[] values = items.GetInternalArray();
                if (values == null)
                {
                    return;
                }
                // When a collection is added to itself, the source is cloned first, because the
                // resize below calls Expose, which would null out the source before it is copied.
                if (values == _values)
                {
                    values = (IComment[])values.Clone();
                }
                if (_count == 0)
                {
                    SizeArray(count);
                }
                else if (_values.Length < _count + count)
                {
                    SizeArray(_count + count);
                }
                // Copies only count entries, skipping any spare slots of the source array.
                System.Array.Copy(values, 0, _values, _count, count);
                _count += count;
            }
        }

        public int Count
        {
            get { return _count; }
        }

        public IComment this[System.Int32 index]
        {
            get { return _values[index]; }
        }

        /// <summary>
        /// Clears the Parent of every stored comment and releases the array; the next Add starts
        /// from a new one-slot array.
        /// </summary>
        public void Clear()
        {
            Expose(true);
            _count = 0;
            return;
        }

        /// <summary>
        /// Comments with no Region are skipped; the result is always a new collection, empty when
        /// nothing matches.
        /// </summary>
        public CommentCollection SearchByRegion(IRegion region)
        {
            CommentCollection arr = new CommentCollection();
            if (_values != null)
            {
                for (int i = 0; i < _count; i++)
                {
                    IComment c = _values[i];
                    if (c.Region != null)
                    {
                        if (region.IsInsideRegion(c.Region))
                        {
                            arr.Add(c);
                        }
                    }
                }
            }
            return arr;
        }

        public CommentCollection SearchByLineColumn(int line, int column)
        {
            CommentCollection arr = new CommentCollection();
            if (_values != null)
            {
                for (int i = 0; i < _count; i++)
                {
                    IComment c = _values[i];
                    if (c.Region != null)
                    {
                        // The region test takes column before line and signals inside by returning
                        // 0.
                        if (c.Region.IsInsideRegion(column, line) == 0)
                        {
                            arr.Add(c);
                        }
                    }
                }
            }
            return arr;
        }

        /// <summary>
        /// Selects the comments whose Parent is the given object; parents that are type
        /// declarations are compared by reference.
        /// </summary>
        public CommentCollection SearchByParent(object parent)
        {
            CommentCollection arr = new CommentCollection();
            if (_values != null)
            {
                for (int i = 0; i < _count; i++)
                {
                    IComment c = _values[i];
                    ITypeDeclaration decl = (c.Parent as ITypeDeclaration);
                    if (decl != null)
                    {
                        if (decl == parent)
                        {
                            arr.Add(c);
                        }
                    }
                    else if (c.Parent == parent)
                    {
                        arr.Add(c);
                    }
                }
            }
            return arr;
        }

        #endregion

        #region private methods

        private void SizeArray()
        {
            IComment[] array = new IComment[_values.Length + SIZE_GROWTH_CONSTANT];
            System.Array.Copy(_values, 0, array, 0, _count);
            // The copy must come before Expose, because Expose nulls every slot of the old array.
            Expose(false);
            _values = array;
        }

        private void SizeArray(int capacity)
        {
            IComment[] newArray = new IComment[capacity];
            // With no array yet, a placeholder gives the copy of _count entries, which is zero
            // here, a non-null source.
            if (_values == null)
            {
                _values = new IComment[capacity];
            }
            System.Array.Copy(_values, 0, newArray, 0, _count);
            Expose(false);
            _values = newArray;
        }

        /// <summary>
        /// Walks the full array length, not just Count, nulling each slot before dropping the
        /// array; only Clear passes true to also clear each comment's Parent.
        /// </summary>
        private void Expose(bool unbindParent)
        {
            if (_values != null)
            {
                int length = _values.Length;
                if (length > 0)
                {
                    for (int i = 0; i < length; i++)
                    {
                        IComment node = _values[i];
                        if (node != null)
                        {
                            if (unbindParent)
                            {
                                node.Parent = null;
                            }
                        }
                        _values[i] = null;
                    }
                }
                _values = null;
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Keeps the first commentsCount entries in a new array of exactly that size, so with 5
        /// comments Trim(2) leaves a two-slot array and Count 2. A value that is not below Count
        /// changes nothing. Dropped comments keep their Parent because Expose gets false.
        /// </summary>
        public void Trim(int commentsCount)
        {
            if (_values != null)
            {
                if (commentsCount < _count)
                {
                    if (_count > 0)
                    {
                        IComment[] newArray = new IComment[commentsCount];
                        System.Array.Copy(_values, 0, newArray, 0, commentsCount);
                        Expose(false);
                        _values = newArray;
                        _count = commentsCount;
                    }
                }
            }
            return;
        }

        #region extra methods

        /// <summary>
        /// Joins each trimmed non-null text with Environment.NewLine between entries; an empty
        /// collection yields an empty string.
        /// </summary>
        public System.String GetText()
        {
            StringBuilder ret = new StringBuilder();
            if (_values != null)
            {
                for (int i = 0; i < _count; i++)
                {
                    IComment c = _values[i];
                    System.String text = c.Text;
                    if (text != null)
                    {
                        if (ret.Length > 0)
                        {
                            ret.Append(System.Environment.NewLine);
                        }
                        ret.Append(text.Trim());
                    }
                }
            }
            return ret.ToString();
        }

        #endregion

        #endregion
    }
}
