using System;

namespace TalreLio.Core.Services
{
    /// <summary>
    /// Represents a strongly typed collection of <see cref="OutputViewItem" /> objects.
    /// </summary>
    public sealed class OutputViewItemCollection
    {
        #region Constants, Fields, Constructors

        /// <summary>
        /// Add grows the array by this amount each time, so adding n items one by one copies the
        /// array about n times.
        /// </summary>
        private const int DEFAULT_CAPACITY = 1;

        /// <summary>
        /// Null until the first Add, AddRange or sized constructor; Reset sets it back to null.
        /// </summary>
        private OutputViewItem[] _items;
        /// <summary>
        /// Only the first _size slots are valid; the array length may be larger.
        /// </summary>
        private int _size;

        /// <summary>
        /// Initializes a new instance of the <see cref="OutputViewItemCollection"/> class.
        /// </summary>
        public OutputViewItemCollection()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OutputViewItemCollection"/> class.
        /// </summary>
        /// <param name="initialCapacity">The initial capacity.</param>
        public OutputViewItemCollection(int initialCapacity)
        {
            // A negative initialCapacity throws OverflowException here.
            _items = new OutputViewItem[initialCapacity];
        }

        #endregion [ Constants, Fields, Constructors ]

        #region Methods

        public void Add(OutputViewItem value)
        {
            // An empty collection always starts with a new one-slot array, discarding any capacity
            // set by the constructor or left after Clear.
            if (_size == 0) _items = new OutputViewItem[DEFAULT_CAPACITY];

            else if (_size == _items.Length) EnsureCapacity();

            // Growth by one before this line guarantees _size is a valid index.
            _items[_size] = value;
            _size++;
        }

        /// <summary>
        /// Example: with 2 items in an array of 2 and 3 items added, the array becomes length 5 and
        /// the items are copied into slots 2 to 4.
        /// </summary>
        public void AddRange(OutputViewItemCollection items)
        {
            if (items != null)
            {
                // The source collection's count, not its array length, limits the copy, so unused
                // trailing slots in the source are skipped.
                int count = items.Count;

                // when count is zero then return ...
                if (count == 0) return;

                OutputViewItem[] array = items.GetItemArray();

                // check array
                if (array == null) return;

                // when array capacity is zero then pass count ...
                if (_size == 0)
                    EnsureCapacity(count);

                else if (_items.Length < _size + count)
                    EnsureCapacity(_size + count);

                // Passing this collection to itself copies from an array that EnsureCapacity has
                // already replaced, so self-append copies null entries.
                Array.Copy(array, 0, _items, _size, count);
                _size += count;
            }
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            // reset ...
            Reset();

            // Reset has already dropped the array, so the next Add allocates a new one.
            _size = 0;
        }

        private void EnsureCapacity()
        {
            // The new array is only one slot larger, which keeps space tight at the cost of a copy
            // on every Add.
            OutputViewItem[] items = new OutputViewItem[_items.Length + DEFAULT_CAPACITY];
            Array.Copy(_items, 0, items, 0, _items.Length);

            // reset to old items
            Reset();

            // new item collection
            _items = items;
        }

        /// <summary>
        /// When _items is null, an empty array of the requested size is made first so that
        /// Array.Copy with _size zero has a source.
        /// </summary>
        private void EnsureCapacity(int capacity)
        {
            OutputViewItem[] items = new OutputViewItem[capacity];
            if (_items == null)
            {
                _items = new OutputViewItem[capacity];
            }
            Array.Copy(_items, 0, items, 0, _size);

            // reset to old items
            Reset();

            // new item collection
            _items = items;
        }

        /// <summary>
        /// Slots are nulled before the array is dropped, so items are no longer referenced even if
        /// a caller still holds the old array from GetItemArray.
        /// </summary>
        private void Reset()
        {
            if (_items != null)
            {
                int size = _items.Length;
                if (size > 0)
                {
                    for (int i = 0; i < size; i++)
                    {
                        _items[i] = null;
                    }
                }
                _items = null;
            }
        }

        /// <summary>
        /// Gets the internal item array.
        /// </summary>
        /// <returns></returns>
        internal OutputViewItem[] GetItemArray()
        {
            // Returns the live backing array, which may be longer than Count and is replaced when
            // the collection grows.
            return _items;
        }

        #endregion [ Methods ]

        #region Properties

        /// <summary>
        /// Gets the number of elements actually contained in the <see cref="OutputViewItemCollection" />.
        /// </summary>
        /// <returns>The number of elements actually contained in the <see cref="OutputViewItemCollection" />.</returns>
        public int Count
        {
            get { return _size; }
        }

        /// <summary>
        /// Gets or sets the <see cref="OutputViewItem" /> at the specified index.
        /// </summary>
        /// <value></value>
        public OutputViewItem this[int index]
        {
            // Indexes the backing array directly, so an index between Count and the capacity
            // returns null instead of throwing.
            get { return _items[index]; }

            set { _items[index] = value; }
        }

        #endregion [ Properties ]
    }
}
