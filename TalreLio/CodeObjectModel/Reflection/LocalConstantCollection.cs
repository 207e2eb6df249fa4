/*
 * Keeps local constants in a growable array where _size counts the used slots, growing by one slot
 * per Add and once per AddRange. Removal methods rebuild a same-capacity array of the survivors
 * and release the old one through DisposeArray, which nulls its slots. Beyond storage, it forwards
 * Cleanup and Serialize to each constant. It also finds the constant at a source position with a
 * binary search driven by each constant's region.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;

namespace TalreLio.CodeObjectModel.Reflection
{
  public sealed class LocalConstantCollection
  {
    private const int DEFAULT_SIZE = 1;

    private ILocalConstant[] _array;
    private int _size;

    public LocalConstantCollection()
    {
    }

    public LocalConstantCollection(int initialCapacity)
    {
      _array = new ILocalConstant[initialCapacity];
    }

    /// <summary>
    /// Hands out the backing array itself when it is exactly full, otherwise a copy of the first
    /// _size items; returns null when nothing was ever allocated.
    /// </summary>
    public ILocalConstant[] GetArray()
    {
      if (_array != null)
      {
        if (_size == _array.Length)
        {
          return _array;
        }

        var destinationArray = new ILocalConstant[_size];
        Array.Copy(_array, 0, destinationArray, 0, _size);
        return destinationArray;
      }

      return null;
    }

    public void Add(ILocalConstant value)
    {
      if (value == null)
      {
        return;
      }

      if (_size == 0)
      {
        _array = new ILocalConstant[DEFAULT_SIZE];
      }
      else if (_size == _array.Length)
      {
        // increase array size
        IncreaseArraySize();
      }

      _array[_size] = value;
      _size++;
    }

    public void AddRange(LocalConstantCollection items)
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
        // Self-add guard: growth nulls the old array's slots, so the source is cloned first to
        // keep its items readable for the copy below.
        if (array == _array)
        {
          array = (ILocalConstant[])array.Clone();
        }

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

    /// <summary>
    /// Read-only access; the index is checked only against the array length, not against Count.
    /// </summary>
    public ILocalConstant this[int index]
    {
      get
      {
        return _array[index];
      }
    }

    public void Clear()
    {
      DisposeArray();
      _size = 0;
    }

    public void Cleanup()
    {
      if (_size > 0)
      {
        for (int i = 0; i < _size; i++)
        {
          _array[i].Cleanup();
        }
      }
    }

    /// <summary>
    /// Writes the count followed by each constant's own serialized form; an empty collection writes
    /// nothing at all, not even a zero count.
    /// </summary>
    public void Serialize(BinaryWriter writer)
    {
      if (_size > 0)
      {
        writer.Write(_size);
        for (int i = 0; i < _size; i++)
        {
          _array[i].Serialize(writer);
        }
      }
    }

    /// <summary>
    /// Searches the full backing array, unused slots included; a null constant returns -1 without
    /// searching.
    /// </summary>
    public int IndexOf(ILocalConstant constant)
    {
      if (constant != null && _array != null)
      {
        return Array.IndexOf(_array, constant);
      }

      return -1;
    }

    public ILocalConstant SearchByLineAndColumn(int line, int column)
    {
      if (_size == 0)
      {
        return null;
      }
      // The search point stores the column as X and the line as Y; the used slots must be ordered
      // by position for BinarySearch to find a match.
      int index = Array.BinarySearch(_array, 0, _size, new Point(column, line), new LocalConstantPositionComparer());
      if (index >= 0 && index < _size)
      {
        return _array[index];
      }
      return null;
    }

    /// <summary>
    /// Keeps, in order, every constant that is not equal to variable under the constant's own
    /// Equals; the survivors go into a new array of the same capacity.
    /// </summary>
    public void Remove(ILocalVariable variable)
    {
      if (_size == 0)
      {
        return;
      }

      var array = new ILocalConstant[_array.Length];
      int index = 0;
      for (int i = 0; i < _size; i++)
      {
        var member = _array[i];
        if (!member.Equals(variable))
        {
          array[index++] = member;
        }
      }

      DisposeArray();
      _array = array;
      _size = index;
    }

    public void RemoveByProjectFile(IProjectFile projectFile)
    {
      if (_size == 0 || _array == null)
      {
        return;
      }

      // Survivors are constants whose Parent has a ProjectFile different from projectFile;
      // constants with no Parent or no ProjectFile are dropped too.
      var array = new ILocalConstant[_array.Length];
      int index = 0;
      for (int i = 0; i < _size; i++)
      {
        var member = _array[i];
        if (member != null && member.Parent != null && member.Parent.ProjectFile != null &&
            !member.Parent.ProjectFile.Equals(projectFile))
        {
          array[index++] = member;
        }
      }

      DisposeArray();
      _array = array;
      _size = index;
    }

    #region Helpers

    /// <summary>
    /// Grows the capacity by exactly one slot, so n single Adds from empty cause n - 1 regrowths
    /// after the first array is made.
    /// </summary>
    private void IncreaseArraySize()
    {
      var newArray = new ILocalConstant[_array.Length + 1];
      Array.Copy(_array, 0, newArray, 0, _size);

      DisposeArray();
      _array = newArray;
    }

    private void IncreaseArraySize(int newSize)
    {
      // allocate a new array with a new size
      var newArray = new ILocalConstant[newSize];
      if (_array == null)
      {
        _array = new ILocalConstant[newSize];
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

    #region Helper comparer class

    /// <summary>
    /// Unpacks the Point and returns the sign from the constant region's IsInsideRegion, where 0
    /// means inside; a null element compares as less than the point.
    /// </summary>
    private sealed class LocalConstantPositionComparer : IComparer
    {
      public int Compare(object a, object b)
      {
        if (a == null)
        {
          return -1;
        }
        int x = ((Point)b).X;
        int y = ((Point)b).Y;
        var constant = (ILocalConstant)a;
        return constant.Region.IsInsideRegion(x, y);
      }
    }

    #endregion
  }
}
