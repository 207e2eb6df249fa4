/*
 * Provides two generic containers: a key-value map built on a splay tree, and a doubly linked list
 * with a forward cursor and one extra attached value. The map reuses SplayNode for its links and
 * rotations. Each insert or successful lookup splays the touched entry and makes it the new root,
 * so recently used keys sit near the top. The list appends at the tail and is read from the head
 * through ChainCursor, which Copy and Enumerate both use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace CodeParsing
{
    internal sealed class SplayMap<TKey, TValue> where TKey : IComparable<TKey>
    {
        /// <summary>
        /// MapEntry adds a key and a value to SplayNode's links. Left and Right are typed as
        /// SplayNode, so the map casts them back to MapEntry.
        /// </summary>
        sealed class MapEntry : SplayNode
        {
            public readonly TKey Key;
            public TValue Value;

            public MapEntry(TKey key, TValue value)
            {
                Key = key;
                Value = value;
            }
        }

        /// <summary>
        /// After Splay, the accessed entry has no parent, so Put and Lookup reassign root to that
        /// entry to keep it pointing at the top of the tree.
        /// </summary>
        MapEntry root;

        /// <summary>
        /// Walks down the tree, going left for smaller keys and right for larger ones. A new entry
        /// goes into the first empty child slot. For an equal key, the value is updated only when
        /// overwrite is true; otherwise the method returns with no change and no splay.
        /// </summary>
        public void Put(TKey key, TValue value, bool overwrite)
        {
            MapEntry aNode = null;
            if (root != null)
            {
                var current = root;
                bool isFinish = false;
                do
                {
                    // Math.Sign folds any CompareTo result to -1, 0 or 1, so the switch needs only
                    // these three cases.
                    switch (Math.Sign(key.CompareTo(current.Key)))
                    {
                        case -1:
                            if (current.Left != null)
                            {
                                current = current.Left as MapEntry;
                            }
                            else
                            {
                                aNode = new MapEntry(key, value);
                                current.SetLeft(aNode);
                                isFinish = true;
                            }
                            break;
                        case 0:
                        default:
                            if (!overwrite)
                            {
                                return;
                            }
                            aNode = current;
                            aNode.Value = value;
                            isFinish = true;
                            break;
                        case 1:
                            if (current.Right != null)
                            {
                                current = current.Right as MapEntry;
                            }
                            else
                            {
                                aNode = new MapEntry(key, value);
                                current.SetRight(aNode);
                                isFinish = true;
                            }
                            break;
                    }
                }
                while (!isFinish);
            }
            else
            {
                // In an empty tree the new entry becomes the root, and Splay does nothing because
                // the entry has no parent.
                aNode = new MapEntry(key, value);
            }
            // Splay rotates aNode to the top. For example, inserting 5 under root 3 puts 5 in the
            // right slot, and one rotation makes 5 the root with 3 as its left child.
            root = aNode;
            aNode.Splay();
        }

        /// <summary>
        /// Add never overwrites, so adding an existing key keeps the old value.
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            Put(key, value, false);
        }

        /// <summary>
        /// Returns default(TValue) when the key is absent or the map is empty, which cannot be told
        /// apart from a stored default value. A miss leaves the tree and root unchanged; a hit
        /// splays the entry to the root.
        /// </summary>
        public TValue Lookup(TKey key)
        {
            var current = root;

            while (current != null)
            {
                switch (Math.Sign(key.CompareTo(current.Key)))
                {
                    case -1:
                        current = current.Left as MapEntry;
                        break;
                    case 0:
                        root = current;
                        current.Splay();
                        return current.Value;
                    case 1:
                        current = current.Right as MapEntry;
                        break;
                    default:
                        root = current;
                        current.Splay();
                        return current.Value;
                }
            }
            return default(TValue);
        }
    }
    /// <summary>
    /// Value is a single TValue stored alongside the chain, not per item, and Copy leaves it at its
    /// default in the new chain.
    /// </summary>
    internal sealed class LinkedChain<TItem, TValue>
    {
        ChainNode head;

        ChainNode tail;

        TValue value;

        public TValue Value
        {
            get
            {
                return value;
            }
            set
            {
                this.value = value;
            }
        }

        sealed class ChainNode
        {
            public TItem Value;

            public ChainNode Previous;

            public ChainNode Next;
        }

        /// <summary>
        /// Links the new node after the tail; on an empty chain it also becomes the head. This
        /// keeps head and tail either both null or both set.
        /// </summary>
        public void Append(TItem item)
        {
            var created = new ChainNode();
            created.Value = item;
            created.Previous = tail;
            var node = created;
            if (tail != null)
            {
                tail.Next = node;
            }
            else
            {
                head = node;
            }
            tail = node;
        }

        /// <summary>
        /// A forward-only cursor that starts at the chain's head when it is created. On an empty
        /// chain it starts with no current item.
        /// </summary>
        internal sealed class ChainCursor
        {
              ChainNode node;
              public ChainCursor(LinkedChain<TItem, TValue> chain)
            {
                node = chain.head;
            }
              /// <summary>
              /// IsLast is false on an exhausted cursor as well as on nodes that are not the last
              /// one.
              /// </summary>
              public bool IsLast
            {
                get
                {
                    if (node == null)
                    {
                        return false;
                    }
                    return node.Next == null;
                }
            }
              /// <summary>
              /// Returns default(TItem) once the cursor has moved past the end.
              /// </summary>
              public TItem Current
            {
                get
                {
                    if (node != null)
                    {
                        return node.Value;
                    }
                    return default(TItem);
                }
            }
              public bool HasCurrent
            {
                get
                {
                    return node != null;
                }
            }
              public void Advance()
            {
                if (node != null)
                {
                    node = node.Next;
                }
            }
        }

        /// <summary>
        /// Builds new nodes, but the items are assigned as they are, so reference-type items are
        /// shared between the two chains.
        /// </summary>
        public LinkedChain<TItem, TValue> Copy()
        {
            var copy = new LinkedChain<TItem, TValue>();
            var cursor = new ChainCursor(this);
            while (cursor.HasCurrent)
            {
                copy.Append(cursor.Current);
                cursor.Advance();
            }
            return copy;
        }

        /// <summary>
        /// Returns default(TItem) for an empty chain.
        /// </summary>
        public TItem LastValue()
        {
            if (tail == null)
            {
                return default(TItem);
            }
            return tail.Value;
        }

        /// <summary>
        /// Stops at the first null item or at the end of the chain. For reference types, a chain
        /// holding A, null, B yields only A.
        /// </summary>
        public IEnumerable<TItem> Enumerate()
        {
            var cursor = new ChainCursor(this);
            while (cursor.HasCurrent && cursor.Current != null)
            {
                yield return cursor.Current;
                cursor.Advance();
            }
        }
    }
}
