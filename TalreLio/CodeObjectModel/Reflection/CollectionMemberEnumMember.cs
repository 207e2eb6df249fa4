/*
 * Keeps an ordered list of IEnumMember values in an array that the class manages itself, where
 * only the first _size slots are live. Add grows the array by one slot at a time, and AddRange
 * grows it to exactly the size needed. Every regrowth or removal builds a new array, and
 * RemoveItems then nulls out every slot of the old one. GetArray returns the backing array itself
 * when it is exactly full, so the next change to the list empties that returned array.
 * WriteReflectionInfo emits one XML element for each member held.
 */
using System;
using System.Xml;

namespace TalreLio.CodeObjectModel.Reflection {
    public sealed class EnumMemberCollection {
        const int _defaultCapacity = 1;
        /// <summary>
        /// Only indexes below _size hold members, and later slots stay null. The field is null
        /// until the first Add, the first AddRange or the sized constructor.
        /// </summary>
        IEnumMember[] _items;
        int _size;
        public EnumMemberCollection() {}

        public EnumMemberCollection(int initialCapacity) {
            _items = new IEnumMember[initialCapacity];
        }

        /// <summary>
        /// Example: with 2 members in a 3-slot array, a new 2-element copy is returned; with 3
        /// members in 3 slots, the live array itself is returned.
        /// </summary>
        public IEnumMember[] GetArray() {
            if (_items != null) {
                if (_size == _items.Length) {
                    return _items;
                } else {
                    IEnumMember[] dest = new IEnumMember[_size];
                    Array.Copy(_items, 0, dest, 0, _size);

                    return dest;
                }
            } else {
                return null;
            }
        }

        public void Add(IEnumMember value) {
            if (value == null) {
                return;
            }

            // An empty list always starts over with a new one-slot array, which replaces any array
            // the sized constructor made.
            if (_size == 0) {
                _items = new IEnumMember[_defaultCapacity];
            } else if (_size == _items.Length) {
                // The array is full here, so it is copied into one exactly one slot longer: 1, 2,
                // 3 and so on.
                GrowCollection();
            }

            _items[_size] = value;
            _size++;
        }

        public void AddRange(EnumMemberCollection items) {
            if (items != null) {
                int count = items.Count;
                if (count == 0) {
                    return;
                }

                // Copying the source's array before growing keeps AddRange of this same list
                // working, since growing nulls out the old array.
                IEnumMember[] internalInfos = items.GetArray();
                if (internalInfos == null) {
                    return;
                }
                if (internalInfos == _items) {
                    internalInfos = (IEnumMember[])internalInfos.Clone();
                }

                // Example: 3 members in a 4-slot array plus 2 more grows the array to exactly 5
                // slots. An empty list is sized to count alone.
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

        public IEnumMember this[int index] {
            // The index is not checked against _size, so a slot in the unused tail reads as null,
            // and any access before an array exists throws NullReferenceException.
            get { return _items[index]; }
            set { _items[index] = value; }
        }

        public void Clear() {
            RemoveItems();
            _size = 0;
        }

        /// <summary>
        /// Keeps, in order, only members whose ProjectFile is set and not equal to projectFile, so
        /// null entries and members without a ProjectFile are dropped too. Example: [a in f1, b in
        /// f2, c with none] with f1 leaves [b] and size 1.
        /// </summary>
        public void RemoveByProjectFile(IProjectFile projectFile) {
            if (_size == 0 || _items == null) {
                return;
            }

            IEnumMember[] items = new IEnumMember[_items.Length];

            int num = 0;
            for (int i = 0; i < _size; i++) {
                IEnumMember item = _items[i];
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

        /// <summary>
        /// No enclosing element is written, so the caller must already have one open. An empty list
        /// writes nothing.
        /// </summary>
        public void WriteReflectionInfo(XmlWriter writer) {
            if (_size > 0) {
                for (int i = 0; i < _size; i++) {
                    IEnumMember member = _items[i];

                    if (member != null) {
                        writer.WriteStartElement("element");
                        writer.WriteAttributeString("api", member.ReflectionName);
                        writer.WriteEndElement();
                    }
                }
            }
        }

        private void GrowCollection() {
            IEnumMember[] destinationArray =
                new IEnumMember[_items.Length + 1];
            Array.Copy(_items, 0, destinationArray, 0, _size);
            RemoveItems();
            _items = destinationArray;
        }

        private void GrowCollection(int size) {
            IEnumMember[] destinationArray = new IEnumMember[size];
            // When no array exists, a temporary one gives Array.Copy a source for the zero live
            // items.
            if (_items == null) {
                _items = new IEnumMember[size];
            }

            Array.Copy(_items, 0, destinationArray, 0, _size);
            RemoveItems();
            _items = destinationArray;
        }

        /// <summary>
        /// Nulls every slot of the array, not only the live ones, which also clears any array that
        /// GetArray handed out.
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
