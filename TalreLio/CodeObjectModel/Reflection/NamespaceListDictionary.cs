/*
 * Holds INamespace entries in an array in the order they were added, keyed by each namespace's
 * FullyQualifiedName. Two HashIndexDictionary maps find an entry's array slot, one for the name as
 * given and one for its invariant-culture lowercase form. Every Add writes the same slot into both
 * maps, and Remove shifts the array and renumbers both maps, so the three structures always
 * describe the same positions. String lookups consult a map and then read the array, while the
 * integer indexer reads the array directly. RemoveNonSystemTypes walks the stored namespaces and
 * hands each one's inner type list its own CollectSystemClasses call.
 */
using System;

namespace TalreLio.CodeObjectModel.Reflection {
    public sealed class NamespaceListDictionary {
        /// <summary>
        /// Starting size of the array on the first Add. Each later growth adds one slot.
        /// </summary>
        private const int DEFAULT_CAPACITY = 1;
        private INamespace[] externalArray;
        private int count;

        /// <summary>
        /// Maps each fully qualified name, exactly as given, to the index of its namespace in the
        /// array. It is null before the first Add and after Clear.
        /// </summary>
        private HashIndexDictionary orifIndexDict;
        /// <summary>
        /// Maps the invariant-culture lowercase name to the same index, which serves the
        /// case-insensitive lookups.
        /// </summary>
        private HashIndexDictionary lowerIndexDict;

        public NamespaceListDictionary() {
            
        }

        public NamespaceListDictionary(int initialCapacity) {
            externalArray = new INamespace[initialCapacity];
        }

        /// <summary>
        /// Returns false when nothing has been added, the collection is empty or the key is null.
        /// Otherwise it checks the map that matches the requested case sensitivity.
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
        /// Appends value and records its slot, the current count, in both maps before count is
        /// incremented. A null key stores nothing, and a key already in the exact-case map is
        /// silently skipped.
        /// </summary>
        public void Add(string key, INamespace value) {
            // With count at zero, the maps are null or stale, so the array and both maps are
            // created again here before being used below.
            if (count == 0) {
                externalArray = new INamespace[DEFAULT_CAPACITY];
                orifIndexDict = new HashIndexDictionary();
                lowerIndexDict = new HashIndexDictionary();
            } else {
                // Grows only when every slot is used, one slot per call, so adding a fourth
                // namespace to a full three-slot array makes four slots.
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
        /// Uses the namespace's FullyQualifiedName as the key and ignores a null namespace.
        /// </summary>
        public void Add(INamespace ns) {
            if (ns != null) {
                Add(ns.FullyQualifiedName, ns);
            }
        }

        /// <summary>
        /// Adds the source's namespaces one by one in index order. Names already present here are
        /// skipped by Add.
        /// </summary>
        public void AddRange(NamespaceListDictionary items) {
            if (items == null) return;

            int c = items.Count;
            for (int i = 0; i < c; i++) {
                Add(items[i]);
            }
        }
        
        /// <summary>
        /// Resolves the namespace to its FullyQualifiedName and looks that up; a null namespace
        /// gives -1.
        /// </summary>
        public int IndexOf(INamespace ns, bool isCaseSensitive) {
            if (ns != null) {
                return IndexOf(ns.FullyQualifiedName, isCaseSensitive);
            } else {
                return -1;
            }
        }

        /// <summary>
        /// Returns the map's value for the name, with -1 when no map exists yet or the name is
        /// null. For the case-insensitive branch, the name is lowered with the invariant culture,
        /// just as Add does.
        /// </summary>
        public int IndexOf(string typeName, bool isCaseSensitive) {
            if (orifIndexDict == null) return -1;

            if (typeName != null) {
                if (isCaseSensitive) {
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
        /// Reads straight from the array. Entries exist only at 0 to Count - 1, and no map is
        /// consulted.
        /// </summary>
        public INamespace this[int index] {
            get {
                return externalArray[index];
            }
        }

        /// <summary>
        /// Exact-case lookup that returns null unless the map's value is a slot between 0 and Count
        /// - 1.
        /// </summary>
        public INamespace this[string key] {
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
            // A known key gets its slot replaced without touching either map. An unknown key
            // causes a non-null value to be appended under value.FullyQualifiedName, not the key
            // passed in, and a null value changes nothing.
            set {
                if (orifIndexDict != null) {
                    if (orifIndexDict.Contains(key)) {
                        externalArray[orifIndexDict[key]] = value;
                    } else {
                        if (value != null) {
                            Add(value.FullyQualifiedName, value);
                        }
                    }
                } else {
                    if (value != null) {
                        Add(value.FullyQualifiedName, value);
                    }
                }
            }
        }

        /// <summary>
        /// Like the single-key getter, except that the case-insensitive branch lowers the key and
        /// reads the lowercase map.
        /// </summary>
        public INamespace this[string key, bool isCaseSensitive] {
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
        /// Clears the array and both maps and sets count to zero, so the next Add starts from
        /// scratch.
        /// </summary>
        public void Clear() {
            discardAllElements();
            orifIndexDict = null;
            lowerIndexDict = null;
            count = 0;
        }
        
        /// <summary>
        /// Removes one namespace and moves every later one down a slot. Example: with X, Y, Z,
        /// removing X at slot 0 copies Y and Z into slots 0 and 1, count drops to 2, and both maps
        /// are rewritten as Y at 0 and Z at 1.
        /// </summary>
        public void Remove(string key, bool isCaseSensitive) {
            if (count == 0 || key == null) return;
            string s = key.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            // Lowering happens up front because s is also the key that is removed from the
            // lowercase map below.
            int val = isCaseSensitive ? orifIndexDict[key] : lowerIndexDict[s];
            // A negative slot is taken as not found, so nothing is removed.
            if (val >= 0) {
                int originalSize = externalArray.Length;
                // The stored entry supplies the exact-case name when the match was
                // case-insensitive, since the caller's spelling may differ.
                string storedKey = isCaseSensitive ? key : externalArray[val].FullyQualifiedName;
                INamespace[] newArray = new INamespace[originalSize];
                if (val > 0) {
                    Array.Copy(externalArray, 0, newArray, 0, val);
                }
                if (val < count - 1) {
                    // Copies everything after the removed slot up to the end of the old array, one
                    // position earlier.
                    Array.Copy(externalArray, (val + 1), newArray, val, (originalSize - val - 1));
                }
                discardAllElements();
                externalArray = newArray;
                if (orifIndexDict.Contains(storedKey)) orifIndexDict.Remove(storedKey);
                if (lowerIndexDict.Contains(s)) lowerIndexDict.Remove(s);
                count--;
                // The maps still hold the old positions, so each remaining namespace is written
                // into both maps with its new index.
                for (int i = 0; i < count; i++) {
                    INamespace en = externalArray[i];
                    orifIndexDict[en.FullyQualifiedName] = (lowerIndexDict[en.FullyQualifiedName.ToLower(System.Globalization.CultureInfo.InvariantCulture)] = i);
                }
            }
        }

        /// <summary>
        /// Makes an array one slot larger, copies the count live entries into it and releases the
        /// old array.
        /// </summary>
        void industrialStrengthCopy() {
            INamespace[] newArray = new INamespace[externalArray.Length + 1];
            Array.Copy(externalArray, 0, newArray, 0, count);
            discardAllElements();
            externalArray = newArray;
        }
        
        /// <summary>
        /// Sets each slot to null before dropping the array reference. Both Remove and the growth
        /// step assign a new array right after calling this.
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
        
        /// <summary>
        /// Visits each stored namespace and calls CollectSystemClasses on its InnerTypes list,
        /// skipping namespaces whose list is null.
        /// </summary>
        public void RemoveNonSystemTypes() {
            for (int i = 0; i < count; ++i) {
                INamespace currentNamespace = externalArray[i];
                ClassBaseListDictionary innerTypes = currentNamespace.InnerTypes;
                if (innerTypes != null)
                    innerTypes.CollectSystemClasses();
            }
        }
    }
}
