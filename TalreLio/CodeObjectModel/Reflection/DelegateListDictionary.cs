/*
 * Keeps IDelegate entries in insertion order in an array, while two HashIndexDictionary maps
 * translate a key to that entry's array slot: one map uses the key as given, the other uses its
 * invariant-culture lowercase form. Add appends an entry and records its slot in both maps, so the
 * array and the two maps must change together. Remove closes the gap in the array and writes new
 * slot numbers for every remaining entry in both maps. String lookups go through a map and then
 * into the array, while the integer indexer reads the array directly. Clear drops the array and
 * both maps, and the next Add builds them again.
 */
using System;

namespace TalreLio.CodeObjectModel.Reflection {
    public sealed class DelegateListDictionary {
        /// <summary>
        /// The array gets this many slots on the first Add, and after that it grows by one slot at
        /// a time.
        /// </summary>
        private const int DEFAULT_CAPACITY = 1;
        private IDelegate[] externalArray;
        private int count;

        /// <summary>
        /// Maps each key exactly as given to its array slot. It is null until the first Add and
        /// again after Clear, and every reader checks for that.
        /// </summary>
        private HashIndexDictionary orifIndexDict;
        /// <summary>
        /// Maps the invariant-culture lowercase form of each key to the same slot, for
        /// case-insensitive lookups.
        /// </summary>
        private HashIndexDictionary lowerIndexDict;

        public DelegateListDictionary() {
            
        }

        public DelegateListDictionary(int initialCapacity) {
            externalArray = new IDelegate[initialCapacity];
        }

        /// <summary>
        /// Returns false while empty or for a null key. Otherwise it asks the exact-case map, or
        /// asks the lowercase map after lowering the key the same way Add stored it.
        /// </summary>
        public bool Contains(string key, bool isCaseSensitive) {
            if (orifIndexDict == null || count == 0 || key == null) {
                return false;
            } else {
                if (isCaseSensitive) {
                    return orifIndexDict.Contains(key);
                } else {
                    return lowerIndexDict.Contains(key.ToLower(System.Globalization.CultureInfo.InvariantCulture));
                }
            }
        }

        /// <summary>
        /// Appends value under key and records its slot, which is count before the increment, in
        /// both maps. A null key adds nothing, and a key already in the exact-case map is ignored,
        /// so the first entry stays.
        /// </summary>
        public void Add(string key, IDelegate value) {
            // This is the first add after construction or Clear. The maps are still null here, so
            // they must be created before the Contains call below uses them.
            if (count == 0) {
                externalArray = new IDelegate[DEFAULT_CAPACITY];
                orifIndexDict = new HashIndexDictionary();
                lowerIndexDict = new HashIndexDictionary();
            } else {
                // When the array is full it grows by one slot: with capacity 1, the second add
                // makes it 2 and the third makes it 3.
                if (count == externalArray.Length) industrialStrengthCopy();
            }
            if (key != null) {
                if (!orifIndexDict.Contains(key)) {
                    orifIndexDict.Add(key, count);
                    lowerIndexDict.Add(key.ToLower(System.Globalization.CultureInfo.InvariantCulture), count);
                    externalArray[count] = value;
                    count++;
                }
            }
        }
        
        /// <summary>
        /// Stores the delegate under its own Key; a null delegate is skipped.
        /// </summary>
        public void Add(IDelegate del) {
            if (del != null) {
                Add(del.Key, del);
            }
        }
        
        /// <summary>
        /// Adds the source's entries in their order, so a key already present here keeps its
        /// existing entry.
        /// </summary>
        public void AddRange(DelegateListDictionary items) {
            if (items != null) {
                int c = items.Count;
                for (int i = 0; i < c; i++) {
                    Add(items[i]);
                }
            }
        }
        
        /// <summary>
        /// Looks the element up by the Key it exposes as IClassBase; a null element gives -1.
        /// </summary>
        public int IndexOf(IClassContent del, bool isCaseSensitive) {
            if (del != null) {
                return IndexOf(((IClassBase)del).Key, isCaseSensitive);
            } else {
                return -1;
            }
        }

        /// <summary>
        /// Returns the slot that the chosen map holds for the key, or -1 when nothing has been
        /// added or the key is null. The case-insensitive branch lowers the key with the invariant
        /// culture to match how Add stored it.
        /// </summary>
        public int IndexOf(string typeName, bool isCaseSensitive) {
            if (isCaseSensitive) {
                if (orifIndexDict == null || typeName == null) {
                    return -1;
                } else {
                    return orifIndexDict[typeName];
                }
            } else {
                if (orifIndexDict == null || typeName == null) {
                    return -1;
                } else {
                    string s = typeName.ToLower(System.Globalization.CultureInfo.InvariantCulture);
                    return lowerIndexDict[s];
                }
            }
        }

        public int Count {
            get {
                return count;
            }
        }

        /// <summary>
        /// Reads the array directly with no count check, so only indexes 0 to Count - 1 hold
        /// entries.
        /// </summary>
        public IDelegate this[int index] {
            get {
                return externalArray[index];
            }
        }

        /// <summary>
        /// Exact-case lookup. A slot outside 0 to Count - 1, which includes a negative not-found
        /// value, gives null.
        /// </summary>
        public IDelegate this[string key] {
            get {
                if (orifIndexDict == null || key == null) {
                    return null;
                } else {
                    int val = orifIndexDict[key];
                    if (val >= 0 && val < count) {
                        return externalArray[val];
                    } else {
                        return null;
                    }
                }
            }
            // An existing key has its slot overwritten in place, and both maps stay as they are.
            // Otherwise a non-null value is appended under its own Key rather than the key
            // argument, and a null value is dropped.
            set {
                if (orifIndexDict != null) {
                    if (orifIndexDict.Contains(key)) {
                        externalArray[orifIndexDict[key]] = value;
                    } else {
                        if (value != null) {
                            Add(value.Key, value);
                        }
                    }
                } else {
                    if (value != null) {
                        Add(value.Key, value);
                    }
                }
            }
        }

        /// <summary>
        /// Works like the single-key getter, but the case-insensitive branch lowers the key and
        /// reads the lowercase map.
        /// </summary>
        public IDelegate this[string key, bool isCaseSensitive] {
            get {
                if (orifIndexDict == null || key == null) {
                    return null;
                } else {
                    if (isCaseSensitive) {
                        int val = orifIndexDict[key];
                        if (val >= 0 && val < count) {
                            return externalArray[val];
                        } else {
                            return null;
                        }
                    } else {
                        string s = key.ToLower(System.Globalization.CultureInfo.InvariantCulture);
                        int val = lowerIndexDict[s];
                        if (val >= 0 && val < count) {
                            return externalArray[val];
                        } else {
                            return null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the collection to its state before any Add, so the next Add allocates a fresh
        /// array and fresh maps.
        /// </summary>
        public void Clear() {
            discardAllElements();
            orifIndexDict = null;
            lowerIndexDict = null;
            count = 0;
        }
        
        /// <summary>
        /// Takes the entry out, shifts later entries down one slot and gives each remaining key its
        /// new slot. Example: with A, B, C in capacity 3, removing B at slot 1 copies A to slot 0
        /// and C to slot 1; count becomes 2, with A at 0 and C at 1.
        /// </summary>
        public void Remove(string key, bool isCaseSensitive) {
            if (count == 0 || key == null) return;
            string s = key.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            // A negative slot counts as not found, and nothing changes.
            int val = isCaseSensitive ? orifIndexDict[key] : lowerIndexDict[s];
            if (val >= 0) {
                int originalSize = externalArray.Length;
                // In a case-insensitive removal, the exact-case key is read from the stored entry,
                // because the argument may differ in case.
                string removedKey = isCaseSensitive ? key : externalArray[val].Key;
                IDelegate[] newArray = new IDelegate[originalSize];
                if (val > 0) {
                    Array.Copy(externalArray, 0, newArray, 0, val);
                }
                if (val < count - 1) {
                    Array.Copy(externalArray, (val + 1), newArray, val, (originalSize - val - 1));
                }
                discardAllElements();
                externalArray = newArray;
                if (orifIndexDict.Contains(removedKey)) orifIndexDict.Remove(removedKey);
                if (lowerIndexDict.Contains(s)) lowerIndexDict.Remove(s);
                count--;
                // Every entry after the removed one has moved, so both maps are rewritten with
                // each remaining entry's new position.
                for (int i = 0; i < count; i++) {
                    IDelegate en = externalArray[i];
                    orifIndexDict[en.Key] = (lowerIndexDict[en.Key.ToLower(System.Globalization.CultureInfo.InvariantCulture)] = i);
                }
            }
        }

        /// <summary>
        /// Grows the array by exactly one slot, copies the first count entries across and releases
        /// the old array.
        /// </summary>
        void industrialStrengthCopy() {
            IDelegate[] newArray = new IDelegate[externalArray.Length + 1];
            Array.Copy(externalArray, 0, newArray, 0, count);
            discardAllElements();
            externalArray = newArray;
        }
        
        /// <summary>
        /// Sets every slot of the current array to null and then drops the array reference itself.
        /// Callers assign a new array or reset count afterwards so that Add can continue.
        /// </summary>
        void discardAllElements() {
            if (externalArray != null) {
                int s = externalArray.Length;
                if (s > 0) {
                    for (int i = 0; i < s; i++) {
                        externalArray[i] = null;
                    }
                }
                externalArray = null;
            }
        }
    }
}
