/*
 * Holds command handlers in a growable array, with a hashtable that maps each command id to its
 * slot, so a lookup by id goes through the hashtable and then indexes the array. Both structures
 * are created on the first Add, so reads on an empty collection check the hashtable for null
 * first. Clear disposes every stored handler and drops both structures, and the next Add starts
 * again with ten slots.
 */
using System;
using System.Collections;

namespace Singletons {
    internal sealed class CommandCollection {
        private const int DefaultCapacity = 10;
        private CommandStatusHandler[] items;
        private int count = 0;
        /// <summary>
        /// Maps a boxed uint command id to an int index into items. It is null until the first Add
        /// and again after Clear.
        /// </summary>
        private System.Collections.Hashtable indexById;

        public CommandCollection() {
        }

        public CommandCollection(int capacity) {
            items = new CommandStatusHandler[capacity];
        }

        internal CommandStatusHandler[] Items {
            get { return items; }
        }

        public bool Contains(uint statusId) {
            if (this.indexById == null) {
                return false;
            }
            return this.indexById.ContainsKey(statusId);
        }

        /// <summary>
        /// Ids must be unique, because Hashtable.Add throws ArgumentException on a duplicate key
        /// before the handler is stored, leaving count and items unchanged.
        /// </summary>
        public void Add(uint id, CommandStatusHandler status) {
            if (count == 0) {
                items = new CommandStatusHandler[DefaultCapacity];
                indexById = new Hashtable();
            }
            else if (count == items.Length) {
                // The eleventh Add, for example, finds count equal to 10 and moves the ten entries
                // into a twenty-slot array.
                Grow();
            }
            this.indexById.Add(id, count);
            items[count] = status;
            count++;
        }

        public void Add(CommandStatusHandler status) {
            Add(status.GetCommandId(), status);
        }

        public int Count {
            get { return count; }
        }

        /// <summary>
        /// The getter returns null for an unknown id.
        /// </summary>
        public CommandStatusHandler this[uint statusId] {
            get {
                if (this.indexById == null) {
                    return null;
                }
                if (this.indexById.Contains(statusId)) {
                    return items[(int)this.indexById[statusId]];
                }
                return null;
            }
            set {
                // A known id replaces the handler in place and keeps statusId as the key, even if
                // value reports another id. An unknown statusId is added under
                // value.GetCommandId(), not under statusId.
                if (this.indexById != null && this.indexById.Contains(statusId)) {
                    items[(int)this.indexById[statusId]] = value;
                }
                else {
                    Add(value.GetCommandId(), value);
                }
            }
        }

        public void Clear() {
            this.indexById = null;
            if (items != null) {
                for (int i = 0; i < count; ++i) {
                    // Every stored handler is disposed before the array is released.
                    items[i].Dispose();
                }
            }
            ClearItems();
            count = 0;
        }

        private void Grow() {
            // The length doubles, and only the first count slots are copied across.
            CommandStatusHandler[] safeMem = new CommandStatusHandler[items.Length * 2];
            Array.Copy(items, 0, safeMem, 0, count);
            ClearItems();
            items = safeMem;
        }

        private void Grow(int capacity) {
            CommandStatusHandler[] newArr = new CommandStatusHandler[capacity];
            if (items == null) {
                items = new CommandStatusHandler[capacity];
            }
            Array.Copy(items, 0, newArr, 0, count);
            ClearItems();
            items = newArr;
        }

        /// <summary>
        /// Nulls every slot of the old array and then the field itself, so items stays null until
        /// it is reassigned.
        /// </summary>
        private void ClearItems() {
            if (items != null) {
                int length = items.Length;
                if (length > 0) {
                    for (int i = 0; i < length; i++) {
                        items[i] = null;
                    }
                }
                items = null;
            }
        }
    }
}
