/*
 * Stores enumerations in insertion order in an array, with two HashIndexDictionary maps from a key
 * to its array slot: one under the exact key and one under its invariant lower-case form. Add
 * appends an item and records its slot in both maps. Key lookups go through one of the maps and
 * then read the array. Remove builds a new array with the later items shifted down and rewrites
 * every map entry. Clear drops the array and both maps, and the next Add rebuilds them because Add
 * reallocates whenever count is zero.
 */
using System;

namespace TalreLio.CodeObjectModel.Reflection {
    /// <summary>
    /// Insertion-ordered list of enumerations indexed both by exact key and by its invariant
    /// lower-case form; both indexes hold positions in externalArray.
    /// </summary>
    public sealed class EnumListDictionary {
        /// <summary>
        /// Size of the array made by the first Add; from then on, capacity grows one slot at a
        /// time.
        /// </summary>
        private const int DEFAULT_CAPACITY = 1;
        /// <summary>
        /// Live items sit in slots 0 to count-1; slots at count and beyond hold null, including the
        /// spare slot left by Remove.
        /// </summary>
        private IEnum[] externalArray;
        private int count;

        /// <summary>
        /// Null until the first Add and again after Clear; lookups test this field alone to tell
        /// whether the indexes exist.
        /// </summary>
        private HashIndexDictionary orifIndexDict;
        /// <summary>
        /// Always created and dropped together with orifIndexDict, so lookups do not null-check it
        /// separately.
        /// </summary>
        private HashIndexDictionary lowerIndexDict;

        public EnumListDictionary() {
            
        }

        /// <summary>
        /// The indexes stay null here, so Contains, IndexOf and key lookups report nothing until
        /// the first Add.
        /// </summary>
        public EnumListDictionary(int initialCapacity) {
            externalArray = new IEnum[initialCapacity];
        }

        /// <summary>
        /// Example: after Add("Color", e), Contains("COLOR", false) finds "color" in the lower-case
        /// index and returns true, while Contains("COLOR", true) returns false.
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

        public void Add(string key, IEnum value) {
            // Allocation happens whenever the list is empty, so a capacity given to the
            // constructor is discarded.
            if (count == 0) {
                externalArray = new IEnum[DEFAULT_CAPACITY];
                orifIndexDict = new HashIndexDictionary();
                lowerIndexDict = new HashIndexDictionary();
            } else {
                // Only one slot is added per growth, making repeated adds quadratic in copies.
                if (count == externalArray.Length) industrialStrengthCopy();
            }
            // Null or duplicate keys are silently skipped.
            if (key != null) {
                if (!orifIndexDict.Contains(key)) {
                    orifIndexDict.Add(key, count);
                    // Keys differing only in case both reach this call, so which slot "color"
                    // keeps depends on HashIndexDictionary.Add.
                    lowerIndexDict.Add(key.ToLower(System.Globalization.CultureInfo.InvariantCulture), count);
                    externalArray[count] = value;
                    count++;
                }
            }
        }
        
        /// <summary>
        /// Uses the item's own Key; a null item is ignored, while an item with a null Key falls
        /// through to the null-key skip.
        /// </summary>
        public void Add(IEnum en) {
            if (en != null) {
                Add(en.Key, en);
            }
        }

        public void AddRange(EnumListDictionary items) {
            if (items == null) return;

            // The count is read once, and items whose keys already exist here are skipped, so the
            // source order is kept for the newly added ones.
            int c = items.Count;
            for (int i = 0; i < c; i++) {
                Add(items[i]);
            }
        }
        
        public int IndexOf(IClassContent en, bool isCaseSensitive) {
            if (en != null) {
                // Throws InvalidCastException if the argument does not implement IClassBase.
                return IndexOf(((IClassBase)en).Key, isCaseSensitive);
            } else {
                return -1;
            }
        }

        public int IndexOf(string typeName, bool isCaseSensitive) {
            if (orifIndexDict == null) return -1;

            if (typeName != null) {
                if (isCaseSensitive) {
                    // Unlike this[string], the value is not checked against count; for a missing
                    // key the result is whatever the HashIndexDictionary indexer returns.
                    return orifIndexDict[typeName];
                } else {
                    string s = typeName.ToLower(System.Globalization.CultureInfo.InvariantCulture);
                    return lowerIndexDict[s];
                }
            } else {
                return -1;
            }
        }

        public int Count {
            get {
                return count;
            }
        }

        /// <summary>
        /// No check against count: an index between count and the array length returns null, and
        /// one past the array throws IndexOutOfRangeException.
        /// </summary>
        public IEnum this[int index] {
            get {
                return externalArray[index];
            }
        }

        public IEnum this[string key] {
            get {
                if (orifIndexDict == null || key == null) {
                    return null;
                } else {
                    int val = orifIndexDict[key];
                    // Indexes outside the live range read as null.
                    if (val >= 0 && val < count) {
                        return externalArray[val];
                    } else {
                        return null;
                    }
                }
            }
            set {
                // Replacing in place keeps the old key in both indexes even if value.Key differs.
                if (key != null && orifIndexDict != null) {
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
        /// Same range check as this[string]; with isCaseSensitive false, "COLOR" finds an item
        /// stored as "Color".
        /// </summary>
        public IEnum this[string key, bool isCaseSensitive] {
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
        /// Lets the next Add start from a fresh one-slot array and empty indexes.
        /// </summary>
        public void Clear() {
            discardAllElements();
            orifIndexDict = null;
            lowerIndexDict = null;
            count = 0;
        }
        
        public void Remove(string key, bool isCaseSensitive) {
            if (count == 0 || key == null) return;
            string s = key.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            // Case-insensitive removal picks the item the lower-case index currently maps to.
            int val = isCaseSensitive ? orifIndexDict[key] : lowerIndexDict[s];
            // A negative slot means the key is absent, and nothing changes.
            if (val >= 0) {
                // For a case-insensitive removal, the stored Key is used because the argument may
                // differ in case; removing "color" when "Color" is stored deletes "Color" from the
                // exact index.
                string removedKey = isCaseSensitive ? key : externalArray[val].Key;
                int originalSize = externalArray.Length;
                // The new array keeps the old length, so removal never shrinks capacity.
                IEnum[] newArray = new IEnum[originalSize];
                if (val > 0) {
                    Array.Copy(externalArray, 0, newArray, 0, val);
                }
                if (val < count - 1) {
                    // Moves everything after val down one slot; the final slot is left null.
                    Array.Copy(externalArray, (val + 1), newArray, val, (originalSize - val - 1));
                }
                discardAllElements();
                externalArray = newArray;
                if (orifIndexDict.Contains(removedKey)) orifIndexDict.Remove(removedKey);
                if (lowerIndexDict.Contains(s)) lowerIndexDict.Remove(s);
                count--;
                // Positions of all remaining items shifted, so both indexes are rebuilt from the
                // array.
                for (int i = 0; i < count; i++) {
                    IEnum en = externalArray[i];
                    // The chained assignment writes the same slot i into both indexes.
                    orifIndexDict[en.Key] = (lowerIndexDict[en.Key.ToLower(System.Globalization.CultureInfo.InvariantCulture)] = i);
                }
            }
        }

        void industrialStrengthCopy() {
            // Growth is by one slot; the copy of count items covers the whole old array.
            IEnum[] newArray = new IEnum[externalArray.Length + 1];
            Array.Copy(externalArray, 0, newArray, 0, count);
            discardAllElements();
            externalArray = newArray;
        }
        
        /// <summary>
        /// Nulls each slot and then the array reference, so callers must assign a new array
        /// afterwards, as industrialStrengthCopy and Remove do, or accept a null array, as Clear
        /// does.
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
