using System;

namespace TalreLio.CodeObjectModel.Reflection {

    /// <summary>
    /// Growable list of project references; slots past Count are unused and are not shown by the
    /// indexer's callers.
    /// </summary>
    [Serializable]
    public sealed class ProjectReferencesArray {
        private IProjectReference[] _internalArray;
        private int _count;

        public ProjectReferencesArray() {
        }

        public ProjectReferencesArray(int initialCapacity) {
            _internalArray = new IProjectReference[initialCapacity];
        }

        /// <summary>
        /// Capacity grows by one slot per add once full, so n adds cost n array copies in total.
        /// </summary>
        public void Add(IProjectReference value) {
            // With no items the backing array is replaced by a fresh one-slot array, so a capacity
            // given to the constructor is dropped on the first add.
            if (_count == 0) {
                _internalArray = new IProjectReference[1];
            }
            else if (_count == _internalArray.Length) {
                InternalDoubleArray();
            }

            _internalArray[_count] = value;
            _count++;
        }

        public void Clear() {
            InternalReleaseArray();
            _count = 0;
        }

        /// <summary>
        /// Uses the == operator on strings, so the match is ordinal and case-sensitive; returns the
        /// first match or -1.
        /// </summary>
        public int IndexOf(string referenceName) {
            for (int i = 0; i < _count; i++) {
                IProjectReference reference = _internalArray[i];
                if (reference.Name == referenceName) {
                    return i;
                }
            }

            return -1;
        }

        public int Count {
            get { return _count; }
        }

        /// <summary>
        /// No bounds check against Count; an index past Count but inside the array returns null.
        /// </summary>
        public IProjectReference this[int index] {
            get { return _internalArray[index]; }
        }

        /// <summary>
        /// A negative index leaves the list untouched; Count is not checked against index.
        /// </summary>
        public void Remove(int index) {
            if (_count == 0) {
                return;
            }

            if (index >= 0) {
                int initialSize = _internalArray.Length;
                // The new array keeps the old length, so capacity never shrinks on removal.
                IProjectReference[] array = new IProjectReference[initialSize];
                if (index > 0) {
                    Array.Copy(_internalArray, 0, array, 0, index);
                }

                // Shifts every later slot down one, e.g. length 4, index 1 copies slots 1..3 from
                // 2..4's range of 2 items.
                if (index < _count - 1) {
                    Array.Copy(_internalArray, index + 1, array, index, initialSize - index - 1);
                }

                InternalReleaseArray();
                _internalArray = array;
                _count--;
            }
        }

        private void InternalDoubleArray() {
            IProjectReference[] array = new IProjectReference[_internalArray.Length + 1];
            Array.Copy(_internalArray, 0, array, 0, _count);
            InternalReleaseArray();
            _internalArray = array;
        }

        /// <summary>
        /// Nulls every slot before dropping the array, and leaves the field null.
        /// </summary>
        private void InternalReleaseArray() {
            if (_internalArray != null) {
                int length = _internalArray.Length;
                if (length > 0) {
                    for (int i = 0; i < length; i++) {
                        _internalArray[i] = null;
                    }
                }

                _internalArray = null;
            }
        }
    }

}
