using System;

namespace TalreLio.CodeObjectModel.Reflection {

    /// <summary>
    /// Growable string list that never stores a null through Add.
    /// </summary>
    [Serializable]
    public sealed class CustomStringCollection {
        private string[] _internalArray;
        private int _count;

        public CustomStringCollection() {
        }

        public CustomStringCollection(int initialCapacity) {
            _internalArray = new string[initialCapacity];
        }

        /// <summary>
        /// Returns the live backing array, including unused trailing slots, or null when empty.
        /// </summary>
        public string[] GetArray() {
            return _internalArray;
        }

        public void Add(string value) {
            // Null values are silently ignored, so Count does not change.
            if (value == null) {
                return;
            }

            if (_count == 0) {
                _internalArray = new string[1];
            }
            else if (_count == _internalArray.Length) {
                InternalDoubleArray();
            }

            _internalArray[_count] = value;
            _count++;
        }

        /// <summary>
        /// Null or empty sources leave this list unchanged.
        /// </summary>
        public void AddRange(CustomStringCollection items) {
            if (items != null) {
                int length = items.Count;
                if (length == 0) {
                    return;
                }

                string[] array = items.GetArray();

                if (array == null) {
                    return;
                }
                if (array == _internalArray) {
                    array = (string[])array.Clone();
                }

                // When empty the array is sized to exactly the incoming count, e.g. 3 items give
                // length 3.
                if (_count == 0) {
                    InternalDoubleArray(length);
                }
                else if (_internalArray.Length < _count + length) {
                    // Grows straight to the combined size rather than one slot at a time.
                    InternalDoubleArray(_count + length);
                }

                // Copies exactly Count items from the source, ignoring its spare slots.
                Array.Copy(array, 0, _internalArray, _count, length);
                _count += length;
            }
        }

        public bool Contains(string value) {
            if (_internalArray == null ||
                value == null) {
                return false;
            }

            // Searches the whole backing array, not just the first Count items, using ordinal
            // equality.
            return Array.IndexOf(_internalArray, value) >= 0;
        }

        public void Clear() {
            InternalReleaseArray();
            _count = 0;
        }

        public int Count {
            get { return _count; }
        }

        /// <summary>
        /// Out-of-range reads return null instead of throwing; negative indexes still throw.
        /// </summary>
        public string this[int index] {
            get {
                if (_internalArray != null && index < _count) {
                    return _internalArray[index];
                }

                return null;
            }
            // Writing at or past Count appends, so the index is ignored and a null value is
            // dropped.
            set {
                if (_internalArray == null ||
                    index >= _count) {
                    Add(value);
                    return;
                }

                _internalArray[index] = value;
            }
        }

        /// <summary>
        /// Removes only the first match and keeps capacity; no match leaves the list unchanged.
        /// </summary>
        public void Remove(string value, bool isCaseSensitive) {
            for (int i = 0; i < _count; i++) {
                string str = _internalArray[i];
                if (string.Equals(str, value,
                    (!isCaseSensitive) ? StringComparison.OrdinalIgnoreCase :
                        StringComparison.Ordinal) == true) {
                    int initialSize = _internalArray.Length;
                    string[] array = new string[initialSize];
                    if (i > 0) {
                        Array.Copy(_internalArray, 0, array, 0, i);
                    }

                    if (i < _count - 1) {
                        Array.Copy(_internalArray, i + 1, array, i, initialSize - i - 1);
                    }

                    InternalReleaseArray();
                    _internalArray = array;
                    _count--;
                    break;
                }
            }
        }

        /// <summary>
        /// Adds exactly one slot, so repeated Add calls copy the array each time.
        /// </summary>
        private void InternalDoubleArray() {
            string[] array = new string[_internalArray.Length + 1];
            Array.Copy(_internalArray, 0, array, 0, _count);
            InternalReleaseArray();
            _internalArray = array;
        }

        /// <summary>
        /// Creates an empty array when none exists so the copy of zero items has a source.
        /// </summary>
        private void InternalDoubleArray(int newLength) {
            string[] array = new string[newLength];
            if (_internalArray == null) {
                _internalArray = new string[newLength];
            }

            Array.Copy(_internalArray, 0, array, 0, _count);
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
