namespace TalreLio.CodeObjectModel.Reflection {

    /// <summary>
    /// Growable list of services, grown one slot at a time when full.
    /// </summary>
    public sealed class ServicesArray {
        private IService[] _internalArray;
        private int _count;

        public ServicesArray() {
        }

        public ServicesArray(int initialCapacity) {
            _internalArray = new IService[initialCapacity];
        }

        /// <summary>
        /// A first add replaces the array with a one-slot array, so constructor capacity is lost.
        /// </summary>
        public void Add(IService value) {
            if (_count == 0) {
                _internalArray = new IService[1];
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

        public int Count {
            get { return _count; }
        }

        /// <summary>
        /// Not checked against Count; past Count inside the array it returns null.
        /// </summary>
        public IService this[int index] {
            get { return _internalArray[index]; }
        }

        private void InternalDoubleArray() {
            IService[] array = new IService[_internalArray.Length + 1];
            System.Array.Copy(_internalArray, 0, array, 0, _count);
            InternalReleaseArray();
            _internalArray = array;
        }

        /// <summary>
        /// Clears each slot before dropping the array, so Count must be reset by the caller.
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
