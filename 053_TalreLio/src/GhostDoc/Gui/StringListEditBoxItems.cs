/*
 * Wraps a StringCollection as an IList of strings and raises Changed after each mutating call, so
 * an owner can react to edits. Indexer sets that store an equal value are the exception and raise
 * nothing. The typed public members and the explicit IList members forward to the same collection,
 * with the IList versions casting their object arguments to string. Read-only members pass
 * straight through without raising anything.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

namespace TalreLio.GhostDoc.Gui
{
  public sealed class StringListEditBoxItems : IList
  {
    private StringCollection m_scItems;

    public StringListEditBoxItems() : this(new StringCollection())
    {
    }

    /// <summary>
    /// The wrapper uses the given collection directly, so changes made to it through other
    /// references do not raise Changed.
    /// </summary>
    internal StringListEditBoxItems(StringCollection items) : base()
    {
      m_scItems = items;
    }

    private void OnChanged(EventArgs e)
    {
      // Changed is null when nobody has subscribed, and the check avoids a NullReferenceException
      // in that case.
      if (Changed != null)
      {
        Changed(this, e);
      }
    }

    public event EventHandler Changed;

    public int Add(string value)
    {
      int returnValue = m_scItems.Add(value);
      OnChanged(EventArgs.Empty);
      return returnValue;
    }

    public void AddRange(string[] value)
    {
      m_scItems.AddRange(value);
      OnChanged(EventArgs.Empty);
    }

    public void SetRange(string[] value)
    {
      // Changed fires once for the whole replacement, not once for the clear and again for the
      // add. For example, ["a","b"] with SetRange(["c"]) becomes ["c"] with a single event.
      m_scItems.Clear();
      m_scItems.AddRange(value);
      OnChanged(EventArgs.Empty);
    }

    public void SetRange(StringCollection value)
    {
      m_scItems.Clear();

      foreach (string curString in value)
      {
        int i = m_scItems.Add(curString);
      }
      OnChanged(EventArgs.Empty);
    }

    public void Insert(int index, string value)
    {
      m_scItems.Insert(index, value);
      OnChanged(EventArgs.Empty);
    }

    public void Remove(string value)
    {
      // Changed is raised even when the value was not in the list and nothing was removed.
      m_scItems.Remove(value);
      OnChanged(EventArgs.Empty);
    }

    public void RemoveAt(int index)
    {
      m_scItems.RemoveAt(index);
      OnChanged(EventArgs.Empty);
    }

    public void Clear()
    {
      m_scItems.Clear();
      OnChanged(EventArgs.Empty);
    }

    public bool IsReadOnly
    {
      get { return m_scItems.IsReadOnly; }
    }

    public string this[int index]
    {
      get { return m_scItems[index]; }
      set
      {
        // String equality compares by value, so assigning an equal string leaves the list as it is
        // and raises no event.
        if (m_scItems[index] == value)
        {
          return;
        }
        m_scItems[index] = value;
        OnChanged(EventArgs.Empty);
      }
    }

    object IList.this[int index]
    {
      get { return m_scItems[index]; }
      set
      {
        // Casting to object makes this a reference comparison, so an equal string held in a
        // different instance is still stored and still raises Changed.
        if ((object)m_scItems[index] == value)
        {
          return;
        }
        // A non-string value throws InvalidCastException here, but null passes the cast.
        m_scItems[index] = (string)value;
        OnChanged(EventArgs.Empty);
      }
    }

    void IList.Insert(int index, object value)
    {
      m_scItems.Insert(index, (string)value);
      OnChanged(EventArgs.Empty);
    }

    void IList.Remove(object value)
    {
      m_scItems.Remove((string)value);
      OnChanged(EventArgs.Empty);
    }

    public bool Contains(string value)
    {
      return m_scItems.Contains(value);
    }

    bool IList.Contains(object value)
    {
      return m_scItems.Contains((string)value);
    }

    public int IndexOf(string value)
    {
      return m_scItems.IndexOf(value);
    }

    int IList.IndexOf(object value)
    {
      return m_scItems.IndexOf((string)value);
    }

    /// <summary>
    /// Like the public Add, adding through IList raises the Changed event.
    /// </summary>
    int IList.Add(object value)
    {
      // The cast throws InvalidCastException for non-string arguments before anything is added.
      return Add((string)value);
    }

    public bool IsFixedSize
    {
      // This is always false because the underlying collection can grow and shrink.
      get { return false; }
    }

    public bool IsSynchronized
    {
      get { return m_scItems.IsSynchronized; }
    }

    public int Count
    {
      get { return m_scItems.Count; }
    }


    public void CopyTo(string[] array, int index)
    {
      m_scItems.CopyTo(array, index);
    }

    void ICollection.CopyTo(Array array, int index)
    {
      ((ICollection)m_scItems).CopyTo(array, index);
    }

    public object SyncRoot
    {
      get { return m_scItems.SyncRoot; }
    }

    public StringEnumerator GetEnumerator()
    {
      return m_scItems.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return (((IList)m_scItems).GetEnumerator());
    }

    public string[] GetStrings()
    {
      // Returns a new array, so writing into its elements does not change the list.
      string[] returnValue = new string[m_scItems.Count];
      m_scItems.CopyTo(returnValue, 0);
      return returnValue;
    }
  }
}
