namespace TalreLio.CodeObjectModel.Reflection {

    /// <summary>
    /// This class represents an array of refactor parameter data.
    /// </summary>
    public sealed class RefactorParametersArray {

        private RefactorParameter[] _internalArray;
        private int _count;

        public RefactorParametersArray() {
        }

        public RefactorParametersArray(int initialCapacity) {
            _internalArray = new RefactorParameter[initialCapacity];
        }

        /// <summary>
        /// Same one-at-a-time growth as the other lists; a first add discards any constructor
        /// capacity.
        /// </summary>
        public void Add(RefactorParameter value) {
            if (_count == 0) {
                _internalArray = new RefactorParameter[1];
            }
            else if (_count == _internalArray.Length) {
                InternalDoubleArray();
            }

            _internalArray[_count] = value;
            _count++;
        }

        public int Count {
            get { return _count; }
        }

        public RefactorParameter this[int index] {
            get { return _internalArray[index]; }
        }

        /// <summary>
        /// Shrinks the backing array to exactly Count items, so GetArray then returns no unused
        /// slots.
        /// </summary>
        public void Trim() {
            RefactorParameter[] array = new RefactorParameter[_count];
            if (_internalArray != null) {
                System.Array.Copy(_internalArray, 0, array, 0, _count);
            }
            InternalReleaseArray();
            _internalArray = array;
        }

        /// <summary>
        /// Swaps two slots in place; both positions must lie inside the backing array.
        /// </summary>
        public void SwapParameters(int sourcePos, int destPos) {
            RefactorParameter tmpParameter = _internalArray[destPos];
            _internalArray[destPos] = _internalArray[sourcePos];
            _internalArray[sourcePos] = tmpParameter;
        }

        /// <summary>
        /// Returns the live backing array, which may hold trailing nulls unless Trim ran first, and
        /// may be null when empty.
        /// </summary>
        public RefactorParameter[] GetArray() {
            return _internalArray;
        }

        private void InternalDoubleArray() {
            RefactorParameter[] array = new RefactorParameter[_internalArray.Length + 1];
            // Copies the whole old array, valid here because growth happens only when it is full.
            _internalArray.CopyTo(array, 0);
            InternalReleaseArray();
            _internalArray = array;
        }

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
