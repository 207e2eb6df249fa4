/*
 * Stack of preprocessor conditional states that grows one slot at a time. _top indexes the current
 * top and is -1 when empty. _head counts pushes since the last Clear and is not lowered by Pop, so
 * slots below _head may still hold popped entries. Clone deep-copies those _head slots into a new
 * stack.
 */
using System;

namespace TalreLio.CodeObjectModel.Reflection
{
  public sealed class PreprocessingConditionalStack :	ICloneable
  {
    #region Constants
    private const int DEFAULT_CAPACITY = 1;
    #endregion

    private PpConditional[] _array;
    private int _head;
    private int _top = -1;

    public PreprocessingConditionalStack()
    {
    }

    public PreprocessingConditionalStack(int initialCapacity)
    {
      _array = new PpConditional[initialCapacity];
    }

    /// <summary>
    /// A null array leaves the current array untouched. Each non-null entry is cloned, and the
    /// counters are not changed.
    /// </summary>
    public void SetArray(PpConditional[] array, int count)
    {
      if (array != null)
      {
        _array = new PpConditional[count];
        for (int i = 0; i < count; i++)
        {
          PpConditional conditional = array[i];
          if (conditional != null)
          {
            _array[i] = (PpConditional)conditional.Clone();
          }
        }
      }
    }

    /// <summary>
    /// The first push allocates a fresh one-slot array, replacing any array made by the capacity
    /// constructor. After that, the array grows by one whenever _head reaches its length.
    /// </summary>
    public void Push(PpConditional value)
    {
      if (_head == 0)
      {
        _array = new PpConditional[DEFAULT_CAPACITY];
      }
      else if (_head == _array.Length)
      {
        ResizeArray();
      }
      _array[++_top] = value;
      _head++;
    }

    public int Count
    {
      get
      {
        return _top + 1;
      }
    }

    /// <summary>
    /// When every entry has been popped but slot 0 still holds one, _top is reset to 0, so the
    /// bottom entry is returned and becomes poppable again.
    /// </summary>
    public PpConditional Peek()
    {
      if (_head > 0)
      {
        if (_top == -1)
        {
          if (_array.Length > 0)
          {
            if (_array[0] != null)
            {
              _top = 0;
            }
          }
        }        
        return _array[_top];
      }
      return null;
    }

    /// <summary>
    /// Offset 0 is the top. After pushing A, B and C, Peek(1) returns B.
    /// </summary>
    public PpConditional Peek(int offset)
    {
      if (_head > offset)
      {
        if (_top + 1 > offset)
        {
          return _array[_top - offset];
        }
      }
      return null;
    }

    public PpConditional Pop()
    {
      if (_head > 0 && _top >= 0)
      {
        return _array[_top--];
      }
      return null;
    }

    /// <summary>
    /// Nulls the old slots before replacing the array and resetting both counters.
    /// </summary>
    public void Clear()
    {
      DisposeObject();

      _array = new PpConditional[DEFAULT_CAPACITY];

      _top = -1;
      _head = 0;
    }

    #region Private Methods
    /// <summary>
    /// Copies the first _head entries into an array one slot larger, then empties the old array.
    /// </summary>
    private void ResizeArray()
    {            
      PpConditional[] internalArray = new PpConditional[_array.Length + DEFAULT_CAPACITY];
      Array.Copy(_array, 0, internalArray, 0, _head);

      DisposeObject();

      _array = internalArray;
    }

    private void DisposeObject()
    {
      if (_array != null)
      {
        int length = _array.Length;
        if (length > 0)
        {
          for (int i = 0; i < length; i++)
          {
            _array[i] = null;
          }	
        }
        _array = null;
      }
    }
    #endregion

    /// <summary>
    /// The copy's array has exactly _head slots, so its next Push resizes it.
    /// </summary>
    public PreprocessingConditionalStack Clone()
    {
      PreprocessingConditionalStack newStack = (PreprocessingConditionalStack)MemberwiseClone();
      newStack.SetArray(_array, _head);
      return newStack;
    }

    #region ICloneable Methods
    object ICloneable.Clone()
    {
      return Clone();
    }
    #endregion
  }
}
