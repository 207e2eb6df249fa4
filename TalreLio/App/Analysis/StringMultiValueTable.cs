using System;
using System.Collections;
using System.Collections.Specialized;

namespace App.Analysis
{
    /// <summary>
    /// Maps each key to a StringCollection so that a repeated switch builds up several values.
    /// </summary>
    internal sealed class StringMultiValueTable: Hashtable
    {
        public StringMultiValueTable() { }

        public StringMultiValueTable(int capacity): base(capacity) { }

        public void AddValue(string key, string value)
        {
            StringCollection stringList;
            // The collection is created on first use, so a key exists only once it has at least
            // one value.
            if (!ContainsKey(key))
            {
                stringList = new StringCollection();
                Add(key, stringList);
            }
            else
            {
                stringList = GetValues(key);
            }
            StringCollection collection = stringList;
            string item = value;
            char[] separators = new char[ConstantPool.ReadInt(0)];
            separators[ConstantPool.ReadInt(4)] = (char)ConstantPool.ReadInt(8);
            // Trims the pooled separator character from both ends before storing; duplicate values
            // are kept.
            int index = collection.Add(item.Trim(separators));
        }

        /// <summary>
        /// An unknown key or an empty list gives String.Empty, but an index out of range on a
        /// non-empty list throws.
        /// </summary>
        public string GetValue(string key, int index)
        {
            StringCollection data = GetValues(key);
            if (data.Count != 0)
            {
                return data[index];
            }
            return String.Empty;
        }

        /// <summary>
        /// Returns a new empty collection for an absent key; anything added to that collection is
        /// not stored in the table.
        /// </summary>
        public StringCollection GetValues(string key)
        {
            StringCollection result = (StringCollection)this[key];
            if (result != null)
            {
                return result;
            }
            return new StringCollection();
        }
    }
}
