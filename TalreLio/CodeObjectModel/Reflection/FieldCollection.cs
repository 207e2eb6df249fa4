/*
 * Stores IField values in an array that the class manages itself, where only the first _size slots
 * are live. Add grows it one slot at a time, and AddRange grows it to the exact total needed.
 * GetArray always returns a new array, so callers get a snapshot that later changes leave intact.
 * Each regrowth or removal builds a replacement array, and RemoveItems then nulls every slot of
 * the old one before dropping it. Remove deletes the first match that IndexOf reports, and
 * RemoveByProjectFile keeps only fields bound to some other project file.
 */
using System;

namespace TalreLio.CodeObjectModel.Reflection {
    public sealed class FieldCollection {
        const int _defaultCapacity = 1;
        IField[] _items;
        int _size;
        public FieldCollection() {}

        public FieldCollection(int initialCapacity) {
            _items = new IField[initialCapacity];
        }

        /// <summary>
        /// Returns a copy of the backing array when it is exactly full, otherwise a trimmed copy,
        /// so a later change to the list does not clear it.
        /// </summary>
        public IField[] GetArray() {
            // The result is null only while no array exists, as before any Add or after Clear. A
            // list that has been emptied but still has an array gives a zero-length copy.
            if (_items != null) {
                if (_size == _items.Length) {
                    return (IField[])_items.Clone();
                } else {
                    IField[] dest = new IField[_size];
                    Array.Copy(_items, 0, dest, 0, _size);

                    return dest;
                }
            } else {
                return null;
            }
        }

        public void Add(IField value) {
            if (value == null) {
                return;
            }

            // An empty list always gets a new one-slot array, replacing any array made by the
            // sized constructor or left over after removals.
            if (_size == 0) {
                _items = new IField[_defaultCapacity];
            } else if (_size == _items.Length) {
                GrowCollection();
            }

            _items[_size] = value;
            _size++;
        }

        public void AddRange(FieldCollection items) {
            if (items != null) {
                int count = items.Count;
                if (count == 0) {
                    return;
                }

                // Copying this list's own array before growing keeps AddRange of this same list
                // working, since growing nulls out the old array.
                IField[] internalInfos = items.GetArray();
                if (internalInfos == null) {
                    return;
                }
                if (internalInfos == _items) {
                    internalInfos = (IField[])internalInfos.Clone();
                }

                // Example: an empty list plus 3 fields gets a 3-slot array, and 2 fields in a
                // 2-slot array plus 3 more get exactly 5 slots.
                if (_size == 0) {
                    GrowCollection(count);
                } else if (_items.Length < _size + count) {
                    GrowCollection(_size + count);
                }

                Array.Copy(internalInfos, 0, _items, _size, count);
                _size += count;
            }
        }

        public int Count {
            get { return _size; }
        }

        public IField this[int index] {
            // The index is not checked against _size. Reads in the unused tail return null, and
            // the setter can put a value there without changing Count.
            get { return _items[index]; }
            set { _items[index] = value; }
        }

        /// <summary>
        /// Uses Array.IndexOf over the whole backing array, so a match may sit at or past _size.
        /// Remove filters that case out.
        /// </summary>
        public int IndexOf(IMember member) {
            if (_items != null) {
                return Array.IndexOf(_items, member);
            } else {
                return -1;
            }
        }

        public void Remove(IMember member) {
            if (_size == 0) {
                return;
            }

            int index = IndexOf(member);
            if (index < 0 || index >= _size) {
                return;
            }

            // Example: with length 3 and size 3, removing index 0 moves slots 1 and 2 down to 0
            // and 1. That leaves size 2 and slot 2 null.
            int oldSize = _items.Length;
            IField[] items = new IField[oldSize];

            if (index > 0) {
                Array.Copy(_items, 0, items, 0, index);
            }

            // When the last live field is removed, nothing follows it, so only the prefix copy
            // runs.
            if (index < _size - 1) {
                Array.Copy(_items, index + 1, items, index, oldSize - index - 1);
            }

            RemoveItems();
            _items = items;
            _size--;
        }

        /// <summary>
        /// Fields with no ProjectFile, and null entries, are dropped as well as those matching
        /// projectFile. The survivors keep their order in a new array of the same length.
        /// </summary>
        public void RemoveByProjectFile(IProjectFile projectFile) {
            if (_size == 0 || _items == null) {
                return;
            }

            IField[] items = new IField[_items.Length];

            int num = 0;
            for (int i = 0; i < _size; i++) {
                IField item = _items[i];
                if (item != null) {
                    if (item.ProjectFile != null) {
                        if (!item.ProjectFile.Equals(projectFile)) {
                            items[num++] = item;
                        }
                    }
                }
            }

            RemoveItems();

            _items = items;
            _size = num;
        }

        public void Clear() {
            RemoveItems();
            _size = 0;
        }

        /// <summary>
        /// Runs only when the array is full, adding room for exactly one more field.
        /// </summary>
        private void GrowCollection() {
            IField[] destinationArray =
                new IField[_items.Length + 1];
            Array.Copy(_items, 0, destinationArray, 0, _size);
            RemoveItems();
            _items = destinationArray;
        }

        private void GrowCollection(int size) {
            IField[] destinationArray = new IField[size];
            if (_items == null) {
                _items = new IField[size];
            }

            Array.Copy(_items, 0, destinationArray, 0, _size);
            RemoveItems();
            _items = destinationArray;
        }

        /// <summary>
        /// Clears every slot before dropping the array.
        /// </summary>
        private void RemoveItems() {
            if (_items != null) {
                int length = _items.Length;
                if (length > 0) {
                    for (int i = 0; i < length; i++) {
                        _items[i] = null;
                    }
                }

                _items = null;
            }
        }
    }
}
