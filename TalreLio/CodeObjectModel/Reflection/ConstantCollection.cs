/*
 * Stores constants in an array that grows on demand, with _count tracking the slots in use, and
 * supports removing one member or every constant from a given project file. Each change of storage
 * builds a new array first and then calls Expose, which nulls every slot of the old array before
 * dropping it, so the copy must come before Expose. Clear leaves a one-slot array in place, and no
 * parent links are touched.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
    using SCG = System.Collections.Generic;

    public sealed class ConstantCollection
    {
        #region private variables

        private const int SIZE_GROWTH_CONSTANT = 1;
        private IConstant[] _values;
        private int _count;

        #endregion

        #region construction

        public ConstantCollection()
        {
        }

        public ConstantCollection(int initialCapacity)
        {
            _values = new IConstant[initialCapacity];
        }

        #endregion

        #region private methods

        /// <summary>
        /// Returns the backing array itself when it is exactly full, otherwise a copy of the first
        /// Count entries, or null when there is no array.
        /// </summary>
        internal IConstant[] GetTrimmedArray()
        {
            if (_values != null)
            {
                if (_count == _values.Length)
                {
                    return _values;
                }
                else
                {
                    IConstant[] result = new IConstant[_count];
                    System.Array.Copy(_values, 0, result, 0, _count);
                    return result;
                }
            }
            return null;
        }

        #endregion

        #region public methods

        public void Add(IConstant value)
        {
            if (value == null)
            {
                return;
            }
            if (_count == 0)
            {
                _values = new IConstant[1];
            }
            else if (_count == _values.Length)
            {
                SizeArray();
            }
            _values[_count] = value;
            _count++;
            return;
        }

        public void AddRange(ConstantCollection items)
        {
            if (items != null)
            {
                int count = items.Count;
                if (count == 0)
                {
                    return;
                }
                IConstant[] values = items.GetTrimmedArray();
                if (values == null)
                {
                    return;
                }
                // Adding a collection to itself clones the source first, since a resize would
                // Expose the shared array and blank it before the copy.
                if (values == _values)
                {
                    values = (IConstant[])values.Clone();
                }
                if (_count == 0)
                {
                    SizeArray(count);
                }
                else if (_values.Length < _count + count)
                {
                    SizeArray(_count + count);
                }
                System.Array.Copy(values, 0, _values, _count, count);
                _count += count;
            }
        }

        public int Count
        {
            get { return _count; }
        }

        public IConstant this[int index]
        {
            get { return _values[index]; }
            set { _values[index] = value; }
        }

        /// <summary>
        /// Searches the whole backing array, spare slots past Count included, treating it as an
        /// array of IMember; returns -1 when the member is not found.
        /// </summary>
        public int IndexOf(IMember member)
        {
            if (_values != null)
            {
                return System.Array.IndexOf<IMember>(_values, member);
            }
            return -1;
        }

        public void Remove(IMember member)
        {
            if (_count == 0)
            {
                return;
            }
            int ind = IndexOf(member);
            // An index at or past Count points into spare slots and is ignored.
            if (ind < 0 || ind >= _count)
            {
                return;
            }
            // Builds an array of the same length with the entries after ind shifted down by one,
            // so [A,B,C,spare] with Count 3 becomes [A,C,spare,spare] with Count 2 when B is
            // removed.
            System.Int32 len = _values.Length;
            IConstant[] newArr = new IConstant[len];
            if (ind > 0)
            {
                System.Array.Copy(_values, 0, newArr, 0, ind);
            }
            if (ind < _count - 1)
            {
                System.Array.Copy(_values, ind + 1, newArr, ind, len - ind - 1);
            }
            Expose();
            _values = newArr;
            _count--;
            return;
        }

        /// <summary>
        /// Keeps, in order, only the constants whose ProjectFile is set and differs from
        /// projectFile; null entries and constants without a ProjectFile are dropped, and the new
        /// array keeps the old length.
        /// </summary>
        public void RemoveByProjectFile(IProjectFile projectFile)
        {
            if (_count == 0)
            {
                return;
            }
            IConstant[] arr = new IConstant[_values.Length];
            int count = 0;
            for (int i = 0; i < _count; i++)
            {
                IConstant node = _values[i];
                if (node != null)
                {
                    if (node.ProjectFile != null)
                    {
                        if (node.ProjectFile != projectFile)
                        {
                            arr[count++] = node;
                            continue;
                        }
                    }
                }
            }
            Expose();
            _values = arr;
            _count = count;
        }

        /// <summary>
        /// Leaves a one-slot array rather than none, so later code finds an array even when the
        /// collection is empty.
        /// </summary>
        public void Clear()
        {
            Expose();
            _values = new IConstant[1];
            _count = 0;
            return;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Runs only from Add when the array is full and non-empty, so _values is set; it grows the
        /// array by one slot.
        /// </summary>
        private void SizeArray()
        {
            IConstant[] array = new IConstant[_values.Length + SIZE_GROWTH_CONSTANT];
            System.Array.Copy(_values, 0, array, 0, _count);
            Expose();
            _values = array;
        }

        private void SizeArray(int capacity)
        {
            IConstant[] newArray = new IConstant[capacity];
            if (_values == null)
            {
                _values = new IConstant[capacity];
            }
            System.Array.Copy(_values, 0, newArray, 0, _count);
            Expose();
            _values = newArray;
        }

        private void Expose()
        {
            if (_values != null)
            {
                System.Int32 len = _values.Length;
                if (len > 0)
                {
                    for (int i = 0; i < len; i++)
                    {
                        _values[i] = null;
                    }
                }
                _values = null;
            }
        }

        #endregion
    }
}
