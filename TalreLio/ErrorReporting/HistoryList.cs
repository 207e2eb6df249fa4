/*
 * Ordered list of history entries with a cursor that only callers set, backed by an array that
 * grows by ten slots. Entries are added with Add, replaced through the indexer, or written at the
 * cursor by RecordChange, which first drops entries from the cursor onward. RemoveAt rebuilds the
 * array without one slot.
 */
namespace ErrorReporting
{
   using TalreLio.CodeObjectModel.Reflection;
   using System;

   internal sealed class HistoryList
   {
      private const int DefaultCapacity = 10;
      private HistoryEntry[] items;
      private int count;
      private int cursor;

      public HistoryList() : this(10)
      {
      }

      public HistoryList(int capacity)
      {
         int num;
         // Capacities below ten are raised to ten, so a zero or negative argument never reaches
         // the allocation.
         if (capacity >= DefaultCapacity)
         {
            num = capacity;
         }
         else
         {
            num = DefaultCapacity;
         }
         this.items = new HistoryEntry[num];
      }

      public int Cursor
      {
         get
         {
            return this.cursor;
         }
         set
         {
            this.cursor = value;
         }
      }

      public void Add(HistoryEntry entry)
      {
         if (this.count == this.items.Length)
         {
            this.Grow();
         }
         this.items[this.count] = entry;
         this.count++;
      }

      public void Add(HistoryEntry entry, HistoryItemOperation operation)
      {
         this.Add(entry);
         // The operation is set after Add, on the same entry object the list now holds.
         entry.Operation = operation;
      }

      public int Count
      {
         get
         {
            return this.count;
         }
      }

      public void RecordChange(HistoryEntry entry, HistoryItemOperation operation)
      {
         // With count 5, a cursor of 2 cuts count to 2 and appends at index 2, giving count 3. A
         // cursor of 4 replaces index 4. A cursor of 5 or more appends at index 5.
         if (this.cursor < (this.count - 1))
         {
            this.count = this.cursor;
         }
         if (this.cursor >= this.count)
         {
            this.Add(entry, operation);
         }
         else
         {
            this.items[this.cursor] = entry;
            this.items[this.cursor].Operation = operation;
         }
      }

      public HistoryEntry this[int index]
      {
         get
         {
            return this.items[index];
         }
         set
         {
            // An index at or past the end appends instead: with count 3, setting index 7 stores
            // the entry at index 3.
            if (index >= this.count)
            {
               this.Add(value);
            }
            else
            {
               this.items[index] = value;
            }
         }
      }

      public void RemoveAt(int index)
      {
         // An empty list or a negative index leaves everything unchanged.
         if (this.count != 0)
         {
            if (index >= 0)
            {
               int num = this.items.Length;
               // Slots after the index shift down by one. For index 1 in a ten-slot array, items 2
               // through 9 land in slots 1 through 8.
               HistoryEntry[] q = new HistoryEntry[num];
               if (index > 0)
               {
                  Array.Copy(this.items, 0, q, 0, index);
               }
               if (index < (this.count - 1))
               {
                  Array.Copy(this.items, index + 1, q, index, (num - index) - 1);
               }
               this.ClearItems();
               this.items = q;
               this.count--;
            }
         }
      }

      private void Grow()
      {
         HistoryEntry[] destinationArray = new HistoryEntry[this.items.Length + DefaultCapacity];
         Array.Copy(this.items, 0, destinationArray, 0, this.count);
         this.ClearItems();
         this.items = destinationArray;
      }

      private void ClearItems()
      {
         if (this.items != null)
         {
            int num = this.items.Length;
            if (num > 0)
            {
               for (int i = 0; i < num; i++)
               {
                  this.items[i] = null;
               }
            }
            this.items = null;
         }
      }
   }
}
