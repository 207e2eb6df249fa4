/*
 * Keeps a sorted, duplicate-free set of line-serialized items in memory and persists it to a text
 * file. Load clears the set, builds each item with new T() and lets it read itself from one shared
 * reader, then raises the changed callback. Save rewrites the file from the set in sort order. Add
 * and Remove raise the callback, while AddWithoutNotify and SetItems change the set silently. Most
 * members lock on the repository instance, and the callback runs while that lock is held.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Spelling.State;

namespace App
{
  internal abstract class FileBackedRepository<T> where T : ISingleTextLine, new()
  {
    private EmptyHandler changed;
    /// <summary>
    /// Each item is both key and value, so ordering and duplicate detection come from T's default
    /// comparison, not from reference identity.
    /// </summary>
    protected internal SortedList<T, T> items = new SortedList<T, T>();

    protected FileBackedRepository()
    {
    }

    public void AddChanged(EmptyHandler handler)
    {
      // Lock-free subscribe: combine against a snapshot, and retry if another thread replaced the
      // field before the exchange.
      EmptyHandler cHandler = this.changed;
      EmptyHandler empty;
      do
      {
        empty = cHandler;
        EmptyHandler _HANDLER_NEW = (EmptyHandler) Delegate.Combine(empty, handler);
        cHandler = System.Threading.Interlocked.CompareExchange<EmptyHandler>(ref this.changed, _HANDLER_NEW, empty);
      }
      while (cHandler != empty);
    }

    public void RemoveChanged(EmptyHandler handler)
    {
      EmptyHandler cHandler = this.changed;
      EmptyHandler empty;
      do
      {
        empty = cHandler;
        // Uses the same retry loop as AddChanged; removing a handler that was never added leaves
        // the invocation list unchanged.
        EmptyHandler _HANDLER_NEW = (EmptyHandler) Delegate.Remove(empty, handler);
        cHandler = System.Threading.Interlocked.CompareExchange<EmptyHandler>(ref this.changed, _HANDLER_NEW, empty);
      }
      while (cHandler != empty);
    }

    protected internal virtual void OnChanged()
    {
      if (this.changed == null)
        return;
      this.changed();
    }

    public bool Contains(T item)
    {
      lock (this)
      {
        if (item == null)
          return false;
        return this.items.ContainsKey(item);
      }
    }

    protected void AddWithoutNotify(T item)
    {
      lock (this)
      {
        if (!this.items.ContainsKey(item))
        {
          this.items.Add(item, item);
        }
      }
    }

    public void Add(T item)
    {
      lock (this)
      {
        if (!this.items.ContainsKey(item))
        {
          this.items.Add(item, item);
          this.OnChanged();
        }
      }
    }

    public void Remove(T item)
    {
      lock (this)
      {
        // The callback is raised even when the item was not present.
        this.items.Remove(item);
        this.OnChanged();
      }
    }

    public void SetItems(SortedList<T, T> list)
    {
      this.items = list;
    }

    public IEnumerable<T> AllItems()
    {
      lock (this)
      {
        return this.items.Values;
      }
    }

    public virtual void Load(FileInfo file)
    {
      lock (this)
      {
        this.items.Clear();
        if (file.Exists)
        {
          using (StreamReader reader = file.OpenText())
          {
            while (!reader.EndOfStream)
            {
              try
              {
                // Each record gets a fresh instance that reads its data from the shared reader; a
                // record that throws is logged and reading continues.
                T instance = new T();
                instance.Read(reader);
                if (!this.items.ContainsKey(instance))
                  this.items.Add(instance, instance);
              }
              catch (Exception ex)
              {
                ((IHandledExceptionService) ServiceManager.Services.GetService(typeof (IHandledExceptionService))).LogExceptionHandler(ex);
              }
            }
          }
        }
        // Raised even when the file does not exist, so listeners see the cleared set.
        this.OnChanged();
      }
    }

    public virtual void Save(FileInfo file)
    {
      if (!file.Directory.Exists)
        file.Directory.Create();
      if (file.Exists)
        file.Delete();
      // The old file is already deleted at this point, so an empty set leaves no file at all
      // rather than an empty one.
      if (this.items.Count <= 0)
        return;
      using (StreamWriter writer = new StreamWriter(file.Create()))
      {
        foreach (T item in this.items.Values)
        {
          try
          {
            item.Write(writer);
          }
          catch (Exception ex)
          {
            ((IHandledExceptionService) ServiceManager.Services.GetService(typeof (IHandledExceptionService))).LogExceptionHandler(ex);
          }
        }
      }
    }

    protected int Count()
    {
      return this.items.Count;
    }
  }
}
