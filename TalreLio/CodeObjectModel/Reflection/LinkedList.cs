/*
 * Stores untyped values in a doubly linked list that can be read, overwritten, appended, inserted
 * and removed by zero-based position. Each public operation first locates the node at an index
 * through GetNodeAtIndex, then rewires the Prev and Next links and updates the shared head, tail
 * and length fields. Head and tail are null exactly when the length is zero.
 */
using System;

namespace TalreLio.CodeObjectModel.Reflection
{
  public sealed class LinkedList
  {
    public sealed class Node
    {
      private Node _prev;
      private Node _next;
      private object _data;

      public Node(object data)
      {
        _data = data;
      }

      public Node(object data, Node prev) : this (data)
      {
        _prev = prev;
      }

      public Node(object data, Node prev, Node next) : this (data, prev)
      {
        _next = next;
      }

      public object Data 
      {
        get
        {
          return _data;
        }
        set
        {
          _data = value;
        }
      }
 
      public Node Prev
      {
        get
        {
          return _prev;
        }
        set
        {
          _prev = value;
        }
      }
    
      public Node Next
      {
        get
        {
          return _next;
        }
        set
        {
          _next = value;
        }
      }
    }

    private Node _head;
    private Node _tail;

    private int _length;

    public LinkedList()
    {
    }

    public LinkedList(object data)
    {
      _head = _tail = new Node(data);
      _length = 1;
    }

    public int Length
    {
      get
      {
        return _length;
      }
    }

    /// <summary>
    /// Returns the head or tail directly, otherwise walks from the nearer end. For length 6, index
    /// 2 starts at head.Next (index 1) and steps once. Index 4 starts at tail.Prev (index 4) and
    /// does not step. Callers check the range first.
    /// </summary>
    private Node GetNodeAtIndex(int index)
    {      
      Node nodeAtIndex = null;
      if (index == 0)
      {        
        nodeAtIndex = _head;
      }
      else if (index == _length - 1)
      {
        nodeAtIndex = _tail;
      }
      else if (index <= _length / 2)
      {        
        nodeAtIndex = _head.Next;
        for (int i = 1; i < index; i++)
        {
          nodeAtIndex = nodeAtIndex.Next;
        } 
      }
      else 
      {
        nodeAtIndex = _tail.Prev;
        for (int i = _length - 2; i > index; i--)
        {
          nodeAtIndex = nodeAtIndex.Prev;
        }
      }
      return nodeAtIndex;
    }

    /// <summary>
    /// An out-of-range read returns null, and an out-of-range write is silently ignored.
    /// </summary>
    public object this[int index]
    {
      get
      {
        if (index >= 0 && index < _length)
        {
          Node currentNode = GetNodeAtIndex(index);
          return currentNode.Data;
        }
        return null;
      }
      set
      {
        if (index >= 0 && index < _length)
        {
          Node currentNode = GetNodeAtIndex(index);
          currentNode.Data = value;
        }        
      }
    }

    /// <summary>
    /// Returns the new length, not the index of the added item.
    /// </summary>
    public int Add(object data)
    {
      if (_length == 0)
      {
        _head = _tail = new Node(data);
      }
      else 
      {
        Node newNode = new Node(data, _tail);
        _tail.Next = newNode;
        _tail = newNode;
      }
      _length++;

      return _length;
    }

    /// <summary>
    /// On an empty list the index is ignored. Otherwise the index must be below the length, so an
    /// index equal to the length throws; use Add to append.
    /// </summary>
    public void Insert(object data, int index)
    {
      if (_length == 0)
      {
        Add(data);
        return;
      }
      else if (index == 0)
      {
        Node newNode = new Node(data, null, _head);
        _head.Prev = newNode;
        _head = newNode;
        _length++;
        return;
      }
      else if (index >= 0 && index < _length)
      {
        Node newNode = new Node(data);

        Node nodeAtIndex = GetNodeAtIndex(index);

        newNode.Prev = nodeAtIndex.Prev;
        newNode.Next = nodeAtIndex;
        // The node at the index is never the head here, so its Prev is non-null.
        nodeAtIndex.Prev.Next = newNode;
        nodeAtIndex.Prev = newNode;
        _length++;

        return;
      }
      else 
      {
        throw new ArgumentOutOfRangeException("index", index, "Parameter 'index' is out of range.");
      }
    }

    public void Remove(int index)
    {
      if (index >= 0 && index < _length)
      {
        // A single node is both head and tail, so both ends are cleared together.
        if (_length == 1)
        {
          _head = _tail = null;
        }
        else 
        {
          Node nodeAtIndex = GetNodeAtIndex(index);

          if (index == 0)
          {
            _head = nodeAtIndex.Next;
            _head.Prev = null;
          }
          else if (index == _length - 1)
          {
            _tail = nodeAtIndex.Prev;
            _tail.Next = null;
          }
          else 
          {
            nodeAtIndex.Prev.Next = nodeAtIndex.Next;
            nodeAtIndex.Next.Prev = nodeAtIndex.Prev;
          }
        }

        _length--;

        return;
      }
      else
      {
        throw new ArgumentOutOfRangeException("index", index, "Parameter 'index' is out of range.");
      }
    }
  }
}
