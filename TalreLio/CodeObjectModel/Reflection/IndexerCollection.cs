/*
 * Holds indexer members in a growable array. _size counts the used slots from the front, and the
 * array length is the capacity. Add grows the capacity by one slot at a time, while AddRange grows
 * it once to fit the whole batch. Removals build a fresh array and drop the old one through
 * DisposeArray, which nulls its slots. GetArray is how another collection's AddRange reads this
 * collection's contents.
 */
#region Using Directives

using System;

#endregion

namespace TalreLio.CodeObjectModel.Reflection
{
  public sealed class IndexerCollection
  {
    #region Constant Fields

    /// <summary>
    /// Capacity of the first array that Add creates; with this value, single Adds grow the capacity
    /// 1, 2, 3 and so on.
    /// </summary>
    private const int DEFAULT_SIZE = 1;

    #endregion

    #region Fields

    /// <summary>
    /// Null until the first Add, the first AddRange or the capacity constructor; slots at index
    /// _size and above are unused.
    /// </summary>
    private IIndexer[] _array; // not readonly to allow set in the AddRange method if possible

    private int _size;

    #endregion

    #region Constructors

    public IndexerCollection()
    {
    }

    public IndexerCollection(int initialCapacity)
    {
      _array = new IIndexer[initialCapacity];
    }

    #endregion

    #region Internal Methods

    /// <summary>
    /// Returns the backing array itself when it is exactly full, otherwise a copy trimmed to _size.
    /// For example, capacity 4 holding 3 items yields a new 3-slot array. Returns null when no
    /// array exists.
    /// </summary>
    internal IIndexer[] GetArray()
    {
      if (_array != null)
      {
        if (_size == _array.Length)
        {
          return _array;
        }

        var destinationArray = new IIndexer[_size];
        Array.Copy(_array, 0, destinationArray, 0, _size);
        return destinationArray;
      }

      return null;
    }

    #endregion

    #region Instance Methods

    public void Add(IIndexer value)
    {
      if (value == null)
      {
        return;
      }

      // An empty collection gets a fresh one-slot array here, which replaces any array made by the
      // capacity constructor or left behind by removals.
      if (_size == 0)
      {
        _array = new IIndexer[DEFAULT_SIZE];
      }
      else if (_size == _array.Length)
      {
        // increase array size
        IncreaseArraySize();
      }

      _array[_size] = value;
      _size++;
    }

    public void AddRange(IndexerCollection items)
    {
      if (items != null)
      {
        int count = items.Count;
        if (count == 0)
        {
          return;
        }

        var array = items.GetArray();
        if (array == null)
        {
          return;
        }
        // Growing calls DisposeArray, which nulls every slot of the old array. When a collection
        // is added to itself, the source must be copied first, or its items would be wiped before
        // Array.Copy reads them.
        if (array == _array)
        {
          array = (IIndexer[])array.Clone();
        }

        // Capacity is raised to exactly the needed size: 2 items plus 3 incoming in a 2-slot array
        // gives a 5-slot array.
        if (_size == 0)
        {
          IncreaseArraySize(count);
        }
        else if (_array.Length < _size + count)
        {
          IncreaseArraySize(_size + count);
        }

        Array.Copy(array, 0, _array, _size, count);
        _size += count;
      }
    }

    public int Count
    {
      get
      {
        return _size;
      }
    }

    public IIndexer this[int index]
    {
      get
      {
        return _array[index];
      }
      set
      {
        _array[index] = value;
      }
    }

    /// <summary>
    /// Yields only the first _size slots, so unused capacity never shows up as null items.
    /// </summary>
    public System.Collections.Generic.IEnumerator<IIndexer> GetEnumerator()
    {
      for (int i = 0; i < _size; i++)
      {
        yield return _array[i];
      }
    }

    /// <summary>
    /// Searches the whole backing array, unused slots included, and returns -1 when no array
    /// exists.
    /// </summary>
    public int IndexOf(IMember member)
    {
      if (_array != null)
      {
        return Array.IndexOf(_array, member);
      }

      return -1;
    }

    public void Remove(IMember member)
    {
      if (_size == 0)
      {
        return;
      }

      int index = IndexOf(member);
      // A match at or past _size lies in unused capacity and is ignored.
      if (index < 0 || index >= _size)
      {
        return;
      }

      // The new array keeps the old capacity, and items after the removed one shift left by one.
      // With items A, B and C, removing B copies A, then copies C into slot 1.
      int oldLength = _array.Length;
      var array = new IIndexer[oldLength];

      // copy old array from the beginning to member index
      if (index > 0)
      {
        Array.Copy(_array, 0, array, 0, index);
      }

      // copy old array starting with (member index + 1) to the end
      if (index < _size - 1)
      {
        Array.Copy(_array, index + 1, array, index, oldLength - index - 1);
      }

      DisposeArray();
      _array = array;
      _size--;
    }

    public void RemoveByProjectFile(IProjectFile projectFile)
    {
      if (_size == 0 || _array == null)
      {
        return;
      }

      // Keeps, in order, only the items whose ProjectFile is set and differs from projectFile;
      // items with no ProjectFile are dropped as well.
      var array = new IIndexer[_array.Length];
      int index = 0;
      for (int i = 0; i < _size; i++)
      {
        var member = _array[i];
        if (member != null && member.ProjectFile != null && !member.ProjectFile.Equals(projectFile))
        {
          array[index++] = member;
        }
      }

      DisposeArray();
      _array = array;
      _size = index;
    }

    public void Clear()
    {
      DisposeArray();
      _size = 0;
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Adds exactly one slot of capacity and copies the used items across.
    /// </summary>
    private void IncreaseArraySize()
    {
      var newArray = new IIndexer[_array.Length + 1];
      Array.Copy(_array, 0, newArray, 0, _size);

      DisposeArray();
      _array = newArray;
    }

    private void IncreaseArraySize(int newSize)
    {
      // allocate a new array with a new size
      var newArray = new IIndexer[newSize];
      if (_array == null)
      {
        _array = new IIndexer[newSize];
      }

      // copy parameters from the old array to the new one
      Array.Copy(_array, 0, newArray, 0, _size);

      DisposeArray();
      _array = newArray;
    }

    /// <summary>
    /// Nulls each slot before dropping the array, so the old array no longer references any items.
    /// </summary>
    private void DisposeArray()
    {
      if (_array != null)
      {
        int count = _array.Length;
        if (count > 0)
        {
          for (int i = 0; i < count; i++)
          {
            _array[i] = null;
          }
        }
        _array = null;
      }
    }

    #endregion
  }

}
