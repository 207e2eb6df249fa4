/*
 * Stores literals in a growable array where _size counts the used slots, and adds position and
 * value queries on top. SearchByLineAndColumn binary-searches the used slots through a comparer
 * that asks each literal's region where a column and line fall, so it depends on the literals
 * being kept in position order. The Filter overloads scan linearly and return new collections.
 * Trim, Clear and PartialCleanup change or walk the stored items in place.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Text;

namespace TalreLio.CodeObjectModel.Reflection
{
  public sealed class LiteralCollection
  {
    private const int DEFAULT_SIZE = 1;

    private ILiteral[] _array;
    private int _size;

    public LiteralCollection()
    {
    }

    public LiteralCollection(int initialCapacity)
    {
      _array = new ILiteral[initialCapacity];
    }

    /// <summary>
    /// Returns the backing array itself, unused slots included, or null; callers pair it with Count
    /// to know how many slots hold items.
    /// </summary>
    internal ILiteral[] GetArray()
    {
      return _array;
    }

    public void Add(ILiteral value)
    {
      if (value == null)
      {
        return;
      }

      if (_size == 0)
      {
        _array = new ILiteral[DEFAULT_SIZE];
      }
      else if (_size == _array.Length)
      {
        // increase array size
        IncreaseArraySize();
      }

      _array[_size] = value;
      _size++;
    }

    /// <summary>
    /// Copies the first count entries of items after the current ones, growing the capacity to
    /// exactly _size + count when needed.
    /// </summary>
    public void AddRange(ILiteral[] items, int count)
    {
      var itemCount = count;
      if (items == null)
      {
        return;
      }
      // Growing nulls the old array's slots through DisposeArray, so adding this collection's own
      // array must work from a copy.
      if (items == _array)
      {
        items = (ILiteral[])items.Clone();
      }
      if (_size == 0)
      {
        IncreaseArraySize(itemCount);
      }
      else if (_array.Length < _size + itemCount)
      {
        IncreaseArraySize(_size + itemCount);
      }

      Array.Copy(items, 0, _array, _size, itemCount);
      _size += itemCount;
    }

    public void AddRange(LiteralCollection items)
    {
      if (items != null)
      {
        if (items.GetArray() != null)
        {
          // Count limits the copy to the used slots, since the other collection's array may be
          // longer.
          AddRange(items.GetArray(), items.Count);
        }
      }
    }

    public int Count
    {
      get
      {
        return _size;
      }
    }

    public ILiteral this[int index]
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
    /// Forwards PartialCleanup to each stored literal; the items stay in the collection.
    /// </summary>
    public void PartialCleanup()
    {
      if (_size > 0)
      {
        for (int i = 0; i < _size; i++)
        {
          _array[i].PartialCleanup();
        }
      }
    }

    public void Clear()
    {
      DisposeArray();
      _size = 0;
    }

    /// <summary>
    /// Keeps the first trimCount items in an array of exactly that length, so 5 items trimmed to 2
    /// keeps items 0 and 1. A trimCount equal to or above the current count leaves the collection
    /// unchanged.
    /// </summary>
    public void Trim(int trimCount)
    {
      if (_array == null)
      {
        return;
      }

      if (_size > 0 && trimCount < _size)
      {
        var array = new ILiteral[trimCount];
        Array.Copy(_array, 0, array, 0, trimCount);
        DisposeArray();

        _array = array;
        _size = trimCount;
      }
    }

    /// <summary>
    /// Joins each literal's value text with dots, so values 1, 2 and 3 give "1.2.3"; an empty
    /// collection gives an empty string.
    /// </summary>
    public override string ToString()
    {
      var sb = new StringBuilder();
      for (int i = 0; i < _size; i++)
      {
        sb.Append(_array[i].Value.ToString());
        if (i != _size - 1)
        {
          sb.Append('.');
        }
      }
      return sb.ToString();
    }

    #region Helpers

    private void IncreaseArraySize()
    {
      var newArray = new ILiteral[_array.Length + 1];
      Array.Copy(_array, 0, newArray, 0, _size);

      DisposeArray();
      _array = newArray;
    }

    private void IncreaseArraySize(int newSize)
    {
      // allocate a new array with a new size
      var newArray = new ILiteral[newSize];
      if (_array == null)
      {
        _array = new ILiteral[newSize];
      }

      // copy parameters from the old array to the new one
      Array.Copy(_array, 0, newArray, 0, _size);

      DisposeArray();
      _array = newArray;
    }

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

    #region New functions

    public ILiteral SearchByLineAndColumn(int line, int column)
    {
      if (_size == 0)
      {
        return null;
      }
      // The Point holds the column as X and the line as Y. BinarySearch returns a negative index
      // when no literal's region reports a match, and that case falls through to null.
      int index = Array.BinarySearch(_array, 0, _size, new Point(column, line), new LiteralPositionComparer());
      if (index >= 0 && index < _size)
      {
        return _array[index];
      }
      return null;
    }

    #region Helper comparer classes

    /// <summary>
    /// Lets Array.BinarySearch compare a literal with a Point. The sign returned by the region's
    /// IsInsideRegion steers the search, with 0 meaning the position is inside the region.
    /// </summary>
    private sealed class LiteralPositionComparer : IComparer
    {
      public int Compare(object a, object b)
      {
        if (a == null)
        {
          return -1;
        }
        var literal = a as ILiteral;
        var csPointB = (Point)b;
        var region = literal.Region;
        var csPointBTemp = csPointB;
        int column = csPointBTemp.X;
        csPointBTemp = csPointB;
        return region.IsInsideRegion(column, csPointBTemp.Y);
      }
    }
    #endregion

    #endregion

    #region Advanced functionalities

    public LiteralCollection Filter(string literalValue, bool isCaseSensitive)
    {
      var newLiteralCollection = new LiteralCollection();
      for (int i = 0; i < _size; i++)
      {
        // isCaseSensitive is inverted into the ignoreCase argument, and the comparison uses the
        // invariant culture, so "ABC" matches "abc" when isCaseSensitive is false.
        if (string.Compare(_array[i].Value.ToString(), literalValue,
                           !isCaseSensitive, CultureInfo.InvariantCulture) == 0)
        {
          newLiteralCollection.Add(_array[i]);
        }
      }
      return newLiteralCollection;
    }

    /// <summary>
    /// Keeps the literals whose region lies inside the given region; a null region yields an empty
    /// collection.
    /// </summary>
    public LiteralCollection Filter(IRegion region)
    {
      var newLiteralCollection = new LiteralCollection();
      if (region != null)
      {
        for (int i = 0; i < _size; i++)
        {
          if (region.IsInsideRegion(_array[i].Region))
          {
            newLiteralCollection.Add(_array[i]);
          }
        }
      }
      return newLiteralCollection;
    }

    /// <summary>
    /// Linear form of the position lookup: returns every literal whose region contains the column
    /// and line, not just one.
    /// </summary>
    public LiteralCollection Filter(int line, int column)
    {
      var newLiteralCollection = new LiteralCollection();
      for (int i = 0; i < _size; i++)
      {
        if (_array[i].Region.IsInsideRegion(column, line) == 0)
        {
          newLiteralCollection.Add(_array[i]);
        }
      }
      return newLiteralCollection;
    }

    #endregion
  }
}
